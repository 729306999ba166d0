// Stand-in for the Unity engine: CanvasGroup, alpha and interactable for a UI subtree.
namespace UnityEngine
{
	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true;
	}
}
