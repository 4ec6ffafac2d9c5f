/*
 * Shows the free/total worker count in the label of the child named "Worker" and refreshes it on
 * each ChangeWorkers event. Awake also clears the controller's model on every scene load. The
 * object hides itself in one combination of world flags.
 */
using UnityEngine;

using System.Text;
using System.Linq;


public class WorkersView : MonoBehaviour
{
	private UILabel workersLabel;

	void Awake()
	{
		LoadManager.SceneLoad += LoadManagerOnSceneLoad;
		WorkerView.ShowHideStopButton(false);
	}

    static void LoadManagerOnSceneLoad()
	{
		WorkersController.Instance.ClearAll();
	}

	void Start()
	{
		if (gameObject.tag == "UIElement" && WorldManager.instance.IsAbandonedTown && WorldManager.instance.IsWinterfell && WorldManager.instance.IsWeather)
		{
			gameObject.SetActive(false);
		}

		foreach (var child in transform.Cast<Transform>().Select(child => child.gameObject).Where(go => go.name == "Worker"))
		{
			workersLabel = child.GetComponentInChildren<UILabel>();
			break;
		}

		UpdateWorkersLabel();
		
		// Subscribes after the first update, so the label is already correct before any change
		// arrives.
		WorkersController.Instance.mworkers.ChangeWorkers += Mworkers_changeWorkers;
	}

	void Mworkers_changeWorkers(object sender, System.EventArgs e)
	{
		UpdateWorkersLabel();
	}

	void OnDestroy()
	{
		WorkersController.Instance.mworkers.ChangeWorkers -= Mworkers_changeWorkers;
	}

	public void UpdateWorkersLabel()
	{
		if (workersLabel != null)
		{
			StringBuilder sb = new StringBuilder();
			// The free count already includes TempedWorkers through getFreeSlavesCount(Worker), so
			// the total adds both sids. With 1 free out of 2 Workers and 1 TempedWorker, the label
			// reads "1/3".
			int currWorkers = WorkersController.Instance.mworkers.getFreeSlavesCount(WorkersModel.Worker);
			int workersCount = WorkersController.Instance.mworkers.getAllSlavesCount(WorkersModel.Worker) + WorkersController.Instance.mworkers.getAllSlavesCount(WorkersModel.TempedWorker);
			sb.Append(currWorkers.ToString());
			sb.Append("/");
			sb.Append(workersCount.ToString());
			workersLabel.text = sb.ToString();
		}
		else
		{
			Debug.Log("workersLabel is null");
		}
	}
}
