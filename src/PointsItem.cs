/*
 * Shows one material that can be traded for rating points, with a "+count" label and either an add
 * button or a search button depending on whether any is in stock. Initialization must run before
 * AddButton, since it sets the ids and amounts used there.
 */
using UnityEngine;

public class PointsItem : MonoBehaviour
{
	[SerializeField]
	UILabel countLabel;

	[SerializeField]
	UI2DSprite materialSprite;

	[SerializeField]
	UILabel addButtonLabel;

	[SerializeField]
	GameObject addButton;

	[SerializeField]
	UILabel searchButtonLabel;

	[SerializeField]
	GameObject searchButton;

	GameDataModel.GameRatingData gameRatingData;

	int sid;

	int count;

	void Start()
	{
		SetLocales();
	}

	void SetLocales()
	{
		addButtonLabel.text = Lang.localeDictionary ["flash:1518003947560"];
		searchButtonLabel.text = Lang.localeDictionary ["flash:1405687705056"];
	}

	public void Initialization(int sid, int count, GameDataModel.GameRatingData gameRatingData)
	{
		this.gameRatingData = gameRatingData;
		this.sid = sid;
		this.count = count;

		UpdateLocales();
		UpdateSprite();
		UpdateButtons();
	}

	void UpdateLocales()
	{
		countLabel.text = "+" + count.ToString();
	}

	void UpdateSprite()
	{
		materialSprite.sprite2D = SpriteManager.instance.GetSprite(sid.ToString());
	}

	/// <summary>
	/// The two buttons are exclusive: add when stock is above zero, search otherwise.
	/// </summary>
	void UpdateButtons()
	{
		NGUITools.SetActive(addButton, Stock.instance.GetMaterialCount(sid) > 0);
		NGUITools.SetActive(searchButton, Stock.instance.GetMaterialCount(sid) <= 0);
	}

	/// <summary>
	/// Spends one unit of the material, adds count units of the rating material and sends count to
	/// the rating request. With count 5, one item becomes 5 rating units. Buttons refresh
	/// afterwards, even if nothing was in stock.
	/// </summary>
	public void AddButton()
	{
		if(Stock.instance.GetMaterialCount(sid) > 0)
		{
			Stock.instance.Take(sid, 1, null);
			Stock.instance.Add(gameRatingData.RatingMaterialSid, count);
			GameRatingManager.instance.RatingStockPushWebRequest(count);
		}

		UpdateButtons();
	}

	public void SearchButton()
	{
	}
}
