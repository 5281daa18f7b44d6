/*
 * Drives the in-game HUD: each Show/Hide method slides one widget in or out through its
 * SlideableWidget, while the Open methods activate a panel and pass it its data. Other scripts
 * reach it through the static self accessor, which Awake fills and which falls back to a scene
 * search if it is asked first. OnHomeButtonClicked links back to the menu: it hides the gameplay
 * widgets, slides the MenuUI widgets back in and asks GameManager to return to the start scene.
 * The last game-over data is kept so the panel can be reopened later without the caller rebuilding
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameplayUI : MonoBehaviour
{

	private static GameplayUI m_self;

	public GameOverPanel gameOverPanel;


	public Text currentLevelText;
	public Text starStatusText;
	public FuelBar fuelBar;
	public PausePanel pausePanel;

	//Animations for widgets
	public SlideableWidget currentStarsAnim;
	public SlideableWidget fuelBarAnim;
	public SlideableWidget pauseButtonAnim;
	public SlideableWidget controllsAnim;
	public SlideableWidget currentLevelAnim;
	public LowFuelWidget lowFuel;

	public NewLevelIndicator newLevelIndicator;
	public NewLevelIndicator tapOnStars;
	public NewLevelIndicator timesUp;

	public ShowcasePanel showcasePanel;

	public CityPopulationIncreasePopup populationPopupPrefab;

	public RevivePanel revivePanel;

	public ProgressBar minigameBar;

	public TutorialPlaneNavigation tutorialPlaneNavigation;
	public TutorialStarsCollection tutorialStarsCollection;

	public SlideableWidget incomeTimerWidget;

	/// <summary>
	/// Set on every OpenGameOverPanel call and null until the first one, which
	/// OpenLastGameOverPanel checks before reopening.
	/// </summary>
	private GameOverPanel.GameOverPanelOpenData lastOpenGameOverData;

	/// <summary>
	/// Returns the instance Awake stored; if it is read before that Awake, or after the object is
	/// destroyed, it searches the scene and caches what it finds.
	/// </summary>
	public static GameplayUI self
	{
		get
		{
			if(m_self == null)
			{
				m_self = FindObjectOfType<GameplayUI>();
			}
			return m_self;
		}
	}

	void Awake()
	{
		m_self = this;
	}

	public void OnHomeButtonClicked()
	{
		HideControllsWidget();
		HidePauseButtonWidget();
		HideCurrentStarsWidget();
		HideFuelStatusWidget();
		HideGameOverPanel();
		HideIncomeTimer();
		self.currentLevelAnim.SlideOut();

		Singleton<MenuUI>.self.playButton.SlideIn();
		Singleton<MenuUI>.self.settingsButton.SlideIn();

		// The income timer slides in only once PrefsManager.tutorialNavigationSeen is set, so on a
		// first run it stays hidden after HideIncomeTimer above.
		self.ShowIncomeTimer();

		Singleton<MenuUI>.self.totalStarsWidget.SlideIn();
		Singleton<MenuUI>.self.shopButton.SlideIn();
		Singleton<MenuUI>.self.logo.SlideIn();

		// Stopping its coroutines and resetting its position leaves the level indicator ready to
		// slide in from the start on the next run.
		newLevelIndicator.StopAllCoroutines();
		newLevelIndicator.ResetPosition();

		HideLowFuelWarning();

		Singleton<GameManager>.self.ReturnToStartScene();
	}

	/// <summary>
	/// For current 3 and needed 10 the text reads 3/10.
	/// </summary>
	public void SetStarStatus(int current, int needed)
	{
		starStatusText.text = current + "/" + needed;
	}

	public void SetCurrentLevel(int level)
	{
		currentLevelText.text = "LvL " + level;
	}

	public void HideGameOverPanel()
	{
		gameOverPanel.gameObject.SetActive(false);
	}

	public void OpenGameOverPanel(GameOverPanel.GameOverPanelOpenData openPanelData)
	{
		lastOpenGameOverData = openPanelData;
		gameOverPanel.gameObject.SetActive(true);
		gameOverPanel.Open(openPanelData);
	}

	public void OpenLastGameOverPanel()
	{
		if(lastOpenGameOverData != null)
		{
			OpenGameOverPanel(lastOpenGameOverData);
		}
	}

	/// <summary>
	/// Static so callers need no instance; the popup is parented under this UI's transform with
	/// worldPositionStays false, then given the count, the world point and the camera.
	/// </summary>
	public static void CreateCityPopulationPopupAtPosition(Vector3 worldPosition, int count, Camera referenceCamera)
	{
		var popup = Instantiate(self.populationPopupPrefab, self.transform, false);
		popup.SetValue(count);
		popup.SetTargetWorldPosition(worldPosition);
		popup.SetCamera(referenceCamera);
	}

	public void OpenShowcasePanel(bool openedFromGameOver, bool income)
	{
		showcasePanel.Open(openedFromGameOver, income);
	}





	public void ShowCurrentStarsWidget()
	{
		currentStarsAnim.SlideIn();
	}

	public void HideCurrentStarsWidget()
	{
		currentStarsAnim.SlideOut();
	}

	public void ShowCurrentLevelWidget()
	{
		currentLevelAnim.SlideIn();
	}

	public void HideCurrentLevelWidget()
	{
		currentLevelAnim.SlideOut();
	}

	public void ShowFuelStatusWidget()
	{
		fuelBarAnim.SlideIn();
	}

	public void HideFuelStatusWidget()
	{
		fuelBarAnim.SlideOut();
	}

	public void ShowPauseButtonWidget()
	{
		pauseButtonAnim.SlideIn();
	}

	public void HidePauseButtonWidget()
	{
		pauseButtonAnim.SlideOut();
	}

	public void ShowLowFuelWarning()
	{
		lowFuel.SlideIn();
	}

	public void HideLowFuelWarning()
	{
		lowFuel.SlideOut();
	}

	public void ShowNewLevelIndicator(int level, int stars)
	{
		newLevelIndicator.SetLevel(level, stars);
		newLevelIndicator.SlideIn();
	}

	public void ShowControllsWidget()
	{
		controllsAnim.SlideIn();
	}

	public void HideControllsWidget()
	{
		controllsAnim.SlideOut();
	}

	public void OpenRevivePanel(int starsCost, float maxTime, bool unlimitedContinues)
	{
		revivePanel.gameObject.SetActive(true);
		revivePanel.Open(starsCost, maxTime, unlimitedContinues);
	}

	public void ShowTapOnStars()
	{
		tapOnStars.SlideIn();
	}

	/// <summary>
	/// For coins 25 the indicator reads Collected: 25.
	/// </summary>
	public void ShowTimesUp(int coins)
	{
		timesUp.SetText("Collected: " + coins);
		timesUp.SlideIn();
	}

	public void ShowIncomeTimer()
	{
		if (PrefsManager.tutorialNavigationSeen)
			incomeTimerWidget.SlideIn();
	}

	public void HideIncomeTimer()
	{
		incomeTimerWidget.SlideOut();
	}

	/// <summary>
	/// Activates the tutorial only while it has not been seen, but returns its GameObject in both
	/// cases.
	/// </summary>
	public GameObject ShowTutorialStarsCollection()
	{
		if (!PrefsManager.tutorialStarsCollectionSeen)
		{
			self.tutorialStarsCollection.gameObject.SetActive(true);
		}

		return self.tutorialStarsCollection.gameObject;
	}
}
