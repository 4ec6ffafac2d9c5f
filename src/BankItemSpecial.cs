/*
 * Builds one card of the special bank window from a JSON offer and sells it as an in-app purchase.
 * Initialize parses the payout, price and extra amounts and styles the card. CheckBonuses then
 * writes the amount label, appending the extra amount in color while BankWindowSpecial.showBonus
 * is set. OnEnable and OnDisable pair a subscription to OnFocusUpdateSp, which reruns CheckBonuses
 * and switches star spawning on for one payout kind and off for the other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CustomLogger;
using IAPSystem;
using IapTypes = IAPSystem.IapTypes;
using LitJson;
using UnityEngine;

public class BankItemSpecial : MonoBehaviour, IIapItem, IIapBonus
{
	public UILabel titleLabel;

	public UILabel priceLabel;

	public UILabel countLabel;

	public UI2DSprite sprite;

	public UISprite currencySprite;

	public UISprite buttonSprite;

	public GameObject currencyObj;

	public UISprite backSprite;

	public UISprite ribbon;

	public UILabel ribbonLabel;

	[SerializeField]
	private GameObject bestDeal;

	[SerializeField]
	private GameObject usersChoice;

	private GameObject purpleStar;

	private GameObject yellowStar;

	private Dictionary<string, string> _outs;

	private Dictionary<string, string> _extra;

	public string _price;

	private int _outSid;

	private bool bonusLevelNow;

	private bool play;

	private int count;

	private int extraCount;

	private const string BestDealType = "1";

	private const string UserChoiseType = "2";

	private BankItemSid _itemSid;

	private static Dictionary<string, int> dry;

	/// <summary>
	/// sid must name a BankItemSid member or its number. countLabel is not written here:
	/// CheckBonuses fills it, so the amount appears only after OnEnable or a focus update runs
	/// after this call.
	/// </summary>
	public void Initialize(JsonData data, string sid)
	{
		purpleStar = ParticleManager.instance.GetParticle(ParticleType.GemsStar);
		yellowStar = ParticleManager.instance.GetParticle(ParticleType.CoinsStar);
		_itemSid = ((BankItemSid)Enum.Parse(typeof(BankItemSid), sid));
		_outs = new Dictionary<string, string>();
		foreach (string key in data["price"].Keys)
		{
			_outs.Add(key, data["price"][key].ToString());
		}
		// 26 wins when both keys exist. With neither key, _outSid stays 0, no styling case matches
		// and GetIapType uses the gem table.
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
			SpriteManager.MakeSpritePerfect(currencySprite, 52, 52);
			countLabel.color = Color.white;
			countLabel.effectColor = new Color32(120, 89, 38, byte.MaxValue);
			priceLabel.color = Color.white;
			priceLabel.effectColor = new Color32(163, 99, 0, byte.MaxValue);
			break;
		case 27:
			buttonSprite.spriteName = "BlueBttn";
			currencySprite.spriteName = "Gem";
			SpriteManager.MakeSpritePerfect(currencySprite, 52, 52);
			countLabel.color = Color.white;
			countLabel.effectColor = new Color32(120, 89, 38, byte.MaxValue);
			priceLabel.color = Color.white;
			priceLabel.effectColor = new Color32(15, 9, 180, byte.MaxValue);
			break;
		}
		_price = data["socialprice"]["Android"].ToString();
		// Takes the amount from the payout key, or from the first price entry by position when
		// that key is absent. extraCount is then taken from the extra entry under the same key.
		count = int.Parse(_outs.ContainsKey(_outSid.ToString()) ? _outs[_outSid.ToString()] : data["price"][0].ToString());
		_extra = new Dictionary<string, string>();
		foreach (string key2 in data["extra"].Keys)
		{
			_extra.Add(key2, data["extra"][key2].ToString());
			if (key2 == _outSid.ToString())
			{
				extraCount = int.Parse(data["extra"][key2].ToString());
			}
		}
		titleLabel.text = data["title"].ToString();
		// E.g. "10" shows $9.99 until the localized store price set at the end of this method
		// replaces it.
		float f = float.Parse(data["socialprice"]["Android"].ToString()) - 0.01f;
		priceLabel.text = "$" + f;
		sprite.sprite2D = SpriteManager.instance.GetShopSpriteByName(data["preview"].ToString());
		// offertype "1" shows bestDeal and "2" shows usersChoice; any other non-empty value shows
		// neither.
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
		priceLabel.text = IAPNative.Instance.GetProductLocalizedPriceString(GetIapType().IapName);
	}

	/// <summary>
	/// Reads the live showBonus flag, so the special window must be registered with WindowManager.
	/// With the bonus on, the label gets an NGUI color tag, e.g. count 500 and extra 100 on a 27
	/// card gives "500 [FF76D6FF]+100", and the currency icon moves to fit. A card with any other
	/// payout key sets bonusLevelNow but keeps its label and icon. With the bonus off, the label
	/// shows the plain count and the icon returns to x 60.
	/// </summary>
	private void CheckBonuses()
	{
		if (WindowManager.instance.GetWindow<BankWindowSpecial>().showBonus)
		{
			bonusLevelNow = true;
			if (_outSid == 27)
			{
				countLabel.text = count + " [FF76D6FF]+" + extraCount;
				currencyObj.transform.localPosition = new Vector3(62.2f, -132f, 0f);
			}
			else if (_outSid == 26)
			{
				countLabel.text = count + " [F2C346FF]+" + extraCount;
				currencyObj.transform.localPosition = new Vector3(31.71f, -132f, 0f);
			}
		}
		else
		{
			currencyObj.transform.localPosition = new Vector3(60f, -132f, 0f);
			countLabel.text = count.ToString();
			bonusLevelNow = false;
		}
	}

	/// <summary>
	/// Each activation resubscribes and restarts the delayed star setup, since deactivation halts
	/// coroutines.
	/// </summary>
	private void OnEnable()
	{
		CheckBonuses();
		BankWindowSpecial.OnFocusUpdateSp += ChooseFocus;
		StartCoroutine("ChooseStarVariant");
	}

	/// <summary>
	/// After 0.2 s, picks this layout's star offset from _itemSid: yellow stars for coin sids,
	/// purple for diamond sids.
	/// </summary>
	private IEnumerator ChooseStarVariant()
	{
		yield return new WaitForSeconds(0.2f);
		switch (_itemSid)
		{
		case BankItemSid.PotOfCoins:
		{
			Vector3 position = new Vector2(-42f, -65f);
			StartCoroutine(EffectStarCor(position, yellowStar));
			break;
		}
		case BankItemSid.SackOfCoins:
		{
			Vector3 position = new Vector2(-6f, -65f);
			StartCoroutine(EffectStarCor(position, yellowStar));
			break;
		}
		case BankItemSid.BagOfCoins:
		{
			Vector3 position = new Vector2(44f, 46f);
			StartCoroutine(EffectStarCor(position, yellowStar));
			break;
		}
		case BankItemSid.PurseOfCoins:
		{
			Vector3 position = new Vector2(3f, 73f);
			StartCoroutine(EffectStarCor(position, yellowStar));
			break;
		}
		case BankItemSid.ChaliceOfCoins:
		{
			Vector3 position = new Vector2(-8f, 80f);
			StartCoroutine(EffectStarCor(position, yellowStar));
			break;
		}
		case BankItemSid.HandfulOfCoins:
		{
			Vector3 position = new Vector2(58f, -30f);
			StartCoroutine(EffectStarCor(position, yellowStar));
			break;
		}
		case BankItemSid.PotOfDiamonds:
		{
			Vector3 position = new Vector2(0f, 55f);
			StartCoroutine(EffectStarCor(position, purpleStar));
			break;
		}
		case BankItemSid.SackOfDiamonds:
		{
			Vector3 position = new Vector2(-30f, 62f);
			StartCoroutine(EffectStarCor(position, purpleStar));
			break;
		}
		case BankItemSid.BagOfDiamonds:
		{
			Vector3 position = new Vector2(-58f, -67f);
			StartCoroutine(EffectStarCor(position, purpleStar));
			break;
		}
		case BankItemSid.PurseOfDiamonds:
		{
			Vector3 position = new Vector2(0f, 50f);
			StartCoroutine(EffectStarCor(position, purpleStar));
			break;
		}
		case BankItemSid.ChaliceOfDiamonds:
		{
			Vector3 position = new Vector2(-4f, 30f);
			StartCoroutine(EffectStarCor(position, purpleStar));
			break;
		}
		case BankItemSid.HandfulOfDiamonds:
		{
			Vector3 position = new Vector2(0f, 43f);
			StartCoroutine(EffectStarCor(position, purpleStar));
			break;
		}
		}
	}

	/// <summary>
	/// Reapplies the bonus view on each focus change, then enables stars on 27 cards for true and
	/// on 26 cards for false.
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
	/// Endless loop: spawns a star under the preview sprite every 3 to 6 seconds while play holds,
	/// and otherwise polls each frame.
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
		BankWindowSpecial.OnFocusUpdateSp -= ChooseFocus;
	}

	/// <summary>
	/// Exact-string tables where only the coin table has "2"; any unmatched price throws.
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
	/// "storage/" plus the enum's integer value, with "/price" appended for the price path.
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
	/// Plays the click sound, then starts the store purchase by product name, passing this card as
	/// the item.
	/// </summary>
	public void BuyIapWithReward()
	{
		SoundManager.Instance.PlaySingle("Click");
		IAPNative.Instance.TryBuy(GetIapType().IapName, this);
	}

	/// <summary>
	/// Logs the payout key, both paths and the product name; throws if the price is unmapped.
	/// </summary>
	public void CreateUnitTest()
	{
		string arg = (_outSid == 26) ? "Coins" : "Gems";
		DebugLogger.Log(this, "BankItemSpecial SID: " + _outSid, LogColor.red4);
		DebugLogger.Log(this, "SidPath: " + GetSidPath(), LogColor.red5);
		DebugLogger.Log(this, "Path: " + GetPath(), LogColor.red6);
		DebugLogger.Log(this, GetIapType().IapName + " - IapType of BankItemSpecial (" + arg + ") with price: " + _price, LogColor.magenta);
	}
}
