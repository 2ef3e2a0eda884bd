/*
 * Fills the league summary panel from the saved league with the user's flag and name, table
 * position and points, win/draw/loss record, next opponent and a strip of recent results. With no
 * saved league, every field is blanked and the continue button is disabled. The button is enabled
 * only when the first unfinished round holds a fixture for the user's team. Start must run before
 * PrepeareToShow, because Start fills ContinueButton from ContinueExistingButton.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LeagueMainScript : MainMenuHandlers
{
    public GameObject ContinueExistingButton;
    public GameObject CreateNewButton;

    public GameObject ContinueLeagueText;
    public Button ContinueButton;

    public GameObject Flag;
    public GameObject Name;
    public GameObject LeaguePosition;
    public GameObject LeagueRecord;
    public GameObject LeagueNextOponent;
    /// <summary>
    /// Result badges in display order, where the last element receives the most recent game.
    /// </summary>
    public List<GameObject> LeagueForm;

    public Color FormWon;
    public Color FormLost;
    public Color FormDraw;
    public Color FormUnknown;

    // Start is called before the first frame update
    public void Start()
    {
        base.Start();
        ContinueButton = ContinueExistingButton.GetComponent<Button>();
    }

    public void PrepeareToShow()
    {
        // The league is read from the save on each call, so the panel reflects the latest saved
        // state.
        League league = SaveManager.GetSavedLeague();
        if(league == null)
        {

            // A fully transparent color hides the flag while leaving its object active.
            Flag.GetComponent<Image>().color = new Color(0, 0, 0, 0);

            Name.GetComponent<Text>().text = string.Empty;
            LeaguePosition.GetComponent<Text>().text = string.Empty;
            LeagueRecord.GetComponent<Text>().text = string.Empty;
            LeagueNextOponent.GetComponent<Text>().text = string.Empty;

            foreach (GameObject go in LeagueForm)
            {
                Image image = go.GetComponent<Image>();
                Text text = go.GetComponentInChildren<Text>();

                image.color = new Color(0, 0, 0, 0);
                text.text = string.Empty;
            }

            ContinueButton.interactable = false;

            // Text is inactive by default as well
            ContinueLeagueText.GetComponent<SmartLocalization.Editor.LocalizedText>().enabled  = false;
            ContinueLeagueText.GetComponent<Text>().text = string.Empty;
        }
        else
        {
            var standings = league.CalculateStandings();
            var userStanding = standings
                .Where((s) => s.TeamId == league.UserTeamId)
                .FirstOrDefault();
            // The position is the 1-based index of the user's entry in the list CalculateStandings
            // returns, so index 2 shows "POS: 3".
            int leaguePosition = standings.IndexOf(userStanding) + 1;
            // The next round is the first unfinished one. If every round is finished, nextRound
            // stays null and so does nextFixture.
            var nextRound = league.Rounds
                .Where((r) => !r.IsFinished)
                .FirstOrDefault();
            LeagueFixture nextFixture = null;
            if (nextRound != null)
            {
                nextFixture = nextRound.Fixtures
                    .Where((f) => f.HomeTeamId == league.UserTeamId || f.AwayTeamId == league.UserTeamId)
                    .FirstOrDefault();
            }

            Country userTeamCountry = GM.instance.Countries.GetCountryWithId(league.UserTeamId);
            // The localization key uses the upper-cased country code, while the flag path uses the
            // code as stored.
            var countryName = SmartLocalization.LanguageManager.Instance.GetTextValue($"Country.{userTeamCountry.countryCode.ToUpper()}");

            Flag.GetComponent<Image>().color = Color.white;
            Flag.GetComponent<Image>().overrideSprite = Resources.Load<Sprite>($"Flags/{userTeamCountry.countryCode}");

            Name.GetComponent<Text>().text = countryName.ToUpper();
            LeaguePosition.GetComponent<Text>().text = $"POS: {leaguePosition} ({userStanding.Points}pts)";
            LeagueRecord.GetComponent<Text>().text = $"W:{userStanding.GamesWon} D:{userStanding.GamesDrawn} L:{userStanding.GamesLost}";

            // A null fixture means either no round is left or the user has no match in the next
            // round, and either case disables Continue.
            if (nextFixture == null)
            {
                LeagueNextOponent.GetComponent<Text>().text = string.Empty;

                ContinueButton.interactable = false;
                // Text is inactive by default as well
                ContinueLeagueText.GetComponent<SmartLocalization.Editor.LocalizedText>().enabled = false;
                ContinueLeagueText.GetComponent<Text>().text = string.Empty;
            }
            else
            {
                ContinueButton.interactable = true;
                ContinueLeagueText.GetComponent<SmartLocalization.Editor.LocalizedText>().enabled = true;
                // The opponent is the other side of the fixture, and the suffix marks a home game
                // with H and an away game with A.
                bool isHomeGame = nextFixture.HomeTeamId == league.UserTeamId;
                Country oponent = GM.instance.Countries.GetCountryWithId(isHomeGame ? nextFixture.AwayTeamId : nextFixture.HomeTeamId);
                LeagueNextOponent.GetComponent<Text>().text = $"NEXT: {oponent.countryCode} ({(isHomeGame ? "H" : "A")})";
            }

            for (var i = 0; i < LeagueForm.Count; i++)
            {
                // Slots are filled from the last one backward while history is read from its end,
                // so the newest result lands in the last slot. For example, 5 slots with history
                // W,L,D show D,L,W in slots 5,4,3 and "-" in slots 2 and 1.
                Image image = LeagueForm[LeagueForm.Count - 1 - i].GetComponent<Image>();
                Text text = LeagueForm[LeagueForm.Count - 1 - i].GetComponentInChildren<Text>();
                var index = userStanding.GameHistory.Count - 1 - i;
                if (index >= 0)
                {
                    switch (userStanding.GameHistory[index])
                    {
                        case "W":
                            image.color = FormWon;
                            break;
                        case "D":
                            image.color = FormDraw;
                            break;
                        case "L":
                            image.color = FormLost;
                            break;
                        // Any entry other than W, D or L keeps its own text but gets the
                        // FormUnknown color.
                        default:
                            image.color = FormUnknown;
                            break;
                    }
                    text.text = userStanding.GameHistory[index];
                }
                else
                {
                    image.color = FormUnknown;
                    text.text = "-";
                }
            }
        }

    }



    // Update is called once per frame
    void Update()
    {

    }
}
