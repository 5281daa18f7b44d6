using UnityEngine;

public class DestroyAfterDuration : MonoBehaviour {

	void Start () {
		
	}
	
	void Update () {
		
	}
}
