/*
 * Food row in a traveling satiety list. Initialization shows the energy gain, held count and a
 * localized eat caption, and enables the eat button only when at least one item is held. Eating
 * takes one item from stock and reports its sid and energy to OnEeat. The find button opens a
 * purchase window or help.
 */
using UnityEngine;
using System;

public class TravelingSatietyItem : TravelingItemBase
{
	[SerializeField]
	private UILabel _addFoodEnergyCountLabel;
	[SerializeField]
	private UILabel _haveItemCountLabel;
	[SerializeField]
	private UILabel _eatLocale;

	[SerializeField]
	private Collider _eatButtonCollider;
	[SerializeField]
	private UIButton _eatButton;

	private const int _eatCount = 1;

	private TravelingSatietyItemData _travelingSatietyItemData;

	/// <summary>
	/// Has no default handler, so it must be assigned before the eat button can be clicked.
	/// </summary>
	public Action<int, int> OnEeat;

	public void Initialization(TravelingSatietyItemData itemData)
	{
		base.Initialization(itemData);
		_travelingSatietyItemData = itemData;

		_addFoodEnergyCountLabel.text = '+' + itemData.AddFoodEnergyCount.ToString();
		_haveItemCountLabel.text = 'x' + itemData.HaveItemCount.ToString();
		_eatLocale.text = Lang.localeDictionary["flash:1519116246511"];

		// With a held count of 0 the button starts disabled; 1 or more enables it.
		if(_travelingSatietyItemData.HaveItemCount >= _eatCount)
		{
			SetActiveEatButton(true);
		}
		else
		{
			SetActiveEatButton(false);
		}
	}

	public void EatButtonClick()
	{
		int sid = _travelingSatietyItemData.Sid;
		// Stock is checked again at click time instead of trusting the count shown at setup; if
		// too little is held, nothing is removed or reported.
		if( !Stock.instance.CheckMaterial(sid, _eatCount) )
		{
			return;
		}
			
		Stock.instance.RemoveFromStock(sid, _eatCount);
		OnEeat( sid, _travelingSatietyItemData.AddFoodEnergyCount);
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

	/// <summary>
	/// The collider and the visual state change together, so a disabled button both looks greyed
	/// out and ignores clicks.
	/// </summary>
	private void SetActiveEatButton(bool IsActive)
	{
		if(IsActive)
		{
			_eatButtonCollider.enabled = true;
			_eatButton.SetState(UIButtonColor.State.Normal, true);
		}
		else
		{
			_eatButtonCollider.enabled = false;
			_eatButton.SetState(UIButtonColor.State.Disabled, true);
		}	
	}
}
