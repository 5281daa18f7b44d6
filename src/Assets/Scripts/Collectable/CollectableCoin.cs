/*
 * A star collectable with a value, plus a coroutine that shrinks the model from its current scale
 * to zero over a duration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CollectableCoin : CollectableStar
{
    public int value = 1;

    public IEnumerator ScaleDown(float duration)
    {
        Vector3 targetScale = model.transform.localScale;

        float time = 0;
        while (time < duration)
        {
            model.transform.localScale = Vector3.Lerp(targetScale, Vector3.zero, time / duration);
            // MoveTowards clamps time at duration, so the loop ends once duration is reached.
            time = Mathf.MoveTowards(time, duration, TimeManager.deltaTime);
            yield return null;
        }
    }
}
