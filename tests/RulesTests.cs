/*
 * Checks the game's rules directly against the model and service classes, without driving any
 * screen. Each test runs in its own new temporary data folder, set by the constructor, so
 * settings, leagues and cups saved by one test are never read by another. Small builders make
 * finished fixtures and leagues whose user team is 1. The tests compare standings, generated
 * schedules, simulated scores, coin payouts, daily bonuses and reloaded saves with worked numbers.
 * A restart is played by calling Engine.Reset and then building a new Settings over the same
 * folder.
 */
using System.Collections.Generic;
using System.IO;
using Globals;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's rules without the menus: league and cup models, the match simulator, coins and
/// bonuses, and what is saved.
/// </summary>
public class RulesTests
{
    public RulesTests()
    {
        // xUnit builds a new instance of the class for every test, so each test gets a unique
        // folder under the system temp path.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "rules-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Application.persistentDataPath);
        // Called after the data path is set; the settings test calls it again before a second
        // Settings reads back what the first wrote.
        Engine.Reset();
    }

    static GM CreateGM()
    {
        return new GameObject("GM").AddComponent<GM>();
    }

    static LeagueFixture Played(int home, int away, int homeScore, int awayScore)
    {
        // Marked finished so that standings count it. A fixture left without MatchFinished counts
        // nothing, as the second case of the standings test shows.
        return new LeagueFixture { HomeTeamId = home, AwayTeamId = away, HomeScore = homeScore, AwayScore = awayScore, MatchFinished = true };
    }

    static League LeagueOf(params LeagueFixture[][] rounds)
    {
        // Team 1 is the user, and each array passed becomes one round, in order.
        var league = new League { UserTeamId = 1 };
        foreach (var fixtures in rounds)
        {
            league.Rounds.Add(new LeagueRound { Fixtures = new List<LeagueFixture>(fixtures) });
        }
        return league;
    }

    [Fact]
    public void StandingsOrderByPointsThenGoalDifferenceThenGoalsScored()
    {
        // Team 1: a win and a heavy loss (3 points, -4) stays above team 2's two draws (2, 0).
        var league = LeagueOf(
            new[] { Played(1, 3, 1, 0), Played(2, 4, 0, 0) },
            new[] { Played(1, 4, 0, 5), Played(2, 3, 0, 0) });
        var standings = league.CalculateStandings();
        // Team 4 draws 0-0 and wins 5-0 for 4 points; team 1 has 3, team 2 has 2 from two draws,
        // and team 3 has 1 after a loss and a draw.
        Assert.Equal(new[] { 4, 1, 2, 3 }, standings.Select(s => s.TeamId));
        Assert.Equal(new[] { "W", "L" }, standings[1].GameHistory);
        Assert.Equal(new[] { 4, 3, 2, 1 }, standings.Select(s => s.Points));
        Assert.Equal(2, standings[1].GamesPlayed);

        // Level on points: goal difference, then goals scored. Unplayed fixtures count nothing.
        league = LeagueOf(new[] { Played(1, 2, 1, 0), Played(3, 4, 4, 3), Played(5, 6, 0, 0), Played(7, 8, 2, 0) },
            new[] { new LeagueFixture { HomeTeamId = 2, AwayTeamId = 1, HomeScore = 9 } });
        standings = league.CalculateStandings();
        // Teams 7, 3 and 1 all have 3 points. Team 7 leads on goal difference (+2 against +1), and
        // team 3 beats team 1 on goals scored (4 against 1). Teams 5 and 6 follow with 1 point
        // each. Among the losers, team 4 (-1, 3 scored) ranks above team 2 (-1, 0 scored), which
        // ranks above team 8 (-2).
        Assert.Equal(new[] { 7, 3, 1, 5, 6, 4, 2, 8 }, standings.Select(s => s.TeamId));
        // Team 1 shows one game played, because the round-two fixture with a home score of 9 was
        // never marked finished.
        Assert.Equal(1, standings[2].GamesPlayed);
    }

    [Fact]
    public void GeneratedLeagueIsARoundRobinWithEveryTeamInEveryRound()
    {
        var ids = Enumerable.Range(1, 33).ToList();
        foreach (var count in new[] { 4, 10, 20 })
        {
            // From 33 ids, count teams are taken and team 7 is made the user.
            var league = LeagueGenerator.GenerateLeagueForTeams(ids, count, 7);
            Assert.Equal(7, league.UserTeamId);
            // With an even count, a round robin needs count - 1 rounds, so 20 teams give 19
            // rounds.
            Assert.Equal(count - 1, league.Rounds.Count);
            var teams = league.Rounds[0].Fixtures.SelectMany(f => new[] { f.HomeTeamId, f.AwayTeamId }).ToList();
            Assert.Equal(count, teams.Distinct().Count());
            Assert.Contains(7, teams);
            foreach (var round in league.Rounds)
            {
                var playing = round.Fixtures.SelectMany(f => new[] { f.HomeTeamId, f.AwayTeamId }).OrderBy(t => t);
                // Every round holds the same set of teams, each of them exactly once.
                Assert.Equal(teams.OrderBy(t => t), playing);
                Assert.False(round.IsFinished);
            }
            var pairs = league.Rounds.SelectMany(r => r.Fixtures).Select(f => (System.Math.Min(f.HomeTeamId, f.AwayTeamId), System.Math.Max(f.HomeTeamId, f.AwayTeamId))).ToList();
            // 20 teams give 20 × 19 / 2 = 190 distinct pairings.
            Assert.Equal(count * (count - 1) / 2, pairs.Distinct().Count());
            // No pairing repeats, so each pair of teams meets exactly once in the season.
            Assert.Equal(pairs.Count, pairs.Distinct().Count());
        }
    }

    [Fact]
    public void CupDrawHalvesRoundsAndPutsTheUserInRoundOne()
    {
        var ids = Enumerable.Range(1, 33).ToList();
        foreach (var count in new[] { 4, 8, 16 })
        {
            var cup = CupGenerator.GenerateCupForTeams(ids, count, 5);
            Assert.Equal(5, cup.UserTeamId);
            Assert.Equal(count / 2, cup.Rounds[0].Fixtures.Count);
            // 16 teams give 4 rounds of 8, 4, 2 and 1 fixtures.
            Assert.Equal((int)System.Math.Log2(count), cup.Rounds.Count);
            for (int i = 1; i < cup.Rounds.Count; i++)
            {
                Assert.Equal(cup.Rounds[i - 1].Fixtures.Count / 2, cup.Rounds[i].Fixtures.Count);
                // Later rounds hold 0 for both ids until winners are drawn into them.
                Assert.All(cup.Rounds[i].Fixtures, f => Assert.Equal((0, 0), (f.HomeTeamId, f.AwayTeamId)));
            }
            var teams = cup.Rounds[0].Fixtures.SelectMany(f => new[] { f.HomeTeamId, f.AwayTeamId }).ToList();
            Assert.Equal(count, teams.Distinct().Count());
            Assert.Contains(5, teams);
            Assert.Single(cup.Rounds.Last().Fixtures);
        }
        // WinningTeam returns the id of the side with more goals, whether it played at home or
        // away.
        Assert.Equal(3, new CupFixture { HomeTeamId = 3, AwayTeamId = 4, HomeScore = 3, AwayScore = 1 }.WinningTeam());
        Assert.Equal(4, new CupFixture { HomeTeamId = 3, AwayTeamId = 4, HomeScore = 0, AwayScore = 3 }.WinningTeam());
    }

    [Fact]
    public void SimulatedMatchesEndAtTheTargetWithoutADraw()
    {
        var gm = CreateGM();
        var countries = gm.Countries.AllCountries();
        for (int i = 0; i < 200; i++)
        {
            // Consecutive countries play each other, and the modulo wraps the index past the last
            // country. The target is 3 goals, and the last argument alternates between calls.
            var result = MatchSimulator.SimulateMatch(countries[i % countries.Count].id, countries[(i + 1) % countries.Count].id, 3, i % 2 == 0);
            // The winner has exactly the target and the loser has fewer, so a match never ends
            // level.
            Assert.Equal(3, System.Math.Max(result.HomeScore, result.AwayScore));
            Assert.True(System.Math.Min(result.HomeScore, result.AwayScore) < 3);
        }
    }

    [Fact]
    public void MatchResultsPayCoinsAndCountTheWinStreak()
    {
        var gm = CreateGM();
        var settings = gm.Settings;
        gm.GameMode = GameMode.SinglePlayer;
        // Returns the coins one result pays, read as the change in balance.
        int Paid(int scored, int conceded)
        {
            int before = settings.Coins;
            gm.RegisterMatch(scored, conceded);
            return settings.Coins - before;
        }

        Assert.Equal(250, Paid(3, 1));
        Assert.Equal(250, Paid(3, 0));
        Assert.Equal(2, settings.WinStreak);
        // A 2-2 draw pays 30 and ends the two-win streak.
        Assert.Equal(30, Paid(2, 2));
        Assert.Equal(0, settings.WinStreak);
        Assert.Equal(250, Paid(3, 2));
        // Defeats pay less than wins. The test expects 50 for a 0-3 loss and 100 for a 1-3 loss.
        Assert.Equal(50, Paid(0, 3));
        Assert.Equal(0, settings.WinStreak);
        Assert.Equal(100, Paid(1, 3));
        // Three wins (3-1, 3-0, 3-2), one draw and two defeats. Goals total 3+3+2+3+0+1 = 12
        // scored and 1+0+2+2+3+3 = 11 conceded.
        Assert.Equal((3, 1, 2), (settings.AllTimeWon, settings.AllTimeDrawn, settings.AllTimeLost));
        Assert.Equal((12, 11), (settings.AllTimeGoalsScored, settings.AllTimeGoalsConceded));
        Assert.Equal(settings.Coins, settings.AllTimeCoins);

        // Split screen pays the defeat rate and counts neither goals nor results.
        gm.GameMode = GameMode.SplitScreen;
        // A 3-0 split-screen win pays the same 50 as a 0-3 defeat, and the totals checked next
        // stay at 12 goals and 3 wins.
        Assert.Equal(50, Paid(3, 0));
        Assert.Equal((12, 3), (settings.AllTimeGoalsScored, settings.AllTimeWon));
        // Seven matches were registered in all, and seven messages are expected.
        Assert.Equal(7, gm.Messages.Count);
    }

    [Fact]
    public void DailyBonusPaysOnceADayWrapsAfterFiveAndResetsAfterAMissedDay()
    {
        var gm = CreateGM();
        var settings = gm.Settings;

        // First visit: the initial bonus once, and day one of the daily bonus.
        var menu = new GameObject("MainMenu").AddComponent<MainMenuScript>();
        // Called twice, but the initial 3000 coins are paid only the first time.
        menu.DisplayInitialRewardMessage();
        menu.DisplayInitialRewardMessage();
        Assert.Equal(3000, settings.Coins);
        menu.DisplayDailyRewardMessage();
        Assert.Equal(3200, settings.Coins);
        // A second registration on the same day pays nothing and leaves the streak at 1.
        gm.RegisterDailyBonus();
        Assert.Equal(3200, settings.Coins);
        Assert.Equal(1, settings.ConsecutivetPlayDays);

        var yesterday = System.DateTime.Now.Date.AddDays(-1);
        settings.LastPlayDate = yesterday;
        settings.ConsecutivetPlayDays = 2;
        // Last played yesterday with a streak of 2, so this is day three, which pays 600.
        gm.RegisterDailyBonus();
        Assert.Equal((3800, 3), (settings.Coins, settings.ConsecutivetPlayDays));

        settings.LastPlayDate = yesterday;
        settings.ConsecutivetPlayDays = 5;
        // After day five the streak wraps to day one, which pays 200.
        gm.RegisterDailyBonus();
        Assert.Equal((4000, 1), (settings.Coins, settings.ConsecutivetPlayDays));

        settings.LastPlayDate = yesterday.AddDays(-1);
        settings.ConsecutivetPlayDays = 4;
        // A last play two days back breaks the streak whatever its length, so it returns to day
        // one and pays 200.
        gm.RegisterDailyBonus();
        Assert.Equal((4200, 1), (settings.Coins, settings.ConsecutivetPlayDays));
        // Every registration stamps today's date as the last play date.
        Assert.Equal(System.DateTime.Now.Date, settings.LastPlayDate);
    }

    [Fact]
    public void SettingsAndSavesSurviveARestart()
    {
        var settings = new Settings();
        Assert.True(settings.ShouldAuthenticate && settings.IsMusicEnabled && settings.AreSoundEffectsEnabled);
        Assert.False(settings.InitialBonusRewarded || settings.TutorialsDisplayed);
        // The folder is new, so nothing is saved yet and both reads return null.
        Assert.Null(SaveManager.GetSavedLeague());
        Assert.Null(SaveManager.GetSavedCup());

        settings.Coins = 1234;
        settings.Language = "de";
        settings.IsMusicEnabled = false;
        settings.GameSpeed = 2;
        settings.LastPlayDate = new System.DateTime(2020, 5, 6);
        settings.SaveUnlockedProduct("balls-sea");
        // Returns true for a new product and false for one already held.
        Assert.True(settings.SavePurchasedProduct("balls-polka"));
        Assert.False(settings.SavePurchasedProduct("balls-polka"));
        // Loading sets the list to exactly the given products, so the polka ball appears only
        // once.
        settings.LoadPurchasedProducts(new List<string> { "balls-polka", "pitches-sand" });
        var league = LeagueGenerator.GenerateLeagueForTeams(Enumerable.Range(1, 10).ToList(), 4, 2);
        league.Rounds[0].Fixtures[1].HomeScore = 2;
        league.Rounds[0].Fixtures[1].MatchFinished = true;
        SaveManager.SaveLeague(league);
        var cup = CupGenerator.GenerateCupForTeams(Enumerable.Range(1, 10).ToList(), 8, 3);
        // A team is put into the second round by hand so that the reload check can see it.
        cup.Rounds[1].Fixtures[0].HomeTeamId = 6;
        SaveManager.SaveCup(cup);

        Engine.Reset();
        settings = new Settings();
        Assert.Equal((1234, "de", false, 2), (settings.Coins, settings.Language, settings.IsMusicEnabled, settings.GameSpeed));
        Assert.Equal(new System.DateTime(2020, 5, 6), settings.LastPlayDate);
        Assert.Equal(new[] { "balls-sea" }, settings.UnlockedProducts);
        Assert.Equal(new[] { "balls-polka", "pitches-sand" }, settings.PurchasedProducts);
        var savedLeague = SaveManager.GetSavedLeague();
        Assert.Equal(2, savedLeague.UserTeamId);
        // The fixtures are compared one by one, including the finished result written into the
        // first round.
        Assert.Equal(league.Rounds.SelectMany(r => r.Fixtures).Select(f => (f.HomeTeamId, f.AwayTeamId, f.HomeScore, f.MatchFinished)),
            savedLeague.Rounds.SelectMany(r => r.Fixtures).Select(f => (f.HomeTeamId, f.AwayTeamId, f.HomeScore, f.MatchFinished)));
        var savedCup = SaveManager.GetSavedCup();
        Assert.Equal((3, 3, 6), (savedCup.UserTeamId, savedCup.Rounds.Count, savedCup.Rounds[1].Fixtures[0].HomeTeamId));
    }

    [Fact]
    public void SecuredPlayerPrefsRoundTripHidesKeysAndValues()
    {
        // Must be called before any read or write through the secured store.
        Settings.InitializeSecuredPlayerPrefs();
        SecuredPlayerPrefs.SetString("name", "Striker");
        SecuredPlayerPrefs.SetInt("goals", 42);
        SecuredPlayerPrefs.SetFloat("speed", 1.5f);
        Assert.Equal("Striker", SecuredPlayerPrefs.GetString("name"));
        Assert.Equal(42, SecuredPlayerPrefs.GetInt("goals"));
        Assert.Equal(1.5f, SecuredPlayerPrefs.GetFloat("speed"));
        // A missing key returns the default passed in.
        Assert.Equal(7, SecuredPlayerPrefs.GetInt("missing", 7));
        Assert.True(SecuredPlayerPrefs.HasKey("name"));
        // The plain store has no entry under the key as it was given.
        Assert.False(PlayerPrefs.HasKey("name"));
        // The stored form of the value differs from the text that was written.
        Assert.NotEqual("Striker", SecuredPlayerPrefs.GetRawString("name"));
        SecuredPlayerPrefs.DeleteKey("name");
        Assert.False(SecuredPlayerPrefs.HasKey("name"));
    }

    [Fact]
    public void KitsClashWithinAGroupAndCountriesWrapAround()
    {
        // Country codes are compared without regard to case.
        Assert.True(KitService.HaveSimilarKits("arg", "FRA"));
        Assert.False(KitService.HaveSimilarKits("ARG", "BEL"));
        Assert.True(KitService.HaveSimilarKits("ITA", "RUS"));
        // The clash holds whichever order the two codes are given in.
        Assert.True(KitService.HaveSimilarKits("RUS", "ITA"));
        // An unknown code clashes with nothing, not even itself.
        Assert.False(KitService.HaveSimilarKits("XYZ", "XYZ"));

        var service = new CountryService();
        service.Init("countries");
        var all = service.AllCountries();
        // The list wraps both ways: after the last country comes the first, and before the first
        // comes the last.
        Assert.Equal(all[0].id, service.GetCountryAfterCountryWithId(all.Last().id).id);
        Assert.Equal(all.Last().id, service.GetCountryBeforeCountryWithId(all[0].id).id);
        Assert.Equal(all[2].id, service.GetCountryAfterCountryWithId(all[1].id).id);
    }
}
