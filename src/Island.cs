/*
 * Loads the island's tile grid from a JSON text resource and builds GridNode cells, where a map
 * value of 0 becomes a wall and any other value is the map id of the zone that owns the cell.
 * Start then either converts a bundled unit list into UnitsManager or loads the saved units and
 * territory from asset bundles. Placed units are clamped into the grid, given isometric positions
 * and sorting orders, and registered with UnitPool. When UnitPool reports that every unit is
 * loaded, open zones are read from WorldManager, which fires OnZoneOpen for each map id, and the
 * A* grid is rebuilt once UnitsManager finishes. GetIsland returns whichever island ran Start
 * last.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SettlersEngine;
using UnityEngine.SceneManagement;
using System;
using LitJson;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.IO;

public class Island : MonoBehaviour {
	public bool needLoadUnits;
	public int x;
	public int y;
	public Island[] adjacentIslands;
	public Vector2[] zoneResources;

	[HideInInspector]
	public string islandName;
    Dictionary<int, int> mapIdAndZoneSid = new Dictionary<int, int>();

    #region grids

    [HideInInspector]
	public int cells;
	[HideInInspector]
	public int rows;
	[HideInInspector]
	public GridNode[,] grid;

	#endregion
	[HideInInspector]
	public SpatialAStar<MyPathNode, object> aStar;
	[HideInInspector]
	public List<Replace> createdResources;
	[SerializeField] public IslandZoneManager zoneManager;



    /// <summary>
    /// Raw map values indexed [column, row], filled by LoadMap and read only by InitGrid.
    /// </summary>
    private int [,] islandMap;
	/// <summary>
	/// Grid position of the unit most recently placed by PlaceOnIsland; CalculateUnitDepth reads
	/// it, so a depth is only right for the unit whose position was just stored here.
	/// </summary>
	private Vector2 sortPosition;
	/// <summary>
	/// Holds zone map ids, not zone sids; it stays null until LoadOpenZone runs, so reading the
	/// field directly before then throws.
	/// </summary>
	private List<string> openZones;
	/// <summary>
	/// The "storage" object from GameData, keyed by unit sid; it supplies each unit's "area"
	/// footprint and "capacity".
	/// </summary>
	private JsonData storage;
	private static Island _island;
	/// <summary>
	/// Starts with an empty handler, so Invoke needs no null check, unlike OnZoneOpen below.
	/// </summary>
	public event System.Action<string> OnOpenZoneAction = a => { };

	/// <summary>
	/// Raised with a map id; every unit placed by PlaceOnIsland subscribes its Unblock here.
	/// </summary>
	public event System.Action<string> OnZoneOpen;

	public static Island GetIsland() {
		return _island;
	}

	#region public IsOpenZone

	public bool IsOpenZone(string mapId) {
		return OpenZones.Contains(mapId);
	}
	/// <summary>
	/// The first read lazily calls LoadOpenZone, so IsOpenZone works before units finish loading.
	/// </summary>
	private List<string> OpenZones {
		get
		{
			if (openZones == null)
			{
				LoadOpenZone();
			}

			return openZones;
		}
	}
	#endregion

	#region OpenIslandZone
	/// <summary>
	/// 
	/// Important! If you change code also need to chech these scripts:
	/// ArrowController check openZone 
	/// OpenZone at SpendTime check openZone 
	/// </summary>
	/// <param name="zoneId">Zone sid in sql</param>
	public void OpenIslandZone(string zoneId, bool openAdjacentIslands = true)
	{
		// WorldManager keeps open zones as ints but zonesData as strings; both adds are guarded,
		// so repeated calls add no duplicates, and a non-numeric zoneId throws FormatException.
		if (!WorldManager.instance.openZones.Contains(int.Parse(zoneId)))
        {
			WorldManager.instance.openZones.Add(int.Parse(zoneId));
			WorldManager.instance.helper.AddZoneToCurrentChanges(zoneId, islandName);
		}
		if (!WorldManager.instance.zonesData.ContainsKey(zoneId))
        {
			WorldManager.instance.zonesData.Add(zoneId, islandName);
        }
        // One zone sid can cover several map ids; each of them is marked open and its units are
        // unblocked.
        foreach (var mapId in zoneManager.GetMapId(zoneId))
        {
            if (!OpenZones.Contains(mapId))
            {
                OpenZones.Add(mapId);
            }

            // Fires even when the map id was already open, so subscribers can see Unblock more
            // than once.
            UnblockUnits(mapId);
        }

		// Adjacent islands are called with false, so the chain stops after one level; otherwise
		// two islands listing each other would recurse without end.
		if (openAdjacentIslands) {
            foreach (var island in adjacentIslands)
            {
                island.OpenIslandZone(zoneId, false);
            }
		}
        OpenZoneView(zoneId);
        OnOpenZoneAction.Invoke(zoneId);
	}
	#endregion
    /// <summary>
    /// Removes the zone's cover view: it runs the view's own DestroyObject, then destroys its
    /// GameObject one second later; zones without a view are skipped.
    /// </summary>
    private void OpenZoneView(string zoneId)
    {
        var zone = zoneManager.GetZoneStructure(zoneId);
        var zoneView = zone.ZoneView;
        
        if (zoneView == null) return;

        zoneView.DestroyObject();
        Destroy(zoneView.gameObject, 1);
    }

	#region OnHelp
	/// <summary>
	//Change map to specific zone in help station
	/// </summary>
	public void OnHelp(string zoneId, int iId) {
        zoneManager.MoveToZone(zoneId);
    }
	#endregion

	#region IsIslandAvailable
	/// <summary>
	/// Is islands first zone open?
	/// </summary>
	/// <returns></returns>
	public bool IsIslandAvailable() {
		// True as soon as any map id on this island is open.
		return OpenZones.Count > 0;
	}
	#endregion

	#region UpdatePathGrid
	/// <summary>
	/// Copies the wall flags into a fresh MyPathNode array and replaces aStar; it runs after units
	/// are placed, so walls set by UnitPlaceToGrid block paths.
	/// </summary>
	public void UpdatePathGrid () {
		MyPathNode[,] grd = new MyPathNode[cells,rows];
		for (int j=0;j<cells;j++) {
			for (int i=0;i<rows;i++) {
				bool traverseRequirement = grid[j,i].isWall;
				grd[j,i] = new MyPathNode () {
					IsWall = traverseRequirement,
			X=j,
			Y=i
				};
			}
		}

        aStar = new SpatialAStar<MyPathNode, object>(grd);
	}
	#endregion

	#region checkPlace
	/// <summary>
	/// Checks if the tile is free from buildings
	/// </summary>
	/// <returns><c>true</c>, if the place is free <c>false</c> otherwise.</returns>
	/// <param name="positioninGrid">Tile pos.</param>
	/// <param name="size">Building size.</param>
	public bool checkPlace(Vector2 positioninGrid, Vector2 size) {
		// Scans the footprint cells from start up to, but not including, start + size. For
		// example, position (3,4) with size (2,2) checks (3,4), (4,4), (3,5) and (4,5); negative
		// starts are clamped to 0 and ends to the grid size.
		int startX = (int)positioninGrid.x;
		int startY = (int)positioninGrid.y;
		int endX = startX + (int)size.x;
		int endY = startY + (int)size.y;
		if (startX < 0) {
			startX = 0;
		}
		if (startY < 0) {
			startY = 0;
		}
		if (endX >= grid.GetLength(0)) {
			endX = grid.GetLength(0);
		}
		if (endY >= grid.GetLength(1)) {
			endY = grid.GetLength(1);
		}

		for (int i = startX; i < endX; i++) {
			for (int j = startY; j < endY; j++) {
				if (grid [i, j].isWall) {
					return false;
				}
			}
		}
		return true;
	}
	#endregion

	/// <summary>
	/// Clamps each axis into [0, length-1]; on a 100x80 grid the input (-3, 500) becomes (0, 79).
	/// </summary>
	public Vector2Int CheckWorkerPlace(Vector2Int input) {

		Vector2Int movement = new Vector2Int(input.x, input.y);
		if (movement.x < 0) {
			movement.x = 0;
		}
		if (movement.y < 0) {
			movement.y = 0;
		}
		if (movement.x >= grid.GetLength(0)) {
			movement.x = grid.GetLength(0)-1;
		}
		if (movement.y >= grid.GetLength(1)) {
			movement.y = grid.GetLength(1)-1;
		}
        return movement;
	}
    #region GetUnitZoneId
    /// <summary>
    /// Gets the unit zone id.
    /// </summary>
    /// <returns>The zone sid of the tile under the unit.</returns>
    /// <param name="position">Units position.</param>
    public int GetUnitZoneId(Vector2 position)
    {
        // Truncates to a cell, reads its map id, asks zoneManager for the zone sid and parses it;
        // a position outside the grid throws.
        int x = (int)position.x;
        int y = (int)position.y;
        int gridId = grid[x, y].zoneId;
        return int.Parse(zoneManager.GetZoneSid(gridId.ToString()));
    }
    #endregion

    public string GetUnitMapId(Vector2 position)
    {
        int x = (int)position.x;
        int y = (int)position.y;
        
        // Returns the raw map id, which has the same form as the entries in openZones.
        string mapId = grid[x, y].zoneId.ToString();
        return mapId;
    }
    #region ConvertToUnityDimention
    /// <summary>
    /// Changes the coordinates to Flash coordinates to make them look isometrical.
    /// </summary>
    /// <returns>The unity dimension.</returns>
    /// <param name="position">Position to convert.</param>
    public static Vector2 ConvertToUnityDimention(Vector2 position)
    {
        // Takes the integer part of the absolute coordinates. For grid (2,6): x = (6-2)*0.44175/2
        // = 0.8835 and y = (6+2)*0.24225/2 = 0.969, and the result is (-0.8835, -0.969).
        float x = (int)Mathf.Abs(position.y) - (int)Mathf.Abs(position.x);
        x = x * 0.44175f / (float)2.0;

        float y = (int)Mathf.Abs(position.y) + (int)Mathf.Abs(position.x);
        y = y * 0.24225f / (float)2.0;

        return new Vector2(-x, -y);
    }
    #endregion

    #region Start
    void Start () {
		// The order matters: storage must be set before units are placed, and LoadMap must fill
		// islandMap before InitGrid reads it; the object name is both islandName and the resource
		// file name.
		_island = this;
		storage = GameData.instance.jsonData ["storage"];
		islandName = gameObject.name;

        LoadMap();
		
        InitGrid();

		// The conversion branch only fills UnitsManager.unitData; it instantiates nothing and
		// never subscribes OnUnitsLoad.
		if (needLoadUnits) {
			ConvertUnitsFromFlash (true);
		} else {
			Load ();
		}
        InitAllHighlighters();
    }
    #endregion

    /// <summary>
    /// Create and initialize zones CSHighlighterControllers
    /// Also highlighters destroys in their zones if zone was open
    /// </summary>
    void InitAllHighlighters()
    {
        zoneManager.InitHighlighters();
    }
    #region Map
    void LoadMap() {
		// Expects JSON with mapWidth, mapHeight and a flat mapArray under
		// Resources/Islands/<object name>.
		TextAsset mapFile = (TextAsset) Resources.Load("Islands/" + gameObject.name, typeof(TextAsset)) ;
		MemoryStream stream = new MemoryStream(mapFile.bytes);
		StreamReader reader = new StreamReader(stream);
		string text = reader.ReadToEnd();
		reader.Close();

		JsonData map = LitJson.JsonMapper.ToObject(text);

		cells = int.Parse(map ["mapWidth"].ToString());
		rows = int.Parse(map ["mapHeight"].ToString());

		JsonData mapArray = map ["mapArray"];

		islandMap = new int[cells, rows];

		// mapArray is read column by column, index = i*rows + u; with rows = 3, cell (1,2) comes
		// from index 5.
		int j = 0;
		for (int i = 0; i < cells; i++) {
			for (int u = 0; u < rows; u++) {
				islandMap [i, u] = int.Parse(mapArray [j].ToString());
				j++;
			}
		}
		//Resource unload
		Resources.UnloadAsset (mapFile);
	}
	#endregion

    #region GridInit
    void InitGrid() {
        grid = new GridNode[cells, rows];
        for (int i = 0; i < cells; i++)
        {
            for (int j = 0; j < rows; j++)
            {
                // This assignment is always replaced by one of the two branches below.
                grid[i, j] = new GridNode(0, false, new Positions(i, j));
                if (islandMap[i, j] == 0) {
					grid[i, j] = new GridNode(0, true, new Positions(i, j));		//Wall
                }
                else {
					grid[i, j] = new GridNode(islandMap[i, j], false, new Positions(i, j));
                }
            }
        }
    }
	#endregion

	void Load () {
        // A friend world always uses sid "1" for both its unit data and its territory bundle.
        string sid = WorldManager.instance.IsFriendWorld ? "1" : islandName;
		Dictionary<string, UnitData> islandData;
		if(WorldManager.instance.unitData.ContainsKey(sid))
		{
			islandData = WorldManager.instance.unitData[sid];
		}
		else
		{
			islandData = new Dictionary<string, UnitData>();
		}
		// UnitPool learns how many units to expect, and the handler is attached before any AddUnit
		// coroutine can finish.
		UnitPool.Instance.RegistrateLoadUnits (islandData.Count);
		UnitPool.OnAllUnitsLoad += OnUnitsLoad;
        // The territory and every unit load as separate coroutines at the same time, so units can
        // finish in any order.
        StartCoroutine(AddTerritory(sid));
        foreach (var data in islandData)
        {
            StartCoroutine(AddUnit(data.Value));
        }
	}

    IEnumerator AddTerritory(string sid)
    {
        if (PrefabsManager.instance.ContainsTerritory(sid) == false)
        {
            // A bundle is only fetched when PrefabsManager lacks the prefab; territory passes
            // false as the second argument.
            yield return StartCoroutine(AssetBundleLoader.instance.AddToPrefabsManager(sid, false));
        }
        yield return new WaitForSeconds(0.1f);

        var unitPrefab = PrefabsManager.instance.GetTerritory(sid);
        Instantiate(unitPrefab, transform.parent);
    }

    IEnumerator AddUnit(UnitData data)
    {
        if (PrefabsManager.instance.ContainsUnit(data.sid) == false)
        {
            yield return StartCoroutine(AssetBundleLoader.instance.AddToPrefabsManager(data.sid));
        }

        yield return new WaitForSeconds(0.1f);

        var unitPrefab = PrefabsManager.instance.GetUnit(data.sid);
        // Created at the origin; PlaceOnIsland sets its parent and local position.
        var unit = Instantiate(unitPrefab, Vector3.zero, Quaternion.identity);

        PlaceOnIsland(unit, data);
    }

    /// <summary>
    /// Keeps each renderer's offset from the first one while moving the whole set to the unit's
    /// depth; orders 5 and 7 at depth 640 become 640 and 642. TileDecor keeps its orders.
    /// </summary>
    public void UpdateSortingOrder(Unit unitScript)
    {
        if (Replace.Is<TileDecor>(unitScript)) { return; }
        
        var rendForUnit = unitScript.GetComponentsInChildren<SpriteRenderer>(true);
        int startOrder = rendForUnit[0].sortingOrder;
        foreach (SpriteRenderer rend in rendForUnit)
        {
            int buffOrder = rend.sortingOrder - startOrder;
            int orderForUnit = CalculateUnitDepth(unitScript);
            rend.sortingOrder = orderForUnit + buffOrder;
        }
    }

    void PlaceOnIsland(GameObject unit , UnitData data) {

		if (unit == null) {
			return;
		}
        var unitScript = unit.GetComponentInChildren<Unit>();
        // Subscribed before LoadOpenZone fires OnZoneOpen, so units in open zones get unblocked.
        OnZoneOpen += unitScript.Unblock;
        unitScript.unitData = data;
        string sid = unitScript.sid;

		Replace prefab = unitScript.replace;

        if (unitScript.type == "Resource")
        {
            createdResources.Add(prefab);
        }

        // Uses area w/h from storage as the footprint; a missing area or a parse failure falls
        // back to 1x1.
        if (storage.Keys.Contains(sid) && storage[sid].Keys.Contains("area"))
        {
            JsonData unitLinks = storage [unitScript.sid];
            try
            {
				unitScript.lengthXwidth = new Vector2(float.Parse(unitLinks ["area"]["w"].ToString()), float.Parse(unitLinks ["area"]["h"].ToString()));
            }
            catch
            {
				unitScript.lengthXwidth = Vector2.one ;
            }
		} else {
			unitScript.lengthXwidth = Vector2.one ;
		}
		Vector2 unitSize = unitScript.lengthXwidth;
		Vector2 setPosition = new Vector2(data.x, data.z);
		// Keeps the footprint inside the last row and column; with cells = 100 and width 3, x = 98
		// becomes 96.
		if (setPosition.x < 0) {
			setPosition.x = 0;
		}
		if (setPosition.x + unitSize.x > cells-1) {
			setPosition.x = cells-1-unitSize.x;
		}
		if (setPosition.y < 0) {
			setPosition.y = 0;
		}
		if (setPosition.y + unitSize.y > rows-1) {
			setPosition.y = rows-1-unitSize.y;
		}
        sortPosition = setPosition;
        unit.transform.parent = transform;

		prefab.unitIsland = this;
		prefab.id = data.id;

		prefab.positionInGrid = setPosition;

        // Every unit starts blocked and is freed only through OnZoneOpen.
        prefab.isBlocked = true;

        if (WorldManager.instance.worldState == WorldState.FRIEND_WORLD)
        {
            prefab.isStatic = true;
        }

        setPosition = ConvertToUnityDimention(setPosition);
		
        //Convert grid positon to zone id 
        int zoneId = grid[(int)prefab.positionInGrid.x, (int)prefab.positionInGrid.y].zoneId;

        string zoneSid = zoneManager.GetZoneSid(zoneId.ToString());
        float posZ = zoneManager.GetZoneOffsetZ(int.Parse(zoneSid)); 

        unit.transform.localPosition = new Vector3(setPosition.x, setPosition.y, posZ);
		UpdateSortingOrder(unitScript);

        UnitsManager.instance.AddUnit(unitScript);
        UnitPool.Instance.AddUnit(prefab.id, unitScript);

	}

	/// <summary>
	/// The sum simplifies to 2*(x + y + width); size.y cancels out. Position (10,20) with size
	/// (2,3) gives corners (7,23) and (12,22), a sum of 64, and a depth of 640.
	/// </summary>
	int CalculateUnitDepth (Unit unit){
		Vector2 firstPosition = new Vector2 (sortPosition.x - unit.lengthXwidth.y, sortPosition.y + unit.lengthXwidth.y);
		Vector2 secondPosition = new Vector2 (sortPosition.x + unit.lengthXwidth.x, sortPosition.y + unit.lengthXwidth.x);
		return System.Convert.ToInt32((firstPosition.x + secondPosition.x + firstPosition.y + secondPosition.y) * 10f); ;
	}

    /// <summary>
    /// Records the unit in every footprint cell, skipping duplicates. Ground-attached units
    /// (TileDecor or walkers) leave cells walkable, while all other units turn the cells into
    /// walls, and that loop ignores cells outside the grid.
    /// </summary>
    public void UnitPlaceToGrid(Unit unit) {
        if (unit == null) {
			return;
		}

		Vector2 positionInGrid = unit.replace.positionInGrid;
		Vector2 size = unit.lengthXwidth;
		bool isAttachedToGround = (Replace.Is<TileDecor>(unit)||unit.replace.isWalker);
		if (isAttachedToGround)
		{
			for (var i = (int)positionInGrid.x; i < positionInGrid.x + size.x; i++)
			{
				for (var j = (int)positionInGrid.y; j < positionInGrid.y + size.y; j++)
				{
                    if (!grid[i, j].obj.Contains(unit))
                        grid[i, j].obj.Add(unit);
				}
			}
		} else {
			for (var i = (int)positionInGrid.x; i < positionInGrid.x + size.x; i++)
			{
				for (var j = (int)positionInGrid.y; j < positionInGrid.y + size.y; j++)
				{
					try {
						grid[i, j].isWall = true;
						if(!grid[i,j].obj.Contains(unit))
							grid[i,j].obj.Add(unit);
					} catch{}
				}
			}
		}
	}

	/// <summary>
	/// Runs once: it opens the saved zones, preloads the worker prefab, unsubscribes itself, and
	/// defers UpdatePathGrid until UnitsManager reports all units loaded.
	/// </summary>
	void OnUnitsLoad() {
		LoadOpenZone ();
		LoadAdditionalPrefabs ();
        UnitPool.OnAllUnitsLoad -= OnUnitsLoad;
        UnitsManager.instance.InvokedOnAllUnitsLoad += UpdatePathGrid;
	}

	static void LoadAdditionalPrefabs () {
		PrefabsManager.instance.TryLoadUnit (WorkersModel.Worker.ToString (), null);
	}

	#region LoadOpenZone
	void LoadOpenZone()
	{
        // Rebuilt from scratch; zonesData covers every island, so zone sids unknown to this
        // island's zoneManager are skipped.
        openZones = new List<string>();
        foreach (var openZone in WorldManager.instance.zonesData)
        {
            var zoneSid = openZone.Key;

            if (!zoneManager.ContainsZoneId(zoneSid))
                continue;

            var mapIds = zoneManager.GetMapId(zoneSid);
            foreach (string mapId in mapIds)
            {
                openZones.Add(mapId);
                UnblockUnits(mapId);
            }

            OpenZoneView(zoneSid);
        }
	}
	#endregion

	void UnblockUnits(string mapId) {
		if (OnZoneOpen != null) {
			OnZoneOpen(mapId);
		}
	}

	/// <summary>
	/// Checks if this grid is open, disables buttons under not opened zones
	/// </summary>
	/// <returns><c>true</c>, if this grid is open, <c>false</c> otherwise.</returns>
	/// <param name="i">The x coordinate.</param>
	/// <param name="j">The y coordinate.</param>
	public bool IsThisGridIsOpen(int i, int j)
	{
		// Compares the cell's map id with openZones; a cell outside the grid throws.
		string openedZone = grid[i, j].zoneId.ToString();
		bool isOpened = OpenZones.Contains(openedZone);
		return isOpened;
    }

	/// <summary>
	/// Each zoneResources entry pairs a resource id (x) with a map id (y); every matching entry
	/// opens its zone, along with the same zone on adjacent islands.
	/// </summary>
	public void CheckTreasureResource(int resourceId)
    {
		for (int i = 0; i < zoneResources.Length; i++)
		{
			if((int)zoneResources[i].x != resourceId)
            {
				continue;
            }

			string zoneId = zoneManager.GetZoneSid(((int)zoneResources[i].y).ToString());
			OpenIslandZone(zoneId);
        }
    }


	#region convertFromFlash

	/// <summary>
	/// Reads Resources/ToConvert/&lt;object name&gt; as a UnitData array with Json.NET; member
	/// errors are logged and marked handled, so bad fields are skipped instead of stopping the
	/// load.
	/// </summary>
	void ConvertUnitsFromFlash (bool convertId) {
		TextAsset mapFile = (TextAsset) Resources.Load("ToConvert/" + gameObject.name, typeof(TextAsset)) ; 
		MemoryStream stream = new MemoryStream(mapFile.bytes);
		StreamReader reader = new StreamReader(stream);
		string text = reader.ReadToEnd();
		reader.Close();

		int lastX = x;
		int lastY = y;
		x = lastX;
		y = lastY;

        var serializerSettings = new JsonSerializerSettings()
        {
            NullValueHandling = NullValueHandling.Ignore,
            Error = (o, e) =>
            {
                Debug.Log($"Deserialize error: {(e.ErrorContext.Error.InnerException ?? e.ErrorContext.Error).Message}");
                Debug.Log($"Member: {e.ErrorContext.Member.ToString()}");
                Debug.Log($"object: {e.ErrorContext.OriginalObject.ToString()}");

                e.ErrorContext.Handled = true;
            }
        };
        var flashUnits = JsonConvert.DeserializeObject<UnitData[]>(text, serializerSettings);
        
        // Units outside the grid are dropped. Kept units are shifted by this island's x and y,
        // given the next UnitsManager id, and given a capacity from storage or 0, then stored
        // under that id as a string.
        foreach (var unit in flashUnits)
        {
            // checking units positions
            if (IsUnitPositionWrong(unit))
                continue;

            unit.x += x;
            unit.z += y; // most shitiest thing i've ever seen, but ok
            // The counter is incremented before use, so ids are sequential and never reuse the
            // previous value.
            UnitsManager.instance.id++;
            unit.id = UnitsManager.instance.id;
            unit.formulaId = new List<string>();
            
			if(storage.Keys.Contains(unit.sid) && storage[unit.sid].Keys.Contains("capacity")){
				unit.capacity = int.Parse(storage[unit.sid]["capacity"].ToJson());
			} else {
				unit.capacity = 0;
            }

            UnitsManager.instance.unitData.Add(UnitsManager.instance.id.ToString(), unit);

            bool IsUnitPositionWrong(UnitData unitRecord)
            {
                return unit.x < 0 || unit.z < 0 || unit.x > cells || unit.z > rows;
            }
        }
	}
	#endregion

	#region GetRandomEmptyPositionOfTerrirory

	/// <summary>
	/// Returns Positions points for Territory && Building
	/// Cannot be positioned on grid borders
	/// </summary>
	/// <returns>The random empty position of terrirory.</returns>
	public Positions GetRandomEmptyPositionOfTerrirory(string zoneId = null) {
        // Collects non-wall cells more than 40 cells from every edge, optionally limited to one
        // zone sid, and picks one uniformly; on a 200-wide grid x runs from 41 to 159, and null
        // means no cell qualified.
        List<Positions> allPositions = new List<Positions> ();

        int padding = 40;
        int width = grid.GetLength(0);
        int height = grid.GetLength(1);

        foreach (GridNode item in grid) {
			if (zoneId == null || zoneManager.GetZoneSid(item.zoneId.ToString()) == zoneId) {
				if (!item.isWall && item.position.x < width - padding && item.position.x > padding && item.position.y < height - padding && item.position.y > padding) {
					allPositions.Add (item.position);
				}
			}
		}
		int rand; 
		if (allPositions.Count > 0) {
			rand = UnityEngine.Random.Range (0, allPositions.Count);
		} else {
			return null;
		}

		return allPositions[rand];
	}
	#endregion
    /// <summary>
    /// Searches square rings of radius 0 to 19 around the target, and at each radius checks the
    /// top, bottom, left and right sides. The first free cell wins; otherwise the grid center is
    /// returned even if it is a wall. The target itself must lie inside the grid.
    /// </summary>
    public Vector2Int GetEmptyPositionNearTarget(Vector2Int target) {
        for (int i = 0; i < 20; i++)
        {
            if (i < 1) {
                if (i == 0 && !grid[target.x, target.y].isWall)
                {
                    return target;
                }
            }
            else
            {
                for (int j = -i; j < i; j++)
                {
                    if (target.y + i < grid.GetLength(1) && target.x + j >= 0 && target.x + j < grid.GetLength(0) && !grid[target.x + j, target.y + i].isWall)
                    {
                        return new Vector2Int(target.x + j, target.y + i);
                    }
                    else if (target.y - i >= 0 && target.x - j >= 0 && target.x - j < grid.GetLength(0) && !grid[target.x - j, target.y - i].isWall)
                    {
                        return new Vector2Int(target.x - j, target.y - i);
                    }
                    else if (target.x - i >= 0 && target.y + j >= 0 && target.y + j < grid.GetLength(1) && !grid[target.x - i, target.y + j].isWall)
                    {
                        return new Vector2Int(target.x - i, target.y + j);
                    }
                    else if (target.x + i < grid.GetLength(0) && target.y - j >= 0 && target.y - j < grid.GetLength(1) && !grid[target.x + i, target.y - j].isWall)
                    {
                        return new Vector2Int(target.x + i, target.y - j);
                    }
                }
            }
        }
        return new Vector2Int(grid.GetLength(0) / 2, grid.GetLength(1) / 2);
    }
    /// <summary>
    /// One tile: the zone map id (0 for map walls), whether it blocks movement, the units covering
    /// it, and its coordinates.
    /// </summary>
    public class GridNode
    {
        public int zoneId;
    	public bool isWall;
    	public List<Unit> obj;
    	public Positions position;

        public GridNode(int setId, bool setWall, Positions pos)
        {
            zoneId = setId;
            isWall = setWall;
            obj = new List<Unit>();
			position = pos;
        }
    }
}
#region Positions
[Serializable]
public class Positions {
	public int x, y;
	public Positions (int positionX, int positionY) {
		x = positionX;
		y = positionY;
	}

	/// <summary>
	/// Only (0,0) counts as empty, so a real position at the origin reads as empty.
	/// </summary>
	public bool isEmpty() {
		if (x == 0 && y == 0) {
			return true;
		} else {
			return false;
		}
	}
}
#endregion
