/*
 * Drives the main menu's plane shop, settings panel, store buttons, saving and sounds through
 * Game's command strings, and checks both the printed screen lines and the live objects behind
 * them. Each test first calls Game.Start. Unless keepData is set, Start points saved data at a
 * fresh folder, so totals set through PrefsManager begin from their defaults. The static
 * properties reach through singletons to the shop, the audio sources and the previewed plane, so
 * they only mean something after Start has loaded the menu. Commands run strictly in order, and
 * most screen changes need a "wait" before the next check sees them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests;

// The plane shop, settings, purchases, saving and sound, played from the main menu.
public class MenuJobsTests
{
    /// <summary>
    /// Command strings for Game.Do and Game.Printed: "click" names a type and one of its handlers,
    /// while "tap" takes an object name here and screen coordinates elsewhere.
    /// </summary>
    const string Shop = "click MenuUI.OnShopButtonClicked", Next = "click PlaneShop.OnSelectNextPlaneButtonClicked";
    const string Prev = "click PlaneShop.OnSelectPrevPlaneButtonClicked", Buy = "click PlaneShop.OnBuyButtonClicked";
    const string Settings = "tap SettingsButton", Sfx = "click SettingsPanel.OnSFXButtonClicked", Music = "click SettingsPanel.OnMusicButtonClicked";
    /// <summary>
    /// Up raises the selected level and Down lowers it. Both stop at the ends of the reachable
    /// range, as the settings test shows by going from 1 to 3 and no further.
    /// </summary>
    const string Up = "click SettingsPanel.OnSelectNextLeveButtonClicked", Down = "click SettingsPanel.OnSelectPreviousLevelButtonClicked";

    static SoundManager Sound => Singleton<SoundManager>.self;
    static PlaneShop PlaneShop => MenuUI.self.planeShop;
    /// <summary>
    /// The first child of the menu's plane container. The tests compare its name with the plane's
    /// name, so it is the plane currently on show.
    /// </summary>
    static Transform Preview => MenuUI.self.planeContainer.GetChild(0);
    /// <summary>
    /// Colour of the first mesh found under the previewed plane. It is white for a plane that can
    /// be played and dark for a locked one.
    /// </summary>
    static Color Paint => Preview.GetComponentInChildren<MeshRenderer>().material.color;

    /// <summary>
    /// Each item must equal a whole printed line, not a substring, because Assert.Contains on a
    /// list compares elements.
    /// </summary>
    static void Has(List<string> lines, params string[] items)
    {
        foreach (string item in items) Assert.Contains(item, lines);
    }

    // the plane flies through the next star (the engine's trigger collects it), then the game goes on
    static List<string> CollectStar()
    {
        // Matching the exact type skips any subclass of CollectableStar. Moving the star onto the
        // plane's model lets the physics trigger collect it during the wait.
        var star = Object.FindObjectsOfType<CollectableStar>().First(s => s.GetType() == typeof(CollectableStar));
        star.transform.position = Game.Manager.player.plane.model.transform.position;
        // Returns every line printed during the 2.5 seconds, so callers can count sounds across
        // several collections.
        return Game.Printed("wait 2.5");
    }

    // no input: the fuel runs out and the plane crashes
    static void Crash()
    {
        // Waits one simulated second at a time until the revive panel shows, and gives up after
        // 120 tries if it never does.
        for (int i = 0; i < 120 && !Game.Shown(GameplayUI.self.revivePanel); i++)
            Game.Do("wait 1");
    }

    [Fact]
    public void ShopBrowsesClampedAndShowsALockedPlaneDarkWithItsCost()
    {
        Game.Start();
        // Prev on the first plane still shows PLANE 1/2, so browsing stops at the first entry
        // instead of wrapping round.
        var screen = Game.Printed(Shop, "wait 1", Prev, "screen");

        Has(screen, "SelectionIndicator: PLANE 1/2", "PlaneName: PlaneDefault", "PlayPlaneButton: PLAY");
        Assert.DoesNotContain("LockedMarker: LOCKED", screen);
        // The statistics dots show ratings as fill amounts: the default plane fills one of the
        // first two dots, the heli three of the first four.
        Assert.Equal(new[] { 1f, 0f }, PlaneShop.planeStatistics.dots.Take(2).Select(d => d.fillAmount));
        Assert.Equal(Color.white, Paint);

        // Two Next presses from the first plane still end on 2/2, so browsing also stops at the
        // last plane.
        screen = Game.Printed(Next, Next, "screen");
        Has(screen, "SelectionIndicator: PLANE 2/2", "PlaneName: PlaneHeli", "PlaneCost: 300", "LockedMarker: LOCKED");
        Assert.Equal(new[] { 1f, 1f, 1f, 0f }, PlaneShop.planeStatistics.dots.Take(4).Select(d => d.fillAmount));
        // A locked plane's preview is painted dark, and only the red channel is checked.
        Assert.True(Paint.r < 0.2f);
    }

    [Fact]
    public void BuyingTakesTheStarsAndGrowsTheCityButTooFewOpensTheStoreAndTakesNothing()
    {
        Game.Start();
        // 299 is one star below the heli's cost of 300 shown on screen, so the purchase must fail.
        PrefsManager.totalStars = 299;
        Game.Do(Shop, "wait 1", Next);

        // Too few stars sends the player to the store, which is unavailable here. The failed buy
        // changes neither the total nor the unlocks.
        Assert.Contains("Store: the store is unavailable", Game.Printed(Buy));
        Assert.True(PrefsManager.totalStars == 299 && !PrefsManager.ItemUnlocked("plane_heli"));
        Assert.Contains("LockedMarker: LOCKED", Game.Printed("screen"));

        // 310 stars buy the 300-star plane and leave 10. The unlock also adds 10000 to the city
        // population, shown first by a popup and later in the menu.
        PrefsManager.totalStars = 310;
        int population = GameManager.GetTotalCityPopulation();
        var printed = Game.Printed(Buy, "screen");
        Assert.True(PrefsManager.totalStars == 10 && PrefsManager.ItemUnlocked("plane_heli"));
        Has(printed, "♪ coin-wave-finished", "PopulationPopup(Clone): +10000", "PlayPlaneButton: PLAY");
        Assert.DoesNotContain("LockedMarker: LOCKED", printed);
        Assert.Equal(Color.white, Paint);
        // population was read before the purchase, so after returning the menu must show it plus
        // the popup's 10000.
        Assert.Contains("CityPopulation: " + (population + 10000), Game.Printed("click PlaneShop.OnReturnButtonClicked", "wait 1", "screen"));
    }

    [Fact]
    public void ReturnKeepsTheOldPlaneForALockedOneAndPlayStartsWithAnUnlockedOne()
    {
        Game.Start();
        Game.Do("wait 1");
        // With no stars, the shop button's marker is hidden. Setting 300, enough for the heli,
        // makes it appear once the player is back in the menu.
        Assert.False(MenuUI.self.shopButton.marker.activeInHierarchy);
        PrefsManager.totalStars = 300;   // earned: now the shop's marker shows
        // Play on a locked plane does not start the game, and Return goes back to the menu with
        // plane_default still selected.
        Game.Do(Shop, "wait 1", Next, "click PlaneShop.OnPlayButtonClicked", "click PlaneShop.OnReturnButtonClicked", "wait 1");

        Assert.Equal("plane_default", PrefsManager.selectedPlane);
        Assert.Equal("PlaneDefault", Preview.name);
        Assert.True(MenuUI.self.shopButton.marker.activeInHierarchy);

        // Unlocking straight through PrefsManager skips the purchase, so Play now starts the level
        // with the heli model and hides the shop.
        PrefsManager.UnlockItem("plane_heli");
        Game.Do(Shop, "wait 1", Next, "click PlaneShop.OnPlayButtonClicked", "wait 2");
        Assert.Equal("plane_heli", PrefsManager.selectedPlane);
        Assert.IsType<PlaneHeli>(Game.Manager.player.plane);
        Assert.True(Game.Shown(GameplayUI.self.currentLevelAnim) && !Game.Shown(PlaneShop));
    }

    [Fact]
    public void SettingsToggleSoundAndMusicPickAReachedLevelAndRestoreNothing()
    {
        Game.Start();
        // topLevelReached 3 is the upper bound of the settings panel's level picker.
        PrefsManager.topLevelReached = 3;
        var screen = Game.Printed(Settings, Sfx, Music, "screen");

        Has(screen, "SfxOffMark: X", "MusicOffMark: X");
        Assert.False(PrefsManager.sfxEnabled || PrefsManager.musicEnabled);
        // With effects and music both off, the three audio sources must all be silent, so the sum
        // of their volumes is exactly zero.
        Assert.Equal(0f, Sound.musicSourceMenu.volume + Sound.musicSourceGameplay.volume + Sound.planeEngineSource.volume);

        screen = Game.Printed(Music, "screen");
        Assert.DoesNotContain("MusicOffMark: X", screen);
        // Turning music back on restores the menu music volume to 0.2, while effects stay off.
        Assert.Equal(0.2f, Sound.musicSourceMenu.volume);

        // The picker starts at 1 and Down keeps it there. Three Ups stop at 3, the top level
        // reached, and the later Down leaves 2, which is the level Play then starts.
        Game.Do(Down);
        Assert.Contains("SelectedLevel: LvL 1", Game.Printed("screen"));
        Game.Do(Up, Up, Up);
        Assert.Contains("SelectedLevel: LvL 3", Game.Printed("screen"));
        // Restoring purchases with nothing bought only prints the store's message.
        Assert.Contains("Store: no purchases to restore", Game.Printed(Down, "click SettingsPanel.OnRestorePurchasesButtonClicked"));

        screen = Game.Printed("click SettingsPanel.OnReturnButtonClicked", "click MenuUI.OnPlayButtonClicked", "wait 2", "screen");
        Assert.Contains("CurrentLevel: LvL 2", screen);
    }

    [Fact]
    public void MenuSettingsButtonOpensSettingsKeepingProgressAndResetGameReturnsToTheMenu()
    {
        Game.Start();
        // Progress is written straight into PrefsManager, and the settings panel must show it and
        // leave it unchanged.
        PrefsManager.totalStars = 500;
        PrefsManager.UnlockItem("plane_heli");
        PrefsManager.selectedPlane = "plane_heli";

        Has(Game.Printed("tap SettingsButton", "wait 1", "screen"), "SettingsTitle: SETTINGS", "TotalStars: 500");
        Assert.True(PrefsManager.ItemUnlocked("plane_heli") && PrefsManager.selectedPlane == "plane_heli");
        Game.Do("tap SettingsReturnButton");

        Game.Play();
        // ResetGame from the pause panel goes back to the menu. Menu music plays, the play button
        // is printed, and the pause panel, level banner and player are all gone.
        var printed = Game.Printed("tap PauseButton", "click GameManager.ResetGame", "wait 2", "screen");
        Has(printed, "♪ menu-music", "PlayButton: PLAY");
        Assert.False(Game.Shown(GameplayUI.self.pausePanel) || Game.Shown(GameplayUI.self.currentLevelAnim) || Game.Manager.player.gameObject.activeSelf);
    }

    [Fact]
    public void NoAdsAndUnlimitedContinuesReachTheStoreWhichGrantsNothing()
    {
        Game.Start();
        // The store fails here, so No Ads stays locked and its button stays on screen.
        Assert.Contains("Store: purchase of No Ads failed, nothing was paid", Game.Printed("click NoAdsButton.OnButtonClicked"));
        Assert.True(!PrefsManager.noAdsUnlocked && Game.Shown(GameUI.self.noAdsButton));

        Game.Play();
        // Crash waits for the revive panel. Its unlimited-continues button also reaches the
        // failing store, so the panel keeps its default buttons.
        Crash();
        var revive = GameplayUI.self.revivePanel;
        Assert.Contains("Store: purchase of Unlimited Revives failed, nothing was paid", Game.Printed("click RevivePanel.OnUnlimitedContinuesButtonClicked"));
        Assert.False(PrefsManager.unlimitedContinuesUnlocked);
        Assert.True(Game.Shown(revive.buttonsDefault) && !Game.Shown(revive.buttonsUnlimited));
    }

    [Fact]
    public void ProgressPurchasesAndSoundSettingsSurviveARestart()
    {
        Game.Start();
        PrefsManager.totalStars = 320;
        PrefsManager.topLevelReached = 4;
        // 320 stars minus the 300-star heli leaves 20. The buy, the return and turning effects off
        // are all saved before the restart.
        Game.Do(Shop, "wait 1", Next, Buy, "click PlaneShop.OnReturnButtonClicked", Settings, Sfx);

        // keepData keeps the same persistentDataPath, so PlayerPrefs.Reload inside Start reads
        // back what the first run wrote.
        Game.Start(keepData: true);
        var screen = Game.Printed("screen", Settings, "screen");
        Has(screen, "TotalStars: 20", "SfxOffMark: X");
        Assert.True(PrefsManager.ItemUnlocked("plane_heli") && PrefsManager.topLevelReached == 4);
        Assert.Equal("PlaneHeli", Preview.name);
        // Effects being off carries over to the engine source's volume as well as to the settings
        // mark.
        Assert.Equal(0f, Sound.planeEngineSource.volume);
    }

    [Fact]
    public void MusicFollowsTheScreensAndEffectsSoundOnEventsUnlessTurnedOff()
    {
        Game.Start();
        // Output from Start still holds the lines printed while the loading scene opened the menu.
        Assert.Contains("♪ menu-music", Game.Output);
        // The tap after play closes the navigation tutorial, and gameplay music replaces menu
        // music.
        Assert.Contains("♪ gameplay-music", Game.Printed("click MenuUI.OnPlayButtonClicked", "wait 2", "tap 540 960"));
        Assert.False(Sound.musicSourceMenu.isPlaying);

        // Level n holds n stars, so five collections finish level 1 (one star), then level 2 (two
        // stars), then the first two-star wave of level 3. That gives two level-finished sounds
        // and a wave chime.
        var printed = CollectStar().Concat(CollectStar()).Concat(CollectStar()).Concat(CollectStar()).Concat(CollectStar()).ToList();
        Assert.Equal(5, printed.Count(l => l == "♪ star-collected"));
        Assert.Equal(2, printed.Count(l => l == "♪ level-finished"));
        Assert.Contains(printed, l => l.StartsWith("♪ wave-finished-chime"));
        Crash();
        Assert.Contains("♪ plane-explosion", Game.Output);

        Assert.Contains("♪ menu-music", Game.Printed("click GameManager.ResetGame", "wait 200"));
        // The city view plays its own music and leaves both the menu and gameplay sources stopped.
        Assert.Contains("♪ city-music", Game.Printed("click MenuUI.OnCityButtonClicked", "tap 540 960", "wait 1"));
        Assert.False(Sound.musicSourceGameplay.isPlaying || Sound.musicSourceMenu.isPlaying);

        // effects off: the same events make no sound
        Game.Do("click ShowcasePanel.OnReturnButtonClicked", Settings, Sfx, "click SettingsPanel.OnReturnButtonClicked");
        // from marks where this run's output starts, so the checks below only cover lines printed
        // after effects were turned off.
        int from = Game.Output.Count;
        Game.Do("click MenuUI.OnPlayButtonClicked", "wait 2");
        CollectStar(); CollectStar(); CollectStar();
        Crash();
        var silent = Game.Output.Skip(from).ToList();
        // Play starts at level 3, the top level reached. Three stars clear its waves of two and
        // one, which moves the game to level 4.
        Assert.Equal(4, Game.Manager.GetCurrentLevelNumber());   // a wave and a level were finished
        // The score submitted at the crash equals the three stars collected in this try.
        Assert.Contains(silent, l => l.StartsWith("Score 3 submitted"));
        // Music lines and the low-fuel alarm may still appear; any other sound line counts as an
        // effect and must be missing.
        Assert.DoesNotContain(silent, l => l.StartsWith("♪ ") && !l.EndsWith("-music") && l != "♪ low-fuel-alarm");
    }
}
