/*
 * Shows a list of gifted storage items with their counts, sized to how many there are. The gift
 * dictionary arrives under the "gift" key of the open parameters. Claiming closes the window, then
 * either spawns the gifts at once or first shows a warning window. When the warning is shown, the
 * spawning waits for that window's close event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AdminGiftWindow : Window
{

	public UILabel titleLabel;
	public UILabel descriptionLabel;
	public UILabel buttonLabel;
	public UISprite backSprite;
	public UIScrollView scroll;

	public GameObject buyedItem;
	public GameObject giftPrefab;
	Dictionary<int, int> gifts;

	void Start()
	{
		titleLabel.text = Lang.localeDictionary["storage:998:description"];
		descriptionLabel.text = Lang.localeDictionary["flash:1478016348674"];
		buttonLabel.text = Lang.localeDictionary["flash:1382952379737"];
	}

	/// <summary>
	/// Each key is a storage id, used for both the sprite and the title. Each value is the count.
	/// The prefab's child 0 holds the title and child 2 the count.
	/// </summary>
	public void Initialize(Dictionary<int, int> giftsData)
	{
		gifts = giftsData;
		foreach (KeyValuePair<int, int> gift in gifts)
		{
			GameObject go = NGUITools.AddChild(grid, giftPrefab);
			objectsToClear.Add(go);
			UI2DSprite sprite = go.GetComponentInChildren<UI2DSprite>();
			sprite.sprite2D = SpriteManager.instance.GetSprite(gift.Key.ToString());
			SpriteManager.MakeSpritePerfect(sprite, 115, 115);
			UILabel label = go.transform.GetChild(0).GetComponent<UILabel>();
			label.text = GameData.instance.jsonData["storage"][gift.Key.ToString()]["title"].ToString();
			UILabel count = go.transform.GetChild(2).GetComponent<UILabel>();
			count.text = gift.Value.ToString();
		}
		// The background width grows with the gift count: 1 gives 360, 2 gives 470, 3 gives 622,
		// and more than 3 gives 790. With no gifts the width is left as it was.
		switch (gifts.Count)
		{
			case 1:
				{
					backSprite.SetDimensions(360, 346);
					break;
				}
			case 2:
				{
					backSprite.SetDimensions(470, 346);
					break;
				}
			case 3:
				{
					backSprite.SetDimensions(622, 346);
					break;
				}
		}
		if (gifts.Count > 3)
		{
			backSprite.SetDimensions(790, 346);
		}
		StartCoroutine(GridRepos());
	}

	/// <summary>
	/// Layout runs one frame after the children are added. Scrolling is turned on only when there
	/// are more than three gifts.
	/// </summary>
	IEnumerator GridRepos()
	{
		yield return new WaitForEndOfFrame();
		grid.GetComponent<UIGrid>().Reposition();
		grid.GetComponent<UIGrid>().repositionNow = true;
		scroll.ResetPosition();
		yield return new WaitForEndOfFrame();
		if (gifts.Count > 3)
		{
			scroll.enabled = true;
		}
		else
		{
			scroll.enabled = false;
		}
	}

	public override void OpenWindow(int id, Hashtable contentParams)
	{
		base.OpenWindow(id, null);
		if (contentParams.ContainsKey("gift"))
		{
			Initialize(contentParams["gift"] as Dictionary<int, int>);
		}
		iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		base.CloseWindow(CascadeClose);
		if (transform.localScale.x < 1)
		{
			transform.localScale = Vector3.one;
		}
		ClearObjects();
	}

	public void GetBonus()
	{
		SoundManager.Instance.PlaySingle("Click");
		// The handler is subscribed before any warning window opens, so that window's close event
		// can trigger the spawn. The handler removes itself when it runs.
		SimpleWindow.CloseSimpleEvent += StockWarningCallback;
		CloseWindow(false);
		if (CheckWarningWindow())
			WindowManager.instance.helper.OpenSimpleWindow(0, WindowPriority.Normal, null, SimpleWindowType.Gift);
		else
			StockWarningCallback();
	}

	/// <summary>
	/// A warning is needed only in the treasure world, and only when at least one gift is not a
	/// currency.
	/// </summary>
	public bool CheckWarningWindow()
	{
		bool needWarning = false;
		if (WorldManager.instance.worldState == WorldState.TREASURE_WORLD)
		{
			foreach (int id in gifts.Keys)
			{
				if (!Stock.IsCurrency(id))
				{
					needWarning = true;
					break;
				}
			}
		}
		return needWarning;
	}

	public void StockWarningCallback()
	{
		SimpleWindow.CloseSimpleEvent -= StockWarningCallback;
		// The gifts spawn two units above the camera, with z forced to 0.
		Vector3 pos = Camera.main.gameObject.transform.position + new Vector3(0, 2, 0);
		pos.z = 0;
		Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(gifts, pos, true));
	}
}
