using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.IO;
using Facebook.Unity;
#if WEATHER
using FurryCollect;
using FurryCollect.WorldWeather;
#endif
using LitJson;
#if UNITY_IPHONE
using UnityEngine.SocialPlatforms;
#endif
#if UNITY_ANDROID
using GooglePlayGames;
#endif
using Debug = UnityEngine.Debug;
using System.Diagnostics;
using SearchUnit;

public class App : MonoBehaviour
{

    public float screenInchFloat;

    public Dictionary<int, List<Unit>> openMapResources = new Dictionary<int, List<Unit>>();

    private static App _instance;

    public Replace CatchReplace;

    public GameObject[] clouds;

    public GameObject friendBonusPrefab;

    public GameObject notificationPrefab;

    private bool _replaceMode;

    public bool landingMode = false;
    public float zCamPos;

    public CameraControl mainCameraControl;

    private JsonData jsonData;

#if UNITY_IPHONE
    public const string SOCIAL = "IPhone";
#elif UNITY_ANDROID
    public const string SOCIAL = "Android";
#endif

    public static Stopwatch st;

    public static App instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<App>();

            return _instance;
        }
    }

    public bool replaceMode
    {
        get { return _replaceMode; }
        set { _replaceMode = value; }
    }

    private int xorKey;

    private float screenInch()
    {
        if (Screen.dpi == 0)
        {
            return 7f;
        }
        else
        {
            float width = Screen.width * Screen.width;
            float height = Screen.height * Screen.height;
            float result = width + height;
            result = Mathf.Sqrt(result);
            result = result / Screen.dpi;

            return result;
        }
    }

    public bool needChangeWorld;

    private string _changeWorldName;
    public string ChangeWorldName
    {
        get
        {
            return _changeWorldName;
        }
    }

    public void SetChangeWorldName(string newChangeWorld, TravelType type)
    {
        if (type == TravelType.Rainbow)
        {
            _changeWorldName = newChangeWorld;
        }
    }

    public string friendId;

    private int sid;

    public bool IsResourceOpen(Resource resource)
    {
        bool result = false;
        int sid = int.Parse(resource.sid);

        try
        {
            if (instance.openMapResources.ContainsKey(sid))
            {
                foreach (Unit unit in instance.openMapResources[sid])
                {
                    if (unit.GetComponent<Replace>().id == resource.replace.id)
                    {
                        result = true;
                        break;
                    }
                }
            }
        }
        catch
        {
            Debug.LogError("FurryCollect: error in resource check!");
        }

        return result;
    }

    public Unit GetOpenResource(int sid)
    {
        Unit unit = null;
        if (openMapResources.ContainsKey(sid))
        {
            List<Unit> units = openMapResources[sid];
            units.Sort(SearchUnitModule.CompareResourceHelp);

            if (units.Count > 0)
            {
                unit = units[0];
            }
        }

        return unit;
    }

    public Unit GetOpenResource(List<int> sids)
    {
        Unit unit = null;
        foreach (int sid in sids)
        {
            unit = GetOpenResource(sid);
            if (unit != null)
                return unit;
        }

        return unit;
    }

    public void AddOpenResource(Unit unit)
    {
        int sid = int.Parse(unit.sid);
        if (openMapResources.ContainsKey(sid))
        {
            openMapResources[sid].Add(unit);
        }
        else
        {
            List<Unit> units = new List<Unit>();
            units.Add(unit);
            openMapResources.Add(sid, units);
        }
    }

    public void RemoveOpenResource(Unit unit)
    {
        int sid = int.Parse(unit.sid);
        if (openMapResources.ContainsKey(sid))
        {
            List<Unit> units = openMapResources[sid];
            units.Remove(unit);
            if (units.Count == 0)
            {
                openMapResources.Remove(sid);
            }
        }
    }

    public static void WriteFile(string path, string text)
    {
    }

    public static JsonData GetTokenData(JsonData data, string path)
    {
        return JsonDataExtended.GetTokenData(data, path);
    }

    public void EnableDisableCamera(bool setOff)
    {
        SetFadeActive(true);
        if (setOff)
        {
            mainCameraControl.isReplace = true;
            if (mainCameraControl.fadeTween != null)
            {
                mainCameraControl.fadeTween.PlayReverse();
            }
        }
        else
        {
            mainCameraControl.isReplace = false;
            if (mainCameraControl.fadeTween != null)
            {
                mainCameraControl.fadeTween.PlayForward();
            }
        }
    }

    public static string ReadFile(string path)
    {
        TextAsset textAsset = (TextAsset) Resources.Load(path, typeof(TextAsset));
        MemoryStream stream = new MemoryStream(textAsset.bytes);
        StreamReader reader = new StreamReader(stream);
        string text = string.Empty;

        while (!reader.EndOfStream)
        {
            text += reader.ReadLine();
        }
        reader.Close();

        return text;
    }

    private void SetFadeActive(bool value)
    {
        if (mainCameraControl != null && mainCameraControl.fade != null)
        {
            mainCameraControl.fade.SetActive(value);
        }
    }

    public void EnableDisableCamera(bool setOff, bool withFade, bool withHideInterface)
    {
        SetFadeActive(true);
        if (setOff)
        {
            mainCameraControl.isReplace = true;
            if (withFade && mainCameraControl.fadeTween != null)
            {
                mainCameraControl.fadeTween.PlayReverse();
            }
        }
        else
        {
            mainCameraControl.isReplace = false;
            if (withFade && mainCameraControl.fadeTween != null)
            {
                mainCameraControl.fadeTween.PlayForward();
            }
        }
    }

    public void EnableDisableFade(bool enable)
    {
        if (enable)
        {
            if (mainCameraControl.fadeTween != null)
            {
                mainCameraControl.fadeTween.PlayReverse();
            }
        }
        else
        {
            if (mainCameraControl.fadeTween != null)
            {
                mainCameraControl.fadeTween.PlayForward();
            }
        }
    }

    public void InitScreenInch()
    {
        screenInchFloat = this.screenInch();
    }
}

public static class JsonDataExtended {
    public static int GetZeroInt(this JsonData data)
    {
        var zeroData = data[0];
        var result = int.Parse(zeroData.ToString());
        return result;
    }

    public delegate bool CheckForConcreteType(JsonData data);

    private static bool CanGetZero(JsonData data) {
        if (!data.IsArray) return false;
        return data.Count > 0;
    }

    private static bool CheckForInt(JsonData data) {
        var zeroData = data[0];
        int outInt;
        var result = int.TryParse(zeroData.ToString(), out outInt);
        return result;
    }

    public static CheckForConcreteType GetConcreteCheckFunc(Type convertedType)
    {
        if (convertedType == typeof(int))
        {
            return CheckForInt;
        }

        return null;
    }

    public static bool CanGetZero(this JsonData data, Type convertedType) {
        if (!CanGetZero(data)) return false;
        var func = GetConcreteCheckFunc(convertedType);

        return func != null && func(data);
    }

    public static JsonData GetTokenData(this JsonData data, string path)
    {
        foreach (var key in path.Split('/'))
        {
            int index;
            if (data != null && data.IsArray && int.TryParse(key, out index) && index >= 0 && index < data.Count) data = data[index];
            else if (data != null && data.IsObject && data.Keys.Contains(key)) data = data[key];
            else return null;
        }
        return data;
    }

    public static int GetInt(this JsonData data, string field) {
        int result = 0;
        if (!data.Keys.Contains(field)) return result;
        var tempData = data[field];
        int.TryParse(tempData.ToString(), out result);
        return result;
    }
}
