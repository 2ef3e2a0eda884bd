/*
 * Lets the player pick a league size from a fixed list, shows the league country from
 * GM.instance.LeagueCountry, and then builds and saves a new league. Next and Previous only move
 * the index. Update redraws the size label whenever the index differs from the last one drawn, and
 * -1 forces a redraw. CreateLeague hands every country id, the size and the user's country to
 * LeagueGenerator and saves the result.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;
using System.Linq;
using SmartLocalization;

public class LeagueCreateScript : MainMenuHandlers {
    private List<int> _numberOfTeams;

    private int _currentIndex;
    private int _lastIndex = -1;

    // Public
    public GameObject Label;
    
    public GameObject Flag;
    public GameObject Name;

    private Country _country;

    private Image _flag;
    private Text _name;

    public void Start()
    {
        base.Start();

        _numberOfTeams = new List<int>() { 4, 6, 10, 14, 16, 18, 20 };

        // Index 0 means 4 teams until PrepareForDisplay moves it to 20.
        _currentIndex = 0;
        _lastIndex = -1;

        _flag = Flag.GetComponent<Image>();
        _name = Name.GetComponent<Text>();

        _country = GM.instance.Countries.GetCountryWithId(GM.instance.LeagueCountry);
        _flag.overrideSprite = Resources.Load<Sprite>(string.Format("Flags/{0}", _country.countryCode));
    }

    public void PrepareForDisplay()
    {
        // Index 6 is 20 teams. Resetting _lastIndex makes the next Update redraw the label even if
        // the index didn't change.
        _currentIndex = _numberOfTeams.IndexOf(20);
        _lastIndex = -1;
    }

    void Update()
    {
        if (_lastIndex != _currentIndex)
        {
            _lastIndex = _currentIndex;
            var teams = _numberOfTeams[_currentIndex];

            var text = Label.GetComponent<Text>();

            text.text = string.Format(LanguageManager.Instance.GetTextValue("Legaue.NumberOfTeams"), teams).ToUpper();
        }

        // The flag reloads only when the country id changes, while the name below is refreshed
        // every frame to pick up language switches.
        if (_country.id != GM.instance.LeagueCountry)
        {
            _country = GM.instance.Countries.GetCountryWithId(GM.instance.LeagueCountry);
            _flag.overrideSprite = Resources.Load<Sprite>(string.Format("Flags/{0}", _country.countryCode));
        }

        _name.text = LanguageManager.Instance.GetTextValue(string.Format("Country.{0}", _country.countryCode)).ToUpper();
    }

    public void Next()
    {
        if (_currentIndex == _numberOfTeams.Count - 1)
        {
            _currentIndex = 0;
        }
        else
        {
            _currentIndex++;
        }
    }

    public void Previous()
    {
        if (_currentIndex == 0)
        {
            _currentIndex = _numberOfTeams.Count - 1;
        }
        else
        {
            _currentIndex--;
        }
    }

    public void CreateLeague()
    {
        var numberOfTeams = _numberOfTeams[_currentIndex];
        // The user's team is the country currently shown, which Update keeps in step with GM.
        var userTeamId = _country.id;
        var allCountryIds = GM.instance.Countries.AllCountries().Select(t => t.id).ToList();

        var league = LeagueGenerator.GenerateLeagueForTeams(allCountryIds, numberOfTeams, userTeamId);
        SaveManager.SaveLeague(league);
        Debug.Log(string.Format("League created with {0} rounds", league.Rounds.Count));
    }
}
