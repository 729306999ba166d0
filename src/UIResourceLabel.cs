/*
 * Shows one resource as a rounded number that eases toward the latest value from
 * OnResourceChanged. The first value received is shown at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIResourceLabel : GameViewBehaviour, IInsufficientResourceHandler, IResourceChangedHandler {
    public GameViewData.Resource resource;
    public Text label;

    private bool firstValueReceived = false;
    private float currentValue = 0;
    private float targetValue = 0;

    public float maxDeltaPerSecond = 1;

    protected new void Awake() {
        base.Awake();
        if (label == null) {
            label = GetComponent<Text>();
        }
    }

    public bool AmIInterestedIn(GameViewData.Resource resource) {
        return resource == this.resource;
    }

    public void OnResourceChanged(GameViewData.Resource resource, float oldValue, float newValue, float minimumValue, float maximumValue) {
        targetValue = newValue;
        if (!firstValueReceived) {
            firstValueReceived = true;
            currentValue = targetValue;
        }
    }

    void Update() {
        // Unlike the bar, the step is in absolute units per second and ignores the range. With the
        // default of 1, a change of 500 takes about 500 seconds to count through.
        currentValue = Mathf.MoveTowards(currentValue, targetValue, maxDeltaPerSecond * Time.deltaTime);

        label.text = string.Empty + Mathf.RoundToInt(currentValue);
    }


    public void OnInsufficientResource(GameViewData.Resource resourceType, float currentValue, float requiredValue) {
        if (animator != null) {
            animator.SetTrigger("insufficient");
        }        
    }
}
