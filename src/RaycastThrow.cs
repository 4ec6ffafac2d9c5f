/*
 * Turns per-frame pointer input into unit and empty-space click events. On press it casts a ray at
 * the Unit layer and keeps the hit sprite that draws on top. It fires static events and calls the
 * IClickable's MouseDown, and on release it calls MouseUp; in the tutorial only a tutorial unit's, or
 * the placed unit's. Window and ClickBlock events set the canClick and blockedByInterface flags that
 * gate input. Two fingers, or a drag beyond coef, clear canEnter and fire OnEnterBlock. A release on
 * empty space while a unit is being replaced cancels the replacement.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RaycastThrow : MonoBehaviour {

    public delegate void raycastDelegate();

    private static RaycastThrow _instance;

    public static RaycastThrow Instance {
        get {
            if (_instance == null)
                _instance = FindObjectOfType<RaycastThrow>();

            return _instance;
        }
    }

    public static bool blocked;
    /// <summary>
    /// Stays true only while the current press has not been dragged, pinched or blocked.
    /// </summary>
    public bool canEnter;
    public int layerNumber;
    public int[] sortingLayersID;
    public Transform cameraTransform;
    public GameObject clickObject;
    public GameObject pickedUnit;
    public GameObject activeUnitForReplace;

    private int coef;
    private bool mouseDown;
    private bool canClick;
    private bool blockedByInterface;
    private Ray ray;

    private Vector3 clickPosition;
    private Dictionary<int, int> layers;

    private GameObject hand;

    public static event raycastDelegate OnMouseDownUnit = () => { };
    public static event raycastDelegate OnMouseUpUnit = () => { };
    public static event raycastDelegate OnMouseDownEmpty = () => { };
    public static event raycastDelegate OnMouseUpEmpty = () => { };
    public static event raycastDelegate OnEnterBlock = () => { };
    public static event raycastDelegate OnMouseDownHand = () => { };

    private void Start() {
        SubscribeOnEvents();
        UnblockRaycast();
        UnblockRaycastInterface();
        hand = Hand.instance.gameObject;

        cameraTransform = Camera.main.transform;
        // Drag tolerance in pixels, one twentieth of the screen width: 1080 wide gives 54.
        coef = Screen.width / 20;
        sortingLayersID = new [] { 560150147,0,2059183469,-330418115,212136189,-1657872653,1791922107,-334470471};
        GenerateLayers();
    }

    private void SubscribeOnEvents() {
        WindowManager.OnOpenFirstWindow += ReplaceActionOnWiodowOpen;
        WindowManager.OnOpenFirstWindow += BlockRaycast;
        WindowManager.OnCloseLastWindow += UnblockRaycast;
        ClickBlock.OnPressDelegate += BlockRaycastInterface;
        ClickBlock.OnUnpressDelegate += UnblockRaycastInterface;
    }

    private void UnsubscribeOnEvents() {
        WindowManager.OnOpenFirstWindow -= ReplaceActionOnWiodowOpen;
        WindowManager.OnOpenFirstWindow -= BlockRaycast;
        WindowManager.OnCloseLastWindow -= UnblockRaycast;
        ClickBlock.OnPressDelegate -= BlockRaycastInterface;
        ClickBlock.OnUnpressDelegate -= UnblockRaycastInterface;
    }

    private void BlockRaycast(Window wnd) {
        canClick = false;
    }

    private void UnblockRaycast() {
        canClick = true;
    }

    private void BlockRaycastInterface() {
        blockedByInterface = true;
    }

    private void UnblockRaycastInterface() {
        blockedByInterface = false;
    }

    /// <summary>
    /// Gives each listed sorting layer ID its 1-based position in sortingLayersID, so later IDs
    /// rank higher when hits are compared. A repeated ID would make Add throw.
    /// </summary>
    private void GenerateLayers() {
        layers = new Dictionary<int, int>();
        for (var i = 0; i < sortingLayersID.Length; i++) {
            layers.Add(sortingLayersID[i], i + 1);
        }
    }

    private void Update() {
        UpdateRaycastThrow();
    }

    public void UpdateRaycastThrow() {
        // A multi-touch or an open window blocks input for this frame and skips press and release
        // handling.
        if (Input.touchCount >= 2 || !canClick) {
            canEnter = false;
            OnEnterBlock();
            return;
        }

        if (InputController.GetDown) {
            // A press that lands on UI held by ClickBlock is ignored, so mouseDown stays false and
            // the matching release is ignored too.
            if (blockedByInterface)
                return;
            mouseDown = true;
            canEnter = true;
            clickPosition = InputController.InputPosition;
            CastRay();
            if (clickObject != null) {
                if (hand != null) {
                    if (clickObject != hand.gameObject)
                        OnMouseDownUnit();

                    if (clickObject == hand.gameObject)
                        OnMouseDownHand();
                }
                Click(true);
            }
            else {
                OnMouseDownEmpty();
            }
        } else if (InputController.GetUp) {
            // A release counts only if this component accepted the press.
            if (mouseDown) {
                mouseDown = false;
                // Runs before Click so the replace check sees the clickObject from the press.
                ReplaceMauseUpClick();
                Click(false);
            }
        }

        var deltaPos = (Vector2)(clickPosition - InputController.InputPosition);
        // If the pointer moves more than coef from the press point on either axis while held, the
        // press no longer counts as a tap.
        if ((Mathf.Abs(deltaPos.x) > coef ||
             Mathf.Abs(deltaPos.y) > coef ||
             Input.touchCount == 2) && mouseDown) {
            canEnter = false;
            OnEnterBlock();
        }
    }

    private void ReplaceMauseUpClick() {
        // Fires only for an untouched tap on empty ground while replace mode has an active unit.
        if (MainCameraController.instance.replaceMode &&
            activeUnitForReplace != null &&
            clickObject == null &&
            canEnter)
            ReplaceAction();
    }

    private void ReplaceAction() {
        // Cancelling is skipped while duplication is running or while an object from the shop is
        // being placed.
        if (DuplicateController.instance.DuplicateStarted ||
            StateMachine.TranslateObjectMachine.Instance.CurState == StateMachine.TranslateState.FromShop)
            return;
        var replaceScript = activeUnitForReplace.GetComponentInChildren<Replace>();
        var fromShop = replaceScript.fromShop;
        replaceScript.DeniedConfirmReplace(fromShop);
        // Marks tile decor as duplicated after the replace is denied.
        if (Replace.Is<TileDecor>(replaceScript.unit)) replaceScript.duplicatedDecor = true;
        InterfaceManager.instance.SwitchInterface(InterfaceState.Full);
        ConfirmReplacePanel.Instance.DetachFromGO();
    }

    private void ReplaceActionOnWiodowOpen(Window wnd) {
        // A delete warning must not cancel the pending replace, because that window concerns the
        // same unit.
        if (wnd is WarningDeleteWindow) {
            return;
        }

        if (activeUnitForReplace != null)
            ReplaceAction();
    }

    private void CastRay() // find clickObject
    {
        clickObject = null;
        ray = Camera.main.ScreenPointToRay(InputController.InputPosition);

        // The ray reaches 100 units and only tests the Unit layer.
        var unitHits = Physics.RaycastAll(ray, 100f, 1 << LayerMask.NameToLayer("Unit"));

        if (unitHits.Length == 0)
            return;

        if (unitHits.Any(hit => hit.collider.tag == "MainCamera"))
            return;

        var maxLayerNumber = -99999;
        layerNumber = 0;

        foreach (var clickedUnit in unitHits) {
            // A hit named Break stops the scan and keeps whatever top object was chosen before it.
            if (clickedUnit.collider.name == "Break" || clickedUnit.collider.tag == "MainCamera")
                return;
            var go = clickedUnit.collider.GetComponent<SpriteRenderer>();
            // Each hit collider needs a SpriteRenderer whose sorting layer is in the layers table.
            // The sorting layer dominates and the order breaks ties: rank 2 with order 10 gives
            // 2*65536+10 = 131082.
            layerNumber = layers[go.sortingLayerID] * 65536 + go.sortingOrder;
            if (layerNumber <= maxLayerNumber)
                continue;

            maxLayerNumber = layerNumber;
            clickObject = clickedUnit.collider.gameObject;
        }
        return;
    }

    private void Click(bool isDown) {
        if (clickObject == null) {
            if (isDown) {
                OnMouseDownEmpty();
            } else {
                OnMouseUpEmpty();
            }
            return;
        }

        // In the tutorial only a tutorial unit, or the unit being placed, takes a press.
        var clickObj = WorldManager.instance.IsTutorial && clickObject != activeUnitForReplace
            ? clickObject.GetComponent<ITutorialUnit>() : clickObject.GetComponent<IClickable>();

        if (clickObj == null)
            return;

        if (isDown) {
            if (!(clickObj is Hand) && hand == null) OnMouseDownUnit();
            clickObj.MouseDown();
        }
        else {
            // OnMouseUpUnit fires before MouseUp.
            OnMouseUpUnit(); // need do before MouseUp, because we can delete item
            clickObj.MouseUp();
        }
    }

    private void OnDestroy() {
        // The events are static, so this object must remove its handlers before it is destroyed.
        UnsubscribeOnEvents();
    }
}
