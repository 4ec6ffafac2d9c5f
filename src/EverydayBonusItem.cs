/*
 * Drives one daily bonus card. Initialization fills it face-down from the "daylibonus" entry for
 * its item number, SetupComponents labels it relative to the current day and starts a flip, and
 * RotateCard advances that flip one step per call. ForwardMoveAnim enlarges and lifts a selected
 * card with tweens, and OnEndMoveAnim toggles its glow and removes the height tween when the lift
 * ends. Star particles are attached in Initialization and played by MakeParticles.
 */
using System.Collections;
using UnityEngine;
using System.Linq;


public class EverydayBonusItem : MonoBehaviour
{
	public UILabel dayLabel;
	public UISprite background;
	public UILabel titleLabel;
	public UILabel count;
	public UI2DSprite sprite;
	public GameObject glow;
	public GameObject face;
	public GameObject back;
	[SerializeField] private GameObject mark;
	[SerializeField] private TweenRotation tweenRotation;

	private const float moveAnimDuration = 0.15f;

	private TweenHeight _tweenHeight;

	private const float _basicRotationTime = 0.01f;
	private const float _semicircleRotationTime = 0.25f;
	private const float _maxRotationTime = 0.25f;

	private int _firstBackDepth;
	private int _itemNumber;
	private int _dayNumber;
	private bool _isForward;
	private bool _enoughOfRotation;
	private bool _isSemicircleRotation;

	private ParticleSystem _starChild;
	private GameObject _starChildGo;

	private ParticleSystem stars;

	/// <summary>
	/// Star simulation speed. DecrementSpeed lowers it by 6 per second while it is at least 1, so
	/// starting from 4 it takes about half a second.
	/// </summary>
	private float _speed = 4.0f;
	private const float _slowSpeed = 1.0f / 100.0f;

	private const int _cardHeight = 250;
	private const int _selectedCardHeight = 290;

	public void MakeParticles()
	{
		// Does nothing until Initialization has created the particle system.
		if (!stars)
			return;

		var emmisionStars = stars.main;
		emmisionStars.simulationSpeed = _speed;
		stars.Play();

	}

	IEnumerator DecrementSpeed()
	{
		while (_speed >= 1.0f)
		{
			var emmisionStars = stars.main;
			emmisionStars.simulationSpeed = _speed;

			var emmisionStarsChild = _starChild.main;
			emmisionStarsChild.simulationSpeed = _speed;
			_speed -= Time.deltaTime * 6;
			yield return new WaitForEndOfFrame();
		}
	}

	public void Initialization(int day, int itemNumber, int firstItemDepth)
	{
		var starsObject = ParticleManager.instance.InstantiateParticle(ParticleType.EverydayBonusPart, gameObject);
		// Subtracting (-115, 200) moves the stars 115 units right and 200 units down from where
		// the particle manager placed them.
		starsObject.transform.localPosition -= new Vector3(-115, 200);
		stars = starsObject.GetComponent<ParticleSystem>();
		_firstBackDepth = firstItemDepth;
		_itemNumber = itemNumber;
		_dayNumber = day;

		// Item numbers are 1-based, so item 1 reads index 0.
		var data = GameData.instance.jsonData["daylibonus"][_itemNumber - 1];
		int sid = 0;
		int count = 0;
		// If "bonus" has several keys, the last one read decides the sid and count shown.
		foreach (var itemB in data["bonus"].Keys)
		{
			sid = int.Parse(itemB);
			count = int.Parse(data["bonus"][itemB].ToString());
		}

		if (data.Keys.Contains("view"))
		{
			// A named "view" sprite is looked up among shop sprites first and among material
			// sprites otherwise.
			if (SpriteManager.instance.GetShopSpriteByName(data["view"].ToString()) != null)
			{
				sprite.sprite2D =
					SpriteManager.instance.GetShopSpriteByName(data["view"].ToString());
			}
			else
			{
				sprite.sprite2D =
					SpriteManager.instance.GetMaterialSpriteByName(data["view"].ToString());
			}
		}
		else
		{
			sprite.sprite2D = SpriteManager.instance.GetSprite(sid.ToString());
		}

		titleLabel.text = GameData.instance.jsonData["storage"][sid.ToString()]["title"].ToString();
		this.count.text = "+" + count;

		background.spriteName = "ItemBacking";
		NGUITools.SetActive(glow, false);
		NGUITools.SetActive(back, true);
		NGUITools.SetActive(face, false);
		NGUITools.SetActive(mark, false);
		dayLabel.text = string.Empty;
	}

	public void SetupComponents()
	{
		// The label names the current day, the item one after it, or shows a formatted number for
		// any other item.
		if (_itemNumber == _dayNumber)
			dayLabel.text = Lang.localeDictionary["flash:1382952380044"];
		else if (_itemNumber-1 == _dayNumber)
			dayLabel.text = Lang.localeDictionary["flash:1383041362368"];
		else
			dayLabel.text = Locale.__e("flash:1382952380043", _itemNumber.ToString());

		// The mark is shown only on cards for days before the current one.
		NGUITools.SetActive(mark, _itemNumber < _dayNumber);

		if (_itemNumber != _dayNumber)
		{
			NGUITools.SetActive(glow, false);
			background.height                        = _cardHeight;
			background.gameObject.transform.localPosition = Vector3.zero;
			back.transform.localPosition             = Vector3.zero;
		}

		// Today's and future cards start a flip with duration 0.25 and the semicircle flag set.
		if (_itemNumber >= _dayNumber)
		{
			tweenRotation.duration = _semicircleRotationTime;
			_isSemicircleRotation  = true;
			RotateCard();
		}
	}

	public void RotateCard()
	{
		// Each call lengthens the flip by 0.01. From SetupComponents the check below trips at once
		// (0.25 to 0.26), but after the 0.01 reset it takes about 25 calls.
		tweenRotation.duration += _basicRotationTime;

		if (tweenRotation.duration > _semicircleRotationTime)
		{
			_enoughOfRotation = true;
			if (_itemNumber == _dayNumber && !_isSemicircleRotation)
				NGUITools.SetActive(mark, true);
		}

		// A forward half turn is followed by swapping back and face and playing in reverse, so the
		// visible side changes while the card is edge-on. Trace from SetupComponents: the first
		// call plays forward, the second swaps to the face and reverses, and the third finds the
		// face shown and resets.
		if (_isForward)
		{
			if (_itemNumber == _dayNumber)
				background.spriteName = "PaperBacking";
			NGUITools.SetActive(back, !back.activeSelf);
			NGUITools.SetActive(face, !face.activeSelf);
			tweenRotation.PlayReverse();
			_isForward = false;
		}
		else if (!_enoughOfRotation || !face.activeSelf)
		{
			tweenRotation.PlayForward();
			_isForward = true;
		}
		else
		{
			tweenRotation.duration = _basicRotationTime;
			_isSemicircleRotation  = false;
			_enoughOfRotation      = false;
		}
	}

	public void ForwardMoveAnim(float positionTo = 20f)
	{
		// This depth order places the glow under the background and the back above it.
		background.depth = _firstBackDepth;
		glow.GetComponent<UISprite>().depth = _firstBackDepth - 1;
		back.GetComponentInChildren<UISprite>().depth = _firstBackDepth + 1;

		_tweenHeight = background.gameObject.AddComponent<TweenHeight>();
		_tweenHeight.from = _cardHeight;
		_tweenHeight.to = _selectedCardHeight;
		_tweenHeight.duration = moveAnimDuration;
		_tweenHeight.method = UITweener.Method.EaseInOut;
		EventDelegate.Add(_tweenHeight.onFinished, OnEndMoveAnim);

		var forwardMoveTween = background.gameObject.AddComponent<TweenPosition>();
		forwardMoveTween.to.y = positionTo;
		forwardMoveTween.duration = moveAnimDuration;
		forwardMoveTween.method = UITweener.Method.EaseInOut;

		var backMoveTween = back.gameObject.AddComponent<TweenPosition>();
		backMoveTween.to.y = positionTo;
		backMoveTween.duration = moveAnimDuration;
		backMoveTween.method = UITweener.Method.EaseInOut;
	}

	public void OnEndMoveAnim()
	{
		NGUITools.SetActive(glow, !glow.activeSelf);

		// Removing the callback and destroying the height tween lets the next ForwardMoveAnim add
		// a fresh one.
		EventDelegate.Remove(_tweenHeight.onFinished, OnEndMoveAnim);
		NGUITools.Destroy(_tweenHeight);
	}
}
