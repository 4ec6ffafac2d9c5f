/*
 * During a game, spends one stocked item of its sid to start the time freeze in search, showing
 * particles and a fire effect. The button is disabled from 0.2 s after the press until the static
 * finish event, which re-enables it, removes its own handler and hides the fire effect one second
 * later.
 */
using System.Collections;
using UnityEngine;

public class StarObservatoryWindowBoostItemFreezeTime : StarObservatoryWindowBoostsItem
{

	public bool isFreezeBoost { get; private set; }

	[SerializeField] 
	private GameObject spiritFire;
	[SerializeField] 
	private StarObservatoryBoostItemMultiplyPoints multiplyPoints;

	public void OnFreezeTimeBoost()
	{
		if (starObservatoryWindow.isGame)
		{
			if (Stock.instance.GetMaterialCount(System.Convert.ToInt32(sid)) == 0) return;
			
			onBoosterParticles.SetActive(true);
			spiritFire.SetActive(true);
			Stock.instance.Take(System.Convert.ToInt32(sid), 1, null);
			QuestManager.instance.CheckAction("search", "busters", "3420", 1);
			search.StartFreezeBoost();
			isFreezeBoost = true;
			
			StartCoroutine(BoxColliderEnabled());
			Search.OnFreezeTimeBoostFinished += OnBoostFinished;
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
		boxCollider.enabled = true;
		Search.OnFreezeTimeBoostFinished -= OnBoostFinished;
		isFreezeBoost = false;
		// The fire effect outlives the boost by one second.
		StartCoroutine(ParticleStop());
	}

	private IEnumerator ParticleStop()
	{
		yield return new WaitForSeconds(1f);
		spiritFire.SetActive(false);
	}

	
}
