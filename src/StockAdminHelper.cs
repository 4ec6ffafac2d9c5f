/*
 * Inspector context-menu actions for testing stock. They add or remove ItemsCount of the item with
 * StockItemSid, open the stock window and highlight that item, or log how many are stored.
 */
using UnityEngine;

/// <summary>
/// Stock admin helper.
/// </summary>
[AddComponentMenu("Stock/Stock Admin Helper")]
public class StockAdminHelper: MonoBehaviour
{
	#region Public Members

	public int StockItemSid;
	public int ItemsCount = 1;

	#endregion

	[ContextMenu("Add item to stock")]
	public void AddItemToStock()
	{
		Stock.instance.Add(StockItemSid, ItemsCount);
	}

	[ContextMenu("Remove item from Stock")]
	public void RemoveItemFromStock()
	{
		Stock.instance.RemoveFromStock(StockItemSid, ItemsCount);
	}

	[ContextMenu("Hightlight stock item")]
	public void HightlightStockItem()
	{
		// Queues the window at normal priority, then fetches it at once to highlight the item.
		WindowManager.instance.AddWindowToQueue<StockWindow>(WindowPriority.Normal, null);
		StockWindow stock = WindowManager.instance.GetWindow<StockWindow>();
		stock.Highlight(StockItemSid, true);
	}

	[ContextMenu("Get items count")]
	public void GetItemStockCount()
	{
		Debug.Log("На складе хранится " + Stock.instance.GetMaterialCount(StockItemSid) + " элементов с sid " + StockItemSid);
	}
}
