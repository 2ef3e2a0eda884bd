/*
 * Shows the flag and uppercased localized name of the country in GM.instance.AwayCountry. Start
 * loads the first flag. Update reloads the flag only when that id changes but rewrites the name
 * every frame, so the name follows the current language.
 */
using UnityEngine;
using UnityEngine.UI;

public class AwayCountry : MonoBehaviour {
    public GameObject Flag;
    public GameObject Text;
    private Image _image;
    private Text _text;
    private Country _country;

    void Start() {
        _image = Flag.GetComponent(typeof(Image)) as Image;
        _text = Text.GetComponent(typeof(Text)) as Text;
        _country = GM.instance.Countries.GetCountryWithId(GM.instance.AwayCountry);
        // Flag sprites come from Resources under Flags/ plus the country code.
        _image.overrideSprite = Resources.Load<Sprite>(string.Format("Flags/{0}", _country.countryCode));
    }

    void Update() {
        if (_country.id != GM.instance.AwayCountry) {
            _country = GM.instance.Countries.GetCountryWithId(GM.instance.AwayCountry);
            _image.overrideSprite = Resources.Load<Sprite>(string.Format("Flags/{0}", _country.countryCode));
        }
        _text.text = SmartLocalization.LanguageManager.Instance.GetTextValue(string.Format("Country.{0}", _country.countryCode)).ToUpper();
    }
}
