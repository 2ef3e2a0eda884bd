// Stand-in for SmartLocalization: the language manager, serving the game's texts from Resources/Localization
// (languages.txt lists `code=native name`, <code>.txt holds `key=value` lines; English is the fallback).
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace SmartLocalization
{
    public class SmartCultureInfo
    {
        public string languageCode;
        public string nativeName;

        public SmartCultureInfo(string languageCode, string nativeName)
        {
            this.languageCode = languageCode;
            this.nativeName = nativeName;
        }
    }

    public class LanguageManager : MonoBehaviour
    {
        static LanguageManager instance;
        List<SmartCultureInfo> _languages;
        Dictionary<string, string> _english;
        Dictionary<string, string> _texts;

        public event Action<LanguageManager> OnChangeLanguage;

        public SmartCultureInfo CurrentlyLoadedCulture { get; private set; }

        /// <summary>
        /// Lives on its own GameObject, created on first use with English loaded; a scene load
        /// destroys it unless SetDontDestroyOnLoad was called.
        /// </summary>
        public static LanguageManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameObject("LanguageManager").AddComponent<LanguageManager>();
                    instance.Load();
                }
                return instance;
            }
        }

        public static void SetDontDestroyOnLoad()
        {
            DontDestroyOnLoad(Instance.gameObject);
        }

        public int NumberOfSupportedLanguages
        {
            get { return _languages.Count; }
        }

        public List<SmartCultureInfo> GetSupportedLanguages()
        {
            return new List<SmartCultureInfo>(_languages);
        }

        public SmartCultureInfo GetDeviceCultureIfSupported()
        {
            string code = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            return _languages.Find(l => l.languageCode == code);
        }

        public void ChangeLanguage(SmartCultureInfo culture)
        {
            var supported = _languages.Find(l => l.languageCode == culture.languageCode);
            if (supported == null)
            {
                return;
            }
            CurrentlyLoadedCulture = supported;
            _texts = supported.languageCode == "en" ? _english : Parse(supported.languageCode);
            if (OnChangeLanguage != null)
            {
                OnChangeLanguage(this);
            }
        }

        /// <summary>
        /// A key missing in the current language falls back to English, then to the key itself.
        /// </summary>
        public string GetTextValue(string key)
        {
            string value;
            if (_texts.TryGetValue(key, out value) || _english.TryGetValue(key, out value))
            {
                return value;
            }
            return key;
        }

        void Load()
        {
            _languages = new List<SmartCultureInfo>();
            foreach (var pair in Parse("languages"))
            {
                _languages.Add(new SmartCultureInfo(pair.Key, pair.Value));
            }
            _english = Parse("en");
            _texts = _english;
            CurrentlyLoadedCulture = _languages.Find(l => l.languageCode == "en");
        }

        static Dictionary<string, string> Parse(string file)
        {
            var result = new Dictionary<string, string>();
            var asset = Resources.Load<TextAsset>("Localization/" + file);
            foreach (var raw in asset.text.Split('\n'))
            {
                string line = raw.TrimEnd('\r');
                int i = line.IndexOf('=');
                if (i > 0)
                {
                    result[line.Substring(0, i)] = line.Substring(i + 1);
                }
            }
            return result;
        }
    }
}
