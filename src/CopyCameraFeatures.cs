/*
 * Each frame, in edit mode too, copies the target camera's field of view, projection mode,
 * orthographic size and, unless ignoreClipPlanes is set, clip planes onto this object's camera.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CopyCameraFeatures : MonoBehaviour {

	public Camera targetCamera;

	private Camera me;

	public bool ignoreClipPlanes;

	// Use this for initialization
	void OnEnable () {
		me = GetComponent<Camera>();
	}

	void Update() {
		if(me == null)
		{
			me = GetComponent<Camera>();
		}
		if(targetCamera == null)
		{
			return;
		}
		me.fieldOfView = targetCamera.fieldOfView;
		if(!ignoreClipPlanes)
		{
			me.nearClipPlane = targetCamera.nearClipPlane;
			me.farClipPlane = targetCamera.farClipPlane;
		}
		me.orthographic = targetCamera.orthographic;
		me.orthographicSize = targetCamera.orthographicSize;
		
	}

}
