/*
 * Opens a simple update window keyed by the unit's numeric sid, except for three excluded sids.
 */
using UnityEngine;

public class UnavailableUnit : Unit {
    public UnavailableUnit() {
    }
    public override void OpenWindow() {
        if (sid != "3228" && sid != "3238" && sid != "3186") {
            WindowManager.instance.helper.OpenSimpleWindow (int.Parse (sid), WindowPriority.Normal, null, SimpleWindowType.Update);
        }
    }
}
