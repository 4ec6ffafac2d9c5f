/*
 * Puts a tutorial arrow tip over a unit and keeps it in step with window and field events.
 * Initialize must run before Handle. Handle sets the global HasArrow flag, sizes the tip from the
 * unit sprite, and subscribes to window open and close events and, for a FieldTile, to production
 * start. The arrow hides when the first window opens and reappears on the "OverCloud" layer when
 * the last one closes. Production start rebuilds the tip, and UnHandle unsubscribes and destroys
 * it.
 */
using UnityEngine;

public class ArrowController : TipController
{
    public Unit unit;
    public string ID;

    private GameObject ArrowPrefab;
    private Tip tip;
    private SpriteRenderer arrowRend;

    public void Initialize(Unit unit, GameObject arrowPrefab)
    {
        this.unit = unit;
        ArrowPrefab = arrowPrefab;
    }

    public override void Handle(object param = null, string sid = "")
    {
        TipsController.instance.HasArrow = true;

        var spriteRend = unit.GetComponent<SpriteRenderer>();
        // The sprite's pixel rect is passed as "parSize"; ArrowTip uses its height to place the
        // arrow.
        var size = new Vector2(spriteRend.sprite.rect.width, spriteRend.sprite.rect.height);

        tip = Tip.PutTip(unit.gameObject, ArrowPrefab, "parSize", size);

        arrowRend = tip.GetComponent<SpriteRenderer>();
        WindowManager.OnCloseLastWindow += HandleCloseLastWindow;
        WindowManager.OnOpenFirstWindow += HandleOpenFirstWindow;

        if (unit.gameObject.GetComponent<FieldTile>() != null)
        {
            unit.gameObject.GetComponent<FieldTile>().FieldProductionStartEvent += handleProductionStart;
        }
    }

    public override void UnHandle()
    {
        // The flag is cleared only while the unit still exists.
        if (unit != null)
        {
            TipsController.instance.HasArrow = false;
        }

        WindowManager.OnCloseLastWindow -= HandleCloseLastWindow;
        WindowManager.OnOpenFirstWindow -= HandleOpenFirstWindow;

        if (unit != null && unit.gameObject.GetComponent<FieldTile>() != null)
        {
            unit.gameObject.GetComponent<FieldTile>().FieldProductionStartEvent -= handleProductionStart;
        }

        // Handle must have run first, because the tip is destroyed without a null check.
        Destroy(tip.gameObject);
    }

    private void HandleCloseLastWindow()
    {
        if (arrowRend != null)
        {
            arrowRend.enabled = true;
            arrowRend.sortingLayerName = "OverCloud";
        }
    }

    private void HandleOpenFirstWindow(Window wnd)
    {
        if (arrowRend != null)
        {
            arrowRend.enabled = false;
        }
    }

    private void handleProductionStart(object sender, System.EventArgs e)
    {
        Debug.Log("handleProductionStart");

        // The old tip is replaced, and arrowRend is refreshed so that the window handlers act on
        // the new tip.
        Destroy(tip.gameObject);

        var spriteRend = unit.GetComponent<SpriteRenderer>();
        var size = new Vector2(spriteRend.sprite.rect.width, spriteRend.sprite.rect.height);

        tip = Tip.PutTip(unit.gameObject, ArrowPrefab, "parSize", size);

        arrowRend = tip.GetComponent<SpriteRenderer>();
    }
}
