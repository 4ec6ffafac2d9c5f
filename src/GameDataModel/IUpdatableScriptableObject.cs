/*
 * Objects that update themselves from a LitJSON data node.
 */
using LitJson;

namespace GameDataModel {
	public interface IUpdatableScriptableObject {
		void UpdateObject (JsonData data);
	}
}
