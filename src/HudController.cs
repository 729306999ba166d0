/*
 * Pools the heads-up display objects that follow rooms, room outlines, units, weak points and
 * crystal pickups, plus one shared defense panel. Each pooled kind keeps a free list of inactive
 * instances and a used list of active ones. Awake fills the free lists. The GetFree helpers move
 * an instance from free to used and activate it, instantiating a new one when free is empty. The
 * destroy handlers or release callbacks move it back, and a level load returns every used instance
 * at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class HudController : GameViewBehaviour, IUnitCreatedHandler, ICrystalBunchPickHandler, IDefenseSelectHandler, IRoomCreatedHandler, IShowWeakPointHandler {

    /// <summary>
    /// Single instance shared by every defense selection; it is rebuilt on demand if it has been
    /// destroyed.
    /// </summary>
    UIDefenseHud defenseHud;

	public GameObject roomHudPrefab;
	public GameObject unitHudPrefab;
	public GameObject defenseHudPrefab;
	public GameObject roomOutlinePrefab;
	public GameObject weakPointPrefab;
	public GameObject crystalHudPrefab;

	/// <summary>
	/// Invariant per kind: an instance is either in the free list and inactive, or in the used list
	/// and active. Rooms and outlines are handed out together, one pair per room.
	/// </summary>
	List<UIRoomHud> freeRoomHuds = new List<UIRoomHud>();
	List<UIRoomHud> usedRoomHuds = new List<UIRoomHud>();

	List<UIUnitHud> freeUnitHuds = new List<UIUnitHud>();
	List<UIUnitHud> usedUnitHuds = new List<UIUnitHud>();

	List<UIRoomOutlineHud> freeRoomOutlineHuds = new List<UIRoomOutlineHud>();
	List<UIRoomOutlineHud> usedRoomOutlineHuds = new List<UIRoomOutlineHud>();

	List<UIWeakPointHud> freeWeakPointHuds = new List<UIWeakPointHud>();
	List<UIWeakPointHud> usedWeakPointHuds = new List<UIWeakPointHud>();

	List<UICrystalHud> freeCrystalHuds = new List<UICrystalHud>();
	List<UICrystalHud> usedCrystalHuds = new List<UICrystalHud>();

	/// <summary>
	/// roomPrewarm sizes both the room hud and outline pools; weak points get no prewarm and are
	/// only instantiated on demand.
	/// </summary>
	public int roomPrewarm = 5;
	public int unitPrewarm = 10;
	public int crystalPrewarm = 1;

	protected override void Awake() {
		base.Awake();
		
		for (int i=0; i<roomPrewarm; i++) {
			GameObject roomHud = Instantiate(roomHudPrefab) as GameObject;
			UIRoomHud roomHudScript = roomHud.GetComponent<UIRoomHud>();
			// Parenting keeps world scale by default, so local scale is reset to one afterwards.
			roomHud.transform.SetParent(transform);
			roomHud.transform.localScale = Vector3.one;
			freeRoomHuds.Add(roomHudScript);

			// Deactivated only after joining the free list, so it stays hidden until
			// GetFreeRoomHud hands it out.
			roomHudScript.gameObject.SetActive(false);
		}

		for (int i=0; i<unitPrewarm; i++) {
			GameObject unitHud = Instantiate(unitHudPrefab) as GameObject;
			UIUnitHud unitHudScript = unitHud.GetComponent<UIUnitHud>();
			unitHud.transform.parent = transform;
			unitHud.transform.localScale = Vector3.one;
			freeUnitHuds.Add(unitHudScript);

			unitHudScript.gameObject.SetActive(false);
		}

		GameObject defenseHudObject = Instantiate(defenseHudPrefab) as GameObject;
		defenseHud = defenseHudObject.GetComponent<UIDefenseHud>();
		defenseHudObject.transform.parent = transform;
		defenseHudObject.SetActive(false);

		for (int i=0; i<roomPrewarm; i++) {
			GameObject roomOutlineHud = Instantiate(roomOutlinePrefab) as GameObject;
			UIRoomOutlineHud roomOutlineScript = roomOutlineHud.GetComponent<UIRoomOutlineHud>();
			roomOutlineHud.transform.parent = transform;
			freeRoomOutlineHuds.Add(roomOutlineScript);

			roomOutlineHud.SetActive(false);
		}

		for (int i=0; i<crystalPrewarm; i++) {
			GameObject crystalHud = Instantiate(crystalHudPrefab) as GameObject;
			UICrystalHud crystalHudScript = crystalHud.GetComponent<UICrystalHud>();
			crystalHud.transform.parent = transform;
			freeCrystalHuds.Add(crystalHudScript);

			crystalHud.SetActive(false);
		}
	}

	/// <summary>
	/// Unity calls this after a scene loads. Every used instance is deactivated and returned to its
	/// free list. The used lists are replaced with empty ones only after the loops, since removing
	/// entries while iterating would skip entries or break the foreach.
	/// </summary>
	void OnLevelWasLoaded(int level) {
		for (int i=0; i<usedRoomHuds.Count; i++) {
			usedRoomHuds[i].gameObject.SetActive(false);
			freeRoomHuds.Add(usedRoomHuds[i]);
		}

		for (int i=0; i<usedUnitHuds.Count; i++) {
			usedUnitHuds[i].gameObject.SetActive(false);
			freeUnitHuds.Add(usedUnitHuds[i]);
		}

		for (int i=0; i<usedWeakPointHuds.Count; i++) {
			usedWeakPointHuds[i].gameObject.SetActive(false);
			freeWeakPointHuds.Add(usedWeakPointHuds[i]);
		}

		// Outline entries whose objects were destroyed compare equal to null and are dropped
		// instead of returned.
		foreach (UIRoomOutlineHud roomOutlineHud in usedRoomOutlineHuds) {
			if (roomOutlineHud == null) continue;
			roomOutlineHud.gameObject.SetActive(false);
			freeRoomOutlineHuds.Add(roomOutlineHud);
		}

		foreach (UICrystalHud crystalHud in usedCrystalHuds) {
			crystalHud.gameObject.SetActive(false);
			freeCrystalHuds.Add(crystalHud);
		}

		usedRoomHuds = new List<UIRoomHud>();
		usedUnitHuds = new List<UIUnitHud>();
		usedRoomOutlineHuds = new List<UIRoomOutlineHud>();
		usedWeakPointHuds = new List<UIWeakPointHud>();
		usedCrystalHuds = new List<UICrystalHud>();
	}

	/// <summary>
	/// Each new room takes one room hud and one outline; with roomPrewarm 5 the sixth room
	/// instantiates a fresh pair.
	/// </summary>
	public void OnRoomCreated (BuildingPiece buildingPiece) {
		UIRoomHud hud = GetFreeRoomHud();
		hud.SetBuilding(buildingPiece);

		UIRoomOutlineHud roomOutline = GetFreeRoomOutlineHud();
		roomOutline.SetBuilding(buildingPiece);
	}

	/// <summary>
	/// Only the first hud and first outline bound to this piece are returned; the room hud also has
	/// its building released, the outline does not.
	/// </summary>
	public void OnRoomDestroyed (BuildingPiece buildingPiece) {
		for (int i=0; i<usedRoomHuds.Count; i++) {
			if (usedRoomHuds[i].GetBuildingPiece() == buildingPiece) {
				usedRoomHuds[i].ReleaseBuilding();
				usedRoomHuds[i].gameObject.SetActive(false);
				freeRoomHuds.Add(usedRoomHuds[i]);
				// The loop stops straight after RemoveAt, so the shifted indices are never
				// visited.
				usedRoomHuds.RemoveAt(i);
				break;
			}
		}

		for (int i=0; i<usedRoomOutlineHuds.Count; i++) {
			if (usedRoomOutlineHuds[i].GetBuildingPiece() == buildingPiece) {
				usedRoomOutlineHuds[i].gameObject.SetActive(false);
				freeRoomOutlineHuds.Add(usedRoomOutlineHuds[i]);
				usedRoomOutlineHuds.RemoveAt(i);
				return;
			}
		}
	}

	/// <summary>
	/// Takes the oldest free entry at index 0, so huds are reused in the order they were freed; a
	/// new instance goes straight to the used list without passing through free.
	/// </summary>
	UIRoomHud GetFreeRoomHud() {
		UIRoomHud hudScript;
		if (freeRoomHuds.Count > 0) {
			hudScript = freeRoomHuds[0];
			freeRoomHuds.RemoveAt(0);
			usedRoomHuds.Add(hudScript);
			hudScript.gameObject.SetActive(true);
		}
		else {
			GameObject hud = Instantiate(roomHudPrefab) as GameObject;
			hud.SetActive(true);
			hudScript = hud.GetComponent<UIRoomHud>();
			hud.transform.SetParent(transform);
			hud.transform.localScale = Vector3.one;
			usedRoomHuds.Add(hudScript);
		}
		return hudScript;
	}

	UIUnitHud GetFreeUnitHud() {
		UIUnitHud hudScript;
		if (freeUnitHuds.Count > 0) {
			hudScript = freeUnitHuds[0];
			freeUnitHuds.RemoveAt(0);
			usedUnitHuds.Add(hudScript);
			hudScript.gameObject.SetActive(true);
		}
		else {
			GameObject hud = Instantiate(unitHudPrefab) as GameObject;
			hudScript = hud.GetComponent<UIUnitHud>();
			hud.transform.SetParent(transform);
			hud.transform.localScale = Vector3.one;
			hud.SetActive(true);
			usedUnitHuds.Add(hudScript);
		}
		return hudScript;
	}

	UIRoomOutlineHud GetFreeRoomOutlineHud() {
		UIRoomOutlineHud hudScript;
		if (freeRoomOutlineHuds.Count > 0) {
			hudScript = freeRoomOutlineHuds[0];
			freeRoomOutlineHuds.RemoveAt(0);
			usedRoomOutlineHuds.Add(hudScript);
			hudScript.gameObject.SetActive(true);
		}
		else {
			GameObject hud = Instantiate(roomOutlinePrefab) as GameObject;
			hudScript = hud.GetComponent<UIRoomOutlineHud>();
			hud.transform.SetParent(transform);
			usedRoomOutlineHuds.Add(hudScript);
			hud.SetActive(true);
		}
		return hudScript;
	}

	/// <summary>
	/// No weak point hud is prewarmed, so the first call always instantiates.
	/// </summary>
	UIWeakPointHud GetFreeWeakPointHud () {
		UIWeakPointHud hudScript;
		if (freeWeakPointHuds.Count > 0) {
			hudScript = freeWeakPointHuds[0];
			freeWeakPointHuds.RemoveAt(0);
			usedWeakPointHuds.Add(hudScript);
			hudScript.gameObject.SetActive(true);
		}
		else {
			GameObject hud = Instantiate(weakPointPrefab) as GameObject;
			hudScript = hud.GetComponent<UIWeakPointHud>();
			hud.transform.SetParent(transform);
			hud.transform.localScale = Vector3.one;
			hud.SetActive(true);
			usedWeakPointHuds.Add(hudScript);
		}
		return hudScript;
	}

	UICrystalHud GetFreeCrystalHud () {
		UICrystalHud hudScript;
		if (freeCrystalHuds.Count > 0) {
			hudScript = freeCrystalHuds[0];
			freeCrystalHuds.RemoveAt(0);
			usedCrystalHuds.Add(hudScript);
			hudScript.gameObject.SetActive(true);
		}
		else {
			GameObject hud = Instantiate(crystalHudPrefab) as GameObject;
			hudScript = hud.GetComponent<UICrystalHud>();
			hud.transform.SetParent(transform);
			hud.transform.localScale = Vector3.one;
			hud.SetActive(true);
			usedCrystalHuds.Add(hudScript);
		}
		return hudScript;
	}
	
	/// <summary>
	/// Binds a pooled unit hud to the soldier; OnUnitDestroyed later finds it again by comparing
	/// GetSoldier with the same reference.
	/// </summary>
	public void OnUnitCreated (SoldierBaseController soldier) {
		UIUnitHud hud = GetFreeUnitHud();
		hud.SetUnit(soldier);
	}

	public void OnUnitDestroyed (SoldierBaseController soldier) {
		for (int i=0; i<usedUnitHuds.Count; i++) {
			if (usedUnitHuds[i].GetSoldier() == soldier) {
				usedUnitHuds[i].gameObject.SetActive(false);
				freeUnitHuds.Add(usedUnitHuds[i]);
				usedUnitHuds.RemoveAt(i);
				return;
			}
		}
	}

    /// <summary>
    /// Awake creates defenseHud, but a destroyed instance compares equal to null, so it is
    /// recreated here before use.
    /// </summary>
    public void OnDefenseSelected (ShootingDefense defense) {
		if (defenseHud == null) {
			GameObject defenseHudObject = Instantiate(defenseHudPrefab) as GameObject;
			defenseHud = defenseHudObject.GetComponent<UIDefenseHud>();
			defenseHudObject.transform.parent = transform;
			defenseHudObject.SetActive(false);
		}
        defenseHud.SetDefense(defense);
        defenseHud.gameObject.SetActive(true);
    }

    public void OnDefenseDeselected () {
		if (defenseHud != null) {
			// Clearing the defense before hiding leaves the panel unbound while inactive.
			defenseHud.SetDefense(null);
			defenseHud.gameObject.SetActive(false);
		}
    }

	/// <summary>
	/// Weak point huds return themselves: the callback passed to SetConstructionPiece deactivates
	/// the hud it receives and moves it from used to free, so no destroy handler has to search for
	/// it.
	/// </summary>
	public void OnShowWeakPoint (ConstructionPiece piece, float stressLevel) {
		UIWeakPointHud weakpoint = GetFreeWeakPointHud();
		weakpoint.SetConstructionPiece(piece, stressLevel, (x) => {
			x.gameObject.SetActive(false);
			usedWeakPointHuds.Remove(x);
			freeWeakPointHuds.Add(x);
		});
	}

	/// <summary>
	/// The transform parameter hides this component's own transform inside the method, so the hud
	/// is given the pickup's transform.
	/// </summary>
	public void OnCrystalBunchEffect (int amount, Transform transform) {
		UICrystalHud hud = GetFreeCrystalHud();
		hud.OnCrystalPickUp(amount, transform);
		// After DelayThenDo's 0.8 wait the crystal hud goes back to the pool; the Contains check
		// keeps it from being added to the free list twice.
		DelayThenDo(0.8f, () => {
			// A scene load in between has already returned it.
			if (usedCrystalHuds.Contains(hud)) {
				freeCrystalHuds.Add(hud);
			}
			usedCrystalHuds.Remove(hud);
		});
	}

    #region ICrystalBunchPickHandler implementation

    public void OnCrystalBunchPickUp (Transform tr)
    {
		
    }

    #endregion
}
