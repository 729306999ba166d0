/// <summary>
/// Exposes the start and end connection points a piece spans.
/// </summary>
public interface ConstructionPieceBase
{
	ConnectionPoint GetStartPoint();
	ConnectionPoint GetEndPoint();
}
