/*
 * Shows an obstacle's required material count as "xN". The find button passes the item sid to
 * OnFindClick, then plays a click sound.
 */
using System;
using UnityEngine;

public class TravelingObstacleItem : TravelingItemBase
{	
	[SerializeField]
	private UILabel countLabel;

	/// <summary>
	/// The empty default handler lets clicks work with no subscriber.
	/// </summary>
	public Action<int> OnFindClick = (a) => {};

	public void Initialization(TravelingObstacleItemData itemData)
	{
		base.Initialization(itemData);

		countLabel.text = "x" + itemData.NeedMatCount.ToString();
	}

	public void FindButtonClick()
	{
		OnFindClick(_itemData.Sid);
		SoundManager.Instance.PlaySingle( "Click" );
	}
}
