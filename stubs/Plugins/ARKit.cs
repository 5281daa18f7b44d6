// Stand-in for the Unity ARKit plugin (UnityEngine.XR.iOS, UnityARCameraManager, ARHelper): the AR device, whose one detected plane is the floor y = 0.
using UnityEngine;

namespace UnityEngine.XR.iOS
{
    public struct ARHitTestResult
    {
        public Matrix4x4 worldTransform;
        public string anchorIdentifier;
    }

    public static class UnityARMatrixOps
    {
        public static Vector3 GetPosition(Matrix4x4 matrix) { return matrix.GetColumn(3); }
        public static Quaternion GetRotation(Matrix4x4 matrix) { return Quaternion.LookRotation(matrix.GetColumn(2), matrix.GetColumn(1)); }
    }

    // The plugin's light that follows ARKit's ambient estimate; the stand-in estimates nothing.
    public class UnityARAmbient : MonoBehaviour
    {
    }
}

public class UnityARCameraManager : MonoBehaviour
{
    public Camera arCamera;
    static UnityARCameraManager current;

    static UnityARCameraManager Current
    {
        get
        {
            if (current == null) current = Object.FindObjectOfType<UnityARCameraManager>();
            return current;
        }
    }

    void Awake() { current = this; }

    // Starts the AR session; the stand-in's floor plane is always tracked, so there is nothing to start.
    public void Initialize() { current = this; }

    public static Camera GetCamera()
    {
        UnityARCameraManager manager = Current;
        return manager != null && manager.arCamera != null ? manager.arCamera : Camera.main;
    }

    public static void EnableCamera() { SetCameraActive(true); }
    public static void DisableCamera() { SetCameraActive(false); }

    static void SetCameraActive(bool active)
    {
        UnityARCameraManager manager = Current;
        if (manager != null && manager.arCamera != null) manager.arCamera.gameObject.SetActive(active);
    }
}

public static class ARHelper
{
    public static bool GetWorldHitResult(Vector3 screenPosition, out UnityEngine.XR.iOS.ARHitTestResult result)
    {
        result = new UnityEngine.XR.iOS.ARHitTestResult();
        Camera camera = UnityARCameraManager.GetCamera();
        if (camera == null) return false;
        Ray ray = camera.ScreenPointToRay(screenPosition);
        if (ray.direction.y >= 0f || ray.origin.y < 0f) return false;
        Vector3 hit = ray.GetPoint(-ray.origin.y / ray.direction.y);
        hit.y = 0f;
        result.worldTransform = Matrix4x4.TRS(hit, Quaternion.identity, Vector3.one);
        result.anchorIdentifier = "floor";
        return true;
    }
}
