/*
 * Shows a floating panel beside a unit that lists the unit's level-up materials and lets the
 * player buy any shortfall, then spend the materials and raise the unit's level. CreateHand
 * subscribes the mouse and window handlers and places the panel from the unit's sprite.
 * Initialization then fills need from GameData and sets up the two buy buttons, the icons and the
 * main button from need's first and last entries. A buy button calls UpdateElement after a
 * purchase, and the main button calls Action to take the materials and call ToNextLevel. Update
 * keeps the panel at a fixed offset from the unit while target is set, and MouseUp releases it and
 * raises OnDisposeHand.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

public class HandQbossPirateGold : Cloud
{
    static HandQbossPirateGold _instance = null;

    /// <summary>
    /// Returns the cached instance, searching the scene with FindObjectOfType on first use or after
    /// the cached object was destroyed; it yields null if no such component exists.
    /// </summary>
    public static HandQbossPirateGold instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<HandQbossPirateGold>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Unit the panel is bound to, set in CreateHand and read by positioning, Update, MouseUp and
    /// Action.
    /// </summary>
    public GameObject calledUnit;
    public GameObject calledFeedSample;
    public Sprite gatherIcon;

    RaycastHit hit;
    Vector3 point;
    Ray ray;
    bool isMoving;
    /// <summary>
    /// Maps a material sid to its required count and is rebuilt by every Initialization; only its
    /// first and last entries are read, so with a single entry both slots show the same material.
    /// </summary>
    Dictionary<int, int> need;
    int inSid;

    /// <summary>
    /// True when the unit was in NeedCollect state, in which case Initialization does not load
    /// requirements from GameData.
    /// </summary>
    bool needCollect;
    public bool _switch;

    public SpriteRenderer itemSpriteNeedFirst;
    public SpriteRenderer itemSpriteNeedSecond;
    public SpriteRenderer background;

    public TextMesh textMeshFirst;
    public TextMesh textMeshSecond;

    /// <summary>
    /// While true, UpdateText leaves both text meshes untouched; Initialization clears it before
    /// calling UpdateHand.
    /// </summary>
    bool hideText;

    Camera cachedCamera;
    CameraControl cameraControl;

    /// <summary>
    /// World-space gap between panel and unit, captured in SetHandPosition and reapplied by Update
    /// while target is true.
    /// </summary>
    Vector3 offset;
    bool target;

    string sidS;
    /// <summary>
    /// When true, Initialization skips the text setup; Initialization also resets it to false at
    /// its end.
    /// </summary>
    bool isFieldTile;

    public HandQbossPirateGoldButton firstButton;
    public HandQbossPirateGoldButton secondButton;

    public HandQbossPirateGoldMainButton main;

    public HandQbossPirateGoldSprite firstSprite;
    public HandQbossPirateGoldSprite secondSprite;

    /// <summary>
    /// True only for the duration of MouseDown(bool), so a first window opening during that call
    /// does not run MouseUp.
    /// </summary>
    bool isField;

    public delegate void createHand();
    /// <summary>
    /// Raised at the end of CreateHand, after positioning and Initialization.
    /// </summary>
    public static event createHand OnCreateHand;

    public delegate void disposeHand();
    /// <summary>
    /// Raised at the end of every MouseUp.
    /// </summary>
    public static event disposeHand OnDisposeHand;


    /// <summary>
    /// Caches the main camera and its CameraControl; MouseDown and MouseUp use cameraControl, so
    /// Start must have run first.
    /// </summary>
    protected override void Start()
    {        
        cachedCamera = Camera.main;
        cameraControl = cachedCamera.GetComponent<CameraControl>();
    }

    /// <summary>
    /// Removing each handler before adding it keeps one subscription per handler even when
    /// CreateHand runs repeatedly, so one click does not call MouseUp twice.
    /// </summary>
    public void CreateHand(Unit unit, string materialSid = "")
    {
        sidS = unit.sid;

        RaycastThrow.OnMouseDownEmpty -= MouseUp;
        RaycastThrow.OnMouseDownUnit -= MouseUp;
        WindowManager.OnOpenFirstWindow -= ExecuuteOnFirstWindowMouseUp;
        RaycastThrow.OnMouseDownEmpty += MouseUp;
        RaycastThrow.OnMouseDownUnit += MouseUp;
        WindowManager.OnOpenFirstWindow += ExecuuteOnFirstWindowMouseUp;

        calledUnit = unit.gameObject;

        // inSid changes only when the unit has an IHandCaller; in None or Initializing state it
        // takes the caller's sid and, when that is 0, falls back to materialSid parsed as an int,
        // e.g. "12" gives 12 and an unparsable string gives 0.
        if (calledUnit.GetComponent<IHandCaller>() != null)
        {
            if (unit.unitState == Unit.UnitState.None || unit.unitState == Unit.UnitState.Initializing)
            {
                inSid = calledUnit.GetComponent<IHandCaller>().GetSid;
                if (inSid == 0)
                {
                    int.TryParse(materialSid, out inSid);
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
        // Positioning runs before Initialization, and OnCreateHand fires only once both are done.
        SetHandPosition();
        Initialization(materialSid, unit.unitState);

        if(OnCreateHand!=null)
        {
            OnCreateHand();
        }
    }
    
    /// <summary>
    /// Anchors the panel at the bottom-right of the unit's sprite with the unit's z, detaches it so
    /// it no longer moves with the unit's hierarchy, and tilts it -20 degrees on x. It then shifts
    /// it by the parent's local x: at or below -15 it moves 2.5 right, below 0 it moves 1 right,
    /// above 20 it moves 1 left; e.g. x = -7 gives +1. calledUnit must have a parent.
    /// </summary>
    private void SetHandPosition()
    {
        transform.parent = calledUnit.transform;
        Vector3 cloudPos = getTopOfSprite(calledUnit, gameObject, CloudPos.BOTTOMRIGHT);
        cloudPos.z = calledUnit.transform.position.z;
		transform.position=cloudPos;
        transform.localPosition = cloudPos;
        transform.parent = null; 
        transform.localRotation = Quaternion.Euler(new Vector3(-20, 0.0f, 0.0f));
        //fixing position
        if (calledUnit.transform.parent.localPosition.x <= -15.0f)
        {
            transform.localPosition += (Vector3)(Vector2.right * 2.5f);
        }
        else
        if (calledUnit.transform.parent.localPosition.x < 0.0f)
        {
            transform.localPosition += (Vector3)(Vector2.right * 1.0f);
        }
        else
        if (calledUnit.transform.parent.localPosition.x > 20.0f)
        {
            transform.localPosition -= (Vector3)(Vector2.right * 1.0f);
        }

        //hand follow movements of unit        
        offset = transform.position - calledUnit.transform.position;
        // The offset just taken already includes those shifts, and setting target makes Update
        // follow the unit from here on.
        target = true;
    }

    /// <summary>
    /// When needCollect is false, need is filled from storage[sidS].qdevel.obj["1"], with each key
    /// and value parsed as int; e.g. {"7":"20"} gives need[7] = 20. A non-numeric entry throws
    /// FormatException.
    /// </summary>
    void Initialization(string sid, Unit.UnitState unitState = Unit.UnitState.None)
    {
        needCollect = unitState == Unit.UnitState.NeedCollect;

        background.color = Color.white;

        _switch = false;
        background.color = Color.white;

        need = new Dictionary<int, int>();

        //Здесь создается список необходимых материалов для покупки 
        if (needCollect == false)
        {
            JsonData nextLevelMaterials;
            nextLevelMaterials = GameData.instance.jsonData["storage"][sidS]["qdevel"]["obj"]["1"];

            var keys = nextLevelMaterials.Keys;

            foreach (var n in keys)
            {
                need.Add(int.Parse(n), int.Parse(nextLevelMaterials[n].ToString()));
            }
        }

        // Icons and buy buttons take need's first and last entries, and each button's Initialize
        // hides it when stock already covers its need.
        itemSpriteNeedFirst.sprite = SpriteManager.instance.GetSprite(need.Keys.First().ToString());
        itemSpriteNeedSecond.sprite = SpriteManager.instance.GetSprite(need.Keys.Last().ToString());

        firstButton.need = need.Values.First();
        secondButton.need = need.Values.Last();
        firstButton.sid = need.Keys.First();
        secondButton.sid = need.Keys.Last();

        firstButton.Initialize();
        secondButton.Initialize();

        // The unit's own Cloud child hides its material display while the panel is shown, and
        // HideHand and MouseUp show it again. The counters sort three orders above the first icon
        // so they draw on top.
        if (needCollect == false && !isFieldTile)
        {
            if (calledUnit.GetComponentInChildren<Cloud>())
            {
                calledUnit.GetComponentInChildren<Cloud>().ShowHideMaterial(false);
            }
            textMeshFirst.GetComponent<Renderer>().sortingLayerName = itemSpriteNeedFirst.sortingLayerName;
            textMeshFirst.GetComponent<Renderer>().sortingOrder = itemSpriteNeedFirst.sortingOrder + 3;
            textMeshSecond.GetComponent<Renderer>().sortingLayerName = itemSpriteNeedFirst.sortingLayerName;
            textMeshSecond.GetComponent<Renderer>().sortingOrder = itemSpriteNeedFirst.sortingOrder + 3;
            hideText = false;
            UpdateHand();
        }

        // The main button appears only when both buy buttons hid themselves in Initialize, meaning
        // stock already covers both materials.
        main.gameObject.SetActive(false);

        if (!firstButton.gameObject.activeInHierarchy && !secondButton.gameObject.activeInHierarchy)
        {
            main.gameObject.SetActive(true);
        }

        firstSprite.sid = need.Keys.First();
        secondSprite.sid = need.Keys.Last();

        isFieldTile = false;
    }

    /// <summary>
    /// Parks the panel off-screen at (100, 100, 0), the same spot Update and Action use, and gives
    /// the unit its material display back.
    /// </summary>
    public void HideHand()
    {
        transform.parent = null;
        transform.position = Vector2.one * 100.0f;

        if (calledUnit != null && calledUnit.GetComponentInChildren<Cloud>())
        {
            calledUnit.GetComponentInChildren<Cloud>().ShowHideMaterial(true);
        }
    }

    /// <summary>
    /// Writes "owned/needed " for each slot from Stock, e.g. 3 owned of 10 gives "3/10 ", then
    /// refreshes every FontOutline child so the outlines match the new text.
    /// </summary>
    void UpdateText()
    {
        if (hideText)
            return;

        textMeshFirst.text = string.Empty;
        textMeshSecond.text = string.Empty;

        string needCount = Stock.instance.GetMaterialCount(need.Keys.First()).ToString();
        textMeshFirst.text += needCount + "/" + need.Values.First().ToString() + " ";

        needCount = Stock.instance.GetMaterialCount(need.Keys.Last()).ToString();
        textMeshSecond.text += needCount + "/" + need.Values.Last().ToString() + " ";

        foreach (var fo in GetComponentsInChildren<FontOutline>())
        {
            fo.UpdateFont();
        }
    }

    /// <summary>
    /// Each counter gets one colour when Stock.CheckMaterial reports enough of that material and
    /// the other colour when it does not.
    /// </summary>
    void UpdateHand()
    {
        UpdateText();
        if (textMeshSecond != null)
            textMeshSecond.color = Stock.instance.CheckMaterial(need.Keys.Last(), need.Values.Last()) ? new Color32(178, 223, 98, 255) : new Color32(238, 116, 98, 255);
        if (textMeshFirst != null)
            textMeshFirst.color = Stock.instance.CheckMaterial(need.Keys.First(), need.Values.First()) ? new Color32(178, 223, 98, 255) : new Color32(238, 116, 98, 255);
    }

    /// <summary>
    /// Switches the panel into switch mode and replaces only the first icon; need and the buttons
    /// keep their values.
    /// </summary>
    public void InitializeSwitch(int sid)
    {
        _switch = true;
        needCollect = false;
        background.color = Color.white;
        itemSpriteNeedFirst.sprite = SpriteManager.instance.GetSprite(sid.ToString());
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.A))
        {
            var data = new Hashtable
            {
                {"sid", 3558}
            };
            WindowManager.instance.AddWindowToQueue<GiraffeWindow>(WindowPriority.High, data);    
        }
        // The background is forced opaque every frame, so the transparency that MouseDown sets
        // lasts only until the next Update.
        background.color = Color.white;

        if (target && calledUnit)
        {
            transform.position = calledUnit.transform.position + offset;
        }

        // A left click whose ray hits a collider not named like the panel or either buy button
        // parks the panel off-screen. Names are compared, not objects, and a click that hits
        // nothing leaves the panel in place.
        if (Input.GetMouseButtonDown(0))
        {
            ray = cachedCamera.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out hit))
            {
                if (hit.collider.gameObject.name != gameObject.name && hit.collider.gameObject.name != firstButton.gameObject.name && hit.collider.gameObject.name != secondButton.gameObject.name)
                    transform.position = Vector2.one * 100.0f;
            }
        }
    }

    /// <summary>
    /// Starts a drag: it makes the background transparent, switches the camera through
    /// EnableDisableCamera(true, false, false), detaches the panel and turns on edge scrolling.
    /// </summary>
    public override void MouseDown()
    {
        background.color = new Color(1, 1, 1, 0);
        MainCameraController.instance.EnableDisableCamera(true, false, false);
        isMoving = true;
        transform.parent = null;
        cameraControl.needEdgeMove = true;
    }

    public void MouseDown(bool isField)
    {
        this.isField = isField;

        MouseDown();

        this.isField = false;
    }

    /// <summary>
    /// Handles a first window opening as a mouse-up, except while MouseDown(bool) has isField set.
    /// </summary>
    public void ExecuuteOnFirstWindowMouseUp(Window wnd)
    {
        if (isField)
            return;
        MouseUp();
    }

    /// <summary>
    /// Ends a drag and gives the unit its material display back. Following stops and the camera is
    /// restored only when no windows are queued; otherwise target stays true and the panel keeps
    /// tracking the unit. The handlers stay subscribed.
    /// </summary>
    public override void MouseUp()
    {
        cameraControl.needEdgeMove = false;

        if (calledUnit != null && calledUnit.GetComponentInChildren<Cloud>())
        {
            calledUnit.GetComponentInChildren<Cloud>().ShowHideMaterial(true);
        }

        if (WindowManager.instance.WindowsQueue.Count == 0)
        {
            target = false;
            MainCameraController.instance.EnableDisableCamera(false, false, false);
        }
        isMoving = false;

        if (OnDisposeHand != null)
            OnDisposeHand();
    }

    /// <summary>
    /// Doubles the scale handed to the base class, e.g. 1.5 becomes 3.
    /// </summary>
    protected override void Resize(float scale)
    {
        base.Resize(scale * 2.0f);
    }

    /// <summary>
    /// Runs only while the main button is shown. It parks the panel, takes both required amounts
    /// from stock and reactivates the buy buttons for the next level, then calls ToNextLevel on the
    /// unit's Qboss, which must exist.
    /// </summary>
    public void Action()
    {
        if (main.gameObject.activeInHierarchy)
        {
            transform.position = Vector2.one * 100.0f;
            Stock.instance.Take(need.Keys.First(), need.Values.First(), null);
            Stock.instance.Take(need.Keys.Last(), need.Values.Last(), null);

            main.gameObject.SetActive(false);
            firstButton.gameObject.SetActive(true);
            secondButton.gameObject.SetActive(true);

            calledUnit.GetComponent<Qboss>().ToNextLevel();
        }
    }

    /// <summary>
    /// A buy button calls this before deactivating itself, so it still counts as active here. The
    /// main button therefore appears once the other material is covered: buying the first of two
    /// shows nothing, and buying the second shows it.
    /// </summary>
    public void UpdateElement()
    {
        if(!firstButton.gameObject.activeInHierarchy || !secondButton.gameObject.activeInHierarchy)
        {
            main.gameObject.SetActive(true);
        }

        textMeshSecond.color = Stock.instance.CheckMaterial(need.Keys.Last(), need.Values.Last()) ? new Color32(178, 223, 98, 255) : new Color32(238, 116, 98, 255);
        textMeshFirst.color = Stock.instance.CheckMaterial(need.Keys.First(), need.Values.First()) ? new Color32(178, 223, 98, 255) : new Color32(238, 116, 98, 255);

        var needCount = Stock.instance.GetMaterialCount(need.Keys.First()).ToString();
        textMeshFirst.text = needCount + "/" + need.Values.First().ToString() + " ";

        needCount = Stock.instance.GetMaterialCount(need.Keys.Last()).ToString();
        textMeshSecond.text = needCount + "/" + need.Values.Last().ToString() + " ";
    }
}
