// Stand-in for the Unity engine: Outline effect on UI text.
namespace UnityEngine.UI
{
	public class Outline : Shadow
	{
	}
}
