/*
 * Closing only deactivates the window's GameObject; nothing else is reset.
 */
using UnityEngine;

public class GameModeChooserWindow : MonoBehaviour
{
	public void Close()
	{
		gameObject.SetActive(false);
	}
}
