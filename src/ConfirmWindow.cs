/*
 * Shows a yes/no dialog for either going home or spending an item. On confirm it runs a callback
 * passed in through the open parameters. OpenWindow reads the parameters and lays out the message,
 * then Initialization sets button texts and plays a scale-in tween. While that tween runs, a
 * coroutine keeps repositioning the item table, and it is stopped when the tween ends.
 */
using System.Collections;
using UnityEngine;

public class ConfirmWindow : Window {
	[SerializeField]
	private UILabel _messageLabel;
	[SerializeField]
	private UILabel _itemCount;
	[SerializeField]
	private UILabel _confirmLabel;
	[SerializeField]
	private UILabel _cancelLabel;
	[SerializeField]
	private UITable _itemTable;
	[SerializeField]
	private UI2DSprite _itemSprite;
	[SerializeField]
	private GameObject _item;

    /// <summary>
    /// Defaults to a no-op so confirming without a supplied callback still works.
    /// </summary>
    private ConfirmWindowDelegate _confirmWindowDelegate = () => {};
    public delegate void ConfirmWindowDelegate ();

	protected override void Initialization () {
		_confirmLabel.text = Lang.localeDictionary["flash:1448460114881"];
		_cancelLabel.text = Lang.localeDictionary["flash:1477909119582"];

        // StartCoroutine needs an active object, so the per-frame table reposition only starts
        // when the window is active.
        if (gameObject.activeSelf) {
			StartCoroutine(TableReposition());
		}

		// Scale is reset to one first, so ScaleFrom always animates from zero up to full size. Its
		// oncomplete calls EndScale, which stops the reposition loop.
		gameObject.transform.localScale = Vector3.one;
		iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f, "oncomplete", "EndScale"));
	}

	private void ConfirmGoHome () {
		_messageLabel.transform.localPosition = new Vector3(0,30,0);
		_messageLabel.height = 130;
		_messageLabel.text = Lang.localeDictionary["flash:1490107122656"];
		_item.SetActive(false);
	}

	private void ConfirmPurchase (string sid, string count) {
		_item.SetActive(true);
		_messageLabel.transform.localPosition = new Vector3(0,12,0);
		_messageLabel.height = 100;
		_messageLabel.text = Lang.localeDictionary["flash:1410336571371"];
		// An empty sid falls back to the CH currency sprite.
		_itemSprite.sprite2D = string.Empty != sid ? SpriteManager.instance.GetSprite(sid) : SpriteManager.instance.GetSprite(((int)AppShared.CurrenciesEnum.CH).ToString());
		// An empty count shows "1" and logs a low-priority message.
		if (string.Empty != count) {
			_itemCount.text = count;
		} else {
			_itemCount.text = "1";
			CustomLogger.DebugLogger.Log(this, "Количество затрачиваемых ресурсов не было указано. Будет установленно дефолтное значение - \"1\"", CustomLogger.LogColor.green, CustomLogger.LogPriority.low);
		}
	}

	public void OnConfirmClick () {
		SoundManager.Instance.PlaySingle("Click");
		// The window is closed before the callback runs, so the callback can open other windows.
		CloseWindow(false);
        _confirmWindowDelegate();
	}

	public void OnCancelClick () {
		SoundManager.Instance.PlaySingle("Click");
		CloseWindow(false);
	}

	private IEnumerator TableReposition () {
		while (true) {
			_itemTable.Reposition();
			yield return new WaitForEndOfFrame();
		}
	}

	private void EndScale () {
		StopAllCoroutines ();
	}

	public override void ReactOnOtherWindowClosed() {
		CloseWindow(false);
	}

	public override void OpenWindow(int id, Hashtable contentParams = null)
	{
		base.OpenWindow(id, null);

		// contentParams is dereferenced here without a null check, so callers must pass a table.
		// The keys "delegate", "isHomeBtn", "sid" and "count" are all optional.
		_confirmWindowDelegate = contentParams.Contains("delegate") 
				? contentParams["delegate"] as ConfirmWindowDelegate 
				: () => {};
		if (contentParams.Contains("isHomeBtn"))
			ConfirmGoHome();
		else
		{
			string sid = contentParams.Contains("sid") ? contentParams["sid"] as string : string.Empty;
			string count = contentParams.Contains("count") ? contentParams["count"] as string : string.Empty;
			ConfirmPurchase(sid, count);
		}
	    Initialization();
	}

	public override void CloseWindow(bool casscade = false) {
		base.CloseWindow(casscade);
	}
}
