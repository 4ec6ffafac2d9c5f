/*
 * Keeps one persistent count of server Unix seconds: a request to the game server sets it, each
 * Timer tick adds one, and each resume from pause asks again. The same response sets the ban state
 * and, in PreGameScene, may open an update window. Only after that window closes does the
 * coroutine raise OnServerTimeSync and set IsTimeGet. The object also autosaves through
 * SaveManager every 180 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CustomLogger;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public class UnixTime : MonoBehaviour
{
	/// <summary>
	/// Returns the cached object, else one found in the scene, else a new GameObject carrying
	/// UnixTime and Timer. AddComponent runs Awake at once, so a new object is already persistent
	/// and subscribed to ticks.
	/// </summary>
	public static UnixTime instance
	{
		get
		{
			UnixTime result;
			if (UnixTime._instance != null)
			{
				result = UnixTime._instance;
			}
			else
			{
				UnixTime._instance = Object.FindObjectOfType<UnixTime>();
				if (UnixTime._instance != null)
				{
					result = UnixTime._instance;
				}
				else
				{
					GameObject gameObject = new GameObject();
					gameObject.name = "UnixTime";
					gameObject.AddComponent<UnixTime>();
					gameObject.AddComponent<Timer>();
					UnixTime._instance = gameObject.GetComponent<UnixTime>();
					result = UnixTime._instance;
				}
			}
			return result;
		}
	}

	private void Awake()
	{
		Object.DontDestroyOnLoad(base.gameObject);
		// Timer.OnTick is static, so this subscription outlives scenes and is removed in
		// OnDestroy.
		Timer.OnTick += this.Tick;
		base.StartCoroutine(this.AutoSave());
	}

	public static event Action OnServerTimeSync = delegate()
	{
	};

	public bool IsTimeGet { get; private set; }

	public void RunUnixTime()
	{
	}

	public int GetNowTime()
	{
		return this.serverTime;
	}

	public int GetNowTimeLocal()
	{
		// DateTime.Now is local wall-clock time, so this differs from true Unix time by the
		// device's UTC offset.
		return (int)(DateTime.Now - new DateTime(1970, 1, 1)).TotalSeconds;
	}

	public int GetTwelveHoursThisOrNextDay()
	{
		DateTime now = DateTime.Now;
		return this.GetTwelveHoursThisOrNextDay(now);
	}

	/// <summary>
	/// Finds the next TwelveHour o'clock in local time, moved a day later when it has already
	/// passed or is under six hours away. At 08:00 it gives tomorrow noon, at 05:00 today noon, and
	/// at 13:00 tomorrow noon.
	/// </summary>
	public int GetTwelveHoursThisOrNextDay(DateTime now)
	{
		DateTime twelveOClock = new DateTime(now.Year, now.Month, now.Day, UnixTime.TwelveHour, 0, 0);
		if (twelveOClock.CompareTo(now) < 0)
		{
			twelveOClock = twelveOClock.AddDays(1.0);
		}
		if ((twelveOClock - now).TotalHours < 6.0)
		{
			twelveOClock = twelveOClock.AddDays(1.0);
		}
		DateTime epoch = new DateTime(1970, 1, 1);
		return (int)(twelveOClock - epoch).TotalSeconds;
	}

	public int GetTodayTime()
	{
		// Floors to a multiple of 86400, the start of the UTC day on the server count: 100000
		// gives 86400.
		return this.GetNowTime() / 86400 * 86400;
	}

	public int GetYestardayTime()
	{
		return this.GetTodayTime() - 86400;
	}

	public int GetTommorowTime()
	{
		return this.GetTodayTime() + 86400;
	}

	public int GetEndOfWeek()
	{
		DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		// Finds next Sunday's midnight in local time; subtraction ignores the epoch's UTC kind, so
		// the result counts local wall-clock seconds.
		DateTime endOfWeek = DateTimeExtensions.StartOfWeek(DateTime.Now, DayOfWeek.Sunday).AddDays(7.0);
		return (int)(endOfWeek - epoch).TotalSeconds;
	}

	public bool IsTomorrowComing(int midnight)
	{
		return this.serverTime > midnight;
	}

	public DateTime DateTimeFromUnixTime(long unixTime)
	{
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(unixTime);
	}

	public DateTime DateTimeFromUnixTime()
	{
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(this.serverTime);
	}

	public IEnumerator AutoSave()
	{
		for (;;)
		{
			yield return new WaitForSeconds(180f);
			if (SaveManager.instance)
			{
				SaveManager.instance.SaveUserData(true);
			}
		}
	}

	public bool CheckServerTimeWebRequest()
	{
		// Returns false when the quick connectivity check fails, after calling
		// OpenNoInternetWindow. A true result means only that the request started.
		bool result;
		if (!NetworkManager.checkInternetQuick())
		{
			this.OpenNoInternetWindow();
			result = false;
		}
		else
		{
			Dictionary<string, string> requestData = new Dictionary<string, string>
			{
				{
					"ctr",
					"user"
				},
				{
					"act",
					"time"
				},
				{
					"uID",
					SystemInfo.deviceUniqueIdentifier
				}
			};
			WebRequestResult requestResult = WebRequestPost.StartSocketWebRequest(requestData, WebRequestPost.RouteType.NULL, null);
			base.StartCoroutine(this.CheckServerTimeWebRequestCoroutine(requestResult));
			result = true;
		}
		return result;
	}

	private IEnumerator CheckServerTimeWebRequestCoroutine(WebRequestResult result)
	{
		while (!result.finish)
		{
			yield return new WaitForSeconds(WebRequestPost.WAIT);
		}
		// Invoke finds the method by its name, so renaming CloseWaitWindow would stop the wait
		// window from closing.
		base.Invoke("CloseWaitWindow", 0.1f);
		string resultString = result.resultString;
		// On ERROR, IsTimeGet stays false and OnServerTimeSync is not raised.
		if (resultString == "ERROR")
		{
			this.OpenNoInternetWindow();
		}
		else
		{
			// An empty result skips parsing but still raises the event and sets IsTimeGet with the
			// previous count.
			if (resultString != string.Empty)
			{
				JsonData jsonData = JsonMapper.ToObject(resultString);
				// int.Parse throws on a malformed value, which ends the coroutine before the event
				// is raised.
				this.serverTime = int.Parse(jsonData["data"]["__time"].ToString());
				this.SetBanInStart(jsonData);
				this.CheckMarketAppVersion(jsonData);
			}
			// Waits until OnCloseClick clears the flag; OnConfirmClick does not clear it, so the
			// sync stays pending.
			while (this.isVersionCheckWindowOpen)
			{
				yield return new WaitForEndOfFrame();
			}
			UnixTime.OnServerTimeSync();
			this.IsTimeGet = true;
		}
		yield break;
	}

	private void SetBanInStart(JsonData requestAnswer)
	{
		// Resetting first means a response without a ban code clears an earlier one, and codes
		// other than 1 to 4 also leave NO_BAN.
		this.banType = BanType.NO_BAN;
		JsonData jsonData = requestAnswer["data"] as JsonData;
		bool flag = jsonData["ban"] != null && jsonData["ban"].ToString() != string.Empty;
		if (flag)
		{
			string text = jsonData["ban"].ToString();
			if (text != null)
			{
				if (!(text == "1"))
				{
					if (!(text == "2"))
					{
						if (!(text == "3"))
						{
							if (text == "4")
							{
								this.banType = BanType.SAVE_REPAIR;
							}
						}
						else
						{
							this.banType = BanType.REPAIR_BAN;
						}
					}
					else
					{
						this.banType = BanType.PAYMENTS_CRACK_BAN;
					}
				}
				else
				{
					this.banType = BanType.TIME_REWIND_BAN;
				}
			}
		}
	}

	public BanType GetBanType()
	{
		return this.banType;
	}

	public void SetNoBan()
	{
		this.banType = BanType.NO_BAN;
	}

	private void CheckMarketAppVersion(JsonData requestAnswer)
	{
		// Runs only in PreGameScene and once per object; versionChecked is set before parsing, so
		// a bad version field is not retried.
		if (SceneManager.GetActiveScene().name == "PreGameScene")
		{
			if (!this.versionChecked)
			{
				this.versionChecked = true;
				string marketVersion;
				string critical;
				try
				{
					JsonData jsonData = requestAnswer["data"] as JsonData;
					marketVersion = jsonData["version"]["android"].ToString();
					critical = jsonData["version"]["critical"].ToString();
				}
				catch
				{
					DebugLogger.Log(this, "Market AppVersion error", LogColor.blue, LogPriority.low);
					return;
				}
				if (!(string.IsNullOrEmpty(marketVersion) || string.IsNullOrEmpty(critical)))
				{
					if (!UnixTime.CheckVersion(marketVersion))
					{
						bool canClose = critical != "1";
						this.OpenUpdateNeedWindow(canClose);
					}
				}
			}
		}
	}

	/// <summary>
	/// Compares Application.version with the server's dotted version over their common parts, at
	/// most four. It returns false when a local part is lower, unless an earlier part is higher.
	/// 1.2.3 against 1.3.0 gives false, 2.0 against 1.5 gives true, and 1.2 against 1.2.5 gives
	/// true. A non-numeric part throws.
	/// </summary>
	public static bool CheckVersion(string gameVersion)
	{
		string version = Application.version;
		string[] localParts = version.Split(new char[]
		{
			'.'
		}, 4);
		string[] serverParts = gameVersion.Split(new char[]
		{
			'.'
		}, 4);
		int partCount = Mathf.Min(localParts.Length, serverParts.Length);
		for (int i = 0; i < partCount; i++)
		{
			int localPart = int.Parse(localParts[i]);
			int serverPart = int.Parse(serverParts[i]);
			if (localPart > serverPart) return true;
			if (localPart < serverPart)
			{
				return false;
			}
		}
		return true;
	}

	private void OpenUpdateNeedWindow(bool canClose)
	{
		// FindObjectsOfTypeAll also finds inactive objects, so the window can wait disabled in the
		// scene; First throws if there is none.
		NeedUpdateVersionWindow needUpdateVersionWindow = (NeedUpdateVersionWindow)Resources.FindObjectsOfTypeAll(typeof(NeedUpdateVersionWindow)).First<Object>();
		this.isVersionCheckWindowOpen = true;
		NGUITools.SetActive(needUpdateVersionWindow.gameObject, true);
		needUpdateVersionWindow.Init(new NeedUpdateVersionWindow.Callback(this.OnConfirmClick), new NeedUpdateVersionWindow.Callback(this.OnCloseClick), canClose);
	}

	public void OnConfirmClick()
	{
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.drasarex.TotemFarm");
	}

	public void OnCloseClick()
	{
		this.isVersionCheckWindowOpen = false;
		NeedUpdateVersionWindow needUpdateVersionWindow = (NeedUpdateVersionWindow)Resources.FindObjectsOfTypeAll(typeof(NeedUpdateVersionWindow)).First<Object>();
		NGUITools.SetActive(needUpdateVersionWindow.gameObject, false);
	}

	private void CloseWaitWindow()
	{
		if (WaitToLoadWindow.instance != null)
		{
			WaitToLoadWindow.instance.CloseWindow(false);
		}
	}

	private void OpenNoInternetWindow()
	{
		if (SceneManager.GetActiveScene().name != "PreGameScene")
		{
			base.StartCoroutine(UnixTime.CheckForTutorialBeforeOpenNoInternetWindow());
		}
	}

	private static IEnumerator CheckForTutorialBeforeOpenNoInternetWindow()
	{
		// Skips the wait when User.instance is null, and rechecks the connection afterwards so a
		// restored connection shows nothing.
		while (User.instance != null && WorldManager.instance.worldState == WorldState.TUTORIAL)
		{
			yield return new WaitForSeconds(1f);
		}
		if (!NetworkManager.checkInternetQuick())
		{
			WindowManager.instance.AddWindowToQueue<NoInternetWindow>(WindowPriority.High, null);
		}
		yield break;
	}

	private void Tick()
	{
		this.serverTime++;
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		// Only on resume: clears the sync flag until a fresh server value replaces the count.
		if (!pauseStatus)
		{
			this.IsTimeGet = false;
			this.CheckServerTimeWebRequest();
		}
	}

	private void OnDestroy()
	{
		Timer.OnTick -= this.Tick;
	}

	public static int TwelveHour = 12;

	private static UnixTime _instance;

	private bool isVersionCheckWindowOpen;

	private bool versionChecked;

	private int serverTime;

	private BanType banType;
}
