/*
 * OpenWindow sets the title from the trading port's storage entry, builds the rows, then scales
 * the window in from zero. Initialization adds one row for each port index from 0 below
 * portsAvailable. A port with no saved order passes null data, because TryGetValue leaves data at
 * its default.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// The trading port: one TradingPortItem per port of TradeOrderManager, each with its cargo boxes,
/// ship and state.
/// </summary>
public class TradingPortWindow : Window
{
	[SerializeField] private GameObject portItem;
	[SerializeField] private UILabel titleLabel;

	public override void OpenWindow(int id, Hashtable contentParams = null)
	{
		base.OpenWindow(id, null);
		titleLabel.text = GameData.instance.jsonData["storage"][Sid.TradingPort.ToString()]["title"].ToString();
		Initialization();
		iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
	}

	protected override void Initialization()
	{
		// Clearing first keeps a rebuild from stacking a second set of rows on the old ones.
		ClearObjects();
		var manager = TradeOrderManager.instance;
		for (int portId = 0; portId < manager.portsAvailable; portId++)
		{
			TradePortDataSaves data;
			manager.TradeOrderData.TryGetValue(portId, out data);

			var go = NGUITools.AddChild(grid, portItem);
			objectsToClear.Add(go);
			go.GetComponent<TradingPortItem>().Initialization(portId, data);
		}
		grid.GetComponent<UIGrid>().Reposition();
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		base.CloseWindow(CascadeClose);
		// Rows are cleared again after the base close, so the next open starts empty.
		ClearObjects();
	}
}
