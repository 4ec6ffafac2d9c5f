/*
 * Scene component that sends signed form POSTs with Unity's WWW and offers two internet checks.
 * POST builds the form, starts WaitForRequest as a coroutine and returns the WWW at once.
 * CheckInternet is a coroutine that caches its result for IsInternetConnected, while
 * checkInternetQuick does a blocking DNS lookup. WebRequestPost reads url, urlStat and
 * crcStringProp from the scene instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using CustomLogger;
using Newtonsoft.Json;
using UnityEngine;

public class NetworkManager : MonoBehaviour
{
    /// <summary>
    /// Starts as an empty delegate, so it can be invoked without a null check.
    /// </summary>
    public static Action OnNoInternetFound = () => { };

    private static NetworkManager _instance;
    public string urlCheck;
    [SerializeField] private string crcString;
    private bool internetConnected = false;

    /// <summary>
    /// Found with FindObjectOfType on first use and cached; it is null if no NetworkManager is in
    /// the scene.
    /// </summary>
    public static NetworkManager instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<NetworkManager>();
            return _instance;
        }
    }

    public string url
    {
        get { return "http://t-mob1.game.example"; }
    }

    public string urlStat
    {
        get { return "http://t-mob1.game.example"; }
    }

    public string crcStringProp { get { return crcString; } }

    public WWW POST(Dictionary<string, string> post)
    {
        // The signature input is the crc key, then the values in dictionary enumeration order with
        // no separators, then the timestamp; e.g. key K, values gamedata and getdiff, and time
        // 1000 give the MD5 of Kgamedatagetdiff1000.
        string str = post.Aggregate(string.Empty, (current, pair) => current + pair.Value);
        int unixTimeStamp = UnixTime.instance.GetNowTime();
        string sig = crcString + str + unixTimeStamp;
        sig = Md5Sum(sig);
        string jsonPost = JsonConvert.SerializeObject(post);
        WWWForm form = new WWWForm();
        form.AddField("data", jsonPost);
        form.AddField("crc", sig);
        form.AddField("pid", unixTimeStamp);

        WWW www = new WWW(url, form);
        StartCoroutine(WaitForRequest(www));
        return www;
    }

    IEnumerator WaitForRequest(WWW www)
    {
        yield return www;

        // check for errors
        if (www.error == null)
        {
            ParseAnswer(www.text);
        }
        else
        {
            DebugLogger.Log(this, "Error with Request:" + www.error, LogColor.Gray);
        }
    }

    public IEnumerator CheckInternet()
    {
        WWW www = new WWW("https://www.google.com");
        yield return www;

        internetConnected = string.IsNullOrEmpty(www.error);
    }

    /// <summary>
    /// Blocks on a DNS lookup; only a SocketException counts as offline and raises
    /// OnNoInternetFound.
    /// </summary>
    public static bool checkInternetQuick()
    {
        try
        {
            System.Net.IPHostEntry host = System.Net.Dns.GetHostEntry("www.google.com");
            return true;
        }
        catch (System.Net.Sockets.SocketException)
        {
            OnNoInternetFound();
            return false;
        }
    }

    /// <summary>
    /// Returns the result cached by the last finished CheckInternet run, which is false before any
    /// run.
    /// </summary>
    public bool IsInternetConnected()
    {
        return internetConnected;
    }

    private static string Md5Sum(string strToEncrypt)
    {
        System.Text.UTF8Encoding ue = new UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);

        // Each byte becomes two lowercase hex digits, e.g. 10 gives 0a, so the 16-byte hash is
        // already 32 characters and the final pad leaves it unchanged.
        string hashString = hashBytes.Aggregate(string.Empty, (current, t) => current + Convert.ToString(t, 16).PadLeft(2, '0'));

        return hashString.PadLeft(32, '0');
    }

    private static string GetMd5Hash(System.Security.Cryptography.HashAlgorithm md5Hash, string input)
    {
        // Convert the input string to a byte array and compute the hash
        byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));
        var sBuilder = new StringBuilder();
        // Loop through each byte of the hashed data 
        // and format each one as a hexadecimal string
        for (int i = 0; i < data.Length; i++)
        {
            sBuilder.Append(data[i].ToString("x2"));
        }

        return sBuilder.ToString();
    }

    private static void ParseAnswer(string text)
    {
    }
}
