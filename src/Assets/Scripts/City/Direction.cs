// side from the vert i of a cell to the vert i+1 (see CityCell.connectVerts)
public enum Direction {
	North = 0, // +z
	East = 1,  // +x
	South = 2, // -z
	West = 3   // -x
}
