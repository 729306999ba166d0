// Stand-in for the Unity engine: EventSystem, the current event system and what the pointer is over.
namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }

		public int pixelDragThreshold = 5;

		protected virtual void OnEnable()
		{
			if (current == null)
				current = this;
		}

		protected virtual void OnDisable()
		{
			if (current == this)
				current = null;
		}

		public bool IsPointerOverGameObject()
		{
			return IsPointerOverGameObject(-1);
		}

		// The mouse (-1) or a touch (its fingerId) is over an object when a 2D collider lies under it.
		public bool IsPointerOverGameObject(int pointerId)
		{
			Vector2 screen;
			if (pointerId < 0) {
				screen = Input.mousePosition;
			} else {
				bool found = false;
				screen = Vector2.zero;
				foreach (Touch t in Input.touches) {
					if (t.fingerId == pointerId) {
						screen = t.position;
						found = true;
					}
				}
				if (!found)
					return false;
			}
			return WorldPointer.Pick(screen) != null;
		}
	}
}
