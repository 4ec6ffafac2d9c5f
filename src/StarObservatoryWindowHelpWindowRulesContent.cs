/*
 * Loads the three help rules, each with a fixed locale key and a sprite path under
 * BigSprites/StarObservatoryWindow, and unloads all three together.
 */
using UnityEngine;

public class StarObservatoryWindowHelpWindowRulesContent : MonoBehaviour {

    [SerializeField] private StarObservatoryWindowHelpWindowRuleItem firstRule;
    [SerializeField] private StarObservatoryWindowHelpWindowRuleItem secondRule;
    [SerializeField] private StarObservatoryWindowHelpWindowRuleItem thirdRule;

    /// <summary>
    /// Called every time the rules tab is shown, so each call loads the sprites again; UnloadItems
    /// is the matching release.
    /// </summary>
    public void Initialize() {
        firstRule.Initialize("flash:1524669223800", "BigSprites/StarObservatoryWindow/Help2_2");
        secondRule.Initialize("flash:1519832718275", "BigSprites/StarObservatoryWindow/Help2");
        thirdRule.Initialize("flash:1519832794091", "BigSprites/StarObservatoryWindow/Help3_2");
    }

    public void UnloadItems() {
        firstRule.UnloadAsset();
        secondRule.UnloadAsset();
        thirdRule.UnloadAsset();
    }
}
