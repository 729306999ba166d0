/*
 * Loads the scene named Init as soon as this component wakes.
 */
using UnityEngine;

public class SceneSwitcher : MonoBehaviour {

	void Awake () {
		Application.LoadLevel ("Init");
	}
}
