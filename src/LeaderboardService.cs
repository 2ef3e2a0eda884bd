/*
 * Static helpers send a coins, goal-difference or victories score to its leaderboard through
 * Unity's Social API. Each returns without reporting when the local user isn't authenticated, and
 * the report callback ignores whether the report succeeded.
 */
using UnityEngine;

public class LeaderboardService {
  public static void Coins(long coins) {
    if (!Social.localUser.authenticated) {
      return;
    }

    Social.ReportScore(coins, "LEADERBOARD_COINS_ID", success => {
      return;
    });
  }

  public static void GoalDifference(long goalDifference) {
    if (!Social.localUser.authenticated) {
      return;
    }

    Social.ReportScore(goalDifference, "LEADERBOARD_GOAL_DIFFERENCE_ID", success => {
      return;
    });
  }

  public static void Victories(long victories) {
    if (!Social.localUser.authenticated) {
      return;
    }

    Social.ReportScore(victories, "LEADERBOARD_VICTORIES_ID", success => {
      return;
    });
  }
}
