/*
 * Checks levels reached by adding material 29, and material 28, which the HUD's energy label
 * shows. It covers the level bonus, refill and window, a jump over several levels, regeneration
 * while away from a moved-back saved "energy" time, and the energy video.
 */
using System.Linq;
using LitJson;
using SaveManagerNamespace;
using Xunit;

public class LevelTests
{
	static int Count(int sid) => Stock.instance.GetMaterialCount(sid);

	[Fact]
	public void LevelUpGivesTheBonusRefillsEnergyAndShowsTheWindow()
	{
		TestGame.StartInWorld();
		TestGame.CloseWindows();
		// Taking 10 of material 28 first lets the later check at 40 show the refill. 19 of
		// material 29 reaches level 2, which adds 100 of material 26 and one of material 27 to the
		// starting 200 and 10.
		Stock.instance.Take(28, 10);
		Stock.instance.Add(29, 19);
		Assert.Equal(2, User.instance.userLevel);
		Assert.Equal(200 + 100, Count(26));
		Assert.Equal(10 + 1, Count(27));
		GameHost.Run(2);
		Assert.Equal(40, Count(28));
		Assert.True(WindowManager.instance.IsWindowOpen<LevelUpWindow>());
		var screen = GameHost.Screen();
		Assert.Contains("LevelUpWindow/levelLabel \"2\"", screen);
		Assert.Contains("LevelUpWindow/rewardGrid/levelUpItem \"100\"", screen);
		Assert.True(GameHost.Click("LevelUpWindow/CloseWithSound"));
		GameHost.Run(2);
		Assert.Equal("2", TestGame.Hud("userLevel"));
		Assert.Equal("40/40", TestGame.Hud("energyLabel"));
	}

	[Fact]
	public void OneLargeExperienceGainRaisesEveryLevelItReaches()
	{
		TestGame.StartInWorld();
		// Adding 120 at once passes levels 2, 3 and 4, each paying its bonus: 100, 150 and 200 on
		// top of 200. It leaves 170 needed for the next level and an energy limit of 50.
		Stock.instance.Add(29, 120);
		Assert.Equal(4, User.instance.userLevel);
		Assert.Equal(170, User.instance.needExp);
		Assert.Equal(200 + 100 + 150 + 200, Count(26));
		Assert.Equal(50, Stock.instance.energyLimit);
	}

	[Fact]
	public void EnergyComesBackOnePer300SecondsWhileAwayUpToTheLimit()
	{
		TestGame.StartInWorld();
		Stock.instance.Take(28, 10);
		GameHost.Quit();
		var user = JsonMapper.ToObject(PrefsManager.GetObj(PrefsTypes.User).ToString());
		// Moves the saved "energy" time back by three 300-second periods plus 10 seconds, so the
		// next start must give three back over the 25 left.
		user["energy"] = int.Parse(user["energy"].ToString()) - 3 * 300 - 10;
		PrefsManager.SetObj(PrefsTypes.User, user.ToJson());
		// PlayerPrefs.Save writes the edited user before GameHost.Start reads it.
		UnityEngine.PlayerPrefs.Save();

		GameHost.Start();
		Assert.True(GameHost.StepUntil(() => GameHost.WorldReady, 60));
		GameHost.Run(3);
		Assert.Equal(25 + 3, Count(28));
		Assert.InRange(EnergyManager.instance.leftTime, 296, 300);
	}

	[Fact]
	public void TheEnergyVideoGivesItsEnergyAndThenWaitsItsHour()
	{
		TestGame.StartInWorld();
		TestGame.CloseWindows();
		Stock.instance.Take(28, 20);
		Assert.True(GameHost.Click("openEnergyPurchase"));
		// The ad pays 10 of material 28 without touching material 27, and the item then swaps its
		// ad button for the waiting one.
		var ad = UnityEngine.Object.FindObjectsOfType<PurchaseItem>().First(p => p.transform.Find("titleLabel").GetComponent<UILabel>().text == "Energy video");
		UICamera.Notify(ad.transform.Find("ShowAdsButtonClick").gameObject, "OnClick", null);
		GameHost.Run(1);
		Assert.Equal(15 + 10, Count(28));
		Assert.Equal(10, Count(27));
		Assert.False(ad.transform.Find("adsButton").gameObject.activeSelf);
		Assert.True(ad.transform.Find("adsButtonWait").gameObject.activeSelf);
	}
}
