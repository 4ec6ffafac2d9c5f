/*
 * Shows a floating requirement bubble beside a unit and lets the player drag it onto that same
 * unit to pay part of its next level. CreateHand records the unit, hooks click and window events
 * to MouseUp, places the bubble, and builds need from the unit's storage data. Update keeps the
 * bubble at a fixed offset from the unit, or moves it under the cursor after MouseDown. Dropping
 * it into the unit's own trigger calls Action, which spends the material or opens a purchase
 * window. MouseUp unhooks the events and parks the bubble out of view.
 */
using System;
using System.Collections.Generic;
using LitJson;
using System.Linq;
using UnityEngine;

public class DoubleHand : Cloud
{
    private static DoubleHand _instance;
    /// <summary>
    /// When set, this bubble uses the last entry of need and is drawn shifted right with a rotated
    /// arrow; otherwise it uses the first entry.
    /// </summary>
    public bool secondResource;

    public GameObject calledUnit = null;
    public GameObject calledFeedSample = null;
    public Sprite gatherIcon;


    public static DoubleHand instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<DoubleHand>();
            }
            return _instance;
        }
    }

    RaycastHit hit;
    Vector3 point;
    Ray ray;
    bool isMoving = false;
    Dictionary<int, int> need;
    int inSid;
    bool needCollect = false;

    public bool _switch = false;

    public GameObject text;

    public SpriteRenderer itemSprite;
    public SpriteRenderer background;
    public SpriteRenderer backgroundArrow;
    TextMesh textMesh;
    bool hideText = false;

    Camera cachedCamera;
    CameraControl cameraControl;

    /// <summary>
    /// Bubble position minus unit position, taken at the end of SetHandPosition so Update can
    /// follow the unit while target is true.
    /// </summary>
    Vector3 offset;
    bool target;
    /// <summary>
    /// Storage key for the unit passed to CreateHand; Initialization reads its requirements through
    /// it.
    /// </summary>
    String sidS;

    public static event createHand OnCreateHand;
    public static event disposeHand OnDisposeHand;

    bool isFieldTile = false;
    bool isField = false;


    protected override void Start()
    {
        cachedCamera = Camera.main;
        cameraControl = cachedCamera.GetComponent<CameraControl>();
    }

    public delegate void createHand();

    public delegate void disposeHand();

    /// <summary>
    /// calledUnit and sidS must be set before SetHandPosition and Initialization, which read them.
    /// The three subscriptions end the drag on any world click or when the first window opens;
    /// MouseUp and OnDestroy remove them.
    /// </summary>
    public void CreateHand(Unit unit, String materialSid = "")
    {
        sidS = unit.sid;
        RaycastThrow.OnMouseDownEmpty += MouseUp;
        RaycastThrow.OnMouseDownUnit += MouseUp;
        WindowManager.OnOpenFirstWindow += ExecuuteOnFirstWindowMouseUp;
        calledUnit = unit.gameObject;

        // inSid is reassigned only when the unit has an IHandCaller; otherwise it keeps its
        // previous value. In None or Initializing state the caller's sid is used, and if that is 0
        // the materialSid text is parsed, leaving 0 when parsing fails.
        if (calledUnit.GetComponent<IHandCaller>() != null)
        {
            if (unit.unitState == Unit.UnitState.None || unit.unitState == Unit.UnitState.Initializing)
            {
                inSid = calledUnit.GetComponent<IHandCaller>().GetSid;
                if (inSid == 0)
                {
                    Int32.TryParse(materialSid, out inSid);
                }
            }
            else if (unit.unitState == Unit.UnitState.Product)
            {
                inSid = 345;
            }
            else
            {
                inSid = 0;
            }
        }

        SetHandPosition();
        Initialization(materialSid, unit.unitState);
        if (OnCreateHand != null)
        {
            OnCreateHand();
        }
    }

    /// <summary>
    /// Parenting first makes the point from getTopOfSprite relative to the unit. The bubble is then
    /// detached, so it follows the unit only through offset, and tilted -20 degrees on X.
    /// </summary>
    void SetHandPosition()
    {
        this.transform.parent = calledUnit.transform;

        Vector3 x = getTopOfSprite(calledUnit, gameObject, CloudPos.BOTTOMRIGHT);
        x.z = calledUnit.transform.position.z;

        transform.position = x;
        transform.localPosition = x;

        this.transform.parent = null;
        transform.localRotation = Quaternion.Euler(new Vector3(-20, 0, 0));
        // Subtracting Vector3.left moves the second bubble 1.5 units right; its arrow is turned 40
        // degrees and set to local x -0.4.
        if(secondResource)
        {
            backgroundArrow.transform.localEulerAngles = new Vector3(0,0,40);
            this.transform.position -= Vector3.left*1.5f;
            backgroundArrow.transform.localPosition = new Vector3(-0.4f,backgroundArrow.transform.localPosition.y, backgroundArrow.transform.localPosition.z);
        }
        offset = transform.position - calledUnit.transform.position;
        target = true;
    }

    /// <summary>
    /// needCollect comes only from the NeedCollect state. Otherwise need is read from the unit's
    /// storage entry under qdevel, obj, "1", with keys and values parsed as integers, so {"12":"5"}
    /// gives need[12] = 5. Int32.Parse throws on non-numeric data.
    /// </summary>
    void Initialization(String sid, Unit.UnitState unitState = Unit.UnitState.None)
    {
        needCollect = false;
        if (unitState == Unit.UnitState.NeedCollect)
        {
            needCollect = true;
        }

        background.color = Color.white;
        backgroundArrow.color = Color.white;
        _switch = false;
        background.color = Color.white;
        backgroundArrow.color = Color.white;

        need = new Dictionary<int, int>();
        if(!needCollect)
        {
            JsonData json = GameData.instance.jsonData["storage"][sidS]["qdevel"]["obj"]["1"];
            var keys = json.Keys;
            foreach (string key in keys)
            {
                need.Add(Int32.Parse(key), Int32.Parse(json[key].ToString()));
            }
        }

        if (needCollect)
        {
            itemSprite.sprite = gatherIcon;
        }
        else if (secondResource)
        {
            itemSprite.sprite = SpriteManager.instance.GetSprite(need.Keys.Last().ToString());
        }
        else
        {
            itemSprite.sprite = SpriteManager.instance.GetSprite(need.Keys.First().ToString());
        }

        // The count text appears only for material bubbles. The unit's own Cloud hides its
        // material display meanwhile, and the text sorts three orders above the icon so it draws
        // on top.
        text.SetActive(!needCollect && !isFieldTile);
        if (!needCollect && !isFieldTile)
        {
            if(calledUnit.GetComponentInChildren<Cloud>())
            {
                calledUnit.GetComponentInChildren<Cloud>().ShowHideMaterial(false);
            }
            textMesh = GetComponentInChildren<TextMesh>();
            textMesh.GetComponent<Renderer>().sortingLayerName = itemSprite.sortingLayerName;
            textMesh.GetComponent<Renderer>().sortingOrder = itemSprite.sortingOrder + 3;

            hideText = false;
            UpdateHand();
        }

        isFieldTile = false;
    }

    /// <summary>
    /// Detaches the bubble, parks it at (100, 100, 0) and restores the unit's material display.
    /// </summary>
    public void HideHand()
    {
        this.transform.parent = null;
        this.transform.position = Vector2.one * 100;
        if(calledUnit != null && calledUnit.GetComponentInChildren<Cloud>())
        {
            calledUnit.GetComponentInChildren<Cloud>().ShowHideMaterial(true);
        }
    }

    /// <summary>
    /// Writes "have/need " for the selected entry, so 3 in stock of 5 needed gives "3/5 ", then
    /// refreshes the outline. With hideText set, the text object is turned off instead.
    /// </summary>
    void UpdateText()
    {
        if (!hideText)
        {
            if (!text.activeInHierarchy)
            {
                text.SetActive(true);
            }

            textMesh.text = String.Empty;
            if (secondResource)
            {
                string item = Stock.instance.GetMaterialCount(need.Keys.Last()).ToString();
                textMesh.text += item + "/" + need.Values.Last().ToString() + " ";
            }
            else
            {
                string item = Stock.instance.GetMaterialCount(need.Keys.First()).ToString();
                textMesh.text += item + "/" + need.Values.First().ToString() + " ";
            }

            GetComponentInChildren<FontOutline>().UpdateFont();
        }
        else
        {
            text.SetActive(false);
        }
    }

    /// <summary>
    /// Colours the count green when Stock.CheckMaterial reports enough of the selected material,
    /// red otherwise.
    /// </summary>
    void UpdateHand()
    {
        UpdateText();
        if (textMesh != null)
        {
            if (secondResource)
            {
                textMesh.color = (Stock.instance.CheckMaterial(need.Keys.Last(), need.Values.Last())
            ? new Color32(178, 223, 98, 255) : new Color32(238, 116, 98, 255));
            }
            else
            {
                textMesh.color = (Stock.instance.CheckMaterial(need.Keys.First(), need.Values.First())
            ? new Color32(178, 223, 98, 255) : new Color32(238, 116, 98, 255));
            }
        }
    }

    public void InitializeSwitch(int sid)
    {
        _switch = true;

        needCollect = false;
        text.SetActive(true);
        background.color = Color.white;
        backgroundArrow.color = Color.white;

       
        itemSprite.sprite = SpriteManager.instance.GetSprite(sid.ToString());
        TextMesh textMesh = GetComponentInChildren<TextMesh>();
        textMesh.text = String.Empty;

        GetComponentInChildren<FontOutline>().UpdateFont();
    }

    /// <summary>
    /// While dragging, the cursor ray is tested against the World layer only. On a miss, point
    /// keeps its last hit, and z is never changed. Releasing the left button ends the drag.
    /// </summary>
    void Update()
    {
        if (target && calledUnit)
        {
            transform.position = calledUnit.transform.position + offset;
        }

        if (!isMoving) return;
        ray = cachedCamera.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("World")))
        {
            point = hit.point;
        }

        transform.position = new Vector3(point.x, point.y, transform.position.z);

        if (Input.GetMouseButtonUp(0))
        {
            MouseUp();
        }
    }

    /// <summary>
    /// Hides the text and backgrounds, hands control to MainCameraController and sets
    /// CameraControl.needEdgeMove for the length of the drag.
    /// </summary>
    public override void MouseDown()
    {
        text.SetActive(false);
        background.color = new Color(1, 1, 1, 0);
        backgroundArrow.color = new Color(1, 1, 1, 0);
        MainCameraController.instance.EnableDisableCamera(true, false, false);
        isMoving = true;
        this.transform.parent = null;
        cameraControl.needEdgeMove = true;
    }

    /// <summary>
    /// isField is true only while MouseDown runs and is cleared right after it.
    /// </summary>
    public void MouseDown(bool isField) {
        this.isField = isField;
        MouseDown();
        this.isField = false;
    }

    public void ExecuuteOnFirstWindowMouseUp(Window wnd) {
        if(!isField) {
            MouseUp();
        }
    }

    /// <summary>
    /// Handlers are unhooked before anything else, so a repeated call adds no effect through
    /// events. The camera and the follow are released only when no windows are queued.
    /// </summary>
    public override void MouseUp()
    {
        RaycastThrow.OnMouseDownEmpty -= MouseUp;
        RaycastThrow.OnMouseDownUnit -= MouseUp;
        WindowManager.OnOpenFirstWindow -= ExecuuteOnFirstWindowMouseUp;
        cameraControl.needEdgeMove = false;
        if(calledUnit != null && calledUnit.GetComponentInChildren<Cloud>()) {
            calledUnit.GetComponentInChildren<Cloud>().ShowHideMaterial(true);
        }
        if(WindowManager.instance.WindowsQueue.Count == 0)
        {
            target = false;
            MainCameraController.instance.EnableDisableCamera(false, false, false);
        }
        isMoving = false;
        transform.position = Vector2.one * 100;
        if (OnDisposeHand != null)
        {
            OnDisposeHand();
        }
    }

    /// <summary>
    /// Only the Qboss on calledUnit itself counts; other triggers are ignored.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        Qboss tmp = other.gameObject.GetComponent<Qboss>();
        if(tmp) {
            if(tmp == calledUnit.GetComponent<Qboss>()) {
                if(secondResource) {
                    Action(need.Keys.Last(), need.Values.Last(), tmp);
                } else {
                    Action(need.Keys.First(), need.Values.First(), tmp);
                }
            }
        }

    }

    /// <summary>
    /// Draws the bubble at 1.25 times the scale the base Cloud would use.
    /// </summary>
    protected override void Resize(float scale)
    {
        base.Resize(scale * 1.25f);
    }

    protected override void OnDestroy()
    {
        RaycastThrow.OnMouseDownEmpty -= MouseUp;
        RaycastThrow.OnMouseDownUnit -= MouseUp;
        WindowManager.OnOpenFirstWindow -= ExecuuteOnFirstWindowMouseUp;
    }

    /// <summary>
    /// Without enough of sid in stock, the purchase window opens and nothing is spent; otherwise
    /// count is removed and the unit advances one level.
    /// </summary>
    void Action(int sid, int count, Qboss _unit) {
        if(!Stock.instance.CheckMaterial(sid, count)) {
            WindowManager.instance.helper.OpenPurchaseWindow(sid);
        } else {
            Stock.instance.RemoveFromStock(sid, count);
            _unit.ToNextLevel();
        }
    }
}
