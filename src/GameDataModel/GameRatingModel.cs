/*
 * Serializable data shapes for a rating event. GameRatingData holds the event's fields, its world
 * list, its positional reward tiers and its material exchanges. GameRatingDataModel is a
 * ScriptableObject that holds one such instance and implements IUpdatableScriptableObject.
 */
using UnityEngine;
using LitJson;
using System;
using System.Collections.Generic;

namespace GameDataModel
{
    [Serializable]
    public class GameRatingData
    {
        public int Id;
        public string Title;
        public string Description;
        public int Level;
        /// <summary>
        /// The key is the world's position in the JSON "worlds" array and the value is the world
        /// ID. For example, ["3","5"] gives 0 mapped to 3 and 1 mapped to 5.
        /// </summary>
        public DictInt_Int Worlds;
        public string Icon;
        public int RatingMaterialSid;
        public int BalanceMaterialSid;
        /// <summary>
        /// StartTime and EndTime are read as plain ints from "androidTime" begin and end.
        /// </summary>
        public int StartTime;
        public int EndTime;

        public List<GameRatingRewardData> Rewards;
        public List<GameRatingExchangeMaterialData> ExchangeMaterials;


    }

    [Serializable]
    public class GameRatingExchangeMaterialData
    {
        public int Id;
        /// <summary>
        /// The From and To values come from the same index of the "from" and "to" arrays.
        /// </summary>
        public int FromSid;
        public int FromCount;
        public int ToSid;
        public int ToCount;
    }

    [Serializable]
    public class GameRatingRewardData
    {
        public int Id;
        /// <summary>
        /// Levels start at 1: element j of a reward entry gets Level j+1.
        /// </summary>
        public List<GameRatingRewardByLevelData> RewardByLevel;

    }

    [Serializable]
    public class GameRatingRewardByLevelData
    {
        public int Level;
        public string Icon;
        public string Treasure;
    }

    public class GameRatingDataModel : UnityEngine.ScriptableObject
                   , IUpdatableScriptableObject
    {
        [SerializeField]
        public GameRatingData gameRatingData;

        public void UpdateObject(JsonData gameData)
        {
            
        }
    }

}
