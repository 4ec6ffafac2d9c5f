/*
 * Builds and lays out a purchase window that lists the item packs for one material. OpenWindow
 * reads materialSid and title from its parameters, calls Initialization, then plays a scale-in
 * tween. Initialization gets the pack ids, sorts them by numeric value, spawns one prefab per pack
 * under grid and records each in objectsToClear, then sets the scroll panel, grid pivot and
 * background size by pack count. CloseWindow restores full scale, clears the spawned objects and
 * closes the base window.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PurchaseWindow : Window
{
    [SerializeField]
    private GameObject prefab;

    [SerializeField]
    private UILabel titleWindowLabel;

    [SerializeField]
    private Collider backgroundCollider;

    [HideInInspector]
    public bool isAdsWatching;

    private UIScrollView scroll;

    public void SetEnableCollider(bool isEnable)
    {
        backgroundCollider.enabled = isEnable;
    }

    public void Initialization(string materialSid, string windowTitle)
    {
        titleWindowLabel.text = windowTitle;

        UIPanel gridPanel = grid.GetComponentInParent<UIPanel>();

        scroll = grid.GetComponentInParent<UIScrollView>();

        string hashForm = string.Empty;

        List<string> validList = GameData.GetScriptableObject<PurchaseItemsDataModel>().GetItemPacks(materialSid);

        // Bubble sort on the integer value of the ids, so "10" lands after "9"; for example
        // ["12","3","7"] becomes ["3","7","12"]. int.Parse throws on an id that is not numeric.
        for (int pass = 0; pass < validList.Count - 1; pass++)
        for (int i = 0; i < validList.Count - 1 - pass;i++)
        {
            if(int.Parse(validList[i]) > int.Parse(validList[i+1]))
            {
                string tmp = validList[i];
                validList[i] = validList[i + 1];
                validList[i + 1] = tmp;
            }
        }

        int incrument = 0;
        foreach (string item in validList)
        {
            GameObject go = NGUITools.AddChild(grid, prefab);
            objectsToClear.Add(go);

            LitJson.JsonData jData = GameData.instance.jsonData["storage"][item];

            // The display order is the stored order plus the item's index in the sorted list, so
            // three packs that each store order 5 get 5, 6 and 7.
            int order = int.Parse(jData["order"].ToString());
            order += incrument;
            incrument++;

            bool adsProduct = false;
            // An item whose out value equals hashForm is passed on as an ad product with order -1.
            if (hashForm == jData["out"].ToString())
            {
                order = -1;
                adsProduct = true;
            }

            go.GetComponent<PurchaseItem>().Initialization(jData, this, order, adsProduct);
        }

        // Up to four packs fit without scrolling, so the clip region is 780 wide with scrolling
        // off; with more packs it narrows to 410 and scrolling is on.
        if (validList.Count <= 4)
        {
            scroll.enabled = false;
            scroll.GetComponent<UIPanel>().SetRect(0,85, 780,530);
        }
        else
        {
            scroll.enabled = true;
            scroll.GetComponent<UIPanel>().SetRect(0, 85, 410,530);
        }

        switch (validList.Count)
        {
            // With no packs the window closes at once and the layout steps below are skipped.
            case 0:
                CloseWindow(false);
                return;
            case 1:
                grid.GetComponent<UIGrid>().pivot = UIWidget.Pivot.Center;
                grid.transform.localPosition = new Vector3(0, -23.6f, 0);

                Background.GetComponent<UISprite>().SetDimensions(470, 400);
                break;

            case 2:
                grid.GetComponent<UIGrid>().pivot = UIWidget.Pivot.Center;
                grid.transform.localPosition = new Vector3(0, -23.6f, 0);

                Background.GetComponent<UISprite>().SetDimensions(470 , 400);
                break;

            case 3:
                grid.GetComponent<UIGrid>().pivot = UIWidget.Pivot.Center;
                grid.transform.localPosition = new Vector3(0, -23.6f, 0);

                Background.GetComponent<UISprite>().SetDimensions(640, 400);
                break;

            case 4:
                grid.GetComponent<UIGrid>().pivot = UIWidget.Pivot.Left;
                grid.transform.localPosition = new Vector3(-302f, -23.6f, 0);

                Background.GetComponent<UISprite>().SetDimensions(860, 400);
                break;
            default:
                grid.GetComponent<UIGrid>().pivot = UIWidget.Pivot.Left;
                grid.transform.localPosition = new Vector3(-101, -23.6f, 0);

                Background.GetComponent<UISprite>().SetDimensions(470, 400);
                break;
        }

        // Runs after the background is resized so its collider matches the new dimensions.
        NGUITools.UpdateWidgetCollider(Background);

        // The grid is laid out, then the panel position, clip offset and spring target are set to
        // zero so the list shows from its start, and repositionNow requests another layout pass.
        grid.GetComponent<UIGrid>().Reposition();
        gridPanel.transform.localPosition = Vector3.zero;
        gridPanel.clipOffset = Vector3.zero;

        gridPanel.GetComponent<SpringPanel>().target = Vector3.zero;
            
        grid.GetComponent<UIGrid>().repositionNow = true;
    }

    public void GenerateTreasure(Vector3 position, Dictionary<int, int> reward)
    {
        UITreasure imagesJet =  UITreasure.CreateSpawner(position);


        imagesJet.GenerateTreasure<UIDropItem>(reward);
    }

    public override void OpenWindow(int id, Hashtable contentParams)
    {
        // The base window gets null, not contentParams; materialSid must hold a boxed int or the
        // cast below throws.
        base.OpenWindow(id, null);

        Initialization(((int)contentParams["materialSid"]).ToString(), contentParams["title"] as string);

        iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        // If the window closes during the scale-in tween, its scale is put back to one before the
        // objects are cleared.
        if (transform.localScale.x < 1f)
        {
            transform.localScale = Vector3.one;
        }

        ClearObjects();

        base.CloseWindow(CascadeClose);
    }

}
