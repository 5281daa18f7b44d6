/*
 * On Tier1 graphics hardware, Awake replaces the materials of every mesh renderer on this object
 * and its children with the lowTierMaterials array, once.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

public class LowTierMaterialSwapper : MonoBehaviour
{
    public Material[] lowTierMaterials;

    void Awake()
    {
        if (Graphics.activeTier == GraphicsTier.Tier1)
        {
            var renderers = GetComponentsInChildren<MeshRenderer>();
            foreach (var r in renderers)
            {
                r.materials = lowTierMaterials;
            }

        }
    }
}
