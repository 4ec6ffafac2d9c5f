/*
 * Shows a time-limited offer, either a bulk of sets or a sale of decor items, as pages of up to
 * four items with numbered page buttons. Initialization reads the offer from game data and takes
 * the end time from the archived start plus the duration in hours. It builds one container per
 * page and fills items in the order of the offer's iorder keys. Page changes come from the arrows,
 * the page buttons or the scroll position, and each path keeps openPage, the highlighted button
 * and arrow visibility in step. A coroutine counts the timer down every second and, at zero, asks
 * SalesManager to refresh offers and closes the window.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

[IAP]
public class SalesSetsWindow : Window
{
	public GameObject salesSetsContainer;

	public GameObject salesSetsItem;

	public GameObject salesSetsDecorItem;

	public GameObject pageButtonPrefab;

	public GameObject pageButtonGrid;

	public UICenterOnChild center;

	public GameObject nextButton;

	public GameObject prevButton;

	public UILabel titleLabel;

	public UILabel descriptionLabel;

	public UILabel timerTitleLabel;

	public UILabel timerLabel;

	public SharpScroll sharpScroll;

	public PaginatorScroll paginatorScr;

	private JsonData data;

	/// <summary>
	/// Unix seconds at which the offer ends. leftTime is derived from it, counted down by
	/// UpdateTimer and recomputed by RefreshTime whenever the server time syncs.
	/// </summary>
	private int endTime;

	private int leftTime;

	private int simpleSets;

	private int decorSets;

	private GameObject currentPageButton;

	/// <summary>
	/// Entry i is the button for page i. Entry 0 is pageButtonPrefab itself, which serves as page
	/// one's button; the list is cleared on close.
	/// </summary>
	private List<GameObject> allButtons = new List<GameObject>();

	private List<Transform> containersTransform;

	public int openPage;

	/// <summary>
	/// Width of one page in scroll units, used by UpdatePageNumber to turn a scroll position into a
	/// page index.
	/// </summary>
	private float containerStepX = 800f;

	/// <summary>
	/// Scroll setup is deferred through Invoke only on the first initialization; later ones just
	/// refresh the pages and reset the scroll.
	/// </summary>
	private bool firstTime = true;

	public void Initialization(string setId, string setType)
	{
		// Resets the scroll panel position and clip offset so a reopened window starts on page
		// one.
		grid.transform.parent.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
		grid.GetComponentInParent<UIPanel>().clipOffset = new Vector2(0f, 0f);
		containersTransform = new List<Transform>();
		openPage = 0;
		descriptionLabel.text = Lang.localeDictionary["flash:1393582651596"];
		timerTitleLabel.text = Lang.localeDictionary["flash:1393581955601"];
		titleLabel.text = Lang.localeDictionary["flash:1382952379793"];
		allButtons.Add(pageButtonPrefab);
		if (setType == "bulks")
		{
			data = GameData.instance.jsonData["bulks"][setId];
			// The duration is in hours and is multiplied by 3600 for seconds. A start of 1000 with
			// a duration of 24 gives an end of 87400.
			endTime = SalesManager.Instance._bulksArchive[setId].startTime + int.Parse(data["duration"].ToString()) * 3600;
			leftTime = endTime - UnixTime.instance.GetNowTime();
			timerLabel.text = TimeConverter.timeToDaysWithHours(leftTime);
			grid.GetComponent<UIGrid>().Reposition();
			JsonData items = data["items"];
			JsonData order = data["iorder"];
			simpleSets = items.Count;
			IEnumerator<string> orderEnumerator = order.Keys.GetEnumerator();
			int page = 0;
			int itemIndex = 0;
			// (n + 3) / 4 is n / 4 rounded up: 5 items give 2 pages, 4 give 1 and 0 give none.
			for (; page < (simpleSets + 3) / 4; page++)
			{
				GameObject container = NGUITools.AddChild(grid, salesSetsContainer);
				containersTransform.Add(container.transform);
				objectsToClear.Add(container);
				if (page > 0)
				{
					GameObject pageButton = NGUITools.AddChild(pageButtonGrid, pageButtonPrefab);
					pageButton.name = (page + 1).ToString();
					pageButton.GetComponentInChildren<UILabel>().text = (page + 1).ToString();
					pageButton.GetComponentInChildren<UISprite>().color = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);
					pageButton.transform.localScale = Vector3.one;
					objectsToClear.Add(pageButton);
					allButtons.Add(pageButton);
				}
				for (int j = 0; j < 4 && itemIndex < simpleSets; j++, itemIndex++)
				{
					// Display order follows the keys of iorder; in this branch items supplies only
					// the count.
					orderEnumerator.MoveNext();
					string key = orderEnumerator.Current;
					int sid = int.Parse(key);
					GameObject itemObject = NGUITools.AddChild(container, salesSetsItem);
					itemObject.GetComponent<SalesSetsItem>().Initialization(sid.ToString(), setId);
				}
				container.GetComponent<UIGrid>().Reposition();
			}
		}
		// This is a separate if rather than else-if. A setType other than bulks or sales builds no
		// pages.
		if (setType == "sales")
		{
			descriptionLabel.text = Lang.localeDictionary["flash:1393583201665"];
			data = GameData.instance.jsonData["sales"][setId];
			endTime = SalesManager.Instance._salesArchive[setId].startTime + int.Parse(data["duration"].ToString()) * 3600;
			leftTime = endTime - UnixTime.instance.GetNowTime();
			timerLabel.text = TimeConverter.timeToDaysWithHours(leftTime);
			grid.GetComponent<UIGrid>().Reposition();
			JsonData items = data["items"];
			JsonData order = data["iorder"];
			decorSets = items.Count;
			IEnumerator<string> orderEnumerator = order.Keys.GetEnumerator();
			int page = 0;
			int itemIndex = 0;
			for (; page < (decorSets + 3) / 4; page++)
			{
				GameObject container = NGUITools.AddChild(grid, salesSetsContainer);
				containersTransform.Add(container.transform);
				objectsToClear.Add(container);
				if (page > 0)
				{
					GameObject pageButton = NGUITools.AddChild(pageButtonGrid, pageButtonPrefab);
					pageButton.name = (page + 1).ToString();
					pageButton.GetComponentInChildren<UILabel>().text = (page + 1).ToString();
					pageButton.GetComponentInChildren<UISprite>().color = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);
					pageButton.transform.localScale = Vector3.one;
					objectsToClear.Add(pageButton);
					allButtons.Add(pageButton);
				}
				for (int j = 0; j < 4 && itemIndex < decorSets; j++, itemIndex++)
				{
					orderEnumerator.MoveNext();
					string key = orderEnumerator.Current;
					int sid = int.Parse(key);
					// Unlike the bulk branch, each decor item also reads its count from items
					// using the same key.
					int count = int.Parse(items[key].ToString());
					GameObject itemObject = NGUITools.AddChild(container, salesSetsDecorItem);
					itemObject.GetComponent<SalesSetsDecorItem>().Initialization(sid, count);
				}
				container.GetComponent<UIGrid>().Reposition();
			}
		}
		// Highlights page one with the tan colour and 1.2 scale, the same highlight ScrollToByGo
		// and UpdateButtonColor apply.
		currentPageButton = pageButtonPrefab;
		pageButtonGrid.GetComponent<UIGrid>().Reposition();
		pageButtonPrefab.GetComponentInChildren<UISprite>().color = new Color32(183, 163, 123, byte.MaxValue);
		pageButtonPrefab.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
		grid.GetComponent<UIGrid>().Reposition();
		// Started by name so CloseWindow can stop it by the same name.
		StartCoroutine("UpdateTimer");
		if (firstTime)
		{
			Invoke("InitScroll", 0.01f);
		}
		else
		{
			sharpScroll.UpdatePages();
			sharpScroll.SetToDefault();
		}
		paginatorScr.Initialization(allButtons);
	}

	private void InitScroll()
	{
		firstTime = false;
		sharpScroll.InitializeScroll();
		sharpScroll.UpdatePages();
		sharpScroll.SetToDefault();
	}

	public override void RefreshTime()
	{
		leftTime = endTime - UnixTime.instance.GetNowTime();
	}

	/// <summary>
	/// Decrements locally once per second between server syncs, when RefreshTime recomputes
	/// leftTime. After reaching zero it waits one more second, tells SalesManager to update offers
	/// and closes the window.
	/// </summary>
	private IEnumerator UpdateTimer()
	{
		while (leftTime > 0)
		{
			leftTime--;
			timerLabel.text = TimeConverter.timeToDaysWithHours(leftTime);
			yield return new WaitForSeconds(1f);
		}
		yield return new WaitForSeconds(1f);
		SalesManager.Instance.UpdateOffers();
		CloseWindow();
	}

	public void ScrollNextStep()
	{
		SoundManager.Instance.PlaySingle("ArrowClick");
		// Moves only while a later page exists. Prev is shown after any forward step, and Next
		// hides on the last page.
		if (openPage + 1 < containersTransform.Count)
		{
			ScrollTo(openPage + 1);
		}
		NGUITools.SetActive(prevButton, value: true);
		if (openPage == containersTransform.Count - 1)
		{
			NGUITools.SetActive(nextButton, value: false);
		}
	}

	public void ScrollPrevStep()
	{
		SoundManager.Instance.PlaySingle("ArrowClick");
		if (openPage - 1 >= 0)
		{
			ScrollTo(openPage - 1);
		}
		NGUITools.SetActive(nextButton, value: true);
		if (openPage == 0)
		{
			NGUITools.SetActive(prevButton, value: false);
		}
	}

	public void ScrollTo(int pageNumber)
	{
		openPage = pageNumber;
		UpdateButtonColor(openPage);
		center.CenterOn(containersTransform[openPage]);
	}

	public void ScrollToByGo(GameObject go)
	{
		SoundManager.Instance.PlaySingle("Click");
		if (currentPageButton != null)
		{
			currentPageButton.GetComponentInChildren<UISprite>().color = Color.white;
			currentPageButton.transform.localScale = Vector3.one;
		}
		currentPageButton = go;
		currentPageButton.GetComponentInChildren<UISprite>().color = new Color32(183, 163, 123, byte.MaxValue);
		currentPageButton.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
		// Page buttons carry 1-based names, so a button named 3 opens page index 2.
		int pageIndex = int.Parse(go.name) - 1;
		openPage = pageIndex;
		paginatorScr.UpdateButtonScroll(openPage + 1);
		if (openPage == 0)
		{
			NGUITools.SetActive(prevButton, value: false);
			NGUITools.SetActive(nextButton, value: true);
		}
		else if (openPage == containersTransform.Count - 1)
		{
			NGUITools.SetActive(prevButton, value: true);
			NGUITools.SetActive(nextButton, value: false);
		}
		else
		{
			NGUITools.SetActive(prevButton, value: true);
			NGUITools.SetActive(nextButton, value: true);
		}
		center.CenterOn(containersTransform[openPage]);
	}

	public void UpdatePageNumber(float containerXPosition)
	{
		// The position is divided by the page width, truncated toward zero and made positive,
		// because scrolling forward moves the container to negative x. For example, -1700 / 800 =
		// -2.125 becomes -2 and then page 2.
		openPage = Mathf.Abs((int)(containerXPosition / containerStepX));
		UpdateButtonColor(openPage);
		if (openPage == 0)
		{
			NGUITools.SetActive(prevButton, value: false);
			NGUITools.SetActive(nextButton, value: true);
		}
		else if (openPage == containersTransform.Count - 1)
		{
			NGUITools.SetActive(prevButton, value: true);
			NGUITools.SetActive(nextButton, value: false);
		}
		else
		{
			NGUITools.SetActive(prevButton, value: true);
			NGUITools.SetActive(nextButton, value: true);
		}
	}

	private void UpdateButtonColor(int currentButton)
	{
		// Nothing happens when the page has no button or no button is highlighted yet.
		if (allButtons.Count <= currentButton || !(currentPageButton != null))
		{
			return;
		}
		currentPageButton.GetComponentInChildren<UISprite>().color = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);
		currentPageButton.transform.localScale = Vector3.one;
		currentPageButton = allButtons[currentButton];
		currentPageButton.GetComponentInChildren<UISprite>().color = new Color32(183, 163, 123, byte.MaxValue);
		currentPageButton.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
		// Passes the 1-based number taken from the button name.
		paginatorScr.UpdateButtonScroll(int.Parse(currentPageButton.name));
	}

	public override void OpenWindow(int id, Hashtable contentParams)
	{
		base.OpenWindow(id);
		Initialization(contentParams["saleId"] as string, contentParams["setType"] as string);
		iTween.ScaleFrom(base.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
		// Added on every open and removed in CloseWindow, which keeps one subscription per open
		// window.
		UnixTime.OnServerTimeSync += RefreshTime;
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		base.CloseWindow(CascadeClose);
		// Stops the countdown so a closed window never reaches UpdateOffers and CloseWindow again.
		StopCoroutine("UpdateTimer");
		allButtons.Clear();
		containersTransform.Clear();
		if (base.transform.localScale.x < 1f)
		{
			base.transform.localScale = Vector3.one;
		}
		ClearObjects();
		UnixTime.OnServerTimeSync -= RefreshTime;
	}
}
