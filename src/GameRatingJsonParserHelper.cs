/*
 * Binds JsonParserHelper to a rating table or node, adding nothing to the inherited getters.
 */
using GameDataModel;
using LitJson;

public class GameRatingJsonParserHelper : JsonParserHelper
{
    public GameRatingJsonParserHelper(JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }
}
