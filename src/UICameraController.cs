/*
 * Renders a half-resolution snapshot of scene plus UI on request, and scales the UI's reference
 * resolution. Capture only sets a flag. The next LateUpdate draws the main camera and then this UI
 * camera into snapshotTarget, and publishes it as the global shader texture _BlurSnapshot.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UICameraController : GameViewBehaviour, ITakeBlurSnapshotHandler
{
    public Camera cam;
    public CanvasScaler canvasScaler;
    public RenderTexture snapshotTarget;

    bool capture;

    Vector2 normalReferenceResolution;

    void Awake() 
	{
		base.Awake();
        uiCamera = this;
        cam = GetComponent<Camera>();

        normalReferenceResolution = canvasScaler.referenceResolution;
    }

    void LateUpdate()
    {
        if (capture)
        {
            // Released first, because Unity does not allow a created RenderTexture to be resized;
            // the main camera is drawn first so the UI lands on top.
            snapshotTarget.Release();
            snapshotTarget.width = Screen.width / 2;
            snapshotTarget.height = Screen.height / 2;
            
            Camera.main.targetTexture = snapshotTarget;
            Camera.main.Render();
            Camera.main.targetTexture = null;

            cam.targetTexture = snapshotTarget;
            cam.Render();
            cam.targetTexture = null;

            capture = false;
            
            Shader.SetGlobalTexture("_BlurSnapshot", snapshotTarget);
        }
    }

    public void Capture()
    {
        capture = true;
    }

    public void OnTakeBlurSnapshot()
    {
        Capture();
    }

    public void SetScale(int newScale)
    {
        // newScale indexes this table, so it must be 0 to 4, and 2 keeps the original size.
        // Example: 1920x1080 with index 0 becomes 1440x810.
        float[] scales = new float[]{ 0.75f, 0.8f, 1f, 1.15f, 1.75f };
        canvasScaler.referenceResolution = normalReferenceResolution * scales[newScale];
    }
}
