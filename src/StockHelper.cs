/*
 * Filters the player's stock against the game's storage data, optionally dropping currencies and
 * items of mtype 4.
 */
using System.Collections.Generic;
using System.Linq;

public class StockHelper {
	/// <summary>
	/// Filter stock. Returns dictionary without currencies.
	/// </summary>
	public Dictionary<int, int> FilterStock(bool currency = true, bool collections = true){
		Dictionary<int, int> stock = Stock.instance.GetStock(false);

		var storageData = GameData.instance.jsonData["storage"];
		
		// Setting currency removes currencies; setting collections keeps every item, and otherwise
		// items whose storage entry has mtype "4" are dropped.
		return	stock
				.Where(pair => !currency || !Stock.IsCurrency(pair.Key))
				.Where(pair => (!storageData[pair.Key.ToString()].Keys.Contains("mtype") || storageData[pair.Key.ToString()]["mtype"].ToString() != 4.ToString()) || collections)
				.ToDictionary(pair => pair.Key, pair => pair.Value);
	}
}
