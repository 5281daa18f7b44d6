/*
 * Component that only stores two integer coordinates, x and z, both serialized and editable in the
 * Inspector.
 */
using UnityEngine;

public class SpawnPoint : MonoBehaviour{
	public int x;
	public int z;
}
