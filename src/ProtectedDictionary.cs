using System.Collections.Generic;
using System.Linq;

/// <summary>
/// An int to int dictionary whose values are kept masked in memory.
/// </summary>
public class ProtectedDictionary
{
    private readonly int mask = new System.Random().Next(1, int.MaxValue);
    private readonly Dictionary<int, int> values = new Dictionary<int, int>();

    public int this[int key]
    {
        get { return values[key] ^ mask; }
        set { values[key] = value ^ mask; }
    }

    public IEnumerable<int> Keys
    {
        get { return values.Keys; }
    }

    public void Add(int key, int value)
    {
        values.Add(key, value ^ mask);
    }

    public bool ContainsKey(int key)
    {
        return values.ContainsKey(key);
    }

    /// <summary>
    /// A copy of the entries, masked as stored when masked is true.
    /// </summary>
    public Dictionary<int, int> GetDictionary(bool masked)
    {
        return values.ToDictionary(pair => pair.Key, pair => masked ? pair.Value : pair.Value ^ mask);
    }
}
