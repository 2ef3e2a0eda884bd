/*
 * Sets up a new cup: the player cycles through sizes of 4, 8 or 16 teams while the screen shows
 * the country in GM.instance.CupCountry. Update redraws the size label only when the index
 * changes, reloads the flag when the cup country id changes and rewrites the name every frame.
 * CreateCup passes every country id, the chosen size and that country to CupGenerator, then saves
 * the result through SaveManager.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using SmartLocalization;

public class CupCreateScript : MainMenuHandlers {
    private List<int> _numberOfTeams;
    private int _currentIndex;
    private int _lastIndex = -1;
    public GameObject Label;
    public GameObject Flag;
    public GameObject Name;
    private Country _country;
    private Image _flag;
    private Text _name;

    public void Start() {
        base.Start();
        // List order sets the cycle: Next goes 4, 8, 16, then back to 4.
        _numberOfTeams = new List<int> { 4, 8, 16 };
        _currentIndex = 0;
        _lastIndex = -1;
        _flag = Flag.GetComponent<Image>();
        _name = Name.GetComponent<Text>();
        _country = GM.instance.Countries.GetCountryWithId(GM.instance.CupCountry);
        _flag.overrideSprite = Resources.Load<Sprite>(string.Format("Flags/{0}", _country.countryCode));
    }
    public void PrepareForDisplay() {

        _currentIndex = _numberOfTeams.IndexOf(8);
        // Resetting to -1 makes the next Update redraw the label for the new index.
        _lastIndex = -1;
        //set default cup size to 8 teams
    }

    void Update() {
        if (_lastIndex != _currentIndex) {
            _lastIndex = _currentIndex;
            int teams = _numberOfTeams[_currentIndex];
            Text textComponent = Label.GetComponent(typeof(Text)) as Text;
            // The localized text is a format string whose {0} gets the team count, for example 8.
            textComponent.text = string.Format(LanguageManager.Instance.GetTextValue("Cup.NumberOfTeams"), teams).ToUpper();
        }
        if (_country.id != GM.instance.CupCountry) {
            _country = GM.instance.Countries.GetCountryWithId(GM.instance.CupCountry);
            _flag.overrideSprite = Resources.Load<Sprite>(string.Format("Flags/{0}", _country.countryCode));
        }
        _name.text = SmartLocalization.LanguageManager.Instance.GetTextValue(string.Format("Country.{0}", _country.countryCode)).ToUpper();
        
    }

    public void Next() {
        if (_currentIndex == _numberOfTeams.Count - 1) {
            _currentIndex = 0;
        }
        else {
            _currentIndex++;
        }
    }

    public void Previous() {
        if (_currentIndex == 0) {
            _currentIndex = _numberOfTeams.Count - 1;
        }
        else {
            _currentIndex--;
        }
    }

    public void CreateCup() {
        var selectedNumberOfTeams = _numberOfTeams[_currentIndex];
        // Uses the country on screen, which Update keeps in step with GM.instance.CupCountry.
        var cupCountryId = _country.id;
        var countries = GM.instance.Countries.AllCountries();
        var availableTeamIds = countries.Select(t => t.id).ToList();
        var cup = CupGenerator.GenerateCupForTeams(availableTeamIds, selectedNumberOfTeams, cupCountryId);
        SaveManager.SaveCup(cup);
        Debug.Log(string.Format("Cup created with {0} rounds", cup.Rounds.Count));
    }
}
