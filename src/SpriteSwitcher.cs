using UnityEngine;

/// <summary>
/// Swaps a button between two sprite names and sets its enabled state to match.
/// </summary>
public class SpriteSwitcher : MonoBehaviour
    {
        public string EnabledSprite;
        public string DisabledSprite;
        public UIButton Button;
        public UISprite Sprite;

        public void SwitchSprite(bool isEnabled)
        {
            string newSprite = isEnabled ? this.EnabledSprite : this.DisabledSprite;
            this.Button.normalSprite = newSprite;
            this.Button.isEnabled = isEnabled;
        }
    }
