/*
 * Obstacle row data: a title plus needed and held material counts.
 */
using UnityEngine;

public class TravelingObstacleItemData : TravelingItemDataBase
{
	public TravelingObstacleItemData()
	{

	}

	public string ObstacleTitle { get; set; }
	public int NeedMatCount { get; set; }
	public int HaveMatCount { get; set; }
}
