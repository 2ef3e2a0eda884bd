using System.Collections.Generic;
using System.Linq;

public class LeagueGenerator
{
    static System.Random rnd = new System.Random();

    /// <summary>
    /// The user's team and numberOfTeams - 1 others drawn at random from teamIds meet once each,
    /// by the circle method: the user's team stays put while the others rotate one place a round,
    /// so with an even number of teams every team plays in every round. Home and away alternate
    /// from round to round.
    /// </summary>
    public static League GenerateLeagueForTeams(List<int> teamIds, int numberOfTeams, int userTeamId)
    {
        var teams = new List<int> { userTeamId };
        teams.AddRange(teamIds.Where(id => id != userTeamId).Distinct().OrderBy(id => rnd.Next()).Take(numberOfTeams - 1));

        var league = new League { UserTeamId = userTeamId };
        int count = teams.Count;

        for (int round = 0; round < count - 1; round++)
        {
            var leagueRound = new LeagueRound();

            for (int i = 0; i < count / 2; i++)
            {
                int first = teams[i];
                int second = teams[count - 1 - i];
                bool swap = (round + i) % 2 == 1;

                leagueRound.Fixtures.Add(new LeagueFixture { HomeTeamId = swap ? second : first, AwayTeamId = swap ? first : second });
            }

            league.Rounds.Add(leagueRound);

            // Rotate every team but the first one place.
            teams.Insert(1, teams[count - 1]);
            teams.RemoveAt(count);
        }

        return league;
    }
}
