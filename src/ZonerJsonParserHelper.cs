/*
 * Points the shared JsonParserHelper field lookups at one JSON object for Zoner parsing.
 */
using LitJson;

public class ZonerJsonParserHelper : JsonParserHelper
{
	public ZonerJsonParserHelper(JsonData dataToSearch)
	{
		this.dataToSearch = dataToSearch;
	}
}
