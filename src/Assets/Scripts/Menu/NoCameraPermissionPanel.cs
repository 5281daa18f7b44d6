/*
 * Gives the no-camera-permission panel a settings button that asks Application.OpenURL to open the
 * app's settings page, called on a newly started thread with any exception from the call
 * discarded.
 */
using UnityEngine;
using System.Collections;
using System.Threading;

public class NoCameraPermissionPanel : MonoBehaviour
{
	private IEnumerator SettingsCoordinator()
	{
		yield return null;
		Application.OpenURL("app-settings:com.brarivel.arplane");
		yield return null;
	}

	private void OpenAppSettings()
	{
		try
		{
			Application.OpenURL("app-settings:com.brarivel.arplane");
			
		}
		catch(System.Exception)
		{
		}
	}

	public void OnSettingsButtonClicked()
	{
		Thread t = new Thread(OpenAppSettings);
		t.Start();
	}
}
