/*
 * Waits five seconds after start, then queues the territory help window once, storing and saving a
 * flag so later starts exit at once.
 */
using UnityEngine;
using System.Collections;
using PrefsManager = SaveManagerNamespace.PrefsManager;
using PrefsTypes = SaveManagerNamespace.PrefsTypes;

public class TreasureWindowStart : MonoBehaviour
{
	IEnumerator Start()
	{
		int firstStart = (int)PrefsManager.GetObj(PrefsTypes.TreasureFirstTime);

		if (firstStart == 1) yield break;

		yield return new WaitForSeconds(5);

		WindowManager.instance.AddWindowToQueue<TerritoryHelpWindow>(WindowPriority.Low);

		PrefsManager.SetObj(PrefsTypes.TreasureFirstTime, 1);
		PlayerPrefs.Save();
	}
}
