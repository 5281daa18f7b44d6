/*
 * Each sequence advances a timer by the frame delta until it reaches its duration and maps time
 * divided by duration onto a motion. Finishing a level spins nextLevelAnimationPivot a full -360
 * degrees about X, and finishing a wave spins waveFinishedAnimationPivot 360 degrees about Z. The
 * main-menu fly-away moves the plane 0.15 units forward, eased by flyAwayCurve.
 */
using System.Collections;
using UnityEngine;

public class PlaneDefault : BRARIVEL.Plane
{
	public Transform nextLevelAnimationPivot;
	public Transform waveFinishedAnimationPivot;
	public AnimationCurve flyAwayCurve;

	[Header("Plane-Default")]
	public float nextLevelAnimationDuration = 1f;
	public float waveFinishedAnimationDuration = 1f;
	public float flyAwayTime = 0.5f;

	protected override IEnumerator LevelFinishedAnimation ()
	{
		var time = 0.0f;

		while (time < nextLevelAnimationDuration) {
			// MoveTowards stops exactly at the duration, so the last frame lands on ratio 1; with
			// duration 1 and delta 0.3 the timer reads 0.3, 0.6, 0.9, 1.0.
			time = Mathf.MoveTowards (time, nextLevelAnimationDuration, TimeManager.deltaTime);
			// Lerping Euler angles keeps the full turn, where blending rotations directly would
			// not move, since 0 and -360 degrees are the same orientation.
			nextLevelAnimationPivot.localRotation = Quaternion.Euler (Vector3.Lerp (Vector3.zero, new Vector3 (-360f, 0f, 0f), time / nextLevelAnimationDuration));
			yield return null;
		}
	}

	protected override IEnumerator WaveFinishedAnimation ()
	{
		var time = 0.0f;
		while (time < waveFinishedAnimationDuration) {
			time = Mathf.MoveTowards (time, waveFinishedAnimationDuration, TimeManager.deltaTime);
			waveFinishedAnimationPivot.localRotation = Quaternion.Euler (Vector3.Lerp (Vector3.zero, new Vector3 (0f, 0f, 360f), time / waveFinishedAnimationDuration));
			yield return null;
		}
	}

	public override void Reset ()
	{
		// do nothing
	}

	protected override IEnumerator MainMenuFlyAwaySequence ()
	{
		var time = 0f;
		var startPos = this.transform.position;
		// Computed once, so turning the plane during the sequence does not bend its path.
		var targetPos = this.transform.position + this.transform.forward * 0.15f;
		while (time < flyAwayTime) {
			// Uses Time.deltaTime, while the finish animations use TimeManager.deltaTime.
			time = Mathf.MoveTowards (time, flyAwayTime, Time.deltaTime);
			// Vector3.Lerp clamps the curve's output to 0..1, so the plane stops at targetPos even
			// if the curve goes above 1.
			this.transform.position = Vector3.Lerp (startPos, targetPos, flyAwayCurve.Evaluate (time / flyAwayTime));
			yield return null;
		}
	}
}
