/*
 * OpenWindow reads the exchange entry named by contentParams["MapUnit"] and keeps only its first
 * "from" pair and first "to" pair. Initialization then fills the need and receive items. It
 * enables the button only when stock covers the need. Initialization stays subscribed to
 * Stock.OnStockUpdate while the window is open, and CloseWindow unsubscribes it.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// A place on the travel map where goods are exchanged (storage["3288"].exchange[MapUnit], with
/// "from" and "to" lists of {sid: count} like the pirate exchange): the needed item, the item
/// received for it, and the exchange button.
/// </summary>
public class TravelingExchangeWindow : Window
{
	private const string PortalSid = "3288";

	[SerializeField] private UILabel titleLabel;
	[SerializeField] private UISprite mapUnitSprite;
	[SerializeField] private TravelingExchangeNeedItem needItem;
	[SerializeField] private TravelingExchangeReceiveItem receiveItem;
	[SerializeField] private UIButton exchangeButton;
	[SerializeField] private Collider exchangeButtonCollider;

	private int needSid;
	private int needCount;
	private int receiveSid;
	private int receiveCount;

	public override void OpenWindow(int id, Hashtable contentParams = null)
	{
		base.OpenWindow(id, null);
		// contentParams must hold MapUnit and SpriteName keys; with the null default, these
		// lookups cannot succeed.
		var exchange = GameData.instance.jsonData["storage"][PortalSid]["exchange"][contentParams["MapUnit"].ToString()];
		// Only the first key of the first entry counts: a "from" of [{"12": 3}] gives needSid 12
		// and needCount 3.
		needSid = int.Parse(exchange["from"][0].Keys.First());
		needCount = int.Parse(exchange["from"][0][needSid.ToString()].ToString());
		receiveSid = int.Parse(exchange["to"][0].Keys.First());
		receiveCount = int.Parse(exchange["to"][0][receiveSid.ToString()].ToString());
		mapUnitSprite.spriteName = contentParams["SpriteName"].ToString();

		Initialization();
		Stock.OnStockUpdate += Initialization;
		iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
	}

	protected override void Initialization()
	{
		var storage = GameData.instance.jsonData["storage"];
		titleLabel.text = storage[receiveSid.ToString()]["title"].ToString();
		needItem.Initialization(new TravelingExchangeNeedItemData
		{
			Sid = needSid,
			Title = storage[needSid.ToString()]["title"].ToString(),
			Sprite = SpriteManager.instance.GetSprite(needSid.ToString()),
			HaveItemCount = Stock.instance.GetMaterialCount(needSid),
			NeedItemCount = needCount
		});
		receiveItem.Initialization(new TravelingExchangeReceiveItemData
		{
			Sid = receiveSid,
			Title = storage[receiveSid.ToString()]["title"].ToString(),
			Sprite = SpriteManager.instance.GetSprite(receiveSid.ToString()),
			ReceiveItemCount = receiveCount,
			NeedItemCount = needCount,
			NeedItemSprite = SpriteManager.instance.GetSprite(needSid.ToString())
		});

		// One CheckMaterial result drives both the collider and the button look, so a button drawn
		// disabled also ignores taps.
		bool enough = Stock.instance.CheckMaterial(needSid, needCount);
		exchangeButtonCollider.enabled = enough;
		exchangeButton.SetState(enough ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, true);
	}

	public void ExchangeButtonClick()
	{
		SoundManager.Instance.PlaySingle("Click");
		var statData = new StatData
		{
			StatType = StatisticType.objects,
			Controller = "travel",
			Action = "exchange",
			Sid = receiveSid.ToString()
		};
		// When Take fails, nothing is added and no drop is spawned.
		if (!Stock.instance.Take(needSid, needCount, statData))
		{
			return;
		}
		Stock.instance.Add(receiveSid, receiveCount);
		// The drop animation starts from the receive item's position, with the received count.
		UITreasure.CreateSpawner(receiveItem.transform.position).GenerateTreasure<UIDropItem>(receiveSid, receiveCount);
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		// Unsubscribing before the base close stops later stock changes from redrawing a closed
		// window.
		Stock.OnStockUpdate -= Initialization;
		base.CloseWindow(CascadeClose);
	}
}
