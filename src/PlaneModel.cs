/*
 * Returns the model's colliders, inactive children included, found on the first call and cached
 * after that.
 */
using UnityEngine;

public class PlaneModel : MonoBehaviour
{
	protected Collider[] cachedColliders;

	public Collider[] GetColliders ()
	{
		if (cachedColliders == null)
			cachedColliders = GetComponentsInChildren<Collider> (true);
		return cachedColliders;
	}
}
