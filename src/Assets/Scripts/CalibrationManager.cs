/*
 * On a screen press that is not over UI and hits a detected AR surface, starts gameplay music,
 * sets the reference scale, builds the level at the hit point with the anchor's scale, then
 * deactivates itself so this happens once.
 */
using UnityEngine;
using UnityEngine.XR.iOS;

public class CalibrationManager : MonoBehaviour
{
    void Update()
    {
        if (!Input.GetMouseButtonDown(0))
            return;

        if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
            return;

        ARHitTestResult hit;
        if (!ARHelper.GetWorldHitResult(Input.mousePosition, out hit))
            return;

        SoundManager.PlayGameplayMusic();

        ARAnchorManager.SetScaleFactor(Singleton<ARAnchorManager>.self.lengthToScaleFactor);

        Singleton<GameManager>.self.InitializeLevelAtPosition(UnityARMatrixOps.GetPosition(hit.worldTransform), ARAnchorManager.GetAnchorScale(hit.anchorIdentifier));

        gameObject.SetActive(false);
    }
}
