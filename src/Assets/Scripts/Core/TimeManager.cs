using UnityEngine;
using System.Collections;

public class TimeManager : MonoBehaviour
{
    public static float timeScale = 1;

    // when timeScale is below 1, this will also be below 1 (same goes for above)
    public static float deltaTime
    {
        get { return Time.deltaTime * timeScale; }
    }

    /// <summary>
    /// Waits in scaled time, so with timeScale 0 it never finishes.
    /// </summary>
    public static IEnumerator WaitForSeconds(float duration)
    {
        float time = 0;

        while(time < duration)
        {
            time += TimeManager.deltaTime;
            yield return null;
        }
    }
}
