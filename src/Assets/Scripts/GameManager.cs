/*
 * Runs a flying game session on an AR or local scene: it builds a level from the current level
 * number (obstacle count, star waves, plane speed), drains fuel every frame and advances waves and
 * levels as stars are collected. InitializeLevelAtPosition places the level generator, trees and
 * traffic at a spawn point and calls InitializeLevel, which either starts gameplay or, in showcase
 * mode, shows the persistent city with an optional timed coin-tapping minigame. OnItemCollected,
 * subscribed in OnEnable, drives progression: emptying currentCollectables either dequeues the
 * next wave from collectableWaves or finishes the level. City cell events spawn traffic vehicles
 * on city vertices and hide trees covered by buildings, while the city population figure is
 * derived from the top level reached and the unlocked planes. Persistent progress such as stars,
 * levels and the selected plane lives in PrefsManager, and most UI changes go through GameplayUI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.iOS;
using UnityEngine.SceneManagement;

using UnityEngine.XR.iOS;

using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Scene-wide instance reached through self; static helpers such as GameOver, GetSelectedPlane and
/// GetTotalCityPopulation dereference it, so they need the instance to exist.
/// </summary>
public class GameManager : Singleton<GameManager>
{

    [Header ("References")]
    public PlaneController player;
    public CircularLevelGenerator levelGenerator;
    public Collectable collectablePrefab;

    /// <summary>
    /// Each material is set by UpdateClippingMaterialPlanePosition to single-plane clipping, with
    /// the plane through the spawn position.
    /// </summary>
    public Material[] clippingMaterials;


    public TreesGenerator treesGenerator;

    public CalibrationManager calibrationManager;

    public UnityARAmbient arLight;

    public Baloon baloonPrefab;

    [Header ("Gameplay Settings")]
    public int dimnishingThreshold = 20;
    /// <summary>
    /// Base fuel refill per star; OnItemCollected divides it by levelNumber^0.3, so at level 10 a
    /// star adds about 0.3 / 1.995 ≈ 0.15 of a full tank.
    /// </summary>
    public ObscuredFloat fuelPerCollectable = 0.3f;
    /// <summary>
    /// Scales the per-frame drain in UpdateFuel together with the plane's angular speed and
    /// GetFuelDecreaseMultiplier.
    /// </summary>
    public ObscuredFloat fuelDecreaseRate = 0.5f;
    /// <summary>
    /// Fuel fraction in 0..1 whose crossing shows or hides the low fuel warning in
    /// ResolveFuelEvents.
    /// </summary>
    public ObscuredFloat lowFuelStatusWarningThreshold = 0.33f;

    [Header ("Trees")]
    public int maxTrees = 250;
    /// <summary>
    /// Ground-plane distance, multiplied by ARAnchorManager.referenceScaleFactor, within which
    /// UpdateTrees hides a tree next to an obstacle.
    /// </summary>
    public float treeHideObstacleDistance = 0.05f;
    /// <summary>
    /// Same kind of distance, used in OnCityCellSpawned to hide trees next to a new city cell.
    /// </summary>
    public float treeHideCityBuildingDistance = 0.05f;

    [Header ("Samoloty")]
    public ObscuredInt populationForUnlockedPlane = 10000;
    /// <summary>
    /// Sorted by starsCost in OnEnable, so from then on index 0 is the cheapest plane and serves as
    /// the default and fallback plane.
    /// </summary>
    public List<BRARIVEL.Plane> avialablePlanes = new List<BRARIVEL.Plane>();

    /// <summary>
    /// Set true when a normal gameplay level starts and cleared as soon as the revive panel opens,
    /// so a revive is offered at most once per InitializeLevel.
    /// </summary>
    protected bool canRevive = false;

    [Header ("City")]
    public int[] cityPopulationTable;

    public static System.Action<int> OnCityPopulationChanged;
    /// <summary>
    /// Raised with the finished level number before levelNumber is incremented.
    /// </summary>
    public static System.Action<int> OnLevelFinished;

    [Header ("Spawn Monetek")]
    public ObscuredFloat cityCoinsSpawnInterval = 180f;
    /// <summary>
    /// Base minigame length, scaled by levelNumber^0.3 in GetTimeToCollectCoins.
    /// </summary>
    public ObscuredFloat timeToCollectCoins = 10f;

    private ObscuredFloat timeLeftToCollectCoins = 0f;

    [Header ("Revive")]
    public float reviveWaitTime = 10f;
    public ObscuredInt reviveCost = 30;

    public GameObject cityPrefab;
    /// <summary>
    /// The current city; initCity replaces it, and the coin tap handler, StopMiniGame and the
    /// level-finish branch act on it.
    /// </summary>
    protected City city;

    public StartScene startScene;

    /// <summary>
    /// Population added for each level beyond the end of cityPopulationTable.
    /// </summary>
    public int cityPopulationAfterTable= 100000;

    /// <summary>
    /// Total population when the current level started or finished; population popups show the gain
    /// relative to it.
    /// </summary>
    private ObscuredInt lastCityPopulation = 0;

    /// <summary>
    /// Replaces any existing city with a fresh instance placed 0.001 above the spawn point and
    /// scaled by the AR reference factor, then initialises it with the zero-based level index
    /// levelNumber - 1. The cell handlers are attached before Init, so any cell events Init raises
    /// already reach this manager.
    /// </summary>
    protected void initCity (bool spawnCoins)
    {
        if (city != null)
        {
            city.Clear ();
            Destroy (city.gameObject);
        }

        city = GameObject.Instantiate (cityPrefab).GetComponent<City> ();
        city.transform.position = spawnPosition + new Vector3 (0, 0.001f, 0);
        city.onCellSpawned += OnCityCellSpawned;
        city.onCellUpgraded += OnCityCellUpgraded;
        city.transform.localScale = Vector3.one * ARAnchorManager.referenceScaleFactor;
        city.Init (levelNumber - 1, spawnCoins);
    }

    /// <summary>
    /// Builds the menu scene: for a player who has played before, a city for the zero-based level
    /// index is created without coins and handed to startScene; otherwise startScene receives null.
    /// </summary>
    protected void initStartScene (int level, bool alreadyPlayed)
    {
        City cityToDisplay = null;

        if (alreadyPlayed)
        {
            cityToDisplay = GameObject.Instantiate (cityPrefab).GetComponent<City> ();
            cityToDisplay.Init (level - 1, false);
        }

        startScene.Init (cityToDisplay, level - 1);
    }

    /// <summary>
    /// Current one-based level; it sets obstacle count, star count, speed, fuel refill, rewards and
    /// the city index.
    /// </summary>
    public ObscuredInt levelNumber { get; private set; }
    /// <summary>
    /// None until Start, then AR or Local as chosen in InitializeGameplay; Local hides the level
    /// ground and uses LocalModeCamera for taps.
    /// </summary>
    public GameMode mode { get; private set; }
    /// <summary>
    /// Result of the last levelGenerator.Generate call; ReturnToStartScene sets it to null, which
    /// HideCurrentLevel checks for.
    /// </summary>
    private LevelGenerator.LevelData currentLevel;
    /// <summary>
    /// While true, UpdateFuel drains fuel each frame; it is off during wave and level transitions,
    /// in showcase mode and after a crash.
    /// </summary>
    private bool usingFuel = false;

    /// <summary>
    /// City vertices that already received a traffic source; the set gives fast membership tests,
    /// the list below allows picking a random used vertex, and both are always cleared together.
    /// </summary>
    private HashSet<CityVert> verticesUsedForSpawn = new HashSet<CityVert> ();
    private List<CityVert> verticesUsedForSpawnList = new List<CityVert> (256);

    public float GetNextCityCoinsSpawnTime ()
    {
        return nextCityCoinsSpawnTime;
    }

    /// <summary>
    /// Starts a new coin interval counted from the current Time.time.
    /// </summary>
    public void UpdateNextCityCoinsSpawnTime ()
    {
        nextCityCoinsSpawnTime = Time.time + cityCoinsSpawnInterval;
    }

    /// <summary>
    /// Becomes negative once the spawn time has passed.
    /// </summary>
    public float GetTimeUntillNextCityCoinsSpawn ()
    {
        return nextCityCoinsSpawnTime - Time.time;
    }

    public bool IsNextCityCoinsSpawnTime ()
    {
        return Time.time >= nextCityCoinsSpawnTime;
    }

    /// <summary>
    /// Fraction of the interval already elapsed, clamped to 0..1; with an interval of 180 and 45
    /// seconds left it gives 1 - 45 / 180 = 0.75.
    /// </summary>
    public float GetTimeUntilNextCityCoinsSpawnNormalized ()
    {
        return Mathf.Clamp01 (1f - ((nextCityCoinsSpawnTime - Time.time) / cityCoinsSpawnInterval));
    }

    /// <summary>
    /// Negative speed whose size grows with the log of the level: level 1 gives -50, level 10 gives
    /// -(21 + 50) = -71 and level 30 about -81.0. Past level 30 the flatter curve applies, so level
    /// 31 gives about -(14.9 + 55) = -69.9.
    /// </summary>
    private float GetAngularSpeedBeforeThreshold (int level)
    {
        if (level <= 30)
        {
            return -(Mathf.Log10 (level) * 21.0f + 50);
        }
        else
        {
            return -(Mathf.Log10 (level) * 10.0f + 55);
        }
    }

    /// <summary>
    /// Uses the same two-part formula as the before-threshold curve; UpdatePlayerSpeed picks it for
    /// levels above dimnishingThreshold.
    /// </summary>
    private float GetAngularSpeedAfterThreshold (int level)
    {
        if (level <= 30)
        {
            return -(Mathf.Log10 (level) * 21.0f + 50);
        }
        else
        {
            return -(Mathf.Log10 (level) * 10.0f + 55);
        }
    }

    /// <summary>
    /// Level 1 drains at 0.3 of the normal rate. Otherwise fuel upgrades lower the rate linearly
    /// toward half: upgrade 0 gives 1, upgrade 2 gives Lerp(1, 0.5, 0.4) = 0.8, and 5 or more gives
    /// 0.5 because Mathf.Lerp clamps its fraction. A null plane drains at the full rate.
    /// </summary>
    private float GetFuelDecreaseMultiplier (BRARIVEL.Plane plane)
    {
        if (levelNumber == 1)
            return 0.3f;

        return plane != null ? Mathf.Lerp (1f, 0.5f, plane.fuelUpgradeLevel / 5f) : 1f;
    }

    /// <summary>
    /// Step table: level 1 or lower gives 1, levels 2-3 give 2, 4-7 give 3, 8-30 give 4 and 31
    /// onward give 5. The value is both the generator's obstacle count and the largest wave size in
    /// InitializeCollectableWaves.
    /// </summary>
    private int GetObstaclesCount (int level)
    {
        if (level <= 1)
            return 1;

        if (level <= 3)
            return 2;

        if (level > 3 && level < 8)
            return 3;

        if (level >= 8 && level <= 30)
            return 4;

        return 5;
    }

    /// <summary>
    /// Ten stars per level number, cut to a third by integer division on replays: level 7 pays 70
    /// the first time, but 70 / 3 = 23 when topLevelReached is above 7. Because topLevelReached is
    /// already raised to the current level while playing it, only a strictly greater value marks a
    /// replay.
    /// </summary>
    private int GetStarsLevelReward (int level)
    {
        bool alreadyFinishedBefore = PrefsManager.topLevelReached > level;
        int reward = level * 10;

        if (alreadyFinishedBefore)
        {
            reward /= 3;
        }

        return reward;
    }

    /// <summary>
    /// First-launch defaults: unlocks and selects the first plane, resets the top level, picks a
    /// random city seed and starts at level 1. OnEnable calls it before sorting avialablePlanes, so
    /// index 0 here is the first plane in the list's original order.
    /// </summary>
    public void InitializeBasicStats ()
    {
        PrefsManager.UnlockItem (avialablePlanes[0].shopID);
        PrefsManager.topLevelReached = 0;
        PrefsManager.citySeed = Random.Range (int.MinValue, int.MaxValue);
        PrefsManager.selectedPlane = avialablePlanes[0].shopID;
        MenuUI.self.SetPlanePreview (avialablePlanes[0]);

        levelNumber = 1;
    }

    /// <summary>
    /// Stores the level in PrefsManager as well, so OnEnable restores it on the next launch.
    /// </summary>
    public void SelectLevelNumber (int levelNumber)
    {
        this.levelNumber = levelNumber;
        PrefsManager.lastSelectedLevel = levelNumber;
    }

    /// <summary>
    /// Moves one level up but never past the highest level reached; with levelNumber 4 and
    /// topLevelReached 4 the level stays 4.
    /// </summary>
    public int SelectNextLevelNumber ()
    {
        int newLevelNumber = Mathf.Clamp (levelNumber + 1, 1, PrefsManager.topLevelReached);
        SelectLevelNumber (newLevelNumber);
        return newLevelNumber;
    }

    /// <summary>
    /// Moves one level down, never below 1.
    /// </summary>
    public int SelectPreviousLevelNumber ()
    {
        int newLevelNumber = Mathf.Clamp (levelNumber - 1, 1, PrefsManager.topLevelReached);
        SelectLevelNumber (newLevelNumber);
        return newLevelNumber;
    }

    public int GetCurrentLevelNumber ()
    {
        return levelNumber;
    }

    /// <summary>
    /// Runs the first-launch setup when the launch counter is still zero, then counts this launch.
    /// nextCityCoinsSpawnTime is set to the bare interval, an absolute Time.time value rather than
    /// an offset from now.
    /// </summary>
    private void OnEnable ()
    {
        if (PrefsManager.applicationLaunchCount == 0)
        {
            InitializeBasicStats ();
        }

       

        avialablePlanes.Sort ((x, y) => x.starsCost.CompareTo (y.starsCost));

        PrefsManager.applicationLaunchCount++;

        nextCityCoinsSpawnTime = cityCoinsSpawnInterval;

        // Collectable raises this event on collection; OnItemCollected acts only on stars.
        Collectable.OnItemCollected += OnItemCollected;

        // Restores the last chosen level, forcing at least 1 when the stored value is zero or
        // below.
        levelNumber = Mathf.Clamp (PrefsManager.lastSelectedLevel, 1, int.MaxValue);

        lastCityPopulation = GetTotalCityPopulation ();
    }

    /// <summary>
    /// One star per level number, at least one: level 10 needs 10 stars.
    /// </summary>
    private int GetCollectablesCount (int level)
    {
        return Mathf.Clamp (level, 1, int.MaxValue);
    }

    /// <summary>
    /// Splits stars into waves counts that differ by at most one, giving the remainder to the first
    /// waves: 10 stars in 3 waves gives an average of 3, a total of 9 and one missing star, so [4,
    /// 3, 3]. waves must be positive because the average divides by it.
    /// </summary>
    private int[] SplitIntoEvenWaves (int stars, int waves)
    {
        int[] starsForWaves = new int[waves];
        int average = stars / waves;

        for (int i = 0; i < waves; i++)
        {
            starsForWaves[i] = average;
        }

        int currentStars = average * waves;

        if (currentStars < stars)
        {
            int missingStars = stars - currentStars;
            int index = 0;

            while (missingStars > 0)
            {
                starsForWaves[index % waves]++;
                missingStars--;
                index++;
            }
        }
        else if (currentStars > stars)
        {
            int tooManyStars = currentStars - stars;
            int index = 0;

            while (tooManyStars > 0)
            {
                starsForWaves[index % waves]--;
                tooManyStars--;
                index++;
            }
        }

        return starsForWaves;
    }

    /// <summary>
    /// Stars collected in the whole level across all waves, shown against starsRequired.
    /// </summary>
    ObscuredInt starsCollected = 0;
    /// <summary>
    /// Stars collected in the current wave; the first one of a wave spawns a balloon from level 10
    /// on.
    /// </summary>
    ObscuredInt starsCollectedThisWave = 0;
    ObscuredInt starsRequired = 0;

    /// <summary>
    /// Fills collectableWaves so that no wave exceeds the obstacle count: level 10 has 10 stars and
    /// at most 4 per wave, so ceil(10 / 4) = 3 waves of [4, 3, 3]. InitializeLevel and
    /// GenerateCollectables then dequeue one wave at a time.
    /// </summary>
    private void InitializeCollectableWaves (int level)
    {
        int stars = GetCollectablesCount (level);
        int maxStarsPerWave = GetObstaclesCount (level);
        int waves = Mathf.CeilToInt ((float) stars / maxStarsPerWave);
        int[] starsInWaves = SplitIntoEvenWaves (stars, waves);

        // Clearing drops waves left over from an unfinished level before the new ones are queued.
        collectableWaves.Clear ();

        for (int i = 0; i < starsInWaves.Length; i++)
        {
            collectableWaves.Enqueue (starsInWaves[i]);
        }

        starsRequired = stars;
    }

    /// <summary>
    /// Rebuilds the current level for a new attempt: trees are shown again, city-covered trees and
    /// traffic spawn vertices are forgotten, vehicles are removed and the old obstacles hidden
    /// before InitializeLevel generates a new layout. showcase selects showcase mode for that
    /// rebuild.
    /// </summary>
    public void Restart (bool showcase = false)
    {
        useShowcaseMode = showcase;

        foreach (ObstacleMountain tr in trees)
        {
            tr.gameObject.SetActive (true);
        }

        cityOccludedTrees.Clear ();

        verticesUsedForSpawn.Clear ();
        verticesUsedForSpawnList.Clear ();

        TrafficManager.self.DestroyAllVehicles ();
        currentPoints = 0;
        starsCollected = 0;
        spawned = false;
        HideCurrentLevel ();
        InitializeLevel ();
    }

    /// <summary>
    /// Fuel fraction, full at 1; ChangeFuelStatus keeps it in 0..1, while InitializeLevel sets it
    /// straight to 1 without raising fuel events.
    /// </summary>
    ObscuredFloat currentFuelStatus = 1f;
    /// <summary>
    /// Crash sequence: explosion sound after 0.5 s, gameplay widgets hidden 1.25 s later, then
    /// after another 0.25 s either the revive panel or an interstitial ad followed by the game over
    /// panel. canRevive is cleared as the revive panel opens, so a second crash in the same level
    /// goes straight to game over.
    /// </summary>
    IEnumerator GameOverCoordinator ()
    {
        yield return new WaitForSeconds (0.5f);

        SoundManager.PlaySoundRandomVariation ("PlaneExploded");

        yield return new WaitForSeconds (1.25f);

        GameplayUI.self.HideCurrentLevelWidget ();
        GameplayUI.self.HideCurrentStarsWidget ();
        GameplayUI.self.HideFuelStatusWidget ();
        GameplayUI.self.HidePauseButtonWidget ();
        GameplayUI.self.HideControllsWidget ();

        GameplayUI.self.newLevelIndicator.ResetPosition ();

        yield return new WaitForSeconds (0.25f);

        if (showRevive ())
        {
            GameplayUI.self.OpenRevivePanel (reviveCost, reviveWaitTime, false);
            canRevive = false;
        }
        else
        {
            AdsManager.ShowInterstitial (null);
            OpenGameOverPanel ();
        }
    }

    protected bool showRevive ()
    {
        return canRevive;
    }

    /// <summary>
    /// Fills the panel with this run's star progress and the lifetime star total; its restart
    /// callback hides the panel and income timer and calls Restart, which defaults to normal,
    /// non-showcase mode.
    /// </summary>
    public void OpenGameOverPanel ()
    {
        GameOverPanel.GameOverPanelOpenData data = new GameOverPanel.GameOverPanelOpenData ();
        data.onRestartButtonClicked = () =>
        {
            GameplayUI.self.HideGameOverPanel ();
            GameplayUI.self.HideIncomeTimer ();
            Restart ();
        };

        data.totalStarsCollected = PrefsManager.totalStars;
        data.currentStarsCollected = starsCollected;
        data.currentStarsMax = starsRequired;
        data.currentLevel = levelNumber;
        GameplayUI.self.OpenGameOverPanel (data);
    }

    /// <summary>
    /// Static entry point: stops fuel drain and hides the low fuel warning at once, then runs the
    /// timed sequence on the singleton.
    /// </summary>
    public static void GameOver ()
    {
        Singleton<GameManager>.self.usingFuel = false;
        GameplayUI.self.HideLowFuelWarning ();
        self.StartCoroutine (self.GameOverCoordinator ());
    }

    /// <summary>
    /// The part before the yield runs inside StartCoroutine, so the player controller is enabled
    /// immediately after InitializeLevel disabled it.
    /// </summary>
    IEnumerator Starter ()
    {
        player.enabled = true;
        yield return null;
    }

    /// <summary>
    /// Resets the plane and places it at the spawn point with altitude limit, ground level and
    /// height from currentLevel and the radius from the generator, so GenerateNewLevel must have
    /// run first. The controller is left disabled for the caller to enable.
    /// </summary>
    private void InitializePlayerPosition ()
    {
        player.Reset ();
        player.enabled = false;
        player.gameObject.SetActive (true);
        player.transform.position = spawnPosition;
        player.SetMaxAltitude (currentLevel.startPosition.y);
        player.groundLevel = currentLevel.groundLevel;
        player.SetRadius (levelGenerator.m_radius);
        player.SetHeight (currentLevel.startPosition.y);
    }

    /// <summary>
    /// Each material uses one clip plane through the spawn point with an upward normal;
    /// Quaternion.identity * Vector3.up is simply Vector3.up.
    /// </summary>
    private void UpdateClippingMaterialPlanePosition ()
    {
        foreach (Material m in clippingMaterials)
        {
            m.EnableKeyword ("CLIP_ONE");
            m.DisableKeyword ("CLIP_TWO");
            m.DisableKeyword ("CLIP_THREE");

            m.SetVector ("_planePos", spawnPosition);
            m.SetVector ("_planeNorm", Quaternion.identity * Vector3.up);
        }
    }

    private void UpdatePlayerSpeed ()
    {
        if (levelNumber > dimnishingThreshold)
        {
            player.SetAngularSpeed (GetAngularSpeedAfterThreshold (levelNumber), false);
        }
        else
        {
            player.SetAngularSpeed (GetAngularSpeedBeforeThreshold (levelNumber), false);
        }
    }

    /// <summary>
    /// Hides active trees closer than treeHideObstacleDistance to any obstacle, with distance
    /// measured on the ground plane by zeroing y, then reactivates inactive trees that are neither
    /// near an obstacle now nor covered by a city building. The local hiddenTrees set stops a tree
    /// being hidden twice and marks the trees that must stay hidden.
    /// </summary>
    private void UpdateTrees ()
    {
        HashSet<ObstacleMountain> hiddenTrees = new HashSet<ObstacleMountain> ();

        foreach (Obstacle obstacle in currentLevel.obstacles)
        {
            foreach (ObstacleMountain tree in trees)
            {
                if (hiddenTrees.Contains (tree))
                    continue;

                // Only trees currently shown are tested against obstacles.
                if (!tree.gameObject.activeInHierarchy)
                    continue;

                Vector3 pos1 = obstacle.transform.position;
                pos1.y = 0;

                Vector3 pos2 = tree.transform.position;
                pos2.y = 0;

                if (Vector3.Distance (pos1, pos2) < treeHideObstacleDistance * ARAnchorManager.referenceScaleFactor)
                {
                    tree.Hide ();
                    hiddenTrees.Add (tree);
                }
            }
        }

        // City-covered trees stay hidden; other inactive trees clear of obstacles come back.
        foreach (ObstacleMountain tree in trees)
        {
            if (cityOccludedTrees.Contains (tree))
                continue;

            if (!hiddenTrees.Contains (tree) && !tree.gameObject.activeInHierarchy)
            {
                tree.gameObject.SetActive (true);
            }
        }
    }

    /// <summary>
    /// Minigame length grows slowly with level: with the default 10 s, level 10 gives 10 * 10^0.3 ≈
    /// 20 s.
    /// </summary>
    private float GetTimeToCollectCoins ()
    {
        return timeToCollectCoins * Mathf.Pow (levelNumber, 0.3f);
    }

    /// <summary>
    /// Coins tapped in the current minigame, reported on the times-up screen.
    /// </summary>
    ObscuredInt starsCollectedMiniGame = 0;

    /// <summary>
    /// Timed coin tapping in showcase mode: shows the stars collection tutorial once and waits
    /// until its window closes, prompts the player, then after 1 s allows more coin waves while the
    /// bar counts down from full to empty over duration. At the end it shows the tap count, brings
    /// back the play button, slides the bar out, removes the coins and stops coin respawns.
    /// </summary>
    IEnumerator CollectingCoinsMinigame (float duration)
    {
        GameplayUI.self.minigameBar.SetValue (1f);

        if (!PrefsManager.tutorialStarsCollectionSeen)
        {
            yield return new WaitForSeconds (1f);

            GameObject tutorialWindow = GameplayUI.self.ShowTutorialStarsCollection ();

            yield return null;

            while (tutorialWindow.activeInHierarchy)
            {
                yield return null;
            }
        }

        GameplayUI.self.ShowTapOnStars ();
        starsCollectedMiniGame = 0;

        yield return new WaitForSeconds (1f);
        // While true, Update respawns coins after every city cell's coin has been tapped.
        canSpawnMoreCoins = true;
        float time = 0f;

        while (time < duration)
        {
            // MoveTowards stops exactly at duration, so the loop ends with the bar at 0.
            time = Mathf.MoveTowards (time, duration, TimeManager.deltaTime);
            GameplayUI.self.minigameBar.SetValue (1f - (time / duration));
            yield return null;
        }

        GameplayUI.self.ShowTimesUp (starsCollectedMiniGame);
        yield return new WaitForSeconds (1f);

        GameplayUI.self.showcasePanel.playButton.SlideIn (false);
        GameplayUI.self.minigameBar.SlideOut (false);
        city.ClearCoins ();
        canSpawnMoreCoins = false;
    }

    /// <summary>
    /// Builds the level for levelNumber from scratch: records the population baseline, equips the
    /// selected plane, raises topLevelReached if needed, replaces leftover stars, generates
    /// obstacles and waves, spawns the first wave, positions the plane and rebuilds the city.
    /// Showcase mode then hides the plane and stars and may start the coin minigame; normal mode
    /// refills fuel, enables controls, allows one revive and shows the gameplay widgets.
    /// </summary>
    private void InitializeLevel ()
    {
        lastCityPopulation = GetTotalCityPopulation ();
        RemoveAllBaloons ();
        player.SetPlane (GetSelectedPlane ());
        spawned = true;
        starsCollected = 0;
        starsCollectedThisWave = 0;

        if (levelNumber > PrefsManager.topLevelReached)
        {
            PrefsManager.topLevelReached = levelNumber;
        }
        
        // Old stars are destroyed at once rather than at the end of the frame.
        foreach(Collectable c in currentCollectables)
        {
            DestroyImmediate (c.gameObject);
        }

        currentCollectables.Clear ();

        GenerateNewLevel ();

        UpdateTrees ();

        // Must follow GenerateNewLevel, which fills the queue this dequeues from.
        int stars = collectableWaves.Dequeue ();
        SpawnCollectables (stars);

        InitializePlayerPosition ();
        UpdatePlayerSpeed ();

        UpdateClippingMaterialPlanePosition ();

        // Stops any game-over, transition or minigame coroutine from the previous run before the
        // player is enabled again.
        StopAllCoroutines ();
        StartCoroutine (Starter ());
        // The city gets coins only in showcase mode once the spawn interval has passed.
        initCity (useShowcaseMode && IsNextCityCoinsSpawnTime ());

        if (useShowcaseMode)
        {
            coinsCollected = 0;
            usingFuel = false;
            player.gameObject.SetActive (false);

            bool spawnCoins = IsNextCityCoinsSpawnTime ();
            GameplayUI.self.OpenShowcasePanel (false, spawnCoins);

            if (spawnCoins)
            {
                // An earlier minigame is stopped first so only one runs at a time.
                if (miniGameRoutine != null)
                {
                    StopCoroutine (miniGameRoutine);
                    miniGameRoutine = null;
                }

                miniGameRoutine = StartCoroutine (CollectingCoinsMinigame (GetTimeToCollectCoins ()));

                GameplayUI.self.minigameBar.SlideIn (false);
                SoundManager.PlayCityPreviewMusic ();
            }

            // Showcase mode has no flying, so the stars just spawned are removed again; the
            // remaining waves stay queued until the next InitializeLevel clears them.
            foreach (Collectable c in currentCollectables)
            {
                Destroy (c.gameObject);
            }

            currentCollectables.Clear ();
        }
        else
        {
            // Each normal start allows one revive; GameOverCoordinator clears it.
            canRevive = true;

            currentFuelStatus = 1f;
            player.EnableControlls ();
            usingFuel = true;
            GameplayUI.self.ShowNewLevelIndicator (levelNumber, -1);
            GameplayUI.self.SetCurrentLevel (levelNumber);
            GameplayUI.self.ShowCurrentLevelWidget ();
            GameplayUI.self.ShowCurrentStarsWidget ();
            GameplayUI.self.ShowFuelStatusWidget ();
            GameplayUI.self.ShowPauseButtonWidget ();
            GameplayUI.self.ShowControllsWidget ();

            if (levelNumber == 1)
            {
                GameplayUI.self.tutorialPlaneNavigation.gameObject.SetActive (true);
            }

            // In local mode the camera rotator starts aligned with the plane's rotation.
            if (mode == GameMode.Local)
            {
                LocalModeCameraRotator.self.SetRotation (player.transform.rotation);
            }
        }
    }

    /// <summary>
    /// Stops the minigame coroutine if one is running, slides its bar out and clears the city's
    /// coins.
    /// </summary>
    public void StopMiniGame()
    {
        if(miniGameRoutine != null)
        {
            StopCoroutine (miniGameRoutine);
            miniGameRoutine = null;
        }

        GameplayUI.self.minigameBar.SlideOut (false);
        city.ClearCoins ();
    }

    /// <summary>
    /// Places the play area at position with a uniform scale (0.05 by default): the level generator
    /// and plane are scaled and moved there, traffic is scaled by the AR reference factor, trees
    /// are spread over 1.1 times the level radius and a traffic grid is generated, and then the
    /// first level is built. spawnPosition is kept for the plane, city and clipping plane.
    /// </summary>
    public void InitializeLevelAtPosition (Vector3 position, float scale = 0.05f)
    {
        lastScale = scale;
        spawnPosition = position;
        Vector3 levelScale = new Vector3 (scale, scale, scale);
        levelGenerator.transform.localScale = levelScale;
        levelGenerator.transform.position = spawnPosition;

        TrafficManager.self.transform.localScale = Vector3.one * ARAnchorManager.referenceScaleFactor;

        player.transform.localScale = levelScale;
        player.transform.position = spawnPosition;

        trees = treesGenerator.GenerateTrees (maxTrees, levelGenerator.m_radius * 1.1f, new Vector3 (0.25f, 0.25f, 0.25f), 0.2f);
        TrafficManager.self.GenerateTrafficData (6, 6, 0.01f, 0.08f);
        // All traffic vertices start disabled; city cell events enable the ones near city vertices
        // as the city grows.
        TrafficManager.self.DisableAllVertices ();

        TrafficManager.self.transform.position = spawnPosition;

        InitializeLevel ();
        levelGenerator.groundLevel.gameObject.SetActive (true);
    }

    /// <summary>
    /// Same teardown as Restart but forces normal mode, then switches to gameplay music and shows
    /// the gameplay widgets. A running minigame is halted by the StopAllCoroutines call inside
    /// InitializeLevel.
    /// </summary>
    public void StartGameplayFromShowcaseMode ()
    {
        foreach (ObstacleMountain tr in trees)
        {
            tr.gameObject.SetActive (true);
        }

        cityOccludedTrees.Clear ();

        verticesUsedForSpawn.Clear ();
        verticesUsedForSpawnList.Clear ();

        TrafficManager.self.DestroyAllVehicles ();
        currentPoints = 0;
        starsCollected = 0;
        spawned = false;
        HideCurrentLevel ();
        useShowcaseMode = false;
        InitializeLevel ();

        SoundManager.PlayGameplayMusic ();

        GameplayUI.self.ShowNewLevelIndicator (levelNumber, -1);
        GameplayUI.self.SetCurrentLevel (levelNumber);
        GameplayUI.self.ShowCurrentLevelWidget ();
        GameplayUI.self.ShowCurrentStarsWidget ();
        GameplayUI.self.ShowFuelStatusWidget ();
        GameplayUI.self.ShowPauseButtonWidget ();
        GameplayUI.self.ShowControllsWidget ();
    }

    /// <summary>
    /// Notifies listeners and submits the total to the biggestCity leaderboard.
    /// </summary>
    public static void UpdateCityPopulation (int count)
    {
        if (OnCityPopulationChanged != null)
            OnCityPopulationChanged (count);

        SocialManager.SubmitScore ("biggestCity", count);
    }

    /// <summary>
    /// When an upgrade leaves the total above the level's baseline, broadcasts the new total and
    /// shows a popup with the gain at the cell, for example a baseline of 5000 and a total of 5400
    /// show 400. It then adds one vehicle at a random vertex from verticesUsedForSpawnList, which
    /// OnCityCellSpawned fills.
    /// </summary>
    protected void OnCityCellUpgraded (CityCell cell)
    {
        if (GetTotalCityPopulation () > lastCityPopulation)
        {
            UpdateCityPopulation (GetTotalCityPopulation ());

            GameplayUI.CreateCityPopulationPopupAtPosition (cell.GetHintPosition (), GetTotalCityPopulation () - lastCityPopulation, UnityARCameraManager.GetCamera ());
        }

        for (int i = 0; i < 1; i++)
        {
            CityVert randomVertex = verticesUsedForSpawnList[Random.Range (0, verticesUsedForSpawnList.Count)];
            // Looks for a traffic vertex within 0.01 of the city vertex; when none exists no
            // vehicle is added.
            TrafficVertex newVertex = TrafficManager.self.GetVertexNearPoint (randomVertex.transform.position, 0.01f);

            if (newVertex != null)
            {
                newVertex.EnableAllNodes ();
                
                // The vehicle is spawned at the city vertex, then moved onto a random node with
                // active connections, which also becomes its target.
                var v = TrafficManager.self.SpawnRandomVehicle (randomVertex.transform.position);
                TrafficNode randomNode = newVertex.GetRandomNodeWithActiveConnections();
                v.transform.position = randomNode.position;
                v.SetTargetNode (randomNode);
            }
        }
    }

    /// <summary>
    /// For a new cell: from level 2 on, reports a population gain the same way upgrades do. If
    /// every city vertex already has traffic, one vehicle is added at a random used vertex;
    /// otherwise each new city vertex enables the traffic vertex near it and starts a vehicle
    /// there. Finally trees near the cell are hidden and recorded as city-covered so UpdateTrees
    /// keeps them hidden.
    /// </summary>
    protected void OnCityCellSpawned (CityCell cell)
    {
        List<CityVert> cityVertices = city.GetVertices ();

        if (GetTotalCityPopulation () > lastCityPopulation && levelNumber > 1)
        {
            UpdateCityPopulation (GetTotalCityPopulation ());

            GameplayUI.CreateCityPopulationPopupAtPosition (cell.GetHintPosition (), GetTotalCityPopulation () - lastCityPopulation, UnityARCameraManager.GetCamera ());
        }

        if (cityVertices.Count == verticesUsedForSpawn.Count)
        {
            CityVert randomVertex = verticesUsedForSpawnList[Random.Range (0, verticesUsedForSpawnList.Count)];
            TrafficVertex newVertex = TrafficManager.self.GetVertexNearPoint (randomVertex.transform.position, 0.01f);

            if (newVertex != null)
            {
                newVertex.EnableAllNodes ();
                var v = TrafficManager.self.SpawnRandomVehicle (randomVertex.transform.position);
                TrafficNode randomNode = newVertex.GetRandomNodeWithActiveConnections ();
                v.transform.position = randomNode.position;
                v.SetTargetNode (randomNode);
            }
        }
        else
        {
            foreach (CityVert cityVert in cityVertices)
            {
                // Vertices already holding a traffic source are skipped, so this loop starts at
                // most one vehicle per vertex.
                if (verticesUsedForSpawn.Contains (cityVert))
                    continue;

                verticesUsedForSpawn.Add (cityVert);
                verticesUsedForSpawnList.Add (cityVert);

                TrafficVertex newVertex = TrafficManager.self.GetVertexNearPoint (cityVert.transform.position, 0.01f);

                if (newVertex != null)
                {
                    newVertex.EnableAllNodes ();
                    var v = TrafficManager.self.SpawnRandomVehicle (cityVert.transform.position); // wygenerowanie źródła ruchu w wierzchołku
                    TrafficNode randomNode = newVertex.GetRandomNodeWithActiveConnections ();
                    v.transform.position = randomNode.position;
                    v.SetTargetNode (randomNode);                   

                }
            }
        }

        // Trees already covered or inactive are skipped, and distance is measured on the ground
        // plane.
        foreach (ObstacleMountain tree in trees)
        {
            if (cityOccludedTrees.Contains (tree) || !tree.gameObject.activeInHierarchy)
                continue;

            Vector3 pos1 = cell.transform.position;
            pos1.y = 0;

            Vector3 pos2 = tree.transform.position;
            pos2.y = 0;

            if (Vector3.Distance (pos1, pos2) < treeHideCityBuildingDistance * ARAnchorManager.referenceScaleFactor)
            {
                tree.Hide ();
                cityOccludedTrees.Add (tree);
            }
        }
    }

    /// <summary>
    /// Hides every obstacle of the current level; does nothing before the first level or after
    /// ReturnToStartScene.
    /// </summary>
    private void HideCurrentLevel ()
    {
        if (currentLevel == null)
            return;

        foreach (Obstacle obstacle in currentLevel.obstacles)
        {
            obstacle.Hide ();
        }
    }

    /// <summary>
    /// Stars still in play; once it is empty OnItemCollected moves to the next wave or level.
    /// </summary>
    HashSet<Collectable> currentCollectables = new HashSet<Collectable> ();

    /// <summary>
    /// Places count stars on distinct random spawn points of the current level, capped at the
    /// number of points; each pick removes its point from a working copy so no point is used twice.
    /// With 3 points and a wave of 4, only 3 stars appear.
    /// </summary>
    private void SpawnCollectables (int count)
    {
        count = Mathf.Min (count, currentLevel.collectableSpawnPoints.Count);
        List<Vector3> selectedPositions = new List<Vector3> (count);
        List<Vector3> avialablePositions = new List<Vector3> (currentLevel.collectableSpawnPoints);

        for (int i = 0; i < count; i++)
        {
            int index = Random.Range (0, avialablePositions.Count);
            selectedPositions.Add (avialablePositions[index]);
            avialablePositions.RemoveAt (index);
        }

        for (int i = 0; i < count; i++)
        {
            Collectable collectableInstance = Instantiate (collectablePrefab);
            collectableInstance.transform.localScale = new Vector3 (ARAnchorManager.referenceScaleFactor, ARAnchorManager.referenceScaleFactor, ARAnchorManager.referenceScaleFactor);
            collectableInstance.transform.parent = levelGenerator.collectables;
            // Positions are local to the generator's collectables parent, so they follow its
            // placement and scale.
            collectableInstance.transform.localPosition = selectedPositions[i];
            currentCollectables.Add (collectableInstance);
        }
    }

    /// <summary>
    /// Refills the wave queue, asks the generator for a layout with the level's obstacle count and
    /// shows the level ground only outside local mode. Both callers zero starsCollected first, so
    /// the display starts at 0 of the new total.
    /// </summary>
    private void GenerateNewLevel ()
    {
        InitializeCollectableWaves (levelNumber);
        currentLevel = levelGenerator.Generate (GetObstaclesCount (levelNumber));
        currentLevel.groundLevel.gameObject.SetActive (mode != GameMode.Local);
        GameplayUI.self.SetStarStatus (starsCollected, starsRequired);
    }

    /// <summary>
    /// Star counts of the waves still to come, front first.
    /// </summary>
    Queue<int> collectableWaves = new Queue<int> ();

    /// <summary>
    /// Spawns the next wave; the queue must not be empty, as Queue.Dequeue throws on an empty
    /// queue.
    /// </summary>
    private void GenerateCollectables ()
    {
        int collectablesCount = collectableWaves.Dequeue ();
        SpawnCollectables (collectablesCount);
    }

    /// <summary>
    /// Level transition: freezes controls, fuel and plane speed, hides the old obstacles and plays
    /// the transition, restores the level speed after 0.5 s and builds the next level after another
    /// 0.5 s. levelNumber was already incremented by OnItemCollected, so speed and layout use the
    /// new level, while the plane's position and the city are kept.
    /// </summary>
    IEnumerator NextLevelCoordinator ()
    {
        player.DisableControlls ();
        usingFuel = false;

        HideCurrentLevel ();

        player.SetAngularSpeed (0f, true);
        player.DoNextLevelTransition ();

        yield return new WaitForSeconds (0.5f);

        UpdatePlayerSpeed ();

        yield return new WaitForSeconds (0.5f);

        GenerateNewLevel ();

        UpdateTrees ();

        GameplayUI.self.SetStarStatus (starsCollected, starsRequired);
        GenerateCollectables ();

        usingFuel = true;
        player.EnableControlls ();
    }

    /// <summary>
    /// Wave transition within a level: same pauses and speed restore as the level transition, but
    /// the obstacles stay and only the next queued wave is spawned.
    /// </summary>
    IEnumerator NextCollectablesWaveCoordinator ()
    {
        player.DisableControlls ();
        usingFuel = false;

        player.DoNextWaveTransition ();

        yield return new WaitForSeconds (0.5f);

        UpdatePlayerSpeed ();

        yield return new WaitForSeconds (0.5f);

        GenerateCollectables ();

        usingFuel = true;
        player.EnableControlls ();
    }

    /// <summary>
    /// Balloons spawned this level; RemoveAllBaloons empties it.
    /// </summary>
    List<Baloon> baloons= new List<Baloon> ();

    /// <summary>
    /// Acts only on items whose exact type is CollectableStar, so subclasses are ignored. A star
    /// adds one to the lifetime total, refuels by fuelPerCollectable / level^0.3, enables controls
    /// and updates the counters. When the last star on the field is taken, an empty wave queue
    /// finishes the level (reward, leaderboard, level increment, full refuel, city advance) and
    /// otherwise the next wave starts.
    /// </summary>
    public void OnItemCollected (Collectable collectable, GameObject collector)
    {
        if (collectable.GetType () == typeof (CollectableStar))
        {
            currentCollectables.Remove (collectable);

            PrefsManager.totalStars++;

            float fuelAmount = ((float)fuelPerCollectable) / Mathf.Pow (levelNumber, 0.3f);
            ChangeFuelStatus (fuelAmount);

            player.EnableControlls ();

            starsCollected++;
            starsCollectedThisWave++;

            GameplayUI.self.SetStarStatus (starsCollected, starsRequired);

            // From level 10, the first star of each wave leaves a balloon at the star's horizontal
            // position, raised to the level's start height.
            if (levelNumber >= 10 && starsCollectedThisWave == 1)
            {
                // Baloon spawn
                Baloon baloon = Instantiate (baloonPrefab);
                Vector3 pos = collectable.transform.position;
                baloon.transform.localScale = Vector3.one * ARAnchorManager.referenceScaleFactor;
                pos.y = currentLevel.startPosition.y;
                baloon.transform.position = pos;
                baloons.Add (baloon);
            }

            if (currentCollectables.Count == 0)
            {
                if (collectableWaves.Count == 0)
                {
                    if (OnLevelFinished != null)
                    {
                        OnLevelFinished (levelNumber);
                    }

                    int reward = GetStarsLevelReward (levelNumber);
                    PrefsManager.totalStars += reward;
                    SocialManager.SubmitScore ("bestLevel", levelNumber);
                    // Counters are zeroed before the level number changes and the transition
                    // starts, so the next level's star display begins at 0.
                    starsCollected = 0;
                    starsCollectedThisWave = 0;
                    levelNumber++;
                    // A finished level refills the tank; ChangeFuelStatus clamps the excess to 1.
                    ChangeFuelStatus (1f);
                    StartCoroutine (NextLevelCoordinator ());

                    SoundManager.PlayLevelFinished ();

                    GameplayUI.self.SetCurrentLevel (levelNumber);
                    GameplayUI.self.ShowNewLevelIndicator (levelNumber, reward);

                    if (PrefsManager.topLevelReached < levelNumber)
                    {
                        PrefsManager.topLevelReached = levelNumber;
                    }

                    // Storing the new level makes the next launch resume from it.
                    PrefsManager.lastSelectedLevel = levelNumber;

                    city.OnNextLevel ();

                    // Refreshed after the city advances, so popups in the next level count from
                    // here.
                    lastCityPopulation = GetTotalCityPopulation ();

                    RemoveAllBaloons ();
                }
                else
                {
                    starsCollectedThisWave = 0;
                    RemoveAllBaloons ();
                    SoundManager.PlayWaveFinished ();
                    StartCoroutine (NextCollectablesWaveCoordinator ());
                }
            }
        }
    }

    /// <summary>
    /// Reacts only to threshold crossings, so the warning is shown or hidden once rather than every
    /// frame. With threshold 0.33, a drop from 0.34 to 0.32 shows it and a rise from 0.20 to 0.50
    /// hides it. An empty tank forces the plane downward.
    /// </summary>
    void ResolveFuelEvents (float lastFuelLevel, float currentFuelLevel)
    {
        bool descreased = currentFuelLevel < lastFuelLevel;
        bool increased = currentFuelLevel > lastFuelLevel;

        if (descreased)
        {
            if (lastFuelLevel > lowFuelStatusWarningThreshold.GetDecrypted () && currentFuelLevel <= lowFuelStatusWarningThreshold.GetDecrypted ())
            {
                GameplayUI.self.ShowLowFuelWarning ();
            }

            if (currentFuelLevel <= 0)
            {
                player.EnableForceMoveDown ();
            }
        }

        if (increased)
        {
            if (lastFuelLevel < lowFuelStatusWarningThreshold.GetDecrypted () && currentFuelLevel >= lowFuelStatusWarningThreshold.GetDecrypted ())
            {
                GameplayUI.self.HideLowFuelWarning ();
            }
        }

        // Checked on every call, even when fuel did not change, so the forced descent ends as soon
        // as fuel is positive.
        if (currentFuelLevel > 0)
        {
            player.DisableForceMoveDown ();
        }
    }

    /// <summary>
    /// Applies a signed change clamped to 0..1 and fires the crossing events; for example 0.9 + 0.3
    /// gives 1.0.
    /// </summary>
    public void ChangeFuelStatus (float delta)
    {
        float lastFuelLevel = currentFuelStatus;
        currentFuelStatus = Mathf.Clamp01 (currentFuelStatus + delta);
        ResolveFuelEvents (lastFuelLevel, currentFuelStatus);
    }

    /// <summary>
    /// Drains fuel in proportion to the plane's angular speed, fuelDecreaseRate, the plane
    /// multiplier and frame time; the absolute value keeps it a drain for the negative speeds set
    /// here. At speed -71 with rate 0.5 and multiplier 1 this is 71 / 360 * 0.5 ≈ 0.099 per second,
    /// about ten seconds from full. The bar is refreshed every frame, even when fuel is not in use.
    /// </summary>
    void UpdateFuel ()
    {
        if (usingFuel)
        {
            float x = player.motion.angularSpeed / 360f;
            float fuelDecrease = -Mathf.Abs (x * fuelDecreaseRate * GetFuelDecreaseMultiplier (player.plane) * TimeManager.deltaTime);

            ChangeFuelStatus (fuelDecrease);
        }

        GameplayUI.self.fuelBar.SetValue (currentFuelStatus, false);
    }

    ObscuredInt currentPoints = 0;
    int obstaclesCount = 3;
    int collectablesCount = 10;
    private float lastScale = 0.05f;
    /// <summary>
    /// Set by InitializeLevelAtPosition; the plane, city and clipping plane are placed relative to
    /// it.
    /// </summary>
    private Vector3 spawnPosition = Vector3.zero;

    List<ObstacleMountain> trees = new List<ObstacleMountain> ();
    /// <summary>
    /// Trees hidden under city buildings; UpdateTrees leaves them hidden until Restart,
    /// StartGameplayFromShowcaseMode or ReturnToStartScene clears the set.
    /// </summary>
    HashSet<ObstacleMountain> cityOccludedTrees = new HashSet<ObstacleMountain> ();

    ObscuredBool canSpawnMoreCoins = false;

    /// <summary>
    /// Coins tapped in the current coin wave; reset when a wave respawns and when showcase mode
    /// starts.
    /// </summary>
    ObscuredInt coinsCollected = 0;

    /// <summary>
    /// Absolute Time.time at which the next coin minigame becomes available.
    /// </summary>
    float nextCityCoinsSpawnTime = 0f;

    /// <summary>
    /// Handle of the running minigame, kept so it can be stopped early.
    /// </summary>
    Coroutine miniGameRoutine;

    /// <summary>
    /// Last total computed by GetTotalCityPopulation, shared across calls.
    /// </summary>
    static int cachedCityPopulation = 0;

    public static bool shouldRecalculatePopulation = true;
    bool isGameOver = false;
    bool useShowcaseMode = false;
    bool spawned = false;

    /// <summary>
    /// Pins the player's root to the level generator's position every frame, handles a tap on a
    /// coin, then drains fuel.
    /// </summary>
    void Update ()
    {
        player.transform.position = levelGenerator.transform.position;

        // Taps are ignored while the start scene is shown or when the pointer is over UI.
        if (Input.GetMouseButtonDown (0))
        {
            if (startScene.gameObject.activeInHierarchy)
                return;

            if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject ())
                return;

            Ray ray;

            if (mode == GameMode.AR)
            {
                ray = UnityARCameraManager.GetCamera ().ScreenPointToRay (Input.mousePosition);
            }
            else
            {
                ray = LocalModeCamera.self.cam.ScreenPointToRay (Input.mousePosition);
            }

            // Trigger colliders are included only for this raycast, which is limited to the Coins
            // layer, and switched off again afterward.
            Physics.queriesHitTriggers = true;
            RaycastHit hit;
            if (Physics.Raycast (ray, out hit, Mathf.Infinity, LayerMask.GetMask ("Coins")))
            {
                CollectableCoin coin = hit.collider.GetComponent<CollectableCoin> ();

                if (coin != null)
                {
                    // Any tapped coin pushes the next minigame a full interval away.
                    nextCityCoinsSpawnTime = Time.time + cityCoinsSpawnInterval;
                    coin.Collect (gameObject);
                    PrefsManager.totalStars += coin.value;
                    coinsCollected++;
                    starsCollectedMiniGame++;

                    // Once as many coins as city cells have been tapped while respawns are
                    // allowed, a new coin wave is spawned and the count restarts.
                    if (coinsCollected == city.GetCells ().Count && canSpawnMoreCoins)
                    {
                        SoundManager.PlayNextSoundFromSet ("CoinWaveFinished");
                        city.SpawnCoins (0.3f);
                        coinsCollected = 0;
                    }
                }
            }
            Physics.queriesHitTriggers = false;
        }

        UpdateFuel ();
    }

    /// <summary>
    /// Tears down the play area: destroys the city, clears the generator, traffic, trees and
    /// tracking sets, forgets the level, restores reflections and time scale, and rebuilds the menu
    /// scene with a city for the current level. Trees are destroyed here, so
    /// InitializeLevelAtPosition must generate them again before the next level.
    /// </summary>
    public void ReturnToStartScene ()
    {
        print ("\nReturn to start scene\n");

        arLight.gameObject.SetActive (false);
        player.gameObject.SetActive (false);

        if (city != null)
            Destroy (city.gameObject);

        levelGenerator.ClearAll ();

        cityOccludedTrees.Clear ();

        verticesUsedForSpawn.Clear ();
        verticesUsedForSpawnList.Clear ();

        currentCollectables.Clear ();

        TrafficManager.self.DestroyAllVehicles ();
        foreach (ObstacleMountain tr in trees)
        {
            Destroy (tr.gameObject);
        }

        trees.Clear ();
        currentLevel = null;

        calibrationManager.gameObject.SetActive (false);
        RenderSettings.reflectionIntensity = 1f;

        startScene.gameObject.SetActive (true);
        usingFuel = false;

        TimeManager.timeScale = 1;

        SoundManager.PlayMenuMusic ();

        initStartScene (levelNumber, true);

        MenuUI.self.SetCurrentlySelectedPlanePreview ();
        MenuUI.self.ShowMainScreenWidgets ();

        UnityARCameraManager.DisableCamera ();
        LocalModeCamera.Deactivate ();
    }

    /// <summary>
    /// Prepares a session: chooses AR or local mode, hides the ground, start scene and, in local
    /// mode, the AR light, removes balloons at once, and starts AR calibration or the local scene
    /// and camera. Fuel starts full; the level itself is built by InitializeLevelAtPosition.
    /// </summary>
    public void InitializeGameplay (bool showcaseMode = false, bool localMode = false)
    {
        useShowcaseMode = showcaseMode;
        mode = localMode ? GameMode.Local : GameMode.AR;

        levelGenerator.groundLevel.gameObject.SetActive (false);

        arLight.gameObject.SetActive (!localMode);
        usingFuel = false;

        RemoveAllBaloons (true);

        // Reflections are off in gameplay and restored to 1 in ReturnToStartScene.
        RenderSettings.reflectionIntensity = 0f;

        startScene.gameObject.SetActive (false);

        if (!localMode)
        {
            calibrationManager.gameObject.SetActive (true);
            UnityARCameraManager.EnableCamera ();
        }
        else
        {
            LocalModeInitializer.InitializeScene ();
            LocalModeCamera.Activate ();
        }

        ChangeFuelStatus (1f);
    }

    /// <summary>
    /// Looks up the saved plane by shop ID and falls back to the first, cheapest plane when the ID
    /// matches none.
    /// </summary>
    public static BRARIVEL.Plane GetSelectedPlane ()
    {
        string selectedID = PrefsManager.selectedPlane;
        BRARIVEL.Plane plane = self.avialablePlanes.Find ((x) => x.shopID == selectedID);

        if (plane == null)
        {
            plane = self.avialablePlanes[0];
        }

        return plane;
    }

    public static int GetSelectedPlaneIndex ()
    {
        string selectedID = PrefsManager.selectedPlane;
        // FindIndex returns -1 for an unknown ID, which the clamp turns into 0.
        int index = self.avialablePlanes.FindIndex ((x) => x.shopID == selectedID);
        return Mathf.Clamp (index, 0, self.avialablePlanes.Count - 1);
    }

    public static BRARIVEL.Plane GetPlaneWithIndex (int index)
    {
        // Out-of-range indices snap to the nearest end of the list.
        index = Mathf.Clamp (index, 0, self.avialablePlanes.Count - 1);
        return self.avialablePlanes[index];
    }

    public static int GetAvialablePlanesCount ()
    {
        return self.avialablePlanes.Count;
    }

    /// <summary>
    /// Population comes from progress: the table entry for topLevelReached or, past the table, its
    /// last entry plus cityPopulationAfterTable per extra level, plus populationForUnlockedPlane
    /// for each unlocked plane except the first. With a 5-entry table and top level 7 this is
    /// table[4] + (7 - 5 + 1) * 100000 = table[4] + 300000, before plane bonuses.
    /// </summary>
    public static int GetTotalCityPopulation ()
    {
        // The cache is refreshed only while shouldRecalculatePopulation is true; otherwise the
        // previous total is returned.
        if (shouldRecalculatePopulation)
        {
            int population = 0;
            int levelsCount = PrefsManager.topLevelReached;

            if (levelsCount < self.cityPopulationTable.Length)
            {
                population = self.cityPopulationTable[levelsCount];
            }
            else
            {
                population = self.cityPopulationTable[self.cityPopulationTable.Length - 1];
                population += (levelsCount - self.cityPopulationTable.Length + 1) * self.cityPopulationAfterTable;
            }


            // Index 0 is skipped, so the default plane adds nothing.
            for (int i = 1; i < self.avialablePlanes.Count; i++)
            {
                if (PrefsManager.ItemUnlocked (self.avialablePlanes[i].shopID))
                    population += self.populationForUnlockedPlane;
            }

            cachedCityPopulation = population;
        }

        return cachedCityPopulation;
    }

    /// <summary>
    /// Starts with no game mode, makes sure a plane is selected and hides the plane; the menu city
    /// is built only once the player has reached a level.
    /// </summary>
    void Start ()
    {
        mode = GameMode.None;

        if (PrefsManager.selectedPlane == string.Empty)
        {
            PrefsManager.selectedPlane = avialablePlanes[0].shopID;
        }

        player.gameObject.SetActive (false);

        if (PrefsManager.topLevelReached > 0)
        {
            initStartScene (PrefsManager.topLevelReached, true);
        }
    }

    /// <summary>
    /// Either destroys balloons at once or lets each fly away; the list is emptied in both cases,
    /// so departing balloons are no longer tracked.
    /// </summary>
    void RemoveAllBaloons (bool immediate = false)
    {
        foreach (Baloon b in baloons)
        {
            if (immediate)
            {
                Destroy (b.gameObject);
            }
            else
            {
                b.FlyAway ();
            }
        }

        baloons.Clear ();
    }

    /// <summary>
    /// Editor gizmos: a small red sphere at each city vertex.
    /// </summary>
    private void OnDrawGizmos ()
    {
        if (city != null)
        {
            List<CityVert> cityVertices = city.GetVertices ();
            Gizmos.color = Color.red;

            foreach (CityVert vert in cityVertices)
            {
                Gizmos.DrawSphere (vert.transform.position, 0.0025f);
            }
        }
    }

    /// <summary>
    /// Controls return one second after a revive.
    /// </summary>
    IEnumerator DelayedPlayerControllsEnable ()
    {
        yield return new WaitForSeconds (1f);
        player.EnableControlls ();
    }

    /// <summary>
    /// Puts the plane back at the start of the current level with full fuel and the level speed,
    /// keeping the stars collected and the current wave; it does nothing while the start scene is
    /// shown. canRevive stays false, so the next crash in this level goes straight to game over.
    /// </summary>
    public void RevivePlayer ()
    {
        if (startScene.gameObject.activeInHierarchy)
            return;

        print ("=============================================\nREVIVING PLAYER\n=============================================");

        player.SetPlane (GetSelectedPlane ());

        InitializePlayerPosition ();
        UpdatePlayerSpeed ();

        usingFuel = true;

        // Time scale returns to normal for the resumed flight.
        TimeManager.timeScale = 1f;
        ChangeFuelStatus (1f);
        player.DisableForceMoveDown ();
        RemoveAllBaloons (true);

        StartCoroutine (DelayedPlayerControllsEnable ());

        player.enabled = true;

        GameplayUI.self.ShowNewLevelIndicator (levelNumber, -1);
        GameplayUI.self.SetCurrentLevel (levelNumber);
        GameplayUI.self.ShowCurrentLevelWidget ();
        GameplayUI.self.ShowCurrentStarsWidget ();
        GameplayUI.self.ShowFuelStatusWidget ();
        GameplayUI.self.ShowPauseButtonWidget ();
        GameplayUI.self.ShowControllsWidget ();
    }

    /// <summary>
    /// Pauses the drain in UpdateFuel without changing the fuel level.
    /// </summary>
    public void DisableFuelUsage ()
    {
        usingFuel = false;
    }

    public void EnableFuelUsage ()
    {
        usingFuel = true;
    }

    private void EnterCityShowcaseMode ()
    {
    }

    private void ExitShowcaseMode ()
    {
    }

    /// <summary>
    /// Slides out every SlideableWidget in the scene and deactivates the gameplay panels,
    /// tutorials, settings panel and shop.
    /// </summary>
    private void HideAllWidgets ()
    {
        SlideableWidget[] widgets = FindObjectsOfType<SlideableWidget> ();

        foreach (SlideableWidget sw in widgets)
        {
            sw.SlideOut (false);
        }

        GameplayUI.self.revivePanel.gameObject.SetActive (false);
        GameplayUI.self.gameOverPanel.gameObject.SetActive (false);
        GameplayUI.self.tutorialPlaneNavigation.gameObject.SetActive (false);
        GameplayUI.self.tutorialStarsCollection.gameObject.SetActive (false);
        GameplayUI.self.pausePanel.gameObject.SetActive (false);

        GameUI.self.settingsPanel.gameObject.SetActive (false);
        IAPShop.Close ();
    }

    /// <summary>
    /// Returns to the menu in order: UI first, then any running minigame, then ReturnToStartScene.
    /// </summary>
    public void ResetGame ()
    {
        print ("====================\nReseting game...\n====================");

        HideAllWidgets ();

        if (miniGameRoutine != null)
        {
            StopMiniGame ();
        }

        ReturnToStartScene ();
    }

    void OnApplicationFocus (bool hasFocus)
    {
        print ("====================\nOnApplicationFocus " + hasFocus + "\n====================");

        // powrot po zapauzowaniu
        if (!startScene.gameObject.activeInHierarchy && hasFocus && !AdsManager.self.IsOccupied () && !ScreenshotManager.isTakingScreenshot && !IAPManager.busy)
        {
            GameplayUI.self.pausePanel.gameObject.SetActive (true);
        }
    }

    /// <summary>
    /// None is the state until InitializeGameplay; AR uses UnityARCameraManager and calibration,
    /// Local uses LocalModeCamera.
    /// </summary>
    public enum GameMode
    {
        None = 0,
        AR = 1,
        Local = 2,
    }
}
