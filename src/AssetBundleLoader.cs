/*
 * Downloads the asset bundles listed in a remote dependency manifest, keeps them cached by version
 * and loads their assets on demand. Initialize waits for server time and restores the stored
 * versions and the sid-to-bundle map. It then fetches and merges the manifest, saves the result,
 * and starts the bulk pre-download and language loading. CheckAssetBundlesAvailability runs
 * DownloadBundle coroutines, at most five at once, while RefreshDownloadProgress updates
 * DownloadProgress until IsBundlesLoaded is set. Later, AddToPrefabsManager and LoadAloneBundle
 * pull bundles from the cache; through loadedBundles, concurrent requests for the same bundle wait
 * for the first one.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CustomLogger;
using SaveManagerNamespace;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AssetBundleLoader : MonoBehaviour
{
    private static AssetBundleLoader _instance;

    /// <summary>
    /// Assets from bundles loaded by LoadAloneBundle, keyed by bundle name: the single Object when
    /// the bundle holds one asset, otherwise the whole Object array.
    /// </summary>
    public Dictionary<string, object> AloneBundles = new Dictionary<string, object>();

    /// <summary>
    /// Maps a bundle name to the manifest's containType; only bundles with a non-empty containType
    /// get an entry.
    /// </summary>
    private Dictionary<string, string> bundleResourceType = new Dictionary<string, string>();

    /// <summary>
    /// Maps a bundle name to a dictionary with version, hashAssetFile and hashTypeTree strings;
    /// version is the cache version passed to LoadFromCacheOrDownload and is kept between runs.
    /// </summary>
    private Dictionary<string, object> bundleNamesAndVersion;
    /// <summary>
    /// Load state per bundle: false while the first request is in flight, true once its assets are
    /// taken in; a failed load removes the key.
    /// </summary>
    private Dictionary<string, bool> loadedBundles;
    /// <summary>
    /// Maps an asset name (unit sid) to the bundle that contains it; a bundle with no asset names
    /// maps to itself.
    /// </summary>
    private Dictionary<string, object> sidToBundleNameDependency;

    public GameObject island;

    public static AssetBundleLoader instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<AssetBundleLoader>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// WWW requests in flight for the bulk pre-download; its count enforces
    /// MAX_SIMULTANEOUS_DOWNLOAD_COUNT and its entries feed DownloadProgress.
    /// </summary>
    private List<WWW> downloadingProgress;
    private int wwwCountToDownload;
    private int bundlesDownloaded;
    public bool IsBundlesLoaded { get; private set; }
    public float DownloadProgress { get; private set; }

    private const int MAX_SIMULTANEOUS_DOWNLOAD_COUNT = 5;

    /// <summary>
    /// The bulk pre-download skips bundles whose containType is listed here, leaving them to be
    /// loaded on demand.
    /// </summary>
    private readonly string[] forbiddenBundleAutoload = new[] {"LocalesData"};
    private const int CHECK_INTERNET_PERIOD = 10;
    private const int BUNDLES_FOLDER_DOWNLOAD_DELAY = 15;
    private const string DEPENDENCIES_FILE_NAME = "Dependencies.json";
    private string URL = "http://assets.example/resources/AssetBundles/Android/Switch38/";

    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    public IEnumerator Initialize()
    {
        loadedBundles = new Dictionary<string, bool>();
        bundleNamesAndVersion = new Dictionary<string, object>();
        sidToBundleNameDependency = new Dictionary<string, object>();
        downloadingProgress = new List<WWW>();
        bundlesDownloaded = 0;
        while (!UnixTime.instance.IsTimeGet)
        {
            yield return null;
        }
        ReadFromPlayerPrefs(); //дополняет существующие данные
        WWW www = new WWW(URL + DEPENDENCIES_FILE_NAME);
        // Keeps requesting the manifest while the response text holds the 404 marker, waiting
        // BUNDLES_FOLDER_DOWNLOAD_DELAY seconds and recreating the request between tries.
        while (true)
        {
            yield return www;
            if (www.text.Contains("404 Not Found"))
            {
                Debug.LogError("Bundles folder not found!");
                Debug.LogError(URL + DEPENDENCIES_FILE_NAME);
                yield return new WaitForSeconds(BUNDLES_FOLDER_DOWNLOAD_DELAY);
                www.Dispose();
                www = new WWW(URL + DEPENDENCIES_FILE_NAME);
                continue;
            }
            break;
        }
        // Parsing must come after ReadFromPlayerPrefs so stored hashes can be compared and
        // versions raised, and before SaveToPlayerPrefs so the merged result is what gets stored.
        ParseManifest(www.text);
        SaveToPlayerPrefs(); //Обновляет всю дату
        StartCoroutine(CheckAssetBundlesAvailability());

        Lang.PickLanguage();
        StartCoroutine(Lang.LoadLanguageFromBundleAsset());
    }

    public bool ContainsInbundles(string unitSid)
    {
        return sidToBundleNameDependency.ContainsKey(unitSid);
    }

    /// <summary>
    /// Merges the manifest into the sid map and the version table; its top-level keys are bundle
    /// names, each with assetNames and a hash array. A new bundle gets a random starting version. A
    /// known bundle keeps its version when hash[0] matches the stored hashAssetFile; otherwise the
    /// version goes up by one, e.g. a stored 57 becomes 58, so LoadFromCacheOrDownload treats the
    /// cached copy as stale. Only hash[0] is compared; hashTypeTree is just stored.
    /// </summary>
    private void ParseManifest(string jsonstring)
    {
        var myObject = LitJson.JsonMapper.ToObject(jsonstring);
        foreach (var bundlename in myObject.Keys)
        {
            var assetNames = myObject[bundlename]["assetNames"];
            var hashes = myObject[bundlename]["hash"];

            //Если название юнита явялется составляющей bundle файла, тогда в итоге мы получим словарь
            //ключ - название юнита, значение - название bundle-файла
            for (int i = 0; i < assetNames.Count; i++)
            {
                // A sid listed in several bundles ends up mapped to the last of them in manifest
                // order.
                if (!sidToBundleNameDependency.ContainsKey(assetNames[i].ToString()))
                {
                    sidToBundleNameDependency.Add(assetNames[i].ToString(), bundlename);
                }
                else
                {
                    sidToBundleNameDependency[assetNames[i].ToString()] = bundlename;
                }
            }

            //То же самое, что и выше, но для entities
            if (assetNames.Count == 0)
            {
                sidToBundleNameDependency[bundlename] = bundlename;
            }

            // Если bundle файл характеризуется типом контента, то мы ему его присвоим
            if (myObject[bundlename].Keys.Contains("containType"))
            {
                var cont = myObject[bundlename]["containType"];
                if (!string.IsNullOrEmpty(cont.ToString()))
                {
                    bundleResourceType[bundlename] = cont.ToString();
                }
            }

            if (!bundleNamesAndVersion.ContainsKey(bundlename))
            {
                var tDic = new Dictionary<string, object>
                {
                    {"version", Random.Range(2, 200000).ToString()},
                    {"hashAssetFile", hashes[0].ToString()},
                    {"hashTypeTree", hashes[1].ToString()}
                };
                bundleNamesAndVersion.Add(bundlename, tDic);
            }
            else
            {
                var temp = bundleNamesAndVersion[bundlename] as Dictionary<string, object>;
                // A stored entry that is not a dictionary is skipped and its old data is left as
                // it was.
                if (temp == null)
                {
                    DebugLogger.Error(this, "Missing bundles data: " + bundlename + "!");
                    continue;
                }
                if (hashes[0].ToString().Equals(temp["hashAssetFile"].ToString()))
                {
                    continue;
                }
                DebugLogger.Log(this, "Bundle version was upped for: " + bundlename, LogColor.purple);
                var updatedVersion = ((int.Parse(temp["version"].ToString())) + 1).ToString();
                var tDic = new Dictionary<string, object>
                {
                    {"version", updatedVersion},
                    {"hashAssetFile", hashes[0].ToString()},
                    {"hashTypeTree", hashes[1].ToString()}
                };
                bundleNamesAndVersion[bundlename] = tDic;
            }
        }
    }

    private IEnumerator CheckAssetBundlesAvailability()
    {
        // Starts at the number of known bundles and drops by one for each skipped bundle, so it
        // ends as the number of bundles actually downloaded.
        wwwCountToDownload = bundleNamesAndVersion.Keys.Count;
        StartCoroutine(RefreshDownloadProgress());
        foreach (var bundlename in bundleNamesAndVersion.Keys)
        {
            // Waits while five requests are running; each DownloadBundle frees a slot when it
            // removes its request on finish.
            while (downloadingProgress.Count >= MAX_SIMULTANEOUS_DOWNLOAD_COUNT)
            {
                yield return null;
            }

            if (bundleResourceType.ContainsKey(bundlename) && forbiddenBundleAutoload.Contains(bundleResourceType[bundlename]))
            {
                wwwCountToDownload--;
                continue;
            }
            // Not yielded on, so the next bundle can start in the same frame; DownloadBundle adds
            // its request before its first yield, so the limit check above already counts it.
            StartCoroutine(DownloadBundle(bundlename));

        }
        // Waits for the last running requests before marking all bundles as loaded.
        while (downloadingProgress.Count > 0)
        {
            yield return null;
        }
        IsBundlesLoaded = true;
    }

    /// <summary>
    /// Every frame, DownloadProgress = (sum of in-flight progress + finished count) / target count.
    /// E.g. 10 targets, 3 finished and two at 0.5 give (1 + 3) / 10 = 0.4.
    /// </summary>
    private IEnumerator RefreshDownloadProgress()
    {
        while (!IsBundlesLoaded)
        {
            DownloadProgress = 0;
            for (int i = 0; i < downloadingProgress.Count; i++)
            {
                if (downloadingProgress.Count > i)
                {
                    DownloadProgress += downloadingProgress[i].progress;
                }
            }
            DownloadProgress += bundlesDownloaded;
            DownloadProgress /= wwwCountToDownload;
            yield return null;
        }
    }

    /// <summary>
    /// Downloads one bundle into the cache at its stored version without loading its assets, and
    /// tracks the request in downloadingProgress until it is done. While it waits, every
    /// CHECK_INTERNET_PERIOD seconds it runs a quick connectivity check; when that fails outside
    /// PreGameScene, it queues a NoInternetWindow.
    /// </summary>
    private IEnumerator DownloadBundle(string bundleName)
    {
        var bundleData = bundleNamesAndVersion[bundleName] as Dictionary<string, object>;
        if (bundleData == null)
        {
            DebugLogger.Error(this, "Missing bundles data: " + bundleName + "!");
            yield break;
        }

        WWW www = WWW.LoadFromCacheOrDownload(URL+ bundleName, int.Parse(bundleData["version"].ToString()));
        downloadingProgress.Add(www);

        float time = Time.timeSinceLevelLoad;
        while (!www.isDone)
        {
            if(Time.timeSinceLevelLoad > time + CHECK_INTERNET_PERIOD)
            {
                if(!NetworkManager.checkInternetQuick())
                {
                    if(SceneManager.GetActiveScene().name != "PreGameScene")
                        WindowManager.instance.AddWindowToQueue<NoInternetWindow>(WindowPriority.Normal);
                }
                time = Time.timeSinceLevelLoad;
            }
            yield return null;
        }

        downloadingProgress.Remove(www);
        www.Dispose();
        bundlesDownloaded++;
    }

    /// <summary>
    /// Loads the bundle for a unit sid, or the territory_&lt;sid&gt; bundle when isUnit is false.
    /// Each GameObject in it is registered with PrefabsManager: as a unit if a Unit component is in
    /// its children, otherwise as a territory. The first caller sets the bundle to false in
    /// loadedBundles and does the load; later callers go straight to the wait at the end. On a load
    /// error the key is removed, which also ends the other callers' wait.
    /// </summary>
    public IEnumerator AddToPrefabsManager(string sid, bool isUnit = true)
    {
        var assetBundleName = isUnit ? FindContainingAssetBundle(sid) : "territory_" + sid;
        if (assetBundleName == null)
        {
            yield break;
        }
        while (!Caching.ready)
        {
            yield return new WaitForSeconds(0.5f);
            yield return null;
        }
        string assetBundleNameURL = URL + assetBundleName;
        if (!loadedBundles.ContainsKey(assetBundleName))
        {
            loadedBundles.Add(assetBundleName, false);
            var bundleData = bundleNamesAndVersion[assetBundleName] as Dictionary<string, object>;
            if (bundleData == null)
            {
                DebugLogger.Error(this, "Missing bundles data: " + assetBundleName + "!");
                yield break;
            }
            WWW www = WWW.LoadFromCacheOrDownload(assetBundleNameURL, int.Parse(bundleData["version"].ToString()));

            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                AssetBundle assetBundle = www.assetBundle;
                GameObject[] assets = assetBundle.LoadAllAssets<GameObject>();
                foreach (GameObject item in assets)
                {
                    if (item.GetComponentInChildren<Unit>())
                    {
                        PrefabsManager.instance.AddUnit(item.name, item);
                    }
                    else
                    {
                       PrefabsManager.instance.AddTerritory(item.name, item);
                    }
                }
                // Unload(false) releases the bundle itself but keeps the loaded prefabs alive for
                // PrefabsManager.
                assetBundle.Unload(false);

                www.Dispose();
                loadedBundles[assetBundleName] = true;
            }
            else
            {
                DebugLogger.Error(this, www.error);
                loadedBundles.Remove(assetBundleName);
            }
        }
        while (loadedBundles.ContainsKey(assetBundleName) && !loadedBundles[assetBundleName])
        {
            yield return null;
        }
    }


    /// <summary>
    /// The Select is lazy, so each StartCoroutine runs only when the returned enumerator is
    /// advanced. A caller that yields on it therefore waits on each yielded Coroutine, and the
    /// loads run one after another.
    /// </summary>
    public IEnumerator AddToPrefabsManager(IEnumerable<string> sids, bool isUnit = true)
    {
        return sids.Select(sid => StartCoroutine(AddToPrefabsManager(sid, isUnit))).GetEnumerator();
    }

    /// <summary>
    /// An unknown sid is logged and gives null, which makes AddToPrefabsManager return without
    /// loading anything.
    /// </summary>
    private string FindContainingAssetBundle(string sid)
    {
        if (sidToBundleNameDependency.ContainsKey(sid))
        {
            return sidToBundleNameDependency[sid].ToString();
        }
        Debug.LogError("Not found int AssetBundle sid: " + sid);
        return null;
    }


    /// <summary>
    /// When the stored strings are non-empty, replaces the fresh dictionaries set up by Initialize
    /// with the stored JSON, so ParseManifest compares against the last run's hashes and versions.
    /// </summary>
    private void ReadFromPlayerPrefs()
    {
        object oTemp = PrefsManager.GetObj(PrefsTypes.BundleVersionData);
        string json = oTemp.ToString();
        if (json != string.Empty)
        {
            bundleNamesAndVersion = new Dictionary<string, object>();
            bundleNamesAndVersion = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
        }
        object oTemp2 = PrefsManager.GetObj(PrefsTypes.SidToBundleNameDependency);
        string json2 = oTemp2.ToString();
        if (json2 == string.Empty)
        {
            return;
        }
        sidToBundleNameDependency = new Dictionary<string, object>();
        sidToBundleNameDependency = MiniJSON.Json.Deserialize(json2) as Dictionary<string, object>;
    }

    /// <summary>
    /// Serializes both maps with MiniJSON under their PrefsTypes keys, in the format
    /// ReadFromPlayerPrefs reads back.
    /// </summary>
    private void SaveToPlayerPrefs()
    {
        string jsondataBundles = MiniJSON.Json.Serialize(bundleNamesAndVersion);
        PrefsManager.SetObj(PrefsTypes.BundleVersionData, jsondataBundles);
        string jsondata = MiniJSON.Json.Serialize(sidToBundleNameDependency);
        PrefsManager.SetObj(PrefsTypes.SidToBundleNameDependency, jsondata);
    }

    /// <summary>
    /// Loads a bundle by name into AloneBundles instead of PrefabsManager; it does nothing for a
    /// name missing from the version table. Concurrent calls share one load through loadedBundles,
    /// as in AddToPrefabsManager.
    /// </summary>
    public IEnumerator LoadAloneBundle(string assetName)
    {
        while (!Caching.ready)
        {
            yield return null;
        }
        if (!bundleNamesAndVersion.ContainsKey(assetName))
        {
            yield break;
        }
        string assetBundleNameURL = URL + assetName;
        if (!loadedBundles.ContainsKey(assetName))
        {
            loadedBundles.Add(assetName, false);
            int version = int.Parse((bundleNamesAndVersion[assetName] as Dictionary<string, object>)["version"].ToString());
            WWW www = WWW.LoadFromCacheOrDownload(assetBundleNameURL, version);
            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                AssetBundle assetBundle = www.assetBundle;
                Object[] assets = assetBundle.LoadAllAssets();
                if (assets.Length == 1)
                {
                    AloneBundles.Add(assetName, assets[0]);
                }
                else
                {
                    AloneBundles.Add(assetName, assets);
                }
                assetBundle.Unload(false);

                www.Dispose();
                loadedBundles[assetName] = true;
            }
            else
            {
                // On failure it reports the error and stops every coroutine running on this
                // component. It unloads any partial bundle together with its objects, restarts
                // Initialize from the beginning and flags LoadManager that loading had errors.
                ActionsFromServer.SendErrorToServer(www.error);
                Debug.LogError(www.error);
                StopAllCoroutines();
                AssetBundle failedBundle = www.assetBundle;
                if (failedBundle != null)
                {
                    failedBundle.Unload(true);
                }
                StartCoroutine(Initialize());
                LoadManager.LoadCompletedWithoutErrors = false;
                yield break;
            }
        }
        while (!loadedBundles[assetName])
        {
            yield return null;
        }
    }

    /// <summary>
    /// On resume while PreGameScene is active, stops running downloads and reruns Initialize from
    /// the start.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            if (SceneManager.GetActiveScene().name == "PreGameScene")
            {
                StopAllCoroutines();
                StartCoroutine(Initialize());
            }
        }
    }

    /// <summary>
    /// Forgets which bundles were loaded, so later AddToPrefabsManager or LoadAloneBundle calls
    /// fetch them again.
    /// </summary>
    public void ClearLoadedBundlesList()
    {
        loadedBundles.Clear();
        loadedBundles = new Dictionary<string, bool>();
    }

    /// <summary>
    /// E.g. DownloadProgress 0.4 with 3 of 10 bundles gives "40% (3/10)"; the percentage is
    /// truncated, not rounded.
    /// </summary>
    public string DownloadProgressString()
    {
        return (int)(DownloadProgress * 100) + "%" + " (" + bundlesDownloaded + "/" + wwwCountToDownload + ")";
    }
}
