/*
 * Rebuilds the cup bracket inside a scroll view from the saved cup: one stage header per round,
 * one CupMatch cell per fixture, and a connector for each pair of matches that feeds the next
 * round. Rounds are laid out left to right. First-round matches are stacked top-down, and each
 * later match is placed vertically midway between the previous-round matches with indices 2i and
 * 2i+1, so every round must have at most half the fixtures of the one before. Created objects are
 * kept per round so that a later rebuild can destroy them first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CupRoundsScript : MainMenuHandlers {
    public GameObject MatchPrefab;
    public GameObject BracketPrefab;
    public GameObject StagePrefab;
    public GameObject ScrollView;

    private int _currentRound = 0;
    private int _lastRound = 0;

    /// <summary>
    /// Every connector created across all rounds, kept so the next rebuild can destroy them.
    /// </summary>
    private List<GameObject> _bracketsForRounds;
    /// <summary>
    /// Match objects per round index, in fixture order; later rounds read the previous round's
    /// positions from here.
    /// </summary>
    private Dictionary<int, List<GameObject>> _itemsPerRound;  

    public float MatchHeight = 100f;
    public float MatchWidth = 400f;
    public float BracketWidth = 200f;
    public float DistanceBetweenMatches = 10f;

	public void Start () {
        base.Start();
	}

    public void PrepeareToShow() {
        // Objects from an earlier build are destroyed before the lists are replaced, so repeated
        // calls don't stack a second bracket on top of the first.
        if (_bracketsForRounds != null) {
            _bracketsForRounds.ForEach((b) => { Destroy(b); });
        }

        if (_itemsPerRound != null) {
            foreach (List<GameObject> list in _itemsPerRound.Values) {
                list.ForEach((b) => { Destroy(b); });
            }
        }

        _bracketsForRounds = new List<GameObject>();
        _itemsPerRound = new Dictionary<int, List<GameObject>>();

        var scrollRect = ScrollView.GetComponent<ScrollRect>();

        var cup = SaveManager.GetSavedCup();

        // Height of the first round, which has the most fixtures: 8 fixtures at 100 high, 10 apart,
        // give 8*100 + 7*10 = 870.
        var totalHeight = cup.Rounds[0].Fixtures.Count * MatchHeight + (cup.Rounds[0].Fixtures.Count - 1) * DistanceBetweenMatches;

        // Calculate total width - start with all matches and all seperators
        var totalWidth = cup.Rounds.Count * (MatchWidth + BracketWidth) - BracketWidth;
        for (var k = 0; k < cup.Rounds.Count; k++) {
            var round = cup.Rounds[k];
            _itemsPerRound[k] = new List<GameObject>();

            var cupStage = Instantiate(StagePrefab);
            // The header gets the team count, which is twice the fixtures: 8 fixtures give
            // "Cup.RoundOf16".
            cupStage.GetComponent<CupStage>().SetCupStage(round.Fixtures.Count * 2);
            cupStage.transform.SetParent(scrollRect.content, false);

            var cupStageTransform = cupStage.GetComponent<RectTransform>();

            // Shifts round k right by k columns, each a stage width plus a connector width. The
            // value is scaled to world units because the position is set in world space.
            float spawnOffsetX = k * (BracketWidth + cupStageTransform.rect.width) * cupStageTransform.lossyScale.x;
            cupStageTransform.position = new Vector3(cupStageTransform.position.x + spawnOffsetX, cupStageTransform.position.y, cupStageTransform.position.z);

            // The default top gap is the header height plus 10. When the scroll view is taller
            // than the header plus the first-round height, half of the spare space is used so the
            // first column sits vertically centred. Only first-round matches use this offset.
            var spawnOffSetY = Mathf.Abs((cupStageTransform.sizeDelta.y + 10f) * cupStageTransform.lossyScale.y);
            var scrollView = ScrollView.GetComponent<RectTransform>();
            if (scrollView.sizeDelta.y - cupStageTransform.sizeDelta.y > totalHeight) {
                spawnOffSetY = ((scrollView.sizeDelta.y - cupStageTransform.sizeDelta.y - totalHeight) * cupStageTransform.lossyScale.y) / 2;
            }

            for (var i = 0; i < round.Fixtures.Count; i++) {
                var fixture = round.Fixtures[i];

                var match = Instantiate(MatchPrefab);
                match.GetComponent<CupMatch>().SetFixture(fixture, fixture.MatchFinished);

                match.transform.SetParent(scrollRect.content, false);

                var matchTransform = match.GetComponent<RectTransform>();

                if (k == 0) {
                    float spawnOffsetXMatch = k * (BracketWidth + matchTransform.rect.width) * matchTransform.lossyScale.x;
                    // Match i moves down i steps of height plus gap: with 100 and 10, match 3 sits
                    // 330 units (before scaling) below match 0, on top of the shared top gap.
                    float spawnOffsetYMatch = -i * (DistanceBetweenMatches + matchTransform.rect.height) * matchTransform.lossyScale.y - spawnOffSetY;
                    totalHeight = -i * (DistanceBetweenMatches + matchTransform.rect.height) + matchTransform.rect.height;

                    matchTransform.position = new Vector3(matchTransform.position.x + spawnOffsetXMatch, matchTransform.position.y + spawnOffsetYMatch, matchTransform.position.z);
                } else {
                    int prevIndex = k - 1;
                    int firstFixture = i * 2;
                    int secondFixture = i * 2 + 1;

                    var firstSource = _itemsPerRound[prevIndex][firstFixture];
                    var secondSource = _itemsPerRound[prevIndex][secondFixture];

                    var firstSourceTransform = firstSource.GetComponent<RectTransform>();
                    var secondSourceTransform = secondSource.GetComponent<RectTransform>();

                    float spawnOffsetXMatch = k * (BracketWidth + matchTransform.rect.width) * matchTransform.lossyScale.x;
                    // Midpoint of the two feeders: if they sit at y 0 and -110, this match goes to
                    // -55. Indices 2i and 2i+1 must exist in the previous round.
                    var spawnOffSetYMatch = (firstSourceTransform.position.y + secondSourceTransform.position.y) / 2;
                    
                    matchTransform.position = new Vector3(matchTransform.position.x + spawnOffsetXMatch, spawnOffSetYMatch, matchTransform.position.z);
                }

                _itemsPerRound[k].Add(match);

                // After the second match of each pair, one connector is drawn for the pair, except
                // in the final round, which feeds nothing.
                if (i % 2 == 1 && k < cup.Rounds.Count - 1) {
                    var firstOfPairTransform = _itemsPerRound[k][i - 1].GetComponent<RectTransform>();
                    var secondOfPairTransform = _itemsPerRound[k][i].GetComponent<RectTransform>();

                    var spawnPosY = firstOfPairTransform.position.y - firstOfPairTransform.sizeDelta.y / 2 * firstOfPairTransform.transform.lossyScale.y;
                    var bracket = Instantiate(BracketPrefab);
                    bracket.transform.SetParent(scrollRect.content, false);

                    var bracketTransform = bracket.GetComponent<RectTransform>();
                    var spawnPosX = matchTransform.position.x + matchTransform.rect.width * matchTransform.lossyScale.x;
                    
                    bracketTransform.position = new Vector3(spawnPosX, spawnPosY, bracketTransform.position.z);

                    // Connector height is the vertical distance between the pair, converted back
                    // to local units; 100-high matches 10 apart give 110.
                    var newSize = Mathf.Abs((secondOfPairTransform.position.y - firstOfPairTransform.position.y) / matchTransform.lossyScale.y);
                    bracketTransform.sizeDelta = new Vector2(bracketTransform.sizeDelta.x, newSize);

                    _bracketsForRounds.Add(bracket);
                }
            }

            // Resets the scroll to the top-left and sets the content width on every round, using
            // the same width each time. Example: 4 rounds with 400-wide matches and 200-wide
            // connectors give 4*600-200 = 2200.
            scrollRect.verticalNormalizedPosition = 1;
            scrollRect.horizontalNormalizedPosition = 0;

            scrollRect.content.sizeDelta = new Vector2(totalWidth, scrollRect.content.sizeDelta.y);
        }

    }

    public void DisplayMenu() {
        // Builds the bracket before handing over to the inherited DisplayMenu overload with null.
        PrepeareToShow();
        DisplayMenu(null);
    }

	// Update is called once per frame
	void Update () {
	
	}
}
