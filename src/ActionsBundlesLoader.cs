/*
 * Loads the actions_json bundle after the shared bundle downloads finish, and keeps its parsed
 * JSON for other code. Awake starts a coroutine that polls
 * AssetBundleLoader.instance.IsBundlesLoaded every frame. It then loads the bundle through the
 * AssetBundleLoader on the same object, joins the text asset's lines and parses them with LitJson.
 * Callers should check BundlesWasCached before they read GetActionsJsonData, which stays null when
 * the text is empty.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using System.IO;

public class ActionsBundlesLoader : MonoBehaviour
{
    private static ActionsBundlesLoader _instance;
    AssetBundleLoader assetsLoader;
    JsonData actionsData;
    bool actionsBundlesCached;
    string assetBundleName = "actions_json";

    public static ActionsBundlesLoader instance
    {
        get
        {
            if (_instance == null) {
                _instance = FindObjectOfType<ActionsBundlesLoader>();
            }
            return _instance;
        }
    }

    void Awake()
    {
        assetsLoader = GetComponent<AssetBundleLoader>();
        DontDestroyOnLoad(gameObject);
        StartCoroutine(Wait());
    }

    IEnumerator Wait()
    {
        while (!AssetBundleLoader.instance.IsBundlesLoaded)
        {
            yield return null;
        }
        yield return StartCoroutine(assetsLoader.LoadAloneBundle(assetBundleName));
        // The cast works because LoadAloneBundle stores the single Object itself, not an array,
        // when a bundle holds exactly one asset.
        TextAsset textAsset = assetsLoader.AloneBundles[assetBundleName] as TextAsset;
        var assetStream = new MemoryStream(textAsset.bytes);
        var streamReader = new StreamReader(assetStream);
        string finString = string.Empty;
        // Lines are joined with no separator, so line breaks are dropped; JSON accepts this
        // because whitespace between tokens is optional.
        while(!streamReader.EndOfStream) {       
            finString += streamReader.ReadLine ();
        }
        streamReader.Close ();

        if (!string.IsNullOrEmpty(finString))
        {
            actionsData = JsonMapper.ToObject(finString);
        }
        actionsBundlesCached = true;
    }

    public bool BundlesWasCached()
    {
        return actionsBundlesCached;
    }

    public JsonData GetActionsJsonData()
    {
        return actionsData;
    }
}
