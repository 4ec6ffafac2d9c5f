using System;
using System.Linq;

using UnityEngine;

/// <summary>
/// Класс для удобного доступа к SceneConfi
/// </summary>
public static class SceneConfigManager
{
    // конфигурация по умолчанию. Загружается в случае, если не удалось найти конфигурацию конкретной сцены
    private const string DEFAULT_CONFIG_NAME = "DefaultSceneConfig";

    #region Props

    private static SceneConfigScriptableObject _currentSceneConfig;

    /// <summary>
    /// Конфигурация текущей игровой сцены
    /// </summary>
    public static SceneConfigScriptableObject CurrentSceneConfig
    {
        get
        {
            SceneConfigScriptableObject config;
            if (_currentSceneConfig != null
                && _currentSceneConfig.SceneID.Equals(WorldManager.instance.currentWorldName))
            {
                config = _currentSceneConfig;
            }
            else
            {
                config = GetCurrentSceneConfig();
            }

            _currentSceneConfig = config;

            return config;
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Получить конфигурацию текущей игровой сцены. 
    /// Если не удалось, то возвращает DefaultSceneConfig
    /// </summary>
    /// <returns></returns>
    public static SceneConfigScriptableObject GetCurrentSceneConfig()
    {
        string sceneName = WorldManager.instance.currentWorldName;
        SceneConfigScriptableObject[] configs = Resources.LoadAll<SceneConfigScriptableObject>("ScriptableObjects/");
        SceneConfigScriptableObject neededConfig = configs.FirstOrDefault(obj => obj.SceneID.Equals(sceneName));

        if (neededConfig == null)
        {
            neededConfig = configs.First(obj => obj.name == DEFAULT_CONFIG_NAME);
        }

        return neededConfig;
    }

    #endregion
}
