using System.Collections.Generic;
using System.Linq;

public class CupGenerator
{
    static System.Random rnd = new System.Random();

    /// <summary>
    /// The user's team and numberOfTeams - 1 others drawn at random from teamIds are paired at
    /// random in the first round. Each later round has half as many fixtures, down to the final,
    /// with both places empty (0) until the winners of fixtures 2i and 2i + 1 fill fixture i.
    /// </summary>
    public static Cup GenerateCupForTeams(List<int> teamIds, int numberOfTeams, int userTeamId)
    {
        var teams = teamIds.Where(id => id != userTeamId).Distinct().OrderBy(id => rnd.Next()).Take(numberOfTeams - 1).ToList();
        teams.Insert(rnd.Next(0, teams.Count + 1), userTeamId);

        var cup = new Cup { UserTeamId = userTeamId };
        var firstRound = new CupRound();

        for (int i = 0; i + 1 < teams.Count; i += 2)
        {
            firstRound.Fixtures.Add(new CupFixture { HomeTeamId = teams[i], AwayTeamId = teams[i + 1] });
        }

        cup.Rounds.Add(firstRound);

        for (int fixtures = firstRound.Fixtures.Count / 2; fixtures >= 1; fixtures /= 2)
        {
            var round = new CupRound();

            for (int i = 0; i < fixtures; i++)
            {
                round.Fixtures.Add(new CupFixture());
            }

            cup.Rounds.Add(round);
        }

        return cup;
    }
}
