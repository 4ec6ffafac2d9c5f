/*
 * Points the shared JsonParserHelper lookups at one JSON object for Wigwam parsing.
 */
using LitJson;

public class WigwamJsonParserHelper : JsonParserHelper
{
	public WigwamJsonParserHelper(JsonData dataToSearch)
	{
		this.dataToSearch = dataToSearch;
	}
}
