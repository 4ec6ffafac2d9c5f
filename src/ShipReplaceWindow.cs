/*
 * Dialog for choosing how many units of one item to move between the stock and the ship hold.
 * Initialization splits the count into units kept and units to move, and the move count starts at
 * one. The add and take handlers shift units between the two counts. Replace passes replaceCount
 * to ShipWindow's matching transfer method and closes the dialog. A single unit skips the dialog
 * and transfers at once, and every close asks ShipWindow to return its dragged item.
 */
using System.Collections;
using UnityEngine;

public class ShipReplaceWindow : Window
{
	public ShipWindow shipWindow;
	public UILabel windowTitle;
	public UI2DSprite sprite;
	public UILabel itemTitle;
	public UILabel itemHaveLabel;
	public UILabel itemReplaceLabel;
	public GameObject replaceButton;
	public GameObject arrow;
	private bool toShipHold;
	private int sid;
	private int haveCount;
	private int replaceCount;
	public int count1 = 1;
	public int count10 = 10;

	private void Start()
	{
		shipWindow = WindowManager.instance.GetWindow<ShipWindow>();
	}

	public void Initialization(bool toShipHold, int sid, int count)
	{
		this.toShipHold = toShipHold;
		this.sid = sid;
		// haveCount leaves out the one preselected unit, so haveCount plus replaceCount always
		// equals count.
		haveCount = count - 1;
		replaceCount = 1;
		if (shipWindow == null)
			shipWindow = WindowManager.instance.GetWindow<ShipWindow>();
		if (count == 1)
			Replace();
		else
		{
			sprite.sprite2D = SpriteManager.instance.GetSprite(sid.ToString());
			SpriteManager.MakeSpritePerfect(sprite, 100, 100);
			itemTitle.text = GameData.instance.jsonData["storage"][sid.ToString()]["title"].ToString();
			windowTitle.text = Lang.localeDictionary["flash:1382952379775"];
			itemHaveLabel.text = haveCount.ToString();
			itemReplaceLabel.text = replaceCount.ToString();
			arrow.transform.localEulerAngles = toShipHold ? new Vector3(0.0f, 0.0f, 90.0f) : new Vector3(0.0f, 0.0f, -90f);
		}
	}

	public void AddReplaceCount(int count)
	{
		while (true)
		{
			SoundManager.Instance.PlaySingle("Click");
			if (haveCount >= count)
			{
				// When loading into the hold, the step is cut down to the free backpack places.
				// For example, limit 25, value 20 and replaceCount 3 leave 2 places, so adding 10
				// adds only 2.
				if (toShipHold && Stock.instance.backPackLimit < Stock.instance.backPackValue + replaceCount + count)
				{
					int freePlaces = Stock.instance.backPackLimit - Stock.instance.backPackValue - replaceCount;
					if (freePlaces > 0)
						count = freePlaces;
					else
						return;
				}
				replaceCount += count;
				haveCount -= count;
				itemHaveLabel.text = haveCount.ToString();
				itemReplaceLabel.text = replaceCount.ToString();
			}
			else
			{
				// If fewer units remain than requested, the loop retries with all remaining units
				// and stops when none are left.
				if (haveCount == 0)
					return;
				count = haveCount;
				continue;
			}
			break;
		}
	}

	public void TakeReplaceCount(int count)
	{
		while (true)
		{
			SoundManager.Instance.PlaySingle("Click");
			if (replaceCount > count)
			{
				replaceCount -= count;
				haveCount += count;
				itemHaveLabel.text = haveCount.ToString();
				itemReplaceLabel.text = replaceCount.ToString();
			}
			else
			{
				// replaceCount never drops below one; a larger request is retried as replaceCount
				// - 1.
				if (replaceCount == 1)
					return;
				count = replaceCount - 1;
				continue;
			}
			break;
		}
	}

	public void Replace()
	{
		SoundManager.Instance.PlaySingle("Click");
		if (toShipHold)
			shipWindow.AddToShipHoldFromStock(sid, replaceCount);
		else
			shipWindow.AddToStockFromShipHold(sid, replaceCount);
		CloseWindow();
	}

	public override void OpenWindow(int id, Hashtable contentParams)
	{
		base.OpenWindow(id, null);
		iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
		Initialization((bool) contentParams["toShipHold"], (int) contentParams["sid"], (int) contentParams["count"]);
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		base.CloseWindow(CascadeClose);
		shipWindow.ReturnItem();
		// Restores full scale when the window closes while it is still scaled down, such as during
		// the opening tween.
		if ((double) transform.localScale.x >= 1.0)
			return;
		transform.localScale = Vector3.one;
	}
}
