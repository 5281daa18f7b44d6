/*
 * Lets vehicles through an intersection one at a time: a vehicle that enters while it is occupied
 * stops updating its position and joins a queue.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrafficIntersection : MonoBehaviour 
{
	private bool inUse = false;
	Queue<TrafficVehicle> queue = new Queue<TrafficVehicle>();

	void OnTriggerEnter(Collider other)
	{
		TrafficVehicle vehicle = other.GetComponent<TrafficVehicle>();
		if (vehicle)
		{
			if(inUse)
			{
				vehicle.updatePosition = false;
				queue.Enqueue (vehicle);
			}

			inUse = true;
		}
	}

	void OnTriggerExit(Collider other) 
	{
		TrafficVehicle vehicle = other.GetComponent<TrafficVehicle>();
		// Any vehicle leaving releases the oldest queued one, or frees the intersection when none
		// are waiting.
		if(vehicle && inUse)
		{
			if(queue.Count > 0)
			{
				TrafficVehicle passedVehicle = queue.Dequeue();
				passedVehicle.updatePosition = true;
			}
			else
				inUse = false;
		}
	}
}
