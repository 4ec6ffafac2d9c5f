/*
 * Binds JsonParserHelper to a plant table or record, adding nothing to the inherited getters.
 */
using GameDataModel;
using LitJson;

public class FoodPlantJsonParserHelper : JsonParserHelper
{
    public FoodPlantJsonParserHelper(JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }
}
