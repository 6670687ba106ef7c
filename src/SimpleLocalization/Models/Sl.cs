using System.Collections.Generic;
using UnityEngine;

namespace SimpleLocalization.Models
{
    /// <summary>
    /// The game's texts. Each language is the text asset Resources/Localization_{id} with one
    /// "key=value" line per text; "\n" in a value is a line break and the plural forms of a value
    /// are separated by "|". A key with no text comes back as itself.
    /// </summary>
    public static class Sl
    {
        private const string DefaultLanguage = "en";

        private static Dictionary<string, string> _values;
        private static Language _currentLanguage;

        public static Language CurrentLanguage
        {
            get
            {
                if (_currentLanguage == null) ChangeLanguage(DefaultLanguage);
                return _currentLanguage;
            }
        }

        public static bool IsLanguageExist(string id) => Load(id) != null;

        public static void ChangeLanguage(string id)
        {
            var asset = Load(id);
            if (asset == null)
            {
                Debug.LogWarning("Language " + id + " is not found");
                return;
            }
            _values = Parse(asset.text);
            _currentLanguage = new Language(id);
        }

        public static string GetValue(string key)
        {
            if (_currentLanguage == null) ChangeLanguage(DefaultLanguage);
            string value;
            return _values != null && _values.TryGetValue(key, out value) ? value : key;
        }

        /// <summary>The plural form of the key's text for the number n.</summary>
        public static string GetValue(string key, int n)
        {
            var forms = GetValue(key).Split('|');
            return forms[Mathf.Min(PluralForm(n), forms.Length - 1)];
        }

        // English: one form for 1, the other for every other number.
        private static int PluralForm(int n) => n == 1 ? 0 : 1;

        private static TextAsset Load(string id) => Resources.Load<TextAsset>("Localization_" + id);

        private static Dictionary<string, string> Parse(string text)
        {
            var values = new Dictionary<string, string>();
            foreach (var rawLine in text.Split('\n'))
            {
                var line = rawLine.TrimEnd('\r');
                var separator = line.IndexOf('=');
                if (separator <= 0) continue;
                values[line.Substring(0, separator)] = line.Substring(separator + 1).Replace("\\n", "\n");
            }
            return values;
        }
    }
}
