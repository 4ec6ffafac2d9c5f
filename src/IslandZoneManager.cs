/*
 * Looks up serialized zone entries by string sid or map id, and falls back to one lazily created
 * default entry when no sid matches. It passes zone moves and highlighter setup on to each entry's
 * trigger and view. Every lookup scans the array in order, so where sids or map ids repeat, the
 * first match wins.
 */
using System.Collections.Generic;
using System.Linq;
using CustomLogger;
using UnityEngine;

[System.Serializable]
public class IslandZoneManager
{
	[SerializeField]
	ZoneStructure[] zoneStructure;

	private ZoneStructure _defaulZone;
	public ZoneStructure defaultZone
	{
		get
		{
			// Created on the first read and then reused, so every miss returns the same shared
			// instance.
			if ( _defaulZone == null ) _defaulZone = new ZoneStructure();
			return _defaulZone;
		}
	}

	public int GetCount()
	{
		return zoneStructure.Length;
	}

	public float GetZoneOffsetZ( int zoneID )
	{
		ZoneStructure zs = GetZoneStructure( zoneID.ToString() );
		float value = (zs == null) ? defaultZone.zoneOffsetZ : zs.zoneOffsetZ;
		return value;
	}

	public bool ContainsZoneId( string zoneSid )
	{
		return zoneStructure.Any( t => t.zoneSid == zoneSid );
	}

	public List<string> GetMapId( string zoneSid )
	{
		var list = new List<string>();
		foreach ( var zoneStruct in zoneStructure.Where( zoneStruct => zoneStruct.zoneSid == zoneSid ) )
		{
			list.Add( zoneStruct.mapId );
		}
		// Returns null rather than an empty list when no entry has this sid.
		return list.Count > 0 ? list : null;
	}

	public string GetZoneSid( string mapId )
	{
		foreach ( var zoneStruct in zoneStructure.Where( zoneStruct => zoneStruct.mapId == mapId ) )
		{
			return zoneStruct.zoneSid;
		}
		// The first matching entry wins, and an unknown map id yields "0".
		return "0";
	}

	public ZoneStructure GetZoneStructure( string zoneId )
	{
		foreach ( ZoneStructure s in zoneStructure.Select( zoneStruct => new { zoneStruct, currentZoneId = zoneStruct.zoneSid } ).Where( a => a.currentZoneId == zoneId ).Select( a => a.zoneStruct ) )
		{
			return s;
		}

		// Never null: a sid with no entry gets the shared default entry.
		return defaultZone;
	}

	public void MoveToZone( string zoneId )
	{
		// Unknown sids stop here, so the default entry's trigger is never used to move the view.
		if ( !ContainsZoneId( zoneId ) ) return;

		ZoneStructure zoneStruct = GetZoneStructure( zoneId );

		if ( zoneStruct != null )
		{

			var trigger = zoneStruct.islandZoneTrigger;
			if ( trigger != null )
			{
				trigger.MoveToZone();
			}
			else
			{
				DebugLogger.Log( this, "Zone DONT contains island trigger " + zoneId, LogColor.violet );
			}
			return;
		}

		DebugLogger.Log( this, "Zone structure DONT contains zone " + zoneId, LogColor.violet );
	}

	public int GetNearestZoneSid()
	{
		// Uses the first serialized entry's sid. An empty array gives 0, and int.Parse throws
		// FormatException on a non-numeric sid.
		return zoneStructure.Length > 0 ? int.Parse( zoneStructure[0].zoneSid ) : 0;
	}

	public void InitHighlighters()
	{
		foreach ( ZoneStructure zs in zoneStructure )
		{
			CSHighlighterController hc = zs.ZoneView;
			if(hc == null)continue;
			int sid = int.Parse( zs.zoneSid );
			hc.InitHighlighter( sid );
		}
	}

	[System.Serializable]
	public class ZoneStructure
	{
		public TerrainType terrainType;
		public IslandZoneTrigger islandZoneTrigger;
		public float zoneOffsetZ;
		public string zoneSid;
		public string mapId;
		public CSHighlighterController ZoneView;
	}
}
