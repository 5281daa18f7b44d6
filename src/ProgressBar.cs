/*
 * Sizes a fill rectangle along one axis between a minimum and a maximum width.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBar : SlideableWidget
{
	[Header("References")]
	public RectTransform fill;

	public float minimumWidth = 30f;
	public float maximumWidth = 500f;

	[Header("Options")]
	public bool horizontal = true;

	public void SetValue (float normalized)
	{
		var widths = fill.sizeDelta;
		// Mathf.Lerp clamps normalized to 0..1, so with the defaults 0.5 gives 265 and 0 still
		// leaves 30 visible.
		if (horizontal)
			widths.x = Mathf.Lerp (minimumWidth, maximumWidth, normalized);
		else
			widths.y = Mathf.Lerp (minimumWidth, maximumWidth, normalized);
		fill.sizeDelta = widths;
	}
}
