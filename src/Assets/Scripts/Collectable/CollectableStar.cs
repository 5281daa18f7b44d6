/*
 * A spinning pickup. On enable it takes a random yaw, and on Start it pops in by growing past its
 * size and settling back. Each frame it turns at rotationSpeed degrees per second. When collected,
 * it spawns the effect at its position, scaled by the AR reference factor, destroys itself and
 * plays the collect sound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CollectableStar : Collectable
{
    public Transform model;
    public GameObject collectionEffect;
    public float rotationSpeed = 360.0f;
    public float animationDuration = 0.5f;

    /// <summary>
    /// Runs two phases of duration each: from zero to 1.5 times the starting scale, then back to
    /// the starting scale. For example, scale 1 goes 0 to 1.5 to 1 over 1 s with the default 0.5.
    /// </summary>
    IEnumerator ScaleUp(float duration)
    {
        // Both targets are read before the first frame changes the scale, so the original size is
        // kept.
        Vector3 targetScale1 = model.transform.localScale * 1.5f;
        Vector3 targetScale2 = model.transform.localScale;

        float time = 0;
        while (time < duration)
        {
            model.transform.localScale = Vector3.Lerp(Vector3.zero, targetScale1, time / duration);
            time = Mathf.MoveTowards(time, duration, TimeManager.deltaTime);
            yield return null;
        }
        time = 0;
        while (time < duration)
        {
            model.transform.localScale = Vector3.Lerp(targetScale1, targetScale2, time / duration);
            time = Mathf.MoveTowards(time, duration, TimeManager.deltaTime);
            yield return null;
        }
    }

    private void OnEnable()
    {
        transform.rotation = Quaternion.Euler(0, UnityEngine.Random.Range(0, 180.0f), 0);
    }

    protected override void OnCollected(GameObject collector)
    {
        Hide();

        // Destroy takes effect at the end of the frame, so transform.position is still readable
        // here after Hide.
        SoundManager.PlayStarCollected(transform.position);
    }

    public void Hide()
    {
        GameObject fx = Instantiate(collectionEffect);
        fx.transform.position = transform.position;
        fx.transform.localScale = Vector3.one * ARAnchorManager.referenceScaleFactor;
        GameObject.Destroy(gameObject);
    }

    private void Start()
    {
        StartCoroutine(ScaleUp(animationDuration));
    }

    private void Update()
    {
        transform.Rotate(0, TimeManager.deltaTime * rotationSpeed, 0);
    }
}
