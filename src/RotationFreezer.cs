/*
 * Pins the object to a fixed world rotation each frame, also in edit mode.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class RotationFreezer : MonoBehaviour
{
	public Vector3 rotation;

	void LateUpdate ()
	{
		// Running in LateUpdate applies this after Update-time rotations, so parent rotation does
		// not carry over.
		transform.rotation = Quaternion.Euler (rotation);
	}
}
