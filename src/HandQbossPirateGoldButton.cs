/*
 * Buy button for one required material. Initialize hides the button when stock already covers
 * need; otherwise it reads the material's price entry and shows the cost of the missing amount. A
 * click opens a purchase window when the paying material runs short; otherwise it trades that
 * material for the missing amount and reports back to the panel.
 */
using UnityEngine;
using System.Linq;
using LitJson;

public class HandQbossPirateGoldButton : MonoBehaviour 
{
    public TextMesh price;

    UIButton button;

    public int sid;
    public int count;
    public int need;

    int _price;
    int needSid;

    /// <summary>
    /// The price loop keeps the last entry of storage[sid].price as the paying material and unit
    /// price; e.g. unit price 5, need 10 and count 4 give the text 30.
    /// </summary>
    public void Initialize()
    {        
        price.GetComponent<Renderer>().sortingLayerName = GetComponent<SpriteRenderer>().sortingLayerName;
        price.GetComponent<Renderer>().sortingOrder = GetComponent<SpriteRenderer>().sortingOrder + 3;
       
        count = Stock.instance.GetMaterialCount(sid);

        if (need <= count)
        {
            gameObject.SetActive(false);
            return;
        }
        var pricesList  = GameData.instance.jsonData["storage"][sid.ToString()]["price"];

        var keys = pricesList.Keys;

        foreach (var n in keys)
        {
            _price = int.Parse(pricesList[n].ToString());
            needSid = int.Parse(n);
        }

        price.text = (_price * (need - count)).ToString();
    }
    
    /// <summary>
    /// count is the value captured in Initialize, not a fresh stock read, and the panel is found
    /// two levels up the hierarchy.
    /// </summary>
    public void OnMouseUp()
    {
        if (Stock.instance.GetMaterialCount(needSid) < _price * (need - count))
        {
            WindowManager.instance.helper.OpenPurchaseWindow(needSid, WindowPriority.Normal);
        }
        else
        {
            Stock.instance.Add(sid, need - count);
            Stock.instance.Take(needSid, _price * (need - count), null);

            transform.parent.parent.GetComponent<HandQbossPirateGold>().UpdateElement();
            gameObject.SetActive(false);
        }
    }
}
