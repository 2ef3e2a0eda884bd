using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A single round robin season. Public fields so that JsonUtility can save it (SaveManager).
/// </summary>
[Serializable]
public class League
{
    public int UserTeamId;
    public List<LeagueRound> Rounds = new List<LeagueRound>();

    /// <summary>
    /// The table from the finished fixtures: 3 points a win, 1 a draw, ordered by points, then
    /// goal difference, then goals scored; teams still level keep their order in round one.
    /// </summary>
    public List<LeagueStanding> CalculateStandings()
    {
        var standings = new Dictionary<int, LeagueStanding>();

        foreach (var fixture in Rounds.Take(1).SelectMany(r => r.Fixtures))
        {
            standings[fixture.HomeTeamId] = new LeagueStanding { TeamId = fixture.HomeTeamId };
            standings[fixture.AwayTeamId] = new LeagueStanding { TeamId = fixture.AwayTeamId };
        }

        foreach (var fixture in Rounds.SelectMany(r => r.Fixtures).Where(f => f.MatchFinished))
        {
            standings[fixture.HomeTeamId].AddResult(fixture.HomeScore, fixture.AwayScore);
            standings[fixture.AwayTeamId].AddResult(fixture.AwayScore, fixture.HomeScore);
        }

        return standings.Values
            .OrderByDescending(s => s.Points)
            .ThenByDescending(s => s.GoalsScored - s.GoalsConceded)
            .ThenByDescending(s => s.GoalsScored)
            .ToList();
    }
}

[Serializable]
public class LeagueRound
{
    public List<LeagueFixture> Fixtures = new List<LeagueFixture>();

    public bool IsFinished
    {
        get { return Fixtures.All(f => f.MatchFinished); }
    }
}

[Serializable]
public class LeagueFixture
{
    public int HomeTeamId;
    public int AwayTeamId;
    public int HomeScore;
    public int AwayScore;
    public bool MatchFinished;
}

/// <summary>
/// One team's line in the table. GameHistory holds "W", "D" or "L" per match in round order.
/// </summary>
public class LeagueStanding
{
    public int TeamId;
    public int GamesWon;
    public int GamesDrawn;
    public int GamesLost;
    public int GoalsScored;
    public int GoalsConceded;
    public List<string> GameHistory = new List<string>();

    public int GamesPlayed
    {
        get { return GamesWon + GamesDrawn + GamesLost; }
    }

    public int Points
    {
        get { return GamesWon * 3 + GamesDrawn; }
    }

    public void AddResult(int scored, int conceded)
    {
        GoalsScored += scored;
        GoalsConceded += conceded;

        if (scored > conceded)
        {
            GamesWon++;
            GameHistory.Add("W");
        }
        else if (scored < conceded)
        {
            GamesLost++;
            GameHistory.Add("L");
        }
        else
        {
            GamesDrawn++;
            GameHistory.Add("D");
        }
    }
}
