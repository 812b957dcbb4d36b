/*
 * Scales a RectTransform's height by a fraction of the height read in Awake, at once or over a
 * smooth lerp.
 */
using UnityEngine;

public class GaugeY : MonoBehaviour {

    [SerializeField]
    RectTransform gauge;
    float gaugeSizeY;
    Coroutine coroutine;

    float percentage;

    private void Awake() {
        gaugeSizeY = gauge.sizeDelta.y;
    }

    // ===================================

    public void Initialize(float percentage) {
        MonoBehaviourExtensions.SafeStopCoroutine(this, coroutine);
        UpdateGauge(percentage);
    }

    public void GaugeAnimation(float toParcentage, float duration) {
        GaugeAnimation(percentage, toParcentage, duration);
    }

    public void GaugeAnimation(float fromPercentage, float toParcentage, float duration) {
        // Any running animation is stopped first, and the completion callback draws the exact
        // target value.
        MonoBehaviourExtensions.SafeStopCoroutine(this, coroutine);

        coroutine = this.CallLerpSmooth(duration,
            lerp => {
                UpdateGauge(Mathf.Lerp(fromPercentage, toParcentage, lerp));
            },
            () => {
                UpdateGauge(toParcentage);
            });
    }

    public void UpdateGauge(float percentage) {
        var sizeDelta = gauge.sizeDelta;
        // Height is clamped at full size but not below 0, and the stored percentage keeps the
        // unclamped value.
        sizeDelta.y = gaugeSizeY * Mathf.Min(1, percentage);
        gauge.sizeDelta = sizeDelta;
        this.percentage = percentage;
    }
}
