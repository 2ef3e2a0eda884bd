/*
 * Shows the flag and upper-case localized name of GM.instance.HomeCountry. The flag is reloaded
 * only when that id changes, while the name is rebuilt every frame so a language switch shows at
 * once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class HomeCountry : MonoBehaviour {

    public GameObject Flag;
    public GameObject Text;

    private Image _image;
    private Text _text;

    private Country _country;

	// Use this for initialization
	void Start () {
        _image = Flag.GetComponent<Image>();
        _text = Text.GetComponent<Text>();

        _country = GM.instance.Countries.GetCountryWithId(GM.instance.HomeCountry);

        _image.overrideSprite = Resources.Load<Sprite>(string.Format("Flags/{0}", _country.countryCode));
	}
	
	// Update is called once per frame
	void Update () {
        // Compares ids so the Resources load runs only on a change, not every frame.
        if (_country.id != GM.instance.HomeCountry) {
            _country = GM.instance.Countries.GetCountryWithId(GM.instance.HomeCountry);

            _image.overrideSprite = Resources.Load<Sprite>(string.Format("Flags/{0}", _country.countryCode));
        }

        _text.text = LanguageManager.Instance.GetTextValue(string.Format("Country.{0}", _country.countryCode)).ToUpper();
	}
}
