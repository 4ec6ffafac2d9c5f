/*
 * During a game, spends one stocked item of its own sid to start the points multiplier in search,
 * then blocks itself until that boost ends. The collider is disabled 0.2 s after the press and
 * re-enabled by the static finish event, whose handler removes itself.
 */
using System.Collections;
using UnityEngine;

public class StarObservatoryBoostItemMultiplyPoints : StarObservatoryWindowBoostsItem
{
	public bool isMultiplyPointsBoost { get; private set; }

	[SerializeField] 
	private StarObservatoryWindowBoostItemFreezeTime freezeTime;

	public void OnMultiplyPointsBoost()
	{
		if (starObservatoryWindow.isGame)
		{
			// With none in stock the press does nothing, not even the particles.
			if (Stock.instance.GetMaterialCount(System.Convert.ToInt32(sid)) == 0) return;

			onBoosterParticles.SetActive(true);

			Stock.instance.Take(System.Convert.ToInt32(sid), 1, null);
			search.StartMultiplyPointsBoost();
			isMultiplyPointsBoost = true;
			QuestManager.instance.CheckAction("search", "busters", "3421", 1);
			StartCoroutine(BoxColliderEnabled());
			Search.OnMultiplyBoostFinished += OnBoostFinished;
		}
		else
		{
			Tip();
		}
	}

	private IEnumerator BoxColliderEnabled()
	{
		yield return new WaitForSeconds(0.2f);
		boxCollider.enabled = false;
		yield return new WaitForSeconds(1f);
		onBoosterParticles.SetActive(false);
	}

	private void OnBoostFinished()
	{
		Search.OnMultiplyBoostFinished -= OnBoostFinished;
		boxCollider.enabled = true;
		isMultiplyPointsBoost = false;
	}
}
