/*
 * Builds one card of the bank window from a JSON offer and sells it as an in-app purchase.
 * Initialize must run first: it picks the payout key (26 or 27), styles the card and fills the
 * labels, and the fields it sets feed GetIapType, the path getters and the star effect. OnEnable
 * and OnDisable pair a subscription to BankWindow.OnFocusUpdate, whose flag turns star spawning on
 * for one payout kind and off for the other. The sale flag passed to Initialize shows the
 * struck-out old amount and the discount badge, and through CheckBonuses it is what IsBonusLvlNow
 * reports.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using CustomLogger;
using IAPSystem;
using IapTypes = IAPSystem.IapTypes;

public class BankItem : MonoBehaviour, IIapItem, IIapBonus
{
	[SerializeField]
	private GameObject saleGO;

	[SerializeField]
	private UILabel percentLabel;

	public UILabel titleLabel;

	public UILabel priceLabel;

	public UILabel countLabel;

	public UI2DSprite sprite;

	public UISprite currencySprite;

	public UISprite buttonSprite;

	public GameObject currencyObj;

	public GameObject bestDeal;

	public GameObject usersChoice;

	private Dictionary<string, string> _outs;

	private Dictionary<string, string> _extra;

	public string _price;

	private int _outSid;

	private int count;

	private int extraCount;

	private bool bonusLevelNow;

	private bool play;

	private const string BestDealType = "1";

	private const string UserChoiseType = "2";

	private GameObject purpleStar;

	private GameObject yellowStar;

	private BankItemSid _itemSid;

	[SerializeField]
	private UISprite background;

	[SerializeField]
	private GameObject oldCurrencyGO;

	[SerializeField]
	private UISprite oldCurrencySprite;

	[SerializeField]
	private UILabel oldCurrencyCountLabel;

	[SerializeField]
	private UISprite redLine;

	private bool isSale;

	private JsonData data;

	private static Dictionary<string, int> dro;

	/// <summary>
	/// Expects data to hold price, socialprice.Android, extra, title, preview and offertype. sid
	/// must name a BankItemSid member or its number, or Enum.Parse throws. Both badges are hidden
	/// first, so only the one picked by offertype ends up shown.
	/// </summary>
	public void Initialize(JsonData data, string sid, bool isSale)
	{
		this.data = data;
		purpleStar = ParticleManager.instance.GetParticle(ParticleType.GemsStar);
		yellowStar = ParticleManager.instance.GetParticle(ParticleType.CoinsStar);
		this.isSale = isSale;
		NGUITools.SetActive(bestDeal, false);
		NGUITools.SetActive(usersChoice, false);
		_itemSid = ((BankItemSid)Enum.Parse(typeof(BankItemSid), sid));
		_outs = new Dictionary<string, string>();
		foreach (string key in data["price"].Keys)
		{
			_outs.Add(key, data["price"][key].ToString());
		}
		// Key 26 is tested first, so an offer listing both 26 and 27 is treated as 26. With
		// neither key, the log runs and _outSid stays 0: no styling case matches and GetIapType
		// uses its second table.
		if (_outs.ContainsKey(26.ToString()))
		{
			_outSid = 26;
		}
		else if (_outs.ContainsKey(27.ToString()))
		{
			_outSid = 27;
		}
		else
		{
			DebugLogger.Log(this, "Список выдаваемых предметов при покупке не содержит монеты или донат-валюту. Где-то допущена ошибка.");
		}
		switch (_outSid)
		{
		case 26:
			buttonSprite.spriteName = "YellowButton";
			currencySprite.spriteName = "Money";
			countLabel.color = Color.white;
			countLabel.effectColor = new Color32(120, 89, 38, byte.MaxValue);
			priceLabel.color = Color.white;
			priceLabel.effectColor = new Color32(163, 99, 0, byte.MaxValue);
			break;
		case 27:
			buttonSprite.spriteName = "BlueBttn";
			currencySprite.spriteName = "Gem";
			countLabel.color = Color.white;
			countLabel.effectColor = new Color32(120, 89, 38, byte.MaxValue);
			priceLabel.color = Color.white;
			priceLabel.effectColor = new Color32(15, 9, 180, byte.MaxValue);
			break;
		}
		// Kept verbatim because GetIapType matches it as an exact string, so "5" works but "5.0"
		// throws there.
		_price = data["socialprice"]["Android"].ToString();
		_extra = new Dictionary<string, string>();
		// extraCount takes the extra amount stored under the payout key, e.g. extra {"27": "50"}
		// with _outSid 27 gives 50.
		foreach (string key2 in data["extra"].Keys)
		{
			_extra.Add(key2, data["extra"][key2].ToString());
			if (key2 == _outSid.ToString())
			{
				extraCount = int.Parse(data["extra"][key2].ToString());
			}
		}
		titleLabel.text = data["title"].ToString();
		// Price minus one cent, e.g. "5" gives $4.99; the localized store string set on the line
		// after next replaces this text.
		float f = float.Parse(data["socialprice"]["Android"].ToString()) - 0.01f;
		priceLabel.text = "$" + f;
		sprite.sprite2D = SpriteManager.instance.GetShopSpriteByName(data["preview"].ToString());
		priceLabel.text = IAPNative.Instance.GetProductLocalizedPriceString(GetIapType().IapName);
		if (!string.IsNullOrEmpty(data["offertype"].ToString()))
		{
			switch (data["offertype"].ToString())
			{
			case "1":
				NGUITools.SetActive(bestDeal, true);
				break;
			case "2":
				NGUITools.SetActive(usersChoice, true);
				break;
			}
		}
		// Sale mode reads the first extra entry by position as the amount shown with a plus sign.
		// It also shows the old-currency block and enlarges the background. When a discount key
		// exists, it shows the percent badge as well, e.g. a discount of 30 reads +30.
		if (isSale)
		{
			int num = int.Parse(data["extra"][0].ToString());
			count = int.Parse(_outs.ContainsKey(_outSid.ToString()) ? _outs[_outSid.ToString()] : data["price"][0].ToString());
			oldCurrencyCountLabel.text = "+" + ConvertToNumberWithSpace(num);
			// Amounts under 1000 print fewer digits, so the strike line shrinks and shifts 20
			// units left, e.g. 150 by 30 becomes 100 by 25.
			if (num < 1000)
			{
				redLine.width = (int)((float)redLine.width / 1.5f);
				redLine.height = (int)((float)redLine.height / 1.2f);
				redLine.transform.localPosition = new Vector3(redLine.transform.localPosition.x - 20f, redLine.transform.localPosition.y);
			}
			oldCurrencySprite.spriteName = ((_outSid != 27) ? "Money" : "Gem");
			background.height = 255;
			NGUITools.SetActive(oldCurrencyGO, true);
			if (data.Keys.Contains("discount"))
			{
				string text = data["discount"].ToString();
				if (text != null)
				{
					NGUITools.SetActive(saleGO, true);
					percentLabel.text = "+" + text;
				}
			}
		}
		else
		{
			// The amount comes from the payout key, or from the first price entry when that key is
			// missing. Gem cards also move the currency icon.
			count = int.Parse(_outs.ContainsKey(_outSid.ToString()) ? _outs[_outSid.ToString()] : data["price"][0].ToString());
			if (_outSid == 27)
			{
				currencyObj.transform.localPosition = new Vector3(40.7f, 0.82f, 0f);
			}
		}
		countLabel.text = ConvertToNumberWithSpace(count);
	}

	/// <summary>
	/// Inserts one space before the last three digits: 12345 gives "12 345", and 1005 pads 5 to
	/// "005", giving "1 005". Only one separator is added, so 1234567 becomes "1234 567". Values
	/// below 1000, negatives included, return unchanged.
	/// </summary>
	private string ConvertToNumberWithSpace(int number)
	{
		int num = number / 1000;
		if (num >= 1)
		{
			string text = (number - num * 1000).ToString();
			text = text.PadLeft(3, '0');
			return num + " " + text;
		}
		return number.ToString();
	}

	/// <summary>
	/// Copies the sale flag into bonusLevelNow. It reruns on every enable and every focus update.
	/// </summary>
	private void CheckBonuses()
	{
		if (isSale)
		{
			bonusLevelNow = true;
		}
		else
		{
			bonusLevelNow = false;
		}
	}

	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable keeps one handler per active card. Unity
	/// halts coroutines when the GameObject is deactivated, so each activation starts a fresh star
	/// chain.
	/// </summary>
	private void OnEnable()
	{
		CheckBonuses();
		BankWindow.OnFocusUpdate += ChooseFocus;
		StartCoroutine("ChooseStarVariant");
	}

	/// <summary>
	/// _itemSid and the star prefabs are read only after the 0.2 s wait, so an Initialize call made
	/// within that window is still used. Each sid has its own offset on the preview sprite. Coin
	/// sids use the yellow star and diamond sids the purple one.
	/// </summary>
	private IEnumerator ChooseStarVariant()
	{
		yield return new WaitForSeconds(0.2f);
		switch (_itemSid)
		{
		case BankItemSid.PotOfCoins:
		{
			Vector3 position = new Vector2(-20f, 30f);
			StartCoroutine(EffectStarCor(position, yellowStar));
			break;
		}
		case BankItemSid.SackOfCoins:
		{
			Vector3 position = new Vector2(-30f, -35f);
			StartCoroutine(EffectStarCor(position, yellowStar));
			break;
		}
		case BankItemSid.BagOfCoins:
		{
			Vector3 position = new Vector2(0f, 18f);
			StartCoroutine(EffectStarCor(position, yellowStar));
			break;
		}
		case BankItemSid.PurseOfCoins:
		{
			Vector3 position = new Vector2(15f, 25f);
			StartCoroutine(EffectStarCor(position, yellowStar));
			break;
		}
		case BankItemSid.ChaliceOfCoins:
		{
			Vector3 position = new Vector2(0f, 45f);
			StartCoroutine(EffectStarCor(position, yellowStar));
			break;
		}
		case BankItemSid.HandfulOfCoins:
		{
			Vector3 position = new Vector2(-8f, 33f);
			StartCoroutine(EffectStarCor(position, yellowStar));
			break;
		}
		case BankItemSid.PotOfDiamonds:
		{
			Vector3 position = new Vector2(10f, 47f);
			StartCoroutine(EffectStarCor(position, purpleStar));
			break;
		}
		case BankItemSid.SackOfDiamonds:
		{
			Vector3 position = new Vector2(-6f, 7f);
			StartCoroutine(EffectStarCor(position, purpleStar));
			break;
		}
		case BankItemSid.BagOfDiamonds:
		{
			Vector3 position = new Vector2(-32f, -40f);
			StartCoroutine(EffectStarCor(position, purpleStar));
			break;
		}
		case BankItemSid.PurseOfDiamonds:
		{
			Vector3 position = new Vector2(-26f, 33f);
			StartCoroutine(EffectStarCor(position, purpleStar));
			break;
		}
		case BankItemSid.ChaliceOfDiamonds:
		{
			Vector3 position = new Vector2(20f, 30f);
			StartCoroutine(EffectStarCor(position, purpleStar));
			break;
		}
		case BankItemSid.HandfulOfDiamonds:
		{
			Vector3 position = new Vector2(0f, 25f);
			StartCoroutine(EffectStarCor(position, purpleStar));
			break;
		}
		}
	}

	/// <summary>
	/// True enables stars on 27 cards, and false enables them on 26 cards; cards with any other key
	/// keep their current play value.
	/// </summary>
	private void ChooseFocus(bool rubies)
	{
		CheckBonuses();
		switch (_outSid)
		{
		case 27:
			play = rubies;
			break;
		case 26:
			play = !rubies;
			break;
		}
	}

	/// <summary>
	/// Never ends on its own. While play is true, it parents a new star under the preview sprite at
	/// position, then waits 3 to 6 seconds. While play is false, it checks again each frame.
	/// </summary>
	private IEnumerator EffectStarCor(Vector3 position, GameObject starVariant)
	{
		while (true)
		{
			while (play)
			{
				GameObject star = (GameObject)Instantiate(starVariant, Vector3.zero, Quaternion.identity);
				star.transform.parent = sprite.transform;
				star.transform.localPosition = position;
				star.GetComponent<Renderer>().sortingLayerName = "OverUILayer";
				yield return new WaitForSeconds(UnityEngine.Random.Range(3f, 6f));
			}
			yield return null;
		}
	}

	private void OnDisable()
	{
		BankWindow.OnFocusUpdate -= ChooseFocus;
	}

	/// <summary>
	/// Maps the exact price string to a product. 26 cards use the coin table and any other _outSid
	/// uses the gem table. An unmatched price throws, e.g. "2" gives Coins2 on a 26 card but throws
	/// on a 27 card.
	/// </summary>
	public IapTypes.IapType GetIapType()
	{
		IapTypes.IapType result = new IapTypes.IapType();
		if (_outSid == 26)
		{
			switch (_price)
			{
			case "100":
				result = IapTypes.IapCoinsTypes.Coins100;
				break;
			case "50":
				result = IapTypes.IapCoinsTypes.Coins50;
				break;
			case "20":
				result = IapTypes.IapCoinsTypes.Coins20;
				break;
			case "10":
				result = IapTypes.IapCoinsTypes.Coins10;
				break;
			case "5":
				result = IapTypes.IapCoinsTypes.Coins5;
				break;
			case "3":
				result = IapTypes.IapCoinsTypes.Coins3;
				break;
			case "2":
				result = IapTypes.IapCoinsTypes.Coins2;
				break;
			default:
				throw new ArgumentOutOfRangeException("Данная цена отсутствует. Эту ошибку надо исправить.");
			}
		}
		else
		{
			switch (_price)
			{
			case "100":
				result = IapTypes.IapGemsTypes.Gems100;
				break;
			case "50":
				result = IapTypes.IapGemsTypes.Gems50;
				break;
			case "20":
				result = IapTypes.IapGemsTypes.Gems20;
				break;
			case "10":
				result = IapTypes.IapGemsTypes.Gems10;
				break;
			case "5":
				result = IapTypes.IapGemsTypes.Gems5;
				break;
			case "3":
				result = IapTypes.IapGemsTypes.Gems3;
				break;
			default:
				throw new ArgumentOutOfRangeException("Данная цена отсутствует. Эту ошибку надо исправить.");
			}
		}
		return result;
	}

	/// <summary>
	/// Uses the enum's integer value, e.g. a sid worth 3 gives "storage/3/price" here and
	/// "storage/3" from GetSidPath.
	/// </summary>
	public string GetPath()
	{
		string result = "storage/" + (int)_itemSid + "/price";
		return result;
	}

	public string GetSid()
	{
		string result = ((int)_itemSid).ToString();
		return result;
	}

	public string GetSidPath()
	{
		string result = "storage/" + (int)_itemSid;
		return result;
	}

	public bool IsBonusLvlNow()
	{
		return bonusLevelNow;
	}

	/// <summary>
	/// Plays the click sound, then starts the store purchase under the product name, passing this
	/// card as the item.
	/// </summary>
	public void BuyIapWithReward()
	{
		SoundManager.Instance.PlaySingle("Click");
		IAPNative.Instance.TryBuy(GetIapType().IapName, this);
	}

	/// <summary>
	/// Logs the payout key, both paths and the product name. GetIapType can throw here for an
	/// unmapped price.
	/// </summary>
	public void CreateUnitTest()
	{
		string arg = (_outSid == 26) ? "Coins" : "Gems";
		DebugLogger.Log(this, "BankItem SID: " + _outSid, LogColor.red0);
		DebugLogger.Log(this, "SidPath: " + GetSidPath(), LogColor.red1);
		DebugLogger.Log(this, "Path: " + GetPath(), LogColor.red2);
		DebugLogger.Log(this, GetIapType().IapName + " - IapType of BankItem (" + arg + ") with price: " + _price, LogColor.red3);
	}
}
