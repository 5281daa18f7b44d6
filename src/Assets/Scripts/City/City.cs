/*
 * Grows a grid of city cells keyed by row z and column x, giving each new cell the corner vertices
 * it shares with its side neighbours and a building taken from the prefab list in turn. Spawn
 * points come from a SpawnOrder. A point that is already occupied either gets a same-id building
 * stacked on it or has its upgrade level raised. Init builds the first cell at once and staggers
 * the rest through coroutines, which, like the coin waves, do nothing after Clear sets the cancel
 * flag. The latest cell whose top building does not stack is the park cell, and it is upgraded on
 * each new cell and each stacked building.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class City : MonoBehaviour
{
    /// <summary>
    /// Raised after a new cell is initialised and before the park cell is upgraded.
    /// </summary>
    public event Action<CityCell> onCellSpawned;
    public event Action<CityCell> onCellUpgraded;

    public float cellSize = 0.08f;

    protected List<CityVert> vertices;
    protected List<CityCell> cells;
    /// <summary>
    /// Rows keyed by z index; each row finds its cells by x.
    /// </summary>
    public Dictionary<int, CellsRow> rows;
    public CityCell cellPrefab;
    public SpawnOrder order;

    public Building[] buildingsPrefabs;
    /// <summary>
    /// Round-robin position in buildingsPrefabs for the building of the next new cell.
    /// </summary>
    protected int buildingIndex;
    /// <summary>
    /// Set by Clear and checked by every scheduled coroutine after its wait, so pending spawns and
    /// coins are dropped.
    /// </summary>
    protected bool canceled;
    public GameObject[] coinPrefabs;

    /// <summary>
    /// Upgraded with null, which CityCell.upgrade accepts because this cell's top building never
    /// stacks.
    /// </summary>
    protected CityCell parkCell;

    public void Init(int level = 0, bool spawnCoins = false){
        rows = new Dictionary<int, CellsRow>();
        cells = new List<CityCell>();
        vertices  = new List<CityVert>();
        spawnCell(0, 0);
        
        // Each scheduled spawn waits one step more than the previous one. For example, level 40
        // gives 0.05 s steps ending at 2.0 s, and coins follow one step after that.
        float timeOut = calculateTimout(level);

        float offset = timeOut;

        for(int i =0; i < level; i++){
            StartCoroutine(scheduledsSpawnNext(timeOut));
            timeOut += offset;
        }

        if(spawnCoins){
            StartCoroutine(scheduledSpawnCoins(timeOut));
        }
    }

    public void SpawnCoins(float timeout =0){
        StartCoroutine(scheduledSpawnCoins(timeout));
    }

    public void ClearCoins(){
        for(int i =0; i < cells.Count; i++){
            cells[i].clearCoin();
        }
    }

    /// <summary>
    /// Level 0 gives 0.1 s; otherwise the result is 2/level clamped to [0.001, 0.1], so level 10
    /// gives 0.1 and level 4000 gives 0.001.
    /// </summary>
    protected float calculateTimout(int level){
        float timeOut = 0.1f;

        if(level != 0){
            timeOut = 2f / level;
            timeOut = Mathf.Clamp(timeOut, 0.001f, 0.1f);
        }

        return timeOut;
    }

    System.Collections.IEnumerator scheduledSpawnCoins(float time){
        yield return new WaitForSeconds(time);
        
        if(canceled == false){
            Debug.Log("Spawning coins");

            float timeOfset = 0;

            // Coins appear half a spawn step apart, based on the current cell count; for example,
            // 40 cells gives 0.025 s between coins.
            float offset = calculateTimout(cells.Count) / 2;

            for(int i = 0; i < cells.Count; i++){
                StartCoroutine(scheduledSpawnCoin(cells[i], timeOfset));
                timeOfset += offset;
            }
        }
    }

    IEnumerator scheduledSpawnCoin(CityCell cell, float time){
        yield return new WaitForSeconds(time);

        if(canceled == false){
            cell.spawnCoin(coinPrefabs);
        }
    }

    public void Clear(){
        canceled = true;
    }

    protected System.Collections.IEnumerator scheduledsSpawnNext(float time){
        yield return new WaitForSeconds(time);
        
        if(canceled == false){
            spawnNext();
        }
    }
    

    public List<CityCell> GetCells(){
        return cells;
    }

    public List<CityVert> GetVertices(){
        return vertices;
    }

    protected void testSpawn(){
        for(int i=0; i < 8; i++){
            spawnNext();
        }
    }

    public void OnNextLevel(){
        spawnNext();
    }

    protected void spawnNext(){
        SpawnPoint point = order.getNextSpawnPoint();
        spawnCell(point.x, point.z);
    }

    public bool spawnCell(int x, int z){
        // A row is created the first time its z is used and sits at the city origin; each cell
        // carries its own offset.
        if(rows.ContainsKey(z) == false){
            GameObject go = new GameObject("Row");
            CellsRow row = go.AddComponent<CellsRow>();

            go.transform.parent = transform;
            go.transform.localPosition = Vector3.zero;

            rows.Add(z, row);
        }

        CellsRow r = rows[z];

        CityCell cell = r.getCell(x);

        if(cell == null){ //install a new cell

            cell = Instantiate(cellPrefab.gameObject).GetComponent<CityCell>();
            r.add(cell);
            cells.Add(cell);
            cell.transform.parent = r.transform;

            //try to get verts

            CityCell neighbour = r.getCell(x-1);

            // Slots follow CityCell.poses order, and any left null get fresh vertices in init. The
            // z neighbours are read last, so they overwrite slots already filled from the x
            // neighbours.
            CityVert[] vs = new CityVert[4];

            if(neighbour != null){
                Debug.Log("Fiund prev cell");
                vs[1] = neighbour.getVert(VertPos.TR);
                vs[0] = neighbour.getVert(VertPos.BR);
            }
        
            neighbour = r.getCell(x+1);
        
            if(neighbour != null){
                vs[2] = neighbour.getVert(VertPos.TL);
                vs[3] = neighbour.getVert(VertPos.BL);
            }

            if(rows.ContainsKey(z+1) == true){
                neighbour = rows[z+1].getCell(x);

                if(neighbour != null){
                    vs[1] = neighbour.getVert(VertPos.BL);
                    vs[2] = neighbour.getVert(VertPos.BR);
                }
            }

            if(rows.ContainsKey(z-1) == true){
                neighbour = rows[z-1].getCell(x);

                if(neighbour != null){
                    vs[0] = neighbour.getVert(VertPos.TL);
                    vs[3] = neighbour.getVert(VertPos.TR);
                }
            }

            // Only newly created vertices are returned and appended, so a shared corner is listed
            // once; the city's x scale is used as the cell scale.
            vertices.AddRange(cell.init(x, z, vs, getNextBuilding(), transform.localScale.x));
            
            if(onCellSpawned != null){
                onCellSpawned(cell);
            }

            if(cell.placeOnTop() == false){
                parkCell = cell;
            }

            if(parkCell != null){
                parkCell.upgrade(null);
            }

            return true;
        }
        
        // On an occupied point, a stacking top gets a new building with the same id and the park
        // cell is upgraded. Otherwise the cell itself becomes the park cell and its top building
        // is upgraded in place.
        Building prevBuilding = cell.getPrevBuilding();

        if(prevBuilding != null){
            Building next = null;

            if(cell.placeOnTop() == true){
                next = createBuildingById(prevBuilding.id);
                if(parkCell != null){
                    parkCell.upgrade(null);
                }
            }else{
                parkCell = cell;
            }

            cell.upgrade(next);

            if(onCellUpgraded != null){
                onCellUpgraded(cell);
            }

        }

        // False means the point was already occupied, whether or not anything changed.
        return false;
    }

    protected Building createBuildingById(int id){
        for(int i =0; i < buildingsPrefabs.Length; i++){
            if(buildingsPrefabs[i].id == id){
                return createBuilding(buildingsPrefabs[i].gameObject);
            }
        }

        // Returns null when no prefab has that id.
        return default(Building);
    }

    protected Building getNextBuilding(){
        // Needs at least one prefab; with three prefabs the index runs 0, 1, 2, 0.
        GameObject pref = buildingsPrefabs[buildingIndex].gameObject;
        buildingIndex = (buildingIndex+1) % buildingsPrefabs.Length;

        return createBuilding(pref);
    }

    protected Building createBuilding(GameObject pref){
        GameObject go = Instantiate(pref);
        return go.GetComponent<Building>();
    }

    /// <summary>
    /// Copies the corner in the same VertPos slot from another cell.
    /// </summary>
    protected void setVert(VertPos pos, CityCell prevCell, CityVert[] vs){
        vs[(int)pos] = prevCell.getVert(pos);
    }

}
