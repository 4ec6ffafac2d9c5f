/*
 * A loading screen that survives scene changes. It shows progress for bundle download, then an
 * async scene load, then unit checks in the last ten percent. Each display loop polls once per
 * frame. It destroys itself when the unit pool reports all units loaded.
 */
using UnityEngine;
using System.Collections;

public class LoaderWait : MonoBehaviour
{
	#region Fields

	[SerializeField] UI2DSprite progressBar;
	[SerializeField] UILabel loadTitleLabel;

	string downloadText;
	AsyncOperation asyncOperation = null;

	#endregion


	#region Public methods

	public void StartShowBundlesLoad()
	{
		downloadText = "Downloading ";
		loadTitleLabel.text = downloadText;
		StartCoroutine(UpdateBundlesLoad());
	}

	public void StartShowProgress(AsyncOperation ao)
	{
		asyncOperation = ao;
		downloadText = "Loading ";
		loadTitleLabel.text = downloadText;
		StartCoroutine(UpdateSceneLoad());
	}

	#endregion

	void Awake()
	{
		Initialize();
		Subscribe();
	}

	#region Private methods

	void Initialize()
	{
		// The object is kept alive through scene loads, so it can report progress across them.
		DontDestroyOnLoad(gameObject);
	}

	private void HideThisWindow()
	{
		Unscribe();
		Destroy(gameObject);
	}

	/// <summary>
	/// Subscribe to events.
	/// </summary>
	void Subscribe()
	{
		UnitPool.OnAllUnitsLoad += HideThisWindow;
		UnitPool.OnUnitsCheck += UpdateUnitPlace;
	}

	/// <summary>
	/// Unsubscribe from events
	/// </summary>
	void Unscribe()
	{
		UnitPool.OnAllUnitsLoad -= HideThisWindow;
		UnitPool.OnUnitsCheck -= UpdateUnitPlace;
	}


	IEnumerator UpdateBundlesLoad()
	{
		while (!AssetBundleLoader.instance.IsBundlesLoaded)
		{
			progressBar.fillAmount = AssetBundleLoader.instance.DownloadProgress;
			loadTitleLabel.text = downloadText + AssetBundleLoader.instance.DownloadProgressString();
			yield return null;
		}
	}

	IEnumerator UpdateSceneLoad()
	{
		while (!asyncOperation.isDone)
		{
			progressBar.fillAmount = asyncOperation.progress;
			// Progress is shown as a whole percent, truncated, so 0.457 shows "45%".
			loadTitleLabel.text = downloadText + (int)(asyncOperation.progress * 100) + "%";
			yield return null;
		}
	}

	void UpdateUnitPlace(float loadPercent)
	{
		// Unit loading fills the range from 90 to 100 percent. A loadPercent of 0.57 gives 90 + 5
		// = 95, which is a fill of 0.95.
		float newPercent = 90 + (int)(loadPercent*10);
		progressBar.fillAmount = newPercent / 100f;
		loadTitleLabel.text = downloadText + newPercent + "%";
	}


	#endregion
}
