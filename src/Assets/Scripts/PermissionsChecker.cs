/*
 * Startup controller that either loads the configured scene in the background behind a progress
 * bar, or requests webcam authorization unless checks are skipped. StartPermissionRequest asks
 * again and polls for up to timeout seconds of unscaled time. It reports true as soon as access is
 * granted, or false when time runs out. Awake caps the frame rate at 60.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using UnityEngine.UI;

public class PermissionsChecker : MonoBehaviour
{
    public GameObject cameraNotEnabledWarning;
    public string sceneToLoad = "ARPlane";
    protected float checkTime;
    public Image progressBarFill;
    public GameObject loadingBar;
    protected float timeout = 1.0f;
    private float loadingPorgress;
    public bool skipChecks;
    public bool loadLevelOnAwake = true;
    private bool isLoading;

    void Awake()
    {
        Application.targetFrameRate = 60;
    }

    private void Start()
    {
        if (loadLevelOnAwake)
        {
            if (!isLoading)
            {
                isLoading = true;
                loadingBar.SetActive(true);
                StartCoroutine(LoadScene(sceneToLoad));
            }
        }
        else
        {
            if (!skipChecks)
            {
                Application.RequestUserAuthorization(UserAuthorization.WebCam);
            }
        }
    }

    public void OnSettingsButtonClicked()
    {
        Application.OpenURL("app-settings:com.brarivel.arplane");
    }

    IEnumerator LoadScene(string scene)
    {
        AsyncOperation loading = SceneManager.LoadSceneAsync(scene);
        // Activation is held back so the bar can finish; Unity reports progress 0.9 once loading
        // is done but activation is still pending.
        loading.allowSceneActivation = false;
        float current = 0;

        while (current < 0.9f)
        {
            // The bar advances at most 0.5 per second toward real progress, so a full fill takes
            // at least 1.8 seconds; dividing by 0.9 maps 0.9 to a full bar.
            current = Mathf.MoveTowards(current, loading.progress, Time.deltaTime * 0.5f);
            progressBarFill.fillAmount = current / 0.9f;
            yield return null;
        }
        loading.allowSceneActivation = true;
    }

    IEnumerator WaitForPermission(float timeout, System.Action<bool> OnPermissionCheckFinished)
    {
        var time = 0.0f;

        while (time < timeout)
        {
            if (Application.HasUserAuthorization(UserAuthorization.WebCam))
            {
                if (OnPermissionCheckFinished != null)
                {
                    OnPermissionCheckFinished(true);
                }
                yield break;
            }
            // MoveTowards clamps at timeout, so the loop ends exactly when the limit is reached.
            time = Mathf.MoveTowards(time, timeout, Time.unscaledDeltaTime);
            yield return null;
        }

        if (OnPermissionCheckFinished != null)
        {
            OnPermissionCheckFinished(false);
        }
    }

    public void StartPermissionRequest(System.Action<bool> OnPermissionCheckFinished)
    {
        Application.RequestUserAuthorization(UserAuthorization.WebCam);
        StartCoroutine(WaitForPermission(timeout, OnPermissionCheckFinished));
    }
}
