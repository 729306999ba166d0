/*
 * Shows one resource as a fill bar. OnResourceChanged stores the target value and its range, and
 * Update eases the shown value toward that target each frame. From the eased value it sets the
 * image fill, an optional rounded label and a capped sprite. The first value received is shown at
 * once, so the bar does not animate up from zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIResourceBar : GameViewBehaviour, IInsufficientResourceHandler, IResourceChangedHandler {
    public GameViewData.Resource resource;
    public Image image;
    public Text label;

    private bool firstValueReceived = false;
    private float currentValue = 0;
    private float targetValue = 0;
    private float minimumValue = 0;
    private float maximumValue = 0;

    public Image cappedSprite;
    public float maxDeltaPerSecond = 1;

    protected new void Awake() {
        base.Awake();
        if (image == null) {
            image = GetComponent<Image>();
        }
    }

    public bool AmIInterestedIn(GameViewData.Resource resource) {
        return resource == this.resource;
    }

    public void OnResourceChanged(GameViewData.Resource resource, float oldValue, float newValue, float minimumValue, float maximumValue) {
        targetValue = newValue;
        if (!firstValueReceived) {
            currentValue = targetValue;
            firstValueReceived = true;
        }
        this.minimumValue = minimumValue;
        this.maximumValue = maximumValue;
    }

    public void OnInsufficientResource(GameViewData.Resource resourceType, float currentValue, float requiredValue) {
        if (animator != null) {
            animator.SetTrigger("insufficient");
        }
    }

    void Update()
    {
        // The step scales with the range, so maxDeltaPerSecond = 1 crosses the whole range in one
        // second. With a range of 0..1000 and a 0.016 s frame, the value moves at most 16 units.
        currentValue = Mathf.MoveTowards(currentValue, targetValue, maxDeltaPerSecond * (maximumValue - minimumValue) * Time.deltaTime);

        // InverseLerp clamps to 0..1, so a value outside the range shows an empty or a full bar.
        image.fillAmount = Mathf.InverseLerp(minimumValue, maximumValue, currentValue);
        if (label != null) {
            label.text = string.Empty + Mathf.RoundToInt(currentValue);
        }

        if (cappedSprite != null) {
            // Shown only once the eased value has reached the maximum.
            cappedSprite.enabled = (currentValue >= maximumValue);
        }
    }
}
