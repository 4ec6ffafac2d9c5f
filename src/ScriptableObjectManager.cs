using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Загрузка и хранение ScriptableObject
/// </summary>
public class ScriptableObjectManager
{
    #region Data

    /// <summary>
    /// Хранит пути к ScriptableObject
    /// </summary>
    private ScriptableObjectsPathHandler dataModel;

    /// <summary>
    /// Содержание уже загруженных scriptable object
    /// </summary>
    private readonly Dictionary<System.Type, object> loadedModels;

    #endregion

    #region Methods

    public ScriptableObjectManager()
    {
        loadedModels = new Dictionary<System.Type, object>();

        LoadDataModel();
    }

    /// <summary>
    /// Загрузка хранилища путей к Scriptable Object
    /// </summary>
    private void LoadDataModel()
    {
        dataModel = Resources.Load<ScriptableObjectsPathHandler>("ScriptableObjects/ScriptableObjectsPathHandler");
    }

    /// <summary>
    /// Возвращает ScriptableObject указанного типа
    /// </summary>
    /// <typeparam name="T">Тип ScriptableObject</typeparam>
    /// <returns></returns>
    public T GetData<T>() where T : ScriptableObject
    {
        var modelType = typeof(T);

        //Если не нашли модель в списке загруженных, то загружаем
        if (!IsContains(modelType))
        {
            LoadDataModel<T>();
        }

        T result = loadedModels[modelType] as T;

        return result;
    }

    /// <summary>
    /// Проверяет содержится ли scriptable object указанного типа
    /// </summary>
    /// <param name="type">Тип scriptable object</param>
    /// <returns></returns>
    private bool IsContains(System.Type type)
    {
        return loadedModels.ContainsKey(type);
    }

    /// <summary>
    /// Загружает ScriptableObject указанного типа
    /// </summary>
    /// <typeparam name="T">Тип ScriptableObject</typeparam>
    private void LoadDataModel<T>() where T : ScriptableObject
    {
        var modelType = typeof(T);

        var modelPath = dataModel.GetPath<T>();
        var model = Resources.Load(modelPath, modelType);
        loadedModels.Add(modelType, model);
    }

    #endregion
}
