/*
 * Switches the help body between the rules and boosters panels, enabling the wanted panel before
 * initializing it.
 */
using UnityEngine;

public class StarObservatoryWindowHelpWindowContent : MonoBehaviour {

    [SerializeField] private StarObservatoryWindowHelpWindowRulesContent rulesContent;
    [SerializeField] private StarObservatoryWindowHelpWindowBoostersContent boostersContent;

    public void OnRulesButton() {
        boostersContent.gameObject.SetActive(false);
        rulesContent.gameObject.SetActive(true);
        rulesContent.Initialize();
    }

    public void OnBoostersButton() {
        // Rule sprites are released before the rules panel is hidden, so only the rules tab holds
        // loaded icons while it is shown.
        UnloadRulesContent();
        rulesContent.gameObject.SetActive(false);
        boostersContent.gameObject.SetActive(true);
        boostersContent.Initialize();
    }

    public void UnloadRulesContent() {
        rulesContent.UnloadItems();
    }

}
