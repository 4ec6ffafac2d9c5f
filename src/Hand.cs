/*
 * Shows a requirement bubble beside a unit and lets the player drag it onto a target that accepts
 * it. CreateHand hooks click and window events to MouseUp, chooses inSid and calls Initialization.
 * Initialization builds need from storage data and sets the icon and count. After MouseDown,
 * Update moves the bubble under the cursor. Entering a "HandCollect" trigger hands inSid to that
 * IHandCaller, and MouseUp unhooks the events and parks the bubble.
 */
using System;
using System.Collections.Generic;
using LitJson;
using System.Linq;
using UnityEngine;

public class Hand : Cloud
{
    private static Hand _instance;

    public GameObject calledUnit = null;
    public GameObject calledFeedSample = null;
    public Sprite gatherIcon;


    public static Hand instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<Hand>();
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
    /// isFieldTile is cleared, then set only for a unit whose sid is "277"; Initialization uses it
    /// to hide the count and clears it again. The three subscriptions end the drag on a world click
    /// or when the first window opens.
    /// </summary>
    public void CreateHand(Unit unit, String materialSid = "")
    {
        isFieldTile = false;
        RaycastThrow.OnMouseDownEmpty += MouseUp;
        RaycastThrow.OnMouseDownUnit += MouseUp;
        WindowManager.OnOpenFirstWindow += ExecuuteOnFirstWindowMouseUp;
        calledUnit = unit.gameObject;

        // inSid changes only for a unit with an IHandCaller and otherwise keeps its last value. In
        // None or Initializing state the caller's sid is used, falling back to parsing
        // materialSid, which leaves 0 on failure.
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
        // An empty materialSid falls back to the unit's own sid. An "invader" type is passed as
        // the Invader state so that the level requirements are read.
        if (String.IsNullOrEmpty(materialSid))
        {
            materialSid = unit.sid;
        }
        if (unit.sid == 277.ToString())
        {
            isFieldTile = true;

        }
        if(unit.type == "invader")
        {
            Initialization(materialSid, Unit.UnitState.Invader);
        }
        else
        {
            Initialization(materialSid, unit.unitState);
        }
        if (OnCreateHand != null)
        {
            OnCreateHand();
        }
    }

    /// <summary>
    /// Local position is set while parented, so the point from getTopOfSprite is relative to the
    /// unit. Z is then matched to the unit, and unparenting keeps the world position.
    /// </summary>
    void SetHandPosition()
    {
        this.transform.parent = calledUnit.transform;

        Vector3 x = getTopOfSprite(calledUnit, gameObject, CloudPos.BOTTOMRIGHT);
        transform.localPosition = x;
        transform.position = new Vector3(transform.position.x, transform.position.y, calledUnit.transform.position.z);

        this.transform.parent = null;
        transform.localRotation = Quaternion.Euler(new Vector3(-20, 0, 0));
    }

    /// <summary>
    /// The requirement source is checked in order: manure needs one manure; otherwise the storage
    /// entry's "require", then "in", then an invader's first-level "req", and finally "price",
    /// which marks isPrice. Collect bubbles get no requirement.
    /// </summary>
    void Initialization(String sid, Unit.UnitState unitState = Unit.UnitState.None)
    {
        needCollect = false;
        if (unitState == Unit.UnitState.NeedCollect)
        {
            needCollect = true;
        }

        _switch = false;
        background.color = Color.white;
        backgroundArrow.color = Color.white;
        bool isPrice = false;

        need = new Dictionary<int, int>();
        if (sid == Sid.Manure.ToString())
        {
            need.Add(Sid.Manure, 1);
        }
        else if (!needCollect)
        {
            JsonData json;

            if(GameData.instance.jsonData["storage"][sid].Keys.Contains("require"))
            {
                json = GameData.instance.jsonData["storage"][sid]["require"];
            }
            else if(GameData.instance.jsonData["storage"][sid].Keys.Contains("in"))
            {
                json = GameData.instance.jsonData["storage"][sid]["in"];
            }
            else if(unitState == Unit.UnitState.Invader)
            {
                JsonData levels = GameData.instance.jsonData["storage"][sid]["levels"];
                json = levels[levels.Keys.First()]["req"];
            }
            else
            {
                json = GameData.instance.jsonData["storage"][sid]["price"];
                isPrice = true;
            }
            ICollection<string> keys = json.Keys;
            // An empty requirement still yields one entry, sid 0 with count 0, so First and the
            // text always have something to read.
            if(keys.Count == 0)
            {
                need.Add(0, 0);
            }
            foreach (string key in keys)
            {
                need.Add(Int32.Parse(key), Int32.Parse(json[key].ToString()));
            }
        }

        if (needCollect)
        {
            itemSprite.sprite = gatherIcon;
        }
        else if (isPrice)
        {
            ICollection<string> keys = GameData.instance.jsonData["storage"][sid]["outs"].Keys;
            int outSid = 26;
            foreach (string key in keys)
            {
                outSid = int.Parse(key);
                if(!Stock.IsCurrency(outSid))
                {
                    break;
                }
            }
            itemSprite.sprite = SpriteManager.instance.GetSprite(outSid.ToString());
        }
        else
        {
            itemSprite.sprite = SpriteManager.instance.GetSprite(need.First().Key.ToString());
        }

        // The icon starts transparent, and its TweenAlpha replays after 0.05 s, so each bubble
        // fades in.
        itemSprite.GetComponent<SpriteRenderer>().color = new Color(1,1,1,0);
        TweenAlpha alpha = itemSprite.GetComponent<TweenAlpha>();
        alpha.delay = 0.05f;
        alpha.ResetToBeginning();
        alpha.PlayForward();

        // Manure never counts as a field tile, so its count stays visible.
        if(sid == Sid.Manure.ToString())
        {
            isFieldTile = false;
        }
        // The count shows only for material bubbles. The unit's Cloud hides its own material
        // display, and the text sorts three above the icon.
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
    /// Only the first entry of need is written, as "have/need ": 3 of 5 gives "3/5 ". With _switch
    /// set, the text is emptied again.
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
            foreach (var item in need)
            {
                string text = Stock.instance.GetMaterialCount(item.Key).ToString();
                textMesh.text += text + "/" + item.Value + " ";

                if (_switch)
                {
                    textMesh.text = String.Empty;
                }

                break;
            }

            GetComponentInChildren<FontOutline>().UpdateFont();
        }
        else
        {
            text.SetActive(false);
        }
    }

    /// <summary>
    /// Unlike the text, the colour checks every entry through Stock.CheckMaterial: green when all
    /// are covered, red otherwise.
    /// </summary>
    void UpdateHand()
    {
        UpdateText();
        if (textMesh != null)
        {
            textMesh.color = (Stock.instance.CheckMaterial(need)
            ? new Color32(178, 223, 98, 255) : new Color32(238, 116, 98, 255));
        }
    }

    /// <summary>
    /// Shows only the icon for sid with an empty count and restored backgrounds, scaled to 0.8 when
    /// WorldManager reports weather.
    /// </summary>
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
        if(WorldManager.instance.IsWeather) {
            transform.localScale = new Vector3(0.8f, 0.8f,1);
        }
    }

    /// <summary>
    /// The bubble follows the cursor ray's hit on the World layer, keeping the last hit on a miss
    /// and its own z. Releasing the left button ends the drag.
    /// </summary>
    void Update()
    {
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
    /// Hides text and backgrounds, hands control to MainCameraController and sets needEdgeMove
    /// until MouseUp.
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
    /// The flag stays set until MouseUp clears it; meanwhile, opening the first window does not end
    /// the drag.
    /// </summary>
    public void MouseDown(bool isField) {
        this.isField = isField;
        MouseDown();
    }

    public void ExecuuteOnFirstWindowMouseUp(Window wnd) {
        if(!isField) {
            MouseUp();
        }
    }

    /// <summary>
    /// The handlers are removed first, so a repeated call adds no effect through events. The camera
    /// is released only when no windows are queued, and the bubble is parked at (100, 100, 0).
    /// </summary>
    public override void MouseUp()
    {
        RaycastThrow.OnMouseDownEmpty -= MouseUp;
        RaycastThrow.OnMouseDownUnit -= MouseUp;
        WindowManager.OnOpenFirstWindow -= ExecuuteOnFirstWindowMouseUp;
        isField = false;
        cameraControl.needEdgeMove = false;
        if(calledUnit != null && calledUnit.GetComponentInChildren<Cloud>()) {
            calledUnit.GetComponentInChildren<Cloud>().ShowHideMaterial(true);
        }
        if(WindowManager.instance.WindowsQueue.Count == 0)
        {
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
    /// Counts only while dragging and only for colliders tagged "HandCollect" with an IHandCaller.
    /// That caller receives inSid, the text is hidden, and a material bubble refreshes its state.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (!other.tag.Equals("HandCollect")) return;
        if (!isMoving) return;
        IHandCaller caller = other.GetComponent<IHandCaller>();
        if (caller != null)
        {
            caller.TakeHand(inSid);
            hideText = true;
            if (!needCollect)
            {
                UpdateHand();
            }
        }
    }

    /// <summary>
    /// Draws the bubble at 1.25 times the base Cloud scale.
    /// </summary>
    protected override void Resize(float scale)
    {
        base.Resize(scale * 1.25f);
    }

    /// <summary>
    /// Removes the static handlers so the events stop calling this object after it is destroyed.
    /// </summary>
    protected override void OnDestroy()
    {
        RaycastThrow.OnMouseDownEmpty -= MouseUp;
        RaycastThrow.OnMouseDownUnit -= MouseUp;
        WindowManager.OnOpenFirstWindow -= ExecuuteOnFirstWindowMouseUp;
    }
}
