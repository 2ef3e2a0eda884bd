using System;
using System.Collections.Generic;
using UnityEngine;
using SmartLocalization;
using UnityEngine.UI;

/// <summary>
/// Cycles the game speed through the values set in the inspector, wrapping at both ends.
/// </summary>
public class GameSpeedSelector : MonoBehaviour {

    public List<int> AvailableSpeeds;
    public Text Label;

    private int _currentIndex = 0;

	// Use this for initialization
	void Start () {
        // A saved speed that is not in AvailableSpeeds shows the first one.
        _currentIndex = Math.Max(0, AvailableSpeeds.IndexOf(GM.instance.Settings.GameSpeed));
	}
	
	// Update is called once per frame
	void Update () {
        // Needs a "Settings.GameSpeed" key for each speed value.
        Label.text = LanguageManager.Instance.GetTextValue("Settings.GameSpeed" + AvailableSpeeds[_currentIndex].ToString()).ToUpper();
    }

    public void Next() {
        if (_currentIndex == AvailableSpeeds.Count - 1) {
            _currentIndex = 0;
        }
        else {
            _currentIndex++;
        }

        SwitchSpeed();
    }

    public void Previous() {
        if (_currentIndex == 0) {
            _currentIndex = AvailableSpeeds.Count - 1;
        }
        else {
            _currentIndex--;
        }

        SwitchSpeed();
    }

    private void SwitchSpeed() {
        GM.instance.Settings.GameSpeed = AvailableSpeeds[_currentIndex];
    }
}
