/*
 * Loads the localized strings for one language code into a static dictionary and exposes them
 * through LocaleDictionary, whose indexer returns the key itself when no translation is found.
 * PickLanguage has to run first, because every loader builds its path or bundle name from
 * pickedLanguage. The strings can come from a comma-separated text resource, a LocalesData
 * scriptable object or an asset bundle. Each loader replaces both localeDictionary and
 * _localeDictionary. TranslateGameData walks JSON game data and passes strings containing a colon
 * through Locale.__e.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CustomLogger;
using SaveManagerNamespace;
using LitJson;
using UnityEngine;

public class Lang {

	/// <summary>
	/// A thin view over the static _localeDictionary, so every instance reads the same data.
	/// </summary>
	public class LocaleDictionary
    {
        public string this[string index]
        {
            get
            {
                // Any failure falls back to the key. A missing key returns the key itself, for
                // example "btn_ok" yields "btn_ok", and so does a lookup before any language has
                // been loaded.
                try
                {
                    return _localeDictionary[index];
                }
                catch
                {

                    return index;
                }
            }
        }

        public bool ContainsKey(string key)
        {
            return _localeDictionary.ContainsKey(key);
        }
    }


    public static LocaleDictionary localeDictionary;
    public static string pickedLanguage;
    private static Dictionary<string, string> _localeDictionary;
    private static Dictionary<string, string> languagesRelation;

    private static void LoadLanguageFromJson()
    {
        localeDictionary = new LocaleDictionary();
        _localeDictionary = new Dictionary<string, string>();

        // Resource path is "Locales/" plus the language code, for example "Locales/en".
        var readFile = (TextAsset)Resources.Load("Locales/" + pickedLanguage, typeof(TextAsset));
        var ms = new MemoryStream(readFile.bytes);
        using (var sr = new StreamReader(ms))
        {
            string line;
            while ((line = sr.ReadLine()) != null)
            {
                // Empty lines and lines starting with a backslash are skipped.
                if (line.Length == 0 || line[0] == '\\')
                    continue;

                // Splits only at the first comma, so values may contain commas: `greet,"Hi, you"`
                // gives key greet and value `"Hi, you"`.
                var data = line.Split(new[] { ',' }, 2);
                // When a key appears more than once, the first occurrence wins.
                if (!_localeDictionary.ContainsKey(data[0]))
                {
                    var a = 0;
                    try
                    {
                        // A line with no comma has no second part; the resulting exception is
                        // caught and the line is logged and skipped.
                        a = data[1].Length - 2;
                    }
                    catch
                    {
                        DebugLogger.Error(null, line, LogColor.teal);
                        continue;
                    }

                    // Strips the first and last characters when the value starts with a quote:
                    // `"Hi, you"` has length 9, so a is 7 and Substring(1, 7) gives `Hi, you`.
                    // Doubled quotes then become single ones, so `""x""` turns into `"x"`.
                    if (a > 0 && data[1][0] == '\"') data[1] = data[1].Substring(1, (a));
                    data[1] = data[1].Replace("\"\"", "\"");
                    _localeDictionary.Add(data[0], data[1]);
                }
            }
        }
    }

    private static void LoadLanguageFromSciptableObject()
    {
        localeDictionary = new LocaleDictionary();
        var readLocale =
            Resources.Load("ScriptableObjects/Locale/" + pickedLanguage, typeof(LocalesData)) as LocalesData;
        // Uses the scriptable object's dictionary directly as the lookup table.
        _localeDictionary = readLocale.localDict.AsDictionary;
    }

    /// <summary>
    /// True while a language bundle is being loaded, so callers can wait on it.
    /// </summary>
    public static bool waitBundle { get; private set; }
    public static System.Collections.IEnumerator LoadLanguageFromBundleAsset()
    {
        var bundleLoader = AssetBundleLoader.instance;
        // The bundle is loaded only if AloneBundles does not already hold it; a cached bundle is
        // used directly.
        if (!bundleLoader.AloneBundles.ContainsKey(pickedLanguage))
        {
            waitBundle = true;
            yield return bundleLoader.LoadAloneBundle(pickedLanguage);
        }

        localeDictionary = new LocaleDictionary();
        var ld = bundleLoader.AloneBundles[pickedLanguage] as LocalesData;
        _localeDictionary = ld.localDict.AsDictionary;
        waitBundle = false;
    }

    

    public static void PickLanguage()
    {
		var picked = PrefsManager.GetObj(PrefsTypes.CurrentLanguage).ToString();

		// An empty stored value means no language has been chosen yet, so one is derived from the
		// system language and saved.
		if (picked == string.Empty)
        {
            // Russian, Ukrainian, Belarusian and Kazakh all map to "ru"; any system language not
            // listed falls back to "en".
            languagesRelation = new Dictionary<string, string>
            {
                {SystemLanguage.Russian.ToString(), "ru"},
                {SystemLanguage.Ukrainian.ToString(), "ru"},
                {SystemLanguage.Belarusian.ToString(), "ru"},
                {SystemLanguage.Kazakh.ToString(), "ru"},

                {SystemLanguage.English.ToString(), "en"},
                {SystemLanguage.German.ToString(), "de"},
                {SystemLanguage.Polish.ToString(), "pl"},
                {SystemLanguage.Spanish.ToString(), "es"},
                {SystemLanguage.French.ToString(), "fr"},
                {SystemLanguage.Italian.ToString(), "it"},
                {SystemLanguage.Dutch.ToString(), "nl"},
                {SystemLanguage.Portuguese.ToString(), "pt"}
            };

            var currentLanguage = Application.systemLanguage.ToString();

            pickedLanguage = languagesRelation.ContainsKey(currentLanguage) ? languagesRelation[currentLanguage] : "en";

			PrefsManager.SetObj(PrefsTypes.CurrentLanguage, pickedLanguage);

        }
        else
        {
            pickedLanguage = picked;
        }
    }

    public static string GetCurrLanguage()
    {
        return pickedLanguage;
    }

    public static void TranslateGameData(JsonData data)
    {
        for (var i = 0; i < data.Count; i++)
        {
            var elem = data[i];

            if (elem == null)
                continue;

            // Recurses only into objects; arrays are not descended into. Strings with a colon, for
            // example "item:sword", are replaced in place by Locale.__e's result.
            if (elem.IsObject)
                TranslateGameData(elem);
            else if (elem.IsString && elem.ToString().IndexOf(':') != -1)
                data[i] = Locale.__e(elem.ToString(), null);
        }
    }
}
