using UnityEngine;

public class vMapNode {

    public bool walkable;
    public Vector3 worldPosition;
    public int gridX;
    public int gridY;

    public int penalty;

	public int gCost; // cost from the start node
	public int hCost;// heurestic cost
	public vMapNode parent;//the node the path came from (for backtracting his path)

	//constructor to create a node
	public vMapNode (bool _walkable, Vector3 _worldPos, int _gridX, int _gridY, int _penalty)
	{
		walkable = _walkable;
		worldPosition = _worldPos;
		gridX = _gridX;
		gridY = _gridY;

		penalty = _penalty;
	}

	/// <summary> total cost </summary>
	public int fCost
	{		
		get { 
			return gCost + hCost; 
		}
	}
}
