using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// For each material sid, the sids of the item packs that sell it.
/// </summary>
public class PurchaseItemsDataModel : ScriptableObject
{
    public List<ItemPacks> items = new List<ItemPacks>();

    /// <summary>
    /// A material without packs gives an empty list.
    /// </summary>
    public List<string> GetItemPacks(string materialSid)
    {
        var item = items.FirstOrDefault(entry => entry.sid == materialSid);
        return item == null ? new List<string>() : new List<string>(item.packs);
    }

    [Serializable]
    public class ItemPacks
    {
        public string sid;
        public List<string> packs = new List<string>();
    }
}
