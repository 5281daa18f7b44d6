/*
 * Moves a vehicle each frame toward its target lane node, at a speed scaled by the reference
 * scale. On arrival it picks a random active onward node.
 */
using UnityEngine;

public class TrafficVehicle : MonoBehaviour
{
	public float speed = 0.05f;
	public bool updatePosition = true;

	private TrafficNode target;

	public void SetTargetNode(TrafficNode node)
	{
		target = node;
	}

	void Update()
	{
		if (!updatePosition || target == null)
			return;

		Vector3 targetPosition = target.position;
		float step = speed * ARAnchorManager.referenceScaleFactor * TimeManager.deltaTime;
		float distance = Vector3.Distance(transform.position, targetPosition);

		if (distance > step)
		{
			transform.LookAt(targetPosition);
			// A Lerp by step / distance moves exactly step units toward the target: step 0.5 at
			// distance 2 gives t = 0.25.
			transform.position = Vector3.Lerp(transform.position, targetPosition, step / distance);
			return;
		}

		transform.position = targetPosition;

		// arrived: drive on along a random active connection, or wait here for one
		TrafficNode next = target.GetRandomActiveConnection();

		if (next != null)
			target = next;
	}
}
