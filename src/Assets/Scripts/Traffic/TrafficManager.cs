/*
 * Builds the road graph as a grid of corner objects. Each corner has a trigger sphere, a
 * TrafficIntersection and a TrafficVertex whose lane nodes link to the east and north neighbours.
 * The class also spawns random vehicle prefabs under this transform, scaled by
 * ARAnchorManager.referenceScaleFactor, counts them in the static activeVehicles and destroys them
 * together.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrafficManager : Singleton<TrafficManager>
{
	public static int activeVehicles = 0;

	public TrafficVehicle[] vehiclePrefabs;

	private List<TrafficVertex> vertices = new List<TrafficVertex>();
	private List<TrafficVehicle> vehicles = new List<TrafficVehicle>();

	// a vertex on each road corner of the cells -columns/2 .. columns/2 - 1 (and the same for rows),
	// in this transform's units, which are the city's units before its scale (CityCell.createVert)
	public void GenerateTrafficData(int columns, int rows, float laneOffset, float cellSize)
	{
		// Regenerating first destroys the previous corners; Destroy takes effect at the end of the
		// frame.
		foreach (TrafficVertex vertex in vertices)
		{
			if (vertex != null)
				Destroy(vertex.gameObject);
		}

		vertices.Clear();

		TrafficVertex[,] grid = new TrafficVertex[columns + 1, rows + 1];

		for (int i = 0; i <= columns; i++)
		{
			for (int j = 0; j <= rows; j++)
			{
				// Worked: columns 4 and cellSize 10 give i = 0..4 at x = -25, -15, -5, 5, 15,
				// since the integer division columns / 2 gives 2.
				Vector3 localPosition = new Vector3((i - columns / 2 - 0.5f) * cellSize, 0f, (j - rows / 2 - 0.5f) * cellSize);
				grid[i, j] = CreateVertex(localPosition, laneOffset);

				// Each corner links to the one built just before it to the west and to the south,
				// so every road is joined exactly once.
				if (i > 0)
					grid[i - 1, j].ConnectEast(grid[i, j]);

				if (j > 0)
					grid[i, j - 1].ConnectNorth(grid[i, j]);
			}
		}
	}

	private TrafficVertex CreateVertex(Vector3 localPosition, float laneOffset)
	{
		GameObject go = new GameObject("TrafficVertex");
		go.transform.parent = transform;
		go.transform.localPosition = localPosition;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;

		SphereCollider trigger = go.AddComponent<SphereCollider>();
		trigger.isTrigger = true;
		// A radius of twice the lane offset covers all four lane nodes, which sit laneOffset away
		// on both axes, about 1.41 times laneOffset from the centre.
		trigger.radius = 2f * laneOffset;

		go.AddComponent<TrafficIntersection>();

		TrafficVertex vertex = go.AddComponent<TrafficVertex>();
		vertex.Init(laneOffset);
		vertices.Add(vertex);

		return vertex;
	}

	public void DisableAllVertices()
	{
		foreach (TrafficVertex vertex in vertices)
		{
			vertex.DisableAllNodes();
		}
	}

	public TrafficVertex GetVertexNearPoint(Vector3 point, float maxDistance)
	{
		TrafficVertex nearest = null;
		// Starting from maxDistance means a corner farther away than that is never returned, and
		// with none in range the result is null. On equal distances the later corner wins.
		float nearestDistance = maxDistance;

		foreach (TrafficVertex vertex in vertices)
		{
			float distance = Vector3.Distance(vertex.transform.position, point);

			if (distance <= nearestDistance)
			{
				nearest = vertex;
				nearestDistance = distance;
			}
		}

		return nearest;
	}

	public TrafficVehicle SpawnRandomVehicle(Vector3 position)
	{
		TrafficVehicle vehicle = Instantiate(vehiclePrefabs[Random.Range(0, vehiclePrefabs.Length)]);
		vehicle.transform.position = position;
		vehicle.transform.parent = transform;
		vehicle.transform.localScale *= ARAnchorManager.referenceScaleFactor;

		vehicles.Add(vehicle);
		activeVehicles++;

		return vehicle;
	}

	public void DestroyAllVehicles()
	{
		foreach (TrafficVehicle vehicle in vehicles)
		{
			if (vehicle != null)
				Destroy(vehicle.gameObject);
		}

		vehicles.Clear();
		activeVehicles = 0;

		// a destroyed vehicle never leaves its intersection (no trigger exit, as in Unity), which would hold every
		// later vehicle there: the intersections start afresh
		foreach (TrafficVertex vertex in vertices)
		{
			if (vertex == null)
				continue;

			DestroyImmediate(vertex.GetComponent<TrafficIntersection>());
			vertex.gameObject.AddComponent<TrafficIntersection>();
		}
	}
}
