/*
 * Deactivates its GameObject once the app holds webcam authorization, checked each frame.
 */
using UnityEngine;

public class DisableIfHasCameraPermission : MonoBehaviour {

	void Update () {
	    if(Application.HasUserAuthorization(UserAuthorization.WebCam)) {
			this.gameObject.SetActive(false);
		}
	}
}
