/*
 * Dictionary subclass; AsDictionary returns this same instance, not a copy.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
    public Dictionary<TKey, TValue> AsDictionary
    {
        get { return this; }
    }
}
