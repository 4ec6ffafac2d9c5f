/*
 * Mirrors a placed unit horizontally while it is edited, keeping a pending rotation of 1 or -1
 * apart from the one saved in the unit data. Subscribe hooks the ConfirmReplace buttons and the
 * Replace events and loads both values. Each Rotate toggles the pending value, mirrors sprites,
 * child positions, collider and footprint, and then rebuilds the grid. Confirm saves the pending
 * value, while Cancel or an invalid spot rotates back first, and every path ends in Unsubscribe.
 * FirstInit instead applies a saved rotation once after all units have loaded.
 */
using UnityEngine;

public class RotateUnit : IPanelEvents
{
    private readonly Replace _replaceComponentRef;
    /// <summary>
    /// Rotation saved when editing began; CheckFlips compares against it.
    /// </summary>
    private int _prevRotate;

    /// <summary>
    /// Pending rotation, 1 or -1 after LoadData; at its initial 0, Rotate's sign flip keeps it at
    /// 0.
    /// </summary>
    private int _curRotate
    {
        get { return __currentRotate; }
        set { __currentRotate = value; }
    }

    public int __currentRotate;
    private int UnitRotate { get => _replaceComponentRef.unit.rotation; set => _replaceComponentRef.unit.rotation = value; }

    public RotateUnit(Replace replace)
    {
        _replaceComponentRef = replace;
        _prevRotate = UnitRotate;
    }

    private delegate void ChangePosX(GameObject child);

    public void Confirm()
    {
        UnitRotate = _curRotate;
        Unsubscribe();
    }

    private void StopAllTweens()
    {
        iTween.Stop(_replaceComponentRef.gameObject);
    }

    /// <summary>
    /// The sign flips before FlipAllChilds so flipX follows the new value, and FlipLength runs
    /// before UpdateGrid so the grid is built with the swapped size.
    /// </summary>
    public void Rotate()
    {
        StopAllTweens();
        _curRotate *= -1;
        FlipAllChilds();
        FlipCollider();
        FlipLength();
        UpdateGrid();
    }

    /// <summary>
    /// Since the values are only 1 or -1, one Rotate brings a changed pending value back to the
    /// saved one.
    /// </summary>
    private void CheckFlips()
    {
        if (_curRotate != _prevRotate)
        {
            Rotate();
        }
    }

    public void Cancel()
    {
        CheckFlips();
        UnitRotate = _curRotate;
        Unsubscribe();
    }

    public void Delete()
    {
        Unsubscribe();
    }

    /// <summary>
    /// Sets flipX from the pending value instead of toggling it, so repeating the call gives the
    /// same result.
    /// </summary>
    private void FlipSprite(GameObject child)
    {
        SpriteRenderer spriteRenderer = child.GetComponent<SpriteRenderer>();
        if (spriteRenderer == null) return;
        spriteRenderer.flipX = _curRotate == -1;
    }

    private void FlipPosX(GameObject child)
    {
        Vector3 newPos = child.transform.localPosition;
        newPos.x = newPos.x * (-1);
        child.transform.localPosition = newPos;
    }

    private void LoadPosX(GameObject child)
    {
        if (_curRotate == -1)
            FlipPosX(child);
    }

    /// <summary>
    /// Mirrors the center along x, e.g. (0.3, 0, 0) becomes (-0.3, 0, 0); other collider types are
    /// only logged.
    /// </summary>
    public void FlipCollider()
    {
        Collider col = _replaceComponentRef.GetComponent<Collider>();
        SphereCollider spCol = col as SphereCollider;

        if (spCol != null)
        {
            Vector3 _offset = spCol.center;
            _offset.x = _offset.x * (-1);
            spCol.center = _offset;
        }
        else if (col is CapsuleCollider)
        {
            CapsuleCollider capCol = (CapsuleCollider)col;
            Vector3 _offset = capCol.center;
            _offset.x = _offset.x * (-1);
            capCol.center = _offset;
        }
        else
        {
            Debug.LogWarning(_replaceComponentRef.unit.name + "Change Collider to SphereCollider or to CapsuleCollider");
        }
    }

    /// <summary>
    /// Swaps the footprint, e.g. (3, 2) becomes (2, 3); a second call restores it.
    /// </summary>
    public void FlipLength()
    {
        Vector2 lenghtWidth = _replaceComponentRef.unit.lengthXwidth;
        Vector2 normalizedLenghtWidth = new Vector2(lenghtWidth.y, lenghtWidth.x);
        _replaceComponentRef.unit.lengthXwidth = normalizedLenghtWidth;
    }

    public void LoadLength()
    {
        if (__currentRotate == -1)
            FlipLength();
    }

    private void FlipChild(GameObject child, bool load = false)
    {
        FlipSprite(child);

        // With load set, x is mirrored only for a rotation of -1; otherwise every call toggles it.
        ChangePosX changePosX = load ? new ChangePosX(LoadPosX) : new ChangePosX(FlipPosX);
        changePosX(child);
    }

    public void FlipAllChilds(bool load = false)
    {
        FlipChild(_replaceComponentRef.gameObject, load);
        // Only direct children are visited, and those tagged ConfirmReplaceBar are left
        // unmirrored.
        foreach (Transform child in _replaceComponentRef.transform)
        {
            if (child == null) continue;
            GameObject childGO = child.gameObject;
            if (childGO == null || childGO.tag == "ConfirmReplaceBar") continue;
            FlipChild(childGO, load);
        }
    }

    public void UpdateGrid()
    {
        _replaceComponentRef.UnitGrid.DeleteGrid();
        Vector2 size = _replaceComponentRef.unit.lengthXwidth;
        _replaceComponentRef.UnitGrid.CreateGrid((int) size.x, (int) size.y);
        _replaceComponentRef.CheckPlace();
        _replaceComponentRef.UnitGrid.UpdateGrid(_replaceComponentRef.canPlaceArray);
    }

    /// <summary>
    /// A saved value other than 1 or -1, such as 0, counts as 1.
    /// </summary>
    public void LoadData()
    {
        _prevRotate = UnitRotate;
        if (_prevRotate != 1 && _prevRotate != -1)
            _prevRotate = 1;
        _curRotate = _prevRotate;
    }

    /// <summary>
    /// Unsubscribe must come before subscribing again, because += would add each handler a second
    /// time.
    /// </summary>
    public void Subscribe()
    {
        ConfirmReplace.RotateEvent += Rotate;
        ConfirmReplace.DeleteEvent += Delete;
        ConfirmReplace.ConfirmEvent += Confirm;
        ConfirmReplace.CancelEvent += Cancel;
        _replaceComponentRef.DeniedConfirmReplaceAction += ReplaceComponentRefOnDeniedConfirmReplaceAction;
        _replaceComponentRef.SwitchToOtherUnit += ReplaceComponentRefOnSwitchToOtherUnit;
        LoadData();
    }

    /// <summary>
    /// An invalid spot undoes the pending rotation before it is saved.
    /// </summary>
    private void CheckForSaveRotation()
    {
        bool foCanSave = _replaceComponentRef.canPlace;
        if (!foCanSave)
            CheckFlips();

        UnitRotate = _curRotate;

        Unsubscribe();
        
    }

    private void ReplaceComponentRefOnSwitchToOtherUnit()
    {
        CheckForSaveRotation();
    }

    private void ReplaceComponentRefOnDeniedConfirmReplaceAction()
    {
        CheckForSaveRotation();
    }

    public void Unsubscribe()
    {
        ConfirmReplace.RotateEvent -= Rotate;
        ConfirmReplace.DeleteEvent -= Delete;
        ConfirmReplace.ConfirmEvent -= Confirm;
        ConfirmReplace.CancelEvent -= Cancel;
        _replaceComponentRef.DeniedConfirmReplaceAction -= ReplaceComponentRefOnDeniedConfirmReplaceAction;
        _replaceComponentRef.SwitchToOtherUnit -= ReplaceComponentRefOnSwitchToOtherUnit;
    }

    public void CheckRotate()
    {
        if (UnitRotate == -1)
        {
            Rotate();
        }
    }

    private void PlaceToGrid()
    {
        _replaceComponentRef.unitIsland.UnitPlaceToGrid(_replaceComponentRef.unit);
    }

    /// <summary>
    /// Unhooks itself so it runs only once; LoadLength swaps the footprint before PlaceToGrid so
    /// the unit is registered with its rotated size.
    /// </summary>
    public void FirstInit()
    {
        UnitsManager.instance.InvokedOnAllUnitsLoad -= FirstInit;
        LoadData();
        
        FlipAllChilds(true);
        if (_curRotate == -1)
            FlipCollider();
        LoadLength();
        PlaceToGrid();
    }
}
