using UnityEngine;

public class TutorialStarsCollection : MonoBehaviour
{
	private bool ignoreTap;

	void OnEnable()
	{
		// the tap that opened the tutorial does not close it
		ignoreTap = Input.GetMouseButtonDown(0);
	}

	void Update()
	{
		if (Input.GetMouseButtonDown(0) && !ignoreTap)
		{
			PrefsManager.tutorialStarsCollectionSeen = true;
			gameObject.SetActive(false);
		}

		// Only the opening frame's tap is skipped.
		ignoreTap = false;
	}
}
