/*
 * Parses a rating table into a single GameRatingData. After validating the table, it walks the
 * records and reads each one's scalar fields, "worlds" array, nested "reward" arrays and
 * "exchangeMaterials" pairs into that same object. The list fields are recreated for each record
 * and the scalars overwritten, so with several records the result holds the last one in key order.
 */
using GameDataModel;
using LitJson;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class GameRatingDataParser
{
    private JsonData gameRatingJsonData;

    public GameRatingDataParser(JsonData jsonData)
    {
        this.gameRatingJsonData = jsonData;
    }

    public GameRatingData GetGameRatingData()
    {
        GameRatingData data = new GameRatingData();
        GameRatingJsonParserHelper jsonParserHelper = new GameRatingJsonParserHelper(gameRatingJsonData);

        if (jsonParserHelper.isDataValid(gameRatingJsonData) == false)
        {
            // Failed validation returns null rather than an empty object.
            return null;
        }

        foreach (var item in gameRatingJsonData.Keys)
        {
            JsonData jd = gameRatingJsonData[item];
            jsonParserHelper = new GameRatingJsonParserHelper(jd);

            data.Id = int.Parse(item);
            data.Title = jsonParserHelper.GetStringFromJson("title");
            data.Description = jsonParserHelper.GetStringFromJson("description");
            data.Level = jsonParserHelper.GetIntFromJson("level");
            data.Icon = jsonParserHelper.GetStringFromJson("icon");
            data.RatingMaterialSid = jsonParserHelper.GetIntFromJson("scoreMaterial");
            // balanceCriteria.material and the androidTime values are read directly and must be
            // integer text, or int.Parse throws out of the whole method.
            data.BalanceMaterialSid = int.Parse(jd["balanceCriteria"]["material"].ToString());

            data.StartTime = int.Parse(jd["androidTime"]["begin"].ToString());
            data.EndTime = int.Parse(jd["androidTime"]["end"].ToString());


            // Keys are array positions, not IDs taken from the JSON.
            data.Worlds = new DictInt_Int();
            for (int i = 0; i < jd["worlds"].Count; i++)
            {
                data.Worlds.Add(i, int.Parse(jd["worlds"][i].ToString()));       
            }
          
            data.Rewards = new List<GameRatingRewardData>();

            for (int i = 0; i < jd["reward"].Count; i++)
            {
                JsonData reward = jd["reward"][i];
                jsonParserHelper = new GameRatingJsonParserHelper(reward);
                
                GameRatingRewardData rew = new GameRatingRewardData();
                rew.Id = i;
                rew.RewardByLevel = new List<GameRatingRewardByLevelData>();

                // Each reward entry is indexed by position, and element j supplies its "treasure"
                // and "icon" text for level j+1.
                for (int j = 0; j < jd["reward"][i].Count; j++)
                {
                    GameRatingRewardByLevelData rewLvl = new GameRatingRewardByLevelData();
                    rewLvl.Level = j + 1;
                    rewLvl.Treasure = reward[j]["treasure"].ToString();    
                    rewLvl.Icon = reward[j]["icon"].ToString();
                    rew.RewardByLevel.Add(rewLvl);
                }

                data.Rewards.Add(rew);
            }

           
            data.ExchangeMaterials = new List<GameRatingExchangeMaterialData>();
            // Errors here are caught and logged. Pairs added before the failing one remain, later
            // ones are dropped, and a missing "exchangeMaterials" node leaves an empty list.
            try
            {
                for (int i = 0; i < jd["exchangeMaterials"]["from"].Count; i++)
                {


                    JsonData reward = jd["exchangeMaterials"];
                    jsonParserHelper = new GameRatingJsonParserHelper(reward);

                    GameRatingExchangeMaterialData mat = new GameRatingExchangeMaterialData();
                    mat.Id = i;
                    // Each "from" or "to" element is an object holding one sid:count pair: its
                    // first key gives the sid and positional [0] gives the count. For example,
                    // {"26":5} gives sid 26 and count 5, and "to" needs at least as many elements
                    // as "from".
                    mat.FromSid = int.Parse(reward["from"][i].Keys.FirstOrDefault().ToString());
                    mat.FromCount = int.Parse(reward["from"][i][0].ToString());

                    mat.ToSid = int.Parse(reward["to"][i].Keys.FirstOrDefault().ToString());
                    mat.ToCount = int.Parse(reward["to"][i][0].ToString());
                    data.ExchangeMaterials.Add(mat);
                }
            }
            catch
            {
                Debug.Log("Some exchangeMaterials has wrong value");
            }
        }
        return data;
    }

}
