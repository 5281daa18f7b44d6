/*
 * Destroys its own GameObject duration seconds after Start.
 */
using UnityEngine;

public class DestroyAfterDuration : MonoBehaviour {

	public float duration = 2f;

	void Start () {
		Destroy (gameObject, duration);
	}
}
