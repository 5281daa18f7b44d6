// corners of a cell, in the order of CityCell.poses
public enum VertPos {
	BL = 0,
	TL = 1,
	TR = 2,
	BR = 3
}
