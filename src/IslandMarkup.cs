/*
 * Builds a coloured grid display for each Island in the scene. Initialize maps palette index to
 * colour, then gives every island a child MapContainer, records the pair as a Grid in containers,
 * and attaches an IslandGridSwitcher holding that Grid and this component. containers stays null
 * until Initialize runs. CreateGrid copies an island's zone ids into its container, and ShowGrid
 * toggles every cell object. The component's own object is destroyed one frame after Start.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class IslandMarkup : MonoBehaviour
{

	public GameObject CellPrefab;
	public Dictionary<int, Color> IDColor; 

	public List<Grid> containers
	{
		get;
		private set;
	}

	private IEnumerator Start()
	{
		yield return null;
		Destroy(gameObject);
	}

	public class Grid
	{
		public MapContainer mapCont
		{
			get;
			set;
		}
		public Island island
		{
			get;
			set;
		}
	}

	public void ShowGrid(MapContainer mapCont, bool show)
	{
		CellEdit[,] cellArr = mapCont.Cells;

		
		int dimX = cellArr.GetLength(0);
		int dimY = cellArr.GetLength(1);
		
		for(int x = 0; x < dimX; x ++)
		{
			for(int y = 0; y < dimY; y ++)
			{
				CellEdit cur = cellArr[x,y];		
				cur.gameObject.SetActive(show);
			}
		}
	}
	
	public void Initialize()
	{
		IDColor = new Dictionary<int, Color>();
		int colorInd = 0;
		foreach (string col in Colors.colors)
		{
			IDColor.Add(colorInd, Colors.HexToColor(col));
			colorInd++ ;
		}

		initIslands();
	}

	public void CreateGrid(MapContainer mapCont, Island island)
	{
		int cells = island.cells;
		int rows = island.rows;
		mapCont.CreateNewMap(cells, rows, mapCont.map);
		mapCont.transform.localPosition = Vector3.zero;
		mapCont.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
		for(int i = 0; i < rows; i ++)
		{
			for(int j = 0; j < cells; j ++)
			{
				// The island grid is indexed [cell, row], so j walks cells as x and i walks rows
				// as y, in the same order SetMapBlock takes.
				int id = island.grid[j, i].zoneId;
				mapCont.map.SetMapBlock(j, i, id);
			}
		}
	}

	List<Island> GetIslandList()
	{
		Island[] island = FindObjectsOfType<Island>();
		return island.ToList();
	}

	void initIslands()
	{
		List<Island> islandList = GetIslandList();
		containers = new List<Grid>(islandList.Count);
		foreach(Island isl in islandList)
		{
			GameObject tmp_obj = new GameObject("Grid Container");
			tmp_obj.transform.parent = isl.transform;
			MapContainer mapCont = tmp_obj.AddComponent<MapContainer>();

			mapCont.Initialize(IDColor, CellPrefab);

			Grid tmp_Grid = new Grid(){mapCont = mapCont, island = isl};
			containers.Add(tmp_Grid);
			IslandGridSwitcher tmp_isSwitcher = isl.gameObject.AddComponent<IslandGridSwitcher>();
			tmp_isSwitcher.Initialize(tmp_Grid, this);
		}
	}
}
