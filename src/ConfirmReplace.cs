/*
 * Buttons on the placement panel of a unit being moved or placed; the GameObject name picks each
 * button's behavior. A click raises the static AnyActionEvent and the button's own event, then
 * applies the bulk duplicate action when duplication is stopped, and then the action on the shared
 * static replace. The Check coroutine greys out and disables a button while the unit cannot be
 * placed. Empty overrides switch off Cloud's scaling, visibility subscriptions and sorting shift.
 * In replace mode, losing focus writes the unit's old grid position into its data and regaining
 * focus puts the current one back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ConfirmReplace : Cloud
{
    public delegate void CancelDelegate();
    public delegate void ConfirmDelegate();
    public delegate void DeleteDelegate();
    public delegate void RotateDelegate();

    public static event CancelDelegate CancelEvent;
    public static event ConfirmDelegate ConfirmEvent;
    public static event DeleteDelegate DeleteEvent;
    public static event RotateDelegate RotateEvent;
    public static event System.Action AnyActionEvent;

    /// <summary>
    /// Shared by every button and read by Check, Close, MakeOne, CheckEnough and the static
    /// DeleteUnit, so it must be set before any of them runs.
    /// </summary>
    public static Replace replace;
    public bool isConfirmButton = false;

    private bool checkOnPlace;
    private int typeCost;

    /// <summary>
    /// Holds the same text as the tag Cloud.getTopOfSprite skips when measuring a parent's height.
    /// </summary>
    public static string confirmReplaceTag = "ConfirmReplaceBar";

    private void Awake()
    {
        if (name == "ConfirmButton")
            isConfirmButton = true;
    }

    /// <summary>
    /// Left empty so buttons skip the base camera-based scaling and the sorting order shift.
    /// </summary>
    protected override void Start()
    {
    }

    /// <summary>
    /// Polls once per frame until a click clears checkOnPlace. While replace.canPlace is false the
    /// button shows at 60% alpha with its collider off, so it cannot be clicked. Needs a
    /// SpriteRenderer and a Collider on this object.
    /// </summary>
    public IEnumerator Check()
    {
        checkOnPlace = true;
        while (checkOnPlace)
        {
            if (replace.canPlace)
            {
                GetComponent<SpriteRenderer>().color = Color.white;
                GetComponent<Collider>().enabled = true;
            }
            else
            {
                GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.6f);
                GetComponent<Collider>().enabled = false;
            }
            yield return new WaitForEndOfFrame();
        }
    }

/// <summary>
/// Back ignores clicks. For the other buttons MakeOne runs even after MakeAll, so Confirm with
/// duplication stopped does both the bulk and the single confirm.
/// </summary>
public override void MouseUp()
    {
        if(name == "Back") return;
        base.MouseUp();
        checkOnPlace = false;
        OnAnyActionEvent();
        CheckButton();
        if (DuplicateController.instance.stopDuplicate)
            MakeAll();
        
        MakeOne();
    }

    /// <summary>
    /// Return to stock raises the same DeleteEvent as Delete; any other name raises nothing.
    /// </summary>
    private void CheckButton()
    {
        switch (name)
        {
            case ("CancelButton"):
                OnCancelEvent();
                break;
            case ("DeleteButton"):
                OnDeleteEvent();
                break;
            case ("ConfirmButton"):
                OnConfirmEvent();
                break;
            case ("RotateButton"):
                OnRotateEvent();
                break;
            case ("ReturnToStockButton"):
                OnDeleteEvent();
                break;
        }
    }

    /// <summary>
    /// Does nothing when no unit is being replaced. Otherwise it resets the replace state and
    /// cancels with the window flag set, so the interface is left as it is.
    /// </summary>
    public static void Close(Window wnd = null)
    {
        if (!replace)
            return;

        replace.SetStatteToDefault();
        CancelAllActions(true);
    }

    /// <summary>
    /// Rejects the placement, unblocks raycasts and detaches the panel; the interface returns to
    /// Full only when not called for a window.
    /// </summary>
    static private void CancelAllActions(bool window = false)
    {
        replace.DeniedConfirmReplace(true);
        RaycastThrow.blocked = false;
        ConfirmReplacePanel.Instance.DetachFromGO();

        if (window)
            return;


        InterfaceManager.instance.SwitchInterface(InterfaceState.Full);
    }

    /// <summary>
    /// Turns the camera's replace flag off before checking the name. Confirm clears the duplicates'
    /// tile attribute, Cancel deletes all duplicates, and other buttons only reset the flag.
    /// </summary>
    private void MakeAll()
    {
        CameraControl cameraControl = Camera.main.GetComponent<CameraControl>();
        cameraControl.isReplace = false;

        switch (name)
        {
            case ("Back"):
                return;
            case ("ConfirmButton"):
                DuplicateController.instance.clearTileAttribute();
                break;
            case ("CancelButton"):
                DuplicateController.instance.DeleteAllReplace(false);
                break;
            default:
                break;
        }

    }

    /// <summary>
    /// isDuplicated is cleared for every name, including Rotate and Back, which then return without
    /// further work.
    /// </summary>
    void MakeOne()
    {
        if (replace == null)
            return;
        replace.isDuplicated = false;

        switch (name)
        {
            case ("CancelButton"):
                CancelAllActions();
                break;

            case ("DeleteButton"):
                // A unit that is not decor gets a warning window before deletion, while decor is
                // deleted at once and not returned to stock.
                if (!Replace.Is<Decor>(replace.GetComponent<Unit>()))
                {
                    OpenWarningWindow();
                }
                else 
                {
                    DeleteUnit(false);
                }
                break;

            case ("ConfirmButton"):
                var unit = replace.GetComponent<Unit>();
                if (IsBuildingLikeType(unit) || Replace.Is<Decor>(unit))
                {
                    SoundManager.Instance.PlaySingle("FinishBuilding");
                }
                // Shop tile decor only re-enables the replace component and skips the rest of the
                // confirm steps.
                if (Replace.Is<TileDecor>(unit) && replace.fromShop)
                {
                    replace.enabled = true;
                }
                else
                {
                    replace.isStart = true;
                    // The panel detaches only when the placement is valid; otherwise it stays on
                    // the unit.
                    if (replace.canPlace)
                    {
                        replace.DeniedConfirmReplace(false);
                        ConfirmReplacePanel.Instance.DetachFromGO();
                    }

                    if (unit != null)
                    {
                        // Without enough material, duplication is not started and the interface
                        // returns to Full.
                        if (CheckEnough())
                        {
                            unit.CheckForDuplicate();
                        }
                        else
                        {
                            replace.isStart = true;
                            InterfaceManager.instance.SwitchInterface(InterfaceState.Full);
                        }
                    }
                    // Either of the two sids reports the same quest action under sid 3642.
                    if (unit != null && (unit.sid == "3642" || unit.sid == "3645"))
                    {
                        QuestManager.instance.CheckAction("pet", "choice", "3642", 1);
                    }
                }
                break;

            case ("RotateButton"):
                return;

            case ("ReturnToStockButton"):
                DeleteUnit(true);
                break;

            case ("Back"):
                return;
        }
    }

    /// <summary>
    /// The material count counts as 0 when stock has no record of the material. A price of 0 always
    /// passes; a price of 5 with 3 in stock fails.
    /// </summary>
    private bool CheckEnough()
    {
        typeCost = replace.priceWhat;
        int priceCount = replace.priceCount;
        int currentMaterial = 0;

        if (Stock.instance.CheckMaterial(typeCost))
            currentMaterial = Stock.instance.GetMaterialCount(typeCost);

        return currentMaterial >= priceCount;
    }

    /// <summary>
    /// No-op, so buttons keep their authored scale even if SelfScale calls Resize.
    /// </summary>
    protected override void Resize(float scale) { }

    public void DeleteUnit(bool addToStock) 
    {
        DeleteUnit(false, addToStock);
    }

    /// <summary>
    /// With addToStock, one item of the unit's sid is added to stock before deletion; sid must
    /// parse as an int. The instance overload passes openWindow as false, so it never opens the
    /// purchase window.
    /// </summary>
    static void DeleteUnit(bool openWindow, bool addToStock, int typeCost = 0)
    {
        if (addToStock)
            Stock.instance.Add(int.Parse(replace.unit.sid), 1);
        replace.DeleteUnit();
        replace.unit.DeleteUnit();
        InterfaceManager.instance.SwitchInterface(InterfaceState.Full);
        ConfirmReplacePanel.Instance.DetachFromGO();

        if (openWindow && typeCost != 0)
            WindowManager.instance.helper.OpenPurchaseWindow(typeCost, WindowPriority.Normal);
    }

    static bool IsBuildingLikeType(Object unit)
    {
       if(unit == null) return false;
        return  unit is Building
                || unit is Tribute
                || unit is Mining
                || unit is Port
                || unit is SingleDecor
                || unit is TradePort;
    }

    /// <summary>
    /// Saves the unit's current grid cell in currentGridPosition, then writes the old position
    /// back, truncating to int (3.7 becomes 3).
    /// </summary>
    void LoadOldPosition()
    {
        if (!replace)
            return;

        UnitData ud = replace.GetComponent<Unit>().unitData;

        if (ud == null)
            return;

        currentGridPosition = new Vector2(ud.x, ud.z);
        ud.x = (int)replace.oldPositionInGrid.x;
        ud.z = (int)replace.oldPositionInGrid.y;
    }

    /// <summary>
    /// Restores the cell saved by LoadOldPosition; without an earlier save it writes (0, 0).
    /// </summary>
    void LoadCurrentPosition()
    {
        if (!replace)
            return;

        UnitData ud = replace.GetComponent<Unit>().unitData;

        if (ud == null)
            return;

        ud.x = (int)currentGridPosition.x;
        ud.z = (int)currentGridPosition.y;
    }

    Vector2 currentGridPosition;
    void OnApplicationFocus(bool focusState)
    {
        if (!MainCameraController.instance.replaceMode)
            return;

        if (focusState)
            LoadCurrentPosition();
        else
            LoadOldPosition();
    }

    /// <summary>
    /// Does nothing when no Unit sits above the panel. Otherwise it queues a warning with this
    /// button, the unit's title from the storage data and its sid as the sprite key.
    /// </summary>
    void OpenWarningWindow()
    {
        GameObject parentGameObject = GetComponentInParent<ConfirmReplacePanel>().gameObject;
        Unit parentUnit = parentGameObject.GetComponentInParent<Unit>();
        if (!parentUnit)
        {
            return;
        }
        string sid = parentUnit.sid;

        string title = GameData.instance.jsonData["storage"][sid]["title"].ToString();

        Hashtable properties = new Hashtable { { "panel", gameObject.GetComponent<ConfirmReplace>() }, { "unitName", title }, { "incomeSprite", sid } };
        WindowManager.instance.AddWindowToQueue<WarningDeleteWindow>(WindowPriority.Normal, properties);
    }

    protected override void EnabledCloud()
    {
        //Отключение данной функции из за ненадобности
    }

    protected override void DisabledCloud()
    {
        //Отключение данной функции из за ненадобности
    }

    /// <summary>
    /// Rotate does not raise AnyActionEvent, so rotating does not count as an action; with no
    /// subscribers nothing is raised.
    /// </summary>
    void OnAnyActionEvent()
    {
        if (name == "RotateButton")
        {
            return;
        }
        AnyActionEvent?.Invoke();
    }

    /// <summary>
    /// Raises the event only when something has subscribed.
    /// </summary>
    static void OnCancelEvent()
    {
        CancelEvent?.Invoke();
    }

    static void OnConfirmEvent()
    {
        ConfirmEvent?.Invoke();
    }

    static void OnDeleteEvent()
    {
        DeleteEvent?.Invoke();
    }

    static void OnRotateEvent()
    {
        RotateEvent?.Invoke();
    }
}
