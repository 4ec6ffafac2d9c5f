/*
 * Plain, non-component singleton that reacts to failed help and travel hints. A travel hint stores
 * a target territory and item, and the item is placed in HelpBuffer only if that territory loads.
 * A failed help request in a treasure world lights the home button.
 */
using UnityEngine;

public class HelpManager {

    public FingerSlideTipController fingerSlideTip;
	
    private static HelpManager _instance;

    private string tempTerrSid;
    private string tempMatSid;

	public static HelpManager Instance
	{
		get
		{
		    if (_instance == null)
		    {
		        _instance = new HelpManager();
		    }

		    return _instance;
		}
	}

    private HelpManager()
    {

    }

    public void Initialize()
    {
        Helper.DoubleHelpEvent += helpHandle;
    }

    /// <summary>
    /// Both events point to the same cleanup. Whichever fires first, a territory load or a window
    /// close, unsubscribes both, so each hint is used once.
    /// </summary>
    public void TravelHelp(string terr_sid, string item_sid)
    {

        Window.OnCloseWindow += handleCloseTravel;
        TravelManager.OnTerritoryLoad += territoryLoad;

        tempTerrSid = terr_sid;
        tempMatSid = item_sid;
    }

    private void territoryLoad(string terr_sid)
    {
        Window.OnCloseWindow -= handleCloseTravel;
        TravelManager.OnTerritoryLoad -= territoryLoad;
        if(terr_sid == tempTerrSid)
        {
            HelpBuffer.Instance.Sid = tempMatSid;
        }
    }

    private void handleCloseTravel(Window wnd, bool CascadeClose)
    {

        Window.OnCloseWindow -= handleCloseTravel;
        TravelManager.OnTerritoryLoad -= territoryLoad;
        HelpBuffer.Instance.Clear();
    }

    private void helpHandle(string sid, bool succeed)
    {

        if (succeed)
            return;

        if (WorldManager.instance.worldState == WorldState.TREASURE_WORLD)
        {

            HelpBuffer.Instance.Sid = sid;
            TopPanelBridge.UIPanel.HomeButtonLightning(true);
            HelpBuffer.Instance.Clear();
        }
    }
}
