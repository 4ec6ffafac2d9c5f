using System.Collections;
using UnityEngine;

/// <summary>
/// How the expedition works, told by the portal's title and description.
/// </summary>
public class TravelingHelpWindow : Window
{
	private const string PortalSid = "3288";

	[SerializeField] private UILabel titleLabel;
	[SerializeField] private UILabel descriptionLabel;

	public override void OpenWindow(int id, Hashtable contentParams = null)
	{
		base.OpenWindow(id, null);
		var portal = GameData.instance.jsonData["storage"][PortalSid];
		titleLabel.text = portal["title"].ToString();
		descriptionLabel.text = portal["description"].ToString();
		iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
	}
}
