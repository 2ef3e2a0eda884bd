/*
 * Plays whole matches through a GameHost's text commands and checks what "show" prints together
 * with the shared state in GM.instance, the saved league and cup, the sound source and the
 * recorded achievements and scores. Each test first reaches play through KickOff, NewCompetition
 * or the split-screen menu, and every route ends in CoinToss, so the first command a test sends
 * lands in a match already under way. Run fails on any output containing "error", while Field and
 * State pull vectors and the match state out of printed text with regular expressions. Hold and
 * Goal wrap the timed command sequences that a held ball and a scored goal need.
 */
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Globals;
using GooglePlayGames;
using UnityEngine;
using Xunit;

/// <summary>
/// The match scenes, played from the menu through the host's commands.
/// </summary>
public class MatchTests
{
    /// <summary>
    /// The host's "call" command aimed at the menu handler; the method name is appended after the
    /// trailing space.
    /// </summary>
    const string Menu = "call MainMenuEventHandler ";

    /// <summary>
    /// Builds a fresh host every time, so a test that calls it twice starts its second match from a
    /// new root menu.
    /// </summary>
    static GameHost KickOff(params string[] setup)
    {
        var game = TestHost.AtRootMenu();
        Run(game, Menu + "GoToSinglePlayerHub", "wait 2", Menu + "ShowKickOff", "wait 2");
        // The setup lines run while the kick-off screen is showing and before StartKickOff, so
        // choices made there, such as a difficulty step, apply to the match that starts.
        Run(game, setup);
        Run(game, Menu + "StartKickOff", "wait 3");
        CoinToss(game);
        return game;
    }

    // Iris, the coin spinning and the landed coin shown, then the kick-off.
    static void CoinToss(GameHost game)
    {
        // The canvas must be up as soon as the match starts and gone after 9 s of waiting, which
        // bounds the length of the toss from both sides.
        Assert.Contains("CoinCanvas (active)", game.Execute("show CoinCanvas"));
        Run(game, "wait 9");
        Assert.Contains("CoinCanvas (inactive)", game.Execute("show CoinCanvas"));
    }

    static void Run(GameHost game, params string[] lines)
    {
        foreach (var line in lines)
        {
            // Only the substring "error" is checked, case-sensitive; every other output is thrown
            // away, and an empty lines array sends nothing.
            Assert.DoesNotContain("error", game.Execute(line));
        }
    }

    // The ball stays at a player's feet for over half a second, as the physics reports it.
    static void Hold(GameHost game, string player)
    {
        // The wait is 0.55 rather than 0.5 so the hold is strictly past the half-second mark;
        // without it callers would still read BallInMotion.
        Run(game, "enter " + player + " Ball", "wait 0.55");
    }

    // The ball crosses a goal line; the banner is tapped away.
    static void Goal(GameHost game, string trigger)
    {
        Run(game, "enter " + trigger + " Ball", "wait 1");
        // One second after the ball enters the trigger the tap prompt is already printed, but the
        // panel is only checked after three more seconds.
        Assert.Contains("TapToContinueText: TAP TO CONTINUE", game.Execute("show"));
        Run(game, "wait 3");
        Assert.Contains("GoalScoredPanel (active)", game.Execute("show GoalScoredPanel"));
        // The tap dismisses the panel and the 2 s wait lets it close, so each goal costs 6 s of
        // game time in all.
        Run(game, "tap", "wait 2");
        Assert.Contains("GoalScoredPanel (inactive)", game.Execute("show GoalScoredPanel"));
    }

    static Vector3 Field(GameHost game, string name, string field = "position")
    {
        // Quoting the name lets names with spaces such as "Main Camera" through. The field name is
        // inserted into the pattern unescaped, and only plain decimals match, so "position=(1.5,
        // 0, -3.2)" yields groups 1.5, 0 and -3.2.
        var m = Regex.Match(game.Execute("show \"" + name + "\""), field + @"=\(([-\d.]+), ([-\d.]+), ([-\d.]+)\)");
        Assert.True(m.Success, name + " has no " + field);
        // Parsed with the invariant culture so "." is the decimal separator however the machine's
        // culture is set.
        var v = Enumerable.Range(1, 3).Select(i => float.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture)).ToArray();
        return new Vector3(v[0], v[1], v[2]);
    }

    static string State(GameHost game)
    {
        // If no GameState is printed the empty group value comes back, so the callers' equality
        // checks fail instead of throwing.
        return Regex.Match(game.Execute("show MatchManager"), @"GameState=(\w+)").Groups[1].Value;
    }

    [Fact]
    public void KickOffRedDrivesAndScoresToGameOverPaid()
    {
        // Default choices: the home side shown is GER and the opponent is the Beginner (asserted
        // in the next test).
        var game = KickOff();
        var settings = GM.instance.Settings;
        int coins = settings.Coins;
        var screen = game.Execute("show");
        Assert.Contains("HomeName: GER", screen);
        Assert.Contains("RedScore: 0", screen);

        // Holding makes red the active side and lights its highlight; the drag then moves the held
        // player, and leaving the ball ends possession.
        Hold(game, "red_player1");
        Assert.Equal("RedActive", State(game));
        Assert.Contains("RedPlayerHighlight (active)", game.Execute("show RedPlayerHighlight"));
        float z = Field(game, "red_player1").z;
        Run(game, "drag 540 900 540 1300");
        // A drag from screen y 900 to 1300 must carry red_player1 more than 0.5 forward along z.
        Assert.True(Field(game, "red_player1").z > z + 0.5f);
        Run(game, "exit red_player1 Ball");
        Assert.Equal("BallInMotion", State(game));
        Assert.Contains("RedPlayerHighlight (inactive)", game.Execute("show RedPlayerHighlight"));

        // Red scores by putting the ball into BlueGoalTrigger; the ball then restarts at the blue
        // reset position, with the side that conceded.
        Goal(game, "BlueGoalTrigger");
        Assert.Contains("RedScore: 1", game.Execute("show"));
        Assert.Equal(PlayerPositions.BluePlayerBallResetPosition, Field(game, "Ball"));
        Goal(game, "BlueGoalTrigger");
        Goal(game, "RedGoalTrigger");
        // The first-goal achievement is already recorded mid-match while the first-win one waits
        // for the final whistle.
        Assert.Contains("ACHIEVEMENT_ID_FIRST_GOAL", PlayGamesPlatform.Achievements.Keys);
        Assert.DoesNotContain("ACHIEVEMENT_ID_FIRST_WIN", PlayGamesPlatform.Achievements.Keys);
        // This fourth goal makes it 3-1 to red, and three goals end the match.
        Goal(game, "BlueGoalTrigger");
        screen = game.Execute("show");
        Assert.Contains("RedScore: 3", screen);
        Assert.Contains("BlueScore: 1", screen);
        Assert.Contains("GameOverText: GERMANY", screen);
        Assert.Contains("RestartButton", screen);
        Assert.Contains("Ball (inactive)", game.Execute("show Ball"));
        // A win pays 250 coins; a defeat pays 50 (see the defeat test).
        Assert.Equal(coins + 250, settings.Coins);
        Assert.Equal(1, settings.AllTimeWon);
        Assert.Equal(3, settings.AllTimeGoalsScored);
        Assert.Equal(1, settings.AllTimeGoalsConceded);
        // Achievements earned at game over: a first win against a beginner; no clean sheet.
        var earned = PlayGamesPlatform.Achievements.Keys;
        Assert.Contains("ACHIEVEMENT_ID_FIRST_WIN", earned);
        Assert.Contains("ACHIEVEMENT_ID_BEGINNER_DEFEATED", earned);
        Assert.DoesNotContain("ACHIEVEMENT_ID_CLEAN_SHEET", earned);
    }

    [Fact]
    public void OpponentShootsHeldBallAndMovesItsGoalkeeper()
    {
        // Beginner: the goalkeeper is slow and a held ball waits 2.5 s.
        var game = KickOff();
        // Beginner is the difficulty a plain KickOff leaves in place.
        Assert.Equal(AIDifficulty.Beginner, GM.instance.AIDifficulty);
        // A kick sends the ball rolling to the right: the blue goalkeeper follows it, within its goal.
        GameObject.Find("Ball").GetComponent<Rigidbody>().velocity = new Vector3(3f, 0f, 0.5f);
        Run(game, "wait 1");
        // The 1.9 to 2.1 window after one second bounds how fast a Beginner keeper moves; after
        // three seconds it has settled at x = 3 to two decimals.
        Assert.InRange(Field(game, "goalkeeper_blue").x, 1.9f, 2.1f);
        Run(game, "wait 2");
        Assert.Equal(3f, Field(game, "goalkeeper_blue").x, 2);
        Hold(game, "blue_player2");
        Assert.Equal("BlueActive", State(game));
        Run(game, "wait 2");
        // Two seconds into the hold is still inside the Beginner's wait, so no force has been
        // applied to the player yet.
        Assert.Equal(Vector3.zero, Field(game, "blue_player2", "force"));

        // World class (chosen in the kick-off screen): after half a second, straight at the red goal, then let go.
        game = KickOff("call Difficulty Previous");
        Assert.Equal(AIDifficulty.WorldClass, GM.instance.AIDifficulty);
        Hold(game, "blue_player2");
        // 0.3 s after the hold registers there is still no force, but by 0.7 s the drive has
        // started, which places the half-second delay between the two checks.
        Run(game, "wait 0.3");
        Assert.Equal(Vector3.zero, Field(game, "blue_player2", "force"));
        Run(game, "wait 0.4");
        var force = Field(game, "blue_player2", "force");
        // Aim runs from the player to the point (0, 0.5, -10) in front of the red goal. For a
        // player at (1, 0, -2) the aim is (-1, 0.5, -8), so force.x / force.z must be 0.125 to two
        // decimals.
        var aim = new Vector3(0f, 0.5f, -10f) - Field(game, "blue_player2");
        Assert.True(force.z < -1000f, "drives toward the red goal: " + force);
        Assert.Equal(aim.x / aim.z, force.x / force.z, 2);
        // Half a second later the force is back to zero: the drive is a single push, not a held
        // one.
        Run(game, "wait 0.5");
        Assert.Equal(Vector3.zero, Field(game, "blue_player2", "force"));
    }

    [Fact]
    public void OutOfBoundsGoesToTheSideThatDidNotTouchLastAndMissedChance()
    {
        var game = KickOff();
        var sound = SoundManager.instance.EffectsSource;
        // The last touch before the ball leaves decides the restart: after red's touch the ball
        // goes to blue's reset position with a short whistle, and after blue's touch it goes to
        // red's.
        Run(game, "collide red_player1 Ball", "exit OutOfBounds Ball", "wait 0.1");
        Assert.Equal(PlayerPositions.BluePlayerBallResetPosition, Field(game, "Ball"));
        Assert.Equal("WhistleShort", sound.LastOneShot.name);
        Run(game, "collide blue_player1 Ball", "exit OutOfBounds Ball", "wait 0.1");
        Assert.Equal(PlayerPositions.RedPlayerBallResetPosition, Field(game, "Ball"));

        // A fast ball passing the goal: the missed-chance sound; a slow one: none.
        Run(game, "enter RedMissedChanceTrigger Ball");
        // The ball is still slow after the reset, so no new sound plays and the last one shot is
        // still the whistle.
        Assert.Equal("WhistleShort", sound.LastOneShot.name);
        // A velocity of 9 along -z counts as fast enough for the missed-chance sound.
        GameObject.Find("Ball").GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, -9f);
        Run(game, "enter RedMissedChanceTrigger Ball");
        Assert.Equal("MissedChance", sound.LastOneShot.name);
    }

    [Fact]
    public void PossessionTimesOutAfterFifteenSeconds()
    {
        var game = KickOff();
        Hold(game, "red_player2");
        // Another player passing through does not restart the timer.
        Run(game, "wait 10", "enter red_player2 blue_player1", "wait 4");
        Assert.Equal("RedActive", State(game));
        // 1.2 s more takes possession past 15 s: the ball is freed and goes to the blue reset
        // position.
        Run(game, "wait 1.2");
        Assert.Equal("BallInMotion", State(game));
        Assert.Equal(PlayerPositions.BluePlayerBallResetPosition, Field(game, "Ball"));
        Assert.Contains("RedPlayerHighlight (inactive)", game.Execute("show RedPlayerHighlight"));
    }

    [Fact]
    public void RestartThenQuitToTheMenuAfterDefeat()
    {
        var game = KickOff();
        int coins = GM.instance.Settings.Coins;
        // Three goals into the red goal are a 0-3 defeat.
        for (int i = 0; i < 3; i++)
        {
            Goal(game, "RedGoalTrigger");
        }
        Assert.Contains("BlueScore: 3", game.Execute("show"));
        // A defeat still pays 50 coins and counts one AllTimeLost.
        Assert.Equal(coins + 50, GM.instance.Settings.Coins);
        Assert.Equal(1, GM.instance.Settings.AllTimeLost);

        // The wait lets the game-over screen finish appearing before the restart; the restart
        // clears both scores and runs a fresh coin toss.
        Run(game, "wait 1", "call MatchManager RestartMatch", "wait 3");
        Assert.Contains("RedScore: 0", game.Execute("show"));
        Assert.DoesNotContain("BlueScore: 3", game.Execute("show"));
        CoinToss(game);
        for (int i = 0; i < 3; i++)
        {
            Goal(game, "RedGoalTrigger");
        }
        // Quitting after the second defeat shows a video ad and returns to the main menu, and the
        // second loss is counted as well.
        Run(game, "wait 1", "call MatchManager QuitMatch", "wait 3");
        Assert.Contains("Ad shown: video", Debug.Lines);
        Assert.Contains("Scene: Menu", game.Execute("show"));
        Assert.Equal(MenuScreen.MainMenu, GM.instance.MenuScreen);
        Assert.Equal(2, GM.instance.Settings.AllTimeLost);
    }

    [Fact]
    public void MatchSpeedCameraAndBallReset()
    {
        var game = KickOff();
        // Each step is 0.1: one increase takes 1.0 to 1.1, and fifteen decreases would reach -0.4,
        // but the shown speed stops at 0.1, its floor.
        Run(game, "call MatchManager IncreaseTimescale");
        Assert.Contains("GameSpeedText: Gamespeed: 1.1X", game.Execute("show"));
        for (int i = 0; i < 15; i++)
        {
            Run(game, "call MatchManager DecreaseTimescale");
        }
        Assert.Contains("GameSpeedText: Gamespeed: 0.1X", game.Execute("show"));
        // After six seconds the main camera sits at the stand camera's position and has switched
        // to perspective.
        Run(game, "call Menu ChangeCamera", "wait 6");
        Assert.Equal(Field(game, "StandCamera"), Field(game, "Main Camera"));
        Assert.Contains("orthographic=False", game.Execute("show \"Main Camera\""));
        // Whatever the out-of-bounds restart chose, ResetBall leaves the ball at red's reset
        // position here.
        Run(game, "collide red_player1 Ball", "exit OutOfBounds Ball", "call Menu ResetBall");
        Assert.Equal(PlayerPositions.RedPlayerBallResetPosition, Field(game, "Ball"));
    }

    [Fact]
    public void ChosenPitchBallAndKitsAreApplied()
    {
        var game = TestHost.AtRootMenu();
        Run(game, Menu + "GoToSinglePlayerHub", "wait 2", Menu + "ShowKickOff", "wait 2", Menu + "KickOffSelectAppearance", "wait 2",
            "call AppearancePanel NextPitch", "call AppearancePanel NextBall", Menu + "CloseAppearanceSelector", "wait 2");
        var gm = GM.instance;
        // One step from the first pitch and the first ball is enough to move both IDs off 1.
        Assert.NotEqual(1, gm.PitchId);
        Assert.NotEqual(1, gm.BallId);
        string home = gm.Countries.GetCountryWithId(gm.HomeCountry).countryCode;
        string away = gm.Countries.GetCountryWithId(gm.AwayCountry).countryCode;
        // The away side wears its "_alt" kit only when KitService judges the two kits similar; the
        // expected paths are built the same way.
        var paths = new[] { gm.Pitches.GetPitchWithId(gm.PitchId).TexturePath, gm.Balls.GetBallWithId(gm.BallId).TexturePath,
            "Jerseys/" + home, "Jerseys/" + away + (KitService.HaveSimilarKits(home, away) ? "_alt" : "") };
        // The textures exist only while the match loads; the renderers keep the ones they were
        // given.
        WithTextures(paths, () => Run(game, Menu + "StartKickOff", "wait 3"));
        var objects = new[] { "Pitch", "Ball", "red_player1", "goalkeeper_red", "blue_player3", "goalkeeper_blue" };
        // Red players and keeper wear the home kit (paths[2]) and blue ones the away kit
        // (paths[3]).
        Assert.Equal(new[] { paths[0], paths[1], paths[2], paths[2], paths[3], paths[3] }, objects.Select(TextureOf));
    }

    // The art is missing: stand-in textures, named by their paths, are there while the match loads.
    static void WithTextures(string[] paths, System.Action load)
    {
        // The finally block unregisters every path even if load throws, so no texture leaks into
        // later tests.
        try
        {
            foreach (var path in paths)
            {
                // Each texture is named by its path, which is what TextureOf reads back.
                Engine.RegisterResource(path, new Texture2D(1, 1) { name = path });
            }
            load();
        }
        finally
        {
            foreach (var path in paths)
            {
                Engine.RegisterResource(path, null);
            }
        }
    }

    static string TextureOf(string name)
    {
        // Returns null when the material has no main texture, which then fails the equality check
        // in the caller.
        return GameObject.Find(name).GetComponent<Renderer>().material.mainTexture?.name;
    }

    [Fact]
    public void PauseStopsTimeResumeRestoresSpeedQuitCounts()
    {
        var game = KickOff();
        // Escape pauses: time stops, the resume button appears and the result holder hides.
        Run(game, "key Escape", "wait 1");
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("ResumeButton: RESUME", game.Execute("show"));
        Assert.Contains("ResultHolder (inactive)", game.Execute("show ResultHolder"));

        // Settings changed mid-match are written straight to the saved settings.
        Run(game, "call PauseMenu GoToSettings", "wait 1", "call GameSpeedSelector Next", "toggle SoundEffectsToggle");
        Assert.False(GM.instance.Settings.AreSoundEffectsEnabled);
        Assert.Equal(2, GM.instance.Settings.GameSpeed);
        Run(game, "call PauseMenu CloseSettings", "wait 1", "call PauseMenu ResumeMatch", "wait 1");
        // Resuming sets the time scale to the chosen speed 2, not back to 1.
        Assert.Equal(2f, Time.timeScale);
        Assert.Contains("ResultHolder (active)", game.Execute("show ResultHolder"));

        Run(game, "key Escape", "wait 1", "call PauseMenu QuitMatch", "wait 3");
        Assert.Contains("Ad shown: video", Debug.Lines);
        Assert.Contains("Scene: Menu", game.Execute("show"));
        // Quitting from the pause menu in a kick-off match shows an ad but is not counted as a
        // defeat.
        Assert.Equal(0, GM.instance.Settings.AllTimeLost);
    }

    // A new league (or cup) from the single-player hub, one size step from 20 teams (8 for a cup) unless null; its first match kicked off.
    static GameHost NewCompetition(string kind = "League", string size = "Next")
    {
        var game = TestHost.AtRootMenu();
        // kind builds every name used, so "League" gives ShowLeague, ShowNewLeague, LeagueCreate
        // and CreateNewLeague.
        Run(game, Menu + "GoToSinglePlayerHub", "wait 2", Menu + "Show" + kind, "wait 2", Menu + "ShowNew" + kind, "wait 2");
        // A null size skips the step, keeping the default team count.
        if (size != null)
        {
            Run(game, "call " + kind + "Create " + size, "wait 0.1");
        }
        Run(game, Menu + "CreateNew" + kind, "wait 2");
        Play(game, kind);
        return game;
    }

    static void Play(GameHost game, string kind)
    {
        // Each competition match starts from its central screen and runs the same coin toss as a
        // kick-off.
        Run(game, Menu + "Play" + kind + "Game", "wait 3");
        CoinToss(game);
    }

    // Three goals for red, then back to league (or cup) central.
    static void WinAndGoBack(GameHost game)
    {
        for (int i = 0; i < 3; i++)
        {
            Goal(game, "BlueGoalTrigger");
        }
        // The competition game-over text reads VICTORY, unlike the kick-off one.
        Assert.Contains("GameOverLeagueText: VICTORY", game.Execute("show"));
        Run(game, "wait 1", "call MatchManager GoBackToLeagueCentral", "wait 3");
        Assert.Contains("Scene: Menu", game.Execute("show"));
    }

    // The user's result in that round as two digits: his goals, then the opponent's.
    static int Mine(League league, int round)
    {
        // Single throws unless the user has exactly one fixture in that round.
        var mine = league.Rounds[round].Fixtures.Single(f => f.HomeTeamId == league.UserTeamId || f.AwayTeamId == league.UserTeamId);
        // A user playing away who lost 0-3 gives 3, and a home or away 3-0 win gives 30.
        return mine.HomeTeamId == league.UserTeamId ? mine.HomeScore * 10 + mine.AwayScore : mine.AwayScore * 10 + mine.HomeScore;
    }

    [Fact]
    public void LeagueRoundsAreSavedAndTheLastRoundsWinPaysOnce()
    {
        // Four teams: three rounds; winning them all wins the league, paid (750) after the last one only.
        var game = NewCompetition();
        // Four teams give three rounds, and each round's result is saved before the next starts.
        Assert.Equal(GameMode.SinglePlayerLeague, GM.instance.GameMode);
        for (int round = 0; round < 3; round++)
        {
            if (round > 0)
            {
                Play(game, "League");
            }
            int coins = GM.instance.Settings.Coins;
            WinAndGoBack(game);
            var league = SaveManager.GetSavedLeague();
            Assert.Equal(3, league.Rounds.Count);
            Assert.True(league.Rounds[round].IsFinished);
            // All rounds are finished only after the third, which is what triggers the league
            // payment.
            Assert.Equal(round == 2, league.Rounds.All(r => r.IsFinished));
            Assert.Equal(30, Mine(league, round));
            Assert.Equal(MenuScreen.SinglePlayerLeagueCentral, GM.instance.MenuScreen);
            // Each match win pays 250; the last round adds 750 for the league.
            Assert.Equal(coins + (round == 2 ? 250 + 750 : 250), GM.instance.Settings.Coins);
        }
        Assert.Contains("LeagueCompleteText", game.Execute("show"));
    }

    [Fact]
    public void QuittingALeagueMatchCountsAsLostThreeNil()
    {
        var game = NewCompetition();
        // In a competition, QuitMatch asks for confirmation instead of leaving at once.
        Run(game, "key Escape", "wait 1", "call PauseMenu QuitMatch", "wait 1");
        Assert.Contains("YesButton: YES", game.Execute("show"));
        Run(game, "call PauseMenu QuitYes", "wait 3");
        Assert.Contains("Scene: Menu", game.Execute("show"));
        var league = SaveManager.GetSavedLeague();
        Assert.True(league.Rounds[0].IsFinished);
        // The quit is saved as a 0-3 defeat, and the round is marked finished.
        Assert.Equal(3, Mine(league, 0));
    }

    [Fact]
    public void CupWinnersMoveOnTheFinalPaysAndAnEliminatedUsersCupIsPlayedOut()
    {
        // Four teams: the semi-final's winners meet in the final; winning it pays 500 on top of the match.
        var game = NewCompetition("Cup", "Previous");
        Assert.Equal(GameMode.SinglePlayerCup, GM.instance.GameMode);
        int coins = GM.instance.Settings.Coins;
        WinAndGoBack(game);
        Assert.Equal(MenuScreen.SinglePlayerCupCentral, GM.instance.MenuScreen);
        var cup = SaveManager.GetSavedCup();
        Assert.Equal(2, cup.Rounds.Count);
        Assert.True(cup.Rounds[0].IsFinished);
        var final = cup.Rounds[1].Fixtures.Single();
        Assert.Contains(cup.UserTeamId, new[] { final.HomeTeamId, final.AwayTeamId });
        // home + away - user is the user's opponent in the final, and that team must be one of the
        // semi-final winners.
        Assert.Contains(cup.Rounds[0].Fixtures.Select(f => f.WinningTeam()), id => id == final.HomeTeamId + final.AwayTeamId - cup.UserTeamId);
        Assert.False(final.MatchFinished);
        Assert.Equal(coins + 250, GM.instance.Settings.Coins);
        // Played away, the user's red side still wears his own kit.
        if (final.HomeTeamId == cup.UserTeamId)
        {
            // The swap is saved so the next Play reads the user as the away side.
            final.HomeTeamId = final.AwayTeamId;
            final.AwayTeamId = cup.UserTeamId;
            SaveManager.SaveCup(cup);
        }
        string kit = "Jerseys/" + GM.instance.Countries.GetCountryWithId(cup.UserTeamId).countryCode;
        // Both the plain and the "_alt" kit are registered, so whichever one is chosen has a
        // texture.
        WithTextures(new[] { kit, kit + "_alt" }, () => Play(game, "Cup"));
        Assert.StartsWith(kit, TextureOf("red_player1"));
        WinAndGoBack(game);
        Assert.Equal(cup.UserTeamId, SaveManager.GetSavedCup().Rounds[1].Fixtures[0].WinningTeam());
        // Two match wins at 250 each and 500 for the cup.
        Assert.Equal(coins + 250 + 250 + 500, GM.instance.Settings.Coins);

        // Eight teams, lost in the quarter-final: the semi-finals and the final are simulated.
        game = NewCompetition("Cup", null);
        coins = GM.instance.Settings.Coins;
        for (int i = 0; i < 3; i++)
        {
            Goal(game, "RedGoalTrigger");
        }
        Assert.Contains("GameOverLeagueText: ELIMINATED", game.Execute("show"));
        cup = SaveManager.GetSavedCup();
        // Losing the quarter-final plays the rest of the cup out at once, so every round is
        // already finished.
        Assert.Equal(3, cup.Rounds.Count);
        Assert.All(cup.Rounds, r => Assert.True(r.IsFinished));
        for (int round = 1; round < 3; round++)
        {
            // The winners of each round, in fixture order, are exactly the teams of the next
            // round, home then away.
            var winners = cup.Rounds[round - 1].Fixtures.Select(f => f.WinningTeam()).ToList();
            Assert.Equal(winners, cup.Rounds[round].Fixtures.SelectMany(f => new[] { f.HomeTeamId, f.AwayTeamId }));
        }
        Assert.DoesNotContain(cup.UserTeamId, cup.Rounds[2].Fixtures.SelectMany(f => new[] { f.HomeTeamId, f.AwayTeamId }));
        // The single defeat pays 50 coins.
        Assert.Equal(coins + 50, GM.instance.Settings.Coins);
    }

    [Fact]
    public void SplitScreenHalvesDriveBothTeamsAndPayFifty()
    {
        var game = TestHost.AtRootMenu();
        int coins = GM.instance.Settings.Coins;
        // Split screen starts from its own scene and runs the same coin toss.
        Run(game, Menu + "LoadSplitScreenScene", "wait 2", Menu + "StartSplitScreen", "wait 3");
        CoinToss(game);
        Assert.Contains("GameControllerSplitScreen", game.Execute("show Controller"));

        Hold(game, "red_player1");
        float z = Field(game, "red_player1").z;
        // Red is dragged in one screen half and blue in the other, and each drag moves only its
        // own side.
        Run(game, "drag 540 300 540 700");
        Assert.True(Field(game, "red_player1").z > z + 0.5f);
        Run(game, "exit red_player1 Ball");

        Hold(game, "blue_player1");
        Assert.Equal("BlueActive", State(game));
        var blue = Field(game, "blue_player1");
        Run(game, "drag 540 1300 540 1700");
        Assert.NotEqual(blue, Field(game, "blue_player1"));
        Run(game, "exit blue_player1 Ball");

        for (int i = 0; i < 3; i++)
        {
            Goal(game, "BlueGoalTrigger");
        }
        Assert.Contains("GameOverText", game.Execute("show"));
        // A split-screen match pays 50 whatever the result.
        Assert.Equal(coins + 50, GM.instance.Settings.Coins);
        // The goals of a split-screen match are not added to the all-time stats.
        Assert.Equal(0, GM.instance.Settings.AllTimeGoalsScored);
    }
}
