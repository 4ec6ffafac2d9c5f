/*
 * On press down, shows an energy tooltip built from two localized strings, the first filled with
 * the current energy count and limit. It then restyles the tooltip's sprite and label, and for
 * three one-second ticks appends the remaining time from EnergyManager to the label.
 */
using UnityEngine;
using System.Collections;

public class PressTipOnEnergy : MonoBehaviour {
    [SerializeField]
    private GameObject window;
    private UILabel toolTipLabel;
    private string message;
    private string textTemp;
    private string leftTime;
    private int time;


    void OnPress(bool isDown) {
        if (!isDown)
            return;

        message = Locale.__e("flash:1382952379830", new string[] { Stock.instance.GetMaterialCount(Sid.Energy).ToString(), Stock.instance.energyLimit.ToString() })
            + '\n' + Locale.__e("flash:1382952379831", new string[] { string.Empty });

        ToolTipManager.instance.ShowToolTipMessage(window, gameObject, message,
            Vector2.one, new Vector2(0f, 50f), true, true);
        // Restyles the first UISprite and UILabel found under this object. Label depth 201 over
        // sprite depth 200 keeps the text on top.
        UISprite sprite = GetComponentInChildren<UISprite>();
        sprite.width = 250;
        sprite.height = 100;
        sprite.gameObject.GetComponent<Transform>().localPosition = new Vector3(-20f, -34f, 0f);
        sprite.depth = 200;
        toolTipLabel = GetComponentInChildren<UILabel>();
        toolTipLabel.fontSize = 27;
        toolTipLabel.spacingY = -10;
        toolTipLabel.depth = 201;
        toolTipLabel.gameObject.GetComponent<Transform>().localPosition = new Vector3(0f, -27f, 0f);
        // The base text is saved once, so each tick replaces the time suffix instead of adding to
        // the previous one.
        textTemp = toolTipLabel.text;
        StartCoroutine(onSecondTick());

        
    }

    IEnumerator onSecondTick() {
        for (int i = 0; i < 3; i++) {
            time = EnergyManager.instance.leftTime;
            string minutes = (time / 60).ToString();
            // Minutes are not padded but seconds are: 125 seconds gives "2:05".
            string seconds = time % 60 > 9 ? (time % 60).ToString() : "0" + (time % 60);
            leftTime = minutes + ":" + seconds;
            toolTipLabel.text =  textTemp + leftTime;
            yield return new WaitForSeconds(1.0f);
        }
    }
}
