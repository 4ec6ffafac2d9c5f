/*
 * Shows one territory in a friend's territory list. The entry matching the loaded level gets a
 * tick, and a press shows a tooltip while the main camera controller is switched around the press.
 * A click asks the server for the friend's data in that territory. CheckIfOpen must be called with
 * the friend's territory JSON before clicks do anything, since isOpen starts false.
 */
using System.Collections;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FriendTerritoryScrollItem : MonoBehaviour
{
	[SerializeField]
	private string territoryId;

	public UISprite sprite;

	public GameObject tick;

	private bool isOpen;

	private void Start()
	{
		// The comparison is against the loaded level's name, so territoryId must equal a scene
		// name for the tick to show.
		if (territoryId == Application.loadedLevelName)
		{
			NGUITools.SetActive(tick, true);
		}
		else
		{
			NGUITools.SetActive(tick, false);
		}
	}

	private void OnPress(bool isDown)
	{
		if (isDown)
		{
			ToolTipManager.instance.showTime = 60f;
			// The tooltip anchors to this object's grandparent and stays up to 60 seconds.
			ToolTipManager.instance.ShowToolTipBySidAutoTitle(base.transform.parent.parent.gameObject, base.gameObject, territoryId, Vector2.one, new Vector2(-20f, 50f));
			MainCameraController.instance.EnableDisableCamera(true);
		}
		else
		{
			MainCameraController.instance.EnableDisableCamera(false);
		}
	}

	private void OnClick()
	{
		// Clicking the territory that is already loaded does nothing.
		if (isOpen && territoryId != SceneManager.GetActiveScene().name)
		{
			SocialNetworking.NextRequest method = SocialNetworking.instance.LoadFriendDataWebRequest;
			Hashtable requestParams = new Hashtable
			{
				{ "friendId", FriendData.instance.friendId },
				{ "worldId", territoryId }
			};
			// LoadFriendDataWebRequest is passed as the follow-up request, along with friendId and
			// worldId.
			SocialNetworking.instance.UpdateStockWebRequest(method, requestParams);
		}
	}

	public void CheckIfOpen(JsonData territories)
	{
		if (territories.Keys.Contains(territoryId))
		{
			isOpen = true;
			// Open territories are drawn at full alpha, and closed ones at alpha 125 of 255.
			sprite.color = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);
		}
		else
		{
			isOpen = false;
			sprite.color = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, 125);
		}
	}
}
