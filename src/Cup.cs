using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A knockout cup. Public fields so that JsonUtility can save it (SaveManager).
/// </summary>
[Serializable]
public class Cup
{
    public int UserTeamId;
    public List<CupRound> Rounds = new List<CupRound>();
}

[Serializable]
public class CupRound
{
    public List<CupFixture> Fixtures = new List<CupFixture>();

    public bool IsFinished
    {
        get { return Fixtures.All(f => f.MatchFinished); }
    }
}

/// <summary>
/// A team id of 0 marks a place that waits for the winner of an earlier fixture.
/// </summary>
[Serializable]
public class CupFixture
{
    public int HomeTeamId;
    public int AwayTeamId;
    public int HomeScore;
    public int AwayScore;
    public bool MatchFinished;

    /// <summary>
    /// Cup matches end when one side reaches the goal target, so there is no draw; the home team
    /// goes through on level scores.
    /// </summary>
    public int WinningTeam()
    {
        return HomeScore >= AwayScore ? HomeTeamId : AwayTeamId;
    }
}
