/*
 * Reacts to a sale item being added by putting a left-pointing quest arrow tip on that item, sized
 * from the item's UI widget and carrying a localized text. It does this only after the
 * TipsController it was built with reports firstGroupLoaded, then adds and initializes a
 * QuestArrowController on the new tip.
 */
using UnityEngine;

/// <summary>
/// Помощник при отображении подсказок о покупках предметов
/// </summary>
public class SaleTipsFactory {
	private readonly TipsController tipController;

	public SaleTipsFactory(TipsController tipController) {
		this.tipController = tipController;
	}

	public void Handle (SaleEventArg e) {
		// Sale events that arrive before TipsController.Start has set the flag are dropped, not
		// queued.
		if(this.tipController.firstGroupLoaded) {
			createQuestItemArrow(e);
		}
	}

	private void createQuestItemArrow(SaleEventArg e) {
		UIWidget widget = e.Item.GetComponentInChildren<UIWidget>();
		string text = Lang.localeDictionary["flash:1382952379743"];

		Tip tip = Tip.PutTipUI(e.Item, this.tipController.ArrowQuestPrefab, new object[] {
			"parSize", new Vector2(widget.width, widget.height),
			"dir", ArrowUITip.Direction.Left,
			"text", text
		});

		QuestArrowController controller = tip.gameObject.AddComponent<QuestArrowController>();
		controller.Initialize();
	}
}
