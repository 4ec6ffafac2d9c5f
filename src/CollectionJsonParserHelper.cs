/*
 * Binds JsonParserHelper to a collection table or record, adding nothing to the inherited getters.
 */
using GameDataModel;
using LitJson;

public class CollectionJsonParserHelper : JsonParserHelper
{
    public CollectionJsonParserHelper(JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }
}
