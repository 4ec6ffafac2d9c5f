/*
 * Fills the four booster help entries, each from its own fixed locale key. The help content calls
 * Initialize every time the boosters tab is shown.
 */
using UnityEngine;

public class StarObservatoryWindowHelpWindowBoostersContent : MonoBehaviour {

    [SerializeField] private StarObservatoryWindowHelpWindowBoosterItem freezeTimeItem;
    [SerializeField] private StarObservatoryWindowHelpWindowBoosterItem multiplyPointsItem;
    [SerializeField] private StarObservatoryWindowHelpWindowBoosterItem changeItems;
    [SerializeField] private StarObservatoryWindowHelpWindowBoosterItem openMapItem;

    public void Initialize() {
        freezeTimeItem.Initialize("flash:1519832287872");
        multiplyPointsItem.Initialize("flash:1519832303968");
        changeItems.Initialize("flash:1519832812052");
        openMapItem.Initialize("flash:1519832376216");
    }

}
