/*
 * Settings screen that toggles music and effects, picks a level, and can offer to restore
 * purchases. Each toggle flips the preference in PrefsManager, updates the X marker that is shown
 * when that option is off, and makes SoundManager re-apply the setting.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsPanel : MonoBehaviour
{
    [Header("References")]
    public GameObject restorePurchasesButton;
    public GameObject sfxButtonX;
    public GameObject musicButtonX;

    public GameObject levelSelectorWidget;
    public Text selectedLevelText;

    private bool showRestorePurchases = true;

    /// <summary>
    /// Passing false hides the restore button and stops Update from showing it again; the level
    /// label starts from the last selected level.
    /// </summary>
    public void Open(bool showRestorePurchases = true, bool showLevelSelector = true)
    {
        gameObject.SetActive(true);
        this.showRestorePurchases = showRestorePurchases;
        levelSelectorWidget.SetActive(showLevelSelector);
        SetLevelNumber(PrefsManager.lastSelectedLevel);

        if(!showRestorePurchases)
        {
            restorePurchasesButton.SetActive(false);
        }
    }

    void OnEnable()
    {
        sfxButtonX.SetActive(!PrefsManager.sfxEnabled);
        musicButtonX.SetActive(!PrefsManager.musicEnabled);
    }

    public void OnSFXButtonClicked()
    {
        PrefsManager.sfxEnabled = !PrefsManager.sfxEnabled;
        sfxButtonX.SetActive(!PrefsManager.sfxEnabled);
        SoundManager.UpdateSFXState();
    }

    public void OnMusicButtonClicked()
    {
        PrefsManager.musicEnabled = !PrefsManager.musicEnabled;
        musicButtonX.SetActive(!PrefsManager.musicEnabled);
        SoundManager.UpdateMusicState();
    }

    public void OnRestorePurchasesButtonClicked()
    {
        Singleton<IAPManager>.self.RestorePurchases();
    }

    public void OnReturnButtonClicked()
    {
        gameObject.SetActive(false);
    }

    void SetLevelNumber(int number)
    {
        selectedLevelText.text = "LvL " + number;
    }

    /// <summary>
    /// GameManager chooses the new level number, and the label shows it as, for example, "LvL 4".
    /// </summary>
    public void OnSelectNextLeveButtonClicked()
    {
        SetLevelNumber(Singleton<GameManager>.self.SelectNextLevelNumber());
    }

    public void OnSelectPreviousLevelButtonClicked()
    {
        SetLevelNumber(Singleton<GameManager>.self.SelectPreviousLevelNumber());
    }

    void Update()
    {
        // While the restore button is allowed, it appears only once the purchase system reports
        // that it is initialized.
        if(showRestorePurchases)
            restorePurchasesButton.SetActive(IAPManager.IsInitialized());
    }
}
