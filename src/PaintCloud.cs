/*
 * Tints the sprite with the palette colour of the unit's zone at full opacity; the component
 * destroys itself in Start.
 */
using UnityEngine;
using System.Collections;
using System;

public class PaintCloud : MonoBehaviour
{
	IslandMarkup islMark;
	Replace replace;
	SpriteRenderer rend;
	void Start () 
	{
		Destroy(this);
	}

	void setColor()
	{
		try
		{
			Vector2 unitPosInGrid = replace.positionInGrid;
			int zoneId = replace.unitIsland.grid[(int)unitPosInGrid.x, (int)unitPosInGrid.y].zoneId;
			
			Color col = islMark.IDColor[zoneId];
			col.a = 1.0f;
			rend.color = col;
		}
		catch(Exception ex)
		{
			Debug.LogError("PaintCloud: "+ex.Message);
		}
		
	}
	IEnumerator mark()
	{
		while (true) 
		{
			setColor();
			yield return null;
		}
	}
}
