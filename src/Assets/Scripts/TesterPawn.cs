/*
 * Debug helper that draws Active and Inactive buttons with immediate-mode GUI and recolors its
 * mesh material to activeColor or notActiveColor when clicked; SetColor applies any color
 * directly.
 */
using UnityEngine;

public class TesterPawn : MonoBehaviour
{
    public MeshRenderer meshRenderer;
    public Color activeColor = Color.green;
    public Color notActiveColor = Color.blue;

    public void SetColor(Color col)
    {
        meshRenderer.material.color = col;
    }

    public void SetColorActive()
    {
        meshRenderer.material.color = activeColor;
    }

    public void SetColorNotActive()
    {
        meshRenderer.material.color = notActiveColor;
    }

    void OnGUI()
    {
        if(GUILayout.Button("Active"))
        {
            SetColorActive();
        }

        if (GUILayout.Button("Inactive"))
        {
            SetColorNotActive();
        }
    }
}
