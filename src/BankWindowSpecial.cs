/*
 * Builds the special bank's pack rows from storage entries and shows one currency grid at a time.
 * OpenWindow reads the sale flag from BankWindow, fills both grids and then focuses the currency
 * passed in. The arrow buttons switch the focus, and each switch raises OnFocusUpdateSp with the
 * new currency.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// The special bank: the coin and gem packs laid out one currency at a time, opened from
/// BankWindow with the currency it showed. Packs show their bonus while BankWindow's sale runs.
/// </summary>
[IAPAttribute]
public class BankWindowSpecial : Window
{
	[SerializeField] private GameObject bankItem;
	[SerializeField] private GameObject coinsGrid;
	[SerializeField] private GameObject gemsGrid;
	[SerializeField] private GameObject coinsButton;
	[SerializeField] private GameObject gemsButton;
	[SerializeField] private UILabel windowTitle;

	public bool showBonus { get; private set; }

	public static event Action<bool> OnFocusUpdateSp;

	public override void OpenWindow(int id, Hashtable contentParams)
	{
		base.OpenWindow(id, null);
		// BankWindow must be known to WindowManager, because its isSale decides both the title and
		// showBonus.
		showBonus = WindowManager.instance.GetWindow<BankWindow>().isSale;
		windowTitle.text = Lang.localeDictionary[showBonus ? "flash:1382952380262" : "flash:1382952379979"];
		InitItems();
		// contentParams must hold "currency"; only "gems" opens on gems, and any other value opens
		// on coins.
		Focus(contentParams["currency"].ToString() == "gems");
		iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
	}

	private void InitItems()
	{
		var data = GameData.instance.jsonData["storage"];
		var packs = data.Keys
			.Where(sid => data[sid]["type"].ToString() == "Reals" || data[sid]["type"].ToString() == "Coins")
			.Where(sid => Enum.IsDefined(typeof(BankItemSid), int.Parse(sid)))
			.OrderByDescending(sid => sid);

		foreach (var sid in packs)
		{
			// Reals packs go to the gems grid and every other kept pack goes to the coins grid.
			var grid = data[sid]["type"].ToString() == "Reals" ? gemsGrid : coinsGrid;
			var go = NGUITools.AddChild(grid, bankItem);
			objectsToClear.Add(go);
			go.GetComponent<BankItemSpecial>().Initialize(data[sid], sid);
		}

		coinsGrid.GetComponent<UIGrid>().Reposition();
		gemsGrid.GetComponent<UIGrid>().Reposition();
	}

	public void ShowCoins()
	{
		SoundManager.Instance.PlaySingle("ArrowClick");
		Focus(false);
	}

	public void ShowGems()
	{
		SoundManager.Instance.PlaySingle("ArrowClick");
		Focus(true);
	}

	private void Focus(bool gems)
	{
		// Each currency's button shows while the other grid is visible, so the visible button
		// always switches to the hidden currency.
		NGUITools.SetActive(gemsGrid, gems);
		NGUITools.SetActive(coinsGrid, !gems);
		NGUITools.SetActive(coinsButton, gems);
		NGUITools.SetActive(gemsButton, !gems);
		if (OnFocusUpdateSp != null)
		{
			OnFocusUpdateSp(gems);
		}
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		base.CloseWindow(CascadeClose);
		ClearObjects();
	}
}
