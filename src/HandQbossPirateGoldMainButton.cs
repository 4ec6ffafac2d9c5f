/*
 * Confirm button of the panel: Awake sets its localized label three sort orders above the button
 * sprite, and a click calls Action on the parent HandQbossPirateGold.
 */
using UnityEngine;

public class HandQbossPirateGoldMainButton : MonoBehaviour 
{
    public TextMesh text;

    public bool f;

    private void Awake()
    {
        text.text = Lang.localeDictionary["flash:1382952379872"];
        text.GetComponent<Renderer>().sortingLayerName = GetComponent<SpriteRenderer>().sortingLayerName;
        text.GetComponent<Renderer>().sortingOrder = GetComponent<SpriteRenderer>().sortingOrder + 3;
    }

    public void OnMouseUp()
    {
        f = true;
        GetComponentInParent<HandQbossPirateGold>().Action();
    }
}
