using UnityEngine;

public class ARAnchorManager : Singleton<ARAnchorManager>
{
    // scale of the level placed on an anchor (InitializeLevelAtPosition's default)
    const float ANCHOR_LEVEL_SCALE = 0.05f;

    public float lengthToScaleFactor = 1f;

    // scale of the city, plane, stars and effects relative to their prefabs
    public static float referenceScaleFactor = 1f;

    public static void SetScaleFactor(float scaleFactor)
    {
        referenceScaleFactor = scaleFactor;
    }

    // no anchor sizes are tracked, so every anchor gets the same level scale
    public static float GetAnchorScale(string anchorId)
    {
        return ANCHOR_LEVEL_SCALE;
    }
}
