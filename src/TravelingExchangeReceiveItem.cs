/*
 * Fills an exchange reward row after the base setup: a localized caption, the received count, the
 * needed count, and the needed item's sprite fitted into 45 by 45.
 */
using UnityEngine;

public class TravelingExchangeReceiveItem : TravelingItemBase
{
	[SerializeField]
	private UILabel _receiveCountLabel;

	[SerializeField]
	private UILabel _needLocale;
	[SerializeField]
	private UI2DSprite _needItemSprite;
	[SerializeField]
	private UILabel _needCountLabel;

	public void Initialization(TravelingExchangeReceiveItemData itemData)
	{
		base.Initialization(itemData);

		_needLocale.text = Lang.localeDictionary["flash:1383042563368"];
		_receiveCountLabel.text = itemData.ReceiveItemCount.ToString();
		_needCountLabel.text = itemData.NeedItemCount.ToString();
		_needItemSprite.sprite2D = itemData.NeedItemSprite;
		// Fits the sprite into the 45 by 45 area.
		SpriteManager.MakeSpritePerfect(_needItemSprite, 45, 45);
	}
}
