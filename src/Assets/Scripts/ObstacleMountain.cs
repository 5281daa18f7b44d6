/*
 * Animates an obstacle's model between downPosition and upPosition over 0.25 seconds of
 * TimeManager time. It rises each time it is enabled. Hide stops any running animation, sinks the
 * model from wherever it is, then deactivates or destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObstacleMountain : Obstacle
{
    public Vector3 downPosition = new Vector3(0.0f, -0.5f, 0.0f);
    public Vector3 upPosition = Vector3.zero;
    public Transform model;

    public bool onlyDisableAfterHide;

    private float animationDuration = 0.25f;

    IEnumerator MoveUp()
    {
        float time = 0;

        while (time < animationDuration)
        {
            // MoveTowards stops time exactly at animationDuration, so the last frame lerps fully
            // to upPosition.
            time = Mathf.MoveTowards(time, animationDuration, TimeManager.deltaTime);
            model.localPosition = Vector3.Lerp(downPosition, upPosition, time / animationDuration);
            yield return null;
        }
    }

    IEnumerator MoveDown()
    {
        float time = 0;
        // Starting from the current position lets a Hide during the rise sink without a jump.
        Vector3 startPos = model.localPosition;

        while (time < animationDuration)
        {
            time = Mathf.MoveTowards(time, animationDuration, TimeManager.deltaTime);
            model.localPosition = Vector3.Lerp(startPos, downPosition, time / animationDuration);
            yield return null;
        }
        // onlyDisableAfterHide deactivates the object instead of destroying it.
        if(onlyDisableAfterHide)
        {
            gameObject.SetActive(false);
        } else
        {
            Destroy(gameObject);
        }
    }

    private void OnEnable()
    {
        StartCoroutine(MoveUp());
    }

    public override void Hide()
    {
        // Stops a rise still running so both animations never move the model at once.
        StopAllCoroutines();
        StartCoroutine(MoveDown());
    }
}
