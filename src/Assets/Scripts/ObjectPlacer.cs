/*
 * Handles taps for placing and selecting test pawns in AR. A press not over UI casts a ray from
 * the main camera and aims the lazor transform along it. A physics hit on layerMask highlights
 * that pawn and resets the others. A miss runs an AR world hit test and spawns a new pawn at the
 * hit pose, tracked in the pawns set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR.iOS;

public class ObjectPlacer : MonoBehaviour
{
    public TesterPawn testerPawnPrefab;
    public LayerMask layerMask;

	public Transform lazor;

	private HashSet<TesterPawn> pawns = new HashSet<TesterPawn>();

    void DestroyAllPawns()
    {
        foreach(var pawn in pawns)
        {
            // Skips pawns already destroyed elsewhere before clearing the set.
            if(pawn)
            {
                Destroy(pawn.gameObject);
            }
        }
        pawns.Clear();
    }

	void SetPawnsInactive()
	{
		foreach(var pawn in pawns)
		{
			if(pawn)
			{
				pawn.SetColorNotActive();
			}
		}
	}

    void Update()
    {
        // Handled only on a fresh press, with a prefab assigned, and when pointer id 0 is not over
        // a UI element.
        if (Input.GetMouseButtonDown(0) && testerPawnPrefab != null && !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(0))
		{
			Vector3 screenCoords = Input.mousePosition;

			var distance = 1000.0f;
			RaycastHit hit;
 
			Ray ray = Camera.main.ScreenPointToRay(screenCoords);
		
			lazor.position = ray.origin;
			lazor.LookAt(ray.origin + ray.direction);
			
			// Stretches the lazor along its forward axis to the ray length of 1000 units.
			lazor.localScale = new Vector3(1, 1, distance);
		
			if (Physics.Raycast(ray, out hit, distance, layerMask))
			{			
				BRARIVEL.Console.WriteLine("HitObject: " + hit.collider + " tag=" + hit.collider.tag);

				var pawn = hit.collider.GetComponent<TesterPawn>();
				if(pawn)
				{
					// Clears the highlight on every tracked pawn so only the hit one shows as
					// active.
					SetPawnsInactive();
					pawn.SetColorActive();
				}
			}
			else
			{
				ARHitTestResult result;
				if(ARHelper.GetWorldHitResult(screenCoords, out result))
				{			
					BRARIVEL.Console.WriteLine("GetWorldHitResult: " + result.anchorIdentifier);

					var obj = Instantiate(testerPawnPrefab);

					obj.transform.position = UnityARMatrixOps.GetPosition(result.worldTransform);
					obj.transform.rotation = UnityARMatrixOps.GetRotation(result.worldTransform);

					// The name is the anchor identifier plus a random number padded to ten digits.
					obj.name = result.anchorIdentifier + UnityEngine.Random.Range(0, System.Int32.MaxValue).ToString("0000000000");

					pawns.Add(obj);
				}
			}	
        }
    }
}
