/*
 * Shows one round of the saved league's fixtures in a scroll view, and lets buttons step through
 * rounds with wrap-around at both ends. Start builds a fixed pool of row objects once.
 * PrepareForDisplay hides every row, picks the first unfinished round and renders it.
 * PreviousRound and NextRound only change _currentRound. Update redraws through ShowRound when
 * _currentRound differs from _lastRound, so a step shows on the next frame. Start must run before
 * PrepareForDisplay, because rendering uses the pool.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


public class LeagueFixturesScript : MainMenuHandlers
{
    public GameObject ScrollView;
    public GameObject ItemTemplate;
    public GameObject RoundText;

    /// <summary>
    /// Size of the row pool. A round may hold at most this many fixtures, since ShowRound takes
    /// rows by fixture position.
    /// </summary>
    public int MaxNumberOfFixtures = 20;

    private List<GameObject> _items;

    // Start is called before the first frame update
    public void Start()  
    {
        base.Start();
        _items = new List<GameObject>();
        ScrollRect rect = ScrollView.GetComponent<ScrollRect>();

        for (int i = 0; i < MaxNumberOfFixtures; i++)
        {
            GameObject item = Instantiate(ItemTemplate);
            item.transform.SetParent(rect.content, false);
            var rectTransform = item.GetComponent<RectTransform>();
            // Rows stack downward with a 5-unit gap, scaled by lossyScale.y because position is in
            // world space. For example, a height of 40 at scale 1 puts row 2 at 90 below row 0.
            var offset = -i * (5f + rectTransform.rect.height) * rectTransform.lossyScale.y;
            rectTransform.position = new Vector3(rectTransform.position.x, rectTransform.position.y + offset, rectTransform.position.z);
            _items.Add(item);
        }
    }

    public void PrepareForDisplay()
    {
        foreach (var g in _items)
        {
            g.SetActive(false);
        }

        League league = SaveManager.GetSavedLeague();

        var firstNonFinishedRound = league.Rounds.FirstOrDefault(x => !x.IsFinished);
        if (firstNonFinishedRound == null)
        {
            // When every round is finished, the last round is shown. Otherwise the 0-based index
            // of the first unfinished round becomes a 1-based round number.
            _currentRound = league.Rounds.Count;
        }
        else
        {
            _currentRound = league.Rounds.IndexOf(firstNonFinishedRound) + 1;
        }

        // Syncing _lastRound keeps Update from rendering the same round a second time on the next
        // frame.
        _lastRound = _currentRound;

        ShowRound();
    }

    /// <summary>
    /// 1-based number of the round to show, while _lastRound is the round last rendered.
    /// </summary>
    int _currentRound;
    int _lastRound;

    void ShowRound()
    {
        // Set round title
        RoundText.GetComponent<Text>().text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("Fixture.Round"), _currentRound).ToUpper();

        var league = SaveManager.GetSavedLeague();

        // Converts the 1-based round number to a list index.
        var round = league.Rounds[_currentRound - 1];
        var fixtureList = round.Fixtures;

        RectTransform rTransform = _items[0].GetComponent<RectTransform>();
        // Content height is all rows plus a 5-unit gap between neighbours. For example, 10
        // fixtures of height 40 give 9*5 + 400 = 445.
        var newHeight = ((fixtureList.Count - 1) * 5f) + (fixtureList.Count * rTransform.rect.height);

        // This method will rebuild the fixtures
        for (int i = 0; i < fixtureList.Count; i++)
        {
            var fixture = fixtureList[i];
            GameObject item = _items[i];
            LeagueFixtureItem fixtureItem = item.GetComponent<LeagueFixtureItem>();
            fixtureItem.SetFixture(fixture, round.IsFinished, i+1);
            item.SetActive(true);
        }

        ScrollRect scrollRect = ScrollView.GetComponent<ScrollRect>();
        // Scrolls back to the top so the round starts at its first fixture.
        scrollRect.verticalNormalizedPosition = 1f;

        scrollRect.content.sizeDelta = new Vector2(scrollRect.content.sizeDelta.x, newHeight);
    }

    /// <summary>
    /// Refreshes the rows before handing off to the base DisplayMenu overload.
    /// </summary>
    public void DisplayMenu()
    {
        PrepareForDisplay();
        DisplayMenu(null);
    }

    public void PreviousRound()
    {
        League league = SaveManager.GetSavedLeague();
        // Stepping back from round 1 wraps to the last round. NextRound wraps from the last round
        // to round 1.
        if (_currentRound == 1)
        {
            _currentRound = league.Rounds.Count;
        }
        else
        {
            _currentRound -= 1;
        }
    }

    public void NextRound()
    {
        League league = SaveManager.GetSavedLeague();
        if (_currentRound == league.Rounds.Count)
        {
            _currentRound = 1;
        }
        else
        {
            _currentRound += 1;
        }
    }

    void Update()
    {
        if (_currentRound != _lastRound)
        {
            _lastRound = _currentRound;
            ShowRound();
        }
    }
}
