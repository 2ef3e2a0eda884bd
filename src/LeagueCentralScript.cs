/*
 * Drives the league hub screen from the saved league. The user's next fixture is the first one
 * involving the user in the earliest round not yet finished. SetMatchParameters copies that
 * fixture into GM. PrepareToShow either shows both teams with their table positions or, when no
 * such fixture is left, shows the user's final position. Both methods return early with no change
 * when no league is saved.
 */
using System;
using System.Linq;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class LeagueCentralScript : MainMenuHandlers {

    // public
    public GameObject HomeFlag;
    public GameObject AwayFlag;
    public GameObject HomeName;
    public GameObject AwayName;
    public GameObject UserControlledHome;
    public GameObject UserControlledAway;
    public GameObject NextGameButton;
    public GameObject NextGameTeamPanel;
    public GameObject LeagueCompletePanel;
    public GameObject LeagueCompleteText;

    public void Start() {
        base.Start();
    }

    public void SetMatchParameters() {
        var league = SaveManager.GetSavedLeague();
        if (league == null) {
            return;
        }

        // Rounds are taken in stored order, so the first unfinished one is the next to play.
        var firstUnplayedRound = league.Rounds.Where(r => !r.IsFinished).FirstOrDefault();
        LeagueFixture fixture = null;

        if (firstUnplayedRound == null) {
            return;
        }

        fixture = firstUnplayedRound.Fixtures.Where(f => f.HomeTeamId == league.UserTeamId || f.AwayTeamId == league.UserTeamId).FirstOrDefault();

        // If the user has no fixture in that round, GM is left as it was.
        if (fixture == null) {
            return;
        }

        GM.instance.HomeCountry = fixture.HomeTeamId;
        GM.instance.AwayCountry = fixture.AwayTeamId;
        GM.instance.LeagueCountry = league.UserTeamId;
        // The AI plays at the opponent's difficulty: the away team's when the user is at home,
        // otherwise the home team's. League matches always play to 3 goals.
        GM.instance.AIDifficulty = (fixture.HomeTeamId == league.UserTeamId) ? GM.instance.Countries.GetCountryWithId(fixture.AwayTeamId).Difficulty() : GM.instance.Countries.GetCountryWithId(fixture.HomeTeamId).Difficulty();
        GM.instance.GoalsToScore = 3;
    }

    public void PrepareToShow() {
        var league = SaveManager.GetSavedLeague();
        if (league == null) {
            return;
        }

        var standings = league.CalculateStandings();
        var userStanding = standings.Where(s => s.TeamId == league.UserTeamId).FirstOrDefault();
        var userStandingPosition = standings.IndexOf(userStanding);

        var firstUnplayedRound = league.Rounds.Where(r => !r.IsFinished).FirstOrDefault();
        LeagueFixture nextFixture = null;

        if (firstUnplayedRound != null) {
            nextFixture = firstUnplayedRound.Fixtures.Where(f => f.HomeTeamId == league.UserTeamId || f.AwayTeamId == league.UserTeamId).FirstOrDefault();    
        }
        
        // A null fixture means either every round is finished or the user has no game in the first
        // unfinished one; both cases show the season-complete panel.
        if (nextFixture != null) {
            var homeTeam = GM.instance.Countries.GetCountryWithId(nextFixture.HomeTeamId);
            var awayTeam = GM.instance.Countries.GetCountryWithId(nextFixture.AwayTeamId);
            bool isUserHome = nextFixture.HomeTeamId == league.UserTeamId;

            var homeStanding = standings.Where(s => s.TeamId == nextFixture.HomeTeamId).FirstOrDefault();
            // Standings order gives table positions, and IndexOf plus one turns index 0 into
            // position 1.
            int homeStandingPosition = standings.IndexOf(homeStanding) + 1;

            var awayStanding = standings.Where(s => s.TeamId == nextFixture.AwayTeamId).FirstOrDefault();
            int awayStandingPosition = standings.IndexOf(awayStanding) + 1;

            HomeFlag.GetComponent<Image>().overrideSprite = Resources.Load<Sprite>(string.Format("Flags/{0}", homeTeam.countryCode));
            AwayFlag.GetComponent<Image>().overrideSprite = Resources.Load<Sprite>(string.Format("Flags/{0}", awayTeam.countryCode));

            var homeTeamName = LanguageManager.Instance.GetTextValue(string.Format("Country.{0}", homeTeam.countryCode.ToUpper()));
            var awayTeamName = LanguageManager.Instance.GetTextValue(string.Format("Country.{0}", awayTeam.countryCode.ToUpper()));

            HomeName.GetComponent<Text>().text = string.Format("{0} ({1})", homeTeamName, homeStandingPosition).ToUpper();
            AwayName.GetComponent<Text>().text = string.Format("{0} ({1})", awayTeamName, awayStandingPosition).ToUpper();

            // Marks the user's side with an opaque white marker and hides the other side's marker
            // by making it fully transparent.
            UserControlledHome.GetComponent<Image>().color = isUserHome ? Color.white : new Color(0f, 0f, 0f, 0f);
            UserControlledAway.GetComponent<Image>().color = !isUserHome ? Color.white : new Color(0f, 0f, 0f, 0f);

            // Enables the Button component itself; the next-game panel and the complete panel are
            // shown one at a time.
            NextGameButton.GetComponent<Button>().enabled = true;
            NextGameTeamPanel.SetActive(true);
            LeagueCompletePanel.SetActive(false);

        } else {
            NextGameButton.GetComponent<Button>().enabled = false;
            NextGameTeamPanel.SetActive(false);
            LeagueCompletePanel.SetActive(true);

            var homeTeam = GM.instance.Countries.GetCountryWithId(league.UserTeamId);
            HomeFlag.GetComponent<Image>().overrideSprite = Resources.Load<Sprite>(string.Format("Flags/{0}", homeTeam.countryCode));
            // Shows the raw country code here, not the localized name used for a fixture.
            HomeName.GetComponent<Text>().text = homeTeam.countryCode;
            UserControlledHome.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);

            var homeStanding = standings.Where(s => s.TeamId == league.UserTeamId).FirstOrDefault();
            int homeStandingPosition = standings.IndexOf(homeStanding) + 1;

            var leagueCompleteText = LeagueCompleteText.GetComponent<Text>();
            // First place shows the champion text; otherwise the position goes into the format
            // pattern, so third place passes 3.
            if (homeStandingPosition == 1) {
                leagueCompleteText.text = LanguageManager.Instance.GetTextValue("LeagueCentral.SeasonFinishedChampion");
            }
            else {
                leagueCompleteText.text = string.Format(LanguageManager.Instance.GetTextValue("LeagueCentral.SeasonFinished"), homeStandingPosition);
            }
        }
    }

    public void DisplayMenu() {
        // Fills the screen before handing over to the inherited DisplayMenu overload with null.
        PrepareToShow();
        DisplayMenu(null);
    }

    // Update is called once per frame
    void Update() {
    }
}
