/*
 * Callbacks a MovableObject sends to components on its GameObject.
 */
using UnityEngine;

public abstract class MoveObserver : MonoBehaviour {
	public abstract void OnMoveCompleted();
	public abstract void OnMoved();
	public abstract void OnSelect();
	public abstract void OnDeselect();
}
