/*
 * Moves a UI element from a start point toward a target while an Animation clip plays. Update
 * places the element at the movementFactor fraction of the way from start to target. When
 * animationDone turns true, the move stops and onComplete is called. This class never writes
 * movementFactor, and it only resets animationDone to false.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animation))]
public class WorldPosToUiTweener : GameViewBehaviour
{
    public float movementFactor;
    
    protected Animation tweenAnimation;
    
    Vector2 startPos;
    Vector2 targetPos;

    System.Action<WorldPosToUiTweener> onComplete;

    public bool animationDone;

    bool running;

    Transform targetTransform;
    
    protected override void Awake ()
    {
        base.Awake ();

        tweenAnimation = GetComponent<Animation>();
    }

    /// <summary>
    /// The world start point is mapped through the main camera's viewport into uiCamera world
    /// space. targetTransform is cleared so that Update keeps this fixed target.
    /// </summary>
    public void MoveTo(Vector3 startWorldPos, Vector2 targetUiPos, System.Action<WorldPosToUiTweener> onComplete, bool disappearOnComplete)
    {
        targetPos = targetUiPos;
        targetTransform = null;

        SetupMove(uiCamera.cam.ViewportToWorldPoint(Camera.main.WorldToViewportPoint(startWorldPos)), onComplete, disappearOnComplete);
    }

    /// <summary>
    /// targetPos is not set here; Update recomputes it from the transform each frame, so the
    /// element follows a moving target.
    /// </summary>
    public void MoveTo(Vector2 startUiPos, Transform targetTransform, System.Action<WorldPosToUiTweener> onComplete, bool disappearOnComplete)
    {
        this.targetTransform = targetTransform;

        SetupMove(startUiPos, onComplete, disappearOnComplete);
    }
	
	void SetupMove (Vector2 startUiPos, System.Action<WorldPosToUiTweener> onComplete, bool disappearOnComplete)
    {
        running = true;
        animationDone = false;

        startPos = startUiPos;
        this.onComplete = onComplete;

        tweenAnimation.Play(disappearOnComplete ? "move_disappear" : "move");

        // Running Update at once places the element in the same frame instead of one frame later.
        Update ();
    }

    public void Reset()
    {
        running = false;
        animationDone = false;

        tweenAnimation.Stop();
    }

    void Update()
    {
        if (!running)
        {
            return;
        }

        if (targetTransform != null)
        {
            targetPos = uiCamera.cam.ViewportToWorldPoint(Camera.main.WorldToViewportPoint(targetTransform.transform.position));
        }

        Vector2 interpolateToWorldPos;
        // For example, with movementFactor 0.25, start x 0 and target x 100, x is 25. Mathf.Lerp
        // clamps the factor to the 0 to 1 range.
        interpolateToWorldPos.x = Mathf.Lerp(startPos.x, targetPos.x, movementFactor);
        interpolateToWorldPos.y = Mathf.Lerp(startPos.y, targetPos.y, movementFactor);

        transform.position = interpolateToWorldPos;

        // Assigning a Vector2 sets world z to 0; zeroing local z then keeps the element on its
        // parent's plane.
        var pos = transform.localPosition;
        pos.z = 0;

        transform.localPosition = pos;


        // Setting running to false stops later Updates, so onComplete fires once per move.
        if (animationDone)
        {
            running = false;
            tweenAnimation.Stop();

            if (onComplete != null)
            {
                onComplete(this);
            }
        }
    }
}
