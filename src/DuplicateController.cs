/*
 * Creates units for placing (from the shop, the stock, the ship hold) and lays runs of tiles: once
 * a bought TileDecor has been placed, pressing on it starts a run, dragging lays copies of it in a
 * line along the longer drag axis, and releasing stops the run. The run waits for ConfirmReplace:
 * Confirm keeps the copies that can stand (clearTileAttribute), Cancel removes them
 * (DeleteAllReplace). goDuplicates holds the first tile followed by its copies while a run exists.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DuplicateController : MonoBehaviour
{
    private static DuplicateController _instance;

    public static DuplicateController instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<DuplicateController>();
            }

            return _instance;
        }
    }

    public DuplicateView duplicateView;

    public List<GameObject> goDuplicates { get; private set; }
    public bool DuplicateStarted { get; private set; }
    public bool stopDuplicate { get; private set; }

    private Replace original;
    private Vector2Int lastCell;

    public GameObject InstantiateGO(string sid)
    {
        return Instantiate(PrefabsManager.instance.GetUnit(sid), Vector3.zero, Quaternion.identity);
    }

    /// <summary>
    /// Creates the unit sid at the grid position of the current island, priced priceCount of
    /// material priceWhat. A unit from the shop is picked up for placing at once.
    /// </summary>
    public GameObject DuplicateUnit(Vector2Int position, bool fromShop, string sid, int priceWhat, int priceCount, int rotation)
    {
        var go = InstantiateGO(sid);
        var unit = go.GetComponentInChildren<Unit>();
        var replace = go.GetComponentInChildren<Replace>();

        unit.unitData = new UnitData(sid, 0, position.x, position.y, 1, 0, 0, 0, new List<string>(), 0);
        unit.lengthXwidth = GetArea(sid);
        replace.priceWhat = priceWhat;
        replace.priceCount = priceCount;
        replace.SetToPosition(new Vector2(position.x, position.y), Island.GetIsland());

        if (fromShop)
        {
            replace.Rotation = rotation;
            replace.PrepareForConstruction(true);
        }
        else
        {
            unit.rotation = rotation;
        }

        return go;
    }

    public void StartDuplicate(Replace replace)
    {
        original = replace;
        goDuplicates = new List<GameObject> { replace.transform.parent.gameObject };
        lastCell = new Vector2Int((int)replace.positionInGrid.x, (int)replace.positionInGrid.y);
        DuplicateStarted = true;
        stopDuplicate = false;
        Camera.main.GetComponent<CameraControl>().isReplace = true;
        duplicateView.EnableDisableTutorialText(false, DuplicateView.TutorialTextType.FinalPlace);
    }

    private void Update()
    {
        if (!DuplicateStarted)
        {
            return;
        }

        var cell = RaycastSingle.GetPositionInGrid();
        if (cell.Equals(new Vector2Int()) || cell.Equals(lastCell))
        {
            return;
        }

        lastCell = cell;
        LayRun(cell);
    }

    /// <summary>
    /// Lays copies from the first tile towards the cell, one tile size apart, on the axis with the
    /// longer distance; a drag of 3 cells right from a 1x1 tile lays 3 copies.
    /// </summary>
    private void LayRun(Vector2Int cell)
    {
        RemoveCopies();

        Vector2 start = original.positionInGrid;
        Vector2 size = original.unit.lengthXwidth;
        Vector2 delta = new Vector2(cell.x, cell.y) - start;
        bool horizontal = Mathf.Abs(delta.x) >= Mathf.Abs(delta.y);
        Vector2 step = horizontal
            ? new Vector2(Mathf.Sign(delta.x) * size.x, 0f)
            : new Vector2(0f, Mathf.Sign(delta.y) * size.y);
        int count = (int)(horizontal ? Mathf.Abs(delta.x) / size.x : Mathf.Abs(delta.y) / size.y);

        for (int i = 1; i <= count; i++)
        {
            Vector2 pos = start + step * i;
            if (pos.x < 0 || pos.y < 0)
            {
                break;
            }

            var go = DuplicateUnit(new Vector2Int((int)pos.x, (int)pos.y), false, original.unit.sid, original.priceWhat, original.priceCount, original.unit.rotation);
            go.GetComponentInChildren<Replace>().PrepareForDuplicate(original.unitIsland);
            goDuplicates.Add(go);
        }

        RaycastThrow.Instance.activeUnitForReplace = original.gameObject;
    }

    public void StopDuplicate()
    {
        if (!DuplicateStarted)
        {
            return;
        }

        DuplicateStarted = false;
        stopDuplicate = true;
        duplicateView.EnableDisableTutorialText(true, DuplicateView.TutorialTextType.Confirm);
    }

    public int GetTotalCountTilesWhichCanPlace()
    {
        if (goDuplicates == null)
        {
            return 0;
        }

        return goDuplicates.Count(IsPlaceable);
    }

    public int GetTotalCost()
    {
        if (goDuplicates == null)
        {
            return 0;
        }

        return GetTotalCountTilesWhichCanPlace() * original.priceCount;
    }

    /// <summary>
    /// Confirms the run: every tile that can stand is bought (the price was taken as a whole by the
    /// first tile) and placed; the others are removed.
    /// </summary>
    public void clearTileAttribute()
    {
        if (goDuplicates == null)
        {
            return;
        }

        foreach (var go in goDuplicates)
        {
            if (!IsPlaceable(go))
            {
                Destroy(go);
                continue;
            }

            var replace = go.GetComponentInChildren<Replace>();
            var unit = replace.unit;
            QuestManager.instance.CheckAction(unit.type, "buy", unit.sid);
            QuestManager.instance.CheckAction(unit.type, "instance", unit.sid);
            WorldManager.instance.AddNewUnit(unit);

            if (replace == original)
            {
                continue;
            }

            replace.isDuplicated = false;
            replace.Take(false);
        }

        EndRun();
    }

    /// <summary>
    /// Removes the copies of the run; the first tile too when withFirst is set.
    /// </summary>
    public void DeleteAllReplace(bool withFirst)
    {
        if (goDuplicates != null)
        {
            RemoveCopies();
            if (withFirst)
            {
                Destroy(goDuplicates[0]);
            }
        }

        EndRun();
    }

    private void RemoveCopies()
    {
        foreach (var go in goDuplicates.Skip(1))
        {
            Destroy(go);
        }

        goDuplicates.RemoveRange(1, goDuplicates.Count - 1);
    }

    private void EndRun()
    {
        goDuplicates = null;
        original = null;
        DuplicateStarted = false;
        stopDuplicate = false;
    }

    private bool IsPlaceable(GameObject go)
    {
        var replace = go.GetComponentInChildren<Replace>();
        return replace == original || replace.canPlace;
    }

    private static Vector2 GetArea(string sid)
    {
        var storage = GameData.instance.jsonData["storage"];
        if (!storage.Keys.Contains(sid) || !storage[sid].Keys.Contains("area"))
        {
            return Vector2.one;
        }

        return new Vector2(float.Parse(storage[sid]["area"]["w"].ToString()), float.Parse(storage[sid]["area"]["h"].ToString()));
    }
}
