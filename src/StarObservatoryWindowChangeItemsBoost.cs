/*
 * During a game, spends one stocked item of its sid to change the items in search; it never
 * disables itself.
 */
using System.Collections;
using UnityEngine;

public class StarObservatoryWindowChangeItemsBoost : StarObservatoryWindowBoostsItem
{
	public void OnChangeItemsBoost()
	{
		if (starObservatoryWindow.isGame)
		{
			onBoosterParticles.SetActive(true);
			// Particles start before the stock check, so a press with none in stock still shows
			// them for one second.
			StartCoroutine(StopParticles());
			
			if (Stock.instance.GetMaterialCount(System.Convert.ToInt32(sid)) == 0) return;

			Stock.instance.Take(System.Convert.ToInt32(sid), 1, null);
			search.OnChageItemsBoost();
		}
		else
		{
			Tip();
		}
	}

	private IEnumerator StopParticles()
	{
		yield return new WaitForSeconds(1f);
		onBoosterParticles.SetActive(false);
	}
}
