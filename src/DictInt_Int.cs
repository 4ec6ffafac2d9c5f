/*
 * Serializable dictionary from int keys to int values.
 */
using System;

[Serializable]
public class DictInt_Int : SerializableDictionary<int, int> { }
