/*
 * Loads a two-column CSV text asset into a key-to-text table at Awake and serves lookups through a
 * static instance. Awake registers the instance even when the pack is disabled. Get and GetText
 * differ only in what they return when a key is missing: an empty string versus the key itself.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace telnotia
{
    public class LanguagePack : MonoBehaviour
    {
        private static LanguagePack instance;
        public static LanguagePack Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// When false, nothing is loaded and each lookup returns its fallback.
        /// </summary>
        public bool use = false;
        public TextAsset csvAsset;

        private Dictionary<string, string> dic = new Dictionary<string, string>();

        private void Awake()
        {
            instance = this;

            if (use == false)
            {
                return;
            }

            if (csvAsset == null)
            {
                Debug.Log("LanguagePack> Text asset not assign.");
                return;
            }

            if (Load() == false)
            {
                Debug.Log("LanguagePack> Failed to load language pack : " + csvAsset.name);
                return;
            }
        }

        private bool Load()
        {
            if (csvAsset == null)
            {
                return false;
            }

            string recordSeparator = "\\r\\n|\\n\\r|\\n|\\r";
            // Splits only on commas followed by an even number of quotes, so commas inside quoted
            // fields stay. For example, "hello","Hi, there" yields exactly two columns.
            string fieldSeparator = ",(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))";

            char[] trimCharacters = { '\"' };

            string csvText = csvAsset.text;

            int lineIndex = 0;

            string[] lines = Regex.Split(csvText, recordSeparator);
            foreach (string line in lines)
            {
                if (line.Length == 0)
                {
                    continue;
                }

                string[] columns = Regex.Split(line, fieldSeparator);
                // A malformed line stops the load, but entries read before it stay in the table.
                if (columns.Length < 2 || columns[0] == "")
                {
                    Debug.LogFormat("LanguagePack.Load> The {0} line needs modification.", lineIndex);
                    return false;
                }

                // Counts only accepted lines, so the logged number is how many good lines came
                // before the bad one.
                ++lineIndex;

                // Quote characters are stripped from both ends and every backslash is removed. A
                // repeated key keeps the later value, and any third column is ignored.
                string key = columns[0].TrimStart(trimCharacters).TrimEnd(trimCharacters).Replace("\\", "");
                string value = columns[1].TrimStart(trimCharacters).TrimEnd(trimCharacters).Replace("\\", "");

                dic[key] = value;
            }

            return true;
        }

        public string Get(string key)
        {
            if (use == false)
            {
                return string.Empty;
            }

            string returnValue;
            if (dic.TryGetValue(key, out returnValue) == false)
            {
                Debug.LogFormat("<color=yellow>LanguagePack.Get> key [{0}] is null.</color>", key);
                return string.Empty;
            }

            return returnValue;
        }

        /// <summary>
        /// Returning the key on a miss means the raw key shows in place of the missing text.
        /// </summary>
        public string GetText(string key)
        {
            if (use == false)
            {
                return key;
            }

            string returnValue;
            if (dic.TryGetValue(key, out returnValue) == false)
            {
                Debug.LogFormat("<color=yellow>LanguagePack.GetText> key [{0}] is null.</color>", key);
                return key;
            }

            return returnValue;
        }
    }
}
