/*
 * A bonus chest row: UpdateItem shows the open or closed chest art from BonusData, the take button
 * when allowed, and otherwise a countdown driven by the static Timer.OnTick. Taking the reward
 * reads the chest's sid-to-count map from BonusData, adds it to stock, calls
 * MBoxManager.SetBonusToNextChest and plays opening particles and drop items.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System.Linq;

public class ChestBonusItem : MonoBehaviour
{
	[SerializeField] 
	private GameObject getRewardButton;

	[SerializeField] 
	private GameObject mark;

	[SerializeField]
	private UI2DSprite chestSprite;

	[SerializeField] 
	private UILabel titleLabel;
	
	[SerializeField] 
	private UILabel buttonLabel;

	[SerializeField] 
	private UILabel timeLabel;

	private string _chestId;

	private int _leftTime;

	public void Initialization(string chestId, int? leftTime, bool canTake, bool bonusTaken)
	{
		_chestId = chestId;
		
		titleLabel.text = Lang.localeDictionary["flash:1447939811359"];
		buttonLabel.text = Lang.localeDictionary["flash:1480443546989"];
		
		UpdateItem(leftTime, canTake, bonusTaken);
	}

	public void UpdateItem(int? leftTime, bool canTake, bool bonusTaken)
	{
		SetTakenView(bonusTaken);
		// Runs after SetTakenView so canTake, not bonusTaken, decides the button.
		NGUITools.SetActive(getRewardButton, canTake);
		
		// No countdown starts without a time or when the reward can already be taken.
		if (leftTime == null || canTake)
			return;
		
		_leftTime = leftTime.Value;
		NGUITools.SetActive(timeLabel.gameObject, true);
		timeLabel.text = TimeConverter.timeToString(_leftTime);
		// Removing first keeps repeated updates from subscribing Tick twice and counting down at
		// double speed.
		Timer.OnTick -= Tick;
		Timer.OnTick += Tick;
	}

	public void OnGetRewardButtonClick()
	{
		SoundManager.Instance.PlaySingle("Click");
		SetTakenView(true);
		MBoxManager.instance.SetBonusToNextChest();

		JsonData rewardData = MBoxManager.instance.BonusData["devel"]["obj"][_chestId];
        // JSON keys are the reward sids and values the counts, e.g. {"3": 10} becomes {3: 10}.
        Dictionary<int, int> rewardDictionary = rewardData.Keys.ToDictionary(int.Parse, sid => int.Parse(rewardData[sid].ToString()));
        
        Stock.instance.AddAll(rewardDictionary);
        
        ParticleManager.instance.GenerateParticleForSprite(ParticleType.ChestOpen, 
	        chestSprite, Vector3.zero, "OverUILayer");
        
	    var spawner = UITreasure.CreateSpawner(transform.position);
        spawner.GenerateTreasure<UIDropItem>(rewardDictionary);
    }

	private void SetTakenView(bool bonusTaken)
	{
		var imageName = MBoxManager.instance.BonusData["devel"]["req"][_chestId][bonusTaken ? "open" : "close"].ToString();
		chestSprite.sprite2D = SpriteManager.instance.GetMaterialSpriteByName(imageName);
		NGUITools.SetActive(getRewardButton, !bonusTaken);
		NGUITools.SetActive(mark, bonusTaken);
		chestSprite.alpha = bonusTaken ? 0.5f : 1f;
	}
	
	public void UpdateTimerOnSync()
	{
		// Unsubscribes itself, so each subscription refreshes the time once.
		UnixTime.OnServerTimeSync -= UpdateTimerOnSync;
		_leftTime = MBoxManager.instance.TimeLeft;
	}
	
	private void Tick()
    {
	    _leftTime--;
        timeLabel.text = TimeConverter.timeToString(_leftTime);

        // Stops once the count goes negative: from 1 it shows 0, then at -1 hides the label and
        // shows the button.
        if (_leftTime >= 0)
	        return;
	    
	    Timer.OnTick -= Tick;
	    NGUITools.SetActive(timeLabel.gameObject, false);
		NGUITools.SetActive(getRewardButton, true);
    }

	private void OnDestroy()
    {
        Timer.OnTick -= Tick;
    }
}
