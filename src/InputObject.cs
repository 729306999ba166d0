/*
 * Base for touchable objects that turns Unity pointer events into overridable hooks. A press less
 * than 0.35 s after the previous press fires DoOnDoubleClick instead of DoOnMouseDown, and every
 * release fires DoOnMouseUp.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class InputObject : GameViewBehaviour, IPointerClickHandler, IPointerUpHandler, IEventSystemHandler, IPointerDownHandler
{
	protected bool blockOnlyInBuild = true;

	private bool blockingTouchDown;

	private float lastPointerDownAt;

	protected InputObject()
	{
	}

	protected virtual void DoOnMouseDown()
	{
	}

	protected virtual void DoOnMouseUp()
	{
	}

	protected virtual void DoOnDoubleClick()
	{
	}

	public void OnPointerDown(PointerEventData data)
	{
		if (Time.time - this.lastPointerDownAt < 0.35f)
		{
			this.DoOnDoubleClick();
		}
		else
		{
			this.DoOnMouseDown();
		}
		// Updated on every press, including the second press of a double click, so a quick third
		// press also counts as a double click.
		this.lastPointerDownAt = Time.time;
	}

	public void OnPointerUp(PointerEventData data)
	{
		this.DoOnMouseUp();
	}

	protected virtual void LateUpdate()
	{
	}

	private void OnDestroy()
	{
		base.OnDestroy();
		if (this.blockingTouchDown)
		{
			this.blockingTouchDown = false;
			PinchZoom.GetSingleton().BlockingTouchReleased();
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
	}
}
