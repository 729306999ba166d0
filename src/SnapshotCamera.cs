using UnityEngine;

public class SnapshotCamera : GameViewBehaviour {

    new Camera camera;

    protected override void Awake () {
        base.Awake();
        camera = GetComponent<Camera>();
    }

    /// <summary>
    /// Republishes the camera's render texture every frame so blur shaders see the latest snapshot.
    /// </summary>
    void Update () {
        Shader.SetGlobalTexture("_BlurSnapshot", camera.targetTexture);
    }

    // Don't want to snapshot every frame, wasteful.
    // When on, turn off cam after first snapshot.
    void OnPostRender () {
        // Disables the camera after each render, so it has to be enabled again for each new
        // snapshot.
        camera.enabled = false;
    }

}
