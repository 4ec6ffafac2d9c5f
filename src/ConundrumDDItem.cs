/*
 * Implements a draggable material tile for the conundrum puzzle on top of NGUI's UIDragDropItem.
 * Init sets the tile's sid, sprite and enabled look. Starting a drag spawns a copy of the tile,
 * and the copy carries the drag. As the copy moves, it asks the open ConundrumWindow for a nearby
 * ConundrumItem slot and shows a half-transparent preview there. On release it asks that slot to
 * accept its sid. Pressing a disabled tile whose material Stock lacks closes the window and clicks
 * unit 3377, if that unit exists.
 */
using System.Collections;
using UnityEngine;

public class ConundrumDDItem : UIDragDropItem
{
    [SerializeField]
    private UI2DSprite itemSprite;
    private float curPosX;
    private bool foiled;
    private ConundrumDDItem objectCopy;
    /// <summary>
    /// Holds the slot currently showing this tile's preview, so the preview can be removed when the
    /// drag moves away or the drop can be sent to it.
    /// </summary>
    private ConundrumItem targetToPlace;
    private string sid;

    public string Sid
    {
        get
        {
            return this.sid;
        }

        set
        {
            this.sid = value;
        }
    }

    public void Init(string sid, bool state)
    {
        this.Sid = sid;
        this.SwitchState(state);

        this.itemSprite.sprite2D = SpriteManager.instance.GetSprite(sid);
        this.itemSprite.MakePixelPerfect();
    }

    public void SwitchState(bool st)
    {
        // StartDragging and OnPress both check interactable. A disabled tile is drawn gray at half
        // alpha.
        this.interactable = st;
        if (st)
        {
            this.itemSprite.alpha = 1f;
            this.itemSprite.color = Color.white;
        }
        else
        {
            this.itemSprite.alpha = 0.5f;
            this.itemSprite.color = Color.gray;
        }
    }

    public override void OnDragStart()
    {
        base.OnDragStart();
    }

    public override void StartDragging()
    {
        if (!this.interactable)
        {
            return;
        }

        if (!this.mDragging)
        {
            if (this.cloneOnDrag)
            {
                this.mPressed = false;

                // Running iTween components are destroyed first, so the instantiated copy does not
                // inherit the scale tween that OnPress starts on the sprite.
                var iTweens = GetComponentsInChildren<iTween>();
                foreach (var anim in iTweens)
                {
                    DestroyImmediate(anim);
                }

                GameObject go = NGUITools.AddChild(this.transform.parent.gameObject, this.gameObject);
                go.transform.localPosition = this.transform.localPosition;
                go.transform.localRotation = this.transform.localRotation;
                go.transform.localScale = this.transform.localScale;

                UIButtonColor bc = go.GetComponent<UIButtonColor>();
                if (bc != null)
                {
                    bc.defaultColor = GetComponent<UIButtonColor>().defaultColor;
                }

                // Retargets the live touch to the copy, so the pointer that pressed the original
                // keeps dragging the copy.
                if (this.mTouch != null && this.mTouch.pressed == this.gameObject)
                {
                    this.mTouch.current = go;
                    this.mTouch.pressed = go;
                    this.mTouch.dragged = go;
                    this.mTouch.last = go;
                }

                // The copy is started by hand and marked as already pressed and dragging, so it
                // joins the drag in progress. Sid is assigned explicitly because the private sid
                // field is not serialized and so is not carried over by instantiation.
                ConundrumDDItem cdd = go.GetComponent<ConundrumDDItem>();
                cdd.mTouch = this.mTouch;
                cdd.mPressed = true;
                cdd.mDragging = true;
                cdd.Start();
                cdd.OnClone(this.gameObject);
                cdd.OnDragDropStart();
                cdd.Sid = Sid;

                iTween.ScaleTo(cdd.gameObject, iTween.Hash(
                        "scale", Vector3.one * 1.2f,
                        "time", 0.5f
                        ));

                if (UICamera.currentTouch == null)
                {
                    UICamera.currentTouch = this.mTouch;
                }

                // The original drops its touch and is told it is no longer pressed or hovered, so
                // it returns to idle while the copy is dragged.
                this.mTouch = null;
                UICamera.Notify(this.gameObject, "OnPress", false);
                UICamera.Notify(this.gameObject, "OnHover", false);
            }
            else
            {
                this.mDragging = true;
                this.OnDragDropStart();
            }
        }
    }

    protected override void OnDragDropMove(Vector2 delta)
    {
        // Moves by the pointer delta, then looks up a slot near the new world position. The
        // previous slot's preview is removed before the new one is set, so at most one slot shows
        // this tile.
        this.mTrans.localPosition += (Vector3)delta;

        ConundrumWindow window = WindowManager.instance.GetWindow<ConundrumWindow>();

        ConundrumItem item = window.GetItemAroundPostion(this.mTrans.position);
        if (item != null)
        {
            if (this.targetToPlace != null)
            {
                this.targetToPlace.RemoveSilhouette();
            }
            this.targetToPlace = item;
            this.targetToPlace.SetSilhouette(this.itemSprite.sprite2D);
        }
        else if (this.targetToPlace != null)
        {
            this.targetToPlace.RemoveSilhouette();
            this.targetToPlace = null;
        }
           
    }

    protected override void OnClone(GameObject original)
    {
        Debug.Log(original.name + " taked");
    }

    protected override void OnPress(bool isPressed)
    {
        if (!this.interactable)
        {
            // A disabled tile whose material is still in Stock ignores presses. ConundrumWindow
            // disables such tiles when their material sits in a correct slot. A disabled tile with
            // no stock starts GoToFlowerShop instead.
            if (Stock.instance.CheckMaterial(int.Parse(this.sid)))
            {
                return;
            }

            StartCoroutine(this.GoToFlowerShop());
            return;
        }

        ConundrumWindow window = WindowManager.instance.GetWindow<ConundrumWindow>();
        if (!window)
        {
            return;
        }

        base.OnPress(isPressed);

        // Pressing enlarges the sprite to 1.2 over half a second, and releasing shrinks it back to
        // normal size.
        if (isPressed)
        {
            iTween.ScaleTo(this.itemSprite.gameObject, iTween.Hash(
                        "scale", Vector3.one * 1.2f,
                        "time", 0.5f
                        ));
        }
        else
        {
            iTween.ScaleTo(this.itemSprite.gameObject, iTween.Hash(
                        "scale", Vector3.one,
                        "time", 0.5f
                        ));
        }
    }

    private IEnumerator GoToFlowerShop()
    {
        // After 0.2 seconds, if unit 3377 is found it is cast to Building, the conundrum window
        // closes and the building's Clicked runs. Otherwise nothing happens.
        yield return new WaitForSeconds(0.2f);

        Unit searchResult = UnitsManager.instance.FindBySid(3377);
        if (searchResult != null)
        {
            Building flowerShop = (Building)searchResult;

            WindowManager.instance.GetWindow<ConundrumWindow>().CloseWindow();
            flowerShop.Clicked();
        }
    }

    protected override void OnDragDropEnd()
    {
        // The drop goes to whichever slot last showed the preview. Releasing away from every slot
        // leaves targetToPlace null, and nothing is placed.
        if (this.targetToPlace != null)
        {
            this.targetToPlace.TryToPlace(this.Sid);
        }

        draggedItems.Remove(this);
    }

    protected override void OnDisable()
    {
        // Only objects named newClone destroy themselves when disabled.
        if (this.name == "newClone")
        {
            Destroy(this.gameObject);
        }
    }
}
