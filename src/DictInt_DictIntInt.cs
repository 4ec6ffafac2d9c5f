/*
 * Serializable dictionary from int keys to DictInt_Int maps.
 */
using System;

[Serializable]
public class DictInt_DictIntInt : SerializableDictionary<int, DictInt_Int> { }
