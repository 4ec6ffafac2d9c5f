/*
 * Each typed getter looks its key up in dataToSearch through Find. A key that is absent, or whose
 * value prints as an empty string, yields an empty string, zero, or a new empty list or
 * dictionary. Numbers are read by printing the JSON value and passing the text to int.Parse, so a
 * value that is not integer text throws.
 */
using System.Collections.Generic;
using GameDataModel;
using LitJson;

/// <summary>
/// Reads typed fields from one JSON object. A missing, null or empty field gives the type's empty
/// value.
/// </summary>
public class JsonParserHelper
{
    /// <summary>
    /// Nothing here assigns it, and every getter reads it, so it must hold a JSON object before the
    /// first getter call.
    /// </summary>
    protected JsonData dataToSearch;

    public bool isDataValid(JsonData data)
    {
        return data != null && data.ToString() != string.Empty;
    }

    public string GetStringFromJson(string key)
    {
        var data = Find(key);
        return isDataValid(data) ? data.ToString() : string.Empty;
    }

    public int GetIntFromJson(string key)
    {
        var data = Find(key);
        return isDataValid(data) ? int.Parse(data.ToString()) : 0;
    }

    public List<int> GetListIntFromJson(string key)
    {
        var list = new List<int>();
        var data = Find(key);
        if (!isDataValid(data)) return list;
        for (int i = 0; i < data.Count; i++)
            list.Add(int.Parse(data[i].ToString()));
        return list;
    }

    public DictInt_Int GetDictIntFromJson(string key)
    {
        var dict = new DictInt_Int();
        var data = Find(key);
        if (!isDataValid(data)) return dict;
        // Each key must be integer text, and each value is parsed as an int; for example {"5":
        // "2"} gives an entry 5 → 2.
        foreach (var itemKey in data.Keys)
            dict.Add(int.Parse(itemKey), int.Parse(data[itemKey].ToString()));
        return dict;
    }

    public DictString_String GetDictStringFromJson(string key)
    {
        var dict = new DictString_String();
        var data = Find(key);
        if (!isDataValid(data)) return dict;
        foreach (var itemKey in data.Keys)
            dict.Add(itemKey, data[itemKey].ToString());
        return dict;
    }

    /// <summary>
    /// Unlike the other getters, this one skips Find and has no fallback to zero. It reads area.h
    /// and area.w directly.
    /// </summary>
    public Area GetArea()
    {
        return new Area
        {
            H = int.Parse(dataToSearch["area"]["h"].ToString()),
            W = int.Parse(dataToSearch["area"]["w"].ToString()),
        };
    }

    private JsonData Find(string key)
    {
        return dataToSearch.Keys.Contains(key) ? dataToSearch[key] : null;
    }
}
