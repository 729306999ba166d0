// Stand-in for the Unity engine: the mouse on the world: OnMouse* messages and pointer events to the topmost 2D collider.
using System.Runtime.CompilerServices;

namespace UnityEngine.EventSystems
{
	internal static class WorldPointer
	{
		static GameObject s_Pressed;
		static PointerEventData s_Data;
		static bool s_EligibleForClick;

#pragma warning disable CA2255 // hooks into the frame when the engine assembly loads
		[ModuleInitializer]
#pragma warning restore CA2255
		internal static void Init()
		{
			EngineHost.BeforeUpdate += Frame;
			EngineHost.OnReset += () => { s_Pressed = null; s_Data = null; };
		}

		// The collider under a screen point that is drawn on top: highest sorting order, then nearest.
		internal static Collider2D Pick(Vector2 screen)
		{
			Camera cam = Camera.main;
			if (cam == null)
				return null;
			Collider2D best = null;
			int bestOrder = 0;
			foreach (RaycastHit2D hit in Physics2D.GetRayIntersectionAll(cam.ScreenPointToRay(screen))) {
				Renderer r = hit.collider.GetComponent<Renderer>();
				int order = r != null ? r.sortingOrder : 0;
				// Only sortingOrder ranks the hits here, unlike Unity's 2D raycaster for pointer
				// events, which weighs the sorting layer first. Hits with equal order keep the one
				// that came earlier from GetRayIntersectionAll.
				if (best == null || order > bestOrder) {
					best = hit.collider;
					bestOrder = order;
				}
			}
			return best;
		}

		static void Frame()
		{
			Vector2 pos = Input.mousePosition;
			EventSystem es = EventSystem.current;
			// Only the left button (0) is tracked, for both the OnMouse messages and the pointer
			// events; Unity's standalone input module also sends pointer events for the right and
			// middle buttons.
			if (Input.GetMouseButtonDown(0)) {
				Collider2D c = Pick(pos);
				s_Pressed = c != null ? c.gameObject : null;
				s_Data = null;
				if (s_Pressed != null) {
					Messages.SendToObject(s_Pressed, "OnMouseDown", null);
					if (es != null) {
						s_Data = new PointerEventData(es) { position = pos, pressPosition = pos };
						GameObject press = ExecuteEvents.ExecuteHierarchy(s_Pressed, s_Data, ExecuteEvents.pointerDownHandler);
						s_Data.pointerPress = press != null ? press : ExecuteEvents.GetEventHandler<IPointerClickHandler>(s_Pressed);
						s_Data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(s_Pressed);
						s_EligibleForClick = true;
					}
				}
			} else if (Input.GetMouseButton(0) && s_Pressed != null) {
				Messages.SendToObject(s_Pressed, "OnMouseDrag", null);
				if (s_Data != null && s_Data.pointerDrag != null) {
					s_Data.delta = pos - s_Data.position;
					s_Data.position = pos;
					if (!s_Data.dragging && (pos - s_Data.pressPosition).sqrMagnitude >= s_Data.eventSystem.pixelDragThreshold * s_Data.eventSystem.pixelDragThreshold) {
						// A typed move jumps in one frame; a finger crosses the threshold near where it pressed.
						s_Data.position = s_Data.pressPosition;
						ExecuteEvents.Execute(s_Data.pointerDrag, s_Data, ExecuteEvents.beginDragHandler);
						s_Data.delta = pos - s_Data.pressPosition;
						s_Data.position = pos;
						s_Data.dragging = true;
						// Like Unity: a press that another object drags gets its up now and no click.
						if (s_Data.pointerPress != s_Data.pointerDrag) {
							ExecuteEvents.Execute(s_Data.pointerPress, s_Data, ExecuteEvents.pointerUpHandler);
							s_EligibleForClick = false;
							s_Data.pointerPress = null;
						}
					}
					if (s_Data.dragging && s_Data.delta != Vector2.zero)
						ExecuteEvents.Execute(s_Data.pointerDrag, s_Data, ExecuteEvents.dragHandler);
				}
			}
			if (Input.GetMouseButtonUp(0) && s_Pressed != null) {
				Collider2D over = Pick(pos);
				Messages.SendToObject(s_Pressed, "OnMouseUp", null);
				if (over != null && over.gameObject == s_Pressed)
					Messages.SendToObject(s_Pressed, "OnMouseUpAsButton", null);
				if (s_Data != null) {
					s_Data.delta = pos - s_Data.position;
					s_Data.position = pos;
					ExecuteEvents.Execute(s_Data.pointerPress, s_Data, ExecuteEvents.pointerUpHandler);
					GameObject clickHandler = over != null ? ExecuteEvents.GetEventHandler<IPointerClickHandler>(over.gameObject) : null;
					if (s_EligibleForClick && s_Data.pointerPress != null && s_Data.pointerPress == clickHandler)
						ExecuteEvents.Execute(s_Data.pointerPress, s_Data, ExecuteEvents.pointerClickHandler);
					if (s_Data.dragging)
						ExecuteEvents.Execute(s_Data.pointerDrag, s_Data, ExecuteEvents.endDragHandler);
				}
				s_Pressed = null;
				s_Data = null;
			}
		}
	}
}
