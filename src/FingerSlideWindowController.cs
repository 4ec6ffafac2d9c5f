/*
 * Guides a slide gesture inside a production window, after Initialize and Handle have been called.
 * When a window of _windowType fully loads and the picked unit's sid matches unit, it locks the
 * window's scroll view and listens for presses on the item at _itemIndex. It also shows a finger
 * sliding from _from toward _to, and on to _end if set. Pressing that item, or closing the window,
 * unlocks scrolling, removes the listener and destroys the finger; closing also sets every item
 * active. UnHandle, also run from OnDestroy, drops both window subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FingerSlideWindowController : TipController
{
    public Unit unit;

    private GameObject _fingerPrefab;
    private GameObject _finger;
    private Type _windowType;
    private int _itemIndex;

    private Vector3 _from;
    private Vector3 _to;
    /// <summary>
    /// Left at Vector3.zero by the six-argument Initialize, which handleOpen reads as a two-point
    /// slide. An end at the exact origin therefore can't be requested.
    /// </summary>
    private Vector3 _end;

    public void Initialize(Type windowType, Unit unit, GameObject fingerPrefab, Vector3 from, Vector3 to, int itemIndex)
    {
        this.unit = unit;
        _fingerPrefab = fingerPrefab;
        _windowType = windowType;

        _from = from;
        _to = to;
        _itemIndex = itemIndex;
    }

    public void Initialize(Type windowType, Unit unit, GameObject fingerPrefab, Vector3 from, Vector3 to, Vector3 end, int itemIndex)
    {
        this.unit = unit;
        _fingerPrefab = fingerPrefab;
        _windowType = windowType;

        _from = from;
        _to = to;
        _end = end;
        _itemIndex = itemIndex;
    }
    
    public override void Handle(object param = null, string sid = "")
    {
        Window.windowLoadFully += handleOpen;
        Window.OnCloseWindow += handleClose;
    }
    
    public override void UnHandle()
    {
        Window.windowLoadFully -= handleOpen;
        Window.OnCloseWindow -= handleClose;
        Destroy(this);
    }

    private void itemPress(object sender, EventArgs e)
    {
        // Only ProductionWindow and ProductFieldWindow can be looked up here; any other
        // _windowType makes the dictionary indexer throw.
        Dictionary<Type, Func<IProductableWindow>> windows = new Dictionary<Type, Func<IProductableWindow>>()
        {
            {typeof(ProductionWindow), () => { return WindowManager.instance.GetWindow<ProductionWindow>(); } },
            {typeof(ProductFieldWindow), () => { return WindowManager.instance.GetWindow<ProductFieldWindow>(); } }
        };
        IProductableWindow prodWnd = windows[_windowType]();
        if (prodWnd == null)
            return;
        prodWnd.ScrollView.enabled = true;
        prodWnd.ProdItem(_itemIndex).OnPressEvent -= itemPress;

        if(_finger != null)
            Destroy(_finger.gameObject);
        _finger = null;
    }
    
    private void handleOpen(object sender, EventArgs e)
    {
        Window wnd = sender as Window;
        IProductableWindow prodWnd = wnd as IProductableWindow;

        if (wnd == null || wnd.GetType() != _windowType || prodWnd == null)
            return;

        // The finger appears only when the unit currently picked by RaycastThrow has the same sid
        // as the configured unit.
        Unit u = RaycastThrow.Instance.pickedUnit.GetComponent<Unit>();
        if (u.sid != unit.sid)
            return;

        prodWnd.ScrollView.enabled = false;
        prodWnd.ProdItem(_itemIndex).OnPressEvent += itemPress;

		// The tip object is placed at _from while its tween runs from local zero to _to, because
		// FingerTip uses "from" as the tween start and "locPos" only for where the object sits.
		Tip t = _end == Vector3.zero ?
			Tip.PutTipUI(wnd.gameObject, _fingerPrefab, "locPos", _from, "from", Vector3.zero, "to", _to)
			:
			Tip.PutTipUI(wnd.gameObject, _fingerPrefab, "locPos", _from, "from", Vector3.zero, "to", _to, "end", _end);

        _finger = t.gameObject;
    }
    
    private void handleClose(Window wnd, bool CascadeClose)
    {
        IProductableWindow prodWnd = wnd as IProductableWindow;

        if (wnd.GetType() != _windowType || prodWnd == null)
            return;

        prodWnd.ScrollView.enabled = true;
        prodWnd.ProdItem(_itemIndex).OnPressEvent -= itemPress;

        if (_finger != null)
            Destroy(_finger.gameObject);

        for (int i = 0; i < prodWnd.ProdItemsCount; i++) {
            IPressableItem item = prodWnd.ProdItem(i);
            item.IsActive = true;
        }
    }

    public void OnDestroy() {
        UnHandle();
    }    
}
