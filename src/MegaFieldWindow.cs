/*
 * Lists the seeds that a picked mega-field building can grow. Opening rebuilds one item for each
 * matching storage entry and titles the window after the picked unit's storage entry.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MegaFieldWindow : Window
{
	[SerializeField] private GameObject itemPrefab;
	[SerializeField] private UILabel buildingTitle;

	public MegaFieldWindow()
		: base()
	{
	}

	public override void OpenWindow(int id, Hashtable contentParams = null)
	{
		base.OpenWindow(id, null);
		Initialization();
	}

	// the seeds the mega-field grows: its game data's Etherplant items, each with price and growing time
	protected override void Initialization()
	{
		// Objects from an earlier opening go to ClearObjects before the list is refilled.
		ClearObjects();
		var storageData = GameData.instance.jsonData["storage"];
		buildingTitle.text = storageData[RaycastThrow.Instance.pickedUnit.GetComponent<Unit>().sid]["title"].ToString();

		foreach (var sid in storageData.Keys.Where(key => storageData[key]["type"].ToString() == "Etherplant"
			&& storageData[key]["visible"].ToString() != "0"))
		{
			var item = NGUITools.AddChild(grid, itemPrefab);
			// Each item is named after its storage id and is given this window and that id.
			item.name = sid;
			objectsToClear.Add(item);
			item.GetComponent<MegaFieldItem>().Initialization(this, sid);
		}
		grid.GetComponent<UIGrid>().Reposition();
	}
}
