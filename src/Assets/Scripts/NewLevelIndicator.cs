/*
 * Level banner that slides itself back out a while after each SlideIn; ResetPosition cancels that
 * and hides it at once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class NewLevelIndicator : SlideableWidget
{
	[Header("References")]
	public Text text;

	[Header("Options")]
	public float showDuration = 1.5f;

	private Coroutine hideRoutine;

	public void SetLevel(int level, int stars)
	{
		// A negative stars count drops the suffix: (3, 2) gives "LEVEL 3 +2", (3, -1) gives "LEVEL
		// 3".
		if (stars >= 0)
			SetText("LEVEL " + level + " +" + stars);
		else
			SetText("LEVEL " + level);
	}

	public void SetText(string value)
	{
		text.text = value;
	}

	public void ResetPosition()
	{
		StopHiding();
		HideImmediately();
	}

	public override void SlideIn(bool fromOutPosition = false)
	{
		base.SlideIn(fromOutPosition);
		StopHiding();

		if (gameObject.activeInHierarchy)
			hideRoutine = StartCoroutine(HideAfterDelay());
	}

	private void StopHiding()
	{
		if (hideRoutine != null)
			StopCoroutine(hideRoutine);

		hideRoutine = null;
	}

	private IEnumerator HideAfterDelay()
	{
		// Waits for the slide in plus the show time, 0.25 + 1.5 = 1.75 s with the defaults.
		yield return new WaitForSeconds(slideDuration + showDuration);
		hideRoutine = null;
		SlideOut();
	}
}
