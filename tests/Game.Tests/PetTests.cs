using System.Linq;
using UnityEngine;
using Xunit;

// Job 83, the event pet. Its event ended on the first commit's date (EventsManager.finish): the icon never shows and Pet.Start
// removes a pet placed after it, so feeding it and its reward can't be reached. The pet windows are opened as the event icon
// opens them (EventsManager.OnOpenFortunaWindow); the date and the checks stay as they are.
public class PetTests
{
	static int Count(int sid) => Stock.instance.GetMaterialCount(sid);

	static void OpenFromTheEventIcon()
	{
		EventsManager.Instance.OnOpenFortunaWindow();
		GameHost.Run(1);
	}

	// What the player types into the name field, as the window reads it (UIInput.value).
	static void TypeName(string name) => Object.FindObjectsOfType<UIInput>().Single(i => i.GetComponentInParent<PetChangeWindow>()).value = name;

	// The pet shop as the food window's shop button opens it: nine items priced in dino coins, bought with them.
	[Fact]
	public void ThePetShopSellsItsItemsForDinoCoins()
	{
		TradeTests.StartOnTheIsland();
		Stock.instance.Add(3643, 20);
		WindowManager.instance.AddWindowToQueue<PetShopWindow>();
		GameHost.Run(1);
		Assert.Equal(9, Object.FindObjectOfType<PetShopWindow>().GetComponentsInChildren<PetShopItem>().Length);
		Assert.Equal("20", TestGame.Label("coinsCount"));
		GameHost.Click("Valuable Item 10/BuyThisItem");
		Assert.Equal((10, 1), (Count(3643), Count(3664)));
		Assert.Equal("10", TestGame.Label("coinsCount"));
	}

	// With the first commit's date in force, the girl pet named after the event's end is removed as it is made, and the event opens the choice again.
	[Fact]
	public void AnEmptyNameIsRefusedAndAfterTheEventsEndThePetIsRemoved()
	{
		TradeTests.StartOnTheIsland();
		OpenFromTheEventIcon();
		GameHost.Click("PetChangeWindow/GetPet");
		Assert.True(WindowManager.instance.IsWindowOpen<PetChangeWindow>());
		Assert.Equal(0, EventsManager.Instance.petMaterialData.sid);

		GameHost.Click("PetChangeWindow/ChangeSex");
		TypeName("Rex");
		GameHost.Click("PetChangeWindow/GetPet");
		Assert.True(GameHost.StepUntil(() => EventsManager.Instance.petMaterialData.sid == 3645, 5));
		Assert.Equal("Rex", EventsManager.Instance.petMaterialData.name);
		GameHost.Run(1);
		Assert.Empty(GameHost.Units.OfType<Pet>());
		OpenFromTheEventIcon();
		Assert.True(WindowManager.instance.IsWindowOpen<PetChangeWindow>());
	}
}
