/*
 * Periodically offers a Facebook login prompt and a rating prompt, and at startup opens the gem
 * purchase window during a configured sale period. Start reads the saved show flags and the rate
 * countdown from the user JSON. A once-per-second coroutine then counts both timers down and tries
 * to queue the matching window when one reaches zero. GetFBShow and GetRateShow return the flags
 * in the same "yes"/"no" form that Start reads.
 */
using System.Collections;
using System.Collections.Generic;
using SaveManagerNamespace;
using LitJson;
using UnityEngine;

public class NotificationManager : MonoBehaviour
{
	// =============================================
	// Static instance
	// =============================================
	static NotificationManager _instance = null;

	public static NotificationManager instance 
	{
		get
		{
			if(_instance == null)
				_instance = FindObjectOfType<NotificationManager>();
			
			return _instance;
		}
	}
	
	private float timeForFBWindow;
	
	/// <summary>
	/// Seconds until the rate prompt; it starts from the saved "RateTime" or 900, and is reset to
	/// 7200 after each attempt.
	/// </summary>
	public int timeForRateWindow;

	public bool showFB;
	public bool showRate;

	const string fbQuestId = "1154";
	const string rateQuestId = "1155";

	// =============================================
	// Start / Fixed update
	// =============================================
	void Start ()
	{
		if (SceneGameData.instance.UserJson.Keys.Contains("showFBWind"))
		{
            string fb = SceneGameData.instance.UserJson["showFBWind"].ToString();
			// Any value other than "yes" hides the prompt, and a missing key shows it.
			if (fb == "yes")
				showFB = true;
			else
				showFB = false;
		}
		else
			showFB = true;

		if (SceneGameData.instance.UserJson.Keys.Contains("RateTime"))
		{
            string time = SceneGameData.instance.UserJson["RateTime"].ToString();
			timeForRateWindow = int.Parse(time);
		}
		else
		{
			timeForRateWindow = 900;
		}
			
		if (SceneGameData.instance.UserJson.Keys.Contains("showRateWind"))
		{
            string rate = SceneGameData.instance.UserJson["showRateWind"].ToString();
			if (rate == "yes")
				showRate = true;
			else
				showRate = false;
		}
		else
			showRate = true;

		RefreshTimeFB();

		// With both prompts off, the countdown coroutine is never started.
		if (showFB || showRate)
			StartCoroutine("Tick");

		CheckToOpenBankWindow();
	}
	
	private void RefreshTimeRate()
	{
		timeForRateWindow = 7200;
	}

	private void RefreshTimeFB()
	{
		timeForFBWindow = 600f;
	}

	private IEnumerator Tick()
	{
		while (enabled)
		{
			yield return new WaitForSeconds(1f);
			timeForRateWindow--;
			timeForFBWindow--;

			if (ShowFBWindow())
				OpenFBWindow();

			if (ShowRateWindow())
				OpenRateWindow();
		}
	}

	private bool ShowFBWindow()
	{
		return timeForFBWindow <= 0;
	}

	private void OpenFBWindow()
	{
		// The countdown restarts before the checks, so a prompt that is skipped (offline,
		// disabled, quest absent, already logged in or window open) is retried 600 seconds later.
		RefreshTimeFB();
		
		if (!NetworkManager.checkInternetQuick()) return;
		if (!showFB) return;
		if (!CheckQuestExist(fbQuestId)) return;		
		if (SocialNetworking.instance.IsFBLogged) return;
		
		var window = WindowManager.instance.GetWindow<LoginNoticeWindow>();
		
		if (window.gameObject.activeSelf) return;

		Hashtable data = new Hashtable
		{ 
			{"needCheckBox", true}
		};

		WindowManager.instance.AddWindowToQueue<LoginNoticeWindow>(WindowPriority.OverOtherWindows, data);
	}

	private bool ShowRateWindow()
	{
		return timeForRateWindow <= 0;
	}

	private void OpenRateWindow()
	{
		RefreshTimeRate();
		
		if (!NetworkManager.checkInternetQuick()) return;
		if (!showRate) return;
		if (!CheckQuestExist(rateQuestId)) return;

		// A stored ClickRateButton value of 1 skips the prompt.
		int clickedRateBut = (int) PrefsManager.GetObj(PrefsTypes.ClickRateButton);
		if (clickedRateBut == 1) return;

		var window = WindowManager.instance.GetWindow<RateWindow>();
		if (window.gameObject.activeSelf) return;

		Hashtable data = new Hashtable();
		data.Add("needCheckBox",true);

		WindowManager.instance.AddWindowToQueue<RateWindow>(WindowPriority.Low, data);
	}
	
	public string GetFBShow()
	{
		return showFB ? "yes" : "no";
	}

	public string GetRateShow()
	{
		return showRate ? "yes" : "no";
	}


	private bool CheckQuestExist(string searchedQuest)
	{
		// True when any quest list item under the top panel's quest presenter has the given ID.
		bool isQuestFAT = false;

		QuestScrollItem[] questArray
			= TopPanelBridge.UIPanel.GetQuestsPresenter().GetComponentsInChildren<QuestScrollItem>();

		foreach (QuestScrollItem item in questArray)
		{
			if (item.questId == searchedQuest) isQuestFAT = true;
		}

		return isQuestFAT;
	}
	
	private void CheckToOpenBankWindow()
	{
		if (WorldManager.instance.IsTutorial) return;
		
		var marketData = GameData.instance.jsonData["money"]["Android"];

		int startAkciya = int.Parse(marketData["date_from"].ToString());
		int endAkciya = int.Parse(marketData["date_to"].ToString());
		int unixNow = UnixTime.instance.GetNowTime();

		// Both bounds are exclusive Unix times from money.Android; the purchase window opens after
		// a 0.6 second delay.
		if ((unixNow > startAkciya) && (unixNow < endAkciya))
		{
			Invoke("OpenGemPurchaseWindow", 0.6f);
		}
	}
	
	
	private void OpenGemPurchaseWindow()
	{
		WindowManager.instance.helper.OpenPurchaseWindow(Sid.Gem, WindowPriority.Normal, null);
	}
}
