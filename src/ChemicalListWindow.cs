/*
 * Lists the materials that the current laboratory level requires and, on closing, decides whether
 * the laboratory continues or closes as well.
 */
using UnityEngine;

public class ChemicalListWindow : Window
{
	[SerializeField] private UILabel title;
	public UILabel button;
	ChemicalListItem[] _chemicalListItems;

	public override void OpenWindow(int id, System.Collections.Hashtable contentParams = null)
	{
		// contentParams must carry "locale"; "True" selects the button text used when a game is
		// starting.
		string locale = contentParams["locale"].ToString();
		title.text = Lang.localeDictionary["flash:1528898628743"];
		if(locale == true.ToString())
			button.text = Lang.localeDictionary["flash:1528898520206"];
		else
			button.text = Lang.localeDictionary["flash:1382952380298"];

		base.OpenWindow(id, contentParams);

		_chemicalListItems = GetComponentsInChildren<ChemicalListItem>();
		// The JSON entries are read at currentLvl + 1. Each require key fills the next child item
		// in order, so there must be at least as many items as keys.
		var data = GameData.instance.jsonData["storage"]["3583"]["window"][(EventsManager.Instance.ChemicalLaboratorySave.currentLvl +1).ToString()]["require"];

		Debug.Log(EventsManager.Instance.ChemicalLaboratorySave.currentLvl);
		
		int id2 = 0;
		foreach (string key in data.Keys)
		{
			_chemicalListItems[id2].Initialization(int.Parse(key));
			id2++;
		}

	}
	public void OnHelpButton()
	{
		WindowManager.instance.AddWindowToQueue<ChemicalHelpWindow>(WindowPriority.OverOtherWindows, null);
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		base.CloseWindow(CascadeClose);
		
		// Closing the list after a started game hands control to ListClosed; otherwise the
		// laboratory closes too.
		ChemicalLaboratoryWindow win = WindowManager.instance.GetWindow<ChemicalLaboratoryWindow>();
		if(!win.GameHasStarted)
		{
			win.CloseWindow();
		}
		else
		{
			win.ListClosed();
		}	
	}
}
