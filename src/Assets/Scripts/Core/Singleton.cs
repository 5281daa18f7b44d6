/*
 * Gives each subclass a static self, found with FindObjectOfType when unset or destroyed.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _self;

    public static T self
    {
        get
        {
            if (_self == null)
                _self = GameObject.FindObjectOfType<T>();

            return _self;
        }
    }
}
