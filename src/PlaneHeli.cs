/*
 * Helicopter variant of the default plane that tilts less when moving down and rises straight up
 * in the main menu instead of flying forward.
 */
using System.Collections;
using UnityEngine;

public class PlaneHeli : PlaneDefault
{
	public override void HandleDownMovementBehaviour (float angle)
	{
		// Scales the input to a third, so 45 gives 15 degrees of pitch and 30 gives 10.
		transform.localRotation = Quaternion.Euler (15.0f * (angle / 45f), 0, 0);
	}

	protected override IEnumerator MainMenuFlyAwaySequence ()
	{
		var time = 0f;
		var startPos = this.transform.position;


		var targetPos = this.transform.position + this.transform.up * 0.15f;
		while (time < flyAwayTime) {
			time = Mathf.MoveTowards (time, flyAwayTime, Time.deltaTime);
			this.transform.position = Vector3.Lerp (startPos, targetPos, flyAwayCurve.Evaluate (time / flyAwayTime));
			yield return null;
		}
	}
}
