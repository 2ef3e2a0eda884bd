/*
 * Builds the online match scene in code. It first points PhotonNetwork.OpponentReceives at
 * OpponentRuns and registers the six team prefabs, then creates the camera, coin toss, goal
 * triggers, networked ball, empty controller, canvas and matchmaker. Next it creates the match
 * manager and fills its widget fields, adds a ping counter and finishes with the pause menu.
 * Panels that only appear during play start inactive.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;

/// <summary>
/// The online match: the match manager and what it finds or binds, the matchmaker, the networked
/// ball, goal and out-of-bounds triggers, the empty controller, waiting panel, ping counter, pause
/// menu, and the team prefabs that PhotonNetwork.Instantiate asks for.
/// </summary>
static partial class Scenes
{
    public static void BuildMultiplayer()
    {
        PhotonNetwork.OpponentReceives = OpponentRuns;
        RegisterTeamPrefabs();
        var camera = Obj("Main Camera");
        // The MainCamera tag lets Camera.main find this camera.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        // Placed 20 units up and 4 back and tilted 80° down, the camera looks almost straight down
        // at the middle of the pitch.
        camera.transform.position = new Vector3(0f, 20f, -4f);
        camera.transform.rotation = Quaternion.Euler(80f, 0f, 0f);

        CoinToss();
        GoalAndOutOfBoundsTriggers();

        var ball = Obj("Ball");
        ball.tag = "Ball";
        ball.transform.position = new Vector3(0f, 0.5f, 0f);
        ball.AddComponent<Rigidbody>();
        ball.AddComponent<Collider>();
        ball.AddComponent<PhotonView>();
        ball.AddComponent<BallScriptMultiplayer>();
        ball.AddComponent<BallSyncScript>();
        // The ball is fully built but left inactive, so none of its scripts run until something
        // activates it.
        ball.SetActive(false);

        Obj("Controller");

        var canvas = Obj("Canvas");
        var waiting = Obj("WaitingForOpponentPanel", canvas);
        Text("WaitingText", waiting);

        var maker = Obj("MultiplayerMatchMaker");
        maker.AddComponent<PhotonView>();
        // The matchmaker receives the waiting panel built just above, so that panel must exist
        // before this line.
        maker.AddComponent<Matchmaker>().WaitingForOpponentPanel = waiting;

        var results = Obj("ResultHolder", canvas);
        var fade = Obj("FadeHole", canvas).AddComponent<CircleHole>();
        var m = Obj("MatchManager").AddComponent<MatchManagerMultiplayer>();
        m.Ball = ball.transform;
        m.RedScoreText = Text("RedScore", results);
        m.HomeFlag = Img("HomeFlag", results);
        m.HomeName = Text("HomeName", results);
        m.BlueScoreText = Text("BlueScore", results);
        m.AwayFlag = Img("AwayFlag", results);
        m.AwayName = Text("AwayName", results);
        m.QualityText = Text("GameSpeedText", canvas);
        m.GoalScoredPanel = Obj("GoalScoredPanel", canvas);
        m.GoalScoredImage = Img("GoalScoredImage", m.GoalScoredPanel);
        // The goal and game-over panels are filled first and then hidden; the ping text is hidden
        // the same way.
        m.GoalScoredPanel.SetActive(false);
        m.GameOverPanel = Obj("GameOverPanel", canvas);
        m.GameOverText = Text("GameOverText", m.GameOverPanel);
        Btn("RestartButton", m.GameOverPanel, "RESTART");
        Btn("QuitButton", m.GameOverPanel, "QUIT");
        m.GameOverPanel.SetActive(false);
        m.RedPlayerHighlight = Highlight("RedPlayerHighlight");
        m.BluePlayerHighlight = Highlight("BluePlayerHighlight");
        m.SceneFadeOutHole = fade;

        var ping = Obj("PingCounter").AddComponent<PingCounter>();
        ping.PingText = Text("PingText", canvas);
        ping.PingText.gameObject.SetActive(false);

        // The pause menu shares the canvas, the results holder and the fade hole with the match
        // manager.
        BuildPauseMenu(canvas, results, fade);
    }

    static void RegisterTeamPrefabs()
    {
        // Outfield positions of the three red formations (red defends the goal at negative z);
        // blue's are the same turned half around.
        var formations = new[]
        {
            new[] { new Vector3(-2f, 0.5f, -5f), new Vector3(2f, 0.5f, -5f), new Vector3(0f, 0.5f, 2f) },
            new[] { new Vector3(0f, 0.5f, -5f), new Vector3(-3f, 0.5f, 1f), new Vector3(3f, 0.5f, 1f) },
            new[] { new Vector3(-3f, 0.5f, -4f), new Vector3(3f, 0.5f, -4f), new Vector3(-1.5f, 0.5f, 3f), new Vector3(1.5f, 0.5f, 3f) }
        };
        // Six prefabs are registered, RedTeam1 to RedTeam3 and BlueTeam1 to BlueTeam3; for
        // example, i = 0 gives RedTeam1 and BlueTeam1 with the first three-player formation.
        for (int i = 0; i < formations.Length; i++)
        {
            // Copying the array into a local declared inside the loop gives each lambda its own
            // captured value; capturing formations[i] would read the shared i, which is 3 once the
            // loop ends.
            var positions = formations[i];
            Engine.Prefab("RedTeam" + (i + 1), root => MpTeam(root, "red", positions, 1f));
            Engine.Prefab("BlueTeam" + (i + 1), root => MpTeam(root, "blue", positions, -1f));
        }
    }

    /// <summary>
    /// The team root and every player each get their own PhotonView; Team calls back once per
    /// player, and the keeper flag chooses between the goalkeeper and outfield multiplayer scripts.
    /// </summary>
    static void MpTeam(GameObject root, string colour, Vector3[] positions, float side)
    {
        root.AddComponent<PhotonView>();
        Team(root, colour, positions, side, (player, keeper) =>
        {
            player.AddComponent<PhotonView>();
            if (keeper)
            {
                player.AddComponent<GoalkeeperScriptMultiplayer>();
            }
            else
            {
                player.AddComponent<PlayerScriptMultiplayer>();
            }
        });
    }
}
