/*
 * Shows an ArrowUITip on a window's tip button. When a window of windowType opens, or fully loads
 * if needFullInit is set, the arrow goes on the button's first child UISprite; it is removed when
 * such a window closes. needFullInit decides which open event Handle and UnHandle use.
 */
using System;
using UnityEngine;

public class UIArrowController : TipController
{
    private Type windowType;
    private GameObject arrowPrefab;
    private ArrowUITip.Direction direction;

    private Tip arrow;
    /// <summary>
    /// -1 means no level limit. Above the limit, the next open event tears the controller down.
    /// </summary>
    private int maxLvl;

    private bool needFullInit;
    
    public void Initialize(Type windowType, GameObject arrowPrefab, ArrowUITip.Direction direction, bool needFullInit = false, int maxLvl = -1)
    {
        this.windowType = windowType;
        this.arrowPrefab = arrowPrefab;
        this.direction = direction;
        this.maxLvl = maxLvl;
        this.needFullInit = needFullInit;
    }
    
    public override void Handle(object param = null, string sid = "")
    {
        if (needFullInit) {
			Window.windowLoadFully += handleLoadFully;
        } else {
			Window.OnOpenWindow += handleOpen;
        }
        Window.OnCloseWindow += handleClose;
    }
    
    public override void UnHandle()
    {
        if (needFullInit) {
            Window.windowLoadFully -= handleLoadFully;
        } else {
            Window.OnOpenWindow -= handleOpen;
        }
        Window.OnCloseWindow -= handleClose;
		if(arrow != null)
        	Destroy(arrow.gameObject);
        Destroy(this);
    }

    private void handleLoadFully(object sender, EventArgs e) {
        Window wnd = sender as Window;
        handleOpen(wnd);
    }
    
    private void handleOpen(Window wnd = null)
    {
        if (maxLvl != -1 && User.instance.userLevel > maxLvl)
        {
            UnHandle();
            return;
        }
			
		// The window type must implement IButtonTip, or the button lookup fails.
		if (!wnd || wnd.GetType() != windowType) return;

        IButtonTip buttonTip = wnd as IButtonTip;
        GameObject button = buttonTip.GetButtonForTip;

        UISprite tipSprite = button.GetComponentInChildren<UISprite>();

        // parSize is the sprite's size. For example, a 200x80 sprite with a 40-wide arrow on Left
        // starts 120 left of the sprite's centre.
        arrow = Tip.PutTipUI(tipSprite.gameObject, arrowPrefab, "parSize", new Vector2(tipSprite.width, tipSprite.height), "dir", direction);
    }
    
    private void handleClose(Window wnd, bool CascadeClose)
    {
        if (wnd.GetType() == windowType && arrow != null) {
            Destroy(arrow.gameObject);
        }
    }
}
