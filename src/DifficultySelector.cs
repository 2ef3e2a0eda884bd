/*
 * Cycles the AI difficulty through five fixed levels, wrapping at both ends, and writes each
 * choice straight to GM.instance.AIDifficulty. The label is redrawn every frame from the GM value
 * rather than from the local index, so changes made elsewhere also show.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Globals;
using SmartLocalization;

public class DifficultySelector : MonoBehaviour
{
    private List<AIDifficulty> _availableDifficulties;

    public GameObject Label;

    private int _currentIndex = 0;

    // Use this for initialization
    void Start()
    {
        _availableDifficulties = new List<AIDifficulty>()
        {
            AIDifficulty.Beginner,
            AIDifficulty.Amateur,
            AIDifficulty.Advanced,
            AIDifficulty.Professional,
            AIDifficulty.WorldClass
        };

        // If GM holds a level not in the list, this is -1, and Next then selects Beginner.
        _currentIndex = _availableDifficulties.IndexOf(GM.instance.AIDifficulty);
    }

    // Update is called once per frame
    void Update()
    {
        Text text = Label.GetComponent<Text>();
        text.text = LanguageManager.Instance.GetTextValue(string.Format("Difficulty.{0}", GM.instance.AIDifficulty.ToString()));
    }

    public void Next()
    {
        // Example: from WorldClass, Next wraps to Beginner.
        if (_currentIndex == _availableDifficulties.Count - 1)
        {
            _currentIndex = 0;
        }
        else
        {
            _currentIndex++;
        }

        SwitchToDifficulty();
    }

    public void Previous()
    {
        if (_currentIndex == 0)
        {
            _currentIndex = _availableDifficulties.Count - 1;
        }
        else
        {
            _currentIndex--;
        }

        SwitchToDifficulty();
    }

    private void SwitchToDifficulty()
    {
        GM.instance.AIDifficulty = _availableDifficulties[_currentIndex];
    }
}
