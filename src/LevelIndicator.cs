/*
 * Marks which of the three laboratory levels is current. Every marker is first reset to white with
 * levelSprite's name. The current level's marker then gets the tint and currentLevelSprite's name.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelIndicator : MonoBehaviour 
{
	[SerializeField] private GameObject Lvl1Sprite;
	[SerializeField] private GameObject Lvl2Sprite;
	[SerializeField] private GameObject Lvl3Sprite;
	[SerializeField] private Color tint;
	[SerializeField] private Texture levelSprite;
	[SerializeField] private Texture currentLevelSprite;

	private int currentLevel;

	public void Initialization()
	{
		currentLevel = EventsManager.Instance.ChemicalLaboratorySave.currentLvl;

		Lvl1Sprite.GetComponent<UISprite>().color = Color.white;
		Lvl2Sprite.GetComponent<UISprite>().color = Color.white;
		Lvl3Sprite.GetComponent<UISprite>().color = Color.white;

		// The textures only supply names, and UISprite looks those names up as sprites.
		Lvl1Sprite.GetComponent<UISprite>().spriteName = levelSprite.name;
		Lvl2Sprite.GetComponent<UISprite>().spriteName = levelSprite.name;
		Lvl3Sprite.GetComponent<UISprite>().spriteName = levelSprite.name;

		// A level outside 0..2, such as 3 after the event ends, leaves all markers plain.
		switch (currentLevel)
		{
			case 0:

			Lvl1Sprite.GetComponent<UISprite>().color = tint;
			Lvl1Sprite.GetComponent<UISprite>().spriteName = currentLevelSprite.name;
			break;

			case 1:
			Lvl2Sprite.GetComponent<UISprite>().color = tint;
			Lvl2Sprite.GetComponent<UISprite>().spriteName = currentLevelSprite.name;
			break;

			case 2:
			Lvl3Sprite.GetComponent<UISprite>().color = tint;
			Lvl3Sprite.GetComponent<UISprite>().spriteName = currentLevelSprite.name;
			break;
		}
	}
}
