// Stand-in for the Unity engine: MaskableGraphic.
namespace UnityEngine.UI
{
	public abstract class MaskableGraphic : Graphic
	{
	}
}
