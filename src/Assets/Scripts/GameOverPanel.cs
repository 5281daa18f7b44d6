/*
 * Fills the game-over texts from the data given to Open and keeps that data so the restart button
 * can run the caller's callback. The home, city and new-income buttons pass control to GameplayUI
 * or GameManager, and the last two hide this panel first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GameOverPanel : MonoBehaviour
{
	public class GameOverPanelOpenData
	{
		public Action onRestartButtonClicked;
		public int totalStarsCollected;
		public int currentStarsCollected;
		public int currentStarsMax;
		public int currentLevel;
	}

	[Header("References")]
	public Text totalStarsText;
	public Text currentStarsText;
	public Text levelText;

	private GameOverPanelOpenData data;

	public void Open(GameOverPanelOpenData openData)
	{
		data = openData;

		levelText.text = "LEVEL " + data.currentLevel;
		currentStarsText.text = data.currentStarsCollected + "/" + data.currentStarsMax;
		totalStarsText.text = data.totalStarsCollected.ToString();

		GameplayUI.self.ShowIncomeTimer();
	}

	public void OnRestartButtonClicked()
	{
		// Nothing happens before Open has run or when no callback was given.
		if (data != null && data.onRestartButtonClicked != null)
		{
			data.onRestartButtonClicked();
		}
	}

	public void OnHomeButtonClicked()
	{
		GameplayUI.self.OnHomeButtonClicked();
	}

	public void OnCityButtonClicked()
	{
		gameObject.SetActive(false);
		GameplayUI.self.OpenShowcasePanel(true, false);
	}

	public void OnNewIncomeButtonClicked()
	{
		gameObject.SetActive(false);
		Singleton<GameManager>.self.Restart(true);
	}
}
