using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The online match against the network stand-in's opponent, played through the host.
/// </summary>
public class MultiplayerTests : IDisposable
{
    GameHost game;
    readonly List<string> kitPaths = new List<string>();

    public void Dispose()
    {
        foreach (string path in kitPaths)
        {
            Engine.RegisterResource(path, null);
        }
    }

    string Run(string line, float wait = 0f)
    {
        string output = game.Execute(line);
        Assert.DoesNotContain("error:", output);
        if (wait > 0f)
        {
            game.Execute("wait " + wait);
        }
        return output;
    }

    // From the root menu through the multiplayer screen into the online match.
    void StartOnline(bool opponentHosts = false)
    {
        game = TestHost.AtRootMenu();
        Run("call MainMenuEventHandler GoToMultiplayerCreate", 2f);
        Assert.Contains("MultiplayerStart: PLAY", Run("show"));
        if (opponentHosts)
        {
            Assert.Equal("opponent hosts an open room", Run("opponent host"));
        }
        Run("call MainMenuEventHandler StartMultiplayerMatch", 3f);
    }

    // A kit for that country (else the chosen one), so a team's jerseys can be seen to change.
    Texture ShipKit(string code = null)
    {
        code = code ?? GM.instance.Countries.GetCountryWithId(GM.instance.MultiplayerCountry).countryCode;
        kitPaths.Add("Jerseys/" + code);
        var kit = new Texture2D(1, 1);
        Engine.RegisterResource("Jerseys/" + code, kit);
        return kit;
    }

    [Fact]
    public void CreatesARoomAndWaitsForAnOpponent()
    {
        StartOnline();
        string screen = Run("show");
        Assert.StartsWith("Scene: MultiplayerScene", screen);
        Assert.Contains("WaitingText: Waiting for an opponent... (1 players online)", screen);
        Assert.Contains("PingText: Ping: 20", screen);
        Assert.Contains("isMine=True", Run("show MultiplayerMatchMaker"));
        Assert.Contains("(inactive)", Run("show Ball"));
    }

    [Fact]
    public void OpponentJoiningSetsUpRedTeamAndSharesTheCoinToss()
    {
        StartOnline();
        Texture kit = ShipKit();
        string joined = Run("opponent join");
        Assert.Contains("opponent joined the room", joined);
        Assert.Matches(@"sent to opponent: MultiplayerMatchMaker\.SetupGameObjectsAndStartGame\([123]\)", joined);
        string code = kitPaths[0].Substring(8);
        Assert.Contains("sent to opponent: MultiplayerMatchMaker.SetRemotePlayerJerseys(" + code + ")", joined);

        string screen = Run("show");
        Assert.DoesNotContain("WaitingText", screen);
        Assert.Contains("HomeName: " + code, screen);
        Assert.Contains("(inactive)", Run("show BlueGoalTrigger"));
        Assert.Contains("(active)", Run("show RedGoalTrigger"));
        Assert.Contains("GameControllerMultiplayerRed", Run("show Controller"));
        Assert.Contains("ownerId=1, isMine=True", Run("show goalkeeper_red"));
        // The guest's copy of the setup instantiated his team over the network.
        Assert.Contains("ownerId=2, isMine=False", Run("show goalkeeper_blue"));
        Assert.Same(kit, GameObject.Find("red_player1").GetComponent<Renderer>().material.mainTexture);

        // The master's toss goes to both sides; the winner's side restarts once the coin has dropped.
        game.Execute("wait 2.5");
        string toss = Run("opponent rpc MultiplayerMatchMaker SetRemotePlayerJerseys FRA", 2f);
        Match sent = Regex.Match(toss, @"SetCoinTossResult\(([12])\)");
        Assert.True(sent.Success, toss);
        Assert.Contains("AwayName: FRA", Run("show"));
        Assert.Contains(sent.Groups[1].Value == "1" ? "position=(0.00, 0.50, -3.00)" : "position=(0.00, 0.50, 3.00)", Run("show Ball"));
        Assert.Contains("(inactive)", Run("show \"3D Gui camera\""));
    }

    [Fact]
    public void GoalsCountThroughTheNetworkUntilGameOverAndTheLeavingOpponentEndsIt()
    {
        StartOnline();
        Run("opponent join", 5f);

        // Driving the player who holds the ball moves him up the pitch, not off it.
        float z = GameObject.Find("red_player1").transform.position.z;
        Run("enter red_player1 Ball", 0.6f);
        Run("drag 540 900 540 1300", 1f);
        Assert.InRange(GameObject.Find("red_player1").transform.position.z - z, 0.5f, 5f);
        // Another player passing through starts no second possession timer.
        Run("enter red_player1 red_player2", 4f);
        Assert.InRange(GameObject.Find("RedPlayerHighlightTimer").GetComponent<UnityEngine.UI.Image>().fillAmount, 0.5f, 0.8f);
        Run("exit red_player1 Ball");

        // Out of bounds after a red touch: the ball's owner (this side) tells both sides; blue restarts.
        Run("collide red_player1 Ball");
        Run("exit OutOfBounds Ball", 1f);
        Assert.Contains("position=(0.00, 0.50, 3.00)", Run("show Ball"));

        // The guest reports goals in the blue goal; this side reports its own (red) goal.
        Assert.Contains("sent to opponent: Ball.OutOfBoundsNotification()", Run("opponent rpc Ball GoalNotification BlueGoalTrigger", 3f));
        Assert.Contains("RedScore: 1", Run("show"));
        Run("enter RedGoalTrigger Ball", 3f);
        Assert.Contains("BlueScore: 1", Run("show"));
        Assert.Contains("sent to opponent: Ball.GoalNotification(RedGoalTrigger)", Run("opponent rpc Ball GoalNotification BlueGoalTrigger", 3f));
        Run("opponent rpc Ball GoalNotification BlueGoalTrigger", 3f);
        string screen = Run("show");
        Assert.Contains("RedScore: 3", screen);
        Assert.Matches("GameOverText: .* WINS", screen);
        Assert.Equal(1, GM.instance.Settings.AllTimeWon);

        // A restart runs at the online speed again, and says so, whatever the last match was sped up to.
        Run("call MatchManager IncreaseTimescale");
        Run("call MatchManager RestartMatch", 3f);
        Assert.Contains("GameSpeedText: Gamespeed: 2X", Run("show"));

        Assert.Contains("opponent left", Run("opponent leave", 3f));
        screen = Run("show");
        Assert.StartsWith("Scene: Menu", screen);
        Assert.Contains("StatsWon: 1", screen);
        for (int i = 0; i < 4 && !screen.Contains("Your opponent left the match."); i++)
        {
            Run("call MessageBox DismissMessage", 2f);
            screen = Run("show");
        }
        Assert.Contains("MessageText: Your opponent left the match.", screen);
        Assert.Equal("no room with a free place", Run("opponent join"));
    }

    [Fact]
    public void JoiningAnOpponentsRoomPlaysBlueFromTheOtherEnd()
    {
        StartOnline(opponentHosts: true);
        Assert.Contains("(2 players online)", Run("show"));
        Assert.Contains("isMine=False", Run("show MultiplayerMatchMaker"));

        string setup = Run("opponent rpc MultiplayerMatchMaker SetupGameObjectsAndStartGame 2");
        Assert.Contains("sent to opponent: MultiplayerMatchMaker.SetRemotePlayerJerseys(", setup);
        Assert.Contains("(active)", Run("show BlueTeam2(Clone)"));
        Assert.Contains("ownerId=2, isMine=True", Run("show goalkeeper_blue"));
        // His copy of the setup instantiated his red team here; his kit message dresses it.
        Assert.Contains("ownerId=1, isMine=False", Run("show goalkeeper_red"));
        Texture kit = ShipKit("FRA");
        Run("opponent rpc MultiplayerMatchMaker SetRemotePlayerJerseys FRA");
        Assert.Same(kit, GameObject.Find("red_player1").GetComponent<Renderer>().material.mainTexture);
        Assert.Contains("(inactive)", Run("show RedGoalTrigger"));
        Assert.Contains("GameControllerMultiplayerBlue", Run("show Controller"));
        string camera = Run("show \"Main Camera\"");
        Assert.Contains("position=(-0.00, 20.00, 4.00)", camera);
        Assert.Contains("eulerAngles=(80.00, 180.00", camera);

        // Only the master tosses: the guest takes its result.
        game.Execute("wait 3");
        Assert.DoesNotContain("sent to opponent", Run("opponent rpc MultiplayerMatchMaker SetCoinTossResult 2", 2f));
        Assert.Contains("(inactive)", Run("show CoinCanvas"));
    }

    [Fact]
    public void TheBallFollowsItsOwnerThroughHandovers()
    {
        StartOnline();
        Run("opponent join", 5f);
        Assert.Contains("ownerId=0, isMine=True", Run("show Ball"));

        // Our shot hands the ball over: it waits, frozen, for the state of its new owner.
        Run("call MatchManager SwitchBallOwnership");
        Assert.Contains("isKinematic=True", Run("show Ball"));
        string sent = Run("opponent state Ball 1,0.5,6 0,0,0 0,0,0 false", 1f);
        Assert.Contains("sent to opponent: MultiplayerMatchMaker.SetBallVectorsBeforeFreeze(", sent);
        string ball = Run("show Ball");
        Assert.Contains("position=(1.00, 0.50, 6.00)", ball);
        Assert.Contains("isKinematic=False, ", ball);

        // His shot hands it back with its state: it flies on here, and its state goes to him.
        Run("opponent rpc MultiplayerMatchMaker SetBallVectorsBeforeFreeze 1,0.5,6 0,0,-5 0,0,0");
        Assert.Equal("Ball is now yours", Run("opponent give Ball", 0.5f));
        Assert.StartsWith("Ball sends: (1.00, 0.50, 1.00)", Run("opponent state Ball"));
    }
}
