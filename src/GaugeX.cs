/*
 * Resizes a RectTransform horizontally to show a fraction, at once or animated through a smooth
 * lerp.
 */
using UnityEngine;

public class GaugeX : MonoBehaviour {

    [SerializeField]
    RectTransform gauge;
    Coroutine coroutine;

    float percentage;

    float gaugeSizeX = -1;
    float localPositionX;

    // ===================================

    public void Initialize(float percentage) {
        MonoBehaviourExtensions.SafeStopCoroutine(this, coroutine);

        // Width and x position are captured on the first Initialize only; later calls keep those
        // first values.
        if (gaugeSizeX < 0) {
            gaugeSizeX = gauge.sizeDelta.x;
            localPositionX = gauge.localPosition.x;
        }

        UpdateGauge(percentage);
    }

    public void GaugeAnimation(float toParcentage, float duration) {
        // Starts from the last percentage drawn, so a running animation continues from where it
        // stopped.
        GaugeAnimation(percentage, toParcentage, duration);
    }

    public void GaugeAnimation(float fromPercentage, float toParcentage, float duration) {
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
        // Width is clamped at full size but the stored percentage is not; e.g. 1.5 draws full
        // width, yet a later animation starts from 1.5.
        sizeDelta.x = gaugeSizeX * Mathf.Min(1, percentage);
        gauge.sizeDelta = sizeDelta;
        this.percentage = percentage;

        gauge.SetLocalPositionX(localPositionX);
    }
}
