/*
 * Runs an attack launcher that either flings the selected ammo along an aimed arc (Flick style) or
 * drops it at the tapped point (Drop style). SelectAmmo stores an AttackInventory config only when
 * that config's useLauncher flag matches controlStyle. BeginDrag, Drag and EndDrag turn pointer
 * travel into a clamped launch velocity and preview the arc with the guide transforms. Tap
 * projects the pointer onto the z = 0 plane instead. Both EndDrag and Tap spawn through DoSpawn,
 * which spends inventory before it instantiates, and then call CheckAmmoAfterLaunch. Optionally
 * the launcher sinks toward an altitude shared by all instances and derived from the tallest
 * destroyable piece.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class AerialLauncher : GameViewBehaviour, IAttackHandler, ISelectAmmoHandler
{
    #region Overrides of MonoBehaviour

	/// <summary>
	/// Types of ammo.
	/// </summary>
	public enum AmmoType
	{
		/// <summary>
		/// The first five values match the slots of ammoCounter that GetStringCounter fills; the
		/// dragon types have no slot.
		/// </summary>
		AMMO_STONE = 0,
		AMMO_FIRE_BALL = 1,
		WARRIOR = 2,
		WIZARD = 3,
		YETI = 4,
		DRAGON = 5,
		WHELP = 6,
		FIRE_DRAGON = 7,
		ICE_DRAGON = 8,
		BOLT_DRAGON = 9
	}


	/// <summary>
	/// Flick accepts only configs with useLauncher set, and Drop accepts only those without it;
	/// SelectAmmo rejects any mismatch.
	/// </summary>
	public enum ControlStyle{ Flick, Drop}


    // Array for data logging
    int[] ammoCounter = new int[5];

    /// <summary>
    /// Preview markers placed along the predicted flight path while dragging; they are hidden at
    /// start, on a cancelled or finished launch and when the selection is cleared.
    /// </summary>
    public List<Transform> guides;

    /// <summary>
    /// Null means nothing is selected; DoSpawn, BeginDrag, Drag and Tap all stop early on null.
    /// </summary>
    AttackInventory.AmmoConfig selected;
    /// <summary>
    /// Final multiplier on the launch velocity, applied after the force magnitude is clamped to
    /// [minForce, maxForce].
    /// </summary>
    public float startSpeed;
    public float maxForce;
    public float minForce = 0;
    /// <summary>
    /// Signed angles in degrees from +x, positive upward; the aim direction is clamped into this
    /// range.
    /// </summary>
    public float minimumAimingAngle;
    public float maximumAimingAngle;

    public bool moveDependingOnTheBuilding;

    /// <summary>
    /// Static, so every launcher shares one altitude, recomputed at most once every 3 seconds.
    /// </summary>
    private static float targetAlt;
    /// <summary>
    /// Per-instance descent target, which is the shared altitude plus a small random offset.
    /// </summary>
    float lastTarget = 0;

    /// <summary>
    /// Starts at negative infinity so that the first GetAltitude call always rescans the scene.
    /// </summary>
    private static float lastUpdated = -Mathf.Infinity;

    /// <summary>
    /// Returns the highest DestroyablePiece y plus 15, but never less than 20. A tallest piece at y
    /// = 12 gives 27; one at y = 3, or no pieces at all, gives 20.
    /// </summary>
    private static float GetAltitude()
    {
        var time = Time.time;
        if (lastUpdated + 3 < time)
        {
            lastUpdated = time;
            var max = 0f;
            foreach (var piece in GameObject.FindObjectsOfType<DestroyablePiece>())
            {
                max = Mathf.Max(piece.transform.position.y, max);
            }

            targetAlt = Mathf.Max(20,max + 15);
        }

        return targetAlt;
    }

    void Start()
    {

        // Snaps straight to the shared altitude on start, so the gradual descent in Update only
        // handles later changes.
        if (moveDependingOnTheBuilding)
        {
            var pos = transform.position;
            pos.y = GetAltitude();
            transform.position = pos;
        }

        // Ammo-dependent objects stay hidden until SelectAmmo succeeds.
        foreach (var go in enableWhenAmmoSelected)
        {
            go.SetActive(false);
        }

        foreach (var guide in guides)
        {
            guide.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        if (moveDependingOnTheBuilding)
        {
            // This local shadows the static field of the same name; it only holds this frame's
            // GetAltitude result.
            float targetAlt = GetAltitude();
            {
				float heli = this.transform.position.y;

				// Keep lastTarget updated
                if (Mathf.Abs(targetAlt - heli) > 1 && Mathf.Abs(targetAlt - lastTarget) > 0.8f)
                {
                    lastTarget = targetAlt + UnityEngine.Random.Range(-0.4f,0.4f);
                }

                // Move towards target
                if (heli > lastTarget)
                {
                    heli -= 4 * Time.deltaTime;
                    heli = Mathf.Max(lastTarget, heli);

                    var heliPos = transform.position;

                    heliPos.y = heli;

                    transform.position = heliPos;
                }
            }
        }

        if(dropAreaTransform != null)
        {
            // Each frame, matches the drop area's width and height to the size of the first
            // BoxCollider found in the children.
            dropAreaTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, GetComponentInChildren<BoxCollider>().size.x);

            dropAreaTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, GetComponentInChildren<BoxCollider>().size.y);
        }

    }

    public void SelectAmmo(AmmoType type)
    {
        var config = AttackInventory.GetSingleton().GetAmmoConfig(type);

        // A config whose launch mode does not match this launcher's style clears any current
        // selection and hides the ammo UI instead of selecting.
        if(config.useLauncher != (controlStyle == ControlStyle.Flick))
        {
            selected = null;

            foreach (GameObject go in enableWhenAmmoSelected)
            {
                go.SetActive(false);
            }

            return;
        }

        selected = config;

        if (selected != null)
        {
            foreach (GameObject go in enableWhenAmmoSelected)
            {
                go.SetActive(true);
            }
        }

        // Every camera-pan handler is told to move to cameraPanAnchor and zoom by 16.
        BroadcastToAllGameObjectsWithInterface<IPanCameraToTargetHandler>((x, y) =>
                                                                          x.OnMoveCameraToTarget(cameraPanAnchor.position));
        BroadcastToAllGameObjectsWithInterface<IPanCameraToTargetHandler>((x, y) =>
                                                                          x.OnZoomCameraBy(16.0f));

        UpdateAmmoStack();

    }

    void UpdateAmmoStack()
    {
        if (selected != null)
        {
            int count = AttackInventory.GetSingleton().GetCurrentCount(selected.type);

            for (int i = 0; i < ammoStack.Count; i++)
            {
                // Shows only the first `count` stack objects. For example, 2 remaining out of 5
                // slots activates indices 0 and 1.
                ammoStack[i].SetActive(i <= count - 1);
            }
        }
    }

    /// <summary>
    /// Returns null, and spawns nothing, when no ammo is selected or when Spend fails outside the
    /// editor. The "ammo_spawned" log and the ISpawnHandler broadcast happen only after inventory
    /// has been spent.
    /// </summary>
    private GameObject DoSpawn(Vector3 pos)
    {
        if (selected == null)
        {
            return null;
        }
        if (!AttackInventory.GetSingleton().Spend(selected.type) && !GameEditorSettings.IS_EDITOR)
        {
            return null;
        }

        LoggingHelper.Logger.Log("ammo_spawned", new Dictionary<string, object>(){{"type", selected.type}});

        var prefab = selected.ammoPrefab;

        GameObject go = (GameObject)Instantiate(prefab);

        go.transform.position = pos;

        BroadcastToAllGameObjectsWithInterface<ISpawnHandler>((x, y) => x.OnSpawn(go));

        return go;
    }

    private void CheckAmmoAfterLaunch()
    {
        // Once the selected type can no longer spawn, every ISelectAmmoHandler is told to clear
        // its selection.
        if (!AttackInventory.GetSingleton().CanSpawn(selected.type))
        {
            BroadcastToAllGameObjectsWithInterface<ISelectAmmoHandler>((x, y) => x.OnClearAmmoSelection());
        }
    }

    // function that makes the sum of the variables on the array: used for the data logging
    private void GetStringCounter()
    {
        // Counts one more use of the selected type in its slot; the dragon types change no count,
        // but the text is still rebuilt.
        switch(selected.type) 
        {
	    case AmmoType.WARRIOR:
	        ammoCounter[2] = ammoCounter[2] + 1;
	        break;
	    case AmmoType.WIZARD:
	        ammoCounter[3] = ammoCounter[3] + 1;
	        break;
	    case AmmoType.YETI:
	        ammoCounter[4] = ammoCounter[4] + 1;
	        break;
	    case AmmoType.AMMO_STONE:
	        ammoCounter[0] = ammoCounter[0] + 1;
	        break;
	        case AmmoType.AMMO_FIRE_BALL:
	        ammoCounter[1] = ammoCounter[1] + 1;
	        break;
        }    

        textCounter = "Warrior: " + ammoCounter[2] + "\r\nWizard: " + ammoCounter[3] + "\r\nYeti: " + ammoCounter[4] + "\r\nStone: " + ammoCounter[0] + "\r\nFireBall: " + ammoCounter[1];
    }

    #endregion

    #region IDragHandler

    public GUIText unitsDeployed;
    private string textCounter;

    public Transform dragTransform;

    /// <summary>
    /// Screen-pixel position where the drag began; Drag and EndDrag measure pointer travel from
    /// here.
    /// </summary>
    Vector3 dragStartPoint;
    /// <summary>
    /// World launch point captured at drag start; the arc preview and the spawned projectile both
    /// start here.
    /// </summary>
    Vector3 dragStartWorldPoint;
	bool dragging;
	/// <summary>
	/// One counter serves both the FireAtCastle and DeployTroops tutorial states.
	/// </summary>
	int tutorialShotsFired;

    public Transform launchPosition;

    public List<GameObject> enableWhenAmmoSelected;

    public RectTransform dropAreaTransform;

	public Transform cameraPanAnchor;
	public Animator characterAnimator;

	public List<GameObject> ammoStack;

	public ControlStyle controlStyle;

    public void BeginDrag(BaseEventData eventData)
    {
        if (selected == null)
        {
            // Dragging without a selection only notifies INoAmmoSelectedHandler listeners; no drag
            // state is set.
            BroadcastToAllGameObjectsWithInterface<INoAmmoSelectedHandler>((x,y) => x.OnNoAmmoSelected());

            return;
        }

        dragging = true;

        var pointerEventData = (PointerEventData)eventData;

        dragStartPoint = pointerEventData.position;

        dragStartWorldPoint = launchPosition.position;

        foreach(var guide in guides)
        {
            guide.gameObject.SetActive(true);
        }

        dragTransform.position = launchPosition.position;

		if(characterAnimator != null)
		{
			characterAnimator.SetBool("charging", true);
		}
    }

    public void Drag(BaseEventData eventData)
    {
		if(!dragging || selected == null)
		{
			return;
		}

        var pointerEventData = (PointerEventData)eventData;

		Vector3 endPoint = (Vector3)pointerEventData.position;

		Vector3 diff = endPoint - dragStartPoint;

		var playerScreenPos = Camera.main.WorldToScreenPoint(transform.position);

		// The shot counts as "too low" when the pointer is right of the launcher's screen x; the
		// 0.05 offset is a twentieth of a pixel. In that case the preview is hidden and EndDrag
		// fires nothing.
		bool tooLow = endPoint.x > playerScreenPos.x - 5.0f / 100.0f;

		if(characterAnimator != null)
		{
			characterAnimator.SetBool("charging", !tooLow);
		}

		float aspectRatio = (float)Screen.width / (float)Screen.height;
        // Converts pixel travel to screen fractions and divides y again by the aspect ratio. On
        // 1920×1080 (ratio 1.778), a drag of (−192, −108) px becomes (−0.1, −0.05625).
        diff = new Vector3(diff.x / Screen.width, (diff.y / Screen.height) / aspectRatio, 0);
		// The launch direction is opposite to the drag, like pulling back a slingshot.
		Vector3 force = -diff.normalized;

        //get deviation from horizontal

        float deviation =  Vector2.Angle(force,Vector2.right);

        if (Vector3.Cross(force, Vector2.right).z > 0)
        {
           deviation = -deviation;
        }

        // An aim outside the allowed range is replaced by the unit vector at the nearest limit
        // angle.
        if (deviation>maximumAimingAngle)
        {
            force = new Vector2(Mathf.Cos(Mathf.Deg2Rad*maximumAimingAngle), Mathf.Sin(Mathf.Deg2Rad*maximumAimingAngle));
        }
        else if (deviation<minimumAimingAngle)
        {
            force = new Vector2(Mathf.Cos(Mathf.Deg2Rad*minimumAimingAngle), Mathf.Sin(Mathf.Deg2Rad*minimumAimingAngle));
        }

        // Power is the drag length × maxForce × 10, clamped to [minForce, maxForce]. With maxForce
        // 2, a length of 0.05 gives 1.0, while any length of 0.1 or more saturates at 2. The
        // result is then multiplied by startSpeed.
        Vector3 velocity =  force * Mathf.Clamp(diff.magnitude * maxForce * 10, minForce, maxForce) * startSpeed;

		if(tooLow)
		{
			for(int i = 0; i < guides.Count; i++)
	        {
	            // Moves the guides and drag marker far out of view without deactivating them.
	            guides[i].position = Vector3.one * 10000;
	        }

	        dragTransform.position = Vector3.one * 10000;
		}
		else
		{
			for(int i = 0; i < guides.Count; i++)
	        {
	            // Guide i sits at time i × 0.12 s on the ballistic path p0 + v·t +
	            // ½·g·gravityScale·t², using the prefab's Rigidbody2D gravity scale. For example,
	            // guide 5 shows the position at 0.6 s.
	            float time = i * 0.12f;

	            guides[i].position = dragStartWorldPoint + velocity * time + (Vector3)Physics2D.gravity *
	                    selected.ammoPrefab.GetComponent<Rigidbody2D>().gravityScale * 0.5f * time * time;
	        }

            // Places the drag marker where the pointer ray hits the z = 0 plane.
            Ray ray = Camera.main.ScreenPointToRay(pointerEventData.position);

            Plane plane = new Plane(-Vector3.forward, Vector3.zero);

	        float distance;
	        plane.Raycast(ray, out distance);

	        Vector3 pos = ray.GetPoint(distance);

	        pos.z = 0;

	        dragTransform.position = pos;
		}

		if(characterAnimator != null)
		{
			// InverseLerp clamps to 0–1, so the animator always receives a normalised angle and
			// power.
			characterAnimator.SetFloat("angle", Mathf.InverseLerp(minimumAimingAngle, maximumAimingAngle, deviation));
			characterAnimator.SetFloat("power", Mathf.InverseLerp(minForce, maxForce, diff.magnitude * maxForce * 10));
		}
    }

    public void EndDrag(BaseEventData eventData)
    {
		if(!dragging)
		{
			return;
		}

        var pointerEventData = (PointerEventData)eventData;

        // Repeats the math from Drag on the release position, so the launched shot matches the
        // last preview.
        Vector3 endPoint = (Vector3)pointerEventData.position;

        Vector3 diff = endPoint - dragStartPoint;

		var playerScreenPos = Camera.main.WorldToScreenPoint(transform.position);
		bool tooLow = endPoint.x > playerScreenPos.x - 5.0f / 100.0f;

		float aspectRatio = (float)Screen.width / (float)Screen.height;
        diff = new Vector3(diff.x / Screen.width, (diff.y / Screen.height) / aspectRatio, 0);

		if(tooLow)
		{
			foreach(var guide in this.guides)
	        {
	            guide.gameObject.SetActive(false);
	        }

			if(characterAnimator != null)
			{
				characterAnimator.SetBool("charging", false);
			}
		}
		else
		{
	        // Spawns at the point captured in BeginDrag, not at the current launchPosition.
	        var go = DoSpawn(dragStartWorldPoint);

	        if (go == null)
	        {
	            return;
	        }

	        var proj = go.GetComponent<Projectile>();

	        if (proj == null)
	        {
	            return;
	        }

	        // The projectile's mass comes from the level-1 configuration for its Projectile type.
	        var config = Configurations.GetSingleton().GetAmmoConfigurations(proj.type, 1);

	        proj.GetComponent<Rigidbody2D>().mass = (float)config.mass;

	        LoggingHelper.Logger.Log("ammo_launched", new Dictionary<string, object>(){{"type", selected.type}});

	        Vector3 force = -diff.normalized;

	        //get deviation from horizontal

	        float deviation =  Vector2.Angle(force,Vector2.right);

	        if (Vector3.Cross(force, Vector2.right).z > 0)
	        {
	            deviation = -deviation;
	        }

	        if (deviation>maximumAimingAngle)
	        {
	            force = new Vector2(Mathf.Cos(Mathf.Deg2Rad*maximumAimingAngle), Mathf.Sin(Mathf.Deg2Rad*maximumAimingAngle));
	        }
	        else if (deviation<minimumAimingAngle)
	        {
	            force = new Vector2(Mathf.Cos(Mathf.Deg2Rad*minimumAimingAngle), Mathf.Sin(Mathf.Deg2Rad*minimumAimingAngle));
	        }


	        // Same clamped velocity formula as Drag, applied directly to the Rigidbody2D.
	        Vector3 velocity = force * Mathf.Clamp(diff.magnitude * maxForce * 10, minForce, maxForce) * startSpeed;

	        go.transform.GetComponent<Rigidbody2D>().velocity = (Vector2)velocity;


	        AttackTutorial.GetSingleton().AmmoLaunched();

	        foreach(var guide in this.guides)
	        {
	            guide.gameObject.SetActive(false);
	        }

	        this.dragTransform.position = this.launchPosition.position;

			// Only fireball and stone launches play a sound, both at the launcher's position.
			if (this.selected != null) {
				if (this.selected.type == AmmoType.AMMO_FIRE_BALL) {
					BroadcastToAllGameObjectsWithInterface<IPlaySoundHandler> ((x, y) =>
																					  x.OnPlayWorldSoundEvent ("fireball.launch",
																											   base.
																											   transform.position,
																											   1.0f));
				} else if (this.selected.type == AmmoType.AMMO_STONE) {
					BroadcastToAllGameObjectsWithInterface<IPlaySoundHandler> ((x, y) =>
																					  x.
																						  OnPlayWorldSoundEvent ("stone.launch",
																												 base.
																												 transform.
																												 position,
																												 1.0f));
				}
			}

	        CheckAmmoAfterLaunch();

			// During FireAtCastle, the first and third launches each complete a tutorial
			// objective.
			if(TutorialManager.tutorialState == TutorialManager.TutorialState.FireAtCastle)
			{
				tutorialShotsFired++;

				if(tutorialShotsFired == 1)
				{
					BroadcastToAllGameObjectsWithInterface<ICompleteTutorialObjectiveHandler>((x,y) => x.OnTutorialObjectiveCompleted());
				}
				else if(tutorialShotsFired == 3)
				{
					BroadcastToAllGameObjectsWithInterface<ICompleteTutorialObjectiveHandler>((x,y) => x.OnTutorialObjectiveCompleted());
				}
			}

			if(characterAnimator != null)
			{
				characterAnimator.SetTrigger("fire");
				characterAnimator.SetBool("charging", false);
			}

			// Refreshes the stack visuals after Spend lowered the count.
			UpdateAmmoStack();
		}
    }

    #endregion


    #region ITapHandler

    public void Tap(BaseEventData eventData)
    {
		// Ignores a touch already classified as a drag or pinch, so a drag release is not also
		// read as a tap.
		if(PinchZoom.currentTouchIsDragOrPinch)
		{
			return;
		}

        if (selected == null)
        {
            return;
        }

        var pointerEventData = (PointerEventData)eventData;

        // Projects the tap onto the z = 0 plane, as Drag does for the drag marker.
        Ray ray = Camera.main.ScreenPointToRay(pointerEventData.position);

        Plane plane = new Plane(-Vector3.forward, Vector3.zero);

        float distance;
        plane.Raycast(ray, out distance);

        Vector3 pos = ray.GetPoint(distance);

        pos.z = 0;

        var go = DoSpawn(pos);

        if (go == null)
        {
            return;
        }

        LoggingHelper.Logger.Log("troop_spawned", new Dictionary<string, object>(){{"type", selected.type}});

        CheckAmmoAfterLaunch();

		// During DeployTroops, the first deployed troop completes the objective.
		if(TutorialManager.tutorialState == TutorialManager.TutorialState.DeployTroops)
		{
			tutorialShotsFired ++;

			if(tutorialShotsFired == 1)
			{
				BroadcastToAllGameObjectsWithInterface<ICompleteTutorialObjectiveHandler>((x,y) => x.OnTutorialObjectiveCompleted());
			}
		}
		// Plays the troop-spawn effect at the tapped world point.
		BroadcastToAllGameObjectsWithInterface<ISpawnEffectHandler>((x, y) => x.SpawnEffect(EffectManager.EffectType.TroopSpawned, pos, 1.0f, 0));
    }

    #endregion

    public void OnAmmoSelected(AmmoType ammoType)
    {
        SelectAmmo(ammoType);
    }

    /// <summary>
    /// Clears the selection and hides both the ammo UI and the guides.
    /// </summary>
    public void OnClearAmmoSelection()
    {
        selected = null;

        foreach (GameObject go in enableWhenAmmoSelected)
        {
            go.SetActive(false);
        }

        foreach (var guide in guides)
        {
            guide.gameObject.SetActive(false);
        }
    }

    public void OnAttackStarted(AttackManager attackManager)
    {

    }

    /// <summary>
    /// Hides the ammo UI when the attack ends but leaves `selected` as it is.
    /// </summary>
    public void OnAttackEnded(AttackManager attackManager, bool victory)
    {
        foreach (GameObject go in enableWhenAmmoSelected)
        {
            go.SetActive(false);
        }
    }

    public void OnStarAchieved(int stars)
    {
    }
}
