/*
 * Lets an object be picked up and dragged on the grid in build mode. Holding a press for over half
 * a second, without a drag or pinch, selects the object and starts a move. A press on an object
 * that is already selected starts the move at once. While moving, the object follows the pointer,
 * snapped to the grid, until the button is released or a second touch appears. Each MoveObserver
 * on the same GameObject is told of selection, every move step, the end of a move and deselection.
 */
using UnityEngine;

public class MovableObject : InputObject, ICompleteTutorialObjectiveHandler, IEnterTutorialStateHandler {
	public bool movable = true;
	
	public bool selected = false;
	public bool moving = false;

	public Vector2 offset = new Vector2(1, 0);

	bool clicked = false;

	/// <summary>
	/// Shared by all instances, so selecting one object first deselects the one selected before it.
	/// </summary>
	static MovableObject selectedObject = null;


	public float holdStartedAt = 0;
	public bool holding = false;

	void Start() {
		OnStart();
	}

	protected virtual void OnStart() {}
	
	void Update() {
		if(GUIViewController.GetSingleton().currentViewMode != GUIViewController.ViewMode.BUILD) return;

		// Example: a press at time 10.0 selects on the first frame after 10.5, unless the press
		// has become a drag or pinch by then.
		if(movable && holding && !selected && Time.time - holdStartedAt > 0.5f && !PinchZoom.currentTouchIsDragOrPinch) {
			PinchZoom.GetSingleton().BuildingPointerUp();
			SelectObject();
			moving = true;
			// Keeps the object at its distance from the pointer instead of jumping under it.
			startTouchOffset = transform.position - Helper.MousePosOnGrid();
		}

		if(moving && Input.touchCount < 2) {
			MoveObject();
		}

		if(moving) {
			if(Input.GetMouseButtonUp(0) || Input.touchCount > 1) {
				moving = false;
				MoveDone();
			}
		}

		if(holding && PinchZoom.currentTouchIsDragOrPinch) {
			holding = false;
		}

		OnUpdate();
	}

	Vector2 startTouchOffset;

	protected override void LateUpdate() {
		base.LateUpdate();
		// The clicked flag is set by DoOnMouseDown in this frame, so a press on this object does
		// not deselect it, while a press anywhere else does.
		if(selected && !clicked && Input.GetMouseButtonDown(0)) {
			DeselectObject();
		}
		clicked = false;
	}
	
	protected virtual void OnUpdate() {}

	protected override void DoOnMouseDown() {
		if(GUIViewController.GetSingleton().currentViewMode != GUIViewController.ViewMode.BUILD) return;
		if(!selected)
			PinchZoom.GetSingleton().BuildingPointerDown();
		clicked = true;
		if(selected && !moving) {
			moving = true;
		}
		holdStartedAt = Time.time;
		holding = true;
	}
	
	protected override void DoOnMouseUp () {
		base.DoOnMouseUp ();
		if(GUIViewController.GetSingleton().currentViewMode != GUIViewController.ViewMode.BUILD) return;
		holding = false;
		DeselectObject();
	}
	
	void MoveObject() {
    	// Example: with startTouchOffset (0.5, 0) and the object at (3, 0), a pointer at (2.8, 0)
    	// is 0.3 away and is ignored. A pointer at (1.5, 0) is 1.0 away, so the object moves to
    	// (2, 0) before snapping.
    	if(Vector2.Distance(transform.position - Helper.MousePosOnGrid(), startTouchOffset) < 1) {
			return;
		}
        transform.position = Helper.MousePosOnGrid() + (Vector3)startTouchOffset;
		UpdateObjectPos();
	}
	
	public virtual void SelectObject() {
		if(selectedObject != null) selectedObject.DeselectObject();
		selectedObject = this;
		this.selected = true;
		var observers = GetComponents<MoveObserver>();
		foreach(var observer in observers)
		{
			observer.OnSelect();
		}
	}

	protected virtual void ColorizeObject(Color color) {
		MeshRenderer[] objs = GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer obj in objs) {
			foreach(Material m in obj.materials) {
				m.SetColor("_HighLightColor", color);
			}
		}
	}

	protected virtual void DeselectObject() {
		this.selected = false;
		selectedObject = null;
		var observers = GetComponents<MoveObserver>();
		foreach(var observer in observers)
		{
			observer.OnDeselect();
		}
	}
	
	public virtual void UpdateObjectPos() {
		Vector3 poss = transform.position;
		poss.z = 0;
		// The z is zeroed and the position snapped using offset before observers hear of the move.
		poss = Helper.RoundPositionToGrid(poss, this.offset);
		transform.position = poss;
		var observers = GetComponents<MoveObserver>();
		foreach(var observer in observers)
		{
			observer.OnMoved();
		}
	}

	public virtual void MoveDone() {
		var observers = GetComponents<MoveObserver>();
		foreach(var observer in observers)
		{
			observer.OnMoveCompleted();
		}
	}

	public void StartWithMove() {
		moving = true;
	}

	#region ICompleteTutorialObjectiveHandler implementation
	public void OnEnterTutorialState (TutorialManager tutorialManager, TutorialManager.TutorialState newState)
	{
		// During any unfinished tutorial state the object is locked in place; Done frees it again.
		movable = newState == TutorialManager.TutorialState.Done;
	}

	public void OnTutorialObjectiveCompleted ()
	{
		// Once an objective is met, the object stays locked until a new tutorial state sets
		// movable again.
		movable = false;
	}
	
	public void OnCompletePhase()
	{

	}
	#endregion

	#region ICompleteTutorialObjectiveHandler implementation

	public void OnTutorialCounterUpdated (int count)
	{
	}

	#endregion
}
