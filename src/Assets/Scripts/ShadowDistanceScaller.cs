/*
 * Sets the global shadow distance each frame to twice the distance to targetTransform, e.g. 4
 * units gives 8, or to fixedValue without a target.
 */
using UnityEngine;

public class ShadowDistanceScaller : MonoBehaviour
{
    public Transform targetTransform;
    public float fixedValue = 0.5f;
	void Update ()
    {
	    if(targetTransform != null)
            QualitySettings.shadowDistance = Vector3.Distance(transform.position, targetTransform.position) * 2;
        else
            QualitySettings.shadowDistance = fixedValue;
    }
}
