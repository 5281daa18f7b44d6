/*
 * Panel for viewing the built city, opened either from the game-over screen or from the start
 * scene. Open slides its widgets in, and Update refreshes the statistics every frame while the
 * panel is open. Both exit buttons slide everything out. openedFromGameOver decides whether they
 * lead back to the game-over panel or a restart, or instead to the start scene or gameplay started
 * from showcase mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowcasePanel : MonoBehaviour
{
    public SlideableWidget returnButton;
    public SlideableWidget playButton;
    public SlideableWidget cityStatistics;

    public SlideableWidget screenshotButton;

    public Text buildingCounts;
    public Text populationCount;
    public Text carsCount;

    private bool openedFromGameOver;
    private bool isOpen;

	public void Open(bool openedFromGameOver, bool incomeGame) {
        isOpen = true;
        this.openedFromGameOver = openedFromGameOver;

        // Income games offer no play button.
        if (!incomeGame)
            playButton.SlideIn(false);
        else
            playButton.SlideOut(false);

        cityStatistics.SlideIn(true);
        returnButton.SlideIn(false);

        // The screenshot button appears only when Android external storage write permission is
        // granted.
        if (UniAndroidPermission.IsPermitted(AndroidPermission.WRITE_EXTERNAL_STORAGE))
        {
            screenshotButton.SlideIn(true);
        }

        Singleton<MenuUI>.self.totalStarsWidget.SlideIn(false);
    }

    void UpdateUIElementsAtExit()
    {
        returnButton.SlideOut(false);
        playButton.SlideOut(false);

        cityStatistics.SlideOut(true);

        screenshotButton.SlideOut(true);

        Singleton<MenuUI>.self.totalStarsWidget.SlideOut(false);
    }

	public void OnReturnButtonClicked()
    {
        UpdateUIElementsAtExit();
        Singleton<GameManager>.self.StopMiniGame();
        
        if (openedFromGameOver)
        {
            SoundManager.PlayGameplayMusic();
            GameplayUI.self.OpenLastGameOverPanel();
        }
        else
            Singleton<GameManager>.self.ReturnToStartScene();

		isOpen = false;
	}

    public void OnPlayButtonClicked()
    {
        UpdateUIElementsAtExit();
        if (openedFromGameOver)
        {
            Singleton<GameManager>.self.Restart(false);
            SoundManager.PlayGameplayMusic();
        }
        else
            Singleton<GameManager>.self.StartGameplayFromShowcaseMode();

		isOpen = false;
    }

    void UpdateCityStats()
    {
        populationCount.text = GameManager.GetTotalCityPopulation().ToString();
        // The shown counts are scaled: level 3 displays 30 buildings, and 7 active vehicles
        // display 70 cars.
        buildingCounts.text = (Singleton<GameManager>.self.levelNumber*10).ToString();
        carsCount.text = (TrafficManager.activeVehicles * 10).ToString();
    }

    void Update()
    {
        if(isOpen)
            UpdateCityStats();
    }

    public void OnScreenshotButtonClicked()
    {
        ScreenshotManager.TakeScreenshot();
    }
}
