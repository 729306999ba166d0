using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UIScroller : MonoBehaviour {
    public Vector2 offset;
    private Material scrollMaterial;

    private void Start() {
        // Copies the shared material so scrolling this image does not move every other image using
        // the same material.
        scrollMaterial = new Material(GetComponent<Image>().material);
        GetComponent<Image>().material = scrollMaterial;
    }

    private void Update() {
        // In edit mode Update can run before Start has made the copy, so it is created here on
        // demand.
        if (scrollMaterial == null) {
            Start();
        }

        scrollMaterial.SetVector("_Offset", offset);
    }

    private void OnDestroy() {
        // The copy is this component's own; DestroyImmediate works in edit mode too.
        DestroyImmediate(scrollMaterial);
    }
}
