/*
 * Menu panel showing the flag and localized, upper-cased name of a country. It starts from the
 * league country and then follows GM.instance.MultiplayerCountry as that changes, and it inherits
 * the staggered show and hide animation from MainMenuHandlers.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class MultiplayerCreateScript : MainMenuHandlers 
{
    int _currentIndex = 0;
    int _lastIndex = -1;
    public GameObject Flag;
    Country _country;
    Image _flag;
    public GameObject Name;
    Text _name;
    // Use this for initialization
    public new void Start () 
    {
        // Declared with new, so it calls the base Start itself to hide the panel.
        base.Start();
        _currentIndex = 0;
        _lastIndex = -1;
        _flag = Flag.GetComponent<Image>();
        _name = Name.GetComponent<Text>();
        _country = GM.instance.Countries.GetCountryWithId(GM.instance.LeagueCountry);
        // Flag sprites load from Resources/Flags by country code.
        _flag.overrideSprite = Resources.Load<Sprite>(string.Format("Flags/{0}", _country.countryCode));
    }

    public void PrepareForDisplay()
    {
    }
	
    void Update() 
    {
        // The flag reloads only when the id differs, but the name is looked up every frame, so a
        // language change shows at once.
        if(_country.id != GM.instance.MultiplayerCountry)
        {
            _country = GM.instance.Countries.GetCountryWithId(GM.instance.MultiplayerCountry);
            _flag.overrideSprite = Resources.Load<Sprite>(string.Format("Flags/{0}", _country.countryCode));
        }
        _name.text = LanguageManager.Instance.GetTextValue(string.Format("Country.{0}", _country.countryCode)).ToUpper();
    }

    public void StartMatch()
    {
        var selectedCountry = _country.id;

        var countries = GM.instance.Countries.AllCountries();
        var ids = countries.Select(t => t.id).ToList();
    }
}
