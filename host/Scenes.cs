/*
 * Builds each scene in code and registers the builders with SceneManager by name: Loading holds a
 * permissions check, ARPlane holds the game with its level, city, sound and UI, and ARTest holds a
 * pawn-placing test. Small helpers create objects (Go for plain ones, Ui for RectTransform ones),
 * reset their local transform, add components and run a setter on each. Templates are marked
 * through Engine.Prefab so the game's components receive prefabs as fields. Button handlers are
 * stored by OnClick in the static Buttons map under each button's GameObject. BuildGame first
 * resets that map and the game's statics in FreshStart, then builds scenery, cameras, level,
 * managers and GameManager before the canvases, and last wires the menu to the scenery.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR.iOS;
using UnityStandardAssets.ImageEffects;

namespace Host;

// The project's scenes, built in code instead of .unity/.prefab files. Blank art: objects with colliders, no meshes.
// Sizes are world units: the level is placed at scale 0.05, while its obstacles, stars and plane keep world scale 1
// (they are parented after being scaled, and Transform.parent keeps the world scale).
public static class Scenes
{
    /// <summary>
    /// The same three names, in the same order, that Register passes to SceneManager.Register; a
    /// scene added to one list needs adding to the other.
    /// </summary>
    public static readonly string[] Names = { "Loading", "ARPlane", "ARTest" };

    // In the Unity scenes each button's onClick calls its handler; `tap NAME` presses a button through this map.
    public static readonly Dictionary<GameObject, Action> Buttons = new Dictionary<GameObject, Action>();

    // The level's tuning (CircularLevelGenerator): obstacles ~0.3 high, stars at 0.2-0.28 between them and the plane
    // circling at ~0.45, so that a 0.3 s hold dives it through the stars' band and a hold of ~0.5 s or more crashes it.
    const float ScalePerUnit = 0.3f;

    /// <summary>
    /// Only hands the builders over as method groups; none of them runs during Register itself.
    /// </summary>
    public static void Register()
    {
        SceneManager.Register("Loading", BuildLoading);
        SceneManager.Register("ARPlane", BuildGame);
        SceneManager.Register("ARTest", BuildARTest);
    }

    // ---- helpers ----

    static GameObject Go(string name, Transform parent = null, float x = 0f, float y = 0f, float z = 0f, bool active = true)
    {
        // With parent null the object stays at the root, so x, y and z are world coordinates.
        var go = new GameObject(name);
        Place(go, parent, new Vector3(x, y, z), active);
        return go;
    }

    // a UI object (RectTransform); where it shows on screen does not matter here
    static GameObject Ui(string name, Transform parent = null, bool active = true)
    {
        // Passing typeof(RectTransform) gives the object a RectTransform in place of a plain
        // Transform, which the casts in Fill, CanvasRoot and BuildGameplayUI rely on.
        var go = new GameObject(name, typeof(RectTransform));
        Place(go, parent, Vector3.zero, active);
        return go;
    }

    static void Place(GameObject go, Transform parent, Vector3 position, bool active)
    {
        // Parenting comes first so that the local position, rotation and scale set next are
        // relative to the parent.
        if (parent != null)
            go.transform.parent = parent;

        // Assigning Transform.parent keeps the world scale by adjusting the local one; forcing
        // localScale to one afterwards undoes that, so each built child starts at its parent's
        // scale.
        go.transform.localPosition = position;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        // Activation is set last; an inactive parent still hides a child made with active = true,
        // as with the shown widgets under the hidden Logo.
        go.SetActive(active);
    }

    static T Add<T>(GameObject go, Action<T> set = null) where T : Component
    {
        // The setter runs only after AddComponent has returned, so builders fill a component's
        // fields on a component that already exists; a null setter just returns the bare
        // component.
        var component = go.AddComponent<T>();

        if (set != null)
            set(component);

        return component;
    }

    static T Prefab<T>(T component) where T : Component
    {
        // Hands the component's GameObject to Engine.Prefab and returns the same component, so a
        // builder can register a template and assign it to a typed field in one expression.
        Engine.Prefab(component.gameObject);
        return component;
    }

    /// <summary>
    /// Indexer assignment, so a second OnClick on the same object replaces the earlier handler
    /// instead of throwing; the handler is bound now, so the component it belongs to must already
    /// exist.
    /// </summary>
    static void OnClick(Component button, Action handler) { Buttons[button.gameObject] = handler; }

    /// <summary>
    /// Adds a Text to an existing object alongside its other components, so a widget can be both a
    /// SlideableWidget and its own label.
    /// </summary>
    static Text Label(GameObject go, string text) { return Add<Text>(go, t => t.text = text); }

    /// <summary>
    /// Most buttons in this file are such a label object, and that object's GameObject becomes the
    /// Buttons key.
    /// </summary>
    static Text Label(string name, Transform parent, string text) { return Label(Ui(name, parent), text); }

    static Image Picture(string name, Transform parent) { return Add<Image>(Ui(name, parent)); }

    // a widget that slides in and out: hidden (inactive) unless shown; a label makes it a button or a value on screen
    static T Widget<T>(string name, Transform parent, string label = null, bool shown = false, Action<T> set = null) where T : SlideableWidget
    {
        // The widget object is active only when shown is true; its label, if any, goes on the same
        // object, so GetComponent<Text>() on the widget finds it.
        var go = Ui(name, parent, shown);

        if (label != null)
            Label(go, label);

        // The caller's setter runs after the label is in place, so a setter may read the widget's
        // Text.
        return Add(go, set);
    }

    static RectTransform Fill(string name, Transform parent, float width, float height)
    {
        // Picture builds on Ui, so the cast holds; sizeDelta then sets width and height, e.g. 40
        // by 400 for the fuel fill and 500 by 40 for the minigame fill.
        var fill = (RectTransform)Picture(name, parent).transform;
        fill.sizeDelta = new Vector2(width, height);
        return fill;
    }

    static Canvas CanvasRoot(string name, bool active = true)
    {
        // The canvas sits at the root and is sized from Screen.width and Screen.height as they are
        // when the scene is built.
        var go = Ui(name, null, active);
        ((RectTransform)go.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        return Add<Canvas>(go);
    }

    static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger = false)
    {
        // center is in the object's local space, so a center at half the height puts the box's
        // bottom on the object's origin, as Obstacle, House and Vehicle do.
        return Add<BoxCollider>(go, b => { b.center = center; b.size = size; b.isTrigger = trigger; });
    }

    static SphereCollider Ball(GameObject go, float radius, bool trigger = false)
    {
        return Add<SphereCollider>(go, s => { s.radius = radius; s.isTrigger = trigger; });
    }

    /// <summary>
    /// 44100 samples per second, one channel, not streamed; the sample count is truncated to an
    /// int, so 2 s gives 88200 samples and 120 s gives 5292000. No sample data is written, so a
    /// clip carries only its name, length, channels and rate.
    /// </summary>
    static AudioClip Clip(string name, float seconds = 1f) { return AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false); }

    static AudioSource Speaker(GameObject go, string clip, float seconds = 1f, bool loop = false, bool playOnAwake = false)
    {
        // A null clip name leaves the source without a clip; clips are made per call, so two
        // speakers given the same name get separate clips.
        return Add<AudioSource>(go, s => { s.clip = clip == null ? null : Clip(clip, seconds); s.loop = loop; s.playOnAwake = playOnAwake; });
    }

    /// <summary>
    /// Each call creates a new Material on the Standard shader, so no two objects share one even
    /// under the same name.
    /// </summary>
    static Material Paint(string name) { return new Material(Shader.Find("Standard")) { name = name }; }

    /// <summary>
    /// A fresh ease-in-out curve from (0, 0) to (1, 1) per call, so no two components share one
    /// instance.
    /// </summary>
    static AnimationCurve Curve() { return AnimationCurve.EaseInOut(0f, 0f, 1f, 1f); }

    static Camera CameraAt(string name, Transform parent, Vector3 position, Vector3 lookAt, bool active = true, string tag = "Untagged")
    {
        // Created at local zero under the parent, then given a world position and rotation, so
        // position and lookAt are world coordinates even when a parent is passed, as for the local
        // and AR cameras.
        var go = Go(name, parent, 0f, 0f, 0f, active);
        // The tag has to be one the project defines; the main cameras use MainCamera, the others
        // stay Untagged.
        go.tag = tag;
        go.transform.position = position;
        // LookRotation of the direction from position to lookAt, with world up as the up vector.
        go.transform.rotation = Quaternion.LookRotation(lookAt - position);
        return Add<Camera>(go, c => c.fieldOfView = 60f);
    }

    /// <summary>
    /// Called once by each of the three builders, so each scene gets exactly one EventSystem
    /// object.
    /// </summary>
    static void EventSystemObject() { Add<EventSystem>(Go("EventSystem")); }

    // ---- Loading: the first scene; PermissionsChecker loads "ARPlane" with a progress bar ----

    static void BuildLoading()
    {
        // The loading camera sits 10 units back on -z looking at the origin.
        CameraAt("LoadingCamera", null, new Vector3(0f, 0f, -10f), Vector3.zero, true, "MainCamera");
        EventSystemObject();
        var canvas = CanvasRoot("LoadingCanvas").transform;
        Label("Title", canvas, "ARCade Plane");
        // The loading bar and the camera warning both start inactive; PermissionsChecker receives
        // them through its fields.
        var loadingBar = Ui("LoadingBar", canvas, false);
        Label("LoadingText", loadingBar.transform, "LOADING...");
        // The fill is a child of the bar, so it is hidden whenever the bar is.
        var fill = Picture("LoadingBarFill", loadingBar.transform);
        var warning = Ui("CameraNotEnabledWarning", canvas, false);
        Label("CameraNotEnabledText", warning.transform, "Camera access is needed for AR mode");

        Add<PermissionsChecker>(Go("PermissionsChecker"), p =>
        {
            // This checker has sceneToLoad and loadLevelOnAwake set; the ARPlane builder gives its
            // own checker loadLevelOnAwake false and skipChecks true.
            p.sceneToLoad = "ARPlane";
            p.loadLevelOnAwake = true;
            p.loadingBar = loadingBar;
            p.progressBarFill = fill;
            p.cameraNotEnabledWarning = warning;
        });
    }

    // ---- ARPlane: the game ----

    static void BuildGame()
    {
        // Has to run before anything else in the build, so that no component added afterwards
        // finds handlers or counts left in the statics by an earlier build.
        FreshStart();

        // the menu's scenery: two city displays, the plane preview, its camera points
        var scenery = Go("StartScene");
        // Both city displays are children of StartScene and reach it only through cityLocations;
        // the side one is turned 30 degrees about y.
        var cityMain = Go("CityLocationMain", scenery.transform, -0.3f, 0f, 0.6f).transform;
        var citySide = Go("CityLocationSide", scenery.transform, 0.5f, 0f, 1.1f).transform;
        citySide.localRotation = Quaternion.Euler(0f, 30f, 0f);
        // The preview plane's holder, 0.12 above the scenery's origin; both camera points and the
        // main camera look at its position.
        var planeContainer = Go("PlaneContainer", scenery.transform, 0f, 0.12f, 0f).transform;
        var shopPopupAnchor = Go("ShopPopupAnchor", scenery.transform, 0f, 0.22f, 0f).transform;
        var terrain = Go("Terrain", scenery.transform);
        // A 4 by 4 slab 0.1 thick whose top is at y = 0 (center -0.05, half-height 0.05).
        Box(terrain, new Vector3(0f, -0.05f, 0f), new Vector3(4f, 0.1f, 4f));
        Add<MeshRenderer>(terrain, r => r.material = Paint("terrain"));
        Add<LowTierMaterialSwapper>(terrain, l => l.lowTierMaterials = new[] { Paint("terrain-low") });
        Add<MstMeshVertexColorsChange>(terrain, m => m.meshColors = new List<Color> { new Color(0.4f, 0.7f, 0.3f), new Color(0.5f, 0.4f, 0.3f), Color.white });
        var startScene = Add<StartScene>(scenery, s => s.cityLocations = new[] { cityMain, citySide });

        // CameraPoint places these at the root, so their positions are world space; the main
        // camera starts on the first, looking from (0, 0.3, -0.75) at (0, 0.12, 0), and the menu
        // gets both below.
        var mainScreenPoint = CameraPoint("MainScreenCameraPoint", new Vector3(0f, 0.3f, -0.75f), planeContainer.position, true);
        var shopScreenPoint = CameraPoint("ShopScreenCameraPoint", new Vector3(0.3f, 0.2f, -0.45f), planeContainer.position, false);
        // Built from the same position and target as the main screen point, so it starts with
        // exactly that point's position and view direction.
        var mainCamera = CameraAt("MainCamera", null, mainScreenPoint.position, planeContainer.position, true, "MainCamera");
        Add<PostEffectsBase>(mainCamera.gameObject);
        Add<ScreenEffectsTierManager>(mainCamera.gameObject);

        var sun = Go("DirectionalLight");
        Add<Light>(sun, l => l.shadows = LightShadows.Soft);
        Add<LowTierLightSettings>(sun);
        // RotationFreezer gets Euler degrees (50, -30, 0), while the light object itself is
        // created with identity rotation.
        Add<RotationFreezer>(sun, r => r.rotation = new Vector3(50f, -30f, 0f));
        // The AR light starts inactive; its UnityARAmbient is added later inside the GameManager
        // setter and assigned there as arLight.
        var arLight = Go("ARLight", null, 0f, 0f, 0f, false);
        Add<Light>(arLight);

        // the level and the player's plane holder (the plane itself is instantiated from the selected prefab)
        var level = BuildLevel(out TreesGenerator trees);
        // Added only once the level exists, because it takes the level's transform.
        Add<ShadowDistanceScaller>(mainCamera.gameObject, s => s.targetTransform = level.transform);
        // The player object starts inactive; PlaneController takes the level's GroundLevel slab,
        // whose top is at the slab's local y = 0, as its ground.
        var player = Add<PlaneController>(Go("Player", null, 0f, 0f, 0f, false), p =>
        {
            // Only the curve and an angularSpeed of 0 are set here; every other motion value keeps
            // MotionParameters' defaults.
            p.motion = new PlaneController.MotionParameters { accelerationCurve = Curve(), angularSpeed = 0f };
            p.groundLevel = level.groundLevel;
        });
        Add<Rigidbody>(player.gameObject);

        // local mode: a camera circling the level and a floor to crash into
        var local = Go("LocalMode");
        // The local camera is a child of the rotator object, so any rotation that object takes
        // also carries the camera around it.
        var rotator = Go("LocalModeCameraRotator", local.transform);
        Add<LocalModeCameraRotator>(rotator, r => r.speed = 10f);
        // From (0, 2.4, -4.6) looking at (0, 0.2, 0) in world space, created inactive.
        var localCamera = CameraAt("LocalModeCamera", rotator.transform, new Vector3(0f, 2.4f, -4.6f), new Vector3(0f, 0.2f, 0f), false);
        var shadowCatcher = Go("ShadowCatcher", local.transform);
        var ground = Go("GroundGraphics", local.transform, 0f, 0f, 0f, false);
        // A 20 by 20 slab 1 thick with its top at y = 0, inactive together with its object.
        Box(ground, new Vector3(0f, -0.5f, 0f), new Vector3(20f, 1f, 20f));
        Add<LocalModeCamera>(local, l => { l.cam = localCamera; l.shadowCatcher = shadowCatcher; l.groundGraphics = ground; });
        // Follows the local camera's transform, not the AR or main camera.
        Add<MatchTargetTransform>(Go("AudioListenerFollower"), m => m.target = localCamera.transform);

        // AR mode: the device's camera, and the calibration that places the level where the player taps
        var arManager = Go("ARCameraManager");
        // The AR camera is inactive and a child of ARCameraManager; UnityARCameraManager receives
        // it through arCamera.
        var arCamera = CameraAt("ARCamera", arManager.transform, new Vector3(0f, 1.2f, -1.6f), Vector3.zero, false);
        Add<UnityARCameraManager>(arManager, m => m.arCamera = arCamera);
        // UI object at the root, not under the canvas, inactive, with its instruction as its own
        // Text.
        var calibrationObject = Ui("CalibrationManager", null, false);
        Label(calibrationObject, "POINT AT A FLAT SURFACE AND TAP TO PLACE THE LEVEL");
        var calibration = Add<CalibrationManager>(calibrationObject);

        BuildSoundManager();
        Add<TimeManager>(Go("TimeManager"));
        Add<ShopManager>(Go("ShopManager"));
        Add<IAPManager>(Go("IAPManager"));
        // lengthToScaleFactor is 1, matching the static scale factor FreshStart has just set back
        // to 1.
        Add<ARAnchorManager>(Go("ARAnchorManager"), a => a.lengthToScaleFactor = 1f);
        Add<LocalModeInitializer>(Go("LocalModeInitializer"));
        // A car and a bus prefab, each box width by length in world units: 0.012 by 0.02 and 0.014
        // by 0.032.
        Add<TrafficManager>(Go("TrafficManager"), t => t.vehiclePrefabs = new[] { Vehicle("Car", 0.012f, 0.02f), Vehicle("Bus", 0.014f, 0.032f) });
        var permissions = Go("PermissionsChecker");
        // This checker never loads a scene on awake and skips its checks; its bar, fill and
        // warning are plain inactive children of it rather than canvas UI.
        Add<PermissionsChecker>(permissions, p =>
        {
            p.loadLevelOnAwake = false;
            p.skipChecks = true;
            p.loadingBar = Go("LoadingBar", permissions.transform, 0f, 0f, 0f, false);
            p.progressBarFill = Add<Image>(Go("LoadingBarFill", p.loadingBar.transform));
            p.cameraNotEnabledWarning = Go("CameraNotEnabledWarning", permissions.transform, 0f, 0f, 0f, false);
        });

        // the game itself, before the UI (whose OnEnable asks it when the city's next income is due)
        Add<GameManager>(Go("GameManager"), g =>
        {
            g.player = player;
            g.levelGenerator = level;
            // Each helper call in this setter builds and registers its own prefab: one star, one
            // balloon, one city and the two planes.
            g.collectablePrefab = Star();
            g.clippingMaterials = new[] { Paint("clipping-terrain"), Paint("clipping-water") };
            g.treesGenerator = trees;
            g.calibrationManager = calibration;
            g.arLight = Add<UnityARAmbient>(arLight);
            g.baloonPrefab = Balloon();
            // PlaneDefault first at 0 stars with fuel level 1, then PlaneHeli at 300 stars with
            // fuel level 3.
            g.avialablePlanes = new List<BRARIVEL.Plane>
            {
                Plane<PlaneDefault>("PlaneDefault", 0, "plane_default", 1f),
                Plane<PlaneHeli>("PlaneHeli", 300, "plane_heli", 3f)
            };
            // Fifteen ascending values from 0 to 35000; cityPopulationAfterTable is a separate
            // single value of 10000.
            g.cityPopulationTable = new[] { 0, 100, 250, 500, 1000, 1800, 3000, 4500, 6500, 9000, 12000, 16000, 21000, 27000, 35000 };
            g.cityPopulationAfterTable = 10000;
            g.cityPrefab = City();
            g.startScene = startScene;
        });

        var canvas = CanvasRoot("Canvas");
        var menu = BuildMenu(canvas.transform);
        // These fields are set after BuildMenu returns because the objects they name are locals of
        // this method.
        menu.startScene = startScene;
        menu.calibrationManager = calibration;
        menu.planeContainer = planeContainer;
        menu.mainCamera = mainCamera;
        menu.mainScreenCamera = mainScreenPoint;
        menu.shopScreenCamera = shopScreenPoint;
        menu.planeShop.populationPopupAnchor = shopPopupAnchor;
        var gameplay = BuildGameplayUI(canvas.transform);
        var game = BuildGameUI(canvas.transform);
        // Only the settings button's handler is wired here; every other menu and shop button gets
        // its handler inside BuildMenu or BuildPlaneShop.
        OnClick(menu.settingsButton, menu.OnSettingsButtonClicked);

        // A second root canvas, inactive, holding the shutter image and a shown watermark;
        // ScreenshotManager gets the main canvas as renderersRoot and the watermark as its one
        // logo.
        var photo = CanvasRoot("ScreenshotCanvas", false);
        var shutter = Picture("Shutter", photo.transform);
        var watermark = Widget<SlideableWidget>("Watermark", photo.transform, "ARCade Plane", true);
        Add<ScreenshotManager>(Go("ScreenshotManager"), s => { s.canvas = photo; s.shutter = shutter; s.renderersRoot = new[] { canvas.transform }; s.logos = new[] { watermark }; });

        // DebugCanvas sits on a plain object, not a Canvas; it searches the menu, gameplay and
        // game UI roots, and its DEBUG label is a UI child of it.
        var debug = Add<DebugCanvas>(Go("DebugCanvas"), d => d.searchElements = new[] { menu.transform, gameplay.transform, game.transform });
        OnClick(Label("HideElementsButton", debug.transform, "DEBUG"), debug.OnHideElementsButtonClicked);
        // The EventSystem comes last, after every canvas and handler is in place.
        EventSystemObject();
    }

    // A player starts with the game's statics at their defaults; the tests build this scene many times in one process,
    // and a destroyed GameManager left on Collectable.OnItemCollected would count every star twice.
    static void FreshStart()
    {
        // Static events are set to null rather than unsubscribed one handler at a time, which
        // drops every subscriber left by an earlier build at once.
        Collectable.OnItemCollected = null;
        GameManager.OnCityPopulationChanged = null;
        GameManager.OnLevelFinished = null;
        PlaneShop.OnPlanePurchased = null;
        // Counters, flags and scales go back to their start values: time scale 1, no active
        // vehicles, no screenshot in progress, AR scale factor 1.
        TimeManager.timeScale = 1f;
        TrafficManager.activeVehicles = 0;
        ScreenshotManager.isTakingScreenshot = false;
        // Buttons is cleared only here, so its entries from the last ARPlane build remain while
        // Loading or ARTest is built; neither of those calls OnClick.
        Buttons.Clear();
        ARAnchorManager.SetScaleFactor(1f);
    }

    static Transform CameraPoint(string name, Vector3 position, Vector3 lookAt, bool active)
    {
        // Placed at the root, so position is world space; the rotation faces lookAt.
        var t = Go(name, null, position.x, position.y, position.z, active).transform;
        t.rotation = Quaternion.LookRotation(lookAt - position);
        return t;
    }

    static CircularLevelGenerator BuildLevel(out TreesGenerator trees)
    {
        // The level root is at the origin with scale 1 when built; Container, Collectables and
        // StartPosition are empty children that CircularLevelGenerator gets as fields.
        var root = Go("LevelGenerator");
        var container = Go("Container", root.transform).transform;
        var collectables = Go("Collectables", root.transform).transform;
        var start = Go("StartPosition", root.transform).transform;
        var ground = Go("GroundLevel", root.transform);   // a slab whose top is the level's base
        // Top at y = 0 (center -0.5, height 1), 150 by 150 wide.
        Box(ground, new Vector3(0f, -0.5f, 0f), new Vector3(150f, 1f, 150f));
        // Width 0 gives models without colliders, which is what makes these trees;
        // onlyDisableAfterHide is true for both.
        ObstacleMountain[] treePrefabs = { Obstacle("Pine", 0f, true), Obstacle("Oak", 0f, true) };
        trees = Add<TreesGenerator>(Go("Trees", root.transform), t => t.treePrefabs = treePrefabs);

        return Add<CircularLevelGenerator>(root, g =>
        {
            g.container = container;
            g.collectables = collectables;
            g.startPosition = start;
            g.groundLevel = ground.transform;
            // Mountain and Rock have foot widths 0.24 and 0.18, so their peak boxes are 0.08 and
            // 0.06 across.
            g.obstaclePrefabs = new List<Obstacle> { Obstacle("Mountain", 0.24f, false), Obstacle("Rock", 0.18f, false) };
            // Has to match the ScalePerUnit the obstacle boxes are sized with; if the two
            // differed, the boxes would no longer reach the heights the generator works with.
            g.scalePerUnit = ScalePerUnit;
            g.heightVariation = 0.05f;
            g.m_startPositionOffset = 0.5f;
            g.m_starPositionBaseHeight = 0.8f;
            g.m_starPositionVariation = 0.3f;
            g.m_starHeightVariation = 0.15f;
        });
    }

    // ---- prefabs ----

    // an obstacle (or, without colliders, a tree): a mountain whose model's peak box reaches scale.y * scalePerUnit,
    // as CircularLevelGenerator assumes, over a wider foot box half as high
    static ObstacleMountain Obstacle(string name, float width, bool tree)
    {
        // All colliders hang off the Model child, so scaling the model scales the peak and foot
        // boxes together.
        var root = Go(name);
        var model = Go("Model", root.transform);

        // With width 0 the model gets no colliders at all.
        if (width > 0f)
        {
            // Peak box centered at 0.15 and 0.3 high, spanning y 0 to 0.3, a third of width
            // across; for Mountain that is 0.08 by 0.3 by 0.08.
            Box(model, new Vector3(0f, ScalePerUnit / 2f, 0f), new Vector3(width / 3f, ScalePerUnit, width / 3f));
            // Foot box on a child of the model, centered at 0.075 and 0.15 high, spanning y 0 to
            // 0.15 at the full width, 0.24 across for Mountain.
            Box(Go("Foot", model.transform), new Vector3(0f, ScalePerUnit / 4f, 0f), new Vector3(width, ScalePerUnit / 2f, width));
        }

        // onlyDisableAfterHide carries the tree flag.
        return Prefab(Add<ObstacleMountain>(root, o => { o.model = model.transform; o.onlyDisableAfterHide = tree; }));
    }

    static GameObject Effect(string name)
    {
        // A Sparks child and a DestroyAfterDuration of 1 s; registered as a prefab and returned as
        // its GameObject.
        var root = Go(name);
        Go("Sparks", root.transform);
        Add<DestroyAfterDuration>(root, d => d.duration = 1f);
        Engine.Prefab(root);
        return root;
    }

    // a star or a coin: a trigger ball (world radius: it keeps scale 1) round a model that scales up when it appears
    static T Pickup<T>(string name, float radius, Action<T> set = null) where T : CollectableStar
    {
        // The ball sits on the root and the model is its child, so scaling the model does not
        // change the trigger's size.
        var root = Go(name);
        var model = Go("Model", root.transform);
        Ball(root, radius, true);
        // Every pickup prefab gets its own collected effect, named after it, e.g.
        // StarCollectedEffect.
        var effect = Effect(name + "CollectedEffect");
        // The common fields are set first and the caller's setter last, so a caller's values win.
        return Prefab(Add<T>(root, c => { c.model = model.transform; c.collectionEffect = effect; if (set != null) set(c); }));
    }

    /// <summary>
    /// Star trigger radius 0.06.
    /// </summary>
    static CollectableStar Star() { return Pickup<CollectableStar>("Star", 0.06f); }

    static GameObject Coin(string name, int value)
    {
        // Coin radius 0.015, a quarter of a star's; the two city coins get value 1 and 2.
        var coin = Pickup<CollectableCoin>(name, 0.015f, c => c.value = value);
        // The layer is looked up by name, so the project has to define a Coins layer.
        coin.gameObject.layer = LayerMask.NameToLayer("Coins");
        return coin.gameObject;
    }

    static Baloon Balloon()
    {
        var root = Go("Baloon");
        // The model hangs 0.05 above the balloon's origin.
        Go("Model", root.transform, 0f, 0.05f, 0f);
        return Prefab(Add<Baloon>(root));
    }

    static TrafficVehicle Vehicle(string name, float width, float length)
    {
        var root = Go(name);
        Add<Rigidbody>(root);
        // The box is 0.008 high centered at 0.004, so it rests on the vehicle's origin; width runs
        // along x and length along z.
        Box(root, new Vector3(0f, 0.004f, 0f), new Vector3(width, 0.008f, length));
        return Prefab(Add<TrafficVehicle>(root));
    }

    // a plane: pivots for its tricks, a small model to collide with, a spinning propeller or rotor
    static T Plane<T>(string name, int cost, string shopID, float fuelUpgradeLevel) where T : PlaneDefault
    {
        // Exact type check: only PlaneHeli itself counts as a helicopter, not a type derived from
        // it.
        bool heli = typeof(T) == typeof(PlaneHeli);
        var root = Go(name);
        // A looping 2-second engine source on the plane's root; the same source reaches the plane
        // as engineAudioSource.
        var engine = Speaker(root, "engine", 2f, true);
        // Root, NextLevelPivot, WaveFinishedPivot, Model are nested, so the two animation pivots
        // stack: turning either moves the model and everything on it.
        var nextLevelPivot = Go("NextLevelPivot", root.transform).transform;
        var wavePivot = Go("WaveFinishedPivot", nextLevelPivot).transform;
        var model = Go("Model", wavePivot);
        // A 0.03 ball on the model, not a trigger, as the plane's body for collisions.
        Ball(model, 0.03f);
        Add<MeshRenderer>(model, r => r.material = Paint(name + "-paint"));   // the shop darkens a locked plane's materials
        // The rotor sits 0.02 above the model and turns about y; the propeller sits 0.03 ahead on
        // z and turns about z.
        var spinner = Go(heli ? "Rotor" : "Propeller", model.transform, 0f, heli ? 0.02f : 0f, heli ? 0f : 0.03f);
        Add<AnimationRotate>(spinner, a => { a.vector = heli ? new Vector3(0f, 1200f, 0f) : new Vector3(0f, 0f, 900f); a.randomRotationInStartScene = true; });
        Add<ParticleSystem>(Go("Exhaust", model.transform, 0f, 0f, -0.03f));
        // Effect gives it a 1 s DestroyAfterDuration of its own.
        var explosion = Effect(name + "Explosion");   // PlaneController destroys it after 3 s anyway

        return Prefab(Add<T>(root, p =>
        {
            p.starsCost = cost;
            p.shopID = shopID;
            p.fuelUpgradeLevel = fuelUpgradeLevel;
            // The statistics' level is the float truncated to an int: 1f gives 1 and 3f gives 3,
            // while 2.5f would give 2.
            p.statistics = new BRARIVEL.Plane.PlaneStatistics { fuelUpgradeLevel = (int)fuelUpgradeLevel };
            // PlaneModel is added to the model child and assigned in the same statement.
            p.model = Add<PlaneModel>(model);
            p.explosionEffect = explosion;
            p.engineAudioSource = engine;
            p.nextLevelAnimationPivot = nextLevelPivot;
            p.waveFinishedAnimationPivot = wavePivot;
            p.flyAwayCurve = Curve();
        }));
    }

    static Building House(string name, int id, bool placeOnTop, float height, int stages)
    {
        var root = Go(name);
        // Box from y 0 to height, 0.05 by 0.05 across; Tower, for example, is 0.05 high and
        // centered at 0.025.
        Box(root, new Vector3(0f, height / 2f, 0f), new Vector3(0.05f, height, 0.05f));
        // NextBuildingPos marks the top of the box at y = height.
        var next = Go("NextBuildingPos", root.transform, 0f, height, 0f).transform;
        var upgrades = new GameObject[stages];

        // One inactive object per upgrade stage, all at the top; a stage count of 0 leaves an
        // empty array.
        for (int i = 0; i < stages; i++)
            upgrades[i] = Go("Stage" + i, root.transform, 0f, height, 0f, false);

        return Prefab(Add<Building>(root, b => { b.id = id; b.placeOnTop = placeOnTop; b.nextBuildingPos = next; b.upgradeStages = upgrades; }));
    }

    // the city grows cell by cell along a spiral around (0, 0) that stays within the traffic grid, x and z in [-3, 2],
    // then upgrades its middle
    static GameObject City()
    {
        // Crossing, road and cell are separate prefabs; CityCell receives the crossing as
        // vertPrefab, the road as edgePrefab and its own child as buildingBase.
        var vert = Go("Crossing");
        Add<CityVert>(vert);
        Engine.Prefab(vert);
        var road = Go("Road");
        Engine.Prefab(road);
        var cellRoot = Go("Cell");
        var buildingBase = Go("BuildingBase", cellRoot.transform).transform;
        var cell = Prefab(Add<CityCell>(cellRoot, c => { c.vertPrefab = vert; c.edgePrefab = road; c.buildingBase = buildingBase; }));
        // Four buildings with ids 1 to 4; the Park is flat (0.004 high), has three stages and is
        // the only one with placeOnTop false.
        Building[] buildings = { House("House", 1, true, 0.03f, 2), House("Tower", 2, true, 0.05f, 2), House("Park", 3, false, 0.004f, 3), House("Shop", 4, true, 0.025f, 2) };
        // The small coin is worth 1 and the big coin 2.
        GameObject[] coins = { Coin("CoinSmall", 1), Coin("CoinBig", 2) };

        var root = Go("City");
        var orderObject = Go("SpawnOrder", root.transform).transform;
        // Spiral has 35 cells: the 8 around (0, 0), the 16 of the next ring and 11 along the x =
        // -3 and z = -3 edges, with (0, 0) itself left out. Upgrades lists 9 cells: (0, 0) first,
        // then its 4 side neighbours, then the 4 corners.
        var order = Add<SpawnOrder>(orderObject.gameObject, o => o.sequences = new List<SpawnSequence>
        {
            Sequence("Spiral", orderObject, "1,0 1,1 0,1 -1,1 -1,0 -1,-1 0,-1 1,-1 2,-1 2,0 2,1 2,2 1,2 0,2 -1,2 -2,2 -2,1 -2,0 -2,-1 -2,-2 -1,-2 0,-2 1,-2 2,-2 -3,2 -3,1 -3,0 -3,-1 -3,-2 -3,-3 -2,-3 -1,-3 0,-3 1,-3 2,-3"),
            Sequence("Upgrades", orderObject, "0,0 1,0 0,1 -1,0 0,-1 1,1 -1,1 -1,-1 1,-1")
        });
        // City receives the SpawnOrder component and the cell, building and coin prefabs built
        // above; its root is then registered as a prefab itself.
        Add<City>(root, c => { c.cellSize = 0.08f; c.cellPrefab = cell; c.order = order; c.buildingsPrefabs = buildings; c.coinPrefabs = coins; });
        Engine.Prefab(root);
        return root;
    }

    // x,z pairs: "1,0 1,1 ..." -> a SpawnSequence of SpawnPoints
    static SpawnSequence Sequence(string name, Transform parent, string cells)
    {
        // One child object per sequence under SpawnOrder, and one SpawnPoint child per cell under
        // it, named like "Point 1,0".
        var go = Go(name, parent);
        var points = new List<SpawnPoint>();

        // Entries are split on single spaces and then on a comma; a double space yields an empty
        // entry that int.Parse rejects with a FormatException, and an entry without a comma fails
        // on c[1].
        foreach (string cell in cells.Split(' '))
        {
            string[] c = cell.Split(',');
            // x comes before the comma and z after: "2,-1" gives x = 2 and z = -1.
            points.Add(Add<SpawnPoint>(Go("Point " + cell, go.transform), p => { p.x = int.Parse(c[0]); p.z = int.Parse(c[1]); }));
        }

        // The points keep the order of the string.
        return Add<SpawnSequence>(go, s => s.points = points);
    }

    // ---- sound: every source and clip says what it is ----

    static void BuildSoundManager()
    {
        // The positional sound prefab lives at the root, outside SoundManager, with no clip;
        // SoundManager gets its AudioSource as positionalSoundPrefab.
        var root = Go("SoundManager");
        var positional = Go("PositionalSound");
        var positionalSound = Speaker(positional, null);
        Engine.Prefab(positional);
        // Every source is a child of SoundManager; playOnAwake is the test clip == "menu-music",
        // so only the menu music plays on awake.
        Func<string, string, float, bool, AudioSource> source = (name, clip, seconds, loop) => Speaker(Go(name, root.transform), clip, seconds, loop, clip == "menu-music");

        Add<SoundManager>(root, s =>
        {
            s.positionalSoundPrefab = positionalSound;
            s.planeEngineSource = source("EngineSource", "engine", 2f, true);
            s.levelFinishedSource = source("LevelFinishedSource", "level-finished", 2f, false);
            // The three music sources get looping 120 s clips of 5292000 samples each.
            s.musicSourceMenu = source("MenuMusic", "menu-music", 120f, true);
            s.musicSourceGameplay = source("GameplayMusic", "gameplay-music", 120f, true);
            s.musicCityPreview = source("CityMusic", "city-music", 120f, true);
            s.incomeReadySource = source("IncomeReadySource", "income-ready", 1f, false);
            // setsSource is the only named source with no clip; the sound sets below carry theirs
            // as 1-second clips.
            s.setsSource = source("SetsSource", null, 1f, false);
            // Bare clips rather than sources: 0.5 s, 2 s and 2 s, i.e. 22050, 88200 and 88200
            // samples.
            s.starCollectedClip = Clip("star-collected", 0.5f);
            s.planeExplosionClip = Clip("plane-explosion", 2f);
            s.engineClip = Clip("engine", 2f);
            s.soundSets = new[]
            {
                Set("WaveFinished", "wave-finished-chime-1", "wave-finished-chime-2"),
                Set("CoinWaveFinished", "coin-wave-finished"),
                Set("PlaneExploded", "plane-exploded-debris-1", "plane-exploded-debris-2"),
                Set("CameraShutter", "camera-shutter")
            };
        });
    }

    /// <summary>
    /// Each clip name becomes its own 1-second clip, in order; a set given no names gets an empty
    /// array.
    /// </summary>
    static SoundSet Set(string name, params string[] clips) { return new SoundSet { name = name, clips = Array.ConvertAll(clips, c => Clip(c)) }; }

    // ---- UI: every Text's object is named for what it shows ----

    static MenuUI BuildMenu(Transform canvas)
    {
        // Widgets default to hidden, so the logo, total stars, settings, play and shop buttons all
        // start inactive; the population and city button under the logo are active but appear only
        // once the logo does.
        var root = Ui("MenuUI", canvas).transform;
        var logo = Widget<SlideableWidget>("Logo", root, "ARCade Plane");
        // valueText is the widget's own label, found by GetComponent after Widget has added it.
        Widget<CityPopulationWidget>("CityPopulation", logo.transform, "0", true, w => w.valueText = w.GetComponent<Text>());
        // The city button's marker is an inactive UI child with no text.
        var city = Widget<CityButton>("CityButton", logo.transform, "CITY", true, w => w.marker = Ui("CityMarker", w.transform, false));
        var chooser = Ui("GameModeChooserWindow", root, false);
        var arMode = Label("ARModeButton", chooser.transform, "AR");
        var localMode = Label("LocalModeButton", chooser.transform, "LOCAL");
        var noCamera = Ui("NoCameraPermissionPanel", root, false);
        Label(noCamera, "Allow camera access in Settings to play in AR");
        // NoCameraPermissionPanel is added to the panel inside the call, and its settings method
        // is registered for the SETTINGS label.
        OnClick(Label("NoCameraSettingsButton", noCamera.transform, "SETTINGS"), Add<NoCameraPermissionPanel>(noCamera).OnSettingsButtonClicked);
        Add<DisableIfHasCameraPermission>(noCamera);

        // The city and mode buttons are registered inside the setter because their handlers are
        // MenuUI's own methods, which need m to exist.
        return Add<MenuUI>(root.gameObject, m =>
        {
            OnClick(city, m.OnCityButtonClicked);
            OnClick(arMode, m.OnStartARGameModeClicked);
            OnClick(localMode, m.OnStartLocalGameModeClicked);
            // TotalStars is created and assigned first, so its click handler below can be taken
            // from m.totalStarsWidget.
            m.totalStarsWidget = Widget<TotalStarsWidget>("TotalStars", root, "0", false, w => w.valueText = w.GetComponent<Text>());
            m.settingsButton = Widget<SlideableWidget>("SettingsButton", root, "SETTINGS");
            m.playButton = Widget<SlideableWidget>("PlayButton", root, "PLAY");
            // The shop marker is a hidden UI child whose Text reads NEW.
            m.shopButton = Widget<ShopButton>("ShopButton", root, "SHOP", false, w => w.marker = Label(Ui("ShopMarker", w.transform, false), "NEW").gameObject);
            m.logo = logo;
            m.noCameraPermission = noCamera;
            m.gameModeChooser = Add<GameModeChooserWindow>(chooser);
            m.cameraTranslationCurve = Curve();
            // The plane shop is built under the menu root and comes back already wired.
            m.planeShop = BuildPlaneShop(root);
            OnClick(m.totalStarsWidget, m.totalStarsWidget.OnButtonClicked);
            OnClick(m.playButton, m.OnPlayButtonClicked);
            OnClick(m.shopButton, m.OnShopButtonClicked);
        });
    }

    static PlaneShop BuildPlaneShop(Transform parent)
    {
        // The shop root starts inactive, and its return and buy buttons start hidden within it.
        var root = Ui("PlaneShop", parent, false).transform;
        var indicator = Label("SelectionIndicator", root, "");
        var prev = Label("PrevPlaneButton", root, "<");
        var next = Label("NextPlaneButton", root, ">");
        var statistics = Ui("PlaneStatistics", root).transform;
        var planeName = Label("PlaneName", statistics, "");
        // Five fuel dots, FuelDot0 to FuelDot4, in the statistics panel.
        var dots = new Image[5];

        for (int i = 0; i < dots.Length; i++)
            dots[i] = Picture("FuelDot" + i, statistics);

        return Add<PlaneShop>(root.gameObject, s =>
        {
            s.selectionIndicatorText = indicator;
            OnClick(prev, s.OnSelectPrevPlaneButtonClicked);
            OnClick(next, s.OnSelectNextPlaneButtonClicked);
            s.planeStatistics = Add<PlaneStatisticsWidget>(statistics.gameObject, w => { w.planeNameText = planeName; w.dots = dots; });
            s.returnButton = Widget<SlideableWidget>("ShopReturnButton", root, "BACK");
            s.planeLockedMaterial = Paint("plane-locked");
            // The buy button has no label of its own; its text sits on the BuyState and OwnedState
            // children, both inactive, and the PLAY label under OwnedState is wired to the shop's
            // play handler.
            s.buyButton = Widget<ShopPlaneBuyButton>("BuyButton", root, null, false, b =>
            {
                b.lockedMarker = Label(Ui("LockedMarker", b.transform, false), "LOCKED").gameObject;
                b.stateLockedObject = Ui("BuyState", b.transform, false);
                Label("BuyLabel", b.stateLockedObject.transform, "BUY");
                b.costText = Label("PlaneCost", b.stateLockedObject.transform, "");
                b.stateUnlockedObject = Ui("OwnedState", b.transform, false);
                OnClick(Label("PlayPlaneButton", b.stateUnlockedObject.transform, "PLAY"), s.OnPlayButtonClicked);
            });
            // Registered after the setter has created both widgets, each keyed by its widget's
            // object.
            OnClick(s.buyButton, s.OnBuyButtonClicked);
            OnClick(s.returnButton, s.OnReturnButtonClicked);
        });
    }

    static GameplayUI BuildGameplayUI(Transform canvas)
    {
        var root = Ui("GameplayUI", canvas);
        var t = root.transform;
        ((RectTransform)t).sizeDelta = new Vector2(Screen.width, Screen.height);   // popups place themselves in it
        // Every widget here starts hidden; CurrentLevel and StarStatus keep their Text on the
        // widget object, which GameplayUI reads back below.
        var level = Widget<SlideableWidget>("CurrentLevel", t, "LvL 1");
        var stars = Widget<SlideableWidget>("StarStatus", t, "0/0");
        var pauseButton = Widget<SlideableWidget>("PauseButton", t, "II");
        var controls = Widget<SlideableWidget>("Controls", t, "HOLD TO DIVE");
        // FuelFill is 40 by 400, a tall bar; the overlay is a second image under the same widget.
        var fuel = Widget<FuelBar>("FuelBar", t, null, false, f => { f.fill = Fill("FuelFill", f.transform, 40f, 400f); f.fillOverlay = Picture("FuelOverlay", f.transform); });
        var lowFuel = Widget<LowFuelWidget>("LowFuel", t, null, false, w =>
        {
            w.text = Label("LowFuelText", w.transform, "LOW FUEL!");
            w.icon = Picture("LowFuelIcon", w.transform);
            // The alarm loops and plays on awake, so enabling the component is enough to start it.
            w.alarm = Speaker(w.gameObject, "low-fuel-alarm", 1f, true, true);
            w.alarm.enabled = false;   // LowFuelWidget enables it, which plays it
        });
        // All three indicators are hidden widgets whose text field is their own label; TapOnStars
        // and TimesUp carry fixed text, NewLevelIndicator starts empty.
        Func<string, float, string, NewLevelIndicator> indicator = (name, y, text) => Widget<NewLevelIndicator>(name, t, text, false, w => w.text = w.GetComponent<Text>());
        NewLevelIndicator newLevel = indicator("NewLevelIndicator", 400f, ""), tapOnStars = indicator("TapOnStars", 250f, "TAP ON STARS!"), timesUp = indicator("TimesUp", 250f, "TIME'S UP!");
        var minigameBar = Widget<ProgressBar>("MinigameBar", t, null, false, p => p.fill = Fill("MinigameFill", p.transform, 500f, 40f));
        // The income widget is itself a button, with a population label, a fill image and a READY
        // glow as its one overlay object.
        var income = Widget<NewIncomeWidget>("IncomeTimer", t, null, false, w =>
        {
            OnClick(w, w.OnButtonClicked);
            w.text = Label("IncomePopulation", w.transform, "0");
            w.fill = Picture("IncomeFill", w.transform);
            w.overlayObjects = new MonoBehaviour[] { Label("IncomeReadyGlow", w.transform, "READY") };
        });

        // The popup prefab is UI at the root, not under the canvas; DestroyAfterDuration removes
        // each copy after 1.5 s, and its value label starts at +0.
        var popup = Ui("PopulationPopup");
        Add<DestroyAfterDuration>(popup, d => d.duration = 1.5f);   // in Unity its animation ends calling DestroyMe
        var popupPrefab = Prefab(Add<CityPopulationIncreasePopup>(popup, p => p.valueText = Label(popup, "+0")));

        // The showcase panel is active while its buttons and city statistics start hidden; the
        // three counts are Text children of the statistics widget.
        var showcase = Ui("ShowcasePanel", t).transform;
        var showcasePanel = Add<ShowcasePanel>(showcase.gameObject, s =>
        {
            s.returnButton = Widget<SlideableWidget>("ShowcaseReturnButton", showcase, "BACK");
            s.playButton = Widget<SlideableWidget>("ShowcasePlayButton", showcase, "PLAY");
            s.screenshotButton = Widget<SlideableWidget>("ScreenshotButton", showcase, "PHOTO");
            s.cityStatistics = Widget<SlideableWidget>("CityStatistics", showcase);
            s.buildingCounts = Label("Buildings", s.cityStatistics.transform, "0");
            s.populationCount = Label("Population", s.cityStatistics.transform, "0");
            s.carsCount = Label("Cars", s.cityStatistics.transform, "0");
            OnClick(s.returnButton, s.OnReturnButtonClicked);
            OnClick(s.playButton, s.OnPlayButtonClicked);
            OnClick(s.screenshotButton, s.OnScreenshotButtonClicked);
        });

        // The revive panel starts inactive; inside it the timer and default buttons are shown and
        // the unlimited buttons hidden, so activating the panel shows the default set.
        var revive = Ui("RevivePanel", t, false).transform;
        Label("ReviveTitle", revive, "CONTINUE?");
        var revivePanel = Add<RevivePanel>(revive.gameObject, r =>
        {
            r.starsCostText = Label("ReviveCost", revive, "0");
            r.progressBar = Widget<ProgressBar>("ReviveTimer", revive, null, true, p => p.fill = Fill("ReviveTimerFill", p.transform, 500f, 30f));
            r.buttonsDefault = Widget<SlideableWidget>("ReviveButtons", revive, null, true);
            OnClick(Label("ContinueForStarsButton", r.buttonsDefault.transform, "CONTINUE"), r.OnContinueForStarsButtonClicked);
            OnClick(Label("ContinueForVideoButton", r.buttonsDefault.transform, "WATCH VIDEO"), r.OnContinueForVideoButtonClicked);
            OnClick(Label("NoThanksButton", r.buttonsDefault.transform, "NO, THANKS"), r.OnNoButtonClicked);
            r.buttonsUnlimited = Widget<SlideableWidget>("ReviveButtonsUnlimited", revive);
            OnClick(Label("ContinueButton", r.buttonsUnlimited.transform, "CONTINUE"), r.OnYesButtonClicked);
            r.unlimitedContinuesButton = Label("UnlimitedContinuesButton", revive, "UNLIMITED CONTINUES").gameObject;
            // Passed as a transform, but OnClick keys by the component's GameObject, so the entry
            // is the UnlimitedContinuesButton object.
            OnClick(r.unlimitedContinuesButton.transform, r.OnUnlimitedContinuesButtonClicked);
            r.unlimitedRevives = Add<PurchaseableItem>(Ui("UnlimitedRevives", revive), p => { p.starsCost = 0; p.shopID = "unlimited_revives"; });
        });

        var over = Ui("GameOverPanel", t, false).transform;
        Label("GameOverTitle", over, "GAME OVER");
        var gameOver = Add<GameOverPanel>(over.gameObject, o =>
        {
            o.levelText = Label("GameOverLevel", over, "");
            o.currentStarsText = Label("GameOverStars", over, "");
            o.totalStarsText = Label("GameOverTotalStars", over, "");
        });
        // Wired after the panel's AddComponent because these handlers belong to gameOver.
        OnClick(Label("RestartButton", over, "RESTART"), gameOver.OnRestartButtonClicked);
        OnClick(Label("HomeButton", over, "HOME"), gameOver.OnHomeButtonClicked);
        OnClick(Label("GameOverCityButton", over, "CITY"), gameOver.OnCityButtonClicked);

        var pause = Ui("PausePanel", t, false).transform;
        var pausePanel = Add<PausePanel>(pause.gameObject, p => p.shade = Picture("Shade", pause));
        Label("PausedTitle", pause, "PAUSED");
        OnClick(Label("ResumeButton", pause, "RESUME"), pausePanel.OnReturnButtonClicked);
        OnClick(Label("PauseHomeButton", pause, "HOME"), pausePanel.OnHomeButtonClicked);
        // The pause button opens the panel directly rather than through a PausePanel method.
        OnClick(pauseButton, () => pause.gameObject.SetActive(true));

        // Both tutorials start inactive with their instructions as Text children.
        var navigation = Ui("TutorialPlaneNavigation", t, false);
        Label("TutorialNavigationText", navigation.transform, "TAP AND HOLD TO DIVE, RELEASE TO CLIMB");
        var collection = Ui("TutorialStarsCollection", t, false);
        Label("TutorialCollectionText", collection.transform, "TAP THE COINS ABOVE YOUR CITY");

        return Add<GameplayUI>(root, g =>
        {
            // Widgets that carry both a Text and a SlideableWidget go in twice, as text and as the
            // animated widget; the fuel bar likewise fills both fuelBar and fuelBarAnim.
            g.currentLevelText = level.GetComponent<Text>();
            g.currentLevelAnim = level;
            g.starStatusText = stars.GetComponent<Text>();
            g.currentStarsAnim = stars;
            g.pauseButtonAnim = pauseButton;
            g.controllsAnim = controls;
            g.fuelBar = fuel;
            g.fuelBarAnim = fuel;
            g.lowFuel = lowFuel;
            g.newLevelIndicator = newLevel;
            g.tapOnStars = tapOnStars;
            g.timesUp = timesUp;
            g.minigameBar = minigameBar;
            g.incomeTimerWidget = income;
            g.populationPopupPrefab = popupPrefab;
            g.showcasePanel = showcasePanel;
            g.revivePanel = revivePanel;
            g.gameOverPanel = gameOver;
            g.pausePanel = pausePanel;
            g.tutorialPlaneNavigation = Add<TutorialPlaneNavigation>(navigation);
            g.tutorialStarsCollection = Add<TutorialStarsCollection>(collection);
        });
    }

    static GameUI BuildGameUI(Transform canvas)
    {
        var root = Ui("GameUI", canvas);
        // The settings panel starts inactive under GameUI.
        var panel = Ui("SettingsPanel", root.transform, false).transform;
        Label("SettingsTitle", panel, "SETTINGS");

        return Add<GameUI>(root, g =>
        {
            g.settingsPanel = Add<SettingsPanel>(panel.gameObject, s =>
            {
                s.restorePurchasesButton = Label("RestorePurchasesButton", panel, "RESTORE PURCHASES").gameObject;
                // Each toggle is a labelled button with an inactive X mark as its child; the panel
                // keeps the marks, and the handlers are keyed by their parents, the SOUND and
                // MUSIC buttons.
                s.sfxButtonX = Label(Ui("SfxOffMark", Label("SfxButton", panel, "SOUND").transform, false), "X").gameObject;
                s.musicButtonX = Label(Ui("MusicOffMark", Label("MusicButton", panel, "MUSIC").transform, false), "X").gameObject;
                // LevelSelector is active within the panel and holds the selected level text and
                // the two arrow buttons.
                s.levelSelectorWidget = Ui("LevelSelector", panel);
                s.selectedLevelText = Label("SelectedLevel", s.levelSelectorWidget.transform, "LvL 1");
                OnClick(s.restorePurchasesButton.transform, s.OnRestorePurchasesButtonClicked);
                OnClick(s.sfxButtonX.transform.parent, s.OnSFXButtonClicked);
                OnClick(s.musicButtonX.transform.parent, s.OnMusicButtonClicked);
                OnClick(Label("PrevLevelButton", s.levelSelectorWidget.transform, "<"), s.OnSelectPreviousLevelButtonClicked);
                OnClick(Label("NextLevelButton", s.levelSelectorWidget.transform, ">"), s.OnSelectNextLeveButtonClicked);
                OnClick(Label("SettingsReturnButton", panel, "BACK"), s.OnReturnButtonClicked);
            });
            // NoAdsButton starts hidden with one highlight Image as its behaviour list; its click
            // handler is its own method.
            g.noAdsButton = Widget<NoAdsButton>("NoAdsButton", root.transform, "NO ADS", false, n => n.beaviours = new MonoBehaviour[] { Picture("NoAdsHighlight", n.transform) });
            OnClick(g.noAdsButton, g.noAdsButton.OnButtonClicked);
        });
    }

    // ---- ARTest: tap the floor to place tester pawns, tap a pawn to select it ----

    static void BuildARTest()
    {
        // The camera stands 2 above the origin; the rotation CameraAt gives it is replaced on the
        // next line.
        var camera = CameraAt("MainCamera", null, new Vector3(0f, 2f, 0f), new Vector3(0f, 0f, 0.01f), true, "MainCamera");
        camera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);   // straight down at the floor
        // ARTest's AR manager drives the scene's only camera, which is also its main camera.
        Add<UnityARCameraManager>(Go("ARCameraManager"), m => m.arCamera = camera);
        Add<Light>(Go("DirectionalLight"));
        EventSystemObject();

        // The mask shifts 1 by the Pawns layer's index, so layer 8 would give 256, a mask matching
        // only that layer.
        int pawnLayer = LayerMask.NameToLayer("Pawns");
        var pawn = Go("TesterPawn");
        pawn.layer = pawnLayer;
        // A 0.1 cube resting on the pawn's origin, on the Pawns layer, so the placer's mask
        // matches it.
        Box(pawn, new Vector3(0f, 0.05f, 0f), new Vector3(0.1f, 0.1f, 0.1f));
        var pawnRenderer = Add<MeshRenderer>(pawn, r => r.material = Paint("tester-pawn"));
        var pawnPrefab = Prefab(Add<TesterPawn>(pawn, p => p.meshRenderer = pawnRenderer));
        var placer = Go("ObjectPlacer");
        var lazor = Go("Lazor", placer.transform).transform;
        // The placer gets the pawn prefab, the Pawns mask and its own Lazor child.
        Add<ObjectPlacer>(placer, o => { o.testerPawnPrefab = pawnPrefab; o.layerMask = 1 << pawnLayer; o.lazor = lazor; });

        var canvas = CanvasRoot("Canvas").transform;
        // ConsoleText sits inside ConsoleScroll, and the ScrollRect on that object goes to the
        // console together with the text.
        var scroller = Ui("ConsoleScroll", canvas);
        var consoleText = Label("ConsoleText", scroller.transform, "");
        var scroll = Add<ScrollRect>(scroller);
        Add<BRARIVEL.Console>(Ui("Console", canvas), c => { c.scroller = scroll; c.consoleText = consoleText; });
    }
}
