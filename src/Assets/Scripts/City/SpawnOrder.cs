/*
 * Hands out grid points from a cyclic list of sequences.
 */
using UnityEngine;

using System.Collections.Generic;


public class SpawnOrder : MonoBehaviour{
	public List<SpawnSequence> sequences;
	
	protected int currentSequenceIndex;

	public SpawnPoint getNextSpawnPoint(){
        // A finished sequence is reset before moving on, so it replays from the start when the
        // index wraps back.
        if (sequences[currentSequenceIndex].hasFinished() == true)
        {
            sequences[currentSequenceIndex].reset();
            currentSequenceIndex = (currentSequenceIndex + 1) % sequences.Count;
        }

        return sequences[currentSequenceIndex].getNextPoint();
    }

}
