/*
 * Loads this unit's storage config into a SearchDTO at Start: the reward tiers, star materials,
 * booster materials and prices, constellation materials and the round timer. It then runs a timed
 * collecting round driven by Timer.OnTick. StartGame picks three distinct constellations as
 * targets, and UpdateGame swaps a collected sid for a new one and adds time. Each booster hooks
 * its own tick handler and raises static events for the UI. A round ends when time reaches zero or
 * the player exits: the round's points are added to the stored total, capped at the last reward
 * tier, booster state is reset and the reward window is queued.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;


public class Search : Unit
{
	private List<int> takenGalaxyList = new List<int>();	
	/// <summary>
	/// Indices into constellationList chosen for the current round; NeedToTakeGalaxy keeps them
	/// distinct.
	/// </summary>
	private List<int> needToTakeGalaxy = new List<int>();
	/// <summary>
	/// Material sids the player must collect now. The same list instance is handed to
	/// searchDTO.NeedToTakeGalaxies, so later Remove/Add calls show through the DTO.
	/// </summary>
	private List<string> galaxySids = new List<string>();
	/// <summary>
	/// Every constellation's material sids, flattened in config order.
	/// </summary>
	private List<string> allGalaxySids = new List<string>();
	private Dictionary<string, int> stars = new Dictionary<string, int>();
	/// <summary>
	/// Shared with the windows, which receive this exact object in their Hashtables.
	/// </summary>
	private SearchDTO searchDTO;
	private JsonData unitInfo;

	private int time;	
	
	private bool IsMultiplyPoints;
	/// <summary>
	/// Remaining ticks of each booster; each is reset to its busterList timer when the booster ends
	/// or the round settles. busterList index 0 is freeze, 1 is multiply and 3 is open map.
	/// </summary>
	private int freezeBoostTimer;
	private int multiplyPointsTimer;
	private int onOpenMapTimer;
	
	public static event Action OnMultiplyBoostFinished;
	public static event Action OnFreezeTimeBoostFinished;
	public static event Action OnOpenMapBoostStarted;
	public static event Action OnOpenMapBoostFinished;
	public static event Action OnChangeItemsBooster;
	public static event Action OnMultiplyPointsBooster;
	public static event Action OnFinishGame;
	
	
	
	public override void Start()
	{
		base.Start();
		// unitInfo must be set before Rewards, Stars and Boosts run, because all three read it.
		unitInfo = GameData.instance.jsonData["storage"][sid];
		searchDTO = new SearchDTO();
		Rewards();
		Stars();
		Boosts();
		searchDTO.Time = (int) unitInfo["timer"];
		searchDTO.Points = (int) unitInfo["constellationList"][0]["points"];

		for (int i = 0; i < unitInfo["constellationList"].Count; i++)
		{
			foreach (string sid in unitInfo["constellationList"][i]["material"].Keys)
			{
				allGalaxySids.Add(sid);
			}
		}

		searchDTO.AllGalaxySids = allGalaxySids;
		// Relies on Rewards having run first. An empty rewardList would make this index -1 and
		// throw.
		searchDTO.MaxPoints = searchDTO.Rewards[searchDTO.Rewards.Count - 1].points;
		searchDTO.GamePrice.Add(3366, 1);
		// Seeds the running total from the persisted EventsManager value so progress carries
		// between sessions.
		searchDTO.AllPoints = EventsManager.Instance.starMGPoints;

		freezeBoostTimer = (int) unitInfo["busterList"][0]["timer"];
		multiplyPointsTimer = (int) unitInfo["busterList"][1]["timer"];
		onOpenMapTimer = (int) unitInfo["busterList"][3]["timer"];
		CheckQuest();
	}

	private void CheckQuest()
	{
		// Reports the quest action each time Start runs with a stored total of at least 150.
		if (EventsManager.Instance.starMGPoints >= 150)
		{
			QuestManager.instance.CheckAction("search", "stock", "3429", 1);
		}
	}
	
	/// <summary>
	/// Builds one Reward per entry of rewardList.reward, then takes points from the parallel
	/// rewardList.points array by the same index. Example: reward [{a:5},{b:10}] with points
	/// [50,100] gives tiers (a×5, 50) and (b×10, 100), so MaxPoints becomes 100. A points array
	/// longer than reward throws; a shorter one leaves the last tiers at 0 points.
	/// </summary>
	private void Rewards()
	{
		Reward[] rewards = new Reward[unitInfo["rewardList"]["reward"].Count];
		for (int i = 0; i < rewards.Length; i++)
		{
			rewards[i] = new Reward();
		}

		for (int i = 0; i < unitInfo["rewardList"]["reward"].Count; i++)
		{
			foreach (string sid in unitInfo["rewardList"]["reward"][i].Keys)
			{
				rewards[i].RewardDictionary.Add(sid, Convert.ToInt32(unitInfo["rewardList"]["reward"][i][sid].ToString()));
			}
		}

		for (int i = 0; i < unitInfo["rewardList"]["points"].Count; i++)
		{
			rewards[i].points = Convert.ToInt32(unitInfo["rewardList"]["points"][i].ToString());
		}

		for (int i = 0; i < rewards.Length; i++)
		{
			searchDTO.Rewards.Add(rewards[i]);
		}
	}

	public override void AfterPurchase()
	{
		base.AfterPurchase();
	}

	/// <summary>
	/// StarsPoints comes only from the first starsList entry. Material sids from every entry are
	/// merged into one dictionary, and Add throws if a sid repeats across entries.
	/// </summary>
	private void Stars()
	{
		searchDTO.StarsPoints = (int)unitInfo["starsList"][0]["points"];

		for (int i = 0; i < unitInfo["starsList"].Count; i++)
		{
			foreach (string sid in unitInfo["starsList"][i]["material"].Keys)
			{
				stars.Add(sid, Convert.ToInt32(unitInfo["starsList"][i]["material"][sid].ToString()));
			}
		}

		searchDTO.Stars = stars;
	}

	/// <summary>
	/// Sids and prices are flattened separately in busterList order. A booster with two price keys
	/// therefore adds two prices and shifts later indices in BoostsPrices.
	/// </summary>
	private void Boosts()
	{
		for (int i = 0; i < unitInfo["busterList"].Count; i++)
		{
			foreach (string sid in unitInfo["busterList"][i]["material"].Keys)
			{
				searchDTO.BoostsSids.Add(sid);
			}
		}
		
		for (int i = 0; i < unitInfo["busterList"].Count; i++)
		{
			foreach (string sid in unitInfo["busterList"][i]["price"].Keys)
			{
				searchDTO.BoostsPrices.Add(Convert.ToInt32(unitInfo["busterList"][i]["price"][sid].ToString()));
			}
		}
	}

	
	/// <summary>
	/// Each call adds another FinishGame subscription, so it should be paired with the round ending
	/// in FinishGame or OnExitButton.
	/// </summary>
	public void StartGame()
	{
		NeedToTakeGalaxy();
		searchDTO.AllPointsPerGame = 0;
		searchDTO.Time = (int) unitInfo["timer"];
		searchDTO.Points = (int)unitInfo["constellationList"][0]["points"];
		Timer.OnTick += FinishGame;
	}
	
	/// <summary>
	/// Draws three distinct constellation indices by retrying on repeats, so constellationList
	/// needs at least three entries for the loop to finish. Then collects their material sids as
	/// the targets.
	/// </summary>
	private void NeedToTakeGalaxy()
	{
		galaxySids.Clear();
		needToTakeGalaxy.Clear();
		int randomSid = UnityEngine.Random.Range(0, unitInfo["constellationList"].Count);
		needToTakeGalaxy.Add(randomSid);

		for (int i = 0; i < 2; i++)
		{
			randomSid = UnityEngine.Random.Range(0, unitInfo["constellationList"].Count);
			
			while (needToTakeGalaxy.Contains(randomSid))
			{
				randomSid = UnityEngine.Random.Range(0, unitInfo["constellationList"].Count);
			}
			
			needToTakeGalaxy.Add(randomSid);
		}
		
		for (int i = 0; i < needToTakeGalaxy.Count; i++)
		{
			foreach (string sid in unitInfo["constellationList"][needToTakeGalaxy[i]]["material"].Keys)
			{
				galaxySids.Add(sid);
			}
		}
		
		searchDTO.NeedToTakeGalaxies = galaxySids;
	}

	/// <summary>
	/// Called after a target pickup. Replaces the collected sid with one that is neither it nor
	/// already a target, then sets the award for the next pickup and extends the round by addTime.
	/// </summary>
	public void UpdateGame(string sid)
	{
		galaxySids.Remove(sid);
		
		int randomSid = UnityEngine.Random.Range(0, unitInfo["constellationList"].Count);
		string randomGalaxy = allGalaxySids[randomSid];

		while (sid == randomGalaxy || galaxySids.Contains(randomGalaxy))
		{
			randomSid = UnityEngine.Random.Range(0, unitInfo["constellationList"].Count);
			randomGalaxy = allGalaxySids[randomSid];
		}
		
		galaxySids.Add(randomGalaxy);
		
		searchDTO.NeedToTakeGalaxies = galaxySids;
		
		// The multiplier only affects awards set from here on. Example: base points 10 become 20
		// while IsMultiplyPoints is true.
		if (IsMultiplyPoints)
		{
			searchDTO.Points = (int)unitInfo["constellationList"][0]["points"] * 2;
		}
		else
		{
			searchDTO.Points = (int)unitInfo["constellationList"][0]["points"];
		}
		
		searchDTO.Time += (int)unitInfo["constellationList"][0]["addTime"];
	}
	
	/// <summary>
	/// Star-pickup counterpart, doubling StarsPoints while the multiplier is active.
	/// </summary>
	public void UpdateGame()
	{
		if (IsMultiplyPoints)
		{
			searchDTO.StarsPoints = (int)unitInfo["starsList"][0]["points"] * 2;
		}
		else
		{
			searchDTO.StarsPoints = (int)unitInfo["starsList"][0]["points"];
		}
	}

	/// <summary>
	/// Tick handler for the round clock. It ends the round only when Time hits exactly 0.
	/// </summary>
	void FinishGame()
	{
		searchDTO.Time--;
		
		if (searchDTO.Time == 0)
		{
			Timer.OnTick -= FinishGame;
			takenGalaxyList.Clear();
			
			if (OnFinishGame != null)
			{
				OnFinishGame();
			}

			searchDTO.AllPoints += searchDTO.AllPointsPerGame;
			// Caps the total at the last reward tier. Example: 90 stored plus 30 this round is
			// 120, which is clamped to MaxPoints 100.
			searchDTO.AllPoints = searchDTO.AllPoints > searchDTO.MaxPoints ? searchDTO.MaxPoints : searchDTO.AllPoints;
			
			EventsManager.Instance.starMGPoints = searchDTO.AllPoints;
			
			// Finish events fire even for boosters that were not used, so listeners can reset
			// their state unconditionally.
			if (OnMultiplyBoostFinished != null)
			{
				OnMultiplyBoostFinished();
			}
			
			if(OnOpenMapBoostFinished != null)
			{
				OnOpenMapBoostFinished();
			}
			
			if(OnFreezeTimeBoostFinished != null)
			{
				OnFreezeTimeBoostFinished();
			}
			
			multiplyPointsTimer = (int) unitInfo["busterList"][1]["timer"];
			freezeBoostTimer = (int) unitInfo["busterList"][0]["timer"];
			onOpenMapTimer = (int) unitInfo["busterList"][3]["timer"];
			
			
			// Booster tick handlers are removed so a booster still running cannot tick into the
			// next round.
			Timer.OnTick -= FinishFreezeBoost;
			Timer.OnTick -= FinishMultiplyPointsBoost;
			Timer.OnTick -= FinishOpenMapBoost;
			
			IsMultiplyPoints = false;
			
			
			bool afterGame = true;
			Hashtable data = new Hashtable();
			data.Add("SearchDTO", searchDTO);
			data.Add("AfterGame", afterGame);
			
			WindowManager.instance.AddWindowToQueue<StarObservatoryWindowRewardWindow>(WindowPriority.OverOtherWindows, data);
		}
	}

	
	/// <summary>
	/// Settles the round like FinishGame, but without OnFinishGame, and shows the reward window
	/// only when isGame is true.
	/// </summary>
	public void OnExitButton(bool isGame)
	{
		Timer.OnTick -= FinishGame;
		
		searchDTO.AllPoints += searchDTO.AllPointsPerGame;
		searchDTO.AllPoints = searchDTO.AllPoints > searchDTO.MaxPoints ? searchDTO.MaxPoints : searchDTO.AllPoints;
		
		EventsManager.Instance.starMGPoints = searchDTO.AllPoints;
		
		takenGalaxyList.Clear();
		
		if (OnMultiplyBoostFinished != null)
		{
			OnMultiplyBoostFinished();
		}
		
		if(OnOpenMapBoostFinished != null)
		{
			OnOpenMapBoostFinished();
		}
		
		if(OnFreezeTimeBoostFinished != null)
		{
			OnFreezeTimeBoostFinished();
		}
		
		
		multiplyPointsTimer = (int) unitInfo["busterList"][1]["timer"];
		freezeBoostTimer = (int) unitInfo["busterList"][0]["timer"];
		onOpenMapTimer = (int) unitInfo["busterList"][3]["timer"];
		
		
		Timer.OnTick -= FinishFreezeBoost;
		Timer.OnTick -= FinishMultiplyPointsBoost;
		Timer.OnTick -= FinishOpenMapBoost;
		

		if (isGame)
		{
			bool afterGame = true;
			Hashtable data = new Hashtable();
			data.Add("SearchDTO", searchDTO);
			data.Add("AfterGame", afterGame);

			WindowManager.instance.AddWindowToQueue<StarObservatoryWindowRewardWindow>(WindowPriority.OverOtherWindows, data);
		}
	}
	
	

	public override void OpenWindow()
	{
		Hashtable contentParams = new Hashtable
		{
			{"Search", this},
			{"SearchDTO", searchDTO}
		};

		WindowManager.instance.AddWindowToQueue<StarObservatoryWindow>(WindowPriority.Normal, contentParams);
	}
	
	
	public void OpenWindowFromQuest()
	{
		OpenWindow();
		// The reward window is queued 0.3 seconds after the main window and carries no AfterGame
		// key.
		StartCoroutine(OpenRewardWindow());
	}
	
	IEnumerator OpenRewardWindow()
	{
		yield return new WaitForSeconds(0.3f);
		Hashtable data = new Hashtable
		{
			{"SearchDTO", searchDTO}
		};
		
		WindowManager.instance.AddWindowToQueue<StarObservatoryWindowRewardWindow>(WindowPriority.OverOtherWindows, data);
	}

	/// <summary>
	/// Pauses the round clock by swapping FinishGame off the tick; FinishFreezeBoost puts it back
	/// when the freeze timer reaches zero.
	/// </summary>
	public void StartFreezeBoost()
	{
		Timer.OnTick -= FinishGame;
		Timer.OnTick += FinishFreezeBoost;
	}
	
	void FinishFreezeBoost()
	{
		freezeBoostTimer--;

		if (freezeBoostTimer == 0)
		{
			if (OnFreezeTimeBoostFinished != null)
			{
				OnFreezeTimeBoostFinished();
			}

			freezeBoostTimer = (int) unitInfo["busterList"][0]["timer"];
			Timer.OnTick += FinishGame;
			Timer.OnTick -= FinishFreezeBoost;
		}
	}
	
	public void StartMultiplyPointsBoost()
	{
		Timer.OnTick += FinishMultiplyPointsBoost;
		IsMultiplyPoints = true;

		if (OnMultiplyPointsBooster != null)
		{
			OnMultiplyPointsBooster();
		}
	}
	
	void FinishMultiplyPointsBoost()
	{
		multiplyPointsTimer--;

		if (multiplyPointsTimer == 0)
		{
			Timer.OnTick -= FinishMultiplyPointsBoost;
			multiplyPointsTimer = (int) unitInfo["busterList"][1]["timer"];
			IsMultiplyPoints = false;

			if (OnMultiplyBoostFinished != null)
			{
				OnMultiplyBoostFinished();
			}
		}
	}
	
	/// <summary>
	/// Rerolls the three targets. NeedToTakeGalaxy clears and refills the same galaxySids list that
	/// the DTO holds.
	/// </summary>
	public void OnChageItemsBoost()
	{
		needToTakeGalaxy.Clear();
		NeedToTakeGalaxy();
		
		if(OnChangeItemsBooster != null)
		{
			OnChangeItemsBooster();
		}
	}

	public void OnOpenMapBoost()
	{
		if (OnOpenMapBoostStarted != null)
		{
			OnOpenMapBoostStarted();
		}
		
		Timer.OnTick += FinishOpenMapBoost;
	}
	
	void FinishOpenMapBoost()
	{
		onOpenMapTimer--;

		// Unlike the other booster handlers this uses <=, so it also ends on an already
		// non-positive timer.
		if (onOpenMapTimer <= 0)
		{
			if (OnOpenMapBoostFinished != null)
			{
				OnOpenMapBoostFinished();
			}
			
			onOpenMapTimer = (int) unitInfo["busterList"][3]["timer"];
			Timer.OnTick -= FinishOpenMapBoost;
		}
	}
}
