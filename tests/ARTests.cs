/*
 * Drives the game through the Game harness with scripted commands ("click", "tap", "wait",
 * "screen") and checks state through scene objects, printed screen lines and Game.Output. Each
 * test begins with a fresh Game.Start, so it does not depend on what earlier tests left in the
 * scene. Some tests change statics that the game reads: Application.grantCameraOnRequest,
 * Application.cameraAnswerDelay and Graphics.activeTier. These tests put the value back in a
 * finally block, because a static keeps its value after the test ends and would change every later
 * start.
 */
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.XR.iOS;
using UnityStandardAssets.ImageEffects;
using Xunit;

namespace Tests;

// AR mode and its camera permission, the AR test scene, the debug canvas, graphics tiers and scene helpers.
public class ARTests
{
    static GameObject Panel { get { return MenuUI.self.noCameraPermission; } }
    /// <summary>
    /// The first test shows that a fresh Game.Start leaves this false, while Game.Start(keepData:
    /// true) keeps a grant that was given earlier.
    /// </summary>
    static bool Authorized { get { return Application.HasUserAuthorization(UserAuthorization.WebCam); } }

    [Fact]
    public void ARModeAsksForTheCameraThenATapOnTheFloorStartsTheLevelThere()
    {
        Game.Start();
        var plane = Game.Find("PlaneContainer").transform.GetChild(0);
        // The plane's z is noted before AR mode starts, so the test can later check that the plane
        // moved forward by more than 0.1.
        float z = plane.position.z;
        Assert.False(Authorized);

        // Three seconds is enough for the permission request, the grant and the AR camera start-up
        // to finish before the checks below.
        Game.Do("click MenuUI.OnStartARGameModeClicked", "wait 3");
        var arCamera = UnityARCameraManager.GetCamera();
        Assert.True(Authorized);
        Assert.True(plane.position.z > z + 0.1f);
        Assert.True(Game.Shown(arCamera) && Game.Shown(Game.Manager.calibrationManager));
        Assert.False(Panel.activeInHierarchy);

        ARHitTestResult hit;
        // The hit test and the tap that follows use the same screen point, 540 700. So the
        // generated level must sit within 1e-4 of that hit's world position.
        Assert.True(ARHelper.GetWorldHitResult(new Vector3(540f, 700f, 0f), out hit));
        var screen = Game.Printed("tap 540 700", "wait 1", "screen");
        var level = Game.Manager.levelGenerator.transform;
        Assert.True(Vector3.Distance(UnityARMatrixOps.GetPosition(hit.worldTransform), level.position) < 1e-4f);
        // In AR the level is shown at a scale of 0.05, which the test checks to four decimals.
        Assert.Equal(0.05f, level.localScale.x, 4);
        Assert.True(Game.Shown(Game.Manager.player) && !Game.Shown(Game.Manager.calibrationManager));
        Assert.Contains("StarStatus: 0/1", screen);

        Game.Do("click GameplayUI.OnHomeButtonClicked", "wait 1");
        Assert.False(Game.Shown(arCamera));

        // a restart: the device remembers the granted camera, so AR mode starts at once
        Game.Start(keepData: true);
        // After the restart there is no permission prompt, so the AR camera is shown straight
        // after the click and the panel stays hidden.
        Game.Do("click MenuUI.OnStartARGameModeClicked", "wait 3");
        Assert.True(Game.Shown(UnityARCameraManager.GetCamera()));
        Assert.False(Panel.activeInHierarchy);
    }

    [Fact]
    public void DeniedCameraOpensTheNoCameraPanelWhoseButtonOpensTheAppSettings()
    {
        // The stubbed Application denies the camera request from here until the finally block sets
        // it back.
        Application.grantCameraOnRequest = false;
        try
        {
            Game.Start();
            Game.Do("click MenuUI.OnStartARGameModeClicked", "wait 2");
            Assert.True(Panel.activeInHierarchy);
            Assert.False(Game.Shown(UnityARCameraManager.GetCamera()) || Game.Shown(Game.Manager.calibrationManager));

            Game.Do("click NoCameraPermissionPanel.OnSettingsButtonClicked");
            // SpinUntil polls the output for up to 2000 ms instead of checking once, so the
            // OpenURL line may be printed after the click command has returned.
            Assert.True(SpinWait.SpinUntil(() => Game.Output.ToArray().Contains("OpenURL: app-settings:com.brarivel.arplane"), 2000));

            // asked once: a second try only shows the panel again
            Panel.SetActive(false);
            // The panel is hidden by hand first, so finding it active again proves that this
            // second click opened it.
            Game.Do("click MenuUI.OnStartARGameModeClicked", "wait 1");
            Assert.True(Panel.activeInHierarchy && !Game.Shown(UnityARCameraManager.GetCamera()));
        }
        finally
        {
            Application.grantCameraOnRequest = true;
        }
    }

    [Fact]
    public void AnAnswerAfterTheWaitOpensThePanelThenTheGrantHidesIt()
    {
        // The camera answer arrives 2 s after the request. At 0.5 s there is no panel yet. By 1.2
        // s the panel is open and there is still no grant. At 2.2 s the grant has come and has
        // hidden the panel. A new click after that goes on to calibration.
        Application.cameraAnswerDelay = 2f;
        try
        {
            Game.Start();
            Game.Do("click MenuUI.OnStartARGameModeClicked", "wait 0.5");
            Assert.False(Panel.activeInHierarchy);
            Game.Do("wait 0.7");
            Assert.True(Panel.activeInHierarchy && !Authorized);
            Game.Do("wait 1");
            Assert.True(Authorized);
            Assert.False(Panel.activeInHierarchy);
            Game.Do("click MenuUI.OnStartARGameModeClicked", "wait 3");
            Assert.True(Game.Shown(Game.Manager.calibrationManager));
        }
        finally
        {
            Application.cameraAnswerDelay = 0f;
        }
    }

    [Fact]
    public void ARTestSceneTapPlacesPawnsOnTheFloorAndSelectsThem()
    {
        Game.Start("ARTest");
        var console = Game.Find("ConsoleText").GetComponent<UnityEngine.UI.Text>();
        // Two taps at different points each place a pawn. Each tap logs one "GetWorldHitResult:
        // floor" line, and every pawn stands at y = 0.
        Game.Do("tap 540 960", "tap 800 1200");
        var pawns = Object.FindObjectsOfType<TesterPawn>();
        Assert.Equal(2, pawns.Length);
        Assert.All(pawns, p => Assert.Equal(0f, p.transform.position.y, 4));
        Assert.Equal(2, console.text.Split('\n').Count(l => l == "GetWorldHitResult: floor"));

        // The pawn nearest the world origin is taken to be the one placed by the 540 960 tap.
        // Tapping that point again must select this pawn instead of placing a third one.
        var first = pawns.OrderBy(p => p.transform.position.magnitude).First();
        var other = pawns.Single(p => p != first);
        Game.Do("tap 540 960");
        Assert.Equal(2, Object.FindObjectsOfType<TesterPawn>().Length);
        Assert.Contains("HitObject: " + first.name, console.text);
        Assert.Equal(first.activeColor, first.meshRenderer.material.color);
        Assert.Equal(other.notActiveColor, other.meshRenderer.material.color);

        // "Inactive" turns every pawn to its inactive colour. "Active" then gives the active
        // colour to exactly one pawn.
        Game.Do("click Inactive");
        Assert.All(pawns, p => Assert.Equal(p.notActiveColor, p.meshRenderer.material.color));
        Game.Do("click Active");
        Assert.Single(pawns, p => p.meshRenderer.material.color == p.activeColor);
    }

    [Fact]
    public void DebugCanvasButtonHidesAndShowsTheUI()
    {
        Game.Start();
        var shown = Game.Printed("screen");
        Assert.Contains("PlayButton: PLAY", shown);

        // While hidden, the screen lists only the debug button itself. A second tap must bring
        // back exactly the listing first recorded in shown.
        Assert.Equal(new[] { "HideElementsButton: DEBUG" }, Game.Printed("tap HideElementsButton", "screen"));
        Assert.False(MenuUI.self.playButton.GetComponent<UnityEngine.UI.Text>().enabled);
        Assert.False(GameplayUI.self.fuelBar.fill.GetComponent<UnityEngine.UI.Image>().enabled);
        Assert.Equal(shown, Game.Printed("tap HideElementsButton", "screen"));
    }

    [Fact]
    public void LowerTiersDropMaterialsShadowsAndPostEffects()
    {
        try
        {
            // The game is restarted for each tier, because the tier in force when the game starts
            // decides the terrain material, shadows and post effects.
            foreach (var tier in new[] { GraphicsTier.Tier1, GraphicsTier.Tier2, GraphicsTier.Tier3 })
            {
                Graphics.activeTier = tier;
                Game.Start();
                var material = Game.Find("Terrain").GetComponent<MeshRenderer>().materials[0].name;
                // Only Tier1 uses the low terrain material and turns off the light's shadows, and
                // only Tier3 keeps the camera's post effect enabled.
                Assert.Equal(tier == GraphicsTier.Tier1, material == "terrain-low");
                Assert.Equal(tier == GraphicsTier.Tier1, Game.Find("DirectionalLight").GetComponent<Light>().shadows == LightShadows.None);
                Assert.Equal(tier == GraphicsTier.Tier3, Game.Find("MainCamera").GetComponent<PostEffectsBase>().enabled);
            }
        }
        finally
        {
            // Tier3 is put back after the loop, so later tests get the full effects whatever tier
            // the loop ended on.
            Graphics.activeTier = GraphicsTier.Tier3;
        }
    }

    [Fact]
    public void HelpersActEachFrameAndTheStarsEffectGoesAfterItsTime()
    {
        Game.Start();
        var sun = Game.Find("DirectionalLight").transform;
        // The sun is reset to identity first, so the check below proves that something rotated it
        // to Euler(50, -30, 0) during the wait.
        sun.rotation = Quaternion.identity;
        var propeller = Object.FindObjectOfType<AnimationRotate>().transform;
        var spin = propeller.localRotation;
        var level = Game.Manager.levelGenerator.transform;
        // The level is moved off the origin, so a shadow distance of twice the camera-to-level
        // distance can only match if it was measured again after the move.
        level.position = new Vector3(1f, 0f, 1f);
        var follower = Game.Find("AudioListenerFollower").transform;
        var before = follower.position;
        var colours = Object.FindObjectOfType<MstMeshVertexColorsChange>().meshColors;
        var oldColours = colours.ToList();

        Game.Do("wait 0.1", "click MstMeshVertexColorsChange.RandomizeMeshColors");
        Assert.True(Quaternion.Angle(Quaternion.Euler(50f, -30f, 0f), sun.rotation) < 0.01f);
        Assert.True(Quaternion.Angle(spin, propeller.localRotation) > 1f);
        Assert.Equal(2f * Vector3.Distance(Game.Find("MainCamera").transform.position, level.position), QualitySettings.shadowDistance, 3);
        Assert.True(Vector3.Distance(before, follower.position) > 0.01f);
        Assert.True(Vector3.Distance(Game.Find("LocalModeCamera").transform.position, follower.position) < 1e-4f);
        // Every vertex colour must differ from its value before the randomize call; a single
        // unchanged colour fails the test.
        Assert.All(oldColours.Select((c, i) => c != colours[i]), Assert.True);

        Game.Play();
        var star = Object.FindObjectOfType<CollectableStar>();
        // Moving the star onto the plane's model makes the plane collect it within one short wait.
        // The spawned effect must be gone after one more second.
        star.transform.position = Game.Manager.player.plane.model.transform.position;
        Game.Do("wait 0.1");
        Assert.Contains("♪ star-collected", Game.Output);
        Assert.NotNull(Game.Find("StarCollectedEffect(Clone)"));
        Game.Do("wait 1");
        Assert.Null(Game.Find("StarCollectedEffect(Clone)"));
    }
}
