using System.Linq;
using Xunit;
using Object = UnityEngine.Object;

public class WorkerTests
{
	static Resource Forest => Object.FindObjectsOfType<Resource>().First(r => r.sid == "11");

	[Fact]
	public void ChopsAForestForWoodWithEnergy()
	{
		ProductionTests.Ready();
		var forest = Forest;
		int wood = Stock.instance.GetMaterialCount(130), energy = Stock.instance.GetMaterialCount(28);
		GameHost.Tap("#" + forest.unitData.id);
		Assert.True(GameHost.StepUntil(() => Stock.instance.GetMaterialCount(130) == wood + 1, 3), GameHost.Screen());
		Assert.Equal(energy - 1, Stock.instance.GetMaterialCount(28));
		Assert.Equal(2, forest.capacity);
	}

	[Fact]
	public void ChoppingWithoutEnergyGivesNothing()
	{
		ProductionTests.Ready();
		var forest = Forest;
		Stock.instance.SetStockValue(28, 0);
		int wood = Stock.instance.GetMaterialCount(130);
		GameHost.Tap("#" + forest.unitData.id);
		GameHost.Run(1);
		Assert.Equal(wood, Stock.instance.GetMaterialCount(130));
		Assert.Equal(3, forest.capacity);
	}
}
