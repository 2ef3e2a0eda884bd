/*
 * Steps the target goal count through 3, 5 and 10, wrapping at both ends, and stores the choice in
 * GM.instance.GoalsToScore. The label is built every frame from GM's value through a localized
 * format pattern.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Globals;
using SmartLocalization;

public class GoalScoreSelector : MonoBehaviour
{
    public GameObject Label;

    private int _currentIndex = 0;

    private List<int> _availableGoalsToScore;

    // Use this for initialization
    void Start()
    {
        _availableGoalsToScore = new List<int>(){3, 5, 10};

        // A stored target not in the list gives -1; Next then moves to 3 and Previous to 10.
        _currentIndex = _availableGoalsToScore.IndexOf(GM.instance.GoalsToScore);
    }

    // Update is called once per frame
    void Update()
    {
        Text text = Label.GetComponent<Text>();
        int goals = GM.instance.GoalsToScore;
        text.text = string.Format(LanguageManager.Instance.GetTextValue("SinglePlayer.TargetGoalsPattern"), goals);
    }

    public void Next()
    {
        // From 10 (index 2), Next wraps back to 3.
        if (_currentIndex == _availableGoalsToScore.Count - 1)
        {
            _currentIndex = 0;
        }
        else
        {
            _currentIndex++;
        }

        SwitchToScore();
    }

    public void Previous()
    {
        if (_currentIndex <= 0)
        {
            _currentIndex = _availableGoalsToScore.Count - 1;
        }
        else
        {
            _currentIndex--;
        }

        SwitchToScore();
    }

    private void SwitchToScore()
    {
        // Only the GM value changes here; Update shows it on the next frame.
        int goals = _availableGoalsToScore[_currentIndex];
        GM.instance.GoalsToScore = goals;
    }
}
