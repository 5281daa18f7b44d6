/*
 * Road-grid corner with four neighbour links indexed by Direction; call init before linking.
 */
using UnityEngine;

public class CityVert : MonoBehaviour
{
	public CityVert[] neighbours;
	
	public void init(){
		neighbours = new CityVert[4];
	}

	public void setNeigbour(Direction dir, CityVert vert){
		neighbours[(int)dir] = vert;
	}

	public bool hasNeighbour(Direction dir){
		return neighbours[(int)dir] != null;
	}
}
