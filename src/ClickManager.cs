/*
 * Forwards a mouse release to a handler component chosen by the released object's tag; MouseDown
 * does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClickManager : MonoBehaviour {

    public void MouseDown(GameObject unit) {
    }

    public void MouseUp(GameObject unit) {
        // The tag only picks the type; GetComponent runs on this manager's own GameObject, not on
        // unit. Unlisted tags are ignored.
        switch (unit.tag) {
            case "ConfirmReplaceBar":
                GetComponent<ConfirmReplace>().MouseUp();
                break;
            case "Cloud":
                GetComponent<MaterialSample>().MouseUp();
                break;
            case "ConstructConfirm":
                GetComponent<ConstructConfirm>().MouseUp();
                break;
            case "BonusItemResource":
                GetComponent<BonusItemResource>().MouseUp();
                break;
            case "BonusItem":
                GetComponent<BonusItem>().MouseUp();
                break;
        }
    }
}
