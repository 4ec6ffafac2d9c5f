/*
 * A unit that, for its owner, opens the traveling window with its sid and reports purchases to
 * quests; in a friend's world a click gives the guest click instead. SwitchIcon and HideIcon
 * change the icon object only when its active state differs.
 */
using System.Collections;
using UnityEngine;
using LitJson;

public class Travel : Unit {

    JsonData _unitInfo;

    [SerializeField]
    GameObject iconMartinJane;
    
    public void SwitchIcon()
    {
        if (!iconMartinJane.activeSelf)
        {
            iconMartinJane.SetActive(true);
        }
    }

    public void HideIcon()
    {
        if (iconMartinJane.activeSelf)
        {
            iconMartinJane.SetActive(false);
        }
    }

    public override void AfterPurchase()
    {
        // Reports the purchase as a "travel"/"buy" quest action.
        QuestManager.instance.CheckAction("travel", "buy", sid, 1);
    }

    public override void Clicked()
    {
        if (WorldManager.instance.worldState == WorldState.FRIEND_WORLD)
        {
            GuestClicked();
            return;
        }

        base.Clicked();
        OpenWindow();
    }

    public override void OpenWindow()
    {
        // Nothing opens while replace is missing or blocked.
        if(replace != null && !replace.isBlocked)
        {
            System.Collections.Hashtable param = new System.Collections.Hashtable();
            param.Add("sid", sid);
            WindowManager.instance.AddWindowToQueue<TravelingWindow>(
                WindowPriority.Normal, param);
        }
    }

    public override void OnHelp(object param)
    {
        base.OnHelp(param);
        OpenWindow();
    }
}
