using System.Collections.Generic;
using System.Linq;
using SaveManagerNamespace;
using UnityEngine;
using Xunit;

// Job 83, the event pet. Its event ended on the first commit's date (EventsManager.finish): the icon never shows and Pet.Start
// removes a pet placed after it. The pet windows are opened as the event icon opens them (EventsManager.OnOpenFortunaWindow).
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

	static void Press(GameObject button)
	{
		UICamera.Notify(button, "OnClick", null);
		GameHost.Run(0.2f);
	}

	// The food (or toy) rows the window shows; a row whose take button shows can be given.
	static List<PetItem> Rows() => Object.FindObjectOfType<PetFoodWindow>().GetComponentsInChildren<PetItem>().Where(i => i.transform.parent.name == "grid").ToList();

	static List<PetItem> Givable() => Rows().Where(i => i.transform.Find("takeButton").gameObject.activeSelf).ToList();

	static string Title(PetItem item) => item.transform.Find("label").GetComponent<UILabel>().text;

	// The pet the name field gave, carried from where it appears to a free cell and put down with the replace panel's confirm.
	static Pet Place()
	{
		Assert.True(GameHost.StepUntil(() => GameHost.Units.OfType<Pet>().Any(p => p.replace.fromShop), 5));
		var pet = GameHost.Units.OfType<Pet>().Single();
		var island = Island.GetIsland();
		int lift = Mathf.CeilToInt(pet.lengthXwidth.x / 2 + pet.replace.CalculateNewOffset());
		var at = pet.GetComponentInChildren<Collider>().bounds.center;
		GameHost.Hold(at, 0.2f, at + island.transform.TransformPoint(Island.ConvertToUnityDimention(new Vector2(3 + lift, 3 + lift))) - pet.transform.parent.position);
		GameHost.Hold(ConfirmReplacePanel.Instance.confirm.transform.position, 0.1f);
		Assert.False(pet.replace.fromShop);
		return pet;
	}

	// Behind the date check: the test plays while the event runs (its end a day after the server's now), as a player did before
	// the first commit's date; the game's own date and checks are left as they are.
	[Fact]
	public void APetIsChosenNamedFedAndRewardedAndItsCoinsBuyInThePetShop()
	{
		TradeTests.StartOnTheIsland();
		EventsManager.Instance.finish = UnixTime.instance.GetNowTime() + 24 * 3600;
		OpenFromTheEventIcon();
		Assert.True(WindowManager.instance.IsWindowOpen<PetChangeWindow>());
		GameHost.Click("PetChangeWindow/ChangeSex");
		TypeName("Rex");
		GameHost.Click("PetChangeWindow/GetPet");
		var pet = Place();
		Assert.Equal("3645", pet.sid);

		Stock.instance.AddAll(new Dictionary<int, int> { { 3660, 1 }, { 3661, 1 }, { 3665, 1 }, { 3666, 1 } });
		OpenFromTheEventIcon();
		Assert.True(WindowManager.instance.IsWindowOpen<PetFoodWindow>());
		Assert.Equal("Rex", TestGame.Label("dinoName"));
		Assert.Equal("x5", TestGame.Label("rewardCount"));
		var food = Givable();
		Assert.Equal(new[] { "Berries", "Fern" }, food.Select(Title).OrderBy(t => t));
		foreach (var item in food) Press(item.transform.Find("TakeItem").gameObject);
		Assert.Equal((0, 0), (Count(3660), Count(3661)));
		Assert.Equal(80f, PetIndicator.allIndicators.Single(i => i.name == "Hunger").Value);
		var more = Rows(); // all given, the pet asks for more: none of it in stock, so each row offers a search
		Assert.InRange(more.Count, 1, 3);
		Assert.All(more, i => Assert.True(i.transform.Find("searchButton").gameObject.activeSelf));

		GameHost.Click("PetFoodWindow/toys/Trigger");
		Assert.Equal(new[] { "Ball", "Bone" }, Givable().Select(Title).OrderBy(t => t));
		foreach (var item in Givable()) Press(item.transform.Find("TakeItem").gameObject);
		Assert.Equal((0, 0), (Count(3665), Count(3666)));
		Assert.Equal(90f, PetIndicator.allIndicators.Single(i => i.name == "Sad").Value);
		Assert.Equal("x20", TestGame.Label("rewardCount"));
		GameHost.Click("PetFoodWindow/CloseWithSound");

		// The pet's reward comes once a reward interval has passed; a tap collects it.
		Assert.True(GameHost.StepUntil(() => pet.unitState == Unit.UnitState.NeedCollect, 70));
		Assert.True(GameHost.Tap("3645"));
		Assert.Equal(20, Count(3643));

		OpenFromTheEventIcon();
		GameHost.Click("PetFoodWindow/EventShop");
		Assert.True(WindowManager.instance.IsWindowOpen<PetShopWindow>());
		Assert.Equal(9, Object.FindObjectOfType<PetShopWindow>().GetComponentsInChildren<PetShopItem>().Length);
		Assert.Equal("20", TestGame.Label("coinsCount"));
		GameHost.Click("Valuable Item 10/BuyThisItem");
		Assert.Equal((10, 1), (Count(3643), Count(3664)));
		Assert.Equal("10", TestGame.Label("coinsCount"));

		GameHost.Quit();
		var saved = LitJson.JsonMapper.ToObject(PrefsManager.GetObj(PrefsTypes.User).ToString())["PetMaterialData"];
		Assert.Equal(("Rex", "3645"), (saved["name"].ToString(), saved["sid"].ToString()));
	}

	// With the first commit's date in force, a pet named after the event's end is removed as it is made, and the event opens the choice again.
	[Fact]
	public void AnEmptyNameIsRefusedAndAfterTheEventsEndThePetIsRemoved()
	{
		TradeTests.StartOnTheIsland();
		OpenFromTheEventIcon();
		GameHost.Click("PetChangeWindow/GetPet");
		Assert.True(WindowManager.instance.IsWindowOpen<PetChangeWindow>());
		Assert.Equal(0, EventsManager.Instance.petMaterialData.sid);

		TypeName("Rex");
		GameHost.Click("PetChangeWindow/GetPet");
		Assert.True(GameHost.StepUntil(() => EventsManager.Instance.petMaterialData.sid == 3642, 5));
		GameHost.Run(1);
		Assert.Empty(GameHost.Units.OfType<Pet>());
		OpenFromTheEventIcon();
		Assert.True(WindowManager.instance.IsWindowOpen<PetChangeWindow>());
	}
}
