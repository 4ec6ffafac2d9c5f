/*
 * Shows one help rule: text from a locale key and an icon sprite loaded from Resources by path.
 */
using UnityEngine;

public class StarObservatoryWindowHelpWindowRuleItem : MonoBehaviour {

    [SerializeField] private UILabel ruleText;
    [SerializeField] private UI2DSprite icon;
    private Sprite loadedSprite;

    public void Initialize(string locale, string spritePath) {
        ruleText.text = Lang.localeDictionary[locale];
        loadedSprite = Resources.Load<Sprite>(spritePath);
        icon.sprite2D = loadedSprite;
    }

    /// <summary>
    /// Releases the sprite this item loaded and clears the icon's reference to it.
    /// </summary>
    public void UnloadAsset() {
        Resources.UnloadAsset(loadedSprite);
        icon.sprite2D = null;
    }

}
