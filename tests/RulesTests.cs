/*
 * Checks the rules behind the jobs directly on the game's classes, after Game.Start has loaded the
 * menu scene. The rules covered are level generation, city cell growth, wave splitting and level
 * rewards, star purchases, saved prefs, traffic over the city and widget slides. Private
 * GameManager methods are reached by reflection through Game.Call, so their names and argument
 * types must match. Several tests build objects themselves: a level for each obstacle count, a
 * fresh city from its prefab, or a level at a chosen position.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests;

// The rules the jobs rest on, each through the game's own classes as the scene joins them.
public class RulesTests
{
    [Fact]
    public void LevelHasTheObstaclesAStarPointPerGapAndStartsAboveTheTallest()
    {
        Game.Start();
        var generator = Game.Manager.levelGenerator;

        // For 1 to 5 obstacles, each level has exactly as many star points as obstacles. ClearAll
        // removes each level before the next count is generated.
        for (int count = 1; count <= 5; count++)
        {
            var level = generator.Generate(count);
            // An obstacle's top is its position plus its world y scale times scalePerUnit. The
            // start point must sit above the highest top, directly over the obstacle with the
            // largest local y scale.
            float tallest = level.obstacles.Max(o => o.transform.position.y + o.transform.lossyScale.y * generator.scalePerUnit);
            var top = level.obstacles.MaxBy(o => o.transform.localScale.y).transform.position;

            Assert.Equal(count, level.obstacles.Count);
            Assert.Equal(count, level.collectableSpawnPoints.Count);
            Assert.True(level.startPosition.y > tallest, $"start {level.startPosition.y} not above {tallest}");
            Assert.Equal(new Vector2(top.x, top.z), new Vector2(level.startPosition.x, level.startPosition.z));   // on the tallest
            Assert.All(level.collectableSpawnPoints, p => Assert.True(p.y < level.startPosition.y));
            generator.ClearAll();
        }
    }

    [Fact]
    public void CityCellsShareVerticesAndARepeatSpawnStacksOrUpgrades()
    {
        Game.Start();
        var city = Object.Instantiate(Game.Manager.cityPrefab).GetComponent<City>();
        // After Init, a city made from the prefab has one cell and its 4 corner vertices.
        city.Init();

        Assert.Single(city.GetCells());
        Assert.Equal(4, city.GetVertices().Count);
        var first = city.rows[0].getCell(0);

        // spawnCell returns true for a new cell. Neighbours share corner objects, so one cell has
        // 4 vertices, adding the east cell brings 6 and adding the north cell brings 8.
        Assert.True(city.spawnCell(1, 0));
        var east = city.rows[0].getCell(1);
        Assert.Same(first.getVert(VertPos.TR), east.getVert(VertPos.TL));
        Assert.Same(first.getVert(VertPos.BR), east.getVert(VertPos.BL));

        Assert.True(city.spawnCell(0, 1));
        var north = city.rows[1].getCell(0);
        Assert.Same(first.getVert(VertPos.TL), north.getVert(VertPos.BL));
        Assert.Same(first.getVert(VertPos.TR), north.getVert(VertPos.BR));
        Assert.Equal(8, city.GetVertices().Count);

        // the third cell holds a park: spawning there again upgrades it in place
        var park = north.getPrevBuilding();
        // A building that is not placeOnTop is upgraded in place when its cell is spawned again,
        // and spawnCell then returns false.
        Assert.False(park.placeOnTop);
        int stagesBefore = park.upgradeStages.Count(s => s.activeSelf);
        Assert.False(city.spawnCell(0, 1));
        Assert.Same(park, north.getPrevBuilding());
        Assert.True(park.upgradeStages.Count(s => s.activeSelf) > stagesBefore);

        // the first cell holds a house: spawning there again stacks another house of the same kind on top
        var house = first.getPrevBuilding();
        // The house at the first cell gets another building with the same id stacked above it, so
        // the cell's latest building changes.
        Assert.False(city.spawnCell(0, 0));
        Assert.NotSame(house, first.getPrevBuilding());
        Assert.Equal(house.id, first.getPrevBuilding().id);
        Assert.True(first.getPrevBuilding().transform.position.y > house.transform.position.y);
    }

    [Fact]
    public void StarsSplitEvenlyIntoWavesAndARepeatedLevelPaysAThird()
    {
        Game.Start();
        var manager = Game.Manager;

        // 7 stars into 3 waves: 7/3 is 2 with 1 left over, and the extra star goes to the first
        // wave, giving 3, 2, 2.
        Assert.Equal(new[] { 3, 2, 2 }, Game.Call<int[]>(manager, "SplitIntoEvenWaves", 7, 3));
        Assert.Equal(new[] { 2, 2, 2 }, Game.Call<int[]>(manager, "SplitIntoEvenWaves", 6, 3));
        Assert.Equal(new[] { 1 }, Game.Call<int[]>(manager, "SplitIntoEvenWaves", 1, 1));

        PrefsManager.topLevelReached = 4;
        // With topLevelReached 4, level 4 pays 40. The already-reached level 3 pays a third of 30,
        // which is 10 after integer division.
        Assert.Equal(40, Game.Call<int>(manager, "GetStarsLevelReward", 4));
        Assert.Equal(30 / 3, Game.Call<int>(manager, "GetStarsLevelReward", 3));
    }

    [Fact]
    public void ShopSellsForStarsRefusesTooFewAndGivesOwnedItemsFree()
    {
        Game.Start();
        var heli = Game.Manager.avialablePlanes.Last();
        PrefsManager.totalStars = heli.starsCost - 1;

        // One star short, PurchaseItem returns false and leaves both the total and the unlocks as
        // they were.
        Assert.False(ShopManager.PurchaseItem(heli));
        Assert.Equal(heli.starsCost - 1, PrefsManager.totalStars);
        Assert.False(PrefsManager.ItemUnlocked(heli.shopID));

        PrefsManager.totalStars = heli.starsCost + 5;
        Assert.True(ShopManager.PurchaseItem(heli));
        Assert.Equal(5, PrefsManager.totalStars);
        Assert.True(PrefsManager.ItemUnlocked(heli.shopID));

        // Buying an owned item again returns true and takes no stars.
        Assert.True(ShopManager.PurchaseItem(heli));
        Assert.Equal(5, PrefsManager.totalStars);
    }

    [Fact]
    public void PrefsHaveDefaultsClampLevelsAndAreStoredObscured()
    {
        Game.Start();

        Assert.Equal(0, PrefsManager.totalStars);
        Assert.Equal(1, PrefsManager.topLevelReached);
        Assert.Equal(1, PrefsManager.lastSelectedLevel);
        Assert.True(PrefsManager.sfxEnabled && PrefsManager.musicEnabled);
        Assert.False(PrefsManager.tutorialNavigationSeen || PrefsManager.noAdsUnlocked || PrefsManager.unlimitedContinuesUnlocked);

        // Levels set below 1 read back as 1.
        PrefsManager.topLevelReached = -4;
        PrefsManager.lastSelectedLevel = 0;
        Assert.Equal(1, PrefsManager.topLevelReached);
        Assert.Equal(1, PrefsManager.lastSelectedLevel);

        PrefsManager.totalStars = 98765;
        string saved = System.IO.File.ReadAllText(System.IO.Path.Combine(Application.persistentDataPath, "prefs.txt"));
        // The saved prefs file must not hold the stored number as plain text.
        Assert.DoesNotContain("98765", saved);
        Assert.DoesNotContain("46ce5e02c9565f9a2887637915f51a73", saved);
        // Reload rereads the file, and the obscured value still reads back as 98765.
        PlayerPrefs.Reload();
        Assert.Equal(98765, PrefsManager.totalStars);
    }

    [Fact]
    public void TrafficHasAVertexOnEveryCityCornerAndCountsItsVehicles()
    {
        Game.Start();
        // With a scale factor of 2 and the level placed off the origin, every city vertex must
        // still have a traffic vertex within 0.01.
        ARAnchorManager.SetScaleFactor(2f);
        Game.Manager.SelectLevelNumber(6);
        Game.Manager.InitializeGameplay(false, false);
        Game.Manager.InitializeLevelAtPosition(new Vector3(1f, 0f, -2f));
        Game.Do("wait 2");

        var city = Object.FindObjectOfType<City>();
        // Starting at level 6 gives a city of 6 cells, just as level 1 gives one.
        Assert.Equal(6, city.GetCells().Count);
        Assert.All(city.GetVertices(), v => Assert.NotNull(TrafficManager.self.GetVertexNearPoint(v.transform.position, 0.01f)));
        Assert.Null(TrafficManager.self.GetVertexNearPoint(new Vector3(50f, 0f, 50f), 0.01f));

        int vehicles = Object.FindObjectsOfType<TrafficVehicle>().Length;
        Assert.True(vehicles > 0);
        // The static activeVehicles count must match the TrafficVehicle objects in the scene.
        Assert.Equal(vehicles, TrafficManager.activeVehicles);

        // DestroyAllVehicles needs a short wait before both the objects and the count reach zero.
        TrafficManager.self.DestroyAllVehicles();
        Game.Do("wait 0.1");
        Assert.Equal(0, TrafficManager.activeVehicles);
        Assert.Empty(Object.FindObjectsOfType<TrafficVehicle>());
    }

    [Fact]
    public void WidgetsSlideOutOfSightAndBack()
    {
        Game.Start();
        var button = MenuUI.self.playButton;
        var rect = (RectTransform)button.transform;
        var shown = rect.anchoredPosition;

        // SlideOut leaves the widget shown while it moves, then hides it once it rests at
        // hiddenOffset from its shown place.
        button.SlideOut();
        Assert.True(Game.Shown(button));
        Game.Do("wait 1");
        Assert.False(Game.Shown(button));
        Assert.Equal(shown + button.hiddenOffset, rect.anchoredPosition);

        // A second SlideOut on a widget that is already hidden keeps it hidden.
        button.SlideOut();
        Assert.False(Game.Shown(button));

        // SlideIn shows the widget at once, and after the wait it is back at its original
        // position.
        button.SlideIn();
        Assert.True(Game.Shown(button));
        Game.Do("wait 1");
        Assert.Equal(shown, rect.anchoredPosition);
        Assert.True(Game.Shown(button));
    }
}
