using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Static helpers that each unlock one achievement through Unity's Social API. Every method returns
/// without calling the service when no user is signed in, so a call made before sign-in is dropped
/// rather than queued.
/// </summary>
public class AchievementService {

    /// <summary>
    /// Progress 100 marks the achievement fully unlocked. Reporting again after it is already
    /// unlocked sends the same value, so callers may invoke these methods more than once.
    /// </summary>
    public static void FirstMatch() {

        // Check if is not logged in
        if (!Social.localUser.authenticated) {

            // Just return
            return;
        }

        // Report achievement
        Social.ReportProgress("ACHIEVEMENT_ID_FIRST_MATCH", 100, success => { });
    }

    /// <summary>
    /// The identifier strings must match the achievement IDs configured on the platform service,
    /// since the code does no check of its own beyond passing them to ReportProgress.
    /// </summary>
    public static void BeginnerDefeated() {

        // Check if is not logged in
        if (!Social.localUser.authenticated) {

            // Just return
            return;
        }


        // Report achievement
        Social.ReportProgress("ACHIEVEMENT_ID_BEGINNER_DEFEATED", 100, success => { });
    }

    public static void AmateurDefeated() {

        // Check if is not logged in
        if (!Social.localUser.authenticated) {

            // Just return
            return;
        }


        // Report achievement
        Social.ReportProgress("ACHIEVEMENT_ID_AMATEUR_DEFEATED", 100, success => { });
    }

    public static void AdvancedDefeated() {

        // Check if is not logged in
        if (!Social.localUser.authenticated) {

            // Just return
            return;
        }


        // Report achievement
        Social.ReportProgress("ACHIEVEMENT_ID_ADVANCED_DEFEATED", 100, success => { });
    }


    public static void ProfessionalDefeated() {

        // Check if is not logged in
        if (!Social.localUser.authenticated) {

            // Just return
            return;
        }


        // Report achievement
        Social.ReportProgress("ACHIEVEMENT_ID_PROFESSIONAL_DEFEATED", 100, success => { });
    }

    public static void WorldClassDefeated() {

        // Check if is not logged in
        if (!Social.localUser.authenticated) {

            // Just return
            return;
        }

        // Report achievement
        Social.ReportProgress("ACHIEVEMENT_ID_WORLD_CLASS_DEFEATED", 100, success => { });
    }

    public static void CleanSheet() {

        // Check if is not logged in
        if (!Social.localUser.authenticated) {

            // Just return
            return;
        }

        // Report achievement
        Social.ReportProgress("ACHIEVEMENT_ID_CLEAN_SHEET", 100, success => { });
    }

    public static void FirstGoal() {

        // Check if is not logged in
        if (!Social.localUser.authenticated) {

            // Just return
            return;
        }

        // Report achievement
        Social.ReportProgress("ACHIEVEMENT_ID_FIRST_GOAL", 100, success => { });
    }

    /// <summary>
    /// The callback's success flag is ignored, so a failed report is neither retried nor logged.
    /// The player has to earn the milestone again for it to be resent.
    /// </summary>
    public static void FiveInARow() {

        // Check if is not logged in
        if (!Social.localUser.authenticated) {

            // Just return
            return;
        }

        // Report achievement
        Social.ReportProgress("ACHIEVEMENT_ID_FIVE_IN_A_ROW", 100, success => { });
    }

    public static void WonTheCup() {

        // Check if is not logged in
        if (!Social.localUser.authenticated) {

            // Just return
            return;
        }

        // Report achievement
        Social.ReportProgress("ACHIEVEMENT_ID_WON_THE_CUP", 100, success => { });
    }

    public static void WonTheLeague() {

        // Check if is not logged in
        if (!Social.localUser.authenticated) {

            // Just return
            return;
        }

        // Report achievement
        Social.ReportProgress("ACHIEVEMENT_ID_WON_THE_LEAGUE", 100, success => { });
    }

    public static void CompletedSplitScreenMatch() {

        // Check if is not logged in
        if (!Social.localUser.authenticated) {

            // Just return
            return;
        }

        // Report achievement
        Social.ReportProgress("ACHIEVEMENT_ID_COMPLETED_SPLIT_SCREEN_MATCH", 100, success => { });
    }

    public static void CompletedMultiplayerMatch() {

        // Check if is not logged in
        if (!Social.localUser.authenticated) {

            // Just return
            return;
        }

        // Report achievement
        Social.ReportProgress("ACHIEVEMENT_ID_COMPLETED_MULTIPLAYER_MATCH", 100, success => { });
    }

    /// <summary>
    /// The local-user check reads Social.localUser on each call, so the result follows the sign-in
    /// state at the moment of the milestone, not at startup.
    /// </summary>
    public static void FirstWin() {

        // Check if is not logged in
        if (!Social.localUser.authenticated) {

            // Just return
            return;
        }

        // Report achievement
        Social.ReportProgress("ACHIEVEMENT_ID_FIRST_WIN", 100, success => { });
    }


}
