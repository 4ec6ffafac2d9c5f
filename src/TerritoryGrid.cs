/*
 * Tracks which island tiles are blocked and which units occupy them. InitGrid must run first: zone
 * 0 in the island map becomes a wall, and other ids become free tiles of that zone. Take and Free
 * add or remove a unit over a rectangle and update the blocking flag. CheckPlace tests a rectangle
 * against the grid bounds and blocked tiles.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TerritoryGrid
{
	private class GridNode
	{
		public int zoneId;
		public bool isWall;
		public List <Unit> obj;	
		
		public GridNode()
		{
			zoneId = 0;
			isWall = false;
			obj = new List<Unit>();
		}
		
		public GridNode(int setId, bool setWall)
		{
			zoneId = setId;
			isWall = setWall;
			obj = new List<Unit>();
		}
	}
	
	
	private GridNode[,] grid;
	
	
	public TerritoryGrid()
	{
	}
	
	
	public void InitGrid(int cells, int rows, int[,] islandMap)
	{
		grid = new GridNode[cells,rows];
		for(int i =0; i < cells; i++)
		{
			for(int j = 0; j < rows; j++)
			{
				if(islandMap[i,j] == 0)
					grid[i,j] = new GridNode(0, true);
					else
					grid[i,j] = new GridNode(islandMap[i,j], false);
			}
		}
	}

	public void FreePlaceOnIsland(Vector2 positionInGrid, Vector2 lengthXwidth, Unit removeUnit)
	{
		for(int i =(int)positionInGrid.x; i < positionInGrid.x + lengthXwidth.x; i++)
		{
			for(int j = (int)positionInGrid.y; j < positionInGrid.y+lengthXwidth.y; j++)
			{
				if (grid[i,j].obj.Contains(removeUnit))
				{
					grid[i,j].obj.Remove(removeUnit);
				}
				// A tile is unblocked once no units remain, including a tile that began as a
				// zone-0 wall.
				if (grid[i,j].obj.Count<=0)
				{
					grid[i,j].isWall = false;
				}
			}
		}
	}

	public void TakePlaceOnIsland(Vector2 positionInGrid, Vector2 lengthXwidth, Unit addUnit, bool takePlace = true)
	{
		for(int i =(int)positionInGrid.x; i < positionInGrid.x + lengthXwidth.x; i++)
		{
			for(int j = (int)positionInGrid.y; j < positionInGrid.y+lengthXwidth.y; j++)
			{
				if (!grid[i,j].obj.Contains(addUnit))
				{
					grid[i,j].obj.Add(addUnit);
				}
				// With takePlace false, the unit is still recorded but the tiles are marked
				// unblocked.
				grid[i,j].isWall = takePlace;
			}
		}
	}

	public bool CheckPlace(Vector2 positionInGrid, Vector2 lengthXwidth)
	{
		bool canPlace = true;

		int maxIndX = (int)positionInGrid.x + (int)lengthXwidth.x;
		int maxIndY = (int)positionInGrid.y + (int)lengthXwidth.y;
		// The far edge index must stay strictly below the grid size. In a 10-wide grid, x 6 with
		// width 4 gives 10, so it is rejected.
		if (maxIndX < grid.GetLength(0) && maxIndY < grid.GetLength(1))
		{
			for(int i =(int)positionInGrid.x; i < positionInGrid.x + lengthXwidth.x; i++)
			{
				for(int j = (int)positionInGrid.y; j < positionInGrid.y+lengthXwidth.y; j++)
				{
					if (grid[i,j].isWall)
					{
						canPlace = false;
						break;
					}
				}
			}
		}
		else
		{
			canPlace = false;
		}

		return canPlace;
	}

	public bool CheckTile(int x, int y)
	{
		return grid[x,y].isWall;
	}
}
