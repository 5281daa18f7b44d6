/*
 * Starts a local session: plays gameplay music, sets the AR scale factor from the anchor manager's
 * lengthToScaleFactor, then asks GameManager to build the level at the origin with the scale
 * GetAnchorScale returns.
 */
using UnityEngine;

public class LocalModeInitializer : Singleton<LocalModeInitializer>
{
    public static void InitializeScene()
    {
        SoundManager.PlayGameplayMusic();

        ARAnchorManager.SetScaleFactor(Singleton<ARAnchorManager>.self.lengthToScaleFactor);

        var initialPosition = Vector3.zero * Random.Range(2.0f, 5.0f);

        Singleton<GameManager>.self.InitializeLevelAtPosition(initialPosition, ARAnchorManager.GetAnchorScale(string.Empty));
    }
}
