/*
 * Drives the game camera from touch, mouse and scroll input and from pan, zoom, move and follow
 * requests. Each Update either blends back from a building look or runs HandleZoom and then
 * HandleMove, while FixedUpdate steers the camera toward an active look target. Request methods
 * only set targets (lookTarget, zoomTarget, moveTarget); the per-frame handlers ease toward them
 * and clear them once close. OnPanCameraToTarget records the pose to return to, and
 * OnResetCameraPan ends the look and starts the return blend, so the two are expected in that
 * order. Perspective zoom moves the camera along z between minPersp and maxPersp, while
 * orthographic zoom changes orthographicSize between minOrto and maxOrto.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;


public class PinchZoom : GameViewBehaviour, IRoomDamagedHandler, ICastleLoadedHandler, IInspectRoomHandler, IPanCameraToTargetHandler
{
    // CAMERA PAN LIMITS
    private const float limitTop = 70;
    /// <summary>
    /// World-space bounds that HandleMove pushes the visible screen edges back inside of; the side
    /// limit applies on both sides, as -58 on the left and +58 on the right.
    /// </summary>
    private const float limitBottom = -16;
    private const float limitSide = 58;

    // CAMERA PAN AND MOVE VARS
    bool touchDown = false;
    bool moveStarted = false;
    Vector3 touchStart = new Vector3();
    Vector2 touchStartViewport = new Vector2();
    Vector3 lastPos;
    bool blocked = false;
    private float perspectiveZoomSpeed = 0.1f;
    private float orthoZoomSpeed = 0.04f;
    /// <summary>
    /// Aspect-corrected viewport distance the pointer must travel before a press becomes a drag;
    /// 0.05 is about 5% of the screen height.
    /// </summary>
    private float moveBuffer = 0.05f;
    /// <summary>
    /// Camera z range for perspective zoom; z is negative, so -14 is the closest allowed position
    /// and -115 the farthest.
    /// </summary>
    float maxPersp = -14;
    float minPersp = -115;
    /// <summary>
    /// Orthographic size range; a smaller size shows less of the scene, so 5 is fully zoomed in.
    /// </summary>
    private float maxOrto = 25;
    private float minOrto = 5;
	
   
    // CAMERA MULTITOUCH ZOOM VARS
    bool zooming = false;
    /// <summary>
    /// Seconds since the last two-finger frame; HandleZoom keeps zooming true until this passes
    /// 0.1.
    /// </summary>
    float zoomedSince = 0;
    /// <summary>
    /// Touch count when the drag anchor was last set; a change re-anchors the drag so the averaged
    /// input point does not jump.
    /// </summary>
    private int touchCountOnStart = 0;

    
    // CAMERA FOLLOWING
    public bool following = false;
    /// <summary>
    /// Last reported position of the followed object; ReportFollowedObjectPos moves the camera by
    /// the difference from it.
    /// </summary>
    private Vector3 followedLastPos;
    private GameObject gameObjectToFollow;
    /// <summary>
    /// Cached instance filled in lazily by GetSingleton.
    /// </summary>
    private static PinchZoom singleton;

    
    // ZOOM TO INSPECT BUILDING VARS
    private Transform lookTarget;                        // which building we are zooming to
    private Vector3 lookOffset;                          // how far to center building 
    /// <summary>
    /// SmoothDamp velocity shared by the look pan and the return blend; OnPanCameraToTarget resets
    /// it so each look starts from rest.
    /// </summary>
    private Vector3 lookVel;
    private float lookTargetFov;
    private float fovVel;
    public float panDamp = 0.12f;

    private GameObject lookUITarget;                    // ui element we want to attach to if it's there
    private Vector3 lookCenterPos;

    private Vector3 posOnLookStart;                     // where the camera was when zooming started
    private float fovOnLookStart;
    private Quaternion rotOnLookStart;
    private Vector3 lastLookPos;                        // where the camera was last when looking at a building
    private Quaternion lastLookRot;
    private bool returningFromLook;

    /// <summary>
    /// Static, so other code can check whether the current touch is a drag or pinch; it stays true
    /// through the 0.1 second grace after a pinch.
    /// </summary>
    public static bool currentTouchIsDragOrPinch = false;

    /// <summary>
    /// If left unassigned in the inspector, Awake takes the Camera on this object; some conversions
    /// use Camera.main instead of this field.
    /// </summary>
    public Camera camera;
    void Awake()
    {
        // Runs the base class setup before the camera field is resolved.
        base.Awake();
        if ( camera == null)
        {
            camera = GetComponent<Camera>();
        }
    }

    public static PinchZoom GetSingleton()
    {
        // Uses Unity's overloaded bool test, so a destroyed instance also triggers a fresh scene
        // search.
        if (!singleton)
        {
            singleton = UnityEngine.Object.FindObjectOfType(typeof(PinchZoom)) as PinchZoom;
        }
        return singleton;
    }

    void FixedUpdate()
    {
        // The look pan runs on the fixed step; inside FixedUpdate, Time.deltaTime gives the fixed
        // step length, so the rotation speeds stay per second.
        if (lookTarget != null)
        {
            HandleLookTarget();
        }
    }

    void Update () 
	{
	    // Recomputed every frame from the drag and pinch state, so the static flag lags input by
	    // at most one frame.
	    if (moveStarted || zooming)
	    {
            currentTouchIsDragOrPinch = true;
        }
	    else
	    {
            currentTouchIsDragOrPinch = false;
        }
     

        // zooming / panning back from a looking at building
        if (lookTarget == null)
        {
            // While a look is active or the camera is still returning from one, pinch, scroll and
            // drag input are ignored.
            if ( returningFromLook)
            {
                HandleReturnFromLook();
            }
            else
            {
                HandleZoom();
                HandleMove();
            }
        }
        // looking at a building setup
        else
        {
            // Only when the pan was started with tapAnywhereToCancel does any new touch or left
            // click during a look start the return.
            if (tapAnywhereToCancelPan)
            {
                foreach (Touch touch in Input.touches)
                {
                    if (touch.phase == TouchPhase.Began)
                    {
                        OnResetCameraPan();
                        break;
                    }
                }
               
                
                if (Input.GetMouseButtonDown(0))
                {
                    OnResetCameraPan();
            }
    }
}
    }


    
    // ZOOM TO POSITION FUNCTION USED FOR LOOKING AT A BUILDING
    void HandleLookTarget()
    {
        // Defaults to the screen centre; with a UI target it becomes the point on screen where the
        // target should appear.
        Vector3 viewportPosition = new Vector3(0.5f, 0.5f, 0);

        WorldPivot pivot = lookTarget.GetComponentInChildren<WorldPivot>();
        // Scales the look offset per building; without a WorldPivot the offset is used as given.
        float scaleMultipler = pivot != null ? pivot.scaleMultiplier : 1;

        float aspect = (float)Screen.width / Screen.height;
        // Normalises to a 4:3 screen: on 16:9 the aspect is 1.778, divided by 1.333 gives 1.333,
        // so a multiplier of 1 becomes 0.75 and the camera sits closer on wider screens.
        scaleMultipler /= aspect / (4.0f / 3);

        Vector3 centerObject = pivot != null ? pivot.transform.position : lookTarget.position;

        // Eases the camera from where it stood toward the pivot plus the scaled offset, using
        // panDamp as the smoothing time.
        lookCenterPos = Vector3.SmoothDamp(lookCenterPos, centerObject + lookOffset * scaleMultipler, ref lookVel, panDamp);
        transform.position = lookCenterPos;

        // This distance is used as the depth for both viewport conversions below, so they lie on
        // the plane of the target.
        float lookDist = Vector3.Distance(transform.position, centerObject);

        if (lookUITarget != null && uiCamera != null)
        {
            // Locates the UI element through the UI camera so the building can be framed beside an
            // on-screen panel.
            viewportPosition = uiCamera.cam.WorldToViewportPoint(lookUITarget.transform.position);
        }

        // target x and y positions on screen
        viewportPosition.z = lookDist;

        // Two world points at the same depth, one at the screen centre and one at the wanted
        // viewport point; their difference is the shift that moves the target from the centre to
        // that point.
        Vector3 pWorld0 = camera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, lookDist));
        Vector3 pWorld1 = camera.ViewportToWorldPoint(viewportPosition);

        if (lookUITarget != null)
        {
            // With a UI target the camera turns at 360 degrees per second, before the offset shift
            // is applied.
            transform.rotation = Quaternion.RotateTowards(transform.rotation,
                                                          Quaternion.LookRotation((centerObject - transform.position).normalized),
                                                          Time.deltaTime * 360);
        }

        // Without a UI target both points coincide and this leaves the eased position unchanged.
        transform.position = lookCenterPos + (pWorld0 - pWorld1);

        // rotate towards look target when looking at piece for the first time

        if (lookUITarget == null)
        {
            // Without a UI target the turn is gentler, 90 degrees per second, and is measured from
            // the shifted position.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, 
                                                          Quaternion.LookRotation((centerObject - transform.position).normalized), 
                                                          Time.deltaTime * 90);
        }
       
        // Eases the field of view to 30 or 45, whichever OnPanCameraToTarget chose.
        camera.fieldOfView = Mathf.SmoothDamp(camera.fieldOfView, lookTargetFov, ref fovVel, panDamp);
        
        // we want to turn off this function eventually, as when we get to the spot of centering
        // it'll interuppt the player - do a quick check when we're close enough
        if (!rotatorSet && Vector3.Distance(lookCenterPos, centerObject + lookOffset * scaleMultipler) < 0.1f )
        {
            // Runs once per look, when the eased centre is within 0.1 units of its goal;
            // RotateAround then orbits the pivot, and rotatorSet keeps this from repeating every
            // step.
            RotateAround rotator = GetComponentInChildren<RotateAround>();
            if (rotator != null)
            {
                rotator.ResetPan();
                // in the case of the multipivot, look at doesn't sit at the end of the rot ray like
                // single pivots, so set the rotation point to match
                rotator.target = pivot != null ? pivot.transform : lookTarget;
                rotatorSet = true;
                // Pause(2) holds off RotateAround for 2 seconds while the camera settles.
                rotator.Pause(2);
            }
        }

        // Rises by deltaTime / panDamp each step, so it goes from 0 to 1 in about panDamp seconds
        // (0.12 by default); OnPanCameraToTarget resets it to 0.
        viewportPositionWeight += Time.deltaTime / panDamp;
        viewportPositionWeight = Mathf.Clamp(viewportPositionWeight, 0, 1);

    }
    
    /// <summary>
    /// Cleared by OnPanCameraToTarget so each new look hands the pivot to RotateAround again.
    /// </summary>
    private bool rotatorSet = false;
    
    
    // CAMERA RESET BACK POSITION FUNCTION
    void HandleReturnFromLook()
    {

        // Uses half of panDamp, so the return is quicker than the pan in.
        transform.position = Vector3.SmoothDamp(transform.position, posOnLookStart, ref lookVel, panDamp / 2);

        // Share of the path already covered, from 0 at the last look position to 1 at the start
        // position. It drives the rotation lerp so rotation finishes with position; when both points
        // coincide with the camera (a look closed before it moved) the path is done.
        float posDistTotal = Vector3.Distance(transform.position, lastLookPos) +
                             Vector3.Distance(transform.position, posOnLookStart);
        float posDistPercentage = posDistTotal > 0 ? Vector3.Distance(transform.position, lastLookPos) / posDistTotal : 1f;

        // Example: 3 units from the last look position and 1 from the start gives 3 / 4 = 0.75, so
        // the rotation is three quarters of the way back.
        transform.rotation = Quaternion.Lerp(lastLookRot, rotOnLookStart, posDistPercentage);


        // fovOnLookStart is set to 45 by OnPanCameraToTarget, so the return always ends at a 45
        // degree view.
        camera.fieldOfView = Mathf.SmoothDamp(camera.fieldOfView, fovOnLookStart, ref fovVel, panDamp / 2);

        // Done once within 0.1 units and 1 degree of the start pose; clearing returningFromLook
        // lets Update resume zoom and drag on the next frame.
        if (Vector3.Distance(transform.position, posOnLookStart) < 0.1f && Quaternion.Angle(transform.rotation, rotOnLookStart) < 1)
        {
            returningFromLook = false;

            RotateAround rotator = GetComponentInChildren<RotateAround>();
            if (rotator != null)
            {
                // Clearing the orbit target stops RotateAround from orbiting the building that was
                // looked at.
                rotator.target = null;
                rotator.ResetPan();
            }
        }
    }



    
    // CAMERA MOVE TO WORLD POSITION
    Vector3 GetInputPos()
    {
        // With touches the input point is the average of all of them, so multi-finger drags follow
        // the centroid; otherwise the mouse position is used.
        Vector3 inputPos = Vector3.zero;
        if (Input.touchCount > 0)
        {
            Vector2 center = Vector2.zero;

            foreach (var touch in Input.touches)
            {
                center += touch.position;
            }
            center /= Input.touchCount;

            inputPos = center;
        }
        else
        {
            inputPos = Input.mousePosition;
        }

        // The camera's own z is passed as the depth and the result is flattened to z = 0, so
        // deltas between calls only move the camera in x and y.
        inputPos = Camera.main.ScreenToWorldPoint(inputPos + new Vector3(0, 0, transform.position.z));
        inputPos.z = 0;
        
        if (camera.orthographic)
        {
            // Orthographic results are negated, which reverses the sign of drag deltas in that
            // mode.
            inputPos *= -1;
        }
        return inputPos;
    }
    
    // MOVE FUNCTION
    private Vector3? moveTarget = null;
    private Vector3 moveTargetVel;

    void HandleMove()
    {
        // did camera have target not being manipulated by touch
        if (moveTarget != null)
        {
            // An automatic move takes priority and returns early, so drag and the bounds check are
            // skipped until the camera is within 0.1 units; the camera keeps its current z
            // throughout.
            Vector3 ourMoveTarget = moveTarget.GetValueOrDefault();
            Vector3 targetzPos = new Vector3(ourMoveTarget.x, moveTarget.GetValueOrDefault().y, transform.position.z);
            
            transform.position = Vector3.SmoothDamp(transform.position, targetzPos, ref moveTargetVel, 0.25f);

            if (Vector3.Distance(transform.position, targetzPos) < 0.1f)
            {
                moveTarget = null;
            }
            
            return;
        }
        
        // Any touch over a UI element stops a new drag from starting, as does the mouse pointer in
        // the check below.
        bool touchOverGameObject = false;
        if (EventSystem.current != null)
        {
            foreach (var touch in Input.touches)
            {
                if (EventSystem.current.IsPointerOverGameObject(touch.fingerId))
                {
                    touchOverGameObject = true;
                    break;
                }
            }
        }

        // drag camera
        if (!touchDown && Input.GetMouseButtonDown(0) && !blocked)
        {
            // A press starts a drag only when it is not over UI and OnBlockingTouch has not set
            // blocked; a drag already in progress is not affected by blocked.
            if ((EventSystem.current == null || !EventSystem.current.IsPointerOverGameObject()) && !touchOverGameObject)
            {
                PointerDown();
            }
        }
        else if (touchDown)
        {
            // if touch count has changed ignore crazy position changes
            if (Input.touchCount != touchCountOnStart)
            {
                // Re-anchors when fingers are added or lifted, since the averaged centroid would
                // otherwise jump and move the camera.
                touchCountOnStart = Input.touchCount;
                touchStart = GetInputPos();
                lastPos = touchStart;
            }

            // Both x values are scaled by the aspect ratio so distance is measured in
            // screen-height units; on 16:9 a sideways move of 0.03 of the width becomes 0.053,
            // passes 0.05 and starts the drag.
            if ( !moveStarted && Vector2.Distance(Vector2.Scale(touchStartViewport, new Vector2((float)Screen.width / (float)Screen.height, 1)), camera.ScreenToViewportPoint(Vector2.Scale(Input.mousePosition,new Vector2((float)Screen.width / (float)Screen.height,1)))) > moveBuffer )
            {
                moveStarted = true;
            }

            if (moveStarted)
            {
                // Moves by the input change since the previous frame; lastPos is updated even
                // before the drag starts, so motion under the threshold is never applied.
                transform.position += GetInputPos() - lastPos;
            }

            
            lastPos = GetInputPos();
        }
    
        
        // end drag camera
        if (touchDown && Input.GetMouseButtonUp(0))
        {
            // Release ends the drag; a new press is needed to drag again.
            EndMove();
        }
        
        // check for reigon boundaries
        Vector3 bottomLeft = camera.ScreenToWorldPoint(new Vector3(0, 0, 0));
        // Visible screen corners in world space, used to find how far the view reaches past the
        // limits.
        Vector3 topRight = camera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        Vector3 bounce = new Vector3();
        
        float bottom = bottomLeft.y;
        float top = topRight.y;
        float left = bottomLeft.x;
        float right = topRight.x;
        
        if (camera.orthographic)
        {
            // In orthographic mode the bottom edge is treated as 18 units higher before the check.
            bottom += 18;
        }
        
        // The camera is pushed back by the overshoot, one edge per axis, with bottom checked
        // before top; a bottom edge at -20 gives a push of +4 in y.
        if (bottom < limitBottom)
        {
            bounce += new Vector3(0, limitBottom - bottom, 0);
        } else if (top > limitTop)
        {
            bounce += new Vector3(0, limitTop - top, 0);
        }
        
        if (left < -limitSide)
        {
            bounce += new Vector3(-limitSide - left, 0, 0);
        } else if (right > limitSide)
        {
            bounce += new Vector3(limitSide - right, 0, 0);
        }
        
        // Applied at once each frame, so the view cannot rest outside the limits.
        transform.position += bounce;
    }

    void PointerDown()
    {
        // Starting a drag cancels object following, so the user can pan away from a followed
        // object.
        following = false;
        touchDown = true;
        touchStart = GetInputPos();
        // Stored in viewport units; the drag threshold scales it by the aspect ratio.
        touchStartViewport = camera.ScreenToViewportPoint(Input.mousePosition);
        lastPos = touchStart;
        touchCountOnStart = Input.touchCount;
    }

    void EndMove()
    {
        touchDown = false;
        moveStarted = false;
        // Clearing the count makes the next drag re-anchor from its own start.
        touchCountOnStart = 0;
    }


    /// <summary>
    /// Lets building drag code start the camera drag directly, without the UI and blocked checks
    /// that a plain press goes through.
    /// </summary>
    public void BuildingPointerDown()
    {
        PointerDown();
    }

    public void BuildingPointerUp()
    {
        EndMove();
    }

    // prevent camera drag for reasons other than building dragging
    public void OnBlockingTouch()
    {
        // Stays in force until BlockingTouchReleased is called.
        blocked = true;
    }

    public void BlockingTouchReleased()
    {
        blocked = false;
    }

    // CAMERA PINCH ZOOM FUNCTION
    private float? zoomTarget = null;
    
    void HandleZoom()
    {
        
        // maintain gesture highlight for a bit when we release fingers so we dont drag too
        if (zooming)
        {
            // Keeps zooming true for 0.1 seconds after the last two-finger frame so lifting
            // fingers one at a time does not count as a drag.
            zoomedSince += Time.deltaTime;
            if (zoomedSince > 0.1f)
            {
                zooming = false;
            }
        }
        
        // auto zooming takes priority
        if (zoomTarget != null)
        {
            // Velocity restarts at zero each frame, so the 0.1 second SmoothDamp behaves like a
            // steady per-frame ease.
            float vel = 0;
            
            if (camera.orthographic)
            {
                float targetPos = zoomTarget.GetValueOrDefault();
                camera.orthographicSize = Mathf.SmoothDamp(camera.orthographicSize, targetPos, ref vel, 0.1f);

                if (Mathf.Abs(targetPos - camera.orthographicSize) < 0.1f)
                {
                    zoomTarget = null;
                }
            }
            else
            {
                // go back as 0ffset from maxPersp and minPersp, within them so the zoom can settle
                float targetPos = Mathf.Clamp(zoomTarget.GetValueOrDefault() / maxOrto * minPersp, minPersp, maxPersp);
                
                // The target is in orthographic-size units: zoomTarget / maxOrto * minPersp maps
                // 12.5 to -57.5, clamped to the -115 to -14 range.
                Vector3 zPos = new Vector3(transform.position.x, transform.position.y, transform.position.z);
                zPos.z = Mathf.SmoothDamp(zPos.z, targetPos, ref vel, 0.1f);
                zPos.z = Mathf.Clamp(zPos.z, minPersp, maxPersp);
                transform.position = zPos;

                if (Mathf.Abs(targetPos - zPos.z) < 0.1f)
                {
                    zoomTarget = null;
                }
            }
            
            // Auto zoom skips pinch and scroll input until it finishes.
            return;
        }
        
        // detect start of pinch
        if ( Input.touchCount == 2 )
        {
            // Exactly two touches count as a pinch; three or more fingers are not handled here.
            zooming = true;
            zoomedSince = 0;
            
            // store various refs to see when the user has started the gesture on this update
            // and what it is we're measuring
            
            bool justStarted = false;
            
            foreach( Touch touch in Input.touches )
            {
                if ( touch.phase == TouchPhase.Began )
                {
                    justStarted = true;
                }
            }
            
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);
            Vector3 touchZeroV = camera.ScreenToViewportPoint(touchZero.position);
            Vector3 touchOneV = camera.ScreenToViewportPoint(touchOne.position);
            
            if (justStarted)
            {
                // On the first frame of a pinch the baseline is the current finger spread, so the
                // zoom starts with no jump.
                zoomStartViewportDistance = Vector3.Distance(touchZeroV, touchOneV);
                zoomStartCameraZ = -transform.position.z;
            }
            
            // do the zoom            
            float viewportDistance = Vector3.Distance(touchZeroV, touchOneV);
            
            if (camera.orthographic)
            {
                // Spreading fingers zooms in: a 0.02 viewport increase gives 0.02 * 100 * 0.04 *
                // -10 = -0.8 size, kept within 5 to 25.
                camera.orthographicSize += (viewportDistance - zoomStartViewportDistance) * 100 * orthoZoomSpeed * -10;
                camera.orthographicSize = Mathf.Max(camera.orthographicSize, minOrto);
                camera.orthographicSize = Mathf.Min(camera.orthographicSize, maxOrto);
            }
            else
            {
                Vector3 zPos = new Vector3(transform.position.x, transform.position.y, transform.position.z);
                // A 0.02 viewport increase moves the camera 2 units closer along z, kept within
                // the perspective range.
                zPos.z = zPos.z + (viewportDistance - zoomStartViewportDistance) * 100;
                zPos.z = Mathf.Clamp(zPos.z, minPersp, maxPersp);
                transform.position = zPos;
            }

            
            // set the new start position to adjust for changing pinch stance
            zoomStartViewportDistance = Vector3.Distance(touchZeroV, touchOneV);
            // The baseline is reset every frame, so each frame applies only the spread change
            // since the previous one.
            zoomStartCameraZ = -transform.position.z;
        }
        
        // zoom through mouse scroll
        // Zoom in
        var scroll = Input.GetAxis("Mouse ScrollWheel");
        
        if (Mathf.Abs(scroll) > 0f)
        {
            if (camera.orthographic)
            {
                // A scroll of 0.1 changes size by -0.08, so scrolling up zooms in.
                camera.orthographicSize += -scroll * orthoZoomSpeed * 20f;
                camera.orthographicSize = Mathf.Max(camera.orthographicSize, minOrto);
                camera.orthographicSize = Mathf.Min(camera.orthographicSize, maxOrto);

                // temporary solution to mouse scroll zoom into mouse position
                if ( scroll > 0 && camera.orthographicSize != minOrto)
                {
                    // Zooming in also shifts the camera 10% of the way from the screen centre
                    // toward the pointer's world point, except at the minimum size.
                    var mouseWorld = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    var centreWorld = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height / 2, 0));
                    Vector3 delta = mouseWorld - centreWorld;

                    // this doesn't work consistantly when zoomed in close to the scene
                    transform.position += delta * 0.1F;
                }
            }
            else
            {
                Vector3 zPos = transform.position;
                // Subtracting a negated scroll adds it: a scroll of 0.1 moves the camera 0.2 units
                // closer.
                zPos.z = zPos.z - -scroll * perspectiveZoomSpeed * 20f;
                zPos.z = Mathf.Clamp(zPos.z, minPersp, maxPersp);
                transform.position = zPos;
            }
        }
    }
    
    public void StartFollowing(Vector3 pos, GameObject go)
    {
        // Ignored while already following, so the first followed object keeps the camera until
        // StopFollowing.
        if ( !following )
        {
            gameObjectToFollow = go;
            following = true;
            followedLastPos = pos;
        }
    }

    public void StopFollowing()
    {
        following = false;
        gameObjectToFollow = null;
    }
    
    public void StopFollowing(GameObject go)
    {
        // Only stops if the given object is the one being followed, so one object cannot end
        // another's follow.
        if (gameObjectToFollow == go)
        {
            StopFollowing();
        }
    }
    
    public void ReportFollowedObjectPos(Vector3 pos, GameObject go)
    {
        if (following && gameObjectToFollow == go)
        {
            // Does nothing while the camera is at the farthest perspective zoom.
            if (camera.transform.position.z > minPersp)
            {
                Vector3 viewPortPos = Camera.main.WorldToScreenPoint(pos);
                float x = Mathf.Abs(viewPortPos.x - Screen.width * 0.5f);
                // Positive only when the object is within 20% of the screen height of the top or
                // bottom edge.
                float y = Mathf.Abs(viewPortPos.y - Screen.height * 0.5f) - Screen.height * 0.3f;
                // True when the object sits on the side of centre it is moving toward, or near the
                // top or bottom edge; on a 1920 wide screen, an object at x 1200 moving right
                // qualifies.
                bool isBeyondMid = (Mathf.Sign(viewPortPos.x - Screen.width * 0.5f) == Mathf.Sign(pos.x - followedLastPos.x) && x > 0) || y > 0;
                
                Vector3 diff = pos - followedLastPos;

                if (isBeyondMid)
                {
                    transform.position += diff;
                }
                
                // Advanced every report, so each call only applies movement since the previous
                // one.
                followedLastPos += diff;
            }
        }
    }
    
    
    public void OnDisplayInspectRoom( BuildingPiece buildingPiece )
    {
		// The fixed offset is (-30, 0, -45) * 0.66 = (-19.8, 0, -29.7); the UI target is looked up
		// after the call because the pan resets it to null.
		OnPanCameraToTarget(buildingPiece.transform, new Vector3(-30, 0, -45) * 0.66F);
        lookUITarget = GameObject.FindGameObjectWithTag("inspect 3d target");
    }
    
    public void OnHideInspectRoom()
    {
        OnResetCameraPan();
    }

	private bool tapAnywhereToCancelPan = false;
	private Action notifyWhenPanEnds;
	
    /// <summary>
    /// Ignored while a look or return is in progress; in orthographic mode it jumps to the target's
    /// x and y and starts no look.
    /// </summary>
    public void OnPanCameraToTarget(Transform target, Vector3 offset, bool tapAnywhereToCancel = false, Action notifyWhenPanResets = null, bool tightenFieldOfView = true)
    {
        if (lookTarget != null || returningFromLook)
        {
            return;
        }

        if (camera.orthographic)
        {
            transform.position = new Vector3(target.position.x, target.position.y, transform.position.z);
            return;
        }

		tapAnywhereToCancelPan = tapAnywhereToCancel;
        notifyWhenPanEnds = notifyWhenPanResets;
        looking = true;

		lookTarget = target;
        lookOffset = offset;
        // 30 degrees narrows the view onto the building; 45 matches the view the return blend goes
        // back to.
        lookTargetFov = !tightenFieldOfView ? 45 : 30;
        lookCenterPos = transform.position;

        lookUITarget = null;
        posOnLookStart = transform.position;
        // The return pose is fixed to the identity rotation and 45 degree view, whatever the
        // camera had before the look.
        rotOnLookStart = Quaternion.identity;
        fovOnLookStart = 45;

        lookVel = Vector3.zero;
        fovVel = 0;
        rotatorSet = false;

        // Ends any drag in progress so the look is not fought by input.
        EndMove();
        
        if ( GetComponentInChildren<AccelerationPanning>() != null )
        {
           GetComponentInChildren<AccelerationPanning>().panEnabled = false;             
        }

        // Cancels a delayed re-enable from an earlier reset so acceleration panning stays off
        // during this look.
        confirmReEnableAccelerator = false;
        
        zoomTarget = null;

        viewportPositionWeight = 0;
    }

	public void OnResetCameraPan()
	{
        // Nothing to return from unless a look started (a window may close without one).
        if (camera.orthographic || !looking)
        {
            return;
        }
        looking = false;

        zoomTarget = null;
        lookTarget = null;
        returningFromLook = true;
        // The pose at reset is the start of the return blend.
        lastLookPos = transform.position;
        lastLookRot = transform.rotation;
        EndMove();


	    // AccelerationPanning is turned back on after a delay; a new pan in the meantime clears
	    // the flag and cancels it.
	    confirmReEnableAccelerator = true;
        DelayThenDo(1, () =>
	    {
            if (confirmReEnableAccelerator && GetComponentInChildren<AccelerationPanning>() != null)
            {
                GetComponentInChildren<AccelerationPanning>().panEnabled = true;             
            }   
	    }
        );

		// notify the pan completion monitor
		if (notifyWhenPanEnds != null)
		{
			// The callback runs when the return starts, not when it finishes, and is cleared so it
			// fires once.
			notifyWhenPanEnds ();
			notifyWhenPanEnds = null;
        }
    }

    public void OnResetCameraZoom()
    {
        // Cancels a pending automatic zoom; it does not change the current zoom.
        zoomTarget = null;
    }
    
    public void OnMoveCameraToTarget( Vector3 worldPosition )
    {
        // HandleMove eases toward this point's x and y and keeps the current z.
        moveTarget = worldPosition;
    }
    
    public void OnZoomCameraBy( float zoom )
    {
        // The value is in orthographic-size units; perspective mode maps it to a camera z in
        // HandleZoom.
        zoomTarget = zoom;
    }
    
    public void OnZoomToViewEntireCastle( bool instant = false )
    {
        ViewEntireCastle(instant);
    }

    /// <summary>
    /// Frames a box around the positions of all DestroyablePiece objects, plus a margin, and either
    /// sets the camera directly or sets move and zoom targets.
    /// </summary>
    public void ViewEntireCastle(bool instant)
    {
        List<DestroyablePiece> buildings = DestroyablePiece.GetAllPieces();
        List<ConstructionPiece> unbuilt = new List<ConstructionPiece>();
        
        float minX = float.PositiveInfinity;
        float maxX = float.NegativeInfinity;
        // The y range starts at 0 at both ends and only maxY grows, so 0 always lies inside the
        // framed height.
        float maxY = 0;
        float minY = 0;
        
        for(int i = 0; i < buildings.Count; i++)
        {
            DestroyablePiece current = buildings[i];
            if (current.transform.position.x < minX)
            {
                minX = current.transform.position.x;
            }
            if (current.transform.position.x > maxX)
            {
                maxX = current.transform.position.x;
            }
            if (current.transform.position.y > maxY)
            {
                maxY = current.transform.position.y;
            }
        }

        for (int i = 0; i < unbuilt.Count; i++)
        {
            ConstructionPiece cp = unbuilt[i];
            if (cp.transform.position.x < minX)
            {
                minX = cp.transform.position.x;
            }
            if (cp.transform.position.x > maxX)
            {
                maxX = cp.transform.position.x;
            }
            if (cp.transform.position.y > maxY)
            {
                maxY = cp.transform.position.y;
            }
        }

        // With no pieces at all the x range starts at 0 too, so the centre stays a number.
        if (minX > maxX)
        {
            // With no pieces, minX is still infinity and maxX negative infinity; this gives a
            // range of 0 before the margin.
            minX = maxX = 0;
        }


        float aspect = (float) Screen.width / Screen.height;
        // World units added on every side of the box.
        float margin = 13;

        minX -= margin;
        maxX += margin;
        maxY += margin;
        minY -= margin;

        if (camera.orthographic)
        {
            // Half of the larger of the height and width / aspect; x from -33 to 33 and y from -13
            // to 43 on 16:9 gives max(37.1, 56) / 2 = 28, capped to 25.
            camera.orthographicSize = Mathf.Max((maxX - minX) / aspect, maxY - minY) / 2;
            camera.orthographicSize = Mathf.Min(camera.orthographicSize, maxOrto);
            transform.position = new Vector3((minX) * 0.5f + (maxX) * 0.5f,
                                             maxY * 0.5f + minY * 0.5f,
                                             transform.position.z);
        }
        else
        {
            float size = Mathf.Max(maxX - minX, maxY - minY);

            // With a 45 degree field of view tan is 1, so a 66 unit box puts the camera 66 units
            // back.
            float dist = size / Mathf.Tan(camera.fieldOfView * Mathf.Deg2Rad);

            if (instant)
            {
                transform.position = new Vector3((minX) * 0.5f + (maxX) * 0.5f,
                    maxY * 0.5f + minY * 0.5f,
                   -dist);
            }
            else
            {
                // Converted to orthographic-size units so HandleZoom maps it back: -66 / -115 * 25
                // = 14.35, and 14.35 / 25 * -115 = -66.
                zoomTarget = -dist / minPersp * maxOrto;
                moveTarget = new Vector2((minX) * 0.5f + (maxX) * 0.5f,
                    maxY * 0.5f + minY * 0.5f);
            }
        }
    }
    
    public void OnCastleLoaded()
    {
        // Frames the whole castle at once when loading completes, with no easing.
        ViewEntireCastle(true);
    }
    
    public void RoomDamaged(BuildingPiece piece, float damage)
    {
        if (animator == null)
        {
            return;
        }
        
        // Shakes only when the piece's taken force has reached what it can endure.
        if (piece.forceTaken >= piece.forceToEndure)
        {
            animator.SetTrigger("shake");
        }
    }

    private bool confirmReEnableAccelerator = false;
    private bool looking = false;
    private float zoomStartWorldDistance;
    private float zoomStartViewportDistance;
    private float zoomStartCameraZ;
    private float viewportPositionWeight;
}
