/*
 * Abstract base for level builders: a subclass implements Generate to build a level of the
 * requested object count and return a LevelData listing its obstacles, collectable spawn points,
 * start position and ground level. Shared helpers parent spawned objects under the container or
 * collectables transform at a local offset and move the start marker. Other helpers destroy all
 * children of those two transforms before a rebuild.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class LevelGenerator : MonoBehaviour
{
    [Header("Level Generator")]
    public Transform container;
    public Transform collectables;
    public Transform startPosition;
    public Transform groundLevel;

    public List<Obstacle> obstaclePrefabs;

    public class LevelData
    {
        public List<Obstacle> obstacles = new List<Obstacle>();
        public List<Vector3> collectableSpawnPoints = new List<Vector3>();
        public Vector3 startPosition;
        public Transform groundLevel;
    }

    public abstract LevelData Generate(int objectsCount);

    protected void ClearTransform(Transform t)
    {
        if (t != null)
        {
            for (int i = t.childCount-1; i >= 0; --i)
            {
                GameObject.Destroy(t.GetChild(i).gameObject);
            }
        }
    }

    public void ClearAll()
    {
        ClearCollectables();
        ClearContainer();
    }

    protected void ClearContainer()
    {
        ClearTransform(container);
    }

    protected void ClearCollectables()
    {
        ClearTransform(collectables);
    }

    protected void AddObjectToContainer(GameObject go, Vector3 localPosition)
    {
        // Assigning parent keeps the world position, so localPosition is set afterwards to place
        // the object relative to its new parent.
        go.transform.parent = container;
        go.transform.localPosition = localPosition;
    }

    protected void AddObjectToCollectables(GameObject go, Vector3 localPosition)
    {
        go.transform.parent = collectables;
        go.transform.localPosition = localPosition;
    }

    protected void SetStartPosition(Vector3 position)
    {
        startPosition.position = position;
    }
}
