/*
 * Food row data: energy added per item and how many are held.
 */
using UnityEngine;

public class TravelingSatietyItemData : TravelingItemDataBase
{
	public TravelingSatietyItemData()
	{

	}

	public int AddFoodEnergyCount { get; set; }
	public int HaveItemCount { get; set; }
}
