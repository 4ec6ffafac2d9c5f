using UnityEngine;

/// <summary>
/// One language's texts by key.
/// </summary>
public class LocalesData : ScriptableObject
{
    public SerializableDictionary<string, string> localDict;
}
