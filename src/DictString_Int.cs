/*
 * Serializable dictionary from string keys to int values.
 */
using System;

[Serializable]
public class DictString_Int : SerializableDictionary<string, int> { }
