/*
 * Picks a country in two steps: first a region, then a country within it. Initialize groups the
 * country list by regionId into a cache. A region index picks one cached list, and a country index
 * points into that list. Changing region swaps the list and resets the country index to 0, while
 * Next and Previous wrap within the current region. Update redraws the flag, country name and
 * region name every frame from the two indices.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class CountrySelector : MonoBehaviour {
    private List<Country> _availableCountries;
    private List<string> _availableRegions;
    /// <summary>
    /// Maps each regionId to its countries in AllCountries order; filled once per Initialize.
    /// </summary>
    private Dictionary<string, List<Country>> _cachedCountries;
    private List<Country> _countriesForRegion;
    public GameObject Flag;
    public GameObject Label;
    public GameObject RegionLabel;
    private int _lastIndex = -1;
    private int _currentIndex;
    private int _lastRegionIndex = -1;
    private int _currentRegionIndex;

    /// <summary>
    /// Reads from the current region's list, so it is valid once Start or PreselectCountryWithId
    /// has set that list.
    /// </summary>
    public int SelectedId {
        get {            
            return _countriesForRegion[_currentIndex].id;
        }
    }

    public Action<int> ActionToCallOnSelect;
    public MainMenuHandlers Caller;

    /// <summary>
    /// Opens on the region of the first country in AllCountries, at index 0 of that region, unless
    /// a country was preselected before Start. An empty country list throws here.
    /// </summary>
    void Start() {
        if (_countriesForRegion != null) {
            return;
        }
        Initialize();
        _currentIndex = 0;
        _currentRegionIndex = _availableRegions.IndexOf(_availableCountries[_currentIndex].regionId);
        _countriesForRegion = _cachedCountries[_availableRegions[_currentRegionIndex]];
    }
    
    private void Initialize() {
        _availableCountries = GM.instance.Countries.AllCountries();
        // Example: countries A and C in EU and B in SA give the regions EU and SA, cached as EU to
        // A and C, and SA to B.
        _availableRegions = _availableCountries.Select(c => c.regionId).Distinct().ToList();
        _cachedCountries = new Dictionary<string, List<Country>>();
        foreach (var region in _availableRegions) {
            _cachedCountries[region] = _availableCountries.Where(c => c.regionId == region).ToList();
        }
    }

    /// <summary>
    /// Redraws on every frame with no change check; the labels use the localization keys Country.
    /// plus the country code and Region. plus the region id.
    /// </summary>
    void Update() {
        _lastIndex = _currentIndex;
        var country = _countriesForRegion[_currentIndex];
        Text textComponent = Label.GetComponent(typeof(Text)) as Text;
        textComponent.text = SmartLocalization.LanguageManager.Instance.GetTextValue(string.Format("Country.{0}", country.countryCode)).ToUpper();
        Image imageComponent = Flag.GetComponent(typeof(Image)) as Image;
        var flagImage = Resources.Load<Sprite>(string.Format("Flags/{0}", country.countryCode));
        imageComponent.overrideSprite = flagImage;

        _lastRegionIndex = _currentRegionIndex;
        var regionText = _availableRegions[_currentRegionIndex];
        Text regionTextComponent = RegionLabel.GetComponent(typeof(Text)) as Text;
        regionTextComponent.text = SmartLocalization.LanguageManager.Instance.GetTextValue(string.Format("Region.{0}", regionText)).ToUpper();
    }

    /// <summary>
    /// Wraps only within the current region's list.
    /// </summary>
    public void Next() {
        if (_currentIndex == _countriesForRegion.Count - 1) {
            _currentIndex = 0;
        }
        else {
            _currentIndex++;
        }
    }

    public void Previous() {
        if (_currentIndex == 0) {
            _currentIndex = _countriesForRegion.Count - 1;
        }
        else {
            _currentIndex--;
        }
    }

    /// <summary>
    /// The country index resets to 0 because the new region's list may be shorter: at index 4 in a
    /// six-country region, moving to a three-country region would otherwise index past its end.
    /// </summary>
    public void NextRegion() {
        if (_currentRegionIndex == _availableRegions.Count - 1) {
            _currentRegionIndex = 0;
        }
        else {
            _currentRegionIndex++;
        }
        _countriesForRegion = _cachedCountries[_availableRegions[_currentRegionIndex]];
        _lastIndex = -1;
        _currentIndex = 0;
    }

    public void PreviousRegion() {
        if (_currentRegionIndex == 0) {
            _currentRegionIndex = _availableRegions.Count - 1;
        }
        else {
            _currentRegionIndex--;
        }
        _countriesForRegion = _cachedCountries[_availableRegions[_currentRegionIndex]];
        _lastIndex = -1;
        _currentIndex = 0;
    }

    /// <summary>
    /// Loads the lists itself when called before Start, and setting _countriesForRegion here makes
    /// Start return early. The cached lists were built from _availableCountries, so IndexOf finds
    /// the country's position in its region.
    /// </summary>
    public void PreselectCountryWithId(int id) {
        if (_availableCountries == null) {
            Initialize();
        }
        var country = _availableCountries.Find(c => c.id == id);
        _currentRegionIndex = _availableRegions.IndexOf(country.regionId);
        _countriesForRegion = _cachedCountries[_availableRegions[_currentRegionIndex]];
        _currentIndex = _countriesForRegion.IndexOf(country);
    }
}
