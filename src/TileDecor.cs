/*
 * Floor tile whose sortingOrder equals its capacity, which is one more than the tallest stack on
 * any grid cell it covers, so a newer tile draws above older ones. A tile from the shop listens
 * for confirm and cancel. The first Confirm marks it placed and shows the final-place hint. The
 * second charges the price, disables moving and, once no tiles remain to place, fires the quest
 * actions and registers the unit. Handlers are removed on cancel, delete and destroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


using Object = UnityEngine.Object;

public class TileDecor : Decor, IPanelEvents
{
    public bool IsFirstPlaced { get; set; }

    /// <summary>
    /// Ensures capacity is computed at most once from SetTileLayer, which keeps the recursive call
    /// below from looping.
    /// </summary>
    private bool checkedCapacityAfterStart;

    public override void Start()
    {
        base.Start();
        IsFirstPlaced = false;

        sr = GetComponent<SpriteRenderer>();
        SetTileLayer();

        if (replace.fromShop)
        {
            FirstPlaceFromShop();
        }
    }

    void FirstPlaceFromShop()
    {
        StateMachine.TranslateObjectMachine.Instance.SetState(StateMachine.TranslateState.Default);
        StateMachine.TranslateObjectMachine.Instance.SetState(StateMachine.TranslateState.FromShop);
        DuplicateController.instance.duplicateView.EnableDisableTutorialText(true, DuplicateView.TutorialTextType.FirstPlace);
        Subscribe();
    }

    public void ResetSpriteColor()
    {
        sr.color = Color.white;
    }

    public void SetTileLayer()
    {
        if (replace.fromShop)
        {
            return;
        }

        sr.sortingLayerName = "TileDecor";
        sr.sortingOrder = capacity;

        if (checkedCapacityAfterStart)
        {
            return;
        }

        // A zero capacity means it was never computed. It is derived once and the layer reapplied.
        if (capacity == 0)
        {
            checkedCapacityAfterStart = true;
            UpdateUnityCapacity();
            SetTileLayer();
        }
    }

    public void SetOverLayer(bool overlay)
    {
        sr.sortingLayerName = overlay ? "OverUILayer" : "TileDecor";
    }

    public void UpdateUnityCapacity()
    {
        // The +1 puts this tile above everything already on its cells.
        int max = SearchMaxCapacity() + 1;
        SaveCapacity(max);
    }

    /// <summary>
    /// Yields each covered cell as a boxed KeyValuePair. Example: position (3,4) with size (2,1)
    /// gives (3,4) and (4,4).
    /// </summary>
    IEnumerable GetAllGridPositions()
    {
        int iMin = (int)replace.positionInGrid.x;
        float iMax = iMin + lengthXwidth.x;

        int jMin = (int)replace.positionInGrid.y;
        float jMax = jMin + lengthXwidth.y;

        for (int i = iMin; i < iMax; i++)
        {
            for (int j = jMin; j < jMax; j++)
            {
                KeyValuePair<int, int> curKey = new KeyValuePair<int, int>(i, j);
                yield return curKey;
            }
        }
    }

    /// <summary>
    /// Takes, over all covered cells, the larger of the unit count and the highest capacity of any
    /// TileDecor there. Example: a cell holding 2 units, one a tile of capacity 5, gives 5.
    /// </summary>
    int SearchMaxCapacity()
    {
        int max = 0;
        IEnumerable gridEnumerator = GetAllGridPositions();

        foreach (object obj in gridEnumerator)
        {
            KeyValuePair<int, int> pairKey = (KeyValuePair<int, int>)obj;
            List<Unit> unitList = replace.unitIsland.grid[pairKey.Key, pairKey.Value].obj;
            int count = unitList.Count;
            int tileCount = CheckForMaxTile(unitList);

            if (count > max)
            {
                max = count;
            }

            if (tileCount > max)
            {
                max = tileCount;
            }
        }

        return max;
    }

    int CheckForMaxTile(List<Unit> unitList)
    {
        int capacity = 0;
        
        foreach (Unit unit in unitList)
        {
            TileDecor tile = unit as TileDecor;

            if (tile == null) continue;
            if (tile.capacity <= capacity) continue;
            capacity = tile.capacity;
        }
        return capacity;
    }

    void SaveCapacity(int max)
    {
        capacity = max;
    }

    int GetTotalPrice()
    {
        // A zero duplicate cost means a single tile, which falls back to its own price.
        int price = DuplicateController.instance.GetTotalCost();

        if (price == 0)
            price = replace.priceCount;
        return price;
    }

    bool IsFirstPlacedChanged = false;

    void SetNewStateForTile()
    {
        // IsFirstPlacedChanged is true only on the call that first sets IsFirstPlaced. That is how
        // TakeMoneyForTile skips the first Confirm and charges on the second.
        IsFirstPlacedChanged = false;
        if (!IsFirstPlaced)
        {
            IsFirstPlaced = !IsFirstPlaced;
            IsFirstPlacedChanged = true;
        }
    }

    void BuyEventFirstTile()
    {
        int tilesCount = DuplicateController.instance.GetTotalCountTilesWhichCanPlace(); //count тайлов доступных к покупкее(логических тайлов)
        // Fires the quest actions and registers the unit only when no tiles remain to place.
        if (tilesCount != 0) return;
        QuestManager.instance.CheckAction(type, "buy", sid);
        QuestManager.instance.CheckAction(type, "instance", sid);

        WorldManager.instance.AddNewUnit(this);
    }

    void TakeMoneyForTile()
    {
        if (IsFirstPlaced && (!IsFirstPlacedChanged))
        {
            replace.fromShop = false;

            StatData statData = new StatData();
            statData.StatType = StatisticType.objects;
            statData.Controller = type;
            statData.Action = "buy";
            statData.CountStat = DuplicateController.instance.GetTotalCountTilesWhichCanPlace();
            statData.Sid = sid;

            int price = GetTotalPrice();
            int curr = GetCurrency();

            Stock.instance.Take(curr, price, statData);
            SetOverLayer(false);
            StateMachine.TranslateObjectMachine.Instance.SetState(StateMachine.TranslateState.Disabled);

            BuyEventFirstTile();
        }
    }

    int GetCurrency()
    {
        if (replace == null) return 26; //дефолт значение, если набрать префаб напрямую, чтобы отладить.
        return replace.priceWhat;
    }


    public void Confirm()
    {
        // The second Confirm ends listening; the first only shows the final-place hint.
        if (IsFirstPlaced)
        {
            Unsubscribe();
        }
        else
        {
            DuplicateController.instance.duplicateView.EnableDisableTutorialText(true,
                DuplicateView.TutorialTextType.FinalPlace);
        }

        SetNewStateForTile();
        TakeMoneyForTile();
        UpdateSorting();
    }

    public void Rotate()
    {
        // Tiles do not rotate, so this part of IPanelEvents does nothing.
        return;
    }

    public void Cancel()
    {
        StateMachine.TranslateObjectMachine.Instance.SetState(StateMachine.TranslateState.Default);
        Unsubscribe();
    }

    public void Delete()
    {
        Unsubscribe();
    }

    public void Subscribe()
    {
        ConfirmReplace.ConfirmEvent += Confirm;
        ConfirmReplace.CancelEvent += Cancel;

        if (!IsFirstPlaced)
        {
            SetOverLayer(true);
            StateMachine.TranslateObjectMachine.Instance.SetState(StateMachine.TranslateState.FromShop);
        }
    }

    void UpdateSorting()
    {
        if (!IsFirstPlaced)
        {
            return;
        }

        UpdateUnityCapacity();
        SetTileLayer();

        if (DuplicateController.instance.goDuplicates == null) return;
        // Duplicates are marked placed and resorted as well. Each duplicate needs a TileDecor in
        // its children.
        foreach (GameObject go in DuplicateController.instance.goDuplicates)
        {
            TileDecor tileDecor = go.GetComponentInChildren<TileDecor>();
            tileDecor.IsFirstPlaced = true;
            tileDecor.UpdateUnityCapacity();
            tileDecor.SetTileLayer();
        }
    }

    public void Unsubscribe()
    {
        ConfirmReplace.ConfirmEvent -= Confirm;
        ConfirmReplace.CancelEvent -= Cancel;
    }

    protected override void OnDestroy()
    {
        Unsubscribe();
    }
}
