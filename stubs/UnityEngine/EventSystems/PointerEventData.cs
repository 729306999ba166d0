// Stand-in for the Unity engine: PointerEventData.
namespace UnityEngine.EventSystems
{
	/// <summary>
	/// Uses public fields where Unity has properties, and holds only a few of Unity's members.
	/// </summary>
	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }

		public int pointerId = -1;
		public Vector2 position;
		public Vector2 delta;
		public Vector2 pressPosition;
		public InputButton button;
		public GameObject pointerPress;
		public GameObject pointerDrag;
		public bool dragging;

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}
}
