/*
 * Translates a key through Lang.localeDictionary and fills it with parameters taken left to right.
 * The text is split around bracketed plural groups. Each group and each %s or %d placeholder uses
 * parameters chunk by chunk, and any parameters left over fill placeholders in the joined result.
 * With no parameters, the translation is returned with its placeholders removed.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using LitJson;

public class Locale : MonoBehaviour {
    public static JsonData data;

    /// <summary>
    /// Plain concatenation, used by Aggregate to join the chunks back into one string.
    /// </summary>
    static Func<string, string, string> flk = (current, _chunk) => current + _chunk;

    public static string __e(string text, params string[] p)
    {
        if (p != null && p.Length > 0)
        {
            if (Lang.localeDictionary.ContainsKey(text))
            {
                text = Lang.localeDictionary[text];
            }

            // The capturing group keeps each [...] group as its own chunk, so "You have [%d
            // item|%d items|%d items] left" splits into three chunks.
            string[] chunks = Regex.Split(text, @"(\[.*?\])");

            int parameterIndex = 0;

            for (int i = 0; i < chunks.Length; i++)
            {
                string chunk = chunks[i];

                if (chunk.IndexOf('[') == 0)
                {
                    chunk = chunk.Substring(1, chunk.Length - 2);

                    // Form 0 is used for numbers ending in 1, form 1 for endings 2 to 4, and form
                    // 2 for every other number and for the teens 11 to 19.
                    string[] words = chunk.Split('|');

                    string parameter = p[parameterIndex];
                    parameterIndex++;

                    int number;

                    // A non-integer parameter is still used up, and the group is left in the
                    // output with its brackets.
                    if (!int.TryParse(parameter, out number)) // if not parameter is integer value. 
                        continue;

                    int wordCase = 0;
                    int index;

                    // Example: 21 gives remainder 1 and 21 % 100 = 21, so form 0; 12 gives 2 but
                    // is a teen, so form 2; 5 falls to default, form 2. Negative numbers give
                    // negative remainders and also use form 2.
                    switch(number % 10)
                    {
                        case 1:
                            wordCase = number % 100 < 11 || number % 100 > 19 ? 0 : 2;

                            index = words[wordCase].IndexOf("%d", StringComparison.OrdinalIgnoreCase);

                            chunks[i] = words[wordCase].Remove(index, 2);

                            chunks[i] = chunks[i].Insert(index, parameter);

                            break;

                        case 2:
                            wordCase = number % 100 < 11 || number % 100 > 19 ? 1 : 2;

                            index = words[wordCase].IndexOf("%d", StringComparison.OrdinalIgnoreCase);

                            chunks[i] = words[wordCase].Remove(index, 2);
                            chunks[i] = chunks[i].Insert(index, parameter);


                            break;
                        case 3:
                            wordCase = number % 100 < 11 || number % 100 > 19 ? 1 : 2;

                            index = words[wordCase].IndexOf("%d", StringComparison.OrdinalIgnoreCase);

                            chunks[i] = words[wordCase].Remove(index, 2);
                            chunks[i] = chunks[i].Insert(index, parameter);

                            break;
                        case 4:
                            wordCase = number % 100 < 11 || number % 100 > 19 ? 1 : 2;

                            index = words[wordCase].IndexOf("%d", StringComparison.OrdinalIgnoreCase);

                            chunks[i] = words[wordCase].Remove(index, 2);
                            chunks[i] = chunks[i].Insert(index, parameter);

                            break;
                        default:
                            index = words[2].IndexOf("%d", StringComparison.OrdinalIgnoreCase);

                            chunks[i] = words[2].Remove(index, 2);
                            chunks[i] = chunks[i].Insert(index, parameter);

                            break;
                    }

                    continue;
                }


                // Plain chunks take parameters while they still hold %s or %d; the first chunk
                // without one stops the loop, so the remaining parameters go to later chunks.
                while (parameterIndex < p.Length)
                {
                    if (chunks[i].Contains("%s") || chunks[i].Contains("%d"))
                    {
                        string parameter = p[parameterIndex];
                        parameterIndex++;

                        int index;
                        int parameterInt;

                        // Exactly one branch runs. A non-numeric parameter fills %s first and a
                        // numeric one fills %d first, each falling back to the other placeholder.
                        // For example, "%d of %s" with "3" and "gold" gives "3 of gold".
                        if (!int.TryParse(parameter, out parameterInt))
                        {
                            if (chunks[i].Contains("%s") || chunks[i].Contains("%d"))
                            {
                                index = chunks[i].IndexOf(chunks[i].Contains("%s") ? "%s" : "%d", StringComparison.OrdinalIgnoreCase);
                                chunks[i] = chunks[i].Remove(index, 2);
                                chunks[i] = chunks[i].Insert(index, parameter);
                            }  
                        }

                        if (int.TryParse(parameter, out parameterInt))
                        {
                            if (chunks[i].Contains("%d") || chunks[i].Contains("%s"))
                            {
                                index = chunks[i].IndexOf(chunks[i].Contains("%d") ? "%d" : "%s", StringComparison.OrdinalIgnoreCase);
                                chunks[i] = chunks[i].Remove(index, 2);
                                chunks[i] = chunks[i].Insert(index, parameter);
                            }
                        }

                        continue;
                    }
                    break;
                }
            }

            string res = chunks.Aggregate(string.Empty, flk); 

            // Each parameter not used above replaces both the first remaining %d and the first
            // remaining %s.
            for (int i = parameterIndex; i < p.Length; i++)
            {
                int index = res.IndexOf("%d", StringComparison.OrdinalIgnoreCase);
                if (index != -1)
                {
                    res = res.Remove(index, 2);
                    res = res.Insert(index, p[i]);
                }

                index = res.IndexOf("%s", StringComparison.OrdinalIgnoreCase);
                if (index != -1)
                {
                    res = res.Remove(index, 2);
                    res = res.Insert(index, p[i]);
                }
            }

            return res;
        }

        if (!Lang.localeDictionary.ContainsKey(text))
        {
            return text;
        }

        string resText = Lang.localeDictionary[text];

        // Without parameters, "%d coins" becomes "coins" once the space is trimmed.
        resText = resText.Replace("%s", "");
        resText = resText.Replace("%d", "");
        resText = resText.Trim(' ');

        return resText;
    }
}
