/*
 * Simulates a match goal by goal until one side reaches numberOfGoals. Each goal is awarded by a
 * random roll weighted by the squares of both sides' chance values, where chance is Difficulty
 * plus 1, with one more for the home side when homeAdvantage is set.
 */
using UnityEngine;

public class MatchSimulator {

    private static System.Random rnd = new System.Random();

    public static MatchResult SimulateMatch(int homeTeamId, int awayTeamId, int numberOfGoals, bool homeAdvantage = true) {
        Country homeTeam = GM.instance.Countries.GetCountryWithId(homeTeamId);
        Country awayTeam = GM.instance.Countries.GetCountryWithId(awayTeamId);
        int homeGoals = 0;
        int awayGoals = 0;
        int homeChance = (int)homeTeam.Difficulty() + 1;
        if (homeAdvantage) {
            homeChance++;
        }
        int awayChance = (int)awayTeam.Difficulty() + 1;
        int totalChance = (homeChance * homeChance + awayChance * awayChance);
        int rollRange = totalChance * 10;
        // With numberOfGoals at 0 or below, the loop never runs and the result is 0-0.
        while (homeGoals < numberOfGoals && awayGoals < numberOfGoals) {
            int randomValue = rnd.Next(0, rollRange);
            int remainder = randomValue % totalChance;
            int block = randomValue / totalChance;
            // Both branches give home the same odds: home chance 3 and away chance 2 give
            // totalChance 13, and home scores on 9 of the 13 remainders in either block.
            if (block % 2 == 0) {
                if (remainder < homeChance * homeChance) {
                    homeGoals++;
                }
                else {
                    awayGoals++;
                }
            } else {
                if (remainder < awayChance * awayChance) {
                    awayGoals++;
                }
                else {
                    homeGoals++;
                }
            }
        }
        return new MatchResult { HomeScore = homeGoals, AwayScore = awayGoals };
    }
}
