/*
 * Holds a static backpack level and rebuilds the stock's backpack limit from it. It then copies
 * the result to the open ship window's label and to the scene data.
 */
using LitJson;
using UnityEngine;

public static class BackPack
{
	public static int packLevel;

	public static void UpgradeBackPack()
	{
		++packLevel;
		RefreshCapacity();
	}

	public static void RefreshCapacity()
	{
		Stock.instance.backPackLimit = 25;
		JsonData jsonData = GameData.instance.jsonData["storage"][765.ToString()]["devel"]["req"];
		// Example: level 2 gives 25 plus the "c" values of requirement entries 0 and 1.
		for (int index = 0; index < packLevel; ++index)
			Stock.instance.backPackLimit += int.Parse(jsonData[index]["c"].ToString());
		ShipWindow window = WindowManager.instance.GetWindow<ShipWindow>();
		if (window != null)
			window.shipCapacityLabel.text = Stock.instance.backPackValue + "/" + Stock.instance.backPackLimit;
		SceneGameData.instance.backPackLevel = packLevel;
	}
}
