using UnityEngine;
using Object = System.Object;

namespace Core.SceneConfigurator {
    /// <summary>
    /// A ScriptableObject asset that stores one SerializableType setting.
    /// </summary>
    public class SceneConfigurator : ScriptableObject {
        public SerializableType SerializableType;

    }
}
