/*
 * Builds a ring-shaped level. Generate places obstacles at jittered points around a circle and
 * gives each a random height scale and yaw. It then adds one collectable point in each gap between
 * neighbouring obstacles, including the gap that wraps from the last obstacle back to the first.
 * All obstacles and collectable points are turned by one shared random angle, and the start
 * position is set above the tallest obstacle. Positions along the ring are normalized to 0..1 and
 * converted to radians, and the result is kept in currentData for OnDrawGizmos.
 */
using System.Collections.Generic;
using UnityEngine;

public class CircularLevelGenerator : LevelGenerator
{
    const float NORMALIZED_TO_RADIANS = Mathf.PI * 2;

    [Header("Circular Level Generator")]
    public float m_radius = 50.0f;
    public float m_height = 1.0f;
    public float scalePerUnit = 0.1f;
    public float scaleBase = 0.005f;
    public float m_startPositionOffset = 5.0f;
    public float heightVariation = 0.25f;
    public float positionVariation = 0.5f;
    public float m_starPositionBaseHeight = 0.75f;
    public float m_starPositionVariation = 0.5f;
    public float m_starHeightVariation = 0.5f;

    private LevelData currentData = new LevelData();

    Obstacle GetObjectToSpawnInstance()
    {
        return Instantiate(obstaclePrefabs[Random.Range(0, obstaclePrefabs.Count)]);
    }

    float startPositionOffset {
        get {
            // Start height above the tallest obstacle; with m_height 1, m_startPositionOffset 5
            // and scalePerUnit 0.1 this is 0.5 times the reference scale factor.
            return m_height * m_startPositionOffset * scalePerUnit * ARAnchorManager.referenceScaleFactor;
        }
    }

    float radius
    {
        get
        {
            return m_radius * transform.localScale.x;
        }
    }

    float GetRandomWithinOffest(float value, float offest)
    {
        return Random.Range(value - offest, value + offest);
    }

	Vector3 GetPointOnCircle(float radius, float angularPosition, float y = 0)
	{		
		return new Vector3(radius * Mathf.Cos(angularPosition), y, radius * Mathf.Sin(angularPosition));
	}

    Vector3 NormalizedPosToCirclePos(float radius, float normalizedPosition, float height)
    {
        // Divides height by the transform's y scale; for example a height of 0.2 with y scale 2
        // gives a y of 0.1.
        return GetPointOnCircle(radius, normalizedPosition * NORMALIZED_TO_RADIANS, height / transform.localScale.y);
    }

    public Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles)
    {
        // Rotates point about pivot by Euler angles in degrees: subtract the pivot, rotate, then
        // add the pivot back.
        return Quaternion.Euler(angles) * (point - pivot) + pivot;
    }

	/// <summary>
	/// objectsCount must be at least 1, because sizes[0] is read after the loop.
	/// </summary>
	public override LevelData Generate(int objectsCount)
	{
        // Each obstacle may drift this far either side of its even slot; with positionVariation
        // 0.5 and 4 objects it is 0.125, so the second obstacle lands in 0.125..0.375 instead of
        // exactly 0.25.
        float halfTransitionLength = positionVariation / objectsCount;

		List<Obstacle> spawnedObjects = new List<Obstacle>();
        List<Vector2> sizes = new List<Vector2>();

        Vector3 spawnPointCandidate = Vector3.zero;
		
		for(int i = 0; i < objectsCount; ++i)
		{
            var start = (float)i / objectsCount;
            // The clamp keeps jitter from pushing a position below 0 or past 1.
            var normPos = Mathf.Clamp01(GetRandomWithinOffest(start, halfTransitionLength));

            // make sure first position is always 0
            if (i == 0) {
                normPos = 0.0f;
            }

			var angularPosition = normPos * NORMALIZED_TO_RADIANS;
			var position = GetPointOnCircle(m_radius, angularPosition);
			var liftedObject = GetObjectToSpawnInstance();

			// Height scale is m_height plus or minus heightVariation, and all three axes are
			// multiplied by the reference scale factor.
			var scale = new Vector3(1,GetRandomWithinOffest(m_height, heightVariation),1) * ARAnchorManager.referenceScaleFactor;
			liftedObject.transform.localScale = scale;
            // Every obstacle prefab must be an ObstacleMountain, or this cast throws
            // InvalidCastException.
            var mountain = (ObstacleMountain)liftedObject;
            // The sunken pose used by the rise and hide animations sits a tenth of the y scale
            // below the model's rest point.
            mountain.downPosition = new Vector3(0, -scale.y * 0.1f, 0);
            
            liftedObject.transform.rotation = Quaternion.Euler(0.0f, Random.Range(0.0f, 360.0f), 0.0f);

            AddObjectToContainer(liftedObject.gameObject, position);
            spawnedObjects.Add(liftedObject);
            // x holds the normalized ring position and y the obstacle height in world units (y
            // scale times scalePerUnit), for the collectable pass below.
            sizes.Add( new Vector2( normPos, scale.y * scalePerUnit ) );
        }

        // Adds a copy of the first obstacle at position 1.0 so the loop below also fills the gap
        // from the last obstacle back to the first; n obstacles therefore give n collectable
        // points.
        sizes.Add(new Vector2(1.0f, sizes[0].y));

        List<Vector3> collectableSpawnPoints = new List<Vector3>();
        for (int i = 1; i < sizes.Count; ++i)
        {
            var prev = sizes[i - 1];
            var cur = sizes[i];

            var transitionLength = Mathf.Abs(cur.x - prev.x);
            var pos = (prev.x + cur.x) / 2;
            var height = cur.y;
            var baseHeight = height * m_starPositionBaseHeight;

            // The point sits near the middle of the gap, jittered by m_starPositionVariation of
            // its length; for neighbours at 0.25 and 0.5 with variation 0.5, the gap is 0.25, the
            // middle is 0.375, and the result falls in 0.25..0.5.
            var normalizedPosition = GetRandomWithinOffest(pos, m_starPositionVariation * transitionLength);
            // Height comes from the later obstacle of the pair: m_starPositionBaseHeight of its
            // height, plus or minus m_starHeightVariation of it.
            var determinedHeight = GetRandomWithinOffest(baseHeight, height * m_starHeightVariation);
            var position = NormalizedPosToCirclePos(m_radius, normalizedPosition, determinedHeight);

            collectableSpawnPoints.Add(position);
        }

        // One random yaw for the whole level; obstacles turn around the container position and
        // collectable points around the world origin, by the same angle.
        var lightsRotation = Random.Range(0.0f, 360.0f);
		foreach(var lo in spawnedObjects)
		{
			lo.transform.RotateAround(container.position, Vector3.up, lightsRotation);
		}
        for (int i = 0; i < collectableSpawnPoints.Count; ++i)
        {
            var pos = collectableSpawnPoints[i];
            collectableSpawnPoints[i] = RotatePointAroundPivot(pos, Vector3.zero, new Vector3(0.0f, lightsRotation, 0.0f));
        }

        // Picks the obstacle with the largest y scale, and on a tie the first wins because the
        // comparison is strict. The start point is its world position raised by its world y scale
        // times scalePerUnit, then by startPositionOffset.
        float tallestScale = 0.0f;
        foreach(var o in spawnedObjects)
        {
            if (o.transform.localScale.y > tallestScale)
            {
                tallestScale = o.transform.localScale.y;
                spawnPointCandidate = o.transform.position;
                spawnPointCandidate.y += o.transform.lossyScale.y * scalePerUnit;
            }
        }
        spawnPointCandidate.y += startPositionOffset;

        groundLevel.gameObject.SetActive(true);

        var data = new LevelData();
		data.collectableSpawnPoints = collectableSpawnPoints;
        data.obstacles = spawnedObjects;
        data.startPosition = spawnPointCandidate;
        data.groundLevel = groundLevel;

        currentData = data;

        return data;
	}

    /// <summary>
    /// Draws up to count distinct random entries and removes each from src, so the caller's list is
    /// changed; stops early when src runs out.
    /// </summary>
    List<Vector3> GetRandomSubset(List<Vector3> src, int count)
    {
        List<Vector3> subset = new List<Vector3>();

        for (int i = 0; i < count; ++i)
        {
            if (src.Count == 0)
            {
                break;
            }
            var point = Random.Range(0, src.Count);
            subset.Add(src[point]);
            src.RemoveAt(point);
        }

        return subset;
    }

    /// <summary>
    /// Returns the list without the entry at index and the entries on either side, treated as a
    /// ring, so index 0's previous neighbour is the last entry.
    /// </summary>
    List<Vector3> RemoveSelfAndNeighbours(List<Vector3> list, int index)
    {
        List<Vector3> resultList = new List<Vector3>();

        var prevIndex = index - 1;
        var nextIndex = index + 1;

        if (prevIndex < 0)
        {
            prevIndex = list.Count - 1;
        }
        if (nextIndex >= list.Count)
        {
            nextIndex = 0;
        }

        for (int i = 0; i < list.Count; ++i)
        {
            if (i != prevIndex && i != index && i != nextIndex)
            {
                resultList.Add(list[i]);
            }
        }

        return resultList;
    }

    /// <summary>
    /// Returns the ring neighbours of index; with two entries both sides are the same entry, so
    /// only one is returned, and with one entry the entry itself is returned.
    /// </summary>
    List<Vector3> GetNeighbours(List<Vector3> list, int index)
    {
        List<Vector3> resultList = new List<Vector3>();

        var prevIndex = index - 1;
        var nextIndex = index + 1;

        if (prevIndex < 0)
        {
            prevIndex = list.Count - 1;
        }
        if (nextIndex >= list.Count)
        {
            nextIndex = 0;
        }

        if (prevIndex != nextIndex)
        {
            resultList.Add(list[prevIndex]);
            resultList.Add(list[nextIndex]);
        }
        else
        {
            resultList.Add(list[prevIndex]);
        }

        return resultList;
    }


    /// <summary>
    /// Greedy spread: starts from a random point, then repeatedly keeps the current point, drops it
    /// and its ring neighbours, and jumps to the remaining point farthest from it. Any shortfall is
    /// filled at random from the dropped neighbours. src must not be empty, since a random index
    /// into it is read first.
    /// </summary>
    List<Vector3> GetFarthestPoints(List<Vector3> src, int count)
    {
        List<Vector3> neighborsRemoved = new List<Vector3>(src.Count / 2);
        List<Vector3> resultList = new List<Vector3>(count);

        var pointIndex = Random.Range(0, src.Count);
        var point = src[pointIndex];

        while (resultList.Count < count && src.Count > 0)
        {
            resultList.Add(point);


            neighborsRemoved.AddRange(GetNeighbours(src, pointIndex));
            src = RemoveSelfAndNeighbours(src, pointIndex);

            if (src.Count == 0)
            {
                break;
            }

            pointIndex = GetFarthestPointIndex(point, src);
            point = src[pointIndex];
        }

        if (resultList.Count < count)
        {
            resultList.AddRange(GetRandomSubset(neighborsRemoved, count - resultList.Count));
        }

        return resultList;
    }

    int GetClosestPointIndex(Vector3 point, List<Vector3> src)
    {
        var closestPointIndex = 0;
        var minDist = float.MaxValue;

        for (int i = 0; i < src.Count; ++i)
        {
            var dist = Vector3.Distance(point, src[i]);
            if (minDist > dist)
            {
                closestPointIndex = i;
                minDist = dist;
            }
        }

        return closestPointIndex;
    }

    /// <summary>
    /// Linear search; returns 0 when the list is empty or every distance is zero.
    /// </summary>
    int GetFarthestPointIndex(Vector3 point, List<Vector3> src)
    {
        var farthestPointIndex = 0;
        var maxDist = 0.0f;

        for (int i = 0; i < src.Count; ++i)
        {
            var dist = Vector3.Distance(point, src[i]);
            if (maxDist < dist)
            {
                farthestPointIndex = i;
                maxDist = dist;
            }
        }

        return farthestPointIndex;
    }

    /// <summary>
    /// Editor gizmos: red spheres at the last generated collectable points and a green one at the
    /// start position.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        foreach (var p in currentData.collectableSpawnPoints)
        {
            Gizmos.DrawWireSphere(p, 0.005f);
        }

        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(currentData.startPosition, 0.015f);
    }
}
