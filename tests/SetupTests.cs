/*
 * Plays the menu's game-setup screens through a GameHost driven by text commands. "call" runs a
 * handler or widget method, "wait" lets time pass, and "show" prints the visible widgets as "Name:
 * text" lines. Tests read those lines and check state on GM.instance and in the saved league and
 * cup. Go moves between screens, Tap presses buttons on the screen shown, and League and Cup walk
 * from the root menu to a newly created competition of a given size. LeagueRound and CupRound
 * write results straight into the saves, and the screens opened afterwards show those results.
 */
using System.Linq;
using Xunit;

/// <summary>
/// The menu's game-setup screens: kick-off, country and appearance selectors,
/// league, cup, split screen and multiplayer setup, played through the host's commands.
/// </summary>
public class SetupTests
{
    // A menu button: the event handler's method, then the time for one screen to hide and the next
    // to show.
    static string Go(GameHost game, string method)
    {
        // Any reply containing "error" fails the test at once, so a mistyped method name is caught
        // here and not by a later screen check.
        Assert.DoesNotContain("error", game.Execute("call MainMenuEventHandler " + method));
        // Two units of game time are allowed for one screen to hide and the next to show.
        game.Execute("wait 2");
        // The full show lists only visible widgets. A hidden one is checked by name with "show
        // NAME", which reports it as inactive or not interactable.
        return game.Execute("show");
    }

    // A widget's button on the screen shown (OBJECT METHOD), then one frame or more to redraw.
    static string Tap(GameHost game, params string[] calls)
    {
        foreach (var call in calls)
        {
            Assert.DoesNotContain("error", game.Execute("call " + call));
        }
        game.Execute("wait 0.2");
        return game.Execute("show");
    }

    static GameHost League(int teams, string dir = null)
    {
        var game = TestHost.AtRootMenu(dir);
        Go(game, "GoToSinglePlayerHub");
        Go(game, "ShowLeague");
        Go(game, "ShowNewLeague");
        // Next cycles through the team counts, so the loop stops on the requested one. The count
        // must be one the screen offers (even numbers from 4 to 20).
        while (!game.Execute("show").Contains("LeagueTeamsLabel: " + teams + " TEAMS"))
        {
            Tap(game, "LeagueCreate Next");
        }
        // Creating the league saves it and leaves the host on the league's central screen.
        Go(game, "CreateNewLeague");
        return game;
    }

    static GameHost Cup(int teams, string dir = null)
    {
        var game = TestHost.AtRootMenu(dir);
        Go(game, "GoToSinglePlayerHub");
        Go(game, "ShowCup");
        Go(game, "ShowNewCup");
        while (!game.Execute("show").Contains("CupTeamsLabel: " + teams + " TEAMS"))
        {
            // Next cycles through 8, 16 and 4, so the requested count must be one of these.
            Tap(game, "CupCreate Next");
        }
        Go(game, "CreateNewCup");
        return game;
    }

    // The round's results as the matches would save them: the user's score as given, the others
    // drawn 1-1.
    static void LeagueRound(int round, int scored, int conceded)
    {
        var league = SaveManager.GetSavedLeague();
        foreach (var f in league.Rounds[round].Fixtures)
        {
            // At most one of these is true, and only in the user's own fixture.
            bool home = f.HomeTeamId == league.UserTeamId, away = f.AwayTeamId == league.UserTeamId;
            // The user's goals go to the side it plays on: at home they are the home score, away
            // they are the away score. Every other fixture is a 1-1 draw.
            f.HomeScore = home ? scored : away ? conceded : 1;
            f.AwayScore = home ? conceded : away ? scored : 1;
            f.MatchFinished = true;
        }
        // Written back so that the screens opened afterwards read these results.
        SaveManager.SaveLeague(league);
    }

    // The cup round's results (the others won 3-1 at home), the winners drawn into the next round.
    static void CupRound(int round, int scored, int conceded)
    {
        var cup = SaveManager.GetSavedCup();
        var fixtures = cup.Rounds[round].Fixtures;
        foreach (var f in fixtures)
        {
            bool home = f.HomeTeamId == cup.UserTeamId, away = f.AwayTeamId == cup.UserTeamId;
            // Every fixture without the user ends as a 3-1 home win.
            f.HomeScore = home ? scored : away ? conceded : 3;
            f.AwayScore = home ? conceded : away ? scored : 1;
            f.MatchFinished = true;
        }
        // The winners of fixtures 2i and 2i+1 meet in fixture i of the next round; in a four-team
        // cup, the winners of fixtures 0 and 1 make the final. No draw happens after the last
        // round, which has no round after it.
        for (int i = 0; round + 1 < cup.Rounds.Count && i < fixtures.Count / 2; i++)
        {
            cup.Rounds[round + 1].Fixtures[i].HomeTeamId = fixtures[2 * i].WinningTeam();
            cup.Rounds[round + 1].Fixtures[i].AwayTeamId = fixtures[2 * i + 1].WinningTeam();
        }
        SaveManager.SaveCup(cup);
    }

    static string Code(int id)
    {
        // The country code for a team id, as shown on the next-opponent and standings lines.
        return GM.instance.Countries.GetCountryWithId(id).countryCode;
    }

    static string Name(int id)
    {
        // The localized country name in upper case, which is how the screens show names.
        return SmartLocalization.LanguageManager.Instance.GetTextValue("Country." + Code(id)).ToUpper();
    }

    [Fact]
    public void KickOffTeamsComeFromTheCountrySelectorByRegionAppliedOnClose()
    {
        var game = TestHost.AtRootMenu();
        Go(game, "GoToSinglePlayerHub");
        // A new kick-off starts as Germany against England.
        string screen = Go(game, "ShowKickOff");
        Assert.Contains("HomeName: GERMANY", screen);
        Assert.Contains("AwayName: ENGLAND", screen);

        screen = Go(game, "KickOffSelectHomeTeam");
        Assert.Contains("CountryName: GERMANY", screen);
        Assert.Contains("CountryRegion: EUROPE", screen);
        // Next from Germany gives England.
        Assert.Contains("CountryName: ENGLAND", Tap(game, "CountryPanel Next"));
        // Previous from the region's first country wraps to its last.
        Assert.Contains("CountryName: NORTH MACEDONIA", Tap(game, "CountryPanel Previous", "CountryPanel Previous"));
        // A region change shows a country of the new region: NextRegion gives Brazil whether
        // Germany or England was shown, as the away selector later confirms.
        screen = Tap(game, "CountryPanel NextRegion");
        Assert.Contains("CountryRegion: SOUTH AMERICA", screen);
        Assert.Contains("CountryName: BRAZIL", screen);
        screen = Tap(game, "CountryPanel PreviousRegion", "CountryPanel PreviousRegion", "CountryPanel Previous");
        Assert.Contains("CountryRegion: ASIA", screen);
        Assert.Contains("CountryName: CHINA", screen);
        // While the selector is open, the home country still holds 1; the choice is applied only
        // when the selector closes.
        Assert.Equal(1, GM.instance.HomeCountry);

        screen = Go(game, "CloseCountrySelect");
        Assert.Contains("HomeName: CHINA", screen);
        Assert.Contains("AwayName: ENGLAND", screen);
        Assert.Equal("CHN", Code(GM.instance.HomeCountry));

        // The away selector opens on the away team.
        Assert.Contains("CountryName: ENGLAND", Go(game, "KickOffSelectAwayTeam"));
        Tap(game, "CountryPanel NextRegion");
        Assert.Contains("AwayName: BRAZIL", Go(game, "CloseCountrySelect"));
    }

    [Fact]
    public void AppearanceSelectorCannotSelectLockedItems()
    {
        var game = TestHost.AtRootMenu();
        Go(game, "GoToSinglePlayerHub");
        Go(game, "ShowKickOff");
        string screen = Go(game, "KickOffSelectAppearance");
        Assert.Contains("PitchLabel: Classic", screen);
        Assert.Contains("BallLabel: CLASSIC", screen);
        Assert.Contains("AppearanceSelect: SELECT", screen);

        // The fourth ball on is the first sold in the store: locked, so no select button.
        screen = Tap(game, "AppearancePanel NextBall", "AppearancePanel NextBall", "AppearancePanel NextBall");
        Assert.Contains("BallLabel: 360", screen);
        // Locked items show a lock and hide the select button, so nothing locked can be picked.
        Assert.Contains("BallLocked (active)", game.Execute("show BallLocked"));
        Assert.DoesNotContain("AppearanceSelect", screen);
        Assert.Contains("(inactive)", game.Execute("show AppearanceSelect"));

        // One ball back gives the beach ball, and four pitches on gives a locked pitch, which
        // hides select again.
        screen = Tap(game, "AppearancePanel PreviousBall", "AppearancePanel NextPitch", "AppearancePanel NextPitch",
            "AppearancePanel NextPitch", "AppearancePanel NextPitch");
        Assert.Contains("BallLabel: BEACH BALL", screen);
        Assert.Contains("PitchLocked (active)", game.Execute("show PitchLocked"));
        Assert.DoesNotContain("AppearanceSelect", screen);

        // One pitch back is Worn Out, which can be selected.
        screen = Tap(game, "AppearancePanel PreviousPitch");
        Assert.Contains("PitchLabel: Worn Out", screen);
        Assert.Contains("AppearanceSelect: SELECT", screen);
        Assert.Contains("KickOffStart: PLAY", Go(game, "CloseAppearanceSelector"));
        // Closing keeps the pair last shown, recorded as ball 19 and pitch 8.
        Assert.Equal(19, GM.instance.BallId);
        Assert.Equal(8, GM.instance.PitchId);

        // Reopened, the selector starts from the chosen pair.
        screen = Go(game, "KickOffSelectAppearance");
        Assert.Contains("PitchLabel: Worn Out", screen);
        Assert.Contains("BallLabel: BEACH BALL", screen);
    }

    [Fact]
    public void DifficultyAndGoalsToScoreWrapBothWays()
    {
        var game = TestHost.AtRootMenu();
        Go(game, "GoToSinglePlayerHub");
        string screen = Go(game, "ShowKickOff");
        Assert.Contains("DifficultyLabel: Beginner", screen);
        Assert.Contains("GoalsLabel: First to 3 goals", screen);
        // Previous from the first difficulty wraps to the last.
        Assert.Contains("DifficultyLabel: World Class", Tap(game, "Difficulty Previous"));
        Assert.Contains("DifficultyLabel: Beginner", Tap(game, "Difficulty Next"));
        // From Beginner, two Next presses reach Advanced, which is written to GM.instance straight
        // away.
        Assert.Contains("DifficultyLabel: Advanced", Tap(game, "Difficulty Next", "Difficulty Next"));
        Assert.Equal(Globals.AIDifficulty.Advanced, GM.instance.AIDifficulty);
        // Goals to score cycle 3, 5, 10 and back to 3, and Previous from 3 wraps to 10.
        Assert.Contains("GoalsLabel: First to 5 goals", Tap(game, "Goals Next"));
        Assert.Contains("GoalsLabel: First to 10 goals", Tap(game, "Goals Next"));
        Assert.Contains("GoalsLabel: First to 3 goals", Tap(game, "Goals Next"));
        Assert.Contains("GoalsLabel: First to 10 goals", Tap(game, "Goals Previous"));
        Assert.Equal(10, GM.instance.GoalsToScore);
    }

    [Fact]
    public void LeagueCreateOffersFourToTwentyTeamsForTheChosenCountry()
    {
        var game = TestHost.AtRootMenu();
        Go(game, "GoToSinglePlayerHub");
        string screen = Go(game, "ShowLeague");
        Assert.Contains("LeagueCreateNew: NEW LEAGUE", screen);
        // With no saved league, Continue is left out of the screen and reported as not
        // interactable.
        Assert.DoesNotContain("LeagueContinue", screen);
        Assert.Contains("interactable=False", game.Execute("show LeagueContinue"));

        screen = Go(game, "ShowNewLeague");
        Assert.Contains("LeagueTeamsLabel: 20 TEAMS", screen);
        Assert.Contains("LeagueCreateTeam: GERMANY", screen);
        // Next from 20 wraps to 4, then counts up in twos.
        Assert.Contains("LeagueTeamsLabel: 4 TEAMS", Tap(game, "LeagueCreate Next"));
        Assert.Contains("LeagueTeamsLabel: 6 TEAMS", Tap(game, "LeagueCreate Next"));
        // Three steps back from 6 go to 4, then 20, then 18.
        Assert.Contains("LeagueTeamsLabel: 18 TEAMS", Tap(game, "LeagueCreate Previous", "LeagueCreate Previous", "LeagueCreate Previous"));
        Go(game, "ShowCountrySelectorForLeagueCreate");
        Tap(game, "CountryPanel NextRegion");
        Assert.Contains("LeagueCreateTeam: BRAZIL", Go(game, "CloseCountrySelect"));

        screen = Go(game, "CreateNewLeague");
        var league = SaveManager.GetSavedLeague();
        Assert.Equal("BRA", Code(league.UserTeamId));
        // 18 teams give 17 rounds of 9 fixtures each, that is count - 1 rounds of count / 2.
        Assert.Equal(17, league.Rounds.Count);
        Assert.Equal(9, league.Rounds[0].Fixtures.Count);
        Assert.Contains("LeaguePlay: PLAY", screen);
        Assert.Contains("LeagueNextGame (active)", game.Execute("show LeagueNextGame"));
        // Each name on the next match is followed by a number in brackets.
        Assert.Matches(@"LeagueHomeName: .+ \(\d+\)", screen);
        Assert.Matches(@"LeagueAwayName: .+ \(\d+\)", screen);

        screen = Go(game, "GoBackToLeagueMainFromCentral");
        Assert.Contains("LeagueTeam: BRAZIL", screen);
        // With nothing played, everyone has 0 points and the user is shown first.
        Assert.Contains("LeaguePosition: POS: 1 (0pts)", screen);
        Assert.Contains("LeagueContinue: Continue league", screen);
    }

    [Fact]
    public void LeagueScreensShowPositionRecordFormStandingsAndFixturesByRound()
    {
        var game = League(4);
        var league = SaveManager.GetSavedLeague();
        int user = league.UserTeamId;
        LeagueRound(0, 3, 0);
        LeagueRound(1, 0, 3);
        // Taken from the league loaded before any result was written. Results do not change team
        // ids, so this is still the user's third-round match.
        var third = league.Rounds[2].Fixtures.Single(f => f.HomeTeamId == user || f.AwayTeamId == user);
        // The expected text is the opponent's code and (H) when the user plays at home, or (A)
        // when away.
        string next = Code(third.HomeTeamId == user ? third.AwayTeamId : third.HomeTeamId) + (third.HomeTeamId == user ? " (H)" : " (A)");

        string screen = Go(game, "GoBackToLeagueMainFromCentral");
        Assert.Contains("LeagueRecord: W:1 D:0 L:1", screen);
        Assert.Matches(@"LeaguePosition: POS: \d \(3pts\)", screen);
        Assert.Contains("LeagueNextOpponent: NEXT: " + next, screen);
        // The form slots end with the latest result: the two games played fill the last two slots
        // and the slot before them shows "-".
        Assert.Contains("Form3Text: -\nForm4Text: W\nForm5Text: L", screen);

        Go(game, "ShowExistingLeague");
        screen = Go(game, "ShowLeagueStandings");
        var standings = SaveManager.GetSavedLeague().CalculateStandings();
        // Four teams give table positions 1 to 4 and no others.
        Assert.Equal(4, Enumerable.Range(1, 4).Count(i => screen.Contains("Pos: " + i)));
        Assert.DoesNotContain("Pos: 5", screen);
        Assert.Contains("Team: " + Code(standings[0].TeamId) + "\nP: 2", screen);
        Assert.Contains("Pts: " + standings[0].Points, screen);

        Go(game, "GoBackToLeagueCenralFromStandings");
        screen = Go(game, "ShowLeagueFixtures");
        // The fixtures screen opens on the first unplayed round, round 3, whose two fixtures have
        // no score and show "vs".
        Assert.Contains("RoundText: ROUND 3", screen);
        Assert.Equal(2, screen.Split('\n').Count(l => l == "Score: vs"));
        // NextRound from the last round wraps to round 1; PreviousRound goes back the same way.
        Assert.Contains("RoundText: ROUND 1", Tap(game, "LeagueFixtures NextRound"));
        screen = Tap(game, "LeagueFixtures PreviousRound");
        Assert.Contains("RoundText: ROUND 3", screen);
        screen = Tap(game, "LeagueFixtures PreviousRound", "LeagueFixtures PreviousRound");
        Assert.Contains("RoundText: ROUND 1", screen);
        Assert.Contains("Score: 1 : 1", screen);
        // The user's 3-0 win reads 3 : 0 when at home or 0 : 3 when away, and the other fixture
        // reads 1 : 1.
        Assert.True(screen.Contains("Score: 3 : 0") || screen.Contains("Score: 0 : 3"));
    }

    [Fact]
    public void LeagueSeasonEndShowsTheFinalPlace()
    {
        var game = League(4);
        for (int i = 0; i < 3; i++)
        {
            LeagueRound(i, 3, 0);
        }
        Go(game, "GoBackToLeagueMainFromCentral");
        string screen = Go(game, "ShowExistingLeague");
        // Winning all three rounds of a four-team league makes the user champion. No next match is
        // shown and Play is disabled.
        Assert.Contains("LeagueCompleteText: Season over: you are the champion!", screen);
        Assert.DoesNotContain("LeagueAwayName", screen);
        Assert.Contains("enabled=False", game.Execute("show LeaguePlay"));

        screen = Go(game, "GoBackToLeagueMainFromCentral");
        Assert.Contains("LeagueRecord: W:3 D:0 L:0", screen);
        // Three wins at 3 points each give 9 points.
        Assert.Contains("LeaguePosition: POS: 1 (9pts)", screen);
        Assert.Contains("interactable=False", game.Execute("show LeagueContinue"));
    }

    [Fact]
    public void CupCreateOffersFourEightOrSixteenTeamsAndShowsTheBracket()
    {
        var game = TestHost.AtRootMenu();
        Go(game, "GoToSinglePlayerHub");
        string screen = Go(game, "ShowCup");
        Assert.Contains("CupContinue: No active cup", screen);
        Assert.Contains("interactable=False", game.Execute("show CupContinue"));
        screen = Go(game, "ShowNewCup");
        // Team counts cycle 8, 16 and 4 in both directions.
        Assert.Contains("CupTeamsLabel: 8 TEAMS", screen);
        Assert.Contains("CupCreateTeam: GERMANY", screen);
        Assert.Contains("CupTeamsLabel: 16 TEAMS", Tap(game, "CupCreate Next"));
        Assert.Contains("CupTeamsLabel: 4 TEAMS", Tap(game, "CupCreate Next"));
        Assert.Contains("CupTeamsLabel: 16 TEAMS", Tap(game, "CupCreate Previous"));
        Assert.Contains("CupTeamsLabel: 8 TEAMS", Tap(game, "CupCreate Previous"));

        screen = Go(game, "CreateNewCup");
        var cup = SaveManager.GetSavedCup();
        // An 8-team cup has 3 rounds.
        Assert.Equal(3, cup.Rounds.Count);
        var mine = cup.Rounds[0].Fixtures.Single(f => f.HomeTeamId == cup.UserTeamId || f.AwayTeamId == cup.UserTeamId);
        string opponent = Code(mine.HomeTeamId == cup.UserTeamId ? mine.AwayTeamId : mine.HomeTeamId);
        Assert.Contains("CupHomeName: GERMANY", screen);
        Assert.Contains("CupPlay: PLAY", screen);

        screen = Go(game, "ShowCupRounds");
        Assert.Contains("StageText: Quarter-finals", screen);
        Assert.Contains("StageText: Semi-finals", screen);
        Assert.Contains("StageText: Final", screen);
        // Seven fixture rows (4 + 2 + 1). The three in later rounds wait for winners and read "To
        // be decided".
        Assert.Equal(7, screen.Split('\n').Count(l => l.StartsWith("FirstName:")));
        Assert.Equal(3, screen.Split('\n').Count(l => l == "FirstName: To be decided"));

        Go(game, "GoBackToCupCentralFromRounds");
        screen = Go(game, "GoBackToCupMainFromCentral");
        Assert.Contains("CupContinue: Continue cup", screen);
        Assert.Contains("CupTeam: GERMANY", screen);
        Assert.Contains("CupStageText: Quarter-finals", screen);
        Assert.Contains("CupNextOpponent: NEXT: " + opponent, screen);
    }

    [Fact]
    public void CupCentralFollowsTheUserToTheFinalAndTheRunnerUp()
    {
        var game = Cup(4);
        // The user wins 3-1, and CupRound draws the final.
        CupRound(0, 3, 1);
        var cup = SaveManager.GetSavedCup();
        var final = cup.Rounds[1].Fixtures[0];
        // The other finalist is the home side that won the other first-round fixture 3-1.
        int other = final.HomeTeamId == cup.UserTeamId ? final.AwayTeamId : final.HomeTeamId;
        Go(game, "GoBackToCupMainFromCentral");
        string screen = Go(game, "ShowExistingCup");
        Assert.Contains("CupHomeName: GERMANY", screen);
        Assert.Contains("CupAwayName: " + Name(other), screen);
        screen = Go(game, "ShowCupRounds");
        Assert.Contains("StageText: Final", screen);
        // Both finalists are known now, so no slot is left undecided.
        Assert.DoesNotContain("To be decided", screen);
        Assert.Contains("FirstScore: 3", screen);

        // Losing the final 0-3 leaves the user runner-up. CupRound draws nothing after the last
        // round.
        CupRound(1, 0, 3);
        Go(game, "GoBackToCupCentralFromRounds");
        Go(game, "GoBackToCupMainFromCentral");
        screen = Go(game, "ShowExistingCup");
        Assert.Contains("CupCompleteText: RUNNER UP", screen);
        Assert.Contains("interactable=False", game.Execute("show CupPlay"));
        screen = Go(game, "GoBackToCupMainFromCentral");
        Assert.Contains("CupStageText: Final", screen);
        Assert.Contains("CupNextOpponent: Runner-up", screen);
        Assert.Contains("CupContinue: View results", screen);
    }

    [Fact]
    public void LeagueAndCupAreKeptAcrossARestart()
    {
        // One folder is shared by every host in this test, so the last host reads what the first
        // two saved.
        string dir = TestHost.NewDir();
        League(6, dir);
        Cup(4, dir);
        // The user loses its first cup match 0-3.
        CupRound(0, 0, 3);

        // A new host over the same folder, as after a restart.
        var game = TestHost.AtRootMenu(dir);
        Go(game, "GoToSinglePlayerHub");
        string screen = Go(game, "ShowLeague");
        Assert.Contains("LeagueTeam: GERMANY", screen);
        Assert.Contains("LeagueContinue: Continue league", screen);
        // Six teams give five rounds.
        Assert.Equal(5, SaveManager.GetSavedLeague().Rounds.Count);
        screen = Go(game, "ShowExistingLeague");
        // The user's name carries a one-digit number in brackets, whether it plays at home or
        // away.
        Assert.Matches(@"League(Home|Away)Name: GERMANY \(\d\)", screen);

        Go(game, "GoBackToLeagueMainFromCentral");
        Go(game, "GoBackToSinglePlayerFromLeagueMain");
        screen = Go(game, "ShowCup");
        Assert.Contains("CupTeam: GERMANY", screen);
        // Knocked out in the first round, so the cup shows the user eliminated and offers only to
        // view the results.
        Assert.Contains("CupNextOpponent: Eliminated", screen);
        Assert.Contains("CupContinue: View results", screen);
        Assert.Contains("CupCompleteText: Eliminated", Go(game, "ShowExistingCup"));
    }

    [Fact]
    public void SplitScreenSetupPicksBothTeamsAndTheAppearance()
    {
        var game = TestHost.AtRootMenu();
        string screen = Go(game, "LoadSplitScreenScene");
        Assert.Contains("HomeName: GERMANY", screen);
        Assert.Contains("AwayName: ENGLAND", screen);
        Assert.Contains("SplitScreenStart: PLAY", screen);

        Go(game, "SplitScreenSelectHomeTeam");
        Tap(game, "CountryPanel PreviousRegion");
        // From Germany, PreviousRegion lands on Japan.
        Assert.Contains("HomeName: JAPAN", Go(game, "CloseCountrySelect"));
        Go(game, "SplitScreenSelectAwayTeam");
        // The away selector opens on England, and Next from there gives Spain.
        Tap(game, "CountryPanel Next");
        screen = Go(game, "CloseCountrySelect");
        Assert.Contains("HomeName: JAPAN", screen);
        Assert.Contains("AwayName: SPAIN", screen);

        Go(game, "ShowSelectAppearanceForSplitScreen");
        Tap(game, "AppearancePanel NextPitch");
        Assert.Contains("SplitScreenStart: PLAY", Go(game, "CloseAppearanceSelector"));
        // One pitch on from the default is recorded as pitch 2.
        Assert.Equal(2, GM.instance.PitchId);
        // Closing returns to a screen that shows the single-player button.
        Assert.Contains("SinglePlayerButton", Go(game, "CloseSplitScreen"));
    }

    [Fact]
    public void MultiplayerSetupPicksTheCountryAndTheAppearance()
    {
        var game = TestHost.AtRootMenu();
        string screen = Go(game, "GoToMultiplayerCreate");
        Assert.Contains("MultiplayerName: GERMANY", screen);
        Assert.Contains("MultiplayerStart: PLAY", screen);

        Go(game, "ShowCountrySelectorForMultiplayerCreate");
        // NextRegion shows Brazil, and Next then gives Argentina.
        Tap(game, "CountryPanel NextRegion", "CountryPanel Next");
        Assert.Contains("MultiplayerName: ARGENTINA", Go(game, "CloseCountrySelect"));
        Assert.Equal("ARG", Code(GM.instance.MultiplayerCountry));

        Go(game, "ShowSelectAppearanceForMultiplayer");
        Tap(game, "AppearancePanel PreviousBall");
        Assert.Contains("MultiplayerName: ARGENTINA", Go(game, "CloseAppearanceSelector"));
        // One ball back from the default is recorded as ball 0.
        Assert.Equal(0, GM.instance.BallId);
        Assert.Contains("SinglePlayerButton", Go(game, "GoBackToModeSelectionFromMultiplayerCreate"));
    }
}
