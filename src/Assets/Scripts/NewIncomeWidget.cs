/*
 * Shows total city population and a fill for the normalized time until the next city coin spawn,
 * refreshed twice per second. When that value reaches 1, the overlay components flash by toggling
 * enabled every flashInterval. A click either starts gameplay from the start screen or passes on
 * to the game over panel, then slides the widget out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NewIncomeWidget : SlideableWidget
{
    [Header("IncomeWideget")]
    public Text text;
    public Image fill;
    public float flashInterval = 1.0f;
    public MonoBehaviour[] overlayObjects;
    bool soundPlayed = false;
    private float lastValue;
    private Coroutine flashRoutine;
    private int lastCityPopulation = 0;
    /// <summary>
    /// Seconds left until Update next refreshes; it starts at 0, so the first refresh happens on
    /// the second frame.
    /// </summary>
    private float nextUpdate;

    protected override void OnEnable()
    {
        base.OnEnable();
        soundPlayed = false;
        lastValue = Singleton<GameManager>.self.GetTimeUntilNextCityCoinsSpawnNormalized();
        SetObjectsState(false);
        // Update only starts flashing when the value changes, so a timer already full on enable
        // would never flash without this.
        if (lastValue == 1)
            flashRoutine = StartCoroutine(Flashing());
    }

    void SetObjectsState(bool state)
    {
        foreach(var m in overlayObjects)
        {
            m.enabled = state;
        }
    }

    public void OnButtonClicked()
    {
        // From the start screen, a click hides the menu widgets and starts gameplay; otherwise it
        // goes to the game over panel.
        if (Singleton<GameManager>.self.startScene.gameObject.activeInHierarchy)
        {
            Singleton<MenuUI>.self.totalStarsWidget.SlideOut(false);
            Singleton<MenuUI>.self.settingsButton.SlideOut(false);

            Singleton<MenuUI>.self.HideMainScreenWidgets(true);
            Singleton<GameManager>.self.InitializeGameplay(true, true);
        }
        else
        {
            GameplayUI.self.gameOverPanel.OnNewIncomeButtonClicked();
        }
        SlideOut(false);
    }

    void SetFillPercent(float percent)
    {
        fill.fillAmount = percent;
    }

    IEnumerator Flashing()
    {
        var state = true;
        while (true)
        {
            SetObjectsState(state);            
            state = !state;
            yield return new WaitForSeconds(flashInterval);
        }
    }

    public override void SlideIn(bool fromOutPosition = false)
    {
        base.SlideIn(fromOutPosition);
        var value = Singleton<GameManager>.self.GetTimeUntilNextCityCoinsSpawnNormalized();
        // Exact comparison: the ready sound plays only when the normalized value is exactly 1.
        if (value == 1)
            SoundManager.PlayIncomeReady();
    }

    void Update()
    {
        if (nextUpdate >= 0)
        {
            // Unscaled time keeps the refresh running while the time scale is 0.
            nextUpdate -= Time.unscaledDeltaTime;
            return;
        }
        nextUpdate = 0.5f;

        var population = GameManager.GetTotalCityPopulation();
        if (population != lastCityPopulation)
        {
            // The text is rewritten only when the population changes.
            text.text = population.ToString();            
            lastCityPopulation = population;
        }

        var timeLeft = Singleton<GameManager>.self.GetTimeUntilNextCityCoinsSpawnNormalized();
        SetFillPercent(timeLeft);
        // Acts only on change: reaching 1 starts flashing, and any other value stops it and hides
        // the overlays.
        if (lastValue != timeLeft)
        {                        
            lastValue = timeLeft;
            if (timeLeft == 1)
            {
                flashRoutine = StartCoroutine(Flashing());
            }
            else if (flashRoutine != null)
            {
                StopCoroutine(flashRoutine);
                SetObjectsState(false);
                flashRoutine = null;
            }
        }
    }
}
