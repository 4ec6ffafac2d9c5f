/*
 * Holds one lazily created pool of units keyed by id. It counts loaded units against an expected
 * total that callers raise through RegistrateLoadUnits, reports progress after each add, and
 * signals completion once the count is reached.
 */
using System.Collections.Generic;

public class UnitPool
{
	private static UnitPool instance;

	public delegate void unitPoolDelegate();

	public delegate void unitPoolLoadDelegate( float loadPercent );

	public static event unitPoolDelegate OnAllUnitsLoad;

	public static event unitPoolLoadDelegate OnUnitsCheck;
	private int allUnitsCount;
	private int loadedUnitsCount;

	public UnitPool()
	{
		Units = new Dictionary<int, Unit>();
		allUnitsCount = 0;
	}

	public static UnitPool Instance
	{
		get
		{
			if ( instance == null )
				instance = new UnitPool();
			return instance;
		}
	}

	public Dictionary<int, Unit> Units { get; private set; }

	public void RegistrateLoadUnits( int unitsCount )
	{
		allUnitsCount += unitsCount;
	}

	public Unit GetUnit( int id )
	{
		return Units.ContainsKey( id ) ? Units[id] : null;
	}

	public void AddUnit( int id, Unit unit )
	{
		if ( !Units.ContainsKey( id ) )
		{
			Units.Add( id, unit );
			loadedUnitsCount++;
		}
		else allUnitsCount--;

		CheckLoad();
	}

	private void CheckLoad()
	{
		if ( loadedUnitsCount >= allUnitsCount )
		{
			if ( OnAllUnitsLoad != null )
			{
				SceneGameData.instance.AllUnitsLoad();
			}

			UnitsManager.instance.InvokedAllUnitsLoad();
		}
		else if ( OnUnitsCheck != null )
			OnUnitsCheck( ( float ) loadedUnitsCount / allUnitsCount );
	}

	public void AllUnitsLoad()
	{
		OnAllUnitsLoad();
		// Handlers fire only once, and the empty delegate keeps later calls from hitting null.
		OnAllUnitsLoad = () => { };
	}

	public void Remove( int id )
	{
		if ( Units.ContainsKey( id ) )
		{
			Units.Remove( id );
		}
	}

	public Unit GetUnitByReplaceID( int rep_id )
	{
		return Units.ContainsKey( rep_id ) ? Units[rep_id] : null;
	}
}
