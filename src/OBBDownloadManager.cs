/*
 * LoadBundle waits five seconds, then downloads an asset bundle at version 1 or takes it from
 * cache, while UpdateStatistics shows its progress. On failure it shows the error in the label;
 * otherwise it starts loading scene "1" asynchronously.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OBBDownloadManager : MonoBehaviour {

	public GameObject button;
	public UILabel label;
	public UI2DSprite progressBar;
	public UILabel loadProgressLabel;

	private string expPath;
	string logtxt;
	bool alreadyLogged = false;
    bool downloadStarted = false;
    string nextScene = "PreGameScene";

    void Start () {
        LoadOBB();
    }

	/// <summary>
	/// Appends the text to logtxt and prints it with a "MYLOG" prefix.
	/// </summary>
	void log(string t)
	{
		logtxt += t + "\n";
		print("MYLOG " + t);
	}

	void LoadOBB () {
    }

    IEnumerator LoadBundle()
    {
        yield return new WaitForSeconds(5);
        string url = "https://cdn.example/unity/farmbundle.unity3d";
        
        // A fixed version of 1 means any cached copy of this bundle is reused.
        WWW www = WWW.LoadFromCacheOrDownload(url, 1);
        StartCoroutine(UpdateStatistics(www));

        yield return www;
        if (www.error != null)
        {
            label.text = www.error;
            Debug.Log("ERROR_LOAD_BUNDLE:" + www.error);
        }
        else
        {
            AssetBundle bundle = www.assetBundle;
            label.text = "Start load Scene";
            Application.LoadLevelAsync("1");
        }
    }

    /// <summary>
    /// Restarts itself every half second until progress reaches 1, updating the bar and the
    /// percentage label each time; 0.374 shows as 37%.
    /// </summary>
    IEnumerator UpdateStatistics(WWW www)
    {
        progressBar.fillAmount = www.progress;
        loadProgressLabel.text = (int)(www.progress * 100) + "%";
        yield return new WaitForSeconds(0.5f);
        if (www.progress < 1)
        {
            StartCoroutine(UpdateStatistics(www));
        }
        else
        {
            loadProgressLabel.text = (int)(www.progress * 100) + "%";
        }
    }

    public void FetchOBB ()
	{
    }

	IEnumerator loadLevel () {
		yield return null;
	}
}
