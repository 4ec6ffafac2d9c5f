/*
 * Drives one island button on the travel map. Its sid comes from the object name, or for the home
 * button from the world state. A click closes the window when that island is already loaded,
 * returns home, travels to the island, or offers a treasure flight for a closed treasure island.
 * OnEnable restores the visual state each time the map opens. A tick animates on the current
 * island. Highlight and the EffectOn and TickOn callbacks, called through Invoke, run the shine
 * and particle effects, and fromHelp stops TickOn from showing the shine.
 */
using System;
using System.Collections;
using SaveManagerNamespace;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TerritoryItem : MonoBehaviour
{
	public string sid;

	public UISprite sprite;

	public bool isTreasureIsland;

	public TweenScale tweenScale;

	public TweenScale helpTweenScale;

	public GameObject particles;

	public GameObject tick;

	public GameObject shine;

	public GameObject shineRound;

	private bool isOpen;

	public bool fromHelp;

	/// <summary>
	/// Territory sid as a string. It is parsed for comparison with the integer openZones list.
	/// </summary>
	private const string HOUSETERRITORY = "1450";

	public bool IsHighlight { get; private set; }

	private void Awake()
	{
		CheckHouseTerritory();
		if (base.name == "HomeButton")
		{
			// Outside a friend's world the home sid is "1". In a friend's world it is the last
			// scene name saved in prefs.
			sid = ((WorldManager.instance.worldState != WorldState.FRIEND_WORLD) ? "1" : PrefsManager.GetObj(PrefsTypes.LastSceneName).ToString());
		}
		else
		{
			sid = base.name;
		}
		sprite = GetComponent<UISprite>();
	}

	public void CheckHouseTerritory()
	{
		// The object stays active only if its sid is not "1450" and zone 1450 is not open yet.
		// Otherwise it is hidden.
		if (sid != "1450" && !WorldManager.instance.openZones.Contains(int.Parse("1450")))
		{
			base.gameObject.SetActive(true);
		}
		else
		{
			base.gameObject.SetActive(false);
		}
	}

	private void OnClick()
	{
		SoundManager.Instance.PlaySingle("Click");
		// Territory sids match scene names, so clicking the island already loaded just closes the
		// travel window. In a friend's world it goes on to travel instead.
		if (SceneManager.GetActiveScene().name == sid && WorldManager.instance.worldState != WorldState.FRIEND_WORLD)
		{
			WindowManager.instance.GetWindow<TravelWindow>().CloseWindow(false);
			return;
		}
		if (base.name == "HomeButton")
		{
			ShipWindow window = WindowManager.instance.GetWindow<ShipWindow>();
			// The home button does nothing without an open ShipWindow or while FriendScrollItem
			// blocks clicks.
			if (!window || !FriendScrollItem.canClick)
			{
				return;
			}
			// Leaving a treasure world with an empty hold asks for confirmation first. Otherwise
			// the player goes home at once.
			if (window.isEmptyHold() && WorldManager.instance.worldState == WorldState.TREASURE_WORLD)
			{
				WindowManager.instance.helper.OpenConfirmWindow(ReturnHome, true);
			}
			else
			{
				ReturnHome();
			}
			return;
		}
		TravelWindow window2 = WindowManager.instance.GetWindow<TravelWindow>();
		if (!window2)
		{
			return;
		}
		// Ordinary islands, and treasure islands whose zone is open, load directly. A closed
		// treasure island opens TreasureFlightWindow instead, and int.Parse requires a numeric sid
		// there.
		if (window2.CheckIfZoneOpened(sid) || !isTreasureIsland)
		{
			Hashtable contentParams = new Hashtable
			{
				{
					"islandId",
					sid
				}
			};
			WindowManager.instance.AddWindowToQueue<TravelLoadWindow>(WindowPriority.Normal, contentParams);
			WindowManager.instance.GetWindow<TravelWindow>().CloseWindow(false);
			TravelManager.instance.LoadTerritory(sid);
		}
		else
		{
			Hashtable contentParams2 = new Hashtable
			{
				{
					"sid",
					int.Parse(sid)
				}
			};
			WindowManager.instance.AddWindowToQueue<TreasureFlightWindow>(WindowPriority.OverOtherWindows, contentParams2);
		}
	}

	public void ReturnHome()
	{
		// Friend data is cleared before loading home island "1".
		if (WorldManager.instance.worldState == WorldState.FRIEND_WORLD)
		{
			FriendData.instance.ClearFriendData();
		}
		Hashtable contentParams = new Hashtable
		{
			{
				"islandId",
				"1"
			}
		};
		WindowManager.instance.AddWindowToQueue<TravelLoadWindow>(WindowPriority.OverOtherWindows, contentParams);
		WindowManager.instance.GetWindow<TravelWindow>().CloseWindow(false);
		TravelManager.instance.LoadTerritory("1");
	}

	public void OnPress(bool isPressed)
	{
		if (isPressed)
		{
			ToolTipManager.instance.showTime = 60f;
			ToolTipManager.instance.ShowToolTipBySidAutoTitle(base.transform.root.gameObject, base.gameObject, sid, Vector2.one, new Vector2(-10f, 90f));
		}
	}

	public void SwitchTerritoryHelp()
	{
		helpTweenScale.enabled = true;
	}

	public void Highlight(bool isLightning)
	{
		if (isLightning)
		{
			TravelWindow window = WindowManager.instance.GetWindow<TravelWindow>();
			var territories = window.territories;
			// Marks every territory as fromHelp so a later TickOn shows no shine. It also turns
			// off every other shine, leaving only this island highlighted.
			foreach (TerritoryItem territoryItem in territories)
			{
				territoryItem.fromHelp = true;
				NGUITools.SetActive(territoryItem.shine, false);
			}
			NGUITools.SetActive(shine, true);
			// The shine grows from zero after a 0.5-second delay over 0.8 seconds. Particles and
			// the pulse tween start at 1.15 seconds through EffectOn.
			iTween.ScaleFrom(shine, iTween.Hash("scale", Vector3.zero, "easetype", iTween.EaseType.easeOutElastic, "delay", 0.5f, "time", 0.8f));
			NGUITools.SetActive(shineRound, false);
			Invoke("EffectOn", 1.15f);
		}
		// IsHighlight is stored even when false. False only records the state and touches no
		// visuals.
		IsHighlight = isLightning;
	}

	private void OnEnable()
	{
		if ((bool)helpTweenScale)
		{
			helpTweenScale.enabled = false;
		}
		NGUITools.SetActive(shineRound, true);
		// Only the current island animates its tick, which scales in from zero. TickOn, 1 second
		// later, shows it. All other islands have tick and shine hidden.
		if (sid == SceneManager.GetActiveScene().name)
		{
			NGUITools.SetActive(tick, false);
			NGUITools.SetActive(shine, false);
			if (tick != null && tick.transform.localScale.x < 1f)
			{
				tick.transform.localScale = Vector3.one;
			}
			if (tick != null)
			{
				iTween.ScaleFrom(tick, iTween.Hash("scale", Vector3.zero, "easetype", iTween.EaseType.easeOutElastic, "time", 0.8f));
			}
			Invoke("TickOn", 1f);
		}
		else
		{
			NGUITools.SetActive(tick, false);
			NGUITools.SetActive(shine, false);
		}
		NGUITools.SetActive(particles, false);
		if (tweenScale != null && tweenScale.enabled)
		{
			tweenScale.enabled = false;
		}
	}

	private void EffectOn()
	{
		NGUITools.SetActive(particles, true);
		// The iTween on this object is removed and its scale reset before the tween runs, so the
		// tweens do not fight over the scale.
		UnityEngine.Object.Destroy(GetComponent<iTween>());
		base.transform.localScale = Vector3.one;
		tweenScale.enabled = true;
	}

	private void TickOn()
	{
		NGUITools.SetActive(tick, true);
		// The shine appears with the tick only when no help highlight has set fromHelp.
		NGUITools.SetActive(shine, !fromHelp);
	}

	public void OpenCloseZone(bool open)
	{
		isOpen = open;
	}
}
