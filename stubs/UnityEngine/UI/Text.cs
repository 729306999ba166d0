// Stand-in for the Unity engine: UI Text, holds its string.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		public string text = "";
	}
}
