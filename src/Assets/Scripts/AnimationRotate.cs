/*
 * Spins the object each frame by its Euler vector scaled by TimeManager.deltaTime.
 */
using UnityEngine;

public class AnimationRotate : MonoBehaviour
{
    public Vector3 vector;
    public bool randomRotationInStartScene;

    void Update()
    {
        transform.Rotate(vector * TimeManager.deltaTime);
    }
}
