/*
 * Overwrites every entry of the meshColors list with a random opaque RGB colour; the list length
 * stays unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

public class MstMeshVertexColorsChange : MonoBehaviour
{
    public List<Color> meshColors;
    public Mesh currentMesh;

    public void RandomizeMeshColors()
    {
        for (int i = 0; i < meshColors.Count; ++i)
        {
            meshColors[i] = new Color(Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f));
        }
    }
}
