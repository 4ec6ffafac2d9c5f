/*
 * Checks that units added, moved and destroyed through WorldManager all appear in the saved world
 * JSON after MergeUnitData.
 */
using System.Linq;
using SaveManagerNamespace;
using Xunit;

public class WorldTests
{
	[Fact]
	public void UnitsAddedMovedAndRemovedReachTheMergedWorldSave()
	{
		TestGame.StartInWorld();
		var world = WorldManager.instance;
		var bench = GameHost.Units.First(u => u.sid == "306");
		var rock = GameHost.Units.First(u => u.sid == "305");
		// The id is read before DestroyUnit so the removed unit can still be checked against the
		// save.
		int rockId = rock.replace.id;

		var copy = UnityEngine.Object.Instantiate(bench.gameObject).GetComponent<Unit>();
		copy.unitData.x = 20; copy.unitData.z = 20;
		world.AddNewUnit(copy);
		bench.unitData.x = 8;
		world.UpdateUnit("1", bench);
		world.DestroyUnit(rock.replace);
		Assert.True(world.MergeUnitData());

		// The saved scene JSON holds units under world "1", keyed by each unit's replace id.
		var units = LitJson.JsonMapper.ToObject(PrefsManager.GetObj(PrefsTypes.SceneName).ToString())["1"]["units"];
		Assert.Equal("306", units[copy.replace.id.ToString()]["sid"].ToString());
		Assert.Equal("20", units[copy.replace.id.ToString()]["x"].ToString());
		Assert.Equal("8", units[bench.replace.id.ToString()]["x"].ToString());
		Assert.False(units.Keys.Contains(rockId.ToString()));
	}
}
