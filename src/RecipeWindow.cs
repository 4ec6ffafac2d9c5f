/*
 * Displays one crafting recipe from the game data and lets the player start its production.
 * OpenWindow passes the recipe id to Initialization. Initialization routes worker and
 * worker-energy entries to their own panels and builds one ProductionItemRecipe row per other
 * ingredient, coloured by whether stock holds enough. Every required amount goes into need, which
 * CheckButtonState tests against stock to show or hide the produce button. While open, the window
 * listens to stock and worker change events to refresh its labels and button; CloseWindow
 * unsubscribes and destroys the rows. Create hands the recipe id to an open ProductionWindow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class RecipeWindow : Window
{
	[SerializeField]
	private GameObject productionItemPrefab;

	[SerializeField]
	private GameObject worker;

	[SerializeField]
	private GameObject worker_energy;

	[SerializeField]
	private GameObject workerOutline;

	[SerializeField]
	private GameObject cookieOutline;

	[SerializeField]
	private GameObject productButton;

	[SerializeField]
	private UISprite mainBackground;

	[SerializeField]
	private UISprite recipeBackground;

	[SerializeField]
	private UITable table;

	[SerializeField]
	private UILabel workerNeedLabel;

	[SerializeField]
	private UILabel worker_energyNeedLabel;

	[SerializeField]
	private UILabel productLabelButton;

	[SerializeField]
	private UILabel titleLabel;

	[SerializeField]
	private UIFont whiteFont;

	[SerializeField]
	private UIFont redFont;

	/// <summary>
	/// Maps each ingredient sid to its required count, worker and energy entries included. It is
	/// the full requirement that CheckButtonState passes to Stock.
	/// </summary>
	private Dictionary<int, int> need;

	/// <summary>
	/// Holds only the visible ingredient rows, keyed by sid; worker entries get no row.
	/// </summary>
	private Dictionary<int, ProductionItemRecipe> productItems;

	private string fId;

	/// <summary>
	/// The worker kind this recipe asks for. IsWorkersMaterial sets it, and the sprite, the label
	/// and the purchase target all use it.
	/// </summary>
	private int _workerSid;

	private int needWorkersEnergy;

	private int needWorkers;

	/// <summary>
	/// Becomes true when any ingredient is a worker or worker energy, which selects the taller
	/// layout in ChangeWindow.
	/// </summary>
	private bool needAdditionalPanel;

	private bool enoughToProduct;

	/// <summary>
	/// When false, the produce button stays hidden even if every material is present.
	/// </summary>
	private bool needButton;

	private void Initialization(string fId, bool needButton = true)
	{
		this.fId = fId;
		this.needButton = needButton;
		JsonData recipeData = GameData.instance.jsonData["crafting"][fId];
		string outSid = recipeData["out"].ToString();
		titleLabel.text = GameData.instance.jsonData["storage"][outSid]["title"].ToString();
		productLabelButton.text = Lang.localeDictionary["flash:1382952380036"];
		needAdditionalPanel = false;
		productItems = new Dictionary<int, ProductionItemRecipe>();
		ClearObjects();
		JsonData items = recipeData["items"];
		NGUITools.SetActive(worker, value: false);
		NGUITools.SetActive(worker_energy, value: false);
		NGUITools.SetActive(workerOutline, value: false);
		NGUITools.SetActive(cookieOutline, value: false);
		// Ends up as the plus sprite of the last row built and is hidden after the loop, so no
		// plus sign trails the final ingredient.
		GameObject plusSpriteObject = null;
		// Starts at the total key count and drops by one for each worker entry, leaving the number
		// of visible rows. For example, four keys with one worker entry give 3, which ChangeWindow
		// turns into widths 560 and 480.
		int itemsCount = items.Keys.Count;
		need = new Dictionary<int, int>();
		foreach (string key in items.Keys)
		{
			int sid = int.Parse(key);
			int count = int.Parse(items[key].ToString());
			// Worker entries are still added to need, so the produce check covers them even though
			// they get no row.
			if (IsWorkersMaterial(sid, count, items.Keys.Count))
			{
				need.Add(sid, count);
				itemsCount--;
				continue;
			}
			GameObject itemObject = NGUITools.AddChild(grid, productionItemPrefab);
			objectsToClear.Add(itemObject);
			ProductionItemRecipe item = itemObject.GetComponent<ProductionItemRecipe>();
			productItems.Add(sid, item);
			// Only ingredients with a price entry can be bought; the first element of that price
			// is passed to the row.
			bool hasPrice = GameData.instance.jsonData["storage"][sid.ToString()].Keys.Contains("price");
			if (hasPrice)
			{
				item.Initialization(sid, count, int.Parse(GameData.instance.jsonData["storage"][sid.ToString()]["price"][0].ToString()));
			}
			else
			{
				item.Initialization(sid, count);
			}
			plusSpriteObject = item.plusSprite.gameObject;
			if (Stock.instance.CheckMaterial(sid, count))
			{
				item.haveNeedCountLabel.color = Color.white;
				item.haveNeedCountLabel.effectColor = new Color32(99, 54, 0, byte.MaxValue);
				NGUITools.SetActive(item.buyButton, value: false);
				NGUITools.SetActive(item.buyButton2, value: false);
				NGUITools.SetActive(item.backSprite.gameObject, value: false);
			}
			else
			{
				item.haveNeedCountLabel.color = new Color32(236, 82, 62, byte.MaxValue);
				item.haveNeedCountLabel.effectColor = new Color32(96, 58, 0, byte.MaxValue);
				item.backSprite.color = new Color32(213, 97, 56, 178);
				NGUITools.SetActive(item.backSprite.gameObject, value: true);
				if (hasPrice)
				{
					// The Energy sid uses the second buy-button variant; every other priced
					// ingredient uses the first.
					NGUITools.SetActive((sid != Sid.Energy) ? item.buyButton : item.buyButton2, value: true);
				}
			}
			// Shows held over needed; with 3 in stock and 5 required the label reads 3/5.
			item.haveNeedCountLabel.text = Stock.instance.GetMaterialCount(sid) + "/" + count;
			item.titleLabel.GetComponent<UILabel>().text = GameData.instance.jsonData["storage"][sid.ToString()]["title"].ToString();
			need.Add(sid, count);
		}
		NGUITools.SetActive(plusSpriteObject, value: false);
		ChangeWindow(needAdditionalPanel, itemsCount);
		StartCoroutine(GridReposition());
		CheckButtonState();
	}

	/// <summary>
	/// Waits until the end of the frame so the rows added this frame are in place before the grid
	/// and table lay them out.
	/// </summary>
	public override IEnumerator GridReposition()
	{
		yield return new WaitForEndOfFrame();
		base.transform.localScale = Vector3.one;
		grid.GetComponent<UIGrid>().Reposition();
		table.Reposition();
	}

	public void EventExecutor_CheckButtonState(object sender, EventArgs e)
	{
		CheckButtonState();
	}

	public void CheckButtonState()
	{
		enoughToProduct = Stock.instance.CheckMaterial(need, true);
		if (enoughToProduct && needButton)
		{
			NGUITools.SetActive(productButton, value: true);
		}
		else
		{
			NGUITools.SetActive(productButton, value: false);
		}
	}

	public void Create()
	{
		SoundManager.Instance.PlaySingle("Click");
		ProductionWindow window = WindowManager.instance.GetWindow<ProductionWindow>();
		if ((bool)window)
		{
			window.Product(fId);
			CloseWindow();
		}
	}

	public void OpenPurchaseWindowByGO(GameObject go)
	{
		// A button named Worker targets the recipe's current worker sid; any other button uses sid
		// 150.
		int sid = (!(go.name == "Worker")) ? 150 : _workerSid;
		// The label font doubles as state. UpdateWorkerLabel and UpdateCookiesLabel set the red
		// font when the player is short, and then a click opens the purchase window; with the
		// white font the click only shows a tooltip.
		if (go.GetComponentInChildren<UILabel>().bitmapFont != whiteFont)
		{
			WindowManager.instance.helper.OpenPurchaseWindow(sid, WindowPriority.OverOtherWindows);
			return;
		}
		ToolTipManager.instance.ShowToolTipBySidAutoTitle(base.gameObject, go, sid.ToString(), new Vector3(0.7f, 1f, 1f), new Vector3(0f, 50f, 0f));
	}

	private void Mworkers_changeWorkers(object sender, EventArgs e)
	{
		UpdateLabelsAndButton();
	}

	/// <summary>
	/// Returns true only for the energy sid or a sid that CheckForWorker accepts, recording the
	/// needed count and showing that panel. A recipe with a single ingredient never takes this
	/// path, so a lone worker or energy entry appears as a normal row.
	/// </summary>
	private bool IsWorkersMaterial(int sid, int count, int KeysCount)
	{
		GameObject go;
		if (KeysCount <= 1)
		{
			return false;
		}
		if (sid == WorkersModel.WorkerEnergy)
		{
			needWorkersEnergy = count;
			go = worker_energy;
		}
		else if (WorkersModel.CheckForWorker(sid))
		{
			_workerSid = sid;
			needWorkers = count;
			go = worker;
			ChangeWorkerSprite();
		}
		else
		{
			return false;
		}
		needAdditionalPanel = true;
		NGUITools.SetActive(go, value: true);
		if (sid == WorkersModel.WorkerEnergy)
		{
			UpdateCookiesLabel();
		}
		else
		{
			UpdateWorkerLabel();
		}
		return true;
	}

	private void ChangeWorkerSprite()
	{
		worker.GetComponentInChildren<UI2DSprite>(includeInactive: true).sprite2D = SpriteManager.instance.GetSprite(_workerSid.ToString());
		// WorkersModel.Worker gets the RobotIcon frame; any other worker kind gets ProfessorIcon.
		string normalSprite = (_workerSid == WorkersModel.Worker) ? "RobotIcon" : "ProfessorIcon";
		worker.GetComponent<UIButton>().normalSprite = normalSprite;
		worker.GetComponent<UISprite>().spriteName = normalSprite;
	}

	private void UpdateWorkerLabel()
	{
		// When the player has enough, the label shows needed over needed instead of the real
		// holding, so 7 held against 2 needed reads 2/2. When short, it shows held over needed in
		// the red font with the outline visible.
		int slavesCount = Stock.GetSlavesCount(_workerSid);
		if (slavesCount >= needWorkers)
		{
			workerNeedLabel.text = needWorkers + "/" + needWorkers;
			workerNeedLabel.bitmapFont = whiteFont;
			NGUITools.SetActive(workerOutline, value: false);
		}
		else
		{
			workerNeedLabel.text = slavesCount + "/" + needWorkers;
			workerNeedLabel.bitmapFont = redFont;
			NGUITools.SetActive(workerOutline, value: true);
		}
	}

	private void UpdateCookiesLabel()
	{
		if (Stock.instance.GetMaterialCount(WorkersModel.WorkerEnergy) >= needWorkersEnergy)
		{
			worker_energyNeedLabel.text = needWorkersEnergy + "/" + needWorkersEnergy;
			worker_energyNeedLabel.bitmapFont = whiteFont;
			NGUITools.SetActive(cookieOutline, value: false);
		}
		else
		{
			worker_energyNeedLabel.text = Stock.instance.GetMaterialCount(WorkersModel.WorkerEnergy) + "/" + needWorkersEnergy;
			worker_energyNeedLabel.bitmapFont = redFont;
			NGUITools.SetActive(cookieOutline, value: true);
		}
	}

	/// <summary>
	/// Runs on every stock update and worker change. Both worker labels are refreshed whether or
	/// not their panels are active.
	/// </summary>
	public void UpdateLabelsAndButton()
	{
		CheckButtonState();
		UpdateWorkerLabel();
		UpdateCookiesLabel();
	}

	public override void OpenWindow(int id, Hashtable contentParams)
	{
		base.OpenWindow(id);
		if (contentParams.ContainsKey("needButton"))
		{
			Initialization(contentParams["fId"] as string, (bool)contentParams["needButton"]);
		}
		else
		{
			Initialization(contentParams["fId"] as string);
		}
		base.gameObject.transform.localScale = Vector3.one;
		GetComponent<TweenScale>().ResetToBeginning();
		GetComponent<TweenScale>().PlayForward();
		// Subscribed on every open and removed in CloseWindow. The pairs must stay balanced, or
		// the handlers would run more than once per event.
		WorkersController.Instance.mworkers.ChangeWorkers += Mworkers_changeWorkers;
		Stock.OnStockUpdate += UpdateLabelsAndButton;
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		base.CloseWindow(CascadeClose);
		Stock.OnStockUpdate -= UpdateLabelsAndButton;
		WorkersController.Instance.mworkers.ChangeWorkers -= Mworkers_changeWorkers;
		ClearObjects();
	}

	/// <summary>
	/// The extra panel makes the window 460 high and moves the recipe area down 30 to make room.
	/// The switch then sets widths from the visible row count and keeps the height just chosen.
	/// Counts outside 1 to 5 leave the widths as they were.
	/// </summary>
	private void ChangeWindow(bool AddAdditionalPanel, int itemsCount)
	{
		if (AddAdditionalPanel)
		{
			mainBackground.SetDimensions(490, 460);
			recipeBackground.transform.parent.localPosition = new Vector3(0f, -30f, 0f);
		}
		else
		{
			mainBackground.SetDimensions(490, 390);
			recipeBackground.transform.parent.localPosition = new Vector3(0f, 0f, 0f);
		}
		switch (itemsCount)
		{
		case 1:
		case 2:
			mainBackground.SetDimensions(490, (int)mainBackground.localSize.y);
			recipeBackground.SetDimensions(385, (int)recipeBackground.localSize.y);
			break;
		case 3:
			mainBackground.SetDimensions(560, (int)mainBackground.localSize.y);
			recipeBackground.SetDimensions(480, (int)recipeBackground.localSize.y);
			break;
		case 4:
			mainBackground.SetDimensions(680, (int)mainBackground.localSize.y);
			recipeBackground.SetDimensions(600, (int)recipeBackground.localSize.y);
			break;
		case 5:
			mainBackground.SetDimensions(790, (int)mainBackground.localSize.y);
			recipeBackground.SetDimensions(720, (int)recipeBackground.localSize.y);
			break;
		}
	}
}
