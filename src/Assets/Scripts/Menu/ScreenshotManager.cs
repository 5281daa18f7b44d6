/*
 * Takes an in-game photo without the on-screen UI and with a shutter flash. TakeScreenshot starts
 * ScreenshotCoordinator, which records and hides every currently enabled Image and Text under
 * renderersRoot and shows the shutter canvas. It then asks the Screenshot plugin to save, and
 * waits for the saved event or a timeout. After that it plays the shutter sound and fade, slides
 * the logos out and restores the hidden UI. The static isTakingScreenshot flag is set for the
 * whole sequence.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ScreenshotManager : Singleton<ScreenshotManager>
{
    [Header("References")]
    public Canvas canvas;
    public UnityEngine.UI.Image shutter;
    public Transform[] renderersRoot;
    public SlideableWidget[] logos;

    /// <summary>
    /// Holds only the UI elements this class turned off, so EnableRenderers re-enables exactly
    /// those and leaves already hidden ones hidden.
    /// </summary>
    private HashSet<MonoBehaviour> renderers = new HashSet<MonoBehaviour>();

    [Header("Options")]
    public string albumName = "ARCade Plane";
    public string fileFormat = "jpeg";
    public float photoTimeout = 2f;

    [Header("Animations")]
    public AnimationCurve shutterCurve = AnimationCurve.EaseInOut(0f,0f,1f,1f);
    public float shutterDuration = 0.1f;

    private bool photoSaved = false;

    void OnEnable()
    {
        // Handlers are added on enable and removed on disable, so the static plugin events only
        // call this manager while it is enabled.
        Screenshot.ScreenshotManager.OnScreenshotTaken += ScreenshotTaken;
        Screenshot.ScreenshotManager.OnScreenshotSaved += ScreenshotSaved;

        UpdateRenderers();
    }

    void OnDisable()
    {
        Screenshot.ScreenshotManager.OnScreenshotTaken -= ScreenshotTaken;
        Screenshot.ScreenshotManager.OnScreenshotSaved -= ScreenshotSaved;
    }

    void UpdateRenderers()
    {
        renderers.Clear();

        foreach(Transform t in renderersRoot)
        {
            UnityEngine.UI.Image[] images = t.GetComponentsInChildren<UnityEngine.UI.Image>();
            Text[] texts = t.GetComponentsInChildren<Text>();

            foreach(Image i in images)
            {
                if(i.enabled)
                    renderers.Add(i);
            }

            foreach (Text i in texts)
            {
                if (i.enabled)
                    renderers.Add(i);
            }
        }
    }

    void SlideOutLogos()
    {
        foreach(SlideableWidget s in logos)
        {
            s.SlideOut(false);
        }
    }

    void ScreenshotTaken(Texture2D image)
    {
        print("=================================" + 
              "\nScreenshot taken: " + image + 
              "\n=================================");
    }

    void ScreenshotSaved(string path)
    {
        print("=================================" + "\n" +
            "Screenshot finished saving to " + path + "\n" +
            "=================================");

        // Releases the wait in ScreenshotCoordinator.
        photoSaved = true;
    }

    IEnumerator Shutter(float duration)
    {
        float time = 0f;

        Color startColor = Color.white;
        Color endColor = new Color(1f, 1f, 1f, 0f);

        // MoveTowards clamps time at duration, so the last frame evaluates the curve at exactly 1
        // and the shutter ends fully transparent.
        while (time < duration)
        {
            time = Mathf.MoveTowards(time, duration, Time.deltaTime);
            shutter.color = Color.Lerp(startColor, endColor, shutterCurve.Evaluate(time / duration));
            yield return null;
        }

        yield return new WaitForSeconds(duration);

        while (time < duration)
        {
            time = Mathf.MoveTowards(time, 0, Time.deltaTime);
            shutter.color = Color.Lerp(startColor, endColor, shutterCurve.Evaluate(time / duration));
            yield return null;
        }
    }

    public static bool isTakingScreenshot = false;

    IEnumerator ScreenshotCoordinator()
    {
        isTakingScreenshot = true;
        shutter.color = new Color(1f, 1f, 1f, 0f);
        UpdateRenderers();
        DisableRenderers();
        canvas.gameObject.SetActive(true);

        // The 0.3 second wait lets frames render with the UI hidden before the capture is
        // requested.
        yield return new WaitForSeconds(0.3f);

        System.DateTime date = System.DateTime.Now;

        // save the screenshot to the album specified
        Screenshot.ScreenshotManager.SaveScreenshot("ARcadePlane " + date.ToLongTimeString(), albumName, fileFormat);

        // we might at certain timeout if it doesn't work.
        float timeoutTime = Time.time + photoTimeout;
        yield return new WaitWhile(() => !photoSaved && Time.time < timeoutTime);

        SoundManager.PlaySoundRandomVariation("CameraShutter");
        yield return StartCoroutine(Shutter(shutterDuration));

        // photo taking is done
        SlideOutLogos();

        yield return new WaitForSeconds(0.25f);

        EnableRenderers();
        canvas.gameObject.SetActive(false);

        isTakingScreenshot = false;
    }

    void DisableRenderers()
    {
        foreach(MonoBehaviour renderer in renderers)
        {
            renderer.enabled = false;
        }
    }

    void EnableRenderers()
    {
        foreach (MonoBehaviour renderer in renderers)
        {
            renderer.enabled = true;
        }
    }

    public static void TakeScreenshot()
    {
        // An interrupted run never reaches EnableRenderers, so the hidden UI is restored first;
        // otherwise the next UpdateRenderers would skip those disabled elements and they would
        // stay hidden.
        if (isTakingScreenshot)
            Singleton<ScreenshotManager>.self.EnableRenderers();
        Singleton<ScreenshotManager>.self.StopAllCoroutines();
        // Cleared so that a save event from an earlier run cannot end the new run's wait early.
        Singleton<ScreenshotManager>.self.photoSaved = false;
        Singleton<ScreenshotManager>.self.StartCoroutine(Singleton<ScreenshotManager>.self.ScreenshotCoordinator());
    }
}
