/*
 * Base obstacle whose Hide destroys its game object; subclasses may override Hide.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour
{
    public virtual void Hide()
    {
        Destroy(gameObject);
    }
}
