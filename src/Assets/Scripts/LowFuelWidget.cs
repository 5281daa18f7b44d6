/*
 * Low-fuel warning that, while slid in, enables an alarm AudioSource and flashes its text and icon
 * between white and red every textFlashDuration seconds; sliding out turns off the alarm, stops
 * the flashing and leaves both white.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class LowFuelWidget : SlideableWidget
{
	[Header("References")]
	public Text text;
	public Image icon;
	public AudioSource alarm;

	[Header("Options")]
	public float textFlashDuration = 0.5f;

	private Coroutine flashingRoutine;

	/// <summary>
	/// Stops any running flash first, so repeated SlideIn calls never stack two loops.
	/// </summary>
	private void StartFlashing()
	{
		if (flashingRoutine != null)
			StopCoroutine(flashingRoutine);

		flashingRoutine = StartCoroutine(FlashingText());
	}

	private void StopFlashing()
	{
		if(flashingRoutine != null)
			StopCoroutine(flashingRoutine);
	}

	override public void SlideIn(bool fromOutPostion = false)
	{
		base.SlideIn(fromOutPostion);
		StartFlashing();
		alarm.enabled = true;
	}

	override public void SlideOut(bool fromInPosition = false)
	{
		base.SlideOut(fromInPosition);
		alarm.enabled = false;
		// Colors are reset here because the loop may be stopped during its red half.
		text.color = Color.white;
		icon.color = Color.white;
		StopFlashing();
	}

	private IEnumerator FlashingText()
	{
		while(true)
		{
			text.color = Color.white;
			icon.color = Color.white;
			yield return TimeManager.WaitForSeconds(textFlashDuration);
			text.color = Color.red;
			icon.color = Color.red;
			yield return TimeManager.WaitForSeconds(textFlashDuration);
		}
	}
}
