using UnityEngine;
using System.Collections.Generic;

// a road corner: four lane nodes joined in a ring (turns) and to the neighbouring corners (roads)
public class TrafficVertex : MonoBehaviour
{
	/// <summary>
	/// Empty until Init, so enabling, disabling and picking do nothing before it, and GetNode
	/// throws.
	/// </summary>
	private TrafficNode[] nodes = new TrafficNode[0];

	// nodes in VertPos order (BL, TL, TR, BR), laneOffset from the corner in local units
	public void Init(float laneOffset)
	{
		// Init must run on both vertices before ConnectEast or ConnectNorth, which link the nodes
		// that exist at that moment.
		nodes = new TrafficNode[4];
		nodes[(int)VertPos.BL] = new TrafficNode(this, new Vector3(-laneOffset, 0f, -laneOffset));
		nodes[(int)VertPos.TL] = new TrafficNode(this, new Vector3(-laneOffset, 0f, laneOffset));
		nodes[(int)VertPos.TR] = new TrafficNode(this, new Vector3(laneOffset, 0f, laneOffset));
		nodes[(int)VertPos.BR] = new TrafficNode(this, new Vector3(laneOffset, 0f, -laneOffset));

		// right-hand traffic: turning goes round the corner anticlockwise (seen from above)
		GetNode(VertPos.BL).Connect(GetNode(VertPos.BR));
		GetNode(VertPos.BR).Connect(GetNode(VertPos.TR));
		GetNode(VertPos.TR).Connect(GetNode(VertPos.TL));
		GetNode(VertPos.TL).Connect(GetNode(VertPos.BL));
	}

	public TrafficNode GetNode(VertPos pos)
	{
		return nodes[(int)pos];
	}

	// joins the two lanes of the road to the east neighbour (+x)
	public void ConnectEast(TrafficVertex east)
	{
		// Eastbound keeps to the south side (BR to east BL), westbound to the north side (east TL
		// to TR).
		GetNode(VertPos.BR).Connect(east.GetNode(VertPos.BL));
		east.GetNode(VertPos.TL).Connect(GetNode(VertPos.TR));
	}

	// joins the two lanes of the road to the north neighbour (+z)
	public void ConnectNorth(TrafficVertex north)
	{
		// Northbound keeps to the east side (TR to north BR), southbound to the west side (north
		// BL to TL).
		GetNode(VertPos.TR).Connect(north.GetNode(VertPos.BR));
		north.GetNode(VertPos.BL).Connect(GetNode(VertPos.TL));
	}

	public void EnableAllNodes()
	{
		SetNodesEnabled(true);
	}

	public void DisableAllNodes()
	{
		SetNodesEnabled(false);
	}

	private void SetNodesEnabled(bool state)
	{
		foreach (TrafficNode node in nodes)
		{
			// Because an edge needs both ends enabled, this also opens or closes the neighbours'
			// edges into this corner.
			node.enabled = state;
		}
	}

	public TrafficNode GetRandomNodeWithActiveConnections()
	{
		List<TrafficNode> candidates = new List<TrafficNode>();

		foreach (TrafficNode node in nodes)
		{
			if (node.HasActiveConnections())
				candidates.Add(node);
		}

		if (candidates.Count == 0)
			return null;

		return candidates[Random.Range(0, candidates.Count)];
	}
}
