/*
 * Shows a "+N" label that follows a world position on screen. Callers set the value, target
 * position and camera. Each frame, Update projects the target into viewport coordinates and scales
 * them by the parent's size. SetCamera must be called before the first Update.
 */
using UnityEngine;
using UnityEngine.UI;

public class CityPopulationIncreasePopup : MonoBehaviour
{
    public Text valueText;

    private Vector3 targetWorldPosition;
    private RectTransform rt;
    private RectTransform parentRT;
    private Camera attachedCamera;

    private void OnEnable()
    {
        // Both casts require this object and its parent to be UI elements; they are cached for
        // Update.
        rt = (RectTransform)transform;
        parentRT = (RectTransform)rt.parent;
    }

    public void SetValue(int value)
    {
        valueText.text = "+" + value.ToString();
    }

    public void SetTargetWorldPosition(Vector3 worldPosition)
    {
        targetWorldPosition = worldPosition;
    }

    public void SetCamera(Camera cam)
    {
        attachedCamera = cam;
    }

    private void Update()
    {
        Vector3 vpPos = attachedCamera.WorldToViewportPoint(targetWorldPosition);
        // Viewport coordinates times the parent size give the anchored position. For example, a
        // parent of 800×600 and a viewport point of (0.5, 0.25) give (400, 150).
        Vector2 screenPoint = parentRT.sizeDelta;
        screenPoint.x *= vpPos.x;
        screenPoint.y *= vpPos.y;

        rt.anchoredPosition = screenPoint;
    }

    public void DestroyMe()
    {
        Destroy(gameObject);
    }
}
