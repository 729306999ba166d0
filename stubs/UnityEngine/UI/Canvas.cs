// Stand-in for the Unity engine: Canvas, the root of a UI tree (nothing is drawn).
namespace UnityEngine
{
	[RequireComponent(typeof(RectTransform))]
	public class Canvas : Behaviour
	{
	}
}
