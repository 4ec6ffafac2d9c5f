/*
 * A test buys an energy drink for gems and checks that shop categories and search show their own
 * items. Item finds a shop item by its label, or returns null, so the same lookup tests both
 * presence and absence.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests
{
	static ShopItem Item(string title) => Object.FindObjectsOfType<ShopItem>().FirstOrDefault(i => i.ItemData != null && i.ItemNameLabel.text == title);

	[Fact]
	public void EnergyDrinkIsBoughtToStockForGemsAndCategoriesShowTheirOwnItems()
	{
		TestGame.StartInWorld();
		ConstructionTests.CloseWindows();
		var stock = Stock.instance;
		int gems = stock.GetMaterialCount(27), drinks = stock.GetMaterialCount(30);
		GameHost.Click("openShopNew");
		GameHost.Run(1);
		var item = Item("Energy drink");
		Assert.Null(Item("Bench"));
		Assert.NotNull(item);
		// The button's path is built from the item's parent and name.
		GameHost.Click(item.transform.parent.name + "/" + item.name + "/Button");
		if (Object.FindObjectOfType<ConfirmWindow>() != null) GameHost.Click("ConfirmWindow/OnConfirmClick");
		// One drink costs 2 gems and adds one of material 30 to the stock.
		Assert.Equal(gems - 2, stock.GetMaterialCount(27));
		Assert.Equal(drinks + 1, stock.GetMaterialCount(30));

		var decor = Object.FindObjectsOfType<ChooseItemTypeButton>().First(b => b.ShopItemType == ShopItemType.Decor);
		UICamera.Notify(decor.gameObject, "OnClick", null);
		GameHost.Run(0.5f);
		Assert.NotNull(Item("Bench"));
		Assert.NotNull(Item("Golden statue"));
		// A search for "cow" must bring up the Cow item.
		GameHost.TypeText("ShopWindowNew/search/inputField", "cow");
		GameHost.Click("ShopWindowNew/search/Sub");
		GameHost.Run(0.5f);
		Assert.NotNull(Item("Cow"));
	}
}
