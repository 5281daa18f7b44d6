using UnityEngine;
using System.Collections.Generic;

// a lane point beside a road corner (TrafficVertex); vehicles drive from node to node
public class TrafficNode
{
	/// <summary>
	/// Starts disabled, so no connection counts as active until the owning vertex enables its
	/// nodes.
	/// </summary>
	public bool enabled = false;

	private TrafficVertex vertex;
	private Vector3 offset;
	private List<TrafficNode> connections = new List<TrafficNode>();

	public TrafficNode(TrafficVertex vertex, Vector3 offset)
	{
		this.vertex = vertex;
		this.offset = offset;
	}

	// world position: the vertex's place plus the lane offset in the vertex's units
	public Vector3 position
	{
		get { return vertex.transform.position + vertex.transform.rotation * (offset * vertex.transform.lossyScale.x); }
	}

	public void Connect(TrafficNode node)
	{
		connections.Add(node);
	}

	public bool IsConnectionActive(TrafficNode node)
	{
		// An edge is active only when both ends are enabled; this does not check that node is in
		// connections.
		return enabled && node.enabled;
	}

	public bool HasActiveConnections()
	{
		foreach (TrafficNode node in connections)
		{
			if (IsConnectionActive(node))
				return true;
		}

		return false;
	}

	public TrafficNode GetRandomActiveConnection()
	{
		List<TrafficNode> active = connections.FindAll(IsConnectionActive);

		if (active.Count == 0)
			return null;

		// The int overload of Random.Range excludes the upper bound, so the index stays within
		// 0..Count-1.
		return active[Random.Range(0, active.Count)];
	}
}
