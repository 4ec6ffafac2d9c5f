/*
 * A tutorial backpack that reports its click on mouse up and removes its collider and any child
 * iTween object. It then opens: it shows the opened sprite, generates rewards from the treasure
 * string stored under sid 303 in game data, and adds them to stock. Finally it spawns bonus
 * visuals at its position and destroys itself six seconds later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialBackPack : MonoBehaviour, ITutorialUnit 
{
	#region ITutorialUnit implementation

	public void MouseDown()
	{

	}

	#region implemented abstract members of ITutorialUnit

	public void MouseUp()
	{
		TutorialController.instance.TutorialUnitClick();
		Destroy(GetComponent<CapsuleCollider>());
		if (GetComponentInChildren<iTween>() != null)
		{
			Destroy(GetComponentInChildren<iTween>().gameObject);
		}
		Collect();
	}

	#endregion

	#endregion

	private string backPackSid = "303";

	public void Collect()
	{
		gameObject.GetComponent<SpriteRenderer>().sprite = TutorialResources.instance.openedBackPack;
		string treasureString = GameData.instance.jsonData["storage"][backPackSid]["treasure"].ToString();
		Dictionary<int, int> dict = new Dictionary<int, int>(Treasures.instance.Generate(treasureString, false, Treasures.TreasureType.SIMPLE));
		Stock.instance.AddAll(dict);
		Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(dict, transform.position, true));
		StartCoroutine(Destroy());
	}

	IEnumerator Destroy()
	{
		yield return new WaitForSeconds(6);
		Destroy(this.gameObject);
	}
}
