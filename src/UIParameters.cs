/*
 * Components that attach one int, string, ammo type or soldier type value to a GameObject.
 */
using UnityEngine;

public class UIIntParameter : MonoBehaviour {
	public int value;
}

public class UIStringParameter : MonoBehaviour {
	public string value;
}

public class UIAmmoTypeParameter : MonoBehaviour {
	public AerialLauncher.AmmoType value;
}

public class UISoldierTypeParameter : MonoBehaviour {
	public SoldierBaseController.SoldierType value;
}
