/*
 * Serializable dictionary from string keys to DictInt_Int maps.
 */
using System;

[Serializable]
public class DictString_DictIntInt : SerializableDictionary<string, DictInt_Int> { }
