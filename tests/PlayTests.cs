/*
 * Plays through gameplay from the menu: building a level, star waves, fuel, crashes, revive and
 * game over, and pausing. Private GameManager state is read by reflection through Game.Field: the
 * fuel as an ObscuredFloat, the city and the current level data. Those field names must therefore
 * stay in step with GameManager. Collect moves a star onto the plane model and waits a tenth of a
 * second for the trigger. Crash holds down for two seconds and then releases, which the tests rely
 * on to end in an explosion. Most assertions read widgets and counts straight after a fixed wait,
 * so the waits carry the timing rules.
 */
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

namespace Tests;

// Gameplay from the menu: play, fly, collect, level up, crash, revive, game over, pause.
public class PlayTests
{
    static GameManager M { get { return Game.Manager; } }
    static GameplayUI UI { get { return GameplayUI.self; } }
    /// <summary>
    /// ObscuredFloat converts implicitly to the float returned here.
    /// </summary>
    static float Fuel { get { return Game.Field<ObscuredFloat>(M, "currentFuelStatus"); } }
    static CollectableStar[] Stars() { return Object.FindObjectsOfType<CollectableStar>(); }
    static City GameCity() { return Game.Field<City>(M, "city"); }
    static LevelGenerator.LevelData Level() { return Game.Field<LevelGenerator.LevelData>(M, "currentLevel"); }

    // the star flies onto the plane: the engine's trigger collects it
    static void Collect(CollectableStar star)
    {
        star.transform.position = M.player.plane.model.transform.position;
        // A tenth of a second is enough for the trigger. Callers that need the next wave wait a
        // further 1.6 seconds.
        Game.Do("wait 0.1");
    }

    static void Crash() { Game.Do("down", "wait 2", "up", "wait 2.5"); }

    [Fact]
    public void PlayBuildsLevelOneWithItsHudAndATapClosesTheTutorialForGood()
    {
        Game.Start();
        var screen = Game.Printed("click MenuUI.OnPlayButtonClicked", "wait 2", "screen");
        var centre = M.levelGenerator.transform.position;
        // Obstacles sit on a circle whose radius is m_radius times the generator's x scale. The
        // check allows 1 percent either way on the horizontal distance from the centre.
        float radius = M.levelGenerator.m_radius * M.levelGenerator.transform.localScale.x;

        Assert.False(M.startScene.gameObject.activeSelf);
        Assert.True(M.player.gameObject.activeSelf);
        var obstacle = Assert.Single(Level().obstacles);
        Vector3 offset = obstacle.transform.position - centre;
        Assert.InRange(new Vector2(offset.x, offset.z).magnitude, radius * 0.99f, radius * 1.01f);
        Assert.Single(Stars());
        Assert.NotEmpty(M.treesGenerator.GetComponentsInChildren<ObstacleMountain>());
        Assert.Single(GameCity().GetCells());
        Assert.True(TrafficManager.activeVehicles > 0);
        Assert.Contains("CurrentLevel: LvL 1", screen);
        Assert.Contains("StarStatus: 0/1", screen);
        Assert.True(Game.Shown(UI.fuelBar) && Game.Shown(UI.pauseButtonAnim) && Game.Shown(UI.tutorialPlaneNavigation));

        // One tap hides the navigation tutorial. It stays hidden after Restart and after a program
        // restart with kept data, so the seen state is saved.
        Game.Do("tap 540 1400");
        Assert.False(Game.Shown(UI.tutorialPlaneNavigation));
        M.Restart();
        Game.Do("wait 0.5");
        Assert.False(Game.Shown(UI.tutorialPlaneNavigation));
        Game.Start(keepData: true);
        Game.Play();
        Assert.False(Game.Shown(UI.tutorialPlaneNavigation));
    }

    [Fact]
    public void StarsAddFuelAndStarsWavesFollowAndTheLastWaveFinishesTheLevel()
    {
        Game.Start();
        Game.Do("click GameManager.SelectLevelNumber 3");
        Game.Play();
        int cells = GameCity().GetCells().Count;
        Assert.Equal(2, Stars().Length);   // 3 stars, 2 obstacles: waves of 2 and 1
        // Half a tank is drained first so that the fuel gained from a star has room to show.
        M.ChangeFuelStatus(-0.5f);
        float fuel = Fuel;

        Collect(Stars()[0]);
        Assert.Equal(1, PrefsManager.totalStars);
        // One star adds more than 0.2 of a tank.
        Assert.True(Fuel > fuel + 0.2f);
        Assert.Equal("1/3", UI.starStatusText.text);
        // Below level 10, collecting a star brings no balloon.
        Assert.Null(Object.FindObjectOfType<Baloon>());

        Collect(Stars()[0]);
        Assert.Empty(Stars());
        // The next wave is out by the end of a 1.6-second wait after the previous wave empties.
        Game.Do("wait 1.6");
        Assert.Single(Stars());

        int from = Game.Output.Count;
        Collect(Stars()[0]);
        // Three stars were collected, plus 30 for finishing level 3 for the first time, since a
        // new level's reward is ten times its number.
        Assert.Equal(3 + 30, PrefsManager.totalStars);
        Assert.Contains("♪ level-finished", Game.Output.Skip(from));
        Assert.Equal("LvL 4", UI.currentLevelText.text);
        Assert.True(Game.Shown(UI.newLevelIndicator));
        Assert.Equal("LEVEL 4 +30", UI.newLevelIndicator.text.text);
        // Finishing a level refills the tank to full.
        Assert.Equal(1f, Fuel, 2);
        Assert.Equal(cells + 1, GameCity().GetCells().Count);
        Assert.NotNull(Object.FindObjectOfType<CityPopulationIncreasePopup>());

        // After 1.1 seconds level 4 is built: 3 obstacles, a first wave of 2 stars out of 4, and a
        // top level reached of 4.
        Game.Do("wait 1.1");
        Assert.Equal(3, Level().obstacles.Count);
        Assert.Equal(2, Stars().Length);
        Assert.Equal("0/4", UI.starStatusText.text);
        Assert.Equal(4, PrefsManager.topLevelReached);
    }

    [Fact]
    public void FromLevelTenABalloonRisesAtEachWavesFirstStar()
    {
        Game.Start();
        Game.Do("click GameManager.SelectLevelNumber 10");
        Game.Play();
        Assert.Equal(4, Stars().Length);   // 10 stars, 4 obstacles: waves of 4, 3, 3

        Collect(Stars()[0]);
        // From level 10 on, a wave's first star brings a balloon, and the second star does not add
        // another.
        var balloon = Object.FindObjectOfType<Baloon>();
        Assert.NotNull(balloon);
        Collect(Stars()[0]);
        Assert.Single(Object.FindObjectsOfType<Baloon>());
        Collect(Stars()[0]);
        Collect(Stars()[0]);

        // Once the wave is empty, the balloon rises during the 1.6-second gap while the next wave
        // of 3 stars appears. It is gone within two more seconds.
        float y = balloon.transform.position.y;
        Game.Do("wait 1.6");
        Assert.True(balloon.transform.position.y > y);
        Assert.Equal(3, Stars().Length);
        Game.Do("wait 2");
        // Unity's overloaded == is true for a destroyed object, which Assert.Null, checking the
        // bare reference, would not see.
        Assert.True(balloon == null);

        Collect(Stars()[0]);
        Assert.Single(Object.FindObjectsOfType<Baloon>());

        // the rest of the level, then the next level's first star
        Collect(Stars()[0]);
        Collect(Stars()[0]);
        Game.Do("wait 1.6");
        // The last wave's size is not fixed here, so the loop collects until no stars remain.
        while (Stars().Length > 0)
            Collect(Stars()[0]);
        Game.Do("wait 3.6");   // the last wave's balloon has flown off
        Assert.Equal("LvL 11", UI.currentLevelText.text);
        Assert.Null(Object.FindObjectOfType<Baloon>());
        // Level 11's first star brings a balloon as well.
        Collect(Stars()[0]);
        Assert.NotNull(Object.FindObjectOfType<Baloon>());
    }

    [Fact]
    public void ACrashOffersARevivePaidOnlyWithEnoughStarsThenGameOverRestartsOrGoesHome()
    {
        Game.Start();
        Game.Play();
        var revive = UI.revivePanel;
        var over = UI.gameOverPanel;

        Assert.Contains("♪ plane-explosion", Game.Printed("down", "wait 2", "up", "wait 2.5"));
        Assert.False(M.player.gameObject.activeSelf);
        Assert.True(Game.Shown(revive));
        // A revive costs 30 stars. With none, the stars button goes to the failing store, and even
        // after 11 seconds the panel is still up with nothing charged.
        Assert.Equal("30", revive.starsCostText.text);
        Assert.False(revive.unlimitedContinuesButton.activeInHierarchy);
        Assert.Contains(Game.Printed("click RevivePanel.OnContinueForVideoButtonClicked"), l => l.Contains("Rewarded video not ready"));
        Assert.Contains("Store: the store is unavailable", Game.Printed("click RevivePanel.OnContinueForStarsButtonClicked", "wait 11"));
        Assert.Equal(0, PrefsManager.totalStars);
        Assert.True(Game.Shown(revive) && !M.player.gameObject.activeSelf);

        // Closing the offer leads to game over, showing level 1, 0 of 1 stars and a total of 0.
        Game.Do("click RevivePanel.OnCloseButtonClicked");
        Assert.True(Game.Shown(over) && !Game.Shown(revive));
        Assert.Equal("LEVEL 1", over.levelText.text);
        Assert.Equal("0/1", over.currentStarsText.text);
        Assert.Equal("0", over.totalStarsText.text);

        // Leaving for the city view from game over comes back to the same game-over panel.
        Game.Do("click GameOverPanel.OnCityButtonClicked", "wait 1");
        Assert.True(!Game.Shown(over) && Game.Shown(UI.showcasePanel.returnButton));
        Game.Do("click ShowcasePanel.OnReturnButtonClicked", "wait 1");
        Assert.True(Game.Shown(over) && !Game.Shown(UI.showcasePanel.returnButton));

        // Restart rebuilds level 1 with its single star and shows the level banner again.
        Game.Do("click GameOverPanel.OnRestartButtonClicked", "wait 0.5");
        Assert.True(!Game.Shown(over) && M.player.gameObject.activeSelf && Game.Shown(UI.currentLevelAnim));
        Assert.Single(Stars());

        // the countdown runs out into game over
        Crash();
        // After Crash's own 2.5 seconds, another 10.5 let the revive countdown run out into game
        // over with no click.
        Game.Do("wait 10.5");
        Assert.True(Game.Shown(over) && !Game.Shown(revive));
        Game.Do("click GameOverPanel.OnRestartButtonClicked", "wait 0.5");

        // enough stars pay for one revive a try
        PrefsManager.totalStars = 35;
        Crash();
        Game.Do("click RevivePanel.OnContinueForStarsButtonClicked", "wait 0.5");
        // 35 − 30 = 5 stars left, and the revive puts the player back in the air.
        Assert.Equal(5, PrefsManager.totalStars);
        Assert.True(M.player.gameObject.activeSelf && !Game.Shown(revive));
        // Earlier in the test, zero stars still brought up the revive panel; this second crash
        // skips it.
        Crash();
        Assert.True(Game.Shown(over) && !Game.Shown(revive));

        Game.Do("click GameOverPanel.OnHomeButtonClicked", "wait 1");
        Assert.True(!Game.Shown(over) && Game.Shown(MenuUI.self.playButton) && M.startScene.gameObject.activeSelf);
        Assert.Equal(2, M.startScene.GetComponentsInChildren<City>().Length);
    }

    [Fact]
    public void PauseStopsTimeUntilReturnAndRefocusInFlightPauses()
    {
        Game.Start();
        // Refocus in the menu does not open the pause panel, whereas in flight it does.
        Game.Do("refocus");
        Assert.False(Game.Shown(UI.pausePanel));
        Game.Play();

        Game.Do("tap PauseButton");
        // With the time scale at 0, over a 2-second wait the plane moves less than 1e-4 and the
        // fuel does not change.
        Assert.Equal(0f, TimeManager.timeScale);
        Vector3 place = M.player.plane.model.transform.position;
        float fuel = Fuel;
        Game.Do("wait 2");
        Assert.True(Vector3.Distance(place, M.player.plane.model.transform.position) < 1e-4f);
        Assert.Equal(fuel, Fuel);

        Game.Do("click PausePanel.OnReturnButtonClicked", "wait 0.5");
        Assert.False(Game.Shown(UI.pausePanel));
        Assert.Equal(1f, TimeManager.timeScale);
        // After Return, the plane has moved more than 0.1 from where it was paused.
        Assert.True(Vector3.Distance(place, M.player.plane.model.transform.position) > 0.1f);

        Game.Do("refocus");
        Assert.True(Game.Shown(UI.pausePanel));
        Assert.Equal(0f, TimeManager.timeScale);

        // Going home from the pause panel puts the time scale back to 1 on the way to the menu.
        Game.Do("click PausePanel.OnHomeButtonClicked", "wait 1");
        Assert.False(Game.Shown(UI.pausePanel) || Game.Shown(UI.currentLevelAnim) || M.player.gameObject.activeSelf);
        Assert.Equal(1f, TimeManager.timeScale);
        Assert.True(Game.Shown(MenuUI.self.playButton) && M.startScene.gameObject.activeSelf);
    }

    [Fact]
    public void FuelDrainsWarnsBelowTheThresholdAndAnEmptyTankForcesADive()
    {
        Game.Start();
        Game.Play();
        // The tank is already draining during the opening seconds of play.
        Assert.True(Fuel < 1f);
        // Reads the player's private forcedMovement flag, which an empty tank sets.
        bool Forced() { return Game.Field<bool>(M.player, "forcedMovement"); }

        // Fuel set to 0.34 shows no warning, while 0.32 does, so the warning threshold lies
        // between them.
        M.ChangeFuelStatus(0.34f - Fuel);
        Assert.False(Game.Shown(UI.lowFuel));
        M.ChangeFuelStatus(-0.02f);
        Assert.True(Game.Shown(UI.lowFuel) && !Forced());
        M.ChangeFuelStatus(-1f);
        Assert.True(Forced());
        // Refilling half a tank clears both the warning and the forced dive within 0.5 seconds.
        M.ChangeFuelStatus(0.5f);
        Game.Do("wait 0.5");
        Assert.False(Game.Shown(UI.lowFuel) || Forced());

        // Collecting the star would add fuel and stop the dive, so the star is lifted one unit
        // away.
        Stars()[0].transform.position += Vector3.up;   // out of the dive's way
        M.ChangeFuelStatus(-1f);
        Assert.Contains("♪ plane-explosion", Game.Printed("wait 3"));
    }
}
