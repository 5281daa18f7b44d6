/*
 * Runs the main menu. When enabled, it moves the camera to the main-screen anchor, previews the
 * selected plane and slides the menu widgets in. Buttons lead from here to settings, to the plane
 * shop (the camera eases to the shop anchor) or to gameplay. On the way to gameplay, the preview
 * plane's particles are switched back on, the plane plays its fly-away sequence and GameManager
 * then starts the game. The AR path first needs webcam authorization and asks for it once,
 * otherwise showing a no-permission panel. Plane previews are clones kept under planeContainer,
 * and currentPlane tracks the latest one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Plane = BRARIVEL.Plane;

public class MenuUI : Singleton<MenuUI>
{
	[Header("References - Local")]
	public TotalStarsWidget totalStarsWidget;
	public SlideableWidget settingsButton;
	public SlideableWidget playButton;
	public MarkableWidget shopButton;
	public PlaneShop planeShop;
	public SlideableWidget logo;
	public GameObject noCameraPermission;

	[Header("References - External")]
	public StartScene startScene;
	public CalibrationManager calibrationManager;
	public Transform planeContainer;
	public Camera mainCamera;
	public Transform mainScreenCamera;
	public Transform shopScreenCamera;
	public GameModeChooserWindow gameModeChooser;

	/// <summary>
	/// Maps normalized transition time 0..1 to the blend factor used for both position and
	/// rotation.
	/// </summary>
	public AnimationCurve cameraTranslationCurve;

	[Header("Options")]
	public float cameraTransitionDuration = 1;

	private Plane currentPlane;

	private Vector3 defaultCameraPosition;
	private Quaternion defaultCameraRotation;

	private Coroutine cameraTransitionRoutine;

	void OnEnable()
	{
		mainCamera.transform.position = mainScreenCamera.transform.position;
		mainCamera.transform.rotation = mainScreenCamera.transform.rotation;

		SetPlanePreview(GameManager.GetSelectedPlane());

		settingsButton.SlideIn(true);
		totalStarsWidget.SlideIn(true);
		shopButton.SlideIn(true);
		playButton.SlideIn(true);
		logo.SlideIn(true);

		GameUI.ShoNoAdsButton();

		GameplayUI.self.ShowIncomeTimer();
	}

	public void TranslateCameraToMainScreen()
	{
		StartCameraTransition(mainScreenCamera, cameraTransitionDuration);
	}

	/// <summary>
	/// Stops an unfinished transition first, so the new one starts from wherever the camera is now
	/// and two routines never move it at once.
	/// </summary>
	private void StartCameraTransition(Transform target, float duration)
	{
		if(cameraTransitionRoutine != null)
		{
			StopCoroutine(cameraTransitionRoutine);
		}
		cameraTransitionRoutine = StartCoroutine(CameraTransition(target, duration));
	}

	private IEnumerator CameraTransition(Transform target, float duration)
	{
		float time = 0;

		// The start pose is captured once, so the blend runs from where the camera was when the
		// transition began.
		Vector3 positionBase = mainCamera.transform.position;
		Quaternion rotationBase = mainCamera.transform.rotation;

		while(time < duration)
		{
			// MoveTowards caps time at duration, so the last frame samples the curve at exactly 1;
			// with duration 1 and 0.25 s frames the curve is sampled at 0.25, 0.5, 0.75 and 1. A
			// duration of 0 or less skips the loop and leaves the camera where it is.
			time = Mathf.MoveTowards(time, duration, Time.deltaTime);
			mainCamera.transform.position = Vector3.Lerp(positionBase, target.position, cameraTranslationCurve.Evaluate(time / duration));
			mainCamera.transform.rotation = Quaternion.Lerp(rotationBase, target.rotation, cameraTranslationCurve.Evaluate(time / duration));
			yield return null;
		}
	}

	/// <summary>
	/// Replaces any existing preview with a fresh clone of the given plane and returns that clone,
	/// so callers restyle the clone rather than the plane they passed in.
	/// </summary>
	public Plane SetPlanePreview(Plane plane)
	{
		if(planeContainer.childCount > 0)
		{
			// Walks from the last child down because DestroyImmediate removes each child at once,
			// which would shift the indices of a forward loop.
			for(int i = planeContainer.childCount - 1; i >= 0; i--)
			{
				var child = planeContainer.GetChild(i);
				DestroyImmediate(child.gameObject);
			}
		}

		var spawnedPlane = Instantiate(plane);
		spawnedPlane.name = plane.name;
		spawnedPlane.transform.parent = planeContainer;
		spawnedPlane.transform.localPosition = Vector3.zero;
		spawnedPlane.transform.localRotation = Quaternion.identity;

		// Particle objects, inactive ones included, are switched off in the preview and switched
		// back on when a game mode starts.
		var particles = spawnedPlane.GetComponentsInChildren<ParticleSystem>(true);
		foreach(var particle in particles)
		{
			particle.gameObject.SetActive(false);
		}

		var renderers = spawnedPlane.GetComponentsInChildren<MeshRenderer>(true);
		foreach(var meshRenderer in renderers)
		{
			meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
		}

		var rotators = spawnedPlane.GetComponentsInChildren<AnimationRotate>();

		foreach(var rotator in rotators)
		{
			if(rotator.randomRotationInStartScene)
			{
				// Keeps each flagged rotator's axis but gives it a random speed between 700 and
				// 900.
				rotator.vector = rotator.vector.normalized * Random.Range(700f, 900f);
			}
		}

		currentPlane = spawnedPlane;

		// Engine audio follows the new preview plane.
		Singleton<SoundManager>.self.SetEngineAudioSource(spawnedPlane.engineAudioSource, true);

		return spawnedPlane;
	}

	public void OnSettingsButtonClicked()
	{
		GameUI.self.settingsPanel.Open();
	}

	public void HideMainScreenWidgets(bool hidePopulationWidget)
	{
		GameplayUI.self.HideIncomeTimer();
		shopButton.SlideOut();
		playButton.SlideOut();
		logo.SlideOut();
		GameUI.HideNoAdsButton();
	}

	public void ShowMainScreenWidgets()
	{
		GameplayUI.self.ShowIncomeTimer();
		shopButton.SlideIn();
		playButton.SlideIn();
		logo.SlideIn();
		totalStarsWidget.SlideIn();
		settingsButton.SlideIn();
		GameUI.ShoNoAdsButton();
	}

	public void OnCityButtonClicked()
	{
		totalStarsWidget.SlideOut();
		settingsButton.SlideOut();
		HideMainScreenWidgets(false);
		Singleton<GameManager>.self.InitializeGameplay(true);
	}

	public void OnShopButtonClicked()
	{
		StartCameraTransition(shopScreenCamera, cameraTransitionDuration);
		HideMainScreenWidgets(false);

		planeShop.gameObject.SetActive(true);

		mainScreenCamera.gameObject.SetActive(false);
		shopScreenCamera.gameObject.SetActive(true);
	}

	private IEnumerator StartSequenceARMode()
	{
		Singleton<UnityARCameraManager>.self.Initialize();
		// Gameplay is initialized only after the fly-away sequence finishes.
		yield return currentPlane.StartMainMenuFlyAwaySequence();
		Singleton<GameManager>.self.InitializeGameplay();
	}
	/// <summary>
	/// Passes different flags to InitializeGameplay than the AR path (none) and the city button
	/// (true); GameManager decides what they mean.
	/// </summary>
	private IEnumerator StartSequenceLocalMode()
	{
		yield return currentPlane.StartMainMenuFlyAwaySequence();
		Singleton<GameManager>.self.InitializeGameplay(false, true);
	}

	public void OnPlayButtonClicked()
	{
		OnStartLocalGameModeClicked();

	}

	public void OnStartARGameModeClicked()
	{
		// Without webcam authorization, the permission request is made only while the
		// DID_CAMERA_CHECK preference is 0; after that, attempts go straight to the no-permission
		// panel.
		if (!Application.HasUserAuthorization(UserAuthorization.WebCam))
		{
			if (PlayerPrefs.GetInt("DID_CAMERA_CHECK", 0) == 0)
			{
				var permChecker = FindObjectOfType<PermissionsChecker>();
				permChecker.StartPermissionRequest((success) =>
				{
					PlayerPrefs.SetInt("DID_CAMERA_CHECK", 1);

					if (success)
					{
						// Retries from the top: if authorization is now granted AR mode starts,
						// otherwise the flag is already set and the panel is shown.
						OnStartARGameModeClicked();
					}
					else
					{
						noCameraPermission.gameObject.SetActive(true);
					}
				});
			}
			else
			{
				noCameraPermission.gameObject.SetActive(true);
			}
		}
		else
		{
			totalStarsWidget.SlideOut();
			settingsButton.SlideOut();
			HideMainScreenWidgets(true);

			var particles = currentPlane.GetComponentsInChildren<ParticleSystem>(true);
			foreach(var particle in particles)
			{
				particle.gameObject.SetActive(true);
			}

			StartCoroutine(StartSequenceARMode());

			gameModeChooser.Close();
		}
	}
	/// <summary>
	/// The same start steps as the authorized AR path, without the AR camera manager setup.
	/// </summary>
	public void OnStartLocalGameModeClicked()
	{
		totalStarsWidget.SlideOut();
		settingsButton.SlideOut();
		HideMainScreenWidgets(true);

		var particles = currentPlane.GetComponentsInChildren<ParticleSystem>(true);
		foreach (var particle in particles)
		{
			particle.gameObject.SetActive(true);
		}

		StartCoroutine(StartSequenceLocalMode());

		gameModeChooser.Close();
	}

	public void SetCurrentlySelectedPlanePreview()
	{
		SetPlanePreview(GameManager.GetSelectedPlane());
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.blue;
		Gizmos.DrawSphere(planeContainer.position, 0.005f);
	}
}
