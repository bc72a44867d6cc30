using UnityEngine;
using System.Collections.Generic;

public class vMapPathfinding : MonoBehaviour {   
    //references
    public Transform seeker;
    public Transform target;
    public vMapGrid grid;

    void Awake() {
        //get the grid
        grid = GetComponent<vMapGrid>();
    }
    public void FindPath()
    {
        FindPath(seeker.position, target.position);
        grid.target = target.position;
    }

    void FindPath(Vector3 startPos, Vector3 targetPos)
    {
        //get the start and end nodes, and make two lists for the openSet and closedSet
        vMapNode startNode = grid.NodeFromWorldPoint(startPos);
                
        vMapNode targetNode = grid.NodeFromWorldPoint(targetPos);

        List<vMapNode> openSet = new List<vMapNode>();

        HashSet<vMapNode> closedSet = new HashSet<vMapNode>();//does not contain duplicate values
        openSet.Add(startNode);

        while (openSet.Count > 0)
        {
            //take the first node of the openSet
            vMapNode node = openSet[0];

            //loop through the openSet and get the node with the lowest fCost
            //and the lowest hCost
            for (int i = 1; i < openSet.Count; i++)
            {
                //loop trough the nodes to find the node with the lowest cost fCost                
                if (openSet[i].fCost < node.fCost || openSet[i].fCost == node.fCost)
                {
                    //if the fCost is lower, or the hCost is lower at an equal fCost
                    if (openSet[i].fCost < node.fCost || openSet[i].hCost < node.hCost)
                    {
                        node = openSet[i];
                    }
                }
            }

            //remove the current node from the openSet, and add it to the closet
            openSet.Remove(node);
            closedSet.Add(node);

            //check if the currentNode is the target node, and in that case end the loop
            if (node == targetNode)
            {
                RetracePath(startNode, targetNode);
                return;
            }

            //Now we loop through every neighbour of the current node
            foreach (vMapNode neighbour in grid.GetNeighbours(node))
            {
                //if the neighbour is not walkable, or it is already in the closed list, don't do anything, continue to the next neighbour            
                if (!neighbour.walkable || closedSet.Contains(neighbour))
                    continue;

                //calculate the g cost from this node to the next node, count straight step as 10, and diagonal step as 14, plus the neighbour's penalty
                int newMovementCostToNeighbour = node.gCost + GetDistance(node, neighbour) + neighbour.penalty;

                //check if the new movement is lower than the g cost of the current neighbour
                if (newMovementCostToNeighbour < neighbour.gCost || !openSet.Contains(neighbour))
                {
                    //set the g cost to the new movement
                    neighbour.gCost = newMovementCostToNeighbour;
                    //set the h cost to the distance to the end node
                    neighbour.hCost = GetDistance(neighbour, targetNode);
                    //set the parent of this neighbour, to be the current node
                    neighbour.parent = node;

                    //if the neighbou is not in the openSet, add it to it
                    if (!openSet.Contains(neighbour))
                        openSet.Add(neighbour);
                }
            }
        }
    }

	void RetracePath(vMapNode startNode, vMapNode endNode)
	{
		List<vMapNode> path = new List<vMapNode> ();		
		vMapNode currentNode = endNode;

		//loop trough every node going backwards from the endNode to the startNode, and add it to the find path
		while(currentNode != startNode)
		{
            path.Add(currentNode);
			currentNode = currentNode.parent;            
        }        

		//because we are looping from the endNode to the startNode, reverse the path list
		path.Reverse();

        grid.SetCurrentPath (path);
	}

	int GetDistance(vMapNode nodeA, vMapNode nodeB)
	{
        int xOff = Mathf.Abs(nodeA.gridX - nodeB.gridX);
		int yOff = Mathf.Abs(nodeA.gridY - nodeB.gridY);

        if (xOff > yOff)
        {
            return 14 * yOff + 10 * (xOff - yOff);
        }

        return 14 * xOff + 10 * (yOff - xOff);
    }
}
