/*
 * Binds JsonParserHelper to a crafting table or record, adding nothing to the inherited getters.
 */
using GameDataModel;
using LitJson;

public class CraftingJsonParserHelper : JsonParserHelper
{
    public CraftingJsonParserHelper(JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }
}
