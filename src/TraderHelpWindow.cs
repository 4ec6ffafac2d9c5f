using System.Collections;
using UnityEngine;

/// <summary>
/// The trader (sid 3186) explains trading: holding a finger on the trader (TraderClick) shows the
/// explanation in a speech bubble until the finger is lifted.
/// </summary>
public class TraderHelpWindow : Window
{
	private const string TraderSid = "3186";

	[SerializeField] private UILabel titleLabel;
	[SerializeField] private UILabel hintLabel;
	[SerializeField] private UILabel speechLabel;
	[SerializeField] private GameObject speech;

	public override void OpenWindow(int id, Hashtable contentParams = null)
	{
		base.OpenWindow(id, null);
		titleLabel.text = GameData.instance.jsonData["storage"][TraderSid]["title"].ToString();
		hintLabel.text = Lang.localeDictionary["flash:1404809873565"];
		speechLabel.text = Lang.localeDictionary["flash:1490001923500"];
		NGUITools.SetActive(speech, false);
		iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
	}

	public void TraderPressStart()
	{
		NGUITools.SetActive(speech, true);
	}

	public void TraderPressFinish()
	{
		NGUITools.SetActive(speech, false);
	}
}
