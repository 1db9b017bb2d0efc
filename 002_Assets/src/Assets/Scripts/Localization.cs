using System;
using System.Collections.Generic;
using UnityEngine;
using RenreTo;

namespace Fusion
{
    /// <summary>
    /// The strings of the game in every language, behind Localize.LocalizeKey.
    /// They are read once from the TextAsset Resources/Localization/Strings: one row per key, tab-separated,
    /// the first row "Key", then one column per language named as UnityEngine.SystemLanguage ("English", "Spanish"...).
    /// A missing translation falls back to English; an unknown key gives the key itself (never an "@{" marker).
    /// </summary>
    public class Localization
    {
        private const string STRINGS_RESOURCE = "Localization/Strings";
        private const string KEY_COLUMN = "Key";
        private const string DEFAULT_LANGUAGE = "English";

        private static Localization instance;

        private CSV strings;
        private Dictionary<string, int> rows = new Dictionary<string, int>();

        private Localization()
        {
            TextAsset asset = Resources.Load(STRINGS_RESOURCE, typeof(TextAsset)) as TextAsset;
            if (asset == null)
            {
                Debug.LogWarning("Localization: " + STRINGS_RESOURCE + " not found");
                strings = new CSV(true);
                return;
            }

            strings = new CSV(asset.text, true, '\t', '\n', '\r');
            for (int row = 0; row < strings.RowCount(); row++)
            {
                string key = strings.Get(KEY_COLUMN, row);
                if (!string.IsNullOrEmpty(key) && !rows.ContainsKey(key))
                {
                    rows.Add(key, row);
                }
            }
        }

        public static Localization Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Localization();
                }
                return instance;
            }
        }

        public string GetString(string key, SystemLanguage language)
        {
            int row;
            if (key != null && rows.TryGetValue(key, out row))
            {
                string text = strings.Get(language.ToString(), row);
                if (string.IsNullOrEmpty(text))
                {
                    text = strings.Get(DEFAULT_LANGUAGE, row);
                }
                if (!string.IsNullOrEmpty(text))
                {
                    return text.Replace("\\n", "\n");
                }
            }
            return key == null ? string.Empty : key.Replace("@{", string.Empty);
        }
    }
}
