/*
 * Wraps a unit data's formula list. The constructor creates the list on the data when it is null,
 * and the wrapper edits that same list in place.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UnitFormulaIndexer : IEnumerable<string>
{
    private List<string> formulaId;

    /// <summary>
    /// Set to true when the indexer pads an empty list.
    /// </summary>
    public bool IsEmpty;


    public UnitFormulaIndexer(UnitData data)
    {
        data.formulaId = data.formulaId ?? new List<string>();
        formulaId = data.formulaId;
    }

    public int Count
    {
        get { return formulaId.Count; }
    }

    /// <summary>
    /// Any read or write first pads an empty list with one empty string, so index 0 always works.
    /// </summary>
    public string this[int i]
    {
        get
        {
            MakeEmptyList();
            return formulaId[i];
        }
        set
        {
            MakeEmptyList();
            formulaId[i] = value;
        }
    }

    private bool IsListEmpty()
    {
        return formulaId.Count == 0;
    }

    private void MakeEmptyList()
    {
        //if formulaId.Count is 0 true
        var makeEmptyListCondition = IsListEmpty();
        if (!makeEmptyListCondition)
            return;

        formulaId.Add(string.Empty);
        IsEmpty = true;
    }

    public void Add(string formulaSid)
    {
        formulaId.Add(formulaSid);
    }

    public void Clear()
    {
        formulaId.Clear();
    }

    public void RemoveAt(int index)
    {
        formulaId.RemoveAt(index);
    }

    /// <summary>
    /// Returns a new list holding each formula string, separate from the wrapped one.
    /// </summary>
    public List<string> Clone()
    {
        return formulaId.Select(item =>(string) item.Clone()).ToList();
    }

    public IEnumerator<string> GetEnumerator()
    {
        return formulaId.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
