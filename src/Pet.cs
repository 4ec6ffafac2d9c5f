/*
 * A pet unit whose rewards come from static PetIndicator events and are kept in a PetDataParser.
 * Start removes the pet when CheckEventTimeEnded returns false; in a friend's world it only makes
 * a friend bonus. Otherwise it subscribes its handlers, restores the indicator times and movement
 * state, and saves. On each reward update the handlers run in subscription order: UpdateReward
 * merges the mood's rewards into rewardsToCollect, the two Save handlers store them, and
 * SpawnProductIfHasReward shows the bonus icon. Collect moves the rewards into Stock and empties
 * the dictionary, and OnDestroy unsubscribes the handlers.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(PetMovement))]
public class Pet : Unit
{
    // Indicate values to set in the inspector
    [SerializeField] private IndicatoValuesToSetInTheInspector[] indicatorValuesInInspector;
    
    private PetDataParser petData;
    
    private PetMovement petMovement;
    
    public override void Start()
    {
        base.Start();
        if (!EventsManager.Instance.CheckEventTimeEnded())
        {
            // Destroys the parent object and removes the unit from the world, so nothing else in
            // Start runs.
            Destroy(transform.parent.gameObject);
            replace.DeleteUnit();
            return;
        }
        
        if (WorldManager.instance.worldState != WorldState.FRIEND_WORLD)
        {
            petData = new PetDataParser(this, indicatorValuesInInspector);
            
            // The events are static and keep references to this pet until OnDestroy removes them;
            // the rewards are merged before they are saved and spawned.
            PetIndicator.OnIndicatorChanged += petData.SaveIndicatorValues;
            PetIndicator.OnRewardUpdate += UpdateReward;
            PetIndicator.OnRewardUpdate += SaveReward;
            PetIndicator.OnRewardUpdate += SaveRewardUpdateTime;
            PetIndicator.OnRewardUpdate += SpawnProductIfHasReward;
            PetIndicator.AfterUpdate += petData.SaveDecreaseTime;
            
            PetIndicator.PetIndicatorStart();
            
            petMovement = GetComponent<PetMovement>();
            // A reward saved earlier shows its icon right away, before the indicator times are
            // restored.
            SpawnProductIfHasReward();

            Debug.Log(petData.timeOfPreviousRewardUpdate + " || " + petData.timeOfPreviousDecreace);
            PetIndicator.SetIndicatorTime(petData.timeOfPreviousRewardUpdate, petData.timeOfPreviousDecreace);
            petMovement.SetState(petData.petIndicators.ToArray());

            // Stores the current values and times straight away, then saves the unit.
            petData.SaveIndicatorValues();
            petData.SaveUpdateRewardTime();
            petData.SaveDecreaseTime();
            WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
        }
        else
        {
            CreateFriendBonus();
        }
    }
    
    private void UpdateReward()
    {
        var rewardDictionary = GetReward();
        foreach (var keyvalue in rewardDictionary)
        {
            // Adds counts per item sid: holding {5: 2} and getting {5: 3, 7: 1} gives {5: 5, 7:
            // 1}.
            if (petData.rewardsToCollect.ContainsKey(keyvalue.Key))
                petData.rewardsToCollect[keyvalue.Key] += keyvalue.Value;
            else
                petData.rewardsToCollect.Add(keyvalue.Key, keyvalue.Value);
        }
    }

    private void SaveReward()
    {
        petData.SaveCollectRewardDic();
        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }

    private void SpawnProductIfHasReward()
    {
        // No icon is created with an empty reward or with one already waiting.
        if (petData.rewardsToCollect.Count == 0 || unitState == UnitState.NeedCollect)
            return;

        Product();
    }
    
    private void SaveRewardUpdateTime()
    {
        petData.SaveUpdateRewardTime();
        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }

    protected override void Product()
    {
        base.Product();
        unitState = UnitState.NeedCollect;
        // 29 is kept only when the reward dictionary is empty; otherwise the first key enumerated
        // picks the icon.
        var tempsid = 29;
        foreach (KeyValuePair<int, int> keyvalue in petData.rewardsToCollect)
        {
            tempsid = keyvalue.Key;
            break;
        }
        var bonusItem = CreateBasicNotification(PrefabsManager.instance.bonusItem);
        bonusItem.GetComponent<BonusItem>().Create(this, int.Parse(sid));
        bonusItem.GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(tempsid.ToString());
        var bonus = bonusItem.GetComponent<BonusItem>();
        if (bonus != null) bonus.SetPos(gameObject);
        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }

    private Dictionary<int, int> GetReward()
    {
        var mood = CalculateRewardType() ;
        // With no mood an empty dictionary is returned, so UpdateReward adds nothing.
        if (mood == RewardType.none) 
            return new Dictionary<int, int>();
        return petData.rewardsDictionaries[mood];
    }

    private RewardType CalculateRewardType()
    {
        // Any indicator that is neither green nor yellow gives none at once.
        int greenYellowMood = 0;
        foreach (var item in petData.petIndicators)
        {
            if (item.Color == ColorOfPetIndicator.Green)
            {
                greenYellowMood++;
                continue;
            }
            else if (item.Color == ColorOfPetIndicator.Yellow)
                continue;
            else
                return RewardType.none;
        }
        // All green gives green, all yellow gives yellow, and a mix such as 2 green and 1 yellow
        // gives mixed; an empty indicator list also gives green.
        if (greenYellowMood == petData.petIndicators.Count)
            return RewardType.green;
        if (greenYellowMood == 0)
            return RewardType.yellow;
        return RewardType.mixed;
    }
    
    public override void Clicked()
    {
        if (WorldManager.instance.worldState == WorldState.FRIEND_WORLD)
            GuestClicked();
        else if (unitState == UnitState.NeedCollect)
        {
            // The base click runs before the rewards are collected.
            base.Clicked();
            Collect();
        }
		else
            PetWindowManager.OpenPetWindow(1);
    }

    public override void Collect(bool isConstruct = false)
    {
        // The icon gets the reward dictionary before it is added to Stock and replaced.
        GetComponentInChildren<BonusItem>().MakeBonus(petData.rewardsToCollect);
        Stock.instance.AddAll(petData.rewardsToCollect);
        unitState = UnitState.None;
        // A new empty dictionary replaces the old one, then SaveReward stores it and updates the
        // unit.
        petData.rewardsToCollect = new Dictionary<int, int>();
        SaveReward();
    }
    
    private void OnDestroy()
    {
        base.OnDestroy();
        // Dispose runs even when Start returned early; the handlers are only removed when petData
        // exists.
        PetIndicator.Dispose();
        if (petData == null)
            return;
        PetIndicator.OnIndicatorChanged -= petData.SaveIndicatorValues;
        PetIndicator.OnRewardUpdate -= UpdateReward;
        PetIndicator.OnRewardUpdate -= SaveReward;
        PetIndicator.OnRewardUpdate -= SaveRewardUpdateTime;
        PetIndicator.OnRewardUpdate -= SpawnProductIfHasReward;
        PetIndicator.AfterUpdate -= petData.SaveDecreaseTime;
    }
}
