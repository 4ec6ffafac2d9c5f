/*
 * Builds a two-page store of worker items. Start fills a workers grid and an energy grid from the
 * "storage" game data. Each open sets the title, picks a page from the material sid and sets up or
 * refreshes the paged scroll. Scroll, CheckArrow and OpenPurchaseWorkers each set the arrows, the
 * description label and currentView together for the chosen page. When IsWinterfell is set, no
 * worker items are created, the energy page is forced and the scroll view is disabled.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PurchaseWorkersWindow : Window
{
    /// <summary>
    /// Stays true until initScroll finishes its non-Winterfell path, so the delayed one-time scroll
    /// setup is scheduled again on every open until then.
    /// </summary>
    private bool firstTime = true;

    public GameObject purchaseItem;

    public GameObject workersGrid;

    public GameObject workers_energyGrid;

    public SharpScroll sharpScroll;

    public UICenterOnChild center;

    public Transform workers;

    public Transform workers_energy;

    public GameObject[] arrows;

    public UILabel windowTitle;

    public UILabel windowDescription;

    private string workerDescription;

    private string cookiesDescription;

    /// <summary>
    /// Holds "Worker" or "cookie", matching the page last selected.
    /// </summary>
    public string currentView;

    [HideInInspector]
    public bool isAdsWatching;

    private JsonData data;

   	private void Start() 
	{
		NGUITools.SetActive(arrows[1], false);
		data = GameData.instance.jsonData["storage"];
		isAdsWatching = false;

		cookiesDescription = Lang.localeDictionary["storage:150:description"];
		workerDescription = Lang.localeDictionary["storage:177:description"];

		// Only visible "Energy" entries are used: view "Cookies" goes to the energy grid and view
		// "slave" to the workers grid. The "order" field goes through int.Parse, so a non-numeric
		// value throws.
		for (int i = 0; i < data.Count; i++)
		{
			if (data[i]["type"].ToString() == "Energy")
			{
				if (data[i]["view"].ToString() == "Cookies" && data[i]["visible"].ToString() == "1")
				{
					GameObject goItem = NGUITools.AddChild(workers_energyGrid, purchaseItem);
					int order = int.Parse(data[i]["order"].ToString());
					goItem.GetComponent<PurchaseItem>().Initialization(data[i], null, order);
				}
                if(!WorldManager.instance.IsWinterfell && data[i]["view"].ToString() == "slave" && data[i]["visible"].ToString() == "1")
                {
                    GameObject goItem = NGUITools.AddChild(workersGrid, purchaseItem);
                    int order = int.Parse(data[i]["order"].ToString());
                    goItem.GetComponent<PurchaseItem>().Initialization(data[i], null, order);
                }
			}
		}

		UIGrid energyUIGrid = workers_energyGrid.GetComponent<UIGrid>();
		energyUIGrid.onCustomSort = Helper.SortUIGrid;
		energyUIGrid.Reposition();
		UIGrid workersUIGrid = workersGrid.GetComponent<UIGrid>();
		workersUIGrid.onCustomSort = Helper.SortUIGrid;
		workersUIGrid.Reposition();
	}

	public void Scroll(GameObject arrow)
	{
		SoundManager.Instance.PlaySingle("ArrowClick");
		// Any arrow not named "ToRight" is treated as the left arrow and shows the workers page.
		if (arrow.name == "ToRight")
		{
			NGUITools.SetActive(arrows[0], false);
			NGUITools.SetActive(arrows[1], true);
			currentView = "cookie";
			windowDescription.text = cookiesDescription;
			center.CenterOn(workers_energy);
		}
		else
		{
			NGUITools.SetActive(arrows[1], false);
			NGUITools.SetActive(arrows[0], true);
			currentView = "Worker";
			windowDescription.text = workerDescription;
			center.CenterOn(workers);
		}
	}

	public IEnumerator OpenPurchaseWorkers(string sid)
	{
		yield return new WaitForEndOfFrame();
		// The energy page is shown for the WorkerEnergy sid or whenever IsWinterfell is set; any
		// other sid shows the workers page.
		if (sid == Sid.WorkerEnergy.ToString() || WorldManager.instance.IsWinterfell)
		{
			currentView = "cookie";
			windowDescription.text = cookiesDescription;
			NGUITools.SetActive(arrows[0], false);
            if (WorldManager.instance.IsWinterfell)
            {
                NGUITools.SetActive(arrows[1], false);
            }
            else
            {
                NGUITools.SetActive(arrows[1], true);
            }
			center.CenterOn(workers_energy);
		}
		else
		{
			currentView = "Worker";
			windowDescription.text = workerDescription;
			NGUITools.SetActive(arrows[1], false);
			NGUITools.SetActive(arrows[0], true);
			center.CenterOn(workers);
		}
	}

	private void initScroll()
	{
        if (WorldManager.instance.IsWinterfell)
        {
            sharpScroll.GetComponent<CWScrollView>().enabled = false;
            return;
        }
		firstTime = false;
		sharpScroll.InitializeScroll();
		sharpScroll.UpdatePages();
		sharpScroll.SetToDefault();
	}

	public void CheckArrow(float x)
	{
		// Scroll positions above -500 count as the workers page and -500 or below as the energy
		// page; for example, x = -600 selects the cookie description.
		if (x > -500f)
		{
			currentView = "Worker";
			windowDescription.text = workerDescription;
			NGUITools.SetActive(arrows[1], false);
			NGUITools.SetActive(arrows[0], true);
		}
		else
		{
			currentView = "cookie";
			windowDescription.text = cookiesDescription;
			NGUITools.SetActive(arrows[0], false);
            if (WorldManager.instance.IsWinterfell)
            {
                NGUITools.SetActive(arrows[1], false);
            }
            else
            {
                NGUITools.SetActive(arrows[1], true);
            }
		}
	}

	public void GenerateTreasure(Vector3 position, Dictionary<int, int> reward)
	{
		UITreasure uITreasure = UITreasure.CreateSpawner(position);
		uITreasure.GenerateTreasure<UIDropItem>(reward);
	}

	public override void OpenWindow(int id, Hashtable contentParams)
	{
		base.OpenWindow(id, null);
		// contentParams must contain "materialSid" and "title"; a missing key yields null and
		// ToString throws. base receives null instead of the params.
		StartCoroutine(OpenPurchaseWorkers(contentParams["materialSid"].ToString()));
		windowTitle.text = contentParams["title"].ToString();

		if (firstTime)
		{
			// The first scroll setup is delayed by 0.01 s through Invoke, which finds initScroll
			// by its name as a string, so renaming the method silently breaks this call.
			Invoke("initScroll", 0.01f);
		}
		else
		{
			sharpScroll.UpdatePages();
			sharpScroll.SetToDefault();
		}
	}
}
