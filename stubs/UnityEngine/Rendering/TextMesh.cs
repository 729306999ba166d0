// Stand-in for the Unity engine: TextMesh, 3D text that holds its string and settings.
namespace UnityEngine
{
	public class TextMesh : Component
	{
		public string text = "";
		public float characterSize = 1f;
		public int fontSize;
		public TextAnchor anchor = TextAnchor.UpperLeft;
	}
}
