/*
 * Lets the player cycle through the localization languages and keeps the choice in
 * GM.instance.Settings.Language. Start applies the saved language code if a supported language has
 * it, then finds the loaded culture to set the label and index. Next and Previous wrap around the
 * list and switch the language, label and saved code together.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using System.Collections.Generic;

public class LanguageSelector : MonoBehaviour {

    private List<SmartCultureInfo> _availableLanguages;
    private LanguageManager _languageManager;

    // public
    public GameObject Label;

    private int _currentIndex = 0;

    // Use this for initialization
    void Start()
    {
        // With no languages, the list is never filled, and Next and Previous depend on it.
        if (LanguageManager.Instance.NumberOfSupportedLanguages > 0)
        {
            _availableLanguages = LanguageManager.Instance.GetSupportedLanguages();

            int i = 0;
            // Applies the saved code before the next loop reads the loaded culture; if no code
            // matches, the culture that is already loaded stays.
            foreach(SmartCultureInfo lang in _availableLanguages)
            {
                if (lang.languageCode == GM.instance.Settings.Language)
                {
                    LanguageManager.Instance.ChangeLanguage(lang);
                    break;
                }
            }

            foreach (SmartCultureInfo lang in _availableLanguages)
            {
                // If no entry matches the loaded culture, the index stays 0 and the label keeps
                // its old text.
                bool isCurrentLanguage = (LanguageManager.Instance.CurrentlyLoadedCulture == lang);

                Debug.Log(string.Format("Language: {0}, Is Current: {1}", lang.nativeName, isCurrentLanguage ? "YES" : "NO"));

                if (isCurrentLanguage)
                {
                    Text text = Label.GetComponent<Text>();
                    text.text = lang.nativeName.ToUpper();
                    _currentIndex = i;
                }

                i++;
            }
        }

        else
        {
            Debug.LogError("No languages are created!, Open the Smart Localization plugin at Window->Smart Localization and create your language!");
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void NextLanguage()
    {
        if (_currentIndex == _availableLanguages.Count - 1)
        {
            _currentIndex = 0;
        }
        else
        {
            _currentIndex++;
        }

        SwitchToLanguage();
    }

    public void PreviousLanguage()
    {
        if (_currentIndex == 0)
        {
            _currentIndex = _availableLanguages.Count - 1;
        }
        else
        {
            _currentIndex--;
        }

        SwitchToLanguage();
    }

    private void SwitchToLanguage()
    {
        SmartCultureInfo language = _availableLanguages[_currentIndex];

        Text text = Label.GetComponent<Text>();
        text.text = language.nativeName.ToUpper();

        LanguageManager.Instance.ChangeLanguage(language);
        
        // Storing the code here is what the first loop in Start matches against.
        GM.instance.Settings.Language = language.languageCode;
    }
}
