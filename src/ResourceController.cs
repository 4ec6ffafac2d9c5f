/*
 * Keeps a registry of resource units that are open on the map, grouped by their numeric sid,
 * behind a scene singleton found on first access. Units are added and removed one at a time, and
 * an empty group is dropped, so an existing key normally holds at least one unit. Lookups answer
 * whether a resource matches an open unit through its replace id, or return the best open unit of
 * a sid after sorting. A click on a resource can be broadcast to subscribers through an event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CustomLogger;
using SearchUnit;
using UnityEngine;

public class ResourceController : MonoBehaviour {
    private static ResourceController _instance;

    /// <summary>
    /// Looks the controller up in the scene only while the cached reference is null, so a destroyed
    /// instance is searched for again.
    /// </summary>
    public static ResourceController instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<ResourceController>();
            }
            return _instance;
        }
    }
    
    private readonly Dictionary<int, System.Collections.Generic.List<Unit>> _openMapResources =
            new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<Unit>>();

    /// <summary>
    /// Returns the live dictionary, not a copy, so changes made by callers affect the registry.
    /// </summary>
    public Dictionary<int, List<Unit>> GetOpenMapResources() {
        return _openMapResources;
    }

    public event EventHandler<UserClickResourceEventArgs> UserClickResource;

    public void InvokeClickResourceEvent(Resource resource) {
        var handler = UserClickResource;
        if (handler != null) {
            var args = new UserClickResourceEventArgs {
                resource = resource
            };
            handler(this, args);
        }
    }

    /// <summary>
    /// A non-numeric sid yields false. Any exception during the lookup is logged and also yields
    /// false.
    /// </summary>
    public bool IsResourceOpen(Resource resource) {
        var res = false;
        int id;
        if (!int.TryParse(resource.sid, out id)) {
            return res;
        }
        try {
            if (_openMapResources.ContainsKey(id) && _openMapResources[id].Any(unit => unit.replace.id == resource.replace.id)) {
                res = true;
            }
        } catch (Exception ex) {
            DebugLogger.Log(this, "Ошибка в поиске ресурсов!", LogColor.red);
            DebugLogger.Log(this, ex, LogColor.bold);
        }
        return res;
    }

    /// <summary>
    /// Sorts the stored list in place with SearchUnitModule.CompareResourceHelp and returns its
    /// first unit, or null when the sid has no entry or an empty list.
    /// </summary>
    public Unit GetOpenResource(int sid) {
        if (!_openMapResources.ContainsKey(sid)) {
            return null;
        }
        var units = _openMapResources[sid];
        units.Sort(SearchUnitModule.CompareResourceHelp);
        Unit res = null;
        if (units.Count > 0) {
            res = units[0];
        }
        return res;
    }

    /// <summary>
    /// Units with a non-numeric sid are ignored, and a unit already in its group is not added
    /// twice.
    /// </summary>
    public void AddOpenResource(Unit unit) {
        int id;
        if (!int.TryParse(unit.sid, out id)) {
            return;
        }
        if (_openMapResources.ContainsKey(id)) {
            if (!_openMapResources[id].Contains(unit)) {
                _openMapResources[id].Add(unit);
            }
        } else {
            var newList = new List<Unit> { unit };
            _openMapResources.Add(id, newList);
        }
    }

    /// <summary>
    /// Removing the last unit of a sid removes the key too, so ContainsKey shows that some unit of
    /// that sid is open.
    /// </summary>
    public void RemoveOpenResource(Unit unit) {
        int id;
        if (!int.TryParse(unit.sid, out id)) {
            return;
        }
        if (!_openMapResources.ContainsKey(id)) {
            return;
        }
        var items = _openMapResources[id];
        items.Remove(unit);
        if (items.Count == 0) {
            _openMapResources.Remove(id);
        }
    }
}

public class UserClickResourceEventArgs : EventArgs {
    public Resource resource { get; set; }
}
