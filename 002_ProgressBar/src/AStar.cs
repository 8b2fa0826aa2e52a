using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A* search over PathNode graphs whose links are indices into allNodes.
/// </summary>
internal static class AStar
{
    public static void CalculatePath(PathNode startNode, PathNode endNode, List<PathNode> allNodes, Action<Vector2[]> callback)
    {
        // Capacity is allNodes.Count because a node is never in open twice.
        Heap<PathNode> open = new Heap<PathNode>(allNodes.Count);
        HashSet<PathNode> closed = new HashSet<PathNode>();		//Javat nodes som vi har undersöka
        bool targetFound = false;

        open.Add(startNode);	//Lägger till startNoden i "open"
        while (open.Count > 0)
        {
            PathNode node = open.RemoveFirst();		//Plockar första noden
            closed.Add(node);								//och lägger på "closed" som en besökt nod

            //Stop searching once the target has been reached
            if ((object)node == (object)endNode)
            {
                targetFound = true;
                break;
            }

            List<int> links = node.links;	//Alla noder som är kopplade till "n" (aka: grannarna)
            for (int i = 0; i < links.Count; i++)
            {
                // Link indices must refer to this same allNodes list.
                PathNode link = allNodes[links[i]];			//Hämta ut varje grann nod, som finns på lista "link"

                if (closed.Contains(link))			//Om grannen redan har undersökts, gå till nästa nod
                    continue;

                float newGCost = node.gCost + GetDistance(node, link);
                if (newGCost < link.gCost || !open.Contains(link))  //Om den nya gCost är lägre, eller om grannen inte redan finns med i listan "open".
                {
                    // Costs and parent are stored on the nodes themselves, so two searches over
                    // the same nodes must not run at once.
                    link.gCost = newGCost;							//g, dvs distange from start
                    link.hCost = GetDistance(link, endNode);		//h, dvs distance from end
                    link.parent = node;							//parent, dvs noden som är rotnod. Detta behövs för att backa till rootnoden.

                    if (!open.Contains(link))						//Om grannen inte finns med i listan "open", för över noden till listan med noder som ska undersökas ("open")
                    {
                        open.Add(link);
                    }
                    open.UpdateItem(link);
                }
            }
        }

        if (targetFound)
        {
            // The callback runs once, before CalculatePath returns, with the path or null.
            callback(RetracePath(startNode, endNode));
        }
        else              //Failed to find the target, return null.
        {
            callback(null);
        }
    }

    private static Vector2[] RetracePath(PathNode startNode, PathNode endNode)
    {
        List<Vector2> path = new List<Vector2>();
        PathNode currentNode = endNode;

        // The object casts compare references, so any overloaded equality on PathNode is ignored
        // here and in the end check.
        while ((object)currentNode != (object)startNode)		//Backar via parent-noderna tills den har hittat till start.
        {
            path.Add(currentNode.pos);
            currentNode = currentNode.parent;
        }

        path.Add(startNode.pos);
        // Walking parents yields end to start; reversing gives start first, e.g. start, A, end. If
        // start equals end the result is that single point.
        path.Reverse();
        return path.ToArray();
    }

    private static float GetDistance(PathNode a, PathNode b)
    {
        // Straight-line distance serves as both step cost and heuristic.
        return (a.pos - b.pos).magnitude;
    }
}
