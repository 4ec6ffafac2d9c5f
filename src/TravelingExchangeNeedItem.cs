/*
 * Shows an exchange requirement as "have/need" text, green when enough is held and red otherwise.
 * The find button opens a purchase window for currencies and Helper.ItemDoubleHelp for other
 * items.
 */
using System.Text;
using UnityEngine;

public class TravelingExchangeNeedItem : TravelingItemBase
{
	[SerializeField]
	private UILabel haveNeedLabel;

	public void Initialization(TravelingExchangeNeedItemData itemData)
	{
		base.Initialization(itemData);

		haveNeedLabel.text = new StringBuilder().Append(itemData.HaveItemCount).Append('/').Append(itemData.NeedItemCount).ToString();

		// Equal counts such as 3/3 count as enough and show green.
		if(itemData.HaveItemCount >= itemData.NeedItemCount)
		{
			haveNeedLabel.color = Colors.HexToColor("35A31CFF");
		}
		else
		{
			haveNeedLabel.color = Colors.HexToColor("E42121FF");
		}
	}

	public void FindButtonClick()
	{
		SoundManager.Instance.PlaySingle( "Click" );

		if(Stock.IsCurrency(_itemData.Sid))
		{
			WindowManager.instance.helper.OpenPurchaseWindow(_itemData.Sid, WindowPriority.OverOtherWindows, null);
		}
		else
		{
			Helper.ItemDoubleHelp(_itemData.Sid.ToString());				
		}
	}
}
