using System;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The online match (JOBS.md 17) against the network stand-in's opponent, played through the host.
/// </summary>
public class MultiplayerTests : IDisposable
{
    GameHost game;
    string kitPath;

    public void Dispose()
    {
        if (kitPath != null)
        {
            Engine.RegisterResource(kitPath, null);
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

    // A kit for the chosen country, so the team's jerseys can be seen to change.
    Texture ShipKit()
    {
        string code = GM.instance.Countries.GetCountryWithId(GM.instance.MultiplayerCountry).countryCode;
        kitPath = "Jerseys/" + code;
        var kit = new Texture2D(1, 1);
        Engine.RegisterResource(kitPath, kit);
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
        Assert.Contains("sent to opponent: MultiplayerMatchMaker.SetRemotePlayerJerseys(" + kitPath.Substring(8) + ")", joined);

        string screen = Run("show");
        Assert.DoesNotContain("WaitingText", screen);
        Assert.Contains("HomeName: " + kitPath.Substring(8), screen);
        Assert.Contains("(inactive)", Run("show BlueGoalTrigger"));
        Assert.Contains("(active)", Run("show RedGoalTrigger"));
        Assert.Contains("GameControllerMultiplayerRed", Run("show Controller"));
        Assert.Contains("ownerId=1, isMine=True", Run("show goalkeeper_red"));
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

        // The guest reports goals in the blue goal; this side reports its own (red) goal.
        Run("opponent rpc Ball GoalNotification BlueGoalTrigger", 3f);
        Assert.Contains("RedScore: 1", Run("show"));
        Run("enter RedGoalTrigger Ball", 3f);
        Assert.Contains("BlueScore: 1", Run("show"));
        Assert.Contains("sent to opponent: Ball.GoalNotification(RedGoalTrigger)", Run("opponent rpc Ball GoalNotification BlueGoalTrigger", 3f));
        Run("opponent rpc Ball GoalNotification BlueGoalTrigger", 3f);
        string screen = Run("show");
        Assert.Contains("RedScore: 3", screen);
        Assert.Matches("GameOverText: .* WINS", screen);
        Assert.Equal(1, GM.instance.Settings.AllTimeWon);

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
}
