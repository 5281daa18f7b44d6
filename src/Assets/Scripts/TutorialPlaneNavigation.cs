using UnityEngine;

public class TutorialPlaneNavigation : MonoBehaviour
{
	private bool ignoreTap;

	void OnEnable()
	{
		// GameManager opens it on every start of level 1: once closed, it stays closed
		if (PrefsManager.tutorialNavigationSeen)
		{
			gameObject.SetActive(false);
			return;
		}

		// the tap that opened the tutorial does not close it
		ignoreTap = Input.GetMouseButtonDown(0);
	}

	void Update()
	{
		if (Input.GetMouseButtonDown(0) && !ignoreTap)
		{
			PrefsManager.tutorialNavigationSeen = true;
			gameObject.SetActive(false);
		}

		// Cleared after the first frame, so only the opening tap is ignored.
		ignoreTap = false;
	}
}
