// Stand-in for SmartLocalization: LanguageManager reading the texts from Resources/Localization/<code>.txt.
using System.Collections.Generic;
using UnityEngine;

namespace SmartLocalization
{
    public class LanguageManager
    {
        static LanguageManager _instance;
        Dictionary<string, string> _texts = new Dictionary<string, string>();

        static LanguageManager()
        {
            EngineHost.Resetting += () => _instance = null;
        }

        public static LanguageManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LanguageManager();
                    _instance.ChangeLanguage("en");
                }
                return _instance;
            }
        }

        public void ChangeLanguage(string languageCode)
        {
            var asset = Resources.Load<TextAsset>("Localization/" + languageCode);
            if (asset == null)
            {
                Debug.LogError("LanguageManager: no texts for language '" + languageCode + "'");
                return;
            }
            var texts = new Dictionary<string, string>();
            foreach (var rawLine in asset.text.Split('\n'))
            {
                var line = rawLine.TrimEnd('\r');
                int equals = line.IndexOf('=');
                if (line.StartsWith("#") || equals < 0)
                    continue;
                texts[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Replace("\\n", "\n");
            }
            _texts = texts;
        }

        public string GetTextValue(string key)
        {
            string value;
            return _texts.TryGetValue(key, out value) ? value : null;
        }
    }
}
