/*
 * Shows a two-tab help window whose body switches between rules and boosters. Each open resets it
 * to the rules tab, and each close releases the rule sprites.
 */
using UnityEngine;
using System.Collections;

public class StarObservatoryWindowHelpWindow : Window {

    [SerializeField] private UILabel titleLabel;
    [SerializeField] private UILabel rulesButtonLabel;
    [SerializeField] private UILabel boosterButtonLabel;
    [SerializeField] private StarObservatoryWindowHelpWindowContent content;
    [SerializeField] private UIButton rulesButton;
    [SerializeField] private UIButton boostersButton;

    protected override void Initialization() {
        titleLabel.text = Lang.localeDictionary["flash:1382952380254"];
        rulesButtonLabel.text = Lang.localeDictionary["flash:1521197711020"];
        boosterButtonLabel.text = Lang.localeDictionary["flash:1525275859034"];
        OnRulesButton();
    }

    /// <summary>
    /// The chosen tab's button goes to full scale with a grey default colour, while the other
    /// shrinks to 0.9 and turns white; OnBoostersButton does the mirror image.
    /// </summary>
    public void OnRulesButton() {
        content.OnRulesButton();
        rulesButton.transform.localScale = Vector3.one;
        boostersButton.transform.localScale = new Vector3(0.9f,0.9f,0.9f);
        boostersButton.defaultColor = new Color(1, 1, 1);
        rulesButton.defaultColor = new Color(0.8f, 0.8f, 0.8f);
    }

    public void OnBoostersButton() {
        content.OnBoostersButton();
        boostersButton.transform.localScale = Vector3.one;
        rulesButton.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
        rulesButton.defaultColor = new Color(1, 1, 1);
        boostersButton.defaultColor = new Color(0.8f, 0.8f, 0.8f);
    }

    public override void OpenWindow(int id, Hashtable contentParams = null) {
        base.OpenWindow(id, contentParams);
        Initialization();
    }

    /// <summary>
    /// Unloading after the base close frees the rule icons loaded from Resources, even when the
    /// boosters tab was the last one shown.
    /// </summary>
    public override void CloseWindow(bool CascadeClose = false) {
        base.CloseWindow(CascadeClose);
        content.UnloadRulesContent();
    }

}
