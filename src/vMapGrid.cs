using UnityEngine;
using System.Collections.Generic;

public class vMapGrid : MonoBehaviour {

	public LayerMask unwalkableMask;
	public Vector2 gridWorldSize;
	public float nodeRadius;
	vMapNode[,] grid;

	float nodeDiameter;
	int gridSizeX, gridSizeY;

	public Vector3 origin = new Vector3(0,0,0);

	public List<vMapNode> path;
	public bool newPath;
	public Vector3 target;

	public void CreateGrid(int _gridWidth, int _gridHeight, Vector3 _origin,int _skipX,int _skipY)
	{		
		//set the current grid values
		gridSizeX = _gridWidth;
		gridSizeY = _gridHeight;						
		origin = _origin;

		nodeDiameter = nodeRadius * 2;
		//calculate the world size of the entire grid
		gridWorldSize.x = (nodeDiameter * gridSizeX) - 1;
		gridWorldSize.y = (nodeDiameter * gridSizeY) - 1;

		grid = new vMapNode[gridSizeX, gridSizeY];		

		int perCounterX = 0;
		int perCounterY = 0;

		bool setRow = false;

		for (int y = 0; y < gridSizeY; y++)
		{
			for (int x = 0; x < gridSizeX; x++)
			{
				//get world position
				Vector3 worldPoint = origin + Vector3.right * (x * nodeDiameter + nodeRadius) + Vector3.forward * (y * nodeDiameter + nodeRadius);

				//reset the row flag
				setRow = false;

				//if the tile is on the edge of the grid, set it to walkable with a high value for weight
				if (x == 0 || x == gridSizeX - 1 || y < 2)
				{
					grid[x, y] = new vMapNode(true, worldPoint, x, y, 1000);
					setRow = true;
				}
				else 
				{					
					int weight = 1000;
					bool walk = false;

					if (perCounterX < 2 || perCounterX == _skipX || perCounterY == 0 || perCounterY > _skipY - 2)
						walk = true;

					if (perCounterX == 0 || perCounterY == 0)
					{
						weight = 0;
					}
			
					grid[x, y] = new vMapNode(walk, worldPoint, x, y, weight);

					perCounterX++;

					if (perCounterX > _skipX)
					{
						perCounterX = 0;
					}
				}
			}

			if (setRow){
				perCounterX = 0;
			}

			//count the rows after the edge rows
			if (y > 1){
				perCounterY++;
			}
                

            if (perCounterY > _skipY)
            {
                perCounterY = 0;
            }
		}
	}

	public List<vMapNode> GetNeighbours(vMapNode node)
	{
		//creates the list of neighbours to return
		List<vMapNode> neighbours = new List<vMapNode>();
		//loop in a 3x3 grid around the node
		for (int x = -1; x <= 1; x++)
		{
			for (int y = -1; y <= 1; y++)
			{
				//if the offset is 0, do not check, because this is the node itself
				if (x == 0 && y == 0)
					continue;

				//set the variables for checkX
				int checkX = node.gridX + x;
				int checkY = node.gridY + y;

				//check for out of bounds
				if (checkX >= 0 && checkX < gridSizeX && checkY >= 0 && checkY < gridSizeY)
				{
					//if it is not outside of bounds, add it to the neighbours list
					neighbours.Add(grid[checkX, checkY]);
				}
			}
		}
		
		//if the function went through safely, return the list
		return neighbours;
	} 
	
	//returns which node is on a give world position
	public vMapNode NodeFromWorldPoint(Vector3 worldPosition)
	{
		//get the total gridsize
		float mapSizePercentx = (worldPosition.x - origin.x) / (nodeDiameter * gridSizeX);
		float mapSizePercenty = (worldPosition.z - origin.z) / (nodeDiameter * gridSizeY);
		//generate a value from 0 to 1 (percent) for x and y
		mapSizePercentx = Mathf.Clamp01 (mapSizePercentx);
		mapSizePercenty = Mathf.Clamp01 (mapSizePercenty);

		//calculate the index of x and y
		int x = Mathf.Min (Mathf.FloorToInt (gridSizeX * mapSizePercentx), gridSizeX - 1);
		int y = Mathf.Min (Mathf.FloorToInt (gridSizeY * mapSizePercenty), gridSizeY - 1);
		//return the node at the current index
		return grid[x, y];
	}

	void OnDrawGizmos(){
		Gizmos.DrawWireCube(transform.position, new Vector3(gridWorldSize.x, 1, gridWorldSize.y));;

		Gizmos.color = Color.yellow;
		Vector3 orig = new Vector3(gridWorldSize.x * 0.5f, 0.0f, gridWorldSize.y * 0.5f);
		Gizmos.DrawWireCube(origin + orig, new Vector3(gridWorldSize.x, 1, gridWorldSize.y));

		if (grid != null){
			//loop through all nodes
			foreach (vMapNode node in grid)
			{
				//if the node is not walkable, set the gizmo color to red
				if (node.walkable == false)
				{
					Gizmos.color = Color.red;
				}
				else if (node.penalty > 0) //if the node is walkable check if there is a weight
				{
					Gizmos.color = Color.magenta;
				}
				else{
					Gizmos.color = Color.white;
				}

				//if its in the path, set the gizmo color to blue
				if (path != null && path.Contains(node))
				{
					Gizmos.color = Color.blue;
				}			

				Gizmos.DrawWireCube(node.worldPosition, Vector3.one * (nodeDiameter - .1f));
			}
		}
	}

	public void SetCurrentPath(List<vMapNode> _path){
		path = _path;
		newPath = true;
	}

    public vMapNode GetNode(int x, int y)
    {
        if (x >= 0 && x < grid.GetLength (0) && y >= 0 && y < grid.GetLength(1))
        {
            return grid[x, y];
        }

        return null;
    }
}
