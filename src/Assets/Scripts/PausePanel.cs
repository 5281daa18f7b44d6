/*
 * Pause overlay: enabling it sets TimeManager.timeScale to 0, slides in the menu's settings button
 * and fades a shade in. Disabling it, which both buttons do, restores the scale to 1 and slides
 * the button out again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class PausePanel : MonoBehaviour
{
	public Image shade;
	public float shadeFadeInTime = 0.5f;

	private IEnumerator ShadeIn()
	{
		var startColor = Color.clear;
		var endColor = new Color(0f,0f,0f,0.8f);

		float time = 0;

		while(time < shadeFadeInTime)
		{
			// Uses unscaled frame time so the fade ignores the game's time scale; with the default
			// 0.5 s the shade reaches 0.8 alpha black after half a second of real time.
			time = Mathf.MoveTowards(time, shadeFadeInTime, Time.unscaledDeltaTime);
			shade.color = Color.Lerp(startColor, endColor, time/shadeFadeInTime);
			yield return null;
		}
	}

	void OnEnable()
	{
		Singleton<MenuUI>.self.settingsButton.SlideIn();

		TimeManager.timeScale = 0;

		StartCoroutine(ShadeIn());
	}

	void OnDisable()
	{
		Singleton<MenuUI>.self.settingsButton.SlideOut();

		TimeManager.timeScale = 1;
	}

	public void OnHomeButtonClicked()
	{
		// Deactivating first runs OnDisable, which restores the time scale before GameplayUI
		// returns to the menu.
		gameObject.SetActive(false);
		GameplayUI.self.OnHomeButtonClicked();
	}

	public void OnReturnButtonClicked()
	{
		gameObject.SetActive(false);
	}
}
