/*
 * Loads the scene configuration asset from Resources on first access and caches it. If the load
 * returns null, each later access tries again.
 */
using UnityEngine;

namespace Core.SceneConfigurator {
    public static class SceneConfiguratorResource {
        private static void ReadSceneConfig() {
            _sceneConfig = Resources.Load<SceneConfigurator>(Path);
        }

        public const string Path = "SceneConfigs/SceneConfigsCore.SceneConfigurator.SceneConfigurator";
        private static SceneConfigurator _sceneConfig;

        public static SceneConfigurator SceneConfig {
            get {
                if (_sceneConfig == null) 
                    ReadSceneConfig();

                return _sceneConfig;
            }
        }
    }
}
