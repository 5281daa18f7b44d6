/*
 * Fuel gauge that eases the fill height toward a target fraction, with a red overlay that fades in
 * below a threshold. SetValue sets the target, or jumps to it when immediate, and updates the
 * overlay at once. Update moves the current value at adaptationSpeed per second and maps it
 * between the minimum and maximum heights.
 */
using UnityEngine;
using UnityEngine.UI;

public class FuelBar : SlideableWidget
{
    [Header("References")]
    public RectTransform fill;
    public Image fillOverlay;

    [Header("Options")]
    public float adaptationSpeed = 0.5f;
    public float fuelBarMaxHeight = 400.0f;
    public float fuelBarMinHeight = 30.0f;
    public float redBarThreshold = 0.5f;

    private float currentValue = 0;
    private float targetValue = 0;

    public void SetValue(float pct, bool immediate = false)
    {
        if (immediate)
        {
            currentValue = pct;
            targetValue = pct;
        }
        else
        {
            targetValue = pct;
        }

        if(pct < redBarThreshold) {
            // Alpha rises as pct drops below the threshold. With a threshold of 0.5, pct 0.25
            // gives alpha 0.5 and pct 0 gives alpha 1.
            fillOverlay.color = new Color(1f, 1f, 1f, Mathf.Lerp(0f, 1f, 1f - (pct / redBarThreshold)));
        }else {
            fillOverlay.color = new Color(1f, 1f, 1f, 0f);
        }
    }

    private void SetFill(float pct)
    {
        Vector2 sd = fill.sizeDelta;
        // pct 0 gives the minimum height and 1 the maximum; Lerp clamps values outside 0..1.
        sd.y = Mathf.Lerp(fuelBarMinHeight, fuelBarMaxHeight, pct);
        fill.sizeDelta = sd;
    }

    private void Update()
    {
        currentValue = Mathf.MoveTowards(currentValue, targetValue, TimeManager.deltaTime * adaptationSpeed);
        SetFill(currentValue);
    }
}
