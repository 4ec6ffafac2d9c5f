/*
 * Turns game JSON into a parsed object by handing it to a new instance of an IParsable type.
 * Without explicit data it reads the "dataJSON/game" text asset and parses it only once, caching
 * the result in gameData for later calls. Null is logged and returned when no JSON is available.
 */
using System;
using System.IO;
using CustomLogger;
using GameDataModel;
using LitJson;
using UnityEngine;
using Object = UnityEngine.Object;

public static class ScriptableObjectParser
{
    public static JsonData gameData;


    public static object ParseData<T>(JsonData data = null) where T : IParsable, new()
    {
        if (data == null)
        {
            data = ReloadJson();
            if (data == null)
            {
                DebugLogger.Error(null, "JSON data file not found.");
                return null;
            }
        }

        var instance = new T();
        var parsedData = instance.GetParsedData(data);

        if (parsedData == null)
            DebugLogger.Error(null, "ParsedData from " + typeof(T) + " is null. Check Parser for erros!");

        return parsedData;
    }


    private static JsonData ReloadJson()
    {
        var rawResoucesGameJson = ReadFromResources("dataJSON/game");
        return gameData ?? (gameData = JsonMapper.ToObject(rawResoucesGameJson));
    }


    /// <summary>
    /// Lines are joined without their line breaks before parsing.
    /// </summary>
    private static string ReadFromResources(string path)
    {
        var tAsset = (TextAsset) Resources.Load(path, typeof(TextAsset));
        var bytes = tAsset.bytes;
        var memStrm = new MemoryStream(bytes);
        var streamReader = new StreamReader(memStrm);
        var result = string.Empty;
        while (!streamReader.EndOfStream)
        {
            result += streamReader.ReadLine();
        }

        ((TextReader)streamReader).Close();
        return result;
    }
}
