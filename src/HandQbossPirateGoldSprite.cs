/*
 * Icon that passes its sid as text to Helper.ItemDoubleHelp when clicked.
 */
using UnityEngine;

public class HandQbossPirateGoldSprite : MonoBehaviour
{
    public int sid;

    public void OnMouseUp()
    {
        Helper.ItemDoubleHelp(sid.ToString());
    }
}
