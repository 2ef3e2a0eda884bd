// Stand-in for SmartLocalization: LocalizedText, a component that, while enabled, writes its key's text into the Text on
// its GameObject (when enabled, on Start, and on every language change).
using UnityEngine;
using UnityEngine.UI;

namespace SmartLocalization.Editor
{
    public class LocalizedText : MonoBehaviour
    {
        public string localizedKey = "INSERT_KEY_HERE";
        LanguageManager _manager;

        void Start()
        {
            OnChangeLanguage(LanguageManager.Instance);
        }

        void OnEnable()
        {
            _manager = LanguageManager.Instance;
            _manager.OnChangeLanguage += OnChangeLanguage;
            OnChangeLanguage(_manager);
        }

        void OnDisable()
        {
            if (_manager != null)
            {
                _manager.OnChangeLanguage -= OnChangeLanguage;
            }
        }

        void OnChangeLanguage(LanguageManager manager)
        {
            var text = GetComponent<Text>();
            if (text != null)
            {
                text.text = manager.GetTextValue(localizedKey);
            }
        }
    }
}
