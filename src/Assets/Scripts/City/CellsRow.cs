using System.Collections.Generic;
using UnityEngine;

public class CellsRow : MonoBehaviour
{
	protected List<CityCell> cells = new List<CityCell>();

	public void add(CityCell cell){
		cells.Add(cell);
	}

	// the first cell added with that x (cells added earlier win)
	public CityCell getCell(int x){
		for(int i = 0; i < cells.Count; i++){
			if(cells[i] != null && cells[i].getX() == x){
				return cells[i];
			}
		}

		return null;
	}
}
