/*
 * Checks the city that the income widget and the city button open, and what happens inside it.
 * These are the showcase counters and its play button, the timed coin game and its return home, AR
 * calibration before an AR city, the screenshot flow, and the traffic vehicles that move from node
 * to node. Most tests first call StartAtLevel4, which stores level-4 progress in PrefsManager and
 * restarts with keepData, so the city is built from that saved player. Private state such as the
 * city, a vehicle's target node and a node's connections is read through Game.Field.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests;

// The city showcase, the coin income game, the screenshot, traffic.
public class CityTests
{
    static GameplayUI UI { get { return GameplayUI.self; } }

    // a player who has reached level 4 and seen the flying tutorial, back in the menu
    static void StartAtLevel4()
    {
        Game.Start();
        PrefsManager.topLevelReached = 4;
        PrefsManager.lastSelectedLevel = 4;
        PrefsManager.tutorialNavigationSeen = true;
        // The restart with keepData makes the game load the PrefsManager values written just above
        // as its saved progress.
        Game.Start(keepData: true);
    }

    static CollectableCoin[] Coins() { return Object.FindObjectsOfType<CollectableCoin>(); }

    [Fact]
    public void IncomeWidgetOpensTheGrowingShowcaseAndPlayStartsTheLevel()
    {
        StartAtLevel4();
        Assert.True(Game.Shown(UI.incomeTimerWidget));
        // The screen is read right after the showcase opens and again one second later. In that
        // time the car count must grow to its final value.
        var first = Game.Printed("click NewIncomeWidget.OnButtonClicked", "screen");
        var later = Game.Printed("wait 1", "screen");

        Assert.Contains("Buildings: 40", later);
        Assert.Contains("Population: " + GameManager.GetTotalCityPopulation(), later);
        // Takes the number after "Cars: " (six characters) from the last such line of the first
        // reading.
        int cars = int.Parse(first.Last(l => l.StartsWith("Cars: ")).Substring(6));
        // The final car count shown is ten times TrafficManager.activeVehicles. The earlier
        // reading must be above zero but below it.
        Assert.Contains("Cars: " + TrafficManager.activeVehicles * 10, later);
        Assert.True(cars > 0 && TrafficManager.activeVehicles * 10 > cars, "cars " + cars);
        // A level-4 player's city has four cells.
        Assert.Equal(4, Game.Field<City>(Game.Manager, "city").GetCells().Count);
        Assert.True(Game.Shown(UI.showcasePanel.playButton) && !Game.Shown(UI.minigameBar) && Coins().Length == 0);

        Game.Do("click ShowcasePanel.OnPlayButtonClicked", "wait 1");
        Assert.True(Game.Shown(UI.currentLevelAnim) && Game.Manager.player.gameObject.activeSelf && !Game.Shown(UI.showcasePanel.returnButton));
        Assert.Equal("LvL 4", UI.currentLevelText.text);
    }

    [Fact]
    public void FullIncomeTimerStartsTheCoinGameAndReturnGoesHome()
    {
        StartAtLevel4();
        // The interval is shortened to 2 s and the next spawn time is worked out again with it, so
        // the income timer is full after the 2 s wait that follows.
        Game.Manager.cityCoinsSpawnInterval = 2f;
        Game.Manager.UpdateNextCityCoinsSpawnTime();
        Game.Do("wait 2");
        var music = Game.Printed("click NewIncomeWidget.OnButtonClicked", "wait 1.5");
        var city = Game.Field<City>(Game.Manager, "city");

        Assert.Contains("♪ city-music", music);
        Assert.True(Game.Shown(UI.tutorialStarsCollection) && Game.Shown(UI.minigameBar) && !Game.Shown(UI.showcasePanel.playButton));
        Assert.Equal(city.GetCells().Count, Coins().Length);   // one above every cell
        // Each cell must have exactly one coin, at the cell's hint position and above the cell.
        Assert.All(city.GetCells(), c => Assert.Single(Coins(), k => Vector3.Distance(k.transform.position, c.GetHintPosition()) < 1e-4f && k.transform.position.y > c.transform.position.y));

        // The tap dismisses the star tutorial, marks it as seen, and leaves the "TAP ON STARS!"
        // prompt on screen.
        Game.Do("tap 540 960", "wait 1.1");
        Assert.True(PrefsManager.tutorialStarsCollectionSeen && !Game.Shown(UI.tutorialStarsCollection));
        Assert.Contains("TapOnStars: TAP ON STARS!", Game.Printed("screen"));
        // The minigame bar's width is noted, and it must shrink over the next second as the game's
        // time runs out.
        float bar = UI.minigameBar.fill.sizeDelta.x;
        int stars = PrefsManager.totalStars, taps = 0;
        Game.Do("wait 1");
        Assert.True(UI.minigameBar.fill.sizeDelta.x < bar);

        // Each tap adds that coin's value to PrefsManager.totalStars. The wave-finished sound
        // plays only on the tap that collects the last coin of the wave.
        foreach (var coin in Coins())
        {
            stars += coin.value;
            taps++;
            var tap = Game.Printed("tap " + coin.name);
            Assert.Contains("♪ star-collected", tap);
            Assert.Equal(stars, PrefsManager.totalStars);
            Assert.Equal(taps == city.GetCells().Count, tap.Contains("♪ coin-wave-finished"));
        }
        Game.Do("wait 1");
        // One second after the first wave is cleared, a new wave puts a coin above every cell
        // again.
        Assert.Equal(city.GetCells().Count, Coins().Length);

        // After 13.8 more seconds the time is up. The result counts only the first wave's taps,
        // because the second wave was never tapped.
        Game.Do("wait 13.8");
        Assert.Contains("TimesUp: Collected: " + taps, Game.Printed("screen"));
        Game.Do("wait 1");
        Assert.True(Game.Shown(UI.showcasePanel.playButton) && Coins().Length == 0);

        Game.Do("click ShowcasePanel.OnReturnButtonClicked", "wait 1");
        Assert.True(Game.Manager.startScene.gameObject.activeSelf && Game.Shown(MenuUI.self.playButton));
        Assert.False(Game.Shown(UI.minigameBar) || Game.Shown(UI.showcasePanel.returnButton));
        // Going home removes every traffic vehicle and sets the active count to zero.
        Assert.Equal(0, TrafficManager.activeVehicles);
        Assert.Empty(Object.FindObjectsOfType<TrafficVehicle>());

        // the timer filled up meanwhile: back in the menu, its ready glow flashes
        var glow = UI.incomeTimerWidget.GetComponent<NewIncomeWidget>().overlayObjects[0];
        Assert.True(Game.Shown(UI.incomeTimerWidget));
        // The widget is sampled eight times, 0.25 s apart. The test passes if the glow is on at
        // any sample, so it catches a flashing glow without having to hit one exact frame.
        Assert.Contains(Enumerable.Range(0, 8), _ => { Game.Do("wait 0.25"); return glow.enabled; });
    }

    [Fact]
    public void CityButtonCalibratesOnTheFloorThenOpensTheShowcaseInAR()
    {
        Game.Start();
        // The city button goes to floor calibration first, and no city exists until the floor is
        // tapped.
        Game.Do("click MenuUI.OnCityButtonClicked", "wait 1");
        Assert.True(Game.Shown(Game.Manager.calibrationManager));
        Assert.True(Game.Field<City>(Game.Manager, "city") == null && !Game.Shown(UI.showcasePanel.returnButton));

        // Tapping the floor builds the city within 0.1 of the origin in AR mode, with the AR
        // camera active.
        Game.Do("tap 540 960", "wait 1");
        var city = Game.Field<City>(Game.Manager, "city");
        Assert.False(Game.Shown(Game.Manager.calibrationManager));
        Assert.Equal(GameManager.GameMode.AR, Game.Manager.mode);
        Assert.True(Game.Shown(UI.showcasePanel.returnButton) && Game.Shown(UI.showcasePanel.playButton));
        Assert.True(city.transform.position.magnitude < 0.1f && UnityARCameraManager.GetCamera().gameObject.activeInHierarchy);
    }

    [Fact]
    public void ScreenshotHidesTheUIWritesAPngAndPlaysTheShutter()
    {
        Game.Start();
        // This test opens the showcase from a fresh start, without the level-4 progress.
        Game.Do("click NewIncomeWidget.OnButtonClicked", "wait 1");
        var stars = MenuUI.self.totalStarsWidget.GetComponent<UnityEngine.UI.Text>();
        var back = UI.showcasePanel.returnButton.GetComponent<UnityEngine.UI.Text>();
        Assert.True(Game.Shown(UI.showcasePanel.screenshotButton) && stars.enabled && back.enabled);

        // A tenth of a second in, the screenshot is still being taken, and the star counter and
        // return button are hidden from the picture.
        var shot = Game.Printed("click ShowcasePanel.OnScreenshotButtonClicked", "wait 0.1");
        Assert.True(ScreenshotManager.isTakingScreenshot && !stars.enabled && !back.enabled);
        shot.AddRange(Game.Printed("click ShowcasePanel.OnScreenshotButtonClicked", "wait 1"));   // pressed again while the first is under way

        // Printed entries may hold several lines, so they are split first. Substring(30) removes
        // the 30-character "Screenshot finished saving to " prefix and leaves the path.
        string saved = shot.SelectMany(l => l.Split('\n')).Last(l => l.StartsWith("Screenshot finished saving to ")).Substring(30);
        Assert.Equal(Path.Combine(Application.persistentDataPath, "ARCade Plane"), Path.GetDirectoryName(saved));
        // Only the file's first four bytes are checked, not the rest of the image.
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(saved).Take(4));
        Assert.Contains("♪ camera-shutter", shot);
        Assert.True(!ScreenshotManager.isTakingScreenshot && stars.enabled && back.enabled);
    }

    [Fact]
    public void NewCellsBringVehiclesThatDriveNodeToNodeAndAnIntersectionHoldsTheSecond()
    {
        StartAtLevel4();
        Game.Do("click NewIncomeWidget.OnButtonClicked");
        var city = Game.Field<City>(Game.Manager, "city");
        var traffic = TrafficManager.self;
        // Before play, the showcase city has one vehicle for each of its four vertices, each
        // within 0.015 of its vertex.
        Assert.Equal(4, TrafficManager.activeVehicles);
        Assert.All(city.GetVertices(), c => Assert.Single(Object.FindObjectsOfType<TrafficVehicle>(), v => Vector3.Distance(v.transform.position, c.transform.position) < 0.015f));

        // play from the showcase: the city and its traffic are built again
        Game.Do("wait 1", "click ShowcasePanel.OnPlayButtonClicked");
        var vehicles = Object.FindObjectsOfType<TrafficVehicle>();
        city = Game.Field<City>(Game.Manager, "city");
        Assert.True(vehicles.Length >= city.GetVertices().Count && vehicles.Length == TrafficManager.activeVehicles);
        // Every vertex must have a traffic node with active connections, so vehicles can leave any
        // corner.
        Assert.All(city.GetVertices(), c => Assert.NotNull(traffic.GetVertexNearPoint(c.transform.position, 0.01f).GetRandomNodeWithActiveConnections()));

        // Each vehicle's current target is recorded so that changes can be spotted frame by frame.
        var targets = vehicles.Select(v => Game.Field<TrafficNode>(v, "target")).ToArray();
        int hops = 0;
        // 300 steps of 0.01 s each give about 3 s of driving. When a target changes, the vehicle
        // must be at the old target within 1e-5. The new target must be one of the old target's
        // connections and must be enabled.
        for (int frame = 0; frame < 300; frame++)
        {
            Game.Do("wait 0.01");
            for (int i = 0; i < vehicles.Length; i++)
            {
                var next = Game.Field<TrafficNode>(vehicles[i], "target");
                if (next == targets[i])
                    continue;
                Assert.True(Vector3.Distance(vehicles[i].transform.position, targets[i].position) < 1e-5f);
                Assert.Contains(next, Game.Field<List<TrafficNode>>(targets[i], "connections"));
                Assert.True(next.enabled);
                targets[i] = next;
                hops++;
            }
        }
        // More hops than vehicles means that at least one vehicle moved on past a second node.
        Assert.True(hops > vehicles.Length, "hops " + hops);

        // two vehicles at one corner: the second waits, without moving, until the first has left it
        traffic.DestroyAllVehicles();
        // The short wait lets the destroyed vehicles disappear before the two new ones are
        // spawned.
        Game.Do("wait 0.1");
        var corner = traffic.GetVertexNearPoint(city.GetVertices()[0].transform.position, 0.01f);
        var node = corner.GetRandomNodeWithActiveConnections();
        var first = traffic.SpawnRandomVehicle(node.position);
        first.SetTargetNode(node);
        Game.Do("wait 0.05");
        // The second vehicle is spawned at the same node 0.05 s after the first, while the first
        // is still moving off it.
        var second = traffic.SpawnRandomVehicle(node.position);
        second.SetTargetNode(node);
        Game.Do("wait 0.05");
        Assert.True(first.updatePosition);
        for (int frame = 0; !second.updatePosition; frame++)
        {
            // Vector3 == here allows a distance of only about 1e-5, so the second vehicle must
            // stay still on the node, for at most 1000 steps.
            Assert.True(frame < 1000 && second.transform.position == node.position);
            Game.Do("wait 0.01");
        }
        // By the time the second vehicle starts moving, the first is more than 0.02 away from the
        // corner.
        Assert.True(Vector3.Distance(first.transform.position, corner.transform.position) > 0.02f);
    }
}
