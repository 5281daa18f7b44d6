/*
 * Once FlyAway is called, the object rises each frame at riseSpeed scaled by the reference scale
 * factor and is destroyed after lifetime seconds; repeated calls do nothing.
 */
using UnityEngine;

public class Baloon : MonoBehaviour
{
    public float riseSpeed = 0.5f;
    public float lifetime = 3f;

    private bool flyingAway;

    public void FlyAway()
    {
        if (flyingAway)
            return;

        flyingAway = true;
        Destroy(gameObject, lifetime);
    }

    void Update()
    {
        if (flyingAway)
        {
            transform.position += Vector3.up * riseSpeed * ARAnchorManager.referenceScaleFactor * TimeManager.deltaTime;
        }
    }
}
