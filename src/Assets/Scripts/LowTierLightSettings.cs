/*
 * On Awake, turns off shadows on this object's Light when the graphics tier is Tier1; other tiers
 * and objects without a Light are left unchanged.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

public class LowTierLightSettings : MonoBehaviour
{
    void Awake()
    {
        if (Graphics.activeTier == GraphicsTier.Tier1)
        {
            Light light = GetComponent<Light>();
            if (light)
            {
                light.shadows = LightShadows.None;
            }
        }
    }
}
