/*
 * Runs a grid mining mini-game: tile data lives in a flat list (allPositions) laid out eight per
 * row, with a parallel list of spawned MineItem objects at the same indices. OpenWindow validates
 * the sid, then Initialization loads block settings from game data, rebuilds the map from
 * mineSaves or a starting layout, and spawns tiles. Drag tools highlight tiles through the Switch
 * methods and break them through KickAll. CheckNewFloor watches row five; when it opens, Floor is
 * incremented, and its setter may append generated rows before MoveDown scrolls up one row and
 * drops the top row from both lists. The map is written back to mineSaves strings on pause, quit
 * and close, and banCheckingFloor blocks closing and re-checking while a scroll is pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using Random = UnityEngine.Random;

public class MineWindow : Window
{
    public GameObject ScrollView => scrollView.gameObject;
    
    /// <summary>
    /// Set from contentParams in OpenWindow and used in Initialization to pick the storage entry,
    /// so OpenWindow must run before Initialization.
    /// </summary>
    private string _sid;
    /// <summary>
    /// Only filled by TryParse in OpenWindow, where a failed parse closes the window instead of
    /// initializing it.
    /// </summary>
    private int _intSid;
    
    #region Screen Props
    [Header("Backgrounds:")]
    [SerializeField] private Transform back1;
    [SerializeField] private Transform back2;
    
    [SerializeField] private UILabel titleLabel;
    [SerializeField] private UILabel timerLabel;

    public Transform treasureBackground;
    #endregion

    #region Floor Params
    [SerializeField] private UILabel    floorNumber;
    [SerializeField] private Transform  floorSlider;

    /// <summary>
    /// Backed by mineSaves so the floor persists between sessions. Every assignment, including ++,
    /// runs AddFloors, which may generate rows and always starts the MoveDown coroutine.
    /// </summary>
    private int Floor
    {
        get { return EventsManager.Instance.mineSaves.floor; }
        set 
        { 
            EventsManager.Instance.mineSaves.floor = value;
            AddFloors();
        }
    }
    #endregion

    #region Mine Item Props
    [SerializeField] private GameObject mineItemPrefab;
    /// <summary>
    /// Splits the wall budget in GenerateWalls: the (1 - wallDensity) share is placed as separated
    /// seeds, and the wallDensity share is grown next to those seeds.
    /// </summary>
    [SerializeField] [Range(0, 1)] private float wallDensity = 0.25f;
    /// <summary>
    /// Slot order matters: 0 is Shatla (hammer), 1 is ShatlaBoom (dynamite) and 2 is ShatlaRed
    /// (mercury), as UpdateKickItems and KickAll index them.
    /// </summary>
    [SerializeField] private List<KickMineItems> kickMineItems;
    [HideInInspector] public KickMineItems selectedItem;

    private JsonData     _data;
    /// <summary>
    /// Set once a treasure land is generated at Floor 193 or above; from then on KickAll ignores
    /// every use.
    /// </summary>
    private bool         blockShacklakaBoom;

    private int ganarateTo;
    private int treasuresFreq;
    /// <summary>
    /// Row width. Most index arithmetic in this class hard-codes 8, so this value and those
    /// literals must stay equal.
    /// </summary>
    private const int tilesInRaw = 8;
    private int maxTilesCount;
    /// <summary>
    /// Scratch buffer that GanarateNewPart fills and that GenerateWalls, AddWallNearOther and
    /// GenerateSomething edit in place.
    /// </summary>
    private byte[] partPositions;
    
    /// <summary>
    /// Floor at load time, used by SpawnNewItems to offset new tiles for the rows the grid has
    /// already scrolled past.
    /// </summary>
    private int startFloor;

    /// <summary>
    /// True from the moment CheckNewFloor finds an open tile in row five until MoveDown finishes,
    /// so floor checks, help and close requests are ignored during the scroll.
    /// </summary>
    private bool banCheckingFloor;
    
    [HideInInspector] public bool isTreasurePosChanged;
    #endregion

    #region Smash Props
    [SerializeField] private GameObject dynamiteDragGO;
    [SerializeField] private GameObject mercuryDragGO;
    [SerializeField] private GameObject hammerDragGO;
    [HideInInspector] public bool isBackChangedOnce;
    #endregion

    #region MineMethods
    /// <summary>
    /// Kept index-aligned with allPositions: MoveDown removes the head of both together and
    /// renumbers the values.
    /// </summary>
    private List<MineItem> mineItems;
    private List<MineItemValue> allPositions;
    [SerializeField] private List<MineBordersSprites> bordersSprite;
    #endregion
    
    private static MineWindow _instance;
    public static MineWindow Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<MineWindow>();
            }
            return _instance;
        }
    }

    private void UpdateMineTime()
    {
        // Tick handler: while finish is positive it shows the remaining time, otherwise it
        // unsubscribes itself and closes the window.
        if (EventsManager.Instance.finish > 0)
        {
            timerLabel.text = TimeConverter.timeToDaysWithHours(EventsManager.Instance.finish - UnixTime.instance.GetNowTime());
        }
        else
        {
            Timer.OnTick -= UpdateMineTime;
            CloseWindow();
        }
    }
    
    protected override void Initialization()
    {
        base.Initialization();
        isBackChangedOnce = false;
        
        titleLabel.text = Lang.localeDictionary["flash:1510757751141"];

        blockShacklakaBoom = false;
        Stock.OnStockUpdate += UpdateKickItems;
        UpdateKickItems();

        // Reset to 9 on every open; GenerateTreasureLand sets it to 0 when it builds a land at
        // Floor 193 or above.
        EventsManager.Instance.mineSaves.openedLastTreasures = 9;

        selectedItem = kickMineItems[0];
        isTreasurePosChanged = false;

        // Settings come from storage[_sid], so this must follow OpenWindow's assignment of _sid.
        _data = GameData.instance.jsonData["storage"][_sid];
        ganarateTo = int.Parse(_data["generateTo"].ToString());
        treasuresFreq = int.Parse(_data["fTreasure"].ToString());

        // Whole-map tile budget, for example generateTo 200 gives 1600; AddWallNearOther uses it
        // as a bound.
        maxTilesCount = ganarateTo * tilesInRaw;

        // On a reopen the lists already exist, so tiles are kept and only the slider and floor
        // check refresh. The timer subscription below happens only on the first build.
        if (mineItems != null &&
            allPositions != null)
        {
            banCheckingFloor = false;
            UpdateFloorSlider();
            CheckNewFloor();
            return;
        }
        
        Timer.OnTick += UpdateMineTime;
        
        mineItems = new List<MineItem>();
        allPositions = new List<MineItemValue>();

        ChooseKickItem();
        // Order matters: GetFromPrefs fills allPositions before AddItemsToGrid spawns a MineItem
        // per entry, and item borders are drawn before fog borders.
        GetFromPrefs();
        AddItemsToGrid();
        
        UpdateFloorSlider();
        
        foreach (var mineItem in mineItems)
        {
            UpdateItemBorders(mineItem);
        }
        
        foreach (var mineItem in mineItems)
        {
            UpdateFogBorders(mineItem);
        }
        
        CheckNewFloor();
    }

    private void UpdateKickItems()
    {
        kickMineItems[0].Count = Stock.instance.GetMaterialCount(MaterialId.Shatla);
        kickMineItems[1].Count = Stock.instance.GetMaterialCount(MaterialId.ShatlaBoom);
        kickMineItems[2].Count = Stock.instance.GetMaterialCount(MaterialId.ShatlaRed);

        hammerDragGO.SetActive(kickMineItems[0].Count > 0);
        dynamiteDragGO.SetActive(kickMineItems[1].Count > 0);
        mercuryDragGO.SetActive(kickMineItems[2].Count > 0);
    }

    private void UpdateFloorSlider()
    {
        floorNumber.text = Floor + "/" + ganarateTo;
        // Maps Floor/ganarateTo onto y from 185 down to -215; for example Floor 50 of 200 gives t
        // 0.25 and y 85. The float cast avoids integer division, and Vector3.Lerp clamps t above
        // 1.
        floorSlider.localPosition = Vector3.Lerp(new Vector3(floorSlider.localPosition.x, 185, floorSlider.localPosition.z), new Vector3(floorSlider.localPosition.x, -215, floorSlider.localPosition.z), (float) Floor / ganarateTo);
    }

    private void AddItemsToGrid()
    {
        foreach (var mineItemValue in allPositions)
        {
            // The list position gives column and row, for example index 13 gives column 5, row 1
            // and local position (400, -80). IndexOf works because every value is a separate
            // object.
            Positions currentPosition = new Positions(allPositions.IndexOf(mineItemValue) % 8,allPositions.IndexOf(mineItemValue) / 8);
            var newMineItemGO = NGUITools.AddChild(grid, mineItemPrefab);
            newMineItemGO.transform.localPosition = new Vector3(80 * currentPosition.x ,-80 * currentPosition.y);
            objectsToClear.Add(newMineItemGO);
            mineItems.Add(newMineItemGO.GetComponent<MineItem>());
            // Types "0" and "8" get no block data; every other type is looked up under
            // _data["blocks"].
            mineItems.Last().Initialization(mineItemValue, mineItemValue.type.Equals("0") || mineItemValue.type.Equals("8") ? null : _data["blocks"][mineItemValue.type]);
        }
    }

    private void UpdateFogBorders(MineItem mineItem)
    {
        // Side codes are 0 top, 1 left, 2 bottom, 3 right. Each side gets whether that neighbour's
        // fog is active, and a missing neighbour or a row wrap gets false. The item must already
        // be in mineItems.
        int index = mineItems.IndexOf(mineItem);

        // TOP NEIGHBOUR
        if (index - 8 >= 0)
        {
            mineItem.UpdateFogBorder(mineItems[index - 8].fogGO.activeSelf, 0);
        }
        else
        {
            mineItem.UpdateFogBorder(false, 0);
        }
        
        // LEFT NEIGHBOUR
        if (index - 1 >= 0)
        {
            // index % 8 == 0 is column 0, whose index - 1 is the last tile of the row above, so
            // that side is treated as an edge.
            if (index % 8 != 0 || index == 0)
            {
                mineItem.UpdateFogBorder(mineItems[index - 1].fogGO.activeSelf, 1);
            }
            else
            {
                mineItem.UpdateFogBorder(false, 1);
            }
        }
        else
        {
            mineItem.UpdateFogBorder(false, 1);
        }
        
        // BOTTOM NEIGHBOUR
        if (index + 8 < mineItems.Count())
        {
            mineItem.UpdateFogBorder(mineItems[index + 8].fogGO.activeSelf, 2);
        }
        else
        {
            mineItem.UpdateFogBorder(false, 2);
        }
        
        // RIGHT NEIGHBOUR 
        if (index + 1 < mineItems.Count())
        {
            // (index + 1) % 8 == 0 is column 7, whose index + 1 starts the next row, so that side
            // is treated as an edge.
            if ((index + 1) % 8 != 0 || index == 0)
            {
                mineItem.UpdateFogBorder(mineItems[index + 1].fogGO.activeSelf, 3);
            }
            else
            {
                mineItem.UpdateFogBorder(false, 3);
            }
        }
        else
        {
            mineItem.UpdateFogBorder(false, 3);
        }
    }
    
    private void UpdateItemBorders(MineItem mineItem)
    {
        // Same neighbour geometry as UpdateFogBorders, but it passes the neighbour's tile type
        // together with the sprite table, and TopNothing where there is no neighbour.
        int index = mineItems.IndexOf(mineItem);
        
        // TOP NEIGHBOUR
        if (index - 8 >= 0)
        {
            mineItem.UpdateBorder(mineItems[index - 8].myTileType ,bordersSprite, 0);
        }
        else
        {
            mineItem.UpdateBorder(MineTileType.TopNothing ,bordersSprite, 0);
        }
        
        // LEFT NEIGHBOUR
        if (index - 1 >= 0)
        {
            if (index % 8 != 0 || index == 0)
            {
                mineItem.UpdateBorder(mineItems[index - 1].myTileType ,bordersSprite, 1);
            }
            else
            {
                mineItem.UpdateBorder(MineTileType.TopNothing ,bordersSprite, 1);
            }
        }
        else
        {
            mineItem.UpdateBorder(MineTileType.TopNothing ,bordersSprite, 1);
        }
        
        // BOTTOM NEIGHBOUR
        if (index + 8 < mineItems.Count())
        {
            mineItem.UpdateBorder(mineItems[index + 8].myTileType ,bordersSprite, 2);
        }
        else
        {
            mineItem.UpdateBorder(MineTileType.TopNothing ,bordersSprite, 2);
        }
        
        // RIGHT NEIGHBOUR 
        if (index + 1 < mineItems.Count())
        {
            if ((index + 1) % 8 != 0 || index == 0)
            {
                mineItem.UpdateBorder(mineItems[index + 1].myTileType ,bordersSprite, 3); 
            }
            else
            {
                if (index + 1 < mineItems.Count())
                {
                    mineItem.UpdateBorder(MineTileType.TopNothing ,bordersSprite, 3);
                }
            }
        }
    }

    public void UpdateFogNeighbours(MineItem mineItem)
    {
        // Called after a tile's fog changes: it redraws the fog borders of its four orthogonal
        // neighbours but not of the tile itself.
        int index = mineItems.IndexOf(mineItem);
        
        // TOP NEIGHBOUR
        if (index - 8 >= 0)
        {
            UpdateFogBorders(mineItems[index - 8]);
        }
        
        // LEFT NEIGHBOUR
        if (index - 1 >= 0)
        {
            if (index % 8 != 0 || index == 0)
            {
                UpdateFogBorders(mineItems[index - 1]);
            }
        }
        
        // BOTTOM NEIGHBOUR
        if (index + 8 < mineItems.Count())
        {
            UpdateFogBorders(mineItems[index + 8]);
        }
        
        // RIGHT NEIGHBOUR 
        if (index + 1 < mineItems.Count())
        {
            if ((index + 1) % 8 != 0 || index == 0)
            {
                UpdateFogBorders(mineItems[index + 1]);
            }
        }
    }

    public void UpdateNeighbours(MineItem mineItem)
    {
        // Redraws the item borders of the four orthogonal neighbours after this tile's type
        // changes, using the same edge rules as UpdateItemBorders.
        int index = mineItems.IndexOf(mineItem);
        
        // TOP NEIGHBOUR
        if (index - 8 >= 0)
        {
            UpdateItemBorders(mineItems[index - 8]);
        }
        
        // LEFT NEIGHBOUR
        if (index - 1 >= 0)
        {
            if (index % 8 != 0 || index == 0)
            {
                UpdateItemBorders(mineItems[index - 1]);
            }
        }
        
        // BOTTOM NEIGHBOUR
        if (index + 8 < mineItems.Count())
        {
            UpdateItemBorders(mineItems[index + 8]);
        }
        
        // RIGHT NEIGHBOUR 
        if (index + 1 < mineItems.Count())
        {
            if ((index + 1) % 8 != 0 || index == 0)
            {
                UpdateItemBorders(mineItems[index + 1]);
            }
        }
    }

    private void SpawnNewItems()
    {
        // Relies on mineItemValue.index equalling the list position, which MoveDown keeps true, so
        // only values appended after the last spawned tile are spawned.
        int lastIndex = mineItems.Last().mineItemValue.index;
        
        for (int i = lastIndex + 1; i < allPositions.Count(); i++)
        {
            Positions currentPosition = new Positions(i % 8, i / 8);
            var newMineItemGO = NGUITools.AddChild(grid, mineItemPrefab);
            // The extra -80 * (Floor - startFloor - 2) places tiles relative to the already
            // scrolled grid. For example i 48 (row 6) with Floor - startFloor 5 gives y -480 - 240
            // = -720.
            newMineItemGO.transform.localPosition = new Vector3(80 * currentPosition.x, -80 * currentPosition.y + -80 * (Floor - startFloor - 2));
            objectsToClear.Add(newMineItemGO);
            mineItems.Add(newMineItemGO.GetComponent<MineItem>());
            mineItems.Last().Initialization(allPositions[i],allPositions[i].type.Equals("0") || allPositions[i].type.Equals("8") ? null : _data["blocks"][allPositions[i].type]);
        }

        // Fog borders are refreshed for every tile because the old bottom row now has neighbours
        // beneath it.
        foreach (var mineItem in mineItems)
        {
            UpdateFogBorders(mineItem);
        }
    }

    private void UpdateBackground()
    {
        // The two backgrounds leapfrog: once one rises above 680 it is placed 680 below the other,
        // so the scroll never runs out of backdrop.
        if (back1.localPosition.y > 680)
        {
            back1.localPosition = new Vector3(back2.localPosition.x, back2.localPosition.y - 680, back2.localPosition.z);
        }
        
        if (back2.localPosition.y > 680)
        {
            back2.localPosition = new Vector3(back1.localPosition.x, back1.localPosition.y - 680, back1.localPosition.z);
        }
    }

    public void ChooseKickItem1()
    {
        // Acts only when the hammer stock is zero: it closes this window and opens the purchase
        // window for that material. The two methods below do the same for the other tools.
        if (kickMineItems[0].Count == 0)
        {
            CloseWindow();
            WindowManager.instance.helper.OpenPurchaseWindow(MaterialId.Shatla);
        }
    }

    public void ChooseKickItem2()
    {
        if (kickMineItems[1].Count == 0)
        {
            CloseWindow();
            WindowManager.instance.helper.OpenPurchaseWindow(MaterialId.ShatlaBoom);
        }
    }
    
    public void ChooseKickItem3()
    {
        if (kickMineItems[2].Count == 0)
        {
            CloseWindow();
            WindowManager.instance.helper.OpenPurchaseWindow(MaterialId.ShatlaRed);
        }
    }
    
    private void ChooseKickItem(int num = 0)
    {
        // Before clearing every flag it stores whichever slot was flagged as selectedItem, then
        // flags slot num (default 0).
        foreach (var item in kickMineItems)
        {
            if (item.isSelected)
            {
                selectedItem = item;
            }
            item.DiscardSelect();
        }
        kickMineItems[num].Select();
    }
    
    public void KickAll(Transform kickItemTransform, bool isDynamite, bool isHammer)
    {
        if (blockShacklakaBoom)
        {
            return;
        }
        
        MaterialId material;

        // Hammer wins over dynamite, and when neither flag is set the tool is mercury.
        if (isHammer)
        {
            material = MaterialId.Shatla;
        }
        else if (isDynamite)
        {
            material = MaterialId.ShatlaBoom;
        }
        else
        {
            material = MaterialId.ShatlaRed;
        }
    
        // Refreshes the slot count from stock before the use, so the label matches the stock even
        // if the use is rejected below.
        kickMineItems[isHammer ? 0 : isDynamite ? 1 : 2].Count = Stock.instance.GetMaterialCount(material);
    
        foreach (var mineItem in mineItems)
        {
            if (mineItem.isHovered)
            {
                // Sends the dragged tool back to its fixed dock position, one per tool, and clears
                // its on-tile flag before the tile is kicked.
                kickItemTransform.localPosition = isDynamite ? new Vector3(-410.0f, -11.0f, 0.0f) : !isHammer ? new Vector3(-410.0f, -140.0f, 0.0f) : new Vector3(-416.0f, 130.0f, 0.0f);
                kickItemTransform.gameObject.GetComponent<MineDragItem>().isOnMineItem = false;
                mineItem.Switch(false);
                // A hammer over a tile other than Ground, StrongGround or Treasure returns here,
                // before any later hovered tile is kicked and before any stock is taken.
                if (mineItem.myTileType != MineTileType.Ground && mineItem.myTileType != MineTileType.StrongGround && mineItem.myTileType != MineTileType.Treasure && material == MaterialId.Shatla)
                {
                    return;
                }
                mineItem.Kick();
            }
        }

        // One unit is taken per use, however many hovered tiles were kicked.
        Stock.instance.Take(material, 1);
    }
    
    public void SwitchMercury(MineItem mineItem, bool isSwitch)
    {
        // Highlights the 3x3 block around the tile. Left-side cells need index % 8 != 0 and
        // right-side cells need (index + 1) % 8 != 0; for example index 8 (column 0) gets 0, 1, 9,
        // 16 and 17.
        int index = mineItems.IndexOf(mineItem);
        
        // TOP NEIGHBOUR
        if (index - 8 >= 0)
        {
            mineItems[index - 8].Switch(isSwitch);
        }
        // TOP LEFT NEIGHBOUR
        if (index - 9 >= 0 && index % 8 != 0)
        {
            mineItems[index - 9].Switch(isSwitch);
        }
        // TOP RIGHT NEIGHBOUR
        if (index - 7 >= 0 && (index + 1) % 8 != 0)
        {
            mineItems[index - 7].Switch(isSwitch);
        }
        // LEFT NEIGHBOUR
        if (index - 1 >= 0 && index % 8 != 0)
        {
            mineItems[index - 1].Switch(isSwitch);
        }
        // BOTTOM NEIGHBOUR
        if (index + 8 < mineItems.Count())
        {
            mineItems[index + 8].Switch(isSwitch);
        }
        // BOTTOM LEFT NEIGHBOUR
        if (index + 7 < mineItems.Count() && index % 8 != 0)
        {
            mineItems[index + 7].Switch(isSwitch);
        }
        // BOTTOM RIGHT NEIGHBOUR
        if (index + 9 < mineItems.Count() && (index + 1) % 8 != 0)
        {
            mineItems[index + 9].Switch(isSwitch);
        }
        // RIGHT NEIGHBOUR 
        if (index + 1 < mineItems.Count() && (index + 1) % 8 != 0)
        {
            mineItems[index + 1].Switch(isSwitch);
        }
    }

    public void SwithHammer(MineItem mineItem, bool isSwitch)
    {
        mineItem.Switch(isSwitch);
    }

    public void SwitchDynamite(MineItem mineItem, bool isSwitch)
    {
        int index = mineItems.IndexOf(mineItem);
        // Rounds down to the row start, for example index 19 gives 16 and highlights 16 to 23, so
        // the whole row must be in mineItems.
        int trigerIndex = index / 8 * 8;

        for (int i = trigerIndex; i < trigerIndex + 8; i++)
        {
            mineItems[i].Switch(isSwitch);
        }
    }

    public void CheckNewFloor()
    {
        if (banCheckingFloor)
        {
            return;
        }
        banCheckingFloor = true;

        // Looks only at row five (indices 40 to 47), so allPositions must hold at least 48 values.
        // One open tile ("0" or "8") there triggers the descent.
        for (int i = 40; i < 48; i++)
        {
            if (allPositions[i].type == "0" || allPositions[i].type == "8")
            {
                // The ban stays set, and MoveDown clears it and calls this method again, so
                // several open rows descend one floor at a time.
                Floor++;
                return;
            }
        }

        banCheckingFloor = false;
    }

    private void AddFloors()
    {
        // Appends a random part on floors 7, 23, 39 and so on, and a treasure land on floors 2,
        // 18, 34 and so on. Either way, it spawns the new tiles and redraws all item borders.
        if ((Floor - 7) % 16 == 0)
        {
            GanarateNewPart();
            SpawnNewItems();
            foreach (var mineItem in mineItems)
            {
                UpdateItemBorders(mineItem);
            }
        }
        if ((Floor - 2) % 16 == 0)
        {
            GenerateTreasureLand();
            SpawnNewItems();
            foreach (var mineItem in mineItems)
            {
                UpdateItemBorders(mineItem);
            }
        }
        
        StartCoroutine(MoveDown());
        UpdateFloorSlider();
    }

    private IEnumerator MoveDown()
    {
        var prevPosition = grid.transform.localPosition;

        // 25 steps of 0.02 s lift the grid by one row (80.05, with an early stop at 80) and each
        // background by 25 in total.
        for (int i = 1; i <= 25; i++)
        {
            back1.localPosition = new Vector3(back1.localPosition.x, back1.localPosition.y + 1);
            back2.localPosition = new Vector3(back2.localPosition.x, back2.localPosition.y + 1);
            grid.transform.localPosition = Vector3.Lerp(prevPosition, new Vector3(prevPosition.x, prevPosition.y + 80.05f, prevPosition.z), (float)i / 25.0f);
            yield return new WaitForSeconds(0.02f);

            if (grid.transform.localPosition.y >= prevPosition.y + 80)
            {
                break;
            }
        }

        UpdateBackground();
        
        // Drops the scrolled-off top row from both lists and destroys its objects, then renumbers
        // the indices so they again equal list positions for SpawnNewItems.
        for (int i = 0; i < tilesInRaw; i++)
        {
            allPositions.RemoveAt(0);
            DestroyImmediate(mineItems[0].gameObject);
            mineItems.RemoveAt(0);
        }

        int k = 0;
        foreach (var mineItem in mineItems)
        {
            mineItem.mineItemValue.index = k;
            k++;
        }
        
        // The new top row lost its upper neighbours, so its item borders are redrawn.
        for (int i = 0; i < tilesInRaw; i++)
        {
            UpdateItemBorders(mineItems[i]);
        }

        banCheckingFloor = false;
        CheckNewFloor();
    }

    public void OpenHelpWindow()
    {
        // Ignored while a scroll is pending, matching CloseWindow's own guard.
        if (banCheckingFloor)
        {
            return;
        }
        
        CloseWindow();
        WindowManager.instance.AddWindowToQueue<MineHelpWindow>();
    }

    #region Save&Loadfunctions
    private void OnApplicationPause(bool pause)
    {
        SaveToPrefs();
    }

    private void OnApplicationQuit()
    {
        SaveToPrefs();
    }

    private void SaveToPrefs()
    {
        // Rebuilds both strings from scratch with one character per tile. Loading reads capacity
        // one character per tile, so every capacity must stay a single digit for the two strings
        // to line up.
        if (allPositions == null)
        {
            return;
        }
        EventsManager.Instance.mineSaves.currentMap = string.Empty;
        EventsManager.Instance.mineSaves.currentMapCapacity = string.Empty;
        var j = 0;
        foreach (var mineTileData in allPositions)
        {
            if (mineTileData != null)
            {
                EventsManager.Instance.mineSaves.currentMap += mineTileData.type;
                EventsManager.Instance.mineSaves.currentMapCapacity += mineTileData.capacity;
                if (mineTileData.isTreasureLastBottom)
                {
                    // Keeps the index of the last flagged tile; if none is flagged, the earlier
                    // saved value is left unchanged.
                    EventsManager.Instance.mineSaves.treasureLastIndexBottom = j;
                }
                j++;
            }
        }
    }

    private void GetFromPrefs()
    {
        // startFloor is one below the saved floor.
        startFloor = Floor - 1;
        
        // With no saved map the starting layout is built and saved at once, and the
        // bottom-treasure index is reset to -1.
        if (string.IsNullOrEmpty(EventsManager.Instance.mineSaves.currentMap))
        {
            EventsManager.Instance.mineSaves.treasureLastIndexBottom = -1;
            StartGenerateMap();
            SaveToPrefs();
        }
        else
        {
            AddPartToAllPositions(EventsManager.Instance.mineSaves.currentMap, true);
        }
    }

    /// <summary>
    /// Numbers entries from 0, so it only suits building allPositions from empty. Type '0' gets
    /// capacity 9. Other types take the saved capacity character at the same position when loading,
    /// or the block's kick value otherwise.
    /// </summary>
    private void AddPartToAllPositions(string types, bool isFromPrefs = false)
    {
        var blocks = _data["blocks"];
        var index = 0;
        foreach (var c in types)
        {
            if (c.Equals('0'))
            {
                allPositions.Add(new MineItemValue(c.ToString(), 9, index, false));
            }
            else
            {
                if (isFromPrefs)
                {
                    allPositions.Add(new MineItemValue(c.ToString(), byte.Parse(EventsManager.Instance.mineSaves.currentMapCapacity[index].ToString()), index, false));
                }
                else
                {
                    allPositions.Add(new MineItemValue(c.ToString(), byte.Parse(blocks[c.ToString()]["kick"].ToString()), index, false));
                }
            }
            index++;
        }
    }
    
    /// <summary>
    /// Appends each tile to allPositions and to both save strings, numbering from the current
    /// count. Types 0 and 8 get capacity 9, and in a treasure land tile 47 is flagged as the bottom
    /// treasure.
    /// </summary>
    private void AddPartToAllPositionsAndSaves(byte[] types, bool isTreasure)
    {
        var blocks = _data["blocks"];
        
        for (int i = 0; i < types.Length; i++)
        {
            var type = types[i];
            var isBottomTreasure = false;
            if (isTreasure && i == 47)
            {
                isBottomTreasure = true;
            }
            var tempType = type.ToString();
            EventsManager.Instance.mineSaves.currentMap += tempType;
            if (type == 0 || type == 8)
            {
                allPositions.Add(new MineItemValue(tempType, 9, allPositions.Count(), false));
                EventsManager.Instance.mineSaves.currentMapCapacity += 9;
            }
            else
            {
                var kick = byte.Parse(blocks[tempType]["kick"].ToString());
                var mineItemValue = new MineItemValue(tempType, kick, allPositions.Count(), isBottomTreasure);
                allPositions.Add(mineItemValue);
                EventsManager.Instance.mineSaves.currentMapCapacity += kick;
            }
        }
    }

    private void StartGenerateMap()
    {
        // Both strings hold one character per tile. Capacities come from block kick values here,
        // and SaveToPrefs in GetFromPrefs rewrites both strings right after.
        EventsManager.Instance.mineSaves.currentMap = "000000000000000022000012423404132211442423111221143211213212211412112331";
        EventsManager.Instance.mineSaves.currentMapCapacity = "000000000000000022000012921909112211992921111221191211211212211912112111";
        AddPartToAllPositions(EventsManager.Instance.mineSaves.currentMap);
    }

    private void GenerateTreasureLand()
    {
        // Six rows of 48 tiles start as type 0, then row one (8 to 15) becomes type 8.
        byte[] positions = new byte[48];

        for (int i = 0; i < positions.Length; i++)
        {
            positions[i] = 0;
        }
        
        for (int i = 8; i < 16; i++)
        {
            positions[i] = 8;
        }

        // Random.Range with ints excludes the maximum, so one of indices 2 to 5 in row zero gets
        // type 1, and the other inner tiles get 4.
        var randomTreasure = Random.Range(2, 6);
        
        for (int i = 1; i < 7; i++)
        {
            if (i == randomTreasure)
            {
                positions[i] = 1;
            }
            else
            {
                positions[i] = 4;
            }
        }
        
        var lastFloorTreasures = new List<int>();
        // Draws three distinct columns from 0 to 6 and writes types 5, 6 and 7 in draw order at 33
        // + column, which lands in indices 33 to 39.
        while (lastFloorTreasures.Count < 3)
        {
            var tempPos = Random.Range(0, 7);
            if (!lastFloorTreasures.Contains(tempPos))
            {
                lastFloorTreasures.Add(tempPos);
            }
        }

        byte j = 5;
        
        foreach (var t in lastFloorTreasures)
        {
            positions[33 + t] = j;
            j++;
        }
        
        positions[0] = 4;
        positions[7] = 4;
        
        positions[40] = 4;
        positions[47] = 4;
        
        // Row five keeps type 4 at its ends; one of indices 42 to 45 gets type 1 only while Floor
        // is below 193.
        randomTreasure = Random.Range(42, 46);
        
        for (int i = 41; i < 47; i++)
        {
            if (i == randomTreasure && Floor < 193)
            {
                positions[i] = 1;
            }
            else
            {
                positions[i] = 4;
            }
        }

        if (Floor >= 193)
        {
            EventsManager.Instance.mineSaves.openedLastTreasures = 0;
            blockShacklakaBoom = true;
        }
        
        AddPartToAllPositionsAndSaves(positions, true);
    }

    private void GanarateNewPart(bool isSpawn = false)
    {
        // Integer division sets the part size, for example 200 / 16 = 12 rows, giving 96 tiles,
        // all starting as type 1. Walls (4) are placed first, then types 2 and 3 fill the
        // remaining type 1 tiles.
        partPositions = new byte[ganarateTo / treasuresFreq * tilesInRaw];
        
        for (int i = 0; i < partPositions.Length; i++)
        {
            partPositions[i] = 1;
        }

        GenerateWalls();
        
        GenerateSomething("2");
        GenerateSomething("3");

        AddPartToAllPositionsAndSaves(partPositions, false);
    }
    
    private void GenerateWalls()
    {
        // Frequency is a percentage of the part's tiles. For example, frequency 20, 96 tiles and
        // density 0.25 run the seed loop while i < 14.4 (15 seeds) and the growth loop while i <
        // 4.8 (5 grown).
        float percentOfWalls = int.Parse(_data["blocks"]["4"]["frequency"].ToString());

        var wallPositions = new List<int>();
        for (int i = 0; i < 0.01f * (1 - wallDensity) * percentOfWalls * partPositions.Length; i++)
        {
            // Seeds avoid the first and last row of the part and any tile orthogonally next to an
            // earlier seed; a rejected draw repeats via i--, so a crowded part retries many times.
            int rand = Random.Range(tilesInRaw, partPositions.Length - tilesInRaw);
            
            if (wallPositions.Contains(rand - 1) || wallPositions.Contains(rand + 1) || wallPositions.Contains(rand - tilesInRaw) || wallPositions.Contains(rand + tilesInRaw))
            {
                i--;
            }
            else
            {
                partPositions[rand] = 4;
                wallPositions.Add(rand);
            }
        }
        
        for (int i = 0; i < (float)wallDensity * 0.01f * percentOfWalls * partPositions.Length; i++)
        {
            // A failed growth attempt repeats via i-- until enough walls are grown.
            if (!AddWallNearOther(wallPositions))
            {
                i--;
            }
        }
    }

    private bool AddWallNearOther(List<int> wallPositions)
    {
        // Direction codes are 0 up, 1 left, 2 down, 3 right from a random seed. Grown walls are
        // not added to wallPositions, so growth always starts from a seed.
        int rand = Random.Range(0, 4);
        int randPos = wallPositions[Random.Range(0, wallPositions.Count)];
        switch (rand)
        {
            case 0:
                // Fails when the target is out of range or is no longer a plain type 1 tile, and
                // the caller then retries.
                if (randPos < 16 || !(partPositions[randPos - tilesInRaw] == 1))
                {
                    return false;
                }
                partPositions[randPos - tilesInRaw] = 4;
                break;
            case 1:
                if (randPos < 1 || !(partPositions[randPos - 1] == 1))
                {
                    return false;
                }
                partPositions[randPos - 1] = 4;
                break;
            case 2:
                if (randPos + 16 >= maxTilesCount || !(partPositions[randPos + tilesInRaw] == 1))
                {
                    return false;
                }
                partPositions[randPos + tilesInRaw] = 4;
                break;
            case 3:
                if (randPos + 1 >= maxTilesCount || !(partPositions[randPos + 1] == 1))
                {
                    return false;
                }
                partPositions[randPos + 1] = 4;
                break;
        }
        return true;
    }
    
    private void GenerateSomething(string id)
    {
        float percentOfSomething = int.Parse(_data["blocks"][id]["frequency"].ToString());
        
        // Places frequency percent of the tiles as this type on random type 1 tiles; for example
        // 10 percent of 96 runs while i < 9.6, placing 10. Hitting a non-1 tile retries via i--.
        for (int i = 0; i < 0.01f * percentOfSomething * partPositions.Length; i++)
        {
            var s = Random.Range(0, partPositions.Length);
            
            if (!(partPositions[s] == 1))
            {
                i--;
            }
            else
            {
                partPositions[s] = byte.Parse(id);
            }
        
        }
    }
    #endregion
    
    public override void OpenWindow(int id, System.Collections.Hashtable contentParams = null)
    {
        base.OpenWindow(id, contentParams);
        // A null contentParams throws here. A missing or non-numeric sid closes the window without
        // initializing.
        _sid = contentParams["sid"] as string;
        if (_sid != null && int.TryParse(_sid, out _intSid))
        {
            Initialization();
        }
        else
        {
            CloseWindow();
        }
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        // Dropped entirely while a scroll is pending. Otherwise it unsubscribes the stock event
        // before the base close and saves the map afterwards.
        if (banCheckingFloor)
        {
            return;
        }
            
        Stock.OnStockUpdate -= UpdateKickItems;
        base.CloseWindow(CascadeClose);
        SaveToPrefs();
    }

    public int GetFloor()
    {
        return Floor;
    }
}

/// <summary>
/// One tool slot in the window: the Count setter drives its label colour and sprite alpha.
/// </summary>
[System.Serializable]
public class KickMineItems
{
    [SerializeField] private UI2DSprite sprite;
    [SerializeField] private UILabel countLabel;
    
    private int count;
    private bool isEnought;
    [HideInInspector] public bool isSelected;
    public int Count 
    { 
        get { return count; }
        set
        {
            // Negatives clamp to 0, for example -3 shows 0 in red and the sprite at alpha 0.5.
            count = value < 0 ? 0 : value;
            countLabel.text = count.ToString();
            countLabel.color = count <= 0 ? Color.red : Color.white;
            CheckEnought();
        }
    }

    public void DiscardSelect()
    {
        isSelected = false;
    }
    
    public void Select()
    {
        isSelected = true;
    }

    private void CheckEnought()
    {
        isEnought = count > 0;
        sprite.color = new Color(1, 1, 1, isEnought ? 1 : 0.5f);
    }
}

/// <summary>
/// Per-tile data: a one-character type, remaining capacity saved as one digit, the list position
/// rewritten by MoveDown, and the flag for the last-row treasure.
/// </summary>
public class MineItemValue
{
    public string type;
    public byte capacity;
    public int index;
    public bool isTreasureLastBottom;
    
    public MineItemValue(string type, byte capacity, int index, bool isTreasureLastBottom)
    {
        this.type = type;
        this.capacity = capacity;
        this.index = index;
        this.isTreasureLastBottom = isTreasureLastBottom;
    }
}

/// <summary>
/// Inspector entry pairing a tile type and a neighbour type with light and dark sprites; the whole
/// list is handed to MineItem.UpdateBorder.
/// </summary>
[Serializable]
public class MineBordersSprites
{
    public MineTileType tileType;

    public Sprite light;
    public Sprite dark;

    public MineTileType neighbourType;
}
