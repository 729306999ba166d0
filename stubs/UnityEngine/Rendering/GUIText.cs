// Stand-in for the Unity engine: GUIText, holds its string.
namespace UnityEngine
{
	public class GUIText : Behaviour
	{
		public string text = "";
	}
}
