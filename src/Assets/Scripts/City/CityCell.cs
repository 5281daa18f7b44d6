/*
 * Represents one grid square: its four corner vertices, the roads along its edges, a stack of
 * buildings and an optional coin. City calls init once, passing any corners shared with
 * neighbours; the cell creates the rest, links them, and reveals the new corners and roads one
 * after another. Later upgrade calls either stack a new building at the top building's
 * nextBuildingPos or raise the top building's upgrade level, and coin placement follows the height
 * of the stack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class CityCell : MonoBehaviour
{
	public GameObject vertPrefab;
	public GameObject edgePrefab;

	protected int xInd;
	protected int zInd;

	protected CityVert[] verts = new CityVert[4];
	/// <summary>
	/// Corner offsets in half-cell units, indexed like verts: slot i sits at (cellSize/2) times
	/// poses[i].
	/// </summary>
	protected Vector2[] poses = new Vector2[] {new Vector2(-1,-1), new Vector2(-1,1), new Vector2(1,1), new Vector2(1,-1)};

	public Transform buildingBase;

	protected int currentUpgrade;
	protected List<Building> innerBuildings;

	protected float scaleMultiplier;
	protected GameObject coin;
	/// <summary>
	/// Unscaled y scale of the first building, used by GetHintPosition to estimate the stack
	/// height.
	/// </summary>
	protected float buildYScale;

	protected float cellSize = 0.08f;
	protected float coinDist = 0.03f;

	public List<CityVert> init(int x, int z, CityVert[] vrts, Building build, float scale){
		// Must be set before setPosition and createVert, since both multiply by it.
		scaleMultiplier = scale;

		setPosition(x, z);
		transform.localScale = new Vector3(scale, scale, scale);

		List<CityVert> spawned = new List<CityVert>();

		for(int i=0; i < vrts.Length; i++){
			if(vrts[i] == null){
				verts[i] = createVert(poses[i]);
				verts[i].init();
				spawned.Add(verts[i]);
			}else{
				verts[i] = vrts[i];
			}
		}

		connectVerts();

		innerBuildings = new List<Building>();

		innerBuildings.Add(build);


		// Read before the building is scaled below.
		buildYScale = build.transform.localScale.y;

		build.transform.parent = transform;
		build.transform.localPosition = buildingBase.localPosition;

		build.transform.localScale *= scale;
		build.SetUpgraded(0);
		build.Show();

		return spawned;
	}

	public void spawnCoin(GameObject[] coinPrefabs){
		Vector3 hintPosition = GetHintPosition();
		
		// The first prefab is used for a single-building cell, the second once buildings are
		// stacked.
		coin = Instantiate(innerBuildings.Count == 1 ? coinPrefabs[0] : coinPrefabs[1]);
		coin.transform.position = hintPosition;
		coin.transform.parent = transform;
		coin.transform.localScale *= scaleMultiplier;
	}

	public void clearCoin(){
		if(coin != null){
			CollectableCoin cC = coin.GetComponent<CollectableCoin>();
			cC.Hide();
			
			coin = null;
		}
		
	}

	public Vector3 GetHintPosition()
	{
		// Stack height is building count times buildYScale times scale times the top building's
		// nextBuildingPos local y, plus coinDist. For example, 2 buildings with y scale 1, scale 1
		// and local y 0.5 give 1.03 above the cell.
		return transform.position + innerBuildings.Count * buildYScale 
								* scaleMultiplier * innerBuildings[innerBuildings.Count-1].nextBuildingPos.localPosition.y  * Vector3.up
								+ Vector3.up * coinDist * scaleMultiplier;
	}

	protected void connectVerts(){

		List<GameObject> showObjs = new List<GameObject>();
		for(int i =0; i < verts.Length; i++){
			// A corner with no link in direction i is linked to the next corner and gets a road to
			// it; a shared corner already linked that way adds no road.
			if(verts[i].hasNeighbour((Direction)i) == false){

				verts[i].setNeigbour((Direction)i, verts[(i+1)%verts.Length]);

				GameObject obj = placeRoad(verts[i], verts[(i+1)%verts.Length]);

				if(verts[i].gameObject.activeInHierarchy == false){
					showObjs.Add(verts[i].gameObject);
				}

				showObjs.Add(obj);
			}

			int j = i - 1;

			if(j < 0){
				j = verts.Length - 1;
			}

			// Each corner also links back to the previous corner in direction i+1, so corner 0
			// points to corner 1 in direction 0 and to corner 3 in direction 1.
			verts[i].setNeigbour((Direction)((i+1)%verts.Length), verts[j]);
		}

		showObjects(showObjs);
	}

	protected void showObjects(List<GameObject> tos){
		// Objects appear 0.1 s apart in list order; for example, eight queued objects show from 0
		// to 0.7 s.
		float time = 0;
		float offset = 0.1f;

		for(int i = 0; i < tos.Count; i++){
			StartCoroutine(scheduledShow(tos[i], time));

			time += offset;
		}

	}

	System.Collections.IEnumerator scheduledShow(GameObject obj, float time){
		yield return new WaitForSeconds(time);
		obj.SetActive(true);
	}

	protected GameObject placeRoad(CityVert v1, CityVert v2){
		// Equal x means the edge runs along z and keeps the prefab's rotation; otherwise the road
		// is turned 90 degrees and placed at the midpoint.
		bool horizontal = v2.transform.position.x == v1.transform.position.x;
		Vector3 position = 0.5f * (v2.transform.position - v1.transform.position) + v1.transform.position;

		Quaternion rotation = Quaternion.Euler(0, horizontal? 0 : 90, 0);

		GameObject obj = Instantiate(edgePrefab, position, rotation);
		obj.transform.parent = transform;
		obj.transform.localScale *= scaleMultiplier;

		obj.SetActive(false);

		return obj;
	}

	public int getX(){
		return xInd;
	}

	protected CityVert createVert(Vector2 pos){

		GameObject obj = Instantiate(vertPrefab);
		obj.transform.parent = this.transform;
		obj.transform.localScale *= scaleMultiplier;
		// For example, cellSize 0.08 and pose (-1, 1) give local position (-0.04, 0, 0.04).
		obj.transform.localPosition = new Vector3(cellSize/2 * pos.x, 0, cellSize / 2 * pos.y);
		obj.SetActive(false);

		return obj.GetComponent<CityVert>();
	}

	public void setPosition(int x, int z){
		xInd = x;
		zInd = z;

		transform.localPosition = calculateCellPosition(xInd, zInd);
	}

	public CityVert getVert(VertPos pos){
		return verts[(int)pos];
	}

	protected Vector3 calculateCellPosition(int x, int z){
		// Cell index times the scaled cell size; for example, x 3 at scale 1 gives 0.24.
		return new Vector3(x * cellSize*scaleMultiplier, 0, z * cellSize*scaleMultiplier);
	}

	public Building getPrevBuilding(){
		// Top of the stack; init always puts one building in the list.
		return innerBuildings[innerBuildings.Count-1];
	}

	public bool placeOnTop(){
		if(innerBuildings.Count > 0){
			return innerBuildings[innerBuildings.Count-1].placeOnTop;
		}

		return false;
	}

	public void upgrade(Building building){
		currentUpgrade++;

		// The building argument is used only in this stacking branch, so null is fine when the top
		// building does not stack.
		if(innerBuildings[innerBuildings.Count-1].placeOnTop == true){
			Vector3 position = innerBuildings[innerBuildings.Count-1].nextBuildingPos.position;

			building.transform.parent = transform;
			building.transform.position =  position;
			building.transform.localScale *= scaleMultiplier;

			building.SetUpgraded(currentUpgrade);
			building.Show();

			innerBuildings.Add(building);
		}else{
			innerBuildings[innerBuildings.Count-1].SetUpgraded(currentUpgrade);
		}


	}
}
