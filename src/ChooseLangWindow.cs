/*
 * Lets the player pick a language and applies it by saving the choice, loading the language bundle
 * and reloading the scene. SetLang records the chosen code. ChooseLang closes the window when that
 * code matches the current language; otherwise it shows a loading window and starts the reload.
 */
using UnityEngine;
using System.Collections;
using SaveManagerNamespace;
using UnityEngine.SceneManagement;

public class ChooseLangWindow : Window
{
	public UILabel chooseBttnLabel;

	private string twoLettersCode;

	new void Start()
	{
		chooseBttnLabel.text = Lang.localeDictionary["flash:1382952379978"];
		// Grid positions are settled after the frame ends, and then the scroll view is reset to
		// its start.
		if (grid.GetComponentInParent<UIScrollView>().enabled)
			StartCoroutine(ScrollReposition());
	}

	IEnumerator ScrollReposition()
	{
		yield return new WaitForEndOfFrame();
		grid.GetComponent<UIGrid>().Reposition();
		grid.GetComponent<UIGrid>().repositionNow = true;
		grid.GetComponentInParent<UIScrollView>().ResetPosition();
	}

	public void SetLang(string twoLettersCode) 
	{
		SoundManager.Instance.PlaySingle("ArrowClick");
		this.twoLettersCode = twoLettersCode;
		// Clears every tick; nothing here marks the chosen item.
		var ar = grid.GetComponentsInChildren<ChooseLangItem>();
		foreach (var item in ar)
		{
			NGUITools.SetActive(item.tick, false);   
		}
	}

	public void ChooseLang()
	{
		SoundManager.Instance.PlaySingle("Click");

		if(twoLettersCode == Lang.GetCurrLanguage())
		{
			CloseWindow();
			return;
		}

		PrefsManager.SetObj(PrefsTypes.CurrentLanguage, twoLettersCode);

		Hashtable data = new Hashtable() { { "simpleLoading",  "Simple Loading" } };
		WindowManager.instance.AddWindowToQueue<TravelLoadWindow>(WindowPriority.OverOtherWindows, data);

		Lang.PickLanguage();

		StartCoroutine(Lang.LoadLanguageFromBundleAsset());

		StartCoroutine(ReloadScene());

	}

	IEnumerator ReloadScene()
	{
		// Waits at least 0.35 s, and then until the language bundle has finished loading, before
		// saving and clearing cached data.
		yield return new WaitForSeconds(0.35f);

		while(Lang.waitBundle)
		{
			yield return null;
		}

		SaveManager.instance.SaveUserData(false);
		if (WorldManager.instance.worldState == WorldState.FRIEND_WORLD)
			FriendData.instance.ClearFriendData();
		AssetBundleLoader.instance.ClearLoadedBundlesList();
		GameData.instance.ClearJson();

		// Falls back to the active scene when no last scene name is stored.
		string lastSceneName = PrefsManager.GetObj(PrefsTypes.LastSceneName).ToString();
		if (string.IsNullOrEmpty(lastSceneName))
			lastSceneName = SceneManager.GetActiveScene().name;
		SceneManager.LoadScene(lastSceneName);
	}

	public override void OpenWindow(int id, Hashtable contentParams = null)
	{
		base.OpenWindow(id);

		iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		// Restores full scale if the window is closed before the opening ScaleFrom animation
		// finishes.
		if (transform.localScale.x < 1)
			transform.localScale = Vector3.one;

		base.CloseWindow(CascadeClose);
	}
}
