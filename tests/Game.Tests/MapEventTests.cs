/*
 * Checks island map events once the world is loaded. A box pays once, a lantern takes material 26
 * and gives it back along with material 29, and an invader is fed two of material 134 by a double
 * tap or by dragging the hand onto it.
 */
using System.Linq;
using Xunit;

public class MapEventTests
{
	static int Count(int sid) => Stock.instance.GetMaterialCount(sid);

	[Fact]
	public void GiftBoxOpensOnceIntoItsTreasureAndLanternPaysForItsOuts()
	{
		TestGame.StartInWorld();
		GameHost.Run(4);
		TestGame.CloseWindows();
		int coins = Count(26);
		// The box pays 20 of material 26 on the first tap; a second tap pays nothing more.
		Assert.True(GameHost.Tap("Box"));
		GameHost.Run(2);
		Assert.Equal(coins + 20, Count(26));
		GameHost.Tap("Box");
		GameHost.Run(1);
		Assert.Equal(coins + 20, Count(26));

		int exp = Count(29);
		coins = Count(26);
		Assert.True(GameHost.Tap("Lantern"));
		GameHost.Run(1);
		// The lantern gives 2 + 1 of material 29, and the 5 of material 26 it takes are paid back.
		Assert.Equal(exp + 2 + 1, Count(29));
		Assert.Equal(coins - 5 + 5, Count(26));
	}

	[Fact]
	public void InvaderIsChasedByADoubleTapWithItsFoodOrAsksForIt()
	{
		TestGame.StartInWorld();
		GameHost.Run(4);
		TestGame.CloseWindows();
		var at = UnityEngine.Object.FindObjectOfType<Invader>().transform.position;
		UnityEngine.Camera.main.transform.position = new UnityEngine.Vector3(at.x, at.y - 4, -6); // as a camera tip on it leaves the view: the finger's ray slants
		// With material 134 emptied, the double tap only logs a line naming 134, and the invader
		// stays.
		Stock.instance.Take(134, Count(134));
		Assert.Contains(TestGame.Logged(() => GameHost.Tap("Invader", 2)), m => m.Contains("134")); // the second tap reaches it, not the hand the first made: it looks for apples to offer
		GameHost.Run(1);
		Assert.Contains(GameHost.Units, u => u is Invader);

		// With two of material 134, the double tap uses both, pays 5 of material 26 and removes
		// the invader whose data id is 30.
		Stock.instance.Add(134, 2);
		int coins = Count(26);
		Assert.True(GameHost.Tap("Invader", 2));
		GameHost.Run(1);
		Assert.Equal(0, Count(134));
		Assert.Equal(coins + 5, Count(26));
		Assert.DoesNotContain(GameHost.Units, u => u is Invader && u.unitData?.id == 30);
		Assert.Empty(TestGame.Logged(() => GameHost.Run(2), UnityEngine.LogType.Exception));
		Assert.Contains(GameHost.Units, u => u is Invader); // it comes back

		// After a restart, a single tap brings up the hand, and dragging it onto the invader pays
		// the same 5.
		TestGame.Restart();
		Assert.True(GameHost.StepUntil(() => GameHost.WorldReady, 60), GameHost.Screen());
		TestGame.CloseWindows();
		Stock.instance.Add(134, 2);
		coins = Count(26);
		Assert.True(GameHost.Tap("Invader"));
		GameHost.Run(0.3f);
		Assert.True(GameHost.Drag("Hand", "Invader")); // the hand feeds it
		Assert.Equal(coins + 5, Count(26));
	}
}
