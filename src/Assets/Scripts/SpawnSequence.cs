/*
 * Steps through a list of spawn points in order, one per call, until reset rewinds it.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnSequence : MonoBehaviour {

	public List<SpawnPoint> points;
	protected int currentIndex;

	public bool hasFinished(){
		return currentIndex >= points.Count;
	}

	public void reset (){
		currentIndex = 0;
	}

	public SpawnPoint getNextPoint(){
		// Check hasFinished first; past the end this index is out of range.
		SpawnPoint p = points[currentIndex];
		currentIndex++;
		return p;
	}

}
