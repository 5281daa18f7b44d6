/*
 * Shows the revive offer with a countdown bar. The player can revive by watching a rewarded video
 * or spending stars; after a purchase of unlimited continues or no-ads, a different button set is
 * shown instead. When the bar runs out or the player declines, an interstitial plays and the
 * game-over panel opens. Each Open restarts the countdown.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RevivePanel : MonoBehaviour
{
	[Header("References")]
	public Text starsCostText;

	public GameObject unlimitedContinuesButton;
	public ProgressBar progressBar;
	public PurchaseableItem unlimitedRevives;

	public SlideableWidget buttonsDefault;
	public SlideableWidget buttonsUnlimited;

	int openCounter;

	/// <summary>
	/// Once this many opens have happened over the panel's lifetime, the unlimited-continues offer
	/// shows even if the caller didn't ask; with 5, it first appears on the fifth Open.
	/// </summary>
	public int unlimitedButtonShowThreshold = 5;

	void SetUnlimitedContinuesState (bool active)
	{
		unlimitedContinuesButton.SetActive (active);
	}

	void SetStarsCost (int cost)
	{
		starsCostText.text = cost.ToString ();
	}

	public void Open (int starsCost, float maxTime, bool unlimitedContinuesPopup)
	{
		progressBar.gameObject.SetActive (true);

		openCounter++;

		SetStarsCost (starsCost);
		unlimitedContinuesPopup |= openCounter >= unlimitedButtonShowThreshold;
		SetUnlimitedContinuesState (unlimitedContinuesPopup);

		// Stops the previous countdown so that reopening never runs two timers.
		StopAllCoroutines ();
		StartCoroutine (Countdown (maxTime));
		var unlimitedContinues = PrefsManager.unlimitedContinuesUnlocked || PrefsManager.noAdsUnlocked;
		buttonsDefault.gameObject.SetActive (!unlimitedContinues);
		buttonsUnlimited.gameObject.SetActive (unlimitedContinues);

		MenuUI.self.totalStarsWidget.SlideIn (false);
	}

	void OnDisable ()
	{
		MenuUI.self.totalStarsWidget.SlideOut (false);
	}

	public void SwapButtonsToUnlimited ()
	{
		buttonsDefault.gameObject.SetActive (false);
		buttonsUnlimited.gameObject.SetActive (true);
		buttonsUnlimited.SlideIn (true);
		unlimitedContinuesButton.gameObject.SetActive (false);
	}

	public void OnCloseButtonClicked ()
	{
		StopAllCoroutines ();
		this.gameObject.SetActive (false);
		AdsManager.ShowInterstitial (null);
		GameManager.self.OpenGameOverPanel ();
	}

	public void OnContinueForVideoButtonClicked ()
	{
		// The countdown stops only once the video starts, so a timeout can't close the panel
		// during the ad; revive and hiding happen in the callback. If no video is ready, the timer
		// keeps running.
		if (AdsManager.ShowRewardedVideo (() => {
			Debug.Log ("=============================================\nRewardedVideoCallback\n=============================================");
			GameManager.self.RevivePlayer ();
			this.gameObject.SetActive (false);
		})) {
			Debug.Log ("=============================================\nSHOWING REWARDED VIDEO\n=============================================");

			StopAllCoroutines ();
		} else {
			Debug.Log ("=============================================\nRewarded video not ready\n=============================================");
		}
	}

	public void OnContinueForStarsButtonClicked ()
	{
		// If spending fails, the timer and bar stop and the shop opens, leaving the panel open
		// with no deadline.
		if (ShopManager.SpendStars (GameManager.self.reviveCost)) {
			GameManager.self.RevivePlayer ();
			this.gameObject.SetActive (false);
		} else {
			StopAllCoroutines ();
			progressBar.gameObject.SetActive (false);
			IAPShop.Open ();
		}
	}

	public void OnNoButtonClicked ()
	{
		this.OnCloseButtonClicked ();
	}

	public void OnYesButtonClicked ()
	{
		GameManager.self.RevivePlayer ();
		this.gameObject.SetActive (false);
	}

	public void OnUnlimitedContinuesButtonClicked ()
	{
		StopAllCoroutines ();
		IAPManager.PurchaseUnlimitedRevives ();
	}

	/// <summary>
	/// Drains the bar from 1 to 0 using Time.deltaTime rather than TimeManager. With duration 0 the
	/// loop is skipped and the panel closes at once; expiry acts like the close button.
	/// </summary>
	IEnumerator Countdown (float duration)
	{
		var time = 0.0f;
		while (time < duration) {
			time = Mathf.MoveTowards (time, duration, Time.deltaTime);
			progressBar.SetValue (1.0f - time / duration);
			yield return null;
		}

		OnCloseButtonClicked ();
	}
}
