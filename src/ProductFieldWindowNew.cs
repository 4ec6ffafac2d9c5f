/*
 * Builds the production window for the unit the raycaster picked: one PlantItemNew per visible
 * recipe sorted by level, plus a recipe tip that follows the item. LoadRecipes must fill the
 * static recipe list before the first open. OpenWindow runs Initialization once and afterwards
 * only refreshes item locks. ShowTip resets and fills the tip and starts Move. Each frame, Move
 * fades the tip in by panel alpha, keeps it beside the item's sprite, and toggles the arrow and a
 * punch on the picked unit near a point below the window, until HideTip hides the tip and stops
 * the loop.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

public class ProductFieldWindowNew : Window, IProductableWindow
{
    [SerializeField] private GameObject recipeTip;
    [SerializeField] private GameObject plantItemPrefab;
    [SerializeField] private GameObject recipeTipElementPrefab;
    [SerializeField] private GameObject coinIcon;
    
    public Transform arrow;
    [SerializeField] private UIGrid recipeTipGrid;
    [SerializeField] private UISprite recipeTipBack;
    [SerializeField] private UILabel buildingTitle;
    [SerializeField] private UILabel recipeTipTitle;
    [SerializeField] private UILabel recipeTipTime;
    [SerializeField] private UILabel recipeTipNotification;

    [HideInInspector] 
    public List<PlantItemNew> prodItems;
    [HideInInspector]
    public Transform arrowTarget;
    [HideInInspector]
    public bool arrowEnabled;
    /// <summary>
    /// Shared by all instances and filled by LoadRecipes; Initialization iterates it, so it must be
    /// loaded first.
    /// </summary>
    public static List<int> recipes;
    private List<ProductionItem> unsortedListSid;
    private List<ProductionItem> sortedListSid;
    private UIScrollView _scrollView;
    private GameObject _anchorTransform;

    /// <summary>
    /// Set from the raycaster's picked unit during the first Initialization.
    /// </summary>
    public Unit pickedUnit;

    /// <summary>
    /// The window's world x, captured in Initialization.
    /// </summary>
    private float windowWorldPosX;

    /// <summary>
    /// True while the tip's anchor is within 0.45 of the drop point, so EnableShining runs only
    /// when that distance is crossed.
    /// </summary>
    private bool enteredForShine;
    private bool moveTip;

    public class ProductionItem
    {
        public string sid { get; set; }
        public int lvl { get; set; }
    }

    public UIScrollView ScrollView
    {
        // Taken from the base class's scrollView on first use and cached.
        get { return _scrollView ?? (_scrollView = scrollView.GetComponent<UIScrollView>()); }
        private set { _scrollView = value; }
    }

    public int ProdItemsCount
    {
        get { return prodItems.Count; }
    }

    private bool isFirstInit = true;

    protected override void Initialization()
    {
        windowWorldPosX = gameObject.transform.position.x;

        // Resets the grid's clipping panel and clip offset to x 0, so the list opens at its start.
        var gridPanel = grid.GetComponentInParent<UIPanel>();
        gridPanel.transform.localPosition = new Vector3(0, gridPanel.transform.localPosition.y,
                                                        gridPanel.transform.localPosition.z);
        gridPanel.clipOffset = new Vector2(0, gridPanel.clipOffset.y);
        pickedUnit = RaycastThrow.Instance.pickedUnit.GetComponent<Unit>(); 
        var storageData = GameData.instance.jsonData["storage"];
        buildingTitle.text = storageData[pickedUnit.sid]["title"].ToString();
        unsortedListSid = new List<ProductionItem>();

        foreach (var s in recipes)
        {
            var sidString = s.ToString();
            // Recipes whose visible field is "0" are dropped; the level field must parse as an
            // int.
            if (storageData[sidString]["visible"].ToString() == "0")
            {
                continue;
            }                           

            var lvl = int.Parse(storageData[sidString]["level"].ToString());
            unsortedListSid.Add(new ProductionItem() { lvl = lvl, sid = sidString });
        }
            
        // A stable sort: levels 5, 1, 5 become 1, 5, 5, with the two level-5 recipes keeping their
        // order.
        sortedListSid = unsortedListSid.OrderBy(item => item.lvl).ToList();

        CreatePlantItems();

        var centerComponent = GetComponent<CenterItems>();
        if (centerComponent != null)
            centerComponent.Center();

        windowLoadFullyEvent();

        var cloud = pickedUnit.GetComponentInChildren<Cloud>();

        // If the unit has output waiting and a Cloud child, that cloud's MouseUp runs on open.
        if (pickedUnit.needCollect && cloud != null)
        {
            cloud.MouseUp();
        }     
    }

    /// <summary>
    /// prodItems follows the sorted order that ProdItem(key) indexes.
    /// </summary>
    private void CreatePlantItems()
    {
        prodItems = new List<PlantItemNew>();
        foreach (var t in sortedListSid)
        {
            var go = NGUITools.AddChild(grid, plantItemPrefab);
            prodItems.Add(go.GetComponent<PlantItemNew>());
            go.GetComponent<PlantItemNew>().Initialization(this, t.sid, t.lvl);
        }
        grid.GetComponent<UIGrid>().repositionNow = true;
        grid.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// The refresh used on later opens; prodItems is built only in Initialization.
    /// </summary>
    public void UpdateWindow()
    {
        prodItems.ForEach(item => item.UpdateLock());
        windowLoadFullyEvent();
    }

    private void Update()
    {
        if (!arrowEnabled) return;
    }

    private static float GetAngle(Vector2 center, Vector3 position)
    {
        // For example, with center (0,0) and position (0,1), atan2(-1,0) is -90, so the result is
        // 90 degrees.
        float angle = -Mathf.Atan2(center.y - position.y,  position.x - center.x) * Mathf.Rad2Deg;
        return angle;
    }

    public void ShowTip(string fId, Transform itemTransform, int unlockLevel)
    {
        moveTip = true;
        // The tip is anchored to the first UI2DSprite under the item.
        _anchorTransform = itemTransform.gameObject.GetComponentInChildren<UI2DSprite>().gameObject;
        StartCoroutine(ShowTipCoroutine(fId, unlockLevel));
    }

    void OnClick()
    {
        CloseWindow(false);
    }

    /// <summary>
    /// Has no yield return, so it runs to completion inside StartCoroutine.
    /// </summary>
    private IEnumerator ShowTipCoroutine(string fId, int unlockLevel)
    {
        if (!moveTip)
            yield break;

        // Removes the previous tip's price elements before new ones are added.
        var childs = recipeTipGrid.GetChildList();
        foreach (Transform child in childs)
        {
            Destroy(child.gameObject);
        }

        var storageData = GameData.instance.jsonData["storage"][fId];
        recipeTipTitle.text = storageData["title"].ToString();
        var count = 0;
        // A nonzero unlockLevel shows only a localized notice with that level.
        if (unlockLevel != 0)
        {
            NGUITools.SetActive(recipeTipTime.transform.parent.gameObject, false);
            NGUITools.SetActive(recipeTipNotification.gameObject, true);
            recipeTipNotification.text = Locale.__e("flash:1481039118115", new string[] { unlockLevel.ToString() });           
        }
        else
        {
            NGUITools.SetActive(recipeTipNotification.gameObject, false);
            NGUITools.SetActive(recipeTipTime.transform.parent.gameObject, true);
            recipeTipTime.text = TimeConverter.timeToCuts(int.Parse(storageData["levelTime"].ToString()));
            // One element per price key, where each key is a material sid. Its count gets one of
            // two NGUI color tags, depending on whether stock covers it.
            var keys = new List<string>(storageData["price"].Keys);
            count = keys.Count;
            foreach (var key in keys)
            {
                var aCount = int.Parse(storageData["price"][key].ToString());
                var elem = NGUITools.AddChild(recipeTipGrid.gameObject, recipeTipElementPrefab);
                var spr = elem.GetComponent<UI2DSprite>();
                spr.sprite2D = SpriteManager.instance.GetSprite(key);
                var matCount = Stock.instance.GetMaterialCount(int.Parse(key));

                if (matCount >= aCount)
                {
                    elem.GetComponentInChildren<UILabel>().text = "[5F3704FF]" + aCount;
                }
                else
                {
                    elem.GetComponentInChildren<UILabel>().text = "[BB1300FF]" + aCount;
                }
            }
        }    

        // Field tiles use a different grid offset and show a coin with the first outs value; other
        // units hide the coin.
        if (RaycastThrow.Instance.pickedUnit.GetComponent<FieldTile>() != null)
        {
            recipeTipGrid.transform.localPosition = new Vector2(-57, -24);

            if (unlockLevel != 0)
            {
            
                NGUITools.SetActive(coinIcon, false);
            }
            else
            {
                NGUITools.SetActive(coinIcon, true);
                var outsCount = int.Parse(storageData["outs"][0].ToString());
                coinIcon.GetComponentInChildren<UILabel>().text = "" + outsCount;
            }
        }
        else
        {
            NGUITools.SetActive(coinIcon, false);
            recipeTipGrid.transform.localPosition = new Vector2(-15, -20);
        }

        recipeTipGrid.repositionNow = true;
        recipeTipGrid.Reposition();
        // Two elements per row. For example, 3 prices give 2 rows: the back becomes 100 + 2 *
        // cellHeight tall and is shifted 50 down.
        var addRow = (count + 1)/2;
        recipeTipBack.SetDimensions(200, 100 + (int)recipeTipGrid.cellHeight * addRow);
        recipeTipBack.transform.localPosition = new Vector3(0, -25 * addRow);
        StartCoroutine(Move());
    }

    public void HideTip()
    {
        // Alpha goes to 0 right away, so the next ShowTip fades the tip in from invisible.
        recipeTip.GetComponent<UIPanel>().alpha = 0f;
        moveTip = false;
    }

    private IEnumerator Move()
    {
        var x = -0.38f;
        var y = 0.1f;
        var tempOffsetY = transform.position.y;
        tempOffsetY -= 0.2f;

        var parentRect = transform.root.gameObject.GetComponent<UIRect>();
        var windowRect = recipeTipBack.GetComponent<UIRect>();
        var recipeTipPanel = recipeTip.GetComponent<UIPanel>();
        while (moveTip)
        {
            // Distance from the anchor to the window position lowered by 0.2.
            var dist = Vector3.Distance(_anchorTransform.transform.position, new Vector3(transform.position.x, tempOffsetY, transform.position.z));

            if (!enteredForShine && dist <= 0.45f)
            {
                EnableShining(false);
            }
            else if (enteredForShine && dist > 0.45f)
            {
                EnableShining(true);
            }

            // Fades the tip in by 0.05 each frame, so it reaches an alpha of 1 after about 20
            // frames starting from 0.
            recipeTipPanel.alpha += 0.05f;
            // When the back sticks out of the root rect on a side, the offset flips to the
            // opposite side and the tip regrows from scale zero. x and y keep that flip for later
            // frames.
            var corner = Helper.IsRectangleOut(parentRect, windowRect);

            var needIncrease = false;

            var absoluteAlpha = Mathf.Abs(recipeTipPanel.alpha);
            if (corner == Helper.Corners.Right && absoluteAlpha > 0.001)
            {
                needIncrease = true;
                x = -0.38f;
            }
            if (corner == Helper.Corners.Left && absoluteAlpha > 0.001)
            {
                needIncrease = true;
                x = 0.38f;
            }
            if (corner == Helper.Corners.Bottom && absoluteAlpha > 0.001)
            {
                needIncrease = true;
                y = 0.28f;
            }
            if (corner == Helper.Corners.Top && absoluteAlpha > 0.001)
            {
                needIncrease = true;
                y = -0.21f;
            }
            
            recipeTip.transform.position = _anchorTransform.transform.position + new Vector3(x, y, 0);
            if (needIncrease)
            {
                recipeTip.transform.localScale = Vector3.zero;
                Increase();
            }
            yield return null;
        }
    }

    /// <summary>
    /// Called with false on entering the 0.45 range, which hides the arrow, and with true on
    /// leaving, which shows it again. Each call punches the picked unit's y scale.
    /// </summary>
    private void EnableShining(bool isEnable)
    {
        iTween.PunchScale(RaycastThrow.Instance.pickedUnit, iTween.Hash("y", -0.2f, "time", 1f, "easetype",
                                              iTween.EaseType.easeOutElastic));

        arrowEnabled = isEnable;
        arrow.gameObject.SetActive(isEnable);
        enteredForShine = !isEnable;
    }

    public IPressableItem ProdItem(int key)
    {
        // key must be in 0..ProdItemsCount-1.
        return prodItems[key];
    }

    private void Increase()
    {
        iTween.ScaleTo(recipeTip, Vector3.one, 0.3f);
    }

    /// <summary>
    /// Collects every storage key of type Plant; each key must be numeric.
    /// </summary>
    public static void LoadRecipes()
    {
        var storageData = GameData.instance.jsonData["storage"];
       
        recipes = new List<int>();
        
        var plantData = storageData.Keys
            .Where(sid => storageData[sid]["type"].ToString() == "Plant");

        foreach (var fId in plantData)
        {
            recipes.Add(int.Parse(fId));
        }
    }

    public override void OpenWindow(int id, Hashtable contentParams = null)
    {
        // contentParams is ignored.
        base.OpenWindow(id, null);
        if (isFirstInit)
        {
            Initialization();
            isFirstInit = false;
        }
        else
        {
            UpdateWindow();
        }
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        // Restores full scale if needed, then closes without cascade whatever value is passed.
        if (transform.localScale.x < 1f)
        {
            transform.localScale = Vector3.one;
        }
        base.CloseWindow(false);
    }
}
