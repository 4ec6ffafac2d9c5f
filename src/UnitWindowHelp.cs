/*
 * Highlights and scrolls to a target item once a production window finishes loading. A caller
 * stores the JSON hint and window type with WindowHelpSub, which subscribes to
 * Window.windowLoadFully. The first load event unsubscribes, dispatches on the type and clears the
 * stored data, so each subscription fires once. Only the production window and the new field
 * window are handled, and other types simply drop the data. The target sid is mapped to an output
 * sid, the matching item is highlighted, and its position goes to the scroll view's SpringPanel at
 * the end of the frame.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System;
using LitJson;
using System.Collections.Generic;
using UnityEngine.UI;

public class UnitWindowHelp
{
    private static UnitWindowHelp _instance;

    public static UnitWindowHelp Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new UnitWindowHelp();
            }
            return _instance;
        }
    }
    
    public enum WindowType
    {
        ProductionWindow,
        ProductionFieldWindow,
        ProductionFieldWindowNew,
        ConstructionWindow,
        InstantaneousWindow
    }
    
    private JsonData windowData;
    private WindowType _type;
    
    /// <summary>
    /// Calling this again before a window loads overwrites the stored data and type.
    /// </summary>
    public void WindowHelpSub(JsonData data, WindowType type)
    {
        windowData = data;
        _type = type;
        Window.windowLoadFully += OpenHelpWindow;
    }
    
    private void Unsubscribe()
    {
        Window.windowLoadFully -= OpenHelpWindow;
    }
    
    private void OpenHelpWindow(object sender, EventArgs e)
    {
        // Because it unsubscribes first, later window loads are ignored even when no matching item
        // was found.
        Unsubscribe();
        if(windowData == null) return;
        switch(_type)
        {
        case WindowType.ProductionWindow:
            ProductWindowHelp(windowData);
                break;
        case WindowType.ProductionFieldWindowNew:
                ProductFieldHelp(windowData);
                break;
        }
        windowData = null;
    }
    
    private static void ProductWindowHelp(JsonData data)
    {
        if (data == null || !data.Keys.Contains("target")) 
            return;
        // Only the first element of the target array is used.
        var outSid = GetOutSid(data["target"][0].ToString());
        var wnd = WindowManager.instance.GetWindow<ProductionWindow>();
        if (!wnd) return;
        // Only the first item with that output sid is highlighted.
        var item = wnd.ProductionItems.FirstOrDefault(i => i.sidOut == outSid);
        if (item == null) return;
        item.Highlight(true);
        var index = wnd.ProductionItems.IndexOf(item);
        FocusOnScrollItem(wnd.ScrollView, item.transform, index, wnd.ProductionItems.Count);
    }
    
    private static void ProductFieldHelp(JsonData data)
    {
        if (data == null || !data.Keys.Contains("target")) return;
        var wnd = WindowManager.instance.GetWindow<ProductFieldWindowNew>();
        if (!wnd) return;
        var target = data["target"][0].ToString();
        const string bonusesCoinOutSid = "26";
        var outSid = GetOutSid(target);
        // For the coin output sid, items are matched by plant sid against the raw target.
        // Otherwise they are matched by output sid against the resolved sid.
        var outSidIsCoin = outSid == bonusesCoinOutSid;
        if (!outSidIsCoin) target = outSid;
        PlantItemNew fItem = null; float fIndex = 0;
        // The loop stops at the first match. fIndex is a float because FocusOnScrollItem takes
        // one.
        foreach (var item in wnd.prodItems.Select(item => new {item, compareSid = outSidIsCoin ? item.PlantSid : item.SidOut})
                                          .Where(a => a.compareSid == target)
                                          .Select(a => a.item))
        {
            item.Highlight(true);
            fItem = item;
            fIndex = wnd.prodItems.IndexOf(item);
            break;
        }
        
        if (fItem != null)
        {
            FocusOnScrollItem (wnd.ScrollView, fItem.transform, fIndex, wnd.prodItems.Count);
        }
    }
    
    private static void FocusOnScrollItem(Component scrollView, Component transform, float index, int itemsCount)
    {
        var widget = transform.GetComponent<UIWidget>();
        if (widget == null) return;
        // Items at index 0 to 2 scroll to x 0. Later items use the centre of their widget's bounds
        // relative to the scroll view.
        var x = index <= 2 ? 0 : widget.CalculateBounds(scrollView.transform).center.x;
        // For the last item, the centre of the second-to-last drag item under the scroll view is
        // used instead. With a single drag item, Mathf.Max clamps the index to 0.
        if (index >= itemsCount - 1)
        {
            var items = scrollView.GetComponentsInChildren<UIDragDropItem>();
            if (items != null)
            {
                var w = items[Mathf.Max(items.Length - 1 - 1, 0)].GetComponent<UIWidget>();
                x = w.CalculateBounds (scrollView.transform).center.x;
            }
        }
        WindowManager.instance.StartCoroutine(EnableSpringPanel(scrollView, x));
    }
    
    /// <summary>
    /// The target x is set to the negated centre, and target y and z are left as they were. The
    /// panel is enabled only after the end of the current frame.
    /// </summary>
    private static IEnumerator EnableSpringPanel(Component scrollView, float boundX)
    {
        var spring = scrollView.GetComponent<SpringPanel>();
        spring.target.x = -boundX;
        yield return new WaitForEndOfFrame();
        spring.enabled = true;
    }
    
    /// <summary>
    /// Resolves a storage sid to an output sid. It takes the first key the enumerator yields from a
    /// non-empty outs object, otherwise the out value, otherwise the sid itself.
    /// </summary>
    private static string GetOutSid(string target)
    {
        var coinSid = target;
        var data = GameData.instance.jsonData["storage"][coinSid];
        if (data.Keys.Contains ("outs") && data ["outs"].Keys.Count > 0) 
        {
            var dataIter = data["outs"].Keys.GetEnumerator();
            dataIter.MoveNext();
            coinSid = dataIter.Current;
        } 
        else if (data.Keys.Contains ("out"))
        {
            coinSid = data["out"].ToString();
        }
        return coinSid;
    }
}
