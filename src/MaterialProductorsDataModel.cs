using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// For each material sid, the sids of the units that produce it.
/// </summary>
public class MaterialProductorsDataModel : ScriptableObject
{
    public List<MaterialProductors> materials = new List<MaterialProductors>();

    public bool ContainsKey(string materialSid)
    {
        return materials.Any(material => material.sid == materialSid);
    }

    /// <summary>
    /// A material without producers gives an empty list.
    /// </summary>
    public List<string> this[string materialSid]
    {
        get
        {
            var material = materials.FirstOrDefault(item => item.sid == materialSid);
            return material == null ? new List<string>() : new List<string>(material.productors);
        }
    }

    [Serializable]
    public class MaterialProductors
    {
        public string sid;
        public List<string> productors = new List<string>();
    }
}
