using System.Linq;
using UnityEngine;
using Xunit;

public class MiniGameTests
{
	static int Count(int sid) => Stock.instance.GetMaterialCount(sid);

	// A finger dragging an NGUI drag-drop item onto a target, through the item's own press/drag/release messages.
	static void Drag(Component item, Component target)
	{
		UICamera.currentTouch = new UICamera.MouseOrTouch { current = item.gameObject, pressed = item.gameObject };
		UICamera.Notify(item.gameObject, "OnPress", true);
		UICamera.Notify(item.gameObject, "OnDragStart", null);
		UICamera.Notify(item.gameObject, "OnDrag", (Vector2)(target.transform.position - item.transform.position));
		UICamera.Notify(item.gameObject, "OnDragEnd", null);
		UICamera.Notify(item.gameObject, "OnPress", false);
		UICamera.currentTouch = null;
		GameHost.Run(0.2f);
	}

	[Fact]
	public void TraderExplainsTradingWhileHeld()
	{
		TradeTests.StartOnTheIsland();
		Assert.True(GameHost.Tap("3186"));
		var window = WindowManager.instance.GetWindow<TraderHelpWindow>();
		Assert.True(WindowManager.instance.IsWindowOpen<TraderHelpWindow>());
		var speech = window.transform.Find("speech").gameObject;
		GameHost.Click("TraderPressStart");
		Assert.True(speech.activeSelf);
		GameHost.Click("TraderPressFinish");
		Assert.False(speech.activeSelf);
	}

	[Fact]
	public void ConundrumWrongItemIsLostRightItemsPassTheLevel()
	{
		TradeTests.StartOnTheIsland();
		var conundrum = GameHost.Units.OfType<Conundrum>().Single();
		int wheat = Count(124), wood = Count(130);
		Assert.True(GameHost.Tap("3480"));
		GameHost.Run(1);
		var window = WindowManager.instance.GetWindow<ConundrumWindow>();
		ConundrumItem Slot(string sid) => window.GetComponentsInChildren<ConundrumItem>().Single(i => i.Sid == sid);
		ConundrumDDItem Piece(string sid) => window.GetComponentsInChildren<ConundrumDDItem>().First(i => i.Sid == sid);

		Drag(Piece("130"), Slot("124"));
		Assert.Equal(wood - 1, Count(130));
		Assert.NotEqual(ConundrumItemState.Correct, Slot("124").State);
		Assert.Equal(0, conundrum.unitLevel);

		Drag(Piece("124"), Slot("124"));
		Drag(Piece("130"), Slot("130"));
		Assert.Equal(1, conundrum.unitLevel);
		GameHost.Run(1.5f);
		Assert.False(WindowManager.instance.IsWindowOpen<ConundrumWindow>());
		Assert.Equal((wheat - 1, wood - 2), (Count(124), Count(130)));

		Assert.Equal(Unit.UnitState.NeedCollect, conundrum.unitState);
	}

	[Fact]
	public void PirateGoldIsExchangedForPearlsThatBuyFromThePirateShop()
	{
		TradeTests.StartOnTheIsland();
		int pearls = Count(3329);
		Assert.True(GameHost.Click("PirateEventButton"));
		Assert.True(WindowManager.instance.IsWindowOpen<PirateExchangeWindow>());
		GameHost.Click("ExchangeButtonClick");
		Assert.Equal(pearls, Count(3329));

		GameHost.Click("CloseWithSound");
		Stock.instance.Add(3336, 3);
		GameHost.Click("PirateEventButton");
		GameHost.Click("ExchangeButtonClick");
		Assert.Equal((0, pearls + 6), (Count(3336), Count(3329)));

		GameHost.Click("ToPirateShop");
		Assert.True(WindowManager.instance.IsWindowOpen<PirateShopWindow>());
		GameHost.Click("BuyThisItem");
		Assert.Equal((pearls + 2, 1), (Count(3329), Count(3338)));
	}

	[Fact]
	public void RatingCompetitionAsksForFacebookLoginAndSendsNoRatingRequest()
	{
		TradeTests.StartOnTheIsland();
		Assert.True(GameHost.Click("openGameRatingWindow"));
		Assert.True(WindowManager.instance.IsWindowOpen<LoginNoticeWindow>());
		Assert.False(WindowManager.instance.IsWindowOpen<PointsWindow>());
		Assert.Empty(TestGame.Requests("rating", "begin").Concat(TestGame.Requests("rating", "findroom")));
	}
}
