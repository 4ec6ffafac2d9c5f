/*
 * Offline notice with a retry button. CheckInternet closes the window and, half a second later,
 * asks UnixTime for the server time. In the pre-game scene, a successful check restarts asset
 * bundle loading. The window also closes itself whenever a server time sync is reported, and it
 * listens for that from Start until OnDestroy.
 */
using System.Collections;
using UnityEngine;

public class NoInternetWindow : Window
{

    [SerializeField] private UILabel message;
    [SerializeField] private UILabel updateLabel;

    private void Start () {
        updateLabel.text = "Обновить";
        message.text = "Нет подключения к интернету";
        UnixTime.OnServerTimeSync += OnSync;
    }

    private void OnDestroy() {
        UnixTime.OnServerTimeSync -= OnSync;
    }

    private void OnSync() {
        CloseWindow();
    }

    public void CheckInternet() {
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySingle("Click");
        }
        CloseWindow();
        // Invoke finds the method by its name as a string, so renaming WaitCheckInternet means
        // changing this string as well.
        Invoke("WaitCheckInternet", 0.5f);
    }

    private void WaitCheckInternet()
    {
        bool status = UnixTime.instance.CheckServerTimeWebRequest();

        if (Application.loadedLevelName == "PreGameScene" && status)
        {
            // Stopping the loader's coroutines first keeps any earlier Initialize run from
            // continuing alongside the new one.
            AssetBundleLoader.instance.StopAllCoroutines();
            AssetBundleLoader.instance.StartCoroutine(AssetBundleLoader.instance.Initialize());
        }
    }

    public override void OpenWindow(int id, Hashtable contentParams = null)
    {
        base.OpenWindow(id);
        if (Application.loadedLevelName != "PreGameScene" && WaitToLoadWindow.instance != null)
        {
            WaitToLoadWindow.instance.CloseWindow();
        }
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        base.CloseWindow(CascadeClose);
    }
}
