/*
 * Shows one building offer from the "actions" config, with its building, its Android price and the
 * time left. The countdown is derived from the offer's start time in SalesManager plus its
 * duration. It is then decremented on each Timer tick until it runs out, which disables buying and
 * stops the ticks. The buy button hands the purchase to PromoWindowIAP.
 */
using System.Collections;
using System.Linq;
using TimeExtensions;
using UnityEngine;

/// <summary>
/// A real-money offer of a building (an action in SalesManager.sidsForBuildingActions): the
/// building, its description, the time the offer lasts and the buy button.
/// </summary>
[IAP]
public class BuildingSaleWindow : Window
{
	[SerializeField] private UILabel titleLabel;
	[SerializeField] private UILabel descriptionLabel;
	[SerializeField] private UILabel timeLabel;
	[SerializeField] private UILabel buyLabel;
	[SerializeField] private UI2DSprite buildingSprite;
	[SerializeField] private UIButton buyButton;

	private PromoWindowIAP _iap;
	private int _leftTime;

	public override void OpenWindow(int id, Hashtable contentParams)
	{
		base.OpenWindow(id);
		// contentParams must carry the "saleId" entry as a string; any other type gives null.
		Initialization(contentParams["saleId"] as string);
		iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
	}

	private void Initialization(string saleId)
	{
		var actionData = GameData.instance.jsonData["actions"][saleId];
		// The first key of the offer's items is taken as the building shown.
		var buildingSid = actionData["items"].Keys.First();
		var building = GameData.instance.jsonData["storage"][buildingSid];

		titleLabel.text = building["title"].ToString();
		descriptionLabel.text = building["description"].ToString();
		buildingSprite.sprite2D = SpriteManager.instance.GetSprite(buildingSid);
		SpriteManager.MakeSpritePerfectBigger(buildingSprite, 400, 400);

		_iap = new PromoWindowIAP();
		// Only the Android price entry is read for the offer.
		_iap.UpdateData(actionData["price"]["Android"].ToString(), saleId);
		buyLabel.text = Lang.localeDictionary["flash:1382952379751"] + " " + _iap.GetPriceText();

		_leftTime = 0;
		// Left time is the start plus the duration in hours converted to seconds, minus now. With
		// start 1000, duration 2 and now 5000, it is 1000 + 7200 − 5000 = 3200. An offer missing
		// from the archive keeps 0, which disables buying.
		if (SalesManager.Instance._actionsArchive.ContainsKey(saleId))
			_leftTime = SalesManager.Instance._actionsArchive[saleId].startTime + int.Parse(actionData["duration"].ToString()).HoursToSeconds() - UnixTime.instance.GetNowTime();
		timeLabel.text = TimeConverter.timeToString(_leftTime);
		buyButton.isEnabled = _leftTime > 0;
		// Removing the handler before adding it keeps a single subscription when Initialization
		// runs again.
		Timer.OnTick -= Tick;
		Timer.OnTick += Tick;
	}

	private void Tick()
	{
		// A zero or negative count goes straight to the expired state below.
		if (_leftTime > 0)
		{
			--_leftTime;
			timeLabel.text = TimeConverter.timeToString(_leftTime);
			return;
		}

		timeLabel.text = Lang.localeDictionary["flash:1482152354746"];
		buyButton.isEnabled = false;
		Timer.OnTick -= Tick;
	}

	public void OnBuyActionClick()
	{
		_iap.BuyIapWithReward();
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		base.CloseWindow(CascadeClose);
		Timer.OnTick -= Tick;
	}
}
