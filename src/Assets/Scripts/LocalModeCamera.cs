/*
 * Toggles the singleton's scene objects: Activate hides the shadow catcher, shows the ground
 * graphics and the camera, and requests a depth texture. Deactivate reverses the visibility but
 * leaves the depth mode set.
 */
using UnityEngine;

public class LocalModeCamera : Singleton<LocalModeCamera>
{

    public Camera cam;
    public GameObject shadowCatcher;
    public GameObject groundGraphics;

    public static void Activate()
    {
        self.shadowCatcher.SetActive(false);
        self.groundGraphics.SetActive(true);
        self.cam.gameObject.SetActive(true);
        self.cam.depthTextureMode = DepthTextureMode.Depth;
    }

    public static void Deactivate()
    {
        self.shadowCatcher.SetActive(true);
        self.groundGraphics.SetActive(false);
        self.cam.gameObject.SetActive(false);
    }
}
