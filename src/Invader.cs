/*
 * Implements a roaming unit that the player removes by paying a required product from stock.
 * Paying grants a generated treasure, reports quest actions and has the spawner spawn the same sid
 * again. Start reads the unit's storage entry, keeps the first level's requirements and the first
 * required product sid, and starts a walk timer that repeats itself. A single click shows a hand
 * and opens a 0.2 s double-click window. A second click in that window, or a hand bringing the
 * matching product, feeds the unit if stock suffices; otherwise it opens a purchase window.
 * CheckEnough must run before Action or OpenPurchaseWindow, because it rebuilds _need, which both
 * of them read.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

public class Invader : Unit, IHandCaller
{
	private JsonData _unitInfo;

	private JsonData _unitReq;

	/// <summary>
	/// Key of the first entry under the level's req, kept as text and parsed wherever it is
	/// compared with a sid.
	/// </summary>
	private string _sidFeedProduct;

	private Sample _activeFeedSample;

	/// <summary>
	/// True for 0.2 s after a single click; a click while it is set counts as a double click.
	/// </summary>
	private bool _waitDoubleClick;

	/// <summary>
	/// Set by Action and checked by TakeHand, so a hand delivery can't feed again while removal is
	/// pending.
	/// </summary>
	private bool isActionActive;

	private Walk _walk;

	/// <summary>
	/// Product sid to required count, filled by CheckEnough; it stays null until CheckEnough first
	/// runs.
	/// </summary>
	private Dictionary<int, int> _need;

	public override void Start()
	{
		_unitInfo = GameData.instance.jsonData["storage"][sid];
		base.Start();
		_walk = GetComponent<Walk>();
		_walk.walkCenter = replace.positionInGrid;
		type = _unitInfo["type"].ToString().ToLower();
		// Only the first level entry is used; its req and treasure drive feeding and rewards.
		_unitReq = _unitInfo["levels"][_unitInfo["levels"].Keys.First()];
		_sidFeedProduct = _unitReq["req"].Keys.First();
		// Units loaded into the player's own world start work once every unit has loaded; the
		// handler unsubscribes itself after its single call.
		if (!replace.fromShop && !WorldManager.instance.IsFriendWorld)
		{
			UnitsManager.instance.InvokedOnAllUnitsLoad += StartWorkOnAllUnitsLoad;
		}
		Invoke("CheckForMarkNeedFeed", 0.8f);
		StartCoroutine(StartWalk());
		GameObject particle = ParticleManager.instance.GetParticle(ParticleType.InvaderPuffAppear);
		Instantiate(particle, base.transform);
		// Sids queued for removal get 5 s on screen, then leave through DestroyMe with no reward
		// and no respawn.
		if (SpawnerManager.Instance.invadersToDestroySids.Contains(sid))
		{
			StartCoroutine(DestroyAfterAppearence());
		}
	}

	private IEnumerator DestroyAfterAppearence()
	{
		yield return new WaitForSeconds(5f);
		DestroyMe();
	}

	public int GetSid
	{
		get
		{
			// Parses on every read, so a non-numeric product key throws FormatException.
			return int.Parse(_sidFeedProduct);
		}
	}

	/// <summary>
	/// Sids other than the feed product are ignored.
	/// </summary>
	public void TakeHand(int inSid)
	{
		if (int.Parse(_sidFeedProduct) == inSid)
		{
			if (CheckEnough())
			{
				if (!isActionActive)
				{
					Action("Feed");
				}
			}
			else
			{
				OpenPurchaseWindow();
			}
		}
	}

	private void CheckForMarkNeedFeed()
	{
		JsonData jsonData = _unitInfo["spawnsettings"]["1"]["req"];
		// The mark shows when any open quest id lies in an inclusive range of eleven ids; with a
		// first QID of 120, ids 120 to 130 match. Keys that are not numbers are skipped.
		int firstQuestId = int.Parse(jsonData["QIDs"][0].ToString());
		int lastQuestId = firstQuestId + 10;
		foreach (string openQuest in QuestManager.instance.openQuests.Keys)
		{
			if (int.TryParse(openQuest, out int result) && result >= firstQuestId && result <= lastQuestId)
			{
				MarkNeedFeed(true);
			}
		}
	}

	public override void Action(string paramsString)
	{
		// Both colliders go off first, so the unit takes no more clicks while it disappears.
		GetComponent<SphereCollider>().enabled = false;
		GetComponent<CapsuleCollider>().enabled = false;
		base.Action(paramsString);
		StatData details = new StatData
		{
			StatType = StatisticType.objects,
			Controller = type,
			Action = "feed",
			Sid = sid
		};
		// Takes exactly the _need built by the CheckEnough call that came just before.
		Stock.instance.TakeAll(_need, details, false);
		string jsonTreasure = _unitReq["treasure"].ToString();
		Dictionary<int, int> treasure = Treasures.instance.Generate(jsonTreasure, false, Treasures.TreasureType.SIMPLE);
		Dictionary<int, int> rewards = new Dictionary<int, int>();
		foreach (int key in treasure.Keys)
		{
			int itemSid = key;
			int count = int.Parse(treasure[key].ToString());
			rewards.Add(itemSid, count);
			QuestManager.instance.CheckAction(type, "storage", itemSid.ToString(), count);
		}
		Stock.instance.AddAll(rewards);
		Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(rewards, base.transform.position + new Vector3(0f, 1f, 0f), true));
		isActionActive = true;
		// One kill is reported per feed, after the reward for each item has already been reported.
		QuestManager.instance.CheckAction(type, "kill", sid, 1);
		StartCoroutine(DestroyCoroutine());
	}

	public override void OnHelp(object param)
	{
		// Pans the camera over 2 s to the unit's x and to 2 units below its parent's y, then
		// handles the help as a normal click.
		iTween.MoveTo(UnityEngine.Camera.main.gameObject, iTween.Hash("x", base.transform.position.x, "y", base.transform.parent.transform.position.y - 2f, "time", 2f));
		Clicked();
	}

	public void DestroyMe()
	{
		// Removal without reward or respawn; the parent object goes after 0.5 s.
		WorldManager.instance.DestroyUnit(replace);
		replace.FreeAfterDelete();
		UnityEngine.Object.Destroy(base.transform.parent.gameObject, 0.5f);
	}

	private IEnumerator DestroyCoroutine()
	{
		// Unregisters the unit at once, shows the puff, frees the grid cells after 0.3 s, requests
		// a new invader of the same sid, then destroys the parent 0.3 s later.
		WorldManager.instance.DestroyUnit(replace);
		GameObject part = ParticleManager.instance.GetParticle(ParticleType.InvaderPuffDisappear);
		Instantiate(part, transform);
		yield return new WaitForSeconds(0.3f);
		replace.FreeAfterDelete();
		SpawnerManager.Instance.SpawnInvader(sid);
		UnityEngine.Object.Destroy(transform.parent.gameObject, 0.3f);
	}

	private void StartWorkOnAllUnitsLoad()
	{
		StartWork(0, crafted, formulaId[0]);
		UnitsManager.instance.InvokedOnAllUnitsLoad -= StartWorkOnAllUnitsLoad;
	}

	public override void StartWork(int upgrade, int crafted, string fId)
	{
		base.StartWork(upgrade, crafted, fId);
	}

	private void MarkNeedFeed(bool product)
	{
		// Only one marker per invader; later calls do nothing while one exists.
		if (_activeFeedSample == null)
		{
			GameObject sampleObject = Instantiate(PrefabsManager.instance.feedSample, Vector3.zero, Quaternion.identity);
			_activeFeedSample = sampleObject.GetComponent<Sample>();
			_activeFeedSample.tag = "Cloud";
			_activeFeedSample.background.GetComponent<SpriteRenderer>().sprite = _activeFeedSample.productWaitBacking;
			sampleObject.transform.parent = base.transform;
			SpriteRenderer unitRenderer = GetComponent<SpriteRenderer>();
			// A 200 px tall sprite gives 200 × 0.01 × 0.9 = 1.8. A 50 px sprite gives 0.45, which
			// is raised to the 0.9 minimum.
			float offsetY = unitRenderer.sprite.rect.height * 0.01f * 0.9f;
			offsetY = Mathf.Max(offsetY, 0.9f);
			sampleObject.transform.localPosition = new Vector3(0f, offsetY, 0f);
			Vector3 localScale = sampleObject.transform.localScale;
			// Gives the marker's x scale the sign of the unit's x scale, so under a mirrored unit
			// the two flips cancel and the marker reads the right way.
			localScale.x = Mathf.Abs(localScale.x) * Mathf.Sign(base.transform.localScale.x);
			sampleObject.transform.localScale = localScale;
			sampleObject.transform.localEulerAngles = Vector3.zero;
			sampleObject.GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(_sidFeedProduct);
			SpriteRenderer[] renderers = sampleObject.GetComponentsInChildren<SpriteRenderer>();
			foreach (SpriteRenderer spriteRenderer in renderers)
			{
				if (!Cloud.CheckCloud(spriteRenderer))
				{
					spriteRenderer.sortingLayerName = unitRenderer.sortingLayerName;
					// Parts other than cloud parts move to the unit's layer, 2 orders above it
					// plus their own order.
					spriteRenderer.sortingOrder = unitRenderer.sortingOrder + spriteRenderer.sortingOrder + 2;
				}
			}
			_activeFeedSample.progressBar.SwitchBar(false);
			_activeFeedSample.SetPos(base.gameObject);
		}
	}

	public override void Clicked()
	{
		if (WorldManager.instance.worldState == WorldState.FRIEND_WORLD)
		{
			GuestClicked();
		}
		else if (unitState == UnitState.Product)
		{
			base.Clicked();
		}
		else
		{
			OpenWindow();
		}
	}

	public override void OpenWindow()
	{
		if (replace != null && !replace.isBlocked)
		{
			if (_waitDoubleClick)
			{
				DoubleClick();
			}
			else
			{
				// Started by name so that DoubleClick can stop it with
				// StopCoroutine("WaitToClick").
				StartCoroutine("WaitToClick");
				Hand.instance.CreateHand(this, string.Empty);
			}
		}
	}

	private IEnumerator WaitToClick()
	{
		_waitDoubleClick = true;
		float waitTime = 0.2f;
		yield return new WaitForSeconds(waitTime);
		_waitDoubleClick = false;
	}

	private void DoubleClick()
	{
		if (!CheckEnough())
		{
			OpenPurchaseWindow();
			return;
		}
		Hand.instance.HideHand();
		string paramsString = "Feed";
		Action(paramsString);
		StopCoroutine("WaitToClick");
		_waitDoubleClick = false;
	}

	private bool CheckEnough()
	{
		_need = new Dictionary<int, int>();
		foreach (string key in _unitReq["req"].Keys)
		{
			_need.Add(int.Parse(key), int.Parse(_unitReq["req"][key].ToString()));
		}
		return Stock.instance.CheckMaterial(_need, false);
	}

	private void OpenPurchaseWindow()
	{
		// Opens a window only for the first short material in dictionary order.
		foreach (KeyValuePair<int, int> item in _need)
		{
			if (!Stock.instance.CheckMaterial(item.Key, item.Value))
			{
				WindowManager.instance.helper.OpenPurchaseWindow(item.Key, WindowPriority.Normal, null);
				break;
			}
		}
	}

	public IEnumerator StartWalk()
	{
		// Each run waits 10 to 15 s, then starts a new copy, so walking is retried for as long as
		// the unit lives. Shop-placed units and stopped walkers skip the walk but keep the timer.
		float rndTime = Random.Range(10f, 15f);
		yield return new WaitForSeconds(rndTime);
		if (!replace.fromShop && !_walk.walkStoped)
		{
			_walk.StartWalk();
		}
		StartCoroutine(StartWalk());
	}
}
