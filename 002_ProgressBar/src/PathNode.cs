using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A point of the navigation map, its links (indices into the map's node list) and the costs A* keeps on it.
/// </summary>
public class PathNode : IHeapItem<PathNode>
{
    /// <summary>Where the node is.</summary>
    public Vector2 pos;

    /// <summary>Indices of the nodes seen from this one.</summary>
    public List<int> links = new List<int>();

    /// <summary>Path length from the start (g) and straight distance to the end (h).</summary>
    public float gCost, hCost;

    /// <summary>The node the best path so far came from.</summary>
    public PathNode parent;

    /// <summary>A node at pos, with no links yet.</summary>
    public PathNode(Vector2 pos)
    {
        this.pos = pos;
    }

    /// <summary>Place in the open set.</summary>
    public int HeapIndex { get; set; }

    /// <summary>Lower total cost (g + h) first; on a tie, the one nearer the end.</summary>
    public int CompareTo(PathNode other)
    {
        int c = (gCost + hCost).CompareTo(other.gCost + other.hCost);
        return c != 0 ? c : hCost.CompareTo(other.hCost);
    }
}
