/*
 * List entry for one plant from the storage game data, showing title, price, grow time and output
 * sprite. Buying closes the parent window and passes PlantSid to the unit currently picked by
 * RaycastThrow.
 */
using System.Linq;
using UnityEngine;

public class MegaFieldItem : MonoBehaviour
{
	[SerializeField] private UILabel titleLabel;
	[SerializeField] private UILabel priceLabel;
	[SerializeField] private UILabel timeLabel;
	[SerializeField] private UI2DSprite itemSprite;

	private MegaFieldWindow _parentWindow;

	public string PlantSid { get; private set; }

	public void Initialization(MegaFieldWindow parentWindow, string sid)
	{
		_parentWindow = parentWindow;
		PlantSid = sid;
		var storageData = GameData.instance.jsonData["storage"];
		var itemData = storageData[sid];
		titleLabel.text = itemData["title"].ToString();
		// Each price key is a storage sid. For example, price {"5": 10} shows "10" followed by the
		// title of storage sid 5, with entries joined by spaces.
		priceLabel.text = string.Join(" ", itemData["price"].Keys.Select(key => itemData["price"][key] + " " + storageData[key]["title"]));
		timeLabel.text = TimeConverter.timeToCuts(int.Parse(itemData["duration"].ToString()));
		// The sprite is taken from the first output's sid.
		itemSprite.sprite2D = SpriteManager.instance.GetSprite(itemData["outs"].Keys.First());
	}

	// the seed is handed to the mega-field, which takes its price or refuses
	public void OnBuyClick()
	{
		// pickedUnit must still hold a Unit after the window closes.
		_parentWindow.CloseWindow();
		RaycastThrow.Instance.pickedUnit.GetComponent<Unit>().Action(PlantSid);
	}
}
