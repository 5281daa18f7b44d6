/*
 * Displays the star total, re-reading PrefsManager.totalStars every frame while updateAllTheTime
 * is set, and opens the IAP shop on click once IAPManager is initialized.
 */
using UnityEngine;
using UnityEngine.UI;

public class TotalStarsWidget : SlideableWidget
{
	[Header("References")]
	public Text valueText;

	[Header("Options")]
	public bool updateAllTheTime = true;

	public void OnButtonClicked()
	{
		if (IAPManager.IsInitialized())
		{
			IAPShop.Open();
		}
	}

	public void SetValue(int value)
	{
		valueText.text = value.ToString();
	}

	void Update()
	{
		if(updateAllTheTime)
		{
			SetValue(PrefsManager.totalStars);
		}
	}
}
