/*
 * Serializable dictionary from string keys to string values.
 */
using System;

[Serializable]
public class DictString_String : SerializableDictionary<string, string> { }
