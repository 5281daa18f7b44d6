/*
 * Spawns count randomly chosen tree prefabs as children, each placed at a uniformly random point
 * of the disc of that radius on the local y = 0 plane, with a random yaw and a size of scale times
 * a random factor between 1 - variation and 1 + variation; with variation 0.2 that factor lies
 * from 0.8 to 1.2.
 */
using System.Collections.Generic;
using UnityEngine;

public class TreesGenerator : MonoBehaviour
{
    public ObstacleMountain[] treePrefabs;

    // trees are children of this transform: positions and radius are in its local units
    public List<ObstacleMountain> GenerateTrees(int count, float radius, Vector3 scale, float variation)
    {
        List<ObstacleMountain> trees = new List<ObstacleMountain>(count);

        for (int i = 0; i < count; i++)
        {
            ObstacleMountain tree = Instantiate(treePrefabs[Random.Range(0, treePrefabs.Length)], transform, false);

            Vector2 place = Random.insideUnitCircle * radius;

            tree.transform.localPosition = new Vector3(place.x, 0f, place.y);
            tree.transform.localRotation = Quaternion.Euler(0f, Random.Range(0f, 360f), 0f);
            tree.transform.localScale = scale * Random.Range(1f - variation, 1f + variation);

            trees.Add(tree);
        }

        return trees;
    }
}
