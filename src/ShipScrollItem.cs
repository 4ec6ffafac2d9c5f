/*
 * Handles items in the ship window. ShipItem loads its sprite, count label and sort order from the
 * storage JSON by sid, and can place a shop unit on the grid. ShipDragDropItem routes drops: a
 * same-tag surface just repositions the item. A drop between ShipContainer and StockContainer
 * records the dragged object in ShipWindow and queues a ShipReplaceWindow with direction, sid and
 * count. A full backpack blocks moves into the ship hold and returns the item to the stock
 * container.
 */
using System;
using System.Collections;
using CustomLogger;
using LitJson;
using UnityEngine;

public class ShipDragDropItem : UIDragDropItem
  {
    public ShipWindow shipWindow;
    public ShipReplaceWindow shipReplaceWindow;
    public ShipItem shipItem;

    /// <summary>
    /// The windows are looked up once in Start, so ShipWindow and ShipReplaceWindow must exist by
    /// then.
    /// </summary>
    protected override void Start()
    {
      this.shipWindow = WindowManager.instance.GetWindow<ShipWindow>();
      this.shipReplaceWindow = WindowManager.instance.GetWindow<ShipReplaceWindow>();
      this.shipItem = this.GetComponent<ShipItem>();
      base.Start();
    }

    protected override void OnDragDropRelease(GameObject surface)
    {
        if (surface != null)
        {
            // Dropping onto a surface with the same tag is a plain NGUI reposition and opens no
            // window.
            if (surface.tag == this.tag)
            {
                base.OnDragDropRelease(surface);
                return;
            }

            if (surface.tag == "ShipContainer")
            {
                var args = new Hashtable();
                // At or above the backpack limit, the inventory-full window opens and the item is
                // released onto stockDropContainer instead.
                if (Stock.instance.backPackValue >= Stock.instance.backPackLimit)
                {
                    args.Add("title", Lang.localeDictionary["flash:1382952379725"]);
                    args.Add("message", Lang.localeDictionary["flash:1484153386071"]);
                    WindowManager.instance.helper.OpenSimpleWindow(0, WindowPriority.OverOtherWindows, null, SimpleWindowType.InventoryIsFull);
                    base.OnDragDropRelease(this.shipWindow.stockDropContainer);
                    return;
                }
                else
                {
                    this.shipWindow.draggedObject = this.gameObject;
                    args.Add("toShipHold", true);
                    args.Add("sid", this.shipItem.sid);
                    args.Add("count", this.shipItem.count);
                    WindowManager.instance.AddWindowToQueue<ShipReplaceWindow>(WindowPriority.OverOtherWindows, args);
                }
            }
        else if (surface.tag == "StockContainer")
        {
            this.shipWindow.draggedObject = this.gameObject;
            Hashtable args = new Hashtable()
            {
              {"toShipHold",false},
              {"sid",this.shipItem.sid},
              {"count",this.shipItem.count}
            };
            WindowManager.instance.AddWindowToQueue<ShipReplaceWindow>(WindowPriority.OverOtherWindows, args);
        }
    }
        // Reached for null surfaces, unmatched tags, and after a replace window has been queued,
        // so the base release still runs in those cases.
        base.OnDragDropRelease(surface);
    }

    /// <summary>
    /// Lets other code finish a drop onto a chosen surface through the base release, skipping the
    /// tag routing above.
    /// </summary>
    public void SetToContainer(GameObject surface)
    {
        base.OnDragDropRelease(surface);
    }
  }


public class ShipItem : MonoBehaviour, ISortable 
{
  public UI2DSprite sprite;
  public UILabel countLabel;
  public GlowController glowControl;

  public int sid;
  public int count;

  public int SortOrder { get; set; }

  public event EventHandler dragedToShipEvent;

  void Start() 
  {
      this.sprite.sprite2D = SpriteManager.instance.GetSprite(this.sid.ToString());
      this.countLabel.text = this.count.ToString();
      // SortOrder comes from the storage entry's order field; a sid missing from storage keeps 0
      // and is logged.
      JsonData itemsList = GameData.instance.jsonData["storage"];
      if (itemsList.Keys.Contains(this.sid.ToString()))
      {
          JsonData itemData = itemsList[this.sid.ToString()];
          this.SortOrder = int.Parse(itemData["order"].ToString());
      }
      else
      {
     
          DebugLogger.Log(this, "Объект не найден: " + sid);
      }

    SpriteManager.MakeSpritePerfect(this.sprite, 86, 86);
  }

    private void OnClick() 
    {
      ToolTipManager.instance.ShowToolTipBySidAuto( this.gameObject.transform.parent.parent.gameObject, this.gameObject, this.sid.ToString(), Vector2.zero, Vector2.zero, false, 25);
    }

    /// <summary>
    /// Duplicates a unit of this sid at the grid position given by the raycast and flags its
    /// Replace as fromShop and isStart. It then centers the camera on the unit and hands it to
    /// RaycastThrow as the unit being placed.
    /// </summary>
    public void CreateUnitFromShop() 
    {
      Vector2Int settingsPosition = RaycastSingle.GetPositionInGrid(true);

      var newUnit = DuplicateController.instance.DuplicateUnit(settingsPosition, true, this.sid.ToString(), 26,1,1);
          
      Replace newUnitReplace = newUnit.GetComponentInChildren<Replace>();
      newUnitReplace.fromShop = true ;
          
      newUnitReplace.isStart = true;
      MonoSingleton<CameraScale>.Instance.cameraControl.CenterToGameObject(newUnit, false);
      RaycastThrow.Instance.activeUnitForReplace = newUnitReplace.gameObject;
    }

    /// <summary>
    /// Raises dragedToShipEvent when NGUI starts a drag. Copying the handler first keeps an
    /// unsubscription between the check and the call from causing a null invoke.
    /// </summary>
    void OnDragStart() 
    {
    EventHandler handler = this.dragedToShipEvent;
    if (handler != null)
      handler(this, EventArgs.Empty);
    }

}
