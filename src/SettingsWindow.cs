/*
 * Drives the settings panel. Awake fills the localized labels and reads the sound state once.
 * Button handlers toggle sound, music, the confirm-window preference, social logins, language and
 * push settings, and a feedback form posts a message to the server. Facebook and Google Play
 * button states are refreshed on every OpenWindow, while CloseWindow saves the volumes. Several
 * handlers close the window after acting. The feedback form shares a cooldown flag between the
 * send path and a five-minute timer coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Facebook.Unity;
using GameServices;
using SaveManagerNamespace;

[RequireComponent(typeof (SettingsScrollController))]
public class SettingsWindow : Window
{
#pragma warning disable 0649
    [SerializeField] private GameObject FBButton;
    [SerializeField] private UISprite FBBack;
    [SerializeField] private UISprite FBIco;
    [SerializeField] private UILabel FBLabel;

    [SerializeField] private GameObject GPButton;
    [SerializeField] private UISprite GPBack;
    [SerializeField] private UISprite GPIco;
    [SerializeField] private UILabel GPLabel;

    [SerializeField] private GameObject GCButton;
    [SerializeField] private UISprite GCButtonSprite;
    [SerializeField] private UILabel GCLabel;

    [SerializeField] private UILabel communityLabel;
    [SerializeField] private UILabel developerLabel;
    [SerializeField] private UILabel clearCacheLabel;

    [SerializeField] private UILabel enableConfirmLabel;
    [SerializeField] private UISprite enableConfirmIcon;

    [SerializeField] private UILabel followLinkLabel;

    /// <summary>
    /// Set by CheckSocialButtons and CheckGooglePlay. LoginFB and LoginGameService branch on these
    /// values instead of querying the services again, so they reflect the state at the last
    /// OpenWindow.
    /// </summary>
    private bool _fbConnected,
                 _gpConnected;

    [SerializeField] private UISprite musicButtonSprite;
    [SerializeField] private UISprite soundButtonSprite;
    [SerializeField] private UISprite languageButtonSprite;

    [SerializeField] private UILabel musicLabel;
    [SerializeField] private UILabel soundLabel;
    [SerializeField] private UILabel languageLabel;
    [SerializeField] private UILabel pushSettingsLabel;

    [SerializeField] private UISlider musicSlider;
    [SerializeField] private UISlider soundSlider;

    [SerializeField] private UIInput messageInput;
    [SerializeField] private UIInput emailInput;

    [SerializeField] private UILabel symbolsCountLabel;
    [SerializeField] private UILabel messageTitle;
    [SerializeField] private UILabel emailTitle;

    [SerializeField] private UILabel sendButtonLabel;
    [SerializeField] private UILabel userIdLabel;

    [SerializeField] private UILabel fpsLabel;
#pragma warning restore 0649

    private SettingsScrollController settingsScrollController;

    /// <summary>
    /// False for 300 seconds after a successful report. SendToServer reads it and shows the delay
    /// notice instead of sending.
    /// </summary>
    private bool _canSendMessage;

    private bool _showFPS;

    /// <summary>
    /// The limit shown in the counter; OnTextInput turns the counter red past this length.
    /// </summary>
    private const int MaxSymbols = 200;

    private void Awake()
    {
        // Runs once per window instance, so the labels and flag reflect the language at load time,
        // not at each opening.
        SetBasicOptions();
    }

    private void SetBasicOptions()
    {
        SwitchLanguageFlag();
        //Надписи
        communityLabel.text = Lang.localeDictionary["flash:1479893279410"];
        developerLabel.text = Lang.localeDictionary["flash:1479894169657"];

        clearCacheLabel.text = Lang.localeDictionary["flash:1482426311938"];

        musicLabel.text = Lang.localeDictionary["flash:1479894340563"];
        soundLabel.text = Lang.localeDictionary["flash:1479894542888"];

        languageLabel.text = Lang.localeDictionary["flash:1479899674152"];

        messageTitle.text = Lang.localeDictionary["flash:1483022552377"];
        emailTitle.text = Lang.localeDictionary["flash:1483023597922"];
        sendButtonLabel.text = Lang.localeDictionary["flash:1382952380137"];

        pushSettingsLabel.text = Lang.localeDictionary["flash:1488210029339"];

        enableConfirmLabel.text = Lang.localeDictionary["flash:1431702879299"];

        userIdLabel.text = Lang.localeDictionary["flash:1482931430513"] + " " + User.instance.userID;

        followLinkLabel.text = Lang.localeDictionary["flash:1394010224398"];

        _canSendMessage = true;

        _showFPS = true;

        NGUITools.SetActive(GPButton, true);
		NGUITools.SetActive(GCButton, false);

        // Gray 193,193,193 marks a disabled effect or music channel; the handlers below switch
        // between this gray and white.
        if (!SoundManager.Instance.IsPlaySoundEfx)
        {
            soundButtonSprite.color = new Color32(193, 193, 193, 255);
        }

        if (!SoundManager.Instance.IsPlaySoundMusic)
        {
            musicButtonSprite.color = new Color32(193, 193, 193, 255);
        }

        musicSlider.value = SoundManager.Instance.musicVolume;
        soundSlider.value = SoundManager.Instance.soundVolume;

        SetConfirmIcon();

        // Fetched here because OpenWindow calls it; RequireComponent guarantees the component
        // exists on this object.
        settingsScrollController = GetComponent<SettingsScrollController>();
    }

    #region IconsClick
    public void EnableConfirmWindow()
    {
        SoundManager.Instance.PlaySingle("Click");
        // The stored value is cast to int, and (n + 1) % 2 flips 0 to 1 and 1 to 0. The icon is
        // then refreshed.
        var SelectedIndex = (int)PrefsManager.GetObj(PrefsTypes.NeedOpenConfirmWindow);
        PrefsManager.SetObj(PrefsTypes.NeedOpenConfirmWindow, (SelectedIndex + 1) % 2);
        SetConfirmIcon();
    }

    public void OpenCommunity()
    {
        SoundManager.Instance.PlaySingle("Click");
        Application.OpenURL("http://www.facebook.com/example-community-page/");
        CloseWindow();
    }

    public void OpenDeveloper()
    {
        SoundManager.Instance.PlaySingle("Click");
        Application.OpenURL("http://www.developer.example");
        CloseWindow();
    }
    #endregion

    private void CheckSocialButtons()
    {
        // The Facebook button is clickable only when one of the four WorldManager world checks
        // holds. In any other world its label, sprites and _fbConnected keep their last values.
        FBButton.GetComponentInChildren<UIButton>().isEnabled = (WorldManager.instance.IsMainWorld) ||
            (WorldManager.instance.IsAbandonedTown) ||
            (WorldManager.instance.IsWinterfell) ||
            (WorldManager.instance.IsWeather);
        if ((WorldManager.instance.IsMainWorld) ||
            (WorldManager.instance.IsAbandonedTown) ||
            (WorldManager.instance.IsWinterfell) ||
            (WorldManager.instance.IsWeather))
        {
            // Logged out shows red disabled sprites with the connect caption; logged in shows
            // green sprites with the connected caption. normalSprite is set too, so hover and
            // press do not revert the color.
            if (!FB.IsLoggedIn)
            {
                FBLabel.text = Lang.localeDictionary["flash:1480498278623"];
                FBBack.spriteName = "RedBTTNDis";
                FBButton.GetComponentInChildren<UIButton>().normalSprite = "RedBTTNDis";
                FBIco.spriteName = "FbIcoRed";
                _fbConnected = false;
            }
            else
            {
                FBLabel.text = Lang.localeDictionary["flash:1480498379105"];
                FBBack.spriteName = "GreenBttn";
                FBButton.GetComponentInChildren<UIButton>().normalSprite = "GreenBttn";
                FBIco.spriteName = "FbIcoGreen";
                _fbConnected = true;
            }
        }

        CheckGameService();
    }

    private void CheckGameService()
    {
        CheckGooglePlay();
    }

    private void CheckGooglePlay()
    {
        // Uses the same red/green scheme as Facebook, driven by the SocialNetworking Google Play
        // connection check.
        if (!SocialNetworking.instance.CheckConectionToGooglePlay())
        {
            GPLabel.text = Lang.localeDictionary["flash:1480499411937"];
            GPBack.spriteName = "RedBTTNDis";
            GPButton.GetComponentInChildren<UIButton>().normalSprite = "RedBTTNDis";
            GPIco.spriteName = "GPIcoRed";
            _gpConnected = false;
        }
        else
        {
            GPLabel.text = Lang.localeDictionary["flash:1480499453610"];
            GPBack.spriteName = "GreenBttn";
            GPButton.GetComponentInChildren<UIButton>().normalSprite = "GreenBttn";
            GPIco.spriteName = "GPIcoGreen";
            _gpConnected = true;
        }
    }

    private void CheckGameCenter()
    {
    }


    #region LogItems

    public void LoginFB()
    {
        SoundManager.Instance.PlaySingle("Click");
        // When not connected, this starts the connection, reports a facebook social quest action
        // and closes the window.
        if (!_fbConnected)
        {
            SocialNetworking.instance.ConnectToFB();
            QuestManager.instance.CheckAction("social", "facebook", "1997", 1);
            CloseWindow();
        }
        else
        {
            // Disconnecting first clears both the auto-connect and save-sync preferences, so they
            // are off before the disconnect call runs.
            PrefsManager.SetObj(PrefsTypes.NeedConnectFb, 0);
            PrefsManager.SetObj(PrefsTypes.NeedSyncSave, 0);
            SocialNetworking.instance.DisconnectFB();
            CloseWindow();
        }
    }

    public void LoginGameService()
    {
        SoundManager.Instance.PlaySingle("Click");
        // When connected, the leaderboard opens and this window stays open; otherwise it connects
        // and closes.
        if (_gpConnected)
        {
            GameServices.GameServiceController.ShowLeaderboardWindow();
        }
        else
        {
            SocialNetworking.instance.ConnectToGameServices();
            CloseWindow();
        }
    }

    #endregion

    public void OnClearCacheClick()
    {
        SoundManager.Instance.PlaySingle("Click");
        StartCoroutine(ClearCache());
    }

    private IEnumerator ClearCache()
    {
        // The wait window and the clear-cache notice are queued before the loop, so they show
        // while clearing runs.
        WindowManager.instance.AddWindowToQueue<WaitToLoadWindow>();
        WindowManager.instance.helper.OpenSimpleWindow(0, WindowPriority.OverOtherWindows, null, SimpleWindowType.ClearCache);
        // Caching.ClearCache returns false while cached data is in use, so the loop retries once
        // per frame until it succeeds.
        while (!Caching.ClearCache())
        {
            yield return null;
        }
        // Wipes the in-memory bundle list and the stored bundle version and SID-to-bundle
        // mappings, so no reference to the deleted bundles remains.
        AssetBundleLoader.instance.ClearLoadedBundlesList();

        PrefsManager.SetObj(PrefsTypes.BundleVersionData, string.Empty);
        PrefsManager.SetObj(PrefsTypes.SidToBundleNameDependency, string.Empty);

        yield return new WaitForSeconds(2);

        // After a fixed 2s pause, the wait window is closed if it is still active. The reload
        // prompt then waits until the user dismisses the simple window.
        if (WindowManager.instance.GetWindow<WaitToLoadWindow>().gameObject.activeSelf)
        {
            WaitToLoadWindow.instance.CloseWindow();
        }

        while (WindowManager.instance.GetWindow<SimpleWindow>().gameObject.activeSelf)
        {
            yield return new WaitForEndOfFrame();
        }

        WindowManager.instance.helper.OpenSimpleWindow(0, WindowPriority.OverOtherWindows, null, SimpleWindowType.Reload);
    }

    private void SetConfirmIcon()
    {
        // A stored 0 means the confirm window is off and shows DisabledIcon; any other value shows
        // the check mark.
        var enable = (int)PrefsManager.GetObj(PrefsTypes.NeedOpenConfirmWindow) == 0;
        enableConfirmIcon.spriteName = enable ? "DisabledIcon" : "CheckMark";
    }

    #region Languages
    public void OpenLanguageWindow()
    {
        SoundManager.Instance.PlaySingle("Click");
        WindowManager.instance.AddWindowToQueue<ChooseLangWindow>();
    }

    private void SwitchLanguageFlag()
    {
        // Languages outside the nine cases leave the flag sprite unchanged.
        switch (Lang.GetCurrLanguage())
        {
            case "ru":
                languageButtonSprite.spriteName = "Russian";
                break;
            case "en":
                languageButtonSprite.spriteName = "English";
                break;
            case "de":
                languageButtonSprite.spriteName = "German";
                break;
            case "pl":
                languageButtonSprite.spriteName = "Polish";
                break;
            case "es":
                languageButtonSprite.spriteName = "Spanish";
                break;
            case "fr":
                languageButtonSprite.spriteName = "French";
                break;
            case "it":
                languageButtonSprite.spriteName = "Italian";
                break;
            case "nl":
                languageButtonSprite.spriteName = "Dutch";
                break;
            case "pt":
                languageButtonSprite.spriteName = "Portuguese";
                break;
        }
    }
    #endregion

    #region Sounds

    public void EnableSound()
    {
        SoundManager.Instance.PlaySingle("Click");

        // The assignment flips the flag and the if tests the new value: true turns the button
        // white, false turns it gray.
        if(SoundManager.Instance.IsPlaySoundEfx = !SoundManager.Instance.IsPlaySoundEfx)
        {
            soundButtonSprite.color = Color.white;
        }
        else
        {
            soundButtonSprite.color = new Color32(193, 193, 193, 255);
        }
    }


    public void EnableMusic()
    {
        SoundManager.Instance.PlaySingle("Click");

        if(SoundManager.Instance.IsPlaySoundMusic = !SoundManager.Instance.IsPlaySoundMusic)
        {
            musicButtonSprite.color = Color.white;
        }
        else
        {
            musicButtonSprite.color = new Color32(193, 193, 193, 255);
        }
    }

    public void OnSoundSliderChange(float volume)
    {
        SoundManager.Instance.SetSoundsVolume(volume);

        // The color follows the slider alone: any volume above 0 shows white and exactly 0 shows
        // gray, whatever the on/off flag is.
        if(volume > 0)
        {
            soundButtonSprite.color = Color.white;
        }
        else
        {
            soundButtonSprite.color = new Color32(193, 193, 193, 255);
        }
    }

    public void OnMusicSliderChange(float volume)
    {
        SoundManager.Instance.SetMusicVolume(volume);

        if(volume > 0)
        {
            musicButtonSprite.color = Color.white;
        }
        else
        {
            musicButtonSprite.color = new Color32(193, 193, 193, 255);
        }
    }

    #endregion

    #region Push
    public void OnPushSettingsButtonClick()
    {
        SoundManager.Instance.PlaySingle("Click");
        WindowManager.instance.AddWindowToQueue<PushSettingsWindow>();
    }
    #endregion

    public void SendToServer(string message, string email)
    {
        // An empty message or email returns with no feedback to the user.
        if (string.IsNullOrEmpty(message) ||
            string.IsNullOrEmpty(email))
        {
            return;
        }

        // Anchored with \A and \Z, so the whole string must be a local part, an @, and dotted
        // domain labels, matched case-insensitively.
        var isEmailCorrect = Regex.IsMatch(email,
            @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z",
                RegexOptions.IgnoreCase);

        if (isEmailCorrect)
        {
            // Checked only after the address passes, so a bad address reports WrongMail even
            // during the cooldown.
            if (_canSendMessage)
            {
                SendReportWebRequest(message, email);    
            }
            else
            {
                WindowManager.instance.helper.OpenSimpleWindow(0, WindowPriority.OverOtherWindows, null, SimpleWindowType.MessageDelay);
            }
        }
        else
        {
            WindowManager.instance.helper.OpenSimpleWindow(0, WindowPriority.OverOtherWindows, null, SimpleWindowType.WrongMail);
        }
    }

    public void OnTextInput()
    {
        // Counts the label text. For example, 205 characters shows 205/200 in red, and 150 shows
        // 150/200 in the dark color.
        symbolsCountLabel.text = messageInput.label.text.Length + "/" + MaxSymbols;
        symbolsCountLabel.color = messageInput.label.text.Length > MaxSymbols
            ? new Color32(163, 27, 4, 255)
            : new Color32(62, 45, 0, 255);
    }

    private void SendReportWebRequest(string message, string email)
    {
        // Without a connection, the NoInternet window is queued and nothing is sent, so the
        // cooldown does not start.
        if (!NetworkManager.checkInternetQuick())
        {
            WindowManager.instance.AddWindowToQueue<NoInternetWindow>();
            return;
        }

        var messageLower = message.ToLower();
        var emailLower = email.ToLower();

        // Posts a user/report request with the user's ID and aka plus the lowercased address and
        // message. The returned result is polled by the coroutine.
        var requestParams = new Dictionary<string, string>
        {
            {"ctr", "user"},
            {"act", "report"},
            {"uID", SocialNetworking.instance.UserId},
            {"aka", SocialNetworking.instance.UserAka},
            {"email", emailLower},
            {"msg", messageLower}
        };

        var result = WebRequestPost.StartSocketWebRequest(requestParams, WebRequestPost.RouteType.NULL);

        StartCoroutine(ReportRequestCoroutine(result));
    }

    private IEnumerator ReportRequestCoroutine(WebRequestResult result)
    {
        // Polls every WebRequestPost.WAIT seconds until finish is set.
        while (!result.finish)
        {
            yield return new WaitForSeconds(WebRequestPost.WAIT);
        }
        var responseObject = result.resultString;

        // An empty response ends silently, with no window and no cooldown.
        if (string.IsNullOrEmpty(responseObject))
        {
            yield break;
        }

        // Only the exact string ERROR counts as failure; any other non-empty reply is treated as
        // success.
        if (responseObject == "ERROR")
        {
            WindowManager.instance.helper.OpenSimpleWindow(0, WindowPriority.OverOtherWindows, null, SimpleWindowType.Error);
        }
        else
        {
            WindowManager.instance.helper.OpenSimpleWindow(0, WindowPriority.OverOtherWindows, null, SimpleWindowType.MessageCallback);
            // The cooldown starts, and both inputs are cleared through value and label text so the
            // fields show empty at once.
            _canSendMessage = false;
            StartCoroutine(MessageDelay());
            messageInput.value = string.Empty;
            messageInput.label.text = string.Empty;
            emailInput.value = string.Empty;
            emailInput.label.text = string.Empty;
        }
    }

    IEnumerator MessageDelay()
    {
        // Waits five minutes before another report is allowed.
        yield return new WaitForSeconds(300);
        _canSendMessage = true;
    }

    public void ShowHideFPS()
    {
        // Hiding sets alpha to 0 rather than disabling the label; showing sets opaque black.
        // SetBasicOptions starts _showFPS as true without changing the label.
        if (_showFPS)
        {
            _showFPS = false;
            fpsLabel.color = new Color32(255, 255, 255, 0);
        }
        else
        {
            _showFPS = true;
            fpsLabel.color = new Color32(0, 0, 0, 255);
        }
    }

    #region Window Common

    public override void OpenWindow(int id, Hashtable contentParams = null)
    {
        base.OpenWindow(id);
        // Scales in from 0.01 to the current scale over 0.5s.
        iTween.ScaleFrom(gameObject, iTween.Hash("scale", new Vector3(0.01f,0.01f,1), "time", 0.5f));
        settingsScrollController.PlayStartTween();
        settingsScrollController.SwitchUIPanels();
        // Social button states are recomputed on each opening, since the login state may have
        // changed while the window was closed.
        CheckSocialButtons();
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        // Volumes changed by the sliders are saved on every close.
        SoundManager.Instance.SaveVolumeToPrefs();
        // If the window is closed during the opening ScaleFrom tween, the scale is forced back to
        // 1 so the next ScaleFrom animates to full size.
        if (transform.localScale.x < 1)
        {
            transform.localScale = Vector3.one;
        }
        base.CloseWindow(CascadeClose);
    }
    #endregion
}
