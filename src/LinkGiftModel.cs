/*
 * Holds gift definitions keyed by gift id together with a list of the gift ids already claimed.
 * GetActionId selects a gift that has the given event type, is not yet claimed and needs a count
 * no greater than the given value; it returns 0 when none fits. LinkGiftData wraps each gift's
 * LinkGiftValues and answers the matching and lookup queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class LinkGiftModel
{
    private readonly Dictionary<int, LinkGiftData> allGifts;
    /// <summary>
    /// A list, so duplicates are kept and Contains is a linear scan.
    /// </summary>
    private readonly List<int> completedActions;

    public LinkGiftModel()
    {
        allGifts = new Dictionary<int, LinkGiftData>();
        completedActions = new List<int>();
    }

    public void AddCompletedAction(int actionId)
    {
        completedActions.Add(actionId);
    }

    public void AddGift(int actionId, LinkRewardType actionEvent, int actionValue, Dictionary<int, int> actionReward)
    {
        var data = new LinkGiftData(actionEvent, actionValue, actionReward);

        // Add throws if the gift id is already defined.
        allGifts.Add(actionId, data);
    }

    public bool IsActionComplete(int actionId)
    {
        return completedActions.Contains(actionId);
    }

    public int GetActionId(LinkRewardType madeEvent, int madeValue)
    {
        // Takes the first match in dictionary enumeration order, not the one with the highest
        // threshold. Example: gift 7 (LevelUp, 5) and gift 9 (LevelUp, 10) with value 6 give 7;
        // with value 3 nothing qualifies and FirstOrDefault returns 0.
        return allGifts
                .Select(gift => new { gift, giftId = gift.Key })
                .Select(a => new { a, giftData = a.gift.Value } )
                .Where(a => a.giftData.EqualsEvent(madeEvent))
                .Where(a => !completedActions.Contains(a.a.giftId))
                .Where(a => a.giftData.IsEnoughCount(madeValue))
                .Select(a => a.a.giftId)
                .FirstOrDefault();
    }

    public Dictionary<int, int> GetReward(int actionId)
    {
        // An unknown id yields an empty reward instead of throwing.
        return allGifts.ContainsKey(actionId) 
            ? allGifts[actionId].GetReward(): new Dictionary<int, int>();
    }

    public LinkRewardType GetEvent(int actionId)
    {
        // GetEvent and GetCount throw KeyNotFoundException for unknown ids.
        return allGifts[actionId].GetEvent();
    }

    public int GetCount(int actionId)
    {
        return allGifts[actionId].GetCount();
    }

    public Dictionary<int, LinkGiftData> GetAllData()
    {
        // Returns the internal dictionary itself, so changes made by callers affect the model.
        return allGifts;
    }
    

    public class LinkGiftData
    {
        private readonly LinkGiftValues dataValues;

        public LinkGiftData(LinkRewardType actionEvent,  int actionValue, Dictionary<int, int> actionReward)
        {
            dataValues = new LinkGiftValues
            {
                _event = actionEvent,
                actionCount = actionValue,
                reward = actionReward
            };
        }

        public LinkGiftValues GetCopy()
        {
            // A new LinkGiftValues object is returned, but its reward dictionary is the same
            // instance as the stored one.
            var values = new LinkGiftValues
            {
                _event = dataValues._event,
                actionCount = dataValues.actionCount,
                reward = dataValues.reward
            };

            return values;
        }

        public bool EqualsEvent(LinkRewardType ev)
        {
            return dataValues._event == ev;
        }

        public bool IsEnoughCount(int count)
        {
            // Inclusive threshold: a required count of 5 is met by 5 or more.
            return dataValues.actionCount <= count;
        }

        public Dictionary<int, int> GetReward()
        {
            return dataValues.reward;
        }

        public LinkRewardType GetEvent()
        {
            return dataValues._event;
        }

        public int GetCount()
        {
            return dataValues.actionCount;
        }

    }
}

public class LinkGiftValues
{
    public LinkRewardType _event;
    public int actionCount;
    public Dictionary<int, int> reward;
}
