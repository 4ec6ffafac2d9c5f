/*
 * Turns LitJSON game data into a parsed object, which callers must cast to its type.
 */
using LitJson;

namespace GameDataModel {
	public interface IParsable {
		object GetParsedData (JsonData gameData);
	}
}
