/*
 * Controls one production queue slot, placed at one of five fixed positions by SetItemPosition. A
 * closed slot shows its price and looks blocked unless the slot before it is open, so slots unlock
 * in order. The slot shows a material sprite by sid or a half-transparent preview sprite. When a
 * simple window closes while the slot is still closed and its button is enabled, it glows for 2 s;
 * the handler is bound only while the slot is enabled. SetItemPosition must run before
 * SetSlotClosed, because the blocked check reads SlotNumber.
 */
using UnityEngine;

public class ProductionQueueItem : MonoBehaviour
{
    public int SlotNumber
    {
        get;
        private set;
    }
    public bool IsOpen
    {
        get;
        private set;
    }

    [SerializeField] private GameObject priceObject;
    [SerializeField] private GameObject glow;
    [SerializeField] private UIButton button;
    [SerializeField] private UI2DSprite itemSprite;
    [SerializeField] private UISprite backgroundSprite;
    [SerializeField] private UILabel priceLabel;
    [SerializeField] private UIFont normFont;
    [SerializeField] private UIFont alphaFont;

    private Coroutine glowCoroutine;

    public void SetSlotOpen()
    {
        SetSlotOpen(true);
        SetBlockedSlot(false);
    }

    public void SetSlotClosed(int price)
    {
        SetSlotOpen(false);
        priceLabel.text = price.ToString();
        // Example: slot 2 closed while slot 1 is open shows the normal font; slot 0 always shows
        // as blocked.
        SetBlockedSlot(!NeedUnblockSlot());
    }

    private void SetBlockedSlot(bool isBlocked)
    {
        priceLabel.bitmapFont = (isBlocked) ? alphaFont : normFont;
        // The blocked look uses alphaFont, moves the label to y -4.5 and halves the background
        // alpha.
        priceLabel.transform.localPosition = new Vector3(45f, (isBlocked) ? -4.5f : 4.5f, 0f);
        backgroundSprite.alpha = (isBlocked) ? .5f : 1f;
    }

    private bool NeedUnblockSlot()
    {
        if (SlotNumber == 0)
        {
            return false;
        }
        ProductionWindow window = WindowManager.instance.GetWindow<ProductionWindow>();
        if (!window || SlotNumber == 0)
        {
            return false;
        }
        // Depends on the window's open state for the previous slot index.
        return window.IsSlotOpen(SlotNumber - 1);
    }

    private void SetSlotOpen(bool isOpen)
    {
        IsOpen = isOpen;
        // The buy button works only on a closed slot, and the price shows only then.
        button.isEnabled = !isOpen;
        NGUITools.SetActive(priceObject, !isOpen);
    }

    public void SetMaterialSprite(int? outSid = null)
    {
        if (outSid == null)
        {
            itemSprite.sprite2D = null;
        }
        else
        {
            // Keeps the current sprite color, which may still be half alpha after a preview.
            itemSprite.sprite2D = SpriteManager.instance.GetSprite(outSid.ToString());
        }
    }

    public void SetMaterialSprite(Sprite materialSprite)
    {
        if (materialSprite == null)
        {
            itemSprite.color = new Color32(255, 255, 255, 255);
            itemSprite.sprite2D = null;
        }
        else
        {
            // 255 * 0.5 is 127.5, which the cast truncates to 127.
            itemSprite.color = new Color32(255, 255, 255, (int)(255 * 0.5f));
            itemSprite.sprite2D = materialSprite;
        }
    }

    public void OpenSlotWarning()
    {
        SoundManager.Instance.PlaySingle("Click");
        ProductionWindow window = WindowManager.instance.GetWindow<ProductionWindow>();
        if (window)
        {
            window.OpenSlot();
        }
    }

    private void SimpleWindowClosed()
    {
        // Open slots and slots whose button is disabled do not glow.
        if (IsOpen || !button.isEnabled)
        {
            return;
        }
        glowCoroutine = StartCoroutine(MakeGlow());
    }

    private System.Collections.IEnumerator MakeGlow()
    {
        NGUITools.SetActive(glow, true);
        yield return new WaitForSeconds(2f);
        NGUITools.SetActive(glow, false);
    }

    /// <summary>
    /// Inserts a newline after the first space at or past the middle. Example: "ab cd ef" has half
    /// 4, the space found at 5, so it becomes "ab cd \nef". With no space there, IndexOf gives -1
    /// and the newline goes at the start.
    /// </summary>
    private string SliceString(string curString)
    {
        string sliceString = curString;

        int half = sliceString.Length / 2;
        int index = sliceString.IndexOf(' ', half);
        sliceString = sliceString.Insert(index + 1, "\n");

        return sliceString;
    }

    public void Scale(float coef)
    {
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one * coef, "time", 0.5f));
    }

    void OnEnable()
    {
        SimpleWindow.CloseSimpleEvent += SimpleWindowClosed;
    }

    void OnDisable()
    {
        if (glowCoroutine != null)
        {
            StopCoroutine(glowCoroutine);
            glowCoroutine = null;
        }
        NGUITools.SetActive(glow, false);
        // Unsubscribing keeps the static event from calling a disabled slot.
        SimpleWindow.CloseSimpleEvent -= SimpleWindowClosed;

        itemSprite.sprite2D = null;
    }

    public void SetItemPosition(int slotNumber)
    {
        SlotNumber = slotNumber; // NOTE: Нумерация начинается с 0
        // The five positions form a symmetric arc; any other number logs an error and keeps the
        // current position.
        switch (SlotNumber)
        {
            case 0:
                transform.localPosition = new Vector2(-238, -109);
                break;
            case 1:
                transform.localPosition = new Vector2(-130, -190);
                break;
            case 2:
                transform.localPosition = new Vector2(0, -220);
                break;
            case 3:
                transform.localPosition = new Vector2(130, -190);
                break;
            case 4:
                transform.localPosition = new Vector2(238, -109);
                break;
            default:
                CustomLogger.DebugLogger.Log(this, "Указан неправильный номер слота, либо слотов больше максимально допустимого количества. Номер слота: " + SlotNumber, CustomLogger.LogColor.Magenta, CustomLogger.LogPriority.High);
                break;
        }

    }
}
