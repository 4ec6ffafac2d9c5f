/*
 * Keeps a serialized table from ScriptableObject type name to its Resources path. UpdateObject
 * rescans every .asset file below Assets/Resources/ScriptableObjects on disk and loads each
 * through Resources.Load to learn its type. It stores one entry per type, and GetPath<T> then
 * looks a type up without scanning. The scan reads file-system paths, so it needs that project
 * folder to be present.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CustomLogger;
using GameDataModel;
using LitJson;
using UnityEngine;

/// <summary>
/// Instance of this object should contains all paths of instances contains in "Assets/Resources/ScriptableObjects".
/// </summary>
public class ScriptableObjectsPathHandler : ScriptableObject, IUpdatableScriptableObject
{
    #region Variables

    public ScriptableObjPathHandler[] pathes;
    private const string _mainScriptableObjectsPath = "Assets/Resources/ScriptableObjects";
    /// <summary>
    /// The handler itself and scene configs are left out of the table.
    /// </summary>
    private readonly List<Type> uselessTypes = new List<Type> {typeof(ScriptableObjectsPathHandler), typeof(SceneConfigScriptableObject)};

    #endregion

    #region Methods

    private List<ScriptableObjPathHandler> GetPathes()
    {
        var ret = new List<ScriptableObjPathHandler>();
        var dirInfo = new DirectoryInfo(_mainScriptableObjectsPath);
        var files = dirInfo.GetFiles("*.asset", SearchOption.AllDirectories);

        foreach (var file in files)
        {
            var rightPathForLoad = GetFilePathForResourcesLoad(file.FullName);
            var scriptableObj = Resources.Load(rightPathForLoad, typeof(ScriptableObject));
            var objectType = scriptableObj.GetType();
            if (uselessTypes.Contains(objectType)) continue;
            // Only the first asset of each type is kept; later ones are logged and skipped.
            if (ret.Any(path => Type.GetType(path.typeName) == objectType))
            {
                DebugLogger.Log(this, objectType + " is already exists in Scriptable Object pathes array.");
                continue;
            }

            ret.Add(new ScriptableObjPathHandler
            {
                typeName = objectType.ToString(),
                path = rightPathForLoad
            });
        }

        return ret;
    }

    /// <summary>
    /// Cuts everything up to Assets\Resources\, turns backslashes into slashes and removes
    /// ".asset". For example, C:\P\Assets\Resources\ScriptableObjects\A\B.asset gives
    /// ScriptableObjects/A/B. A path without that marker yields an empty string.
    /// </summary>
    private static string GetFilePathForResourcesLoad(string incorrectPath)
    {
        var firstPath = string.Empty;
        var normalizedPath = incorrectPath.Replace(@"\", "/");
        var index = normalizedPath.IndexOf("Assets/Resources/", System.StringComparison.OrdinalIgnoreCase);

        if (index != -1)
            firstPath = normalizedPath.Substring(index + "Assets/Resources/".Length);

        var addition = firstPath.Replace(@"\", "/");

        return addition.Replace(".asset", string.Empty);
    }

    /// <summary>
    /// Resolves stored names with Type.GetType and returns null when no entry has type T.
    /// </summary>
    public string GetPath<T>() where T : ScriptableObject
    {
        var handler = pathes.FirstOrDefault(pathHandler => Type.GetType(pathHandler.typeName) == typeof(T));
        return handler == null ? null : handler.path;
    }

    /// <summary>
    /// The data argument is ignored; the whole table is replaced.
    /// </summary>
    public void UpdateObject(JsonData data = null)
    {
        pathes = GetPathes().ToArray();
    }

    #endregion
}

[System.Serializable]
public class ScriptableObjPathHandler
{
    #region Variables

    public string typeName;
    public string path;

    #endregion
}
