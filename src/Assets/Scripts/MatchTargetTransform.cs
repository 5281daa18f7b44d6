/*
 * Copies the target's world position and rotation every frame, after all Update calls have run.
 */
using UnityEngine;

public class MatchTargetTransform : MonoBehaviour
{
    public Transform target;

    void LateUpdate()
    {
        transform.position = target.position;
        transform.rotation = target.rotation;
    }
}
