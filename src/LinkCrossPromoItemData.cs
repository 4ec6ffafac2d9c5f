/*
 * Plain data for one cross-promo entry: texts, a task sprite and count, and reward ids with their
 * counts.
 */
using System.Collections.Generic;
using UnityEngine;

public class LinkCrossPromoItemData
{
	public string descFirst;

	public string descSecond;

	public string taskSprite;

	public string taskCount;

	public Dictionary<int, int> rewardNameAndCount;
}
