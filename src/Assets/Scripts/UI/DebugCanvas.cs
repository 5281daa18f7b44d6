/*
 * Toggles every Image and Text under the given transforms, inactive ones included. Start caches
 * them once in a set. Each button click flips a flag and enables or disables all cached
 * components.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DebugCanvas : MonoBehaviour
{
    [Header("Options")]
    public Transform[] searchElements;


    /// <summary>
    /// A set, so a component found under overlapping roots is stored only once; elements created
    /// after Start are not picked up.
    /// </summary>
    private HashSet<MonoBehaviour> elements = new HashSet<MonoBehaviour>();
    /// <summary>
    /// Starts true, so the first click hides the elements.
    /// </summary>
    private bool imagesVisible = true;

    private void UpdateImagesCache()
    {
        foreach (Transform attachPoint in searchElements)
        {
            Image[] images = attachPoint.GetComponentsInChildren<Image>(true);
            foreach (var image in images)
            {
                elements.Add(image);
            }
            Text[] texts = attachPoint.GetComponentsInChildren<Text>(true);
            foreach (var text in texts)
            {
                elements.Add(text);
            }
        }
    }

    void SetElementsState(bool active)
    {
        foreach (var element in elements)
        {
            element.enabled = active;
        }
    }

    private void Start()
    {
        UpdateImagesCache();
    }

    public void OnHideElementsButtonClicked()
    {
        imagesVisible = !imagesVisible;
        SetElementsState(imagesVisible);
    }
}
