/*
 * Builds the two offline match scenes. They are identical except that split screen adds
 * GameControllerSplitScreen, where single player adds GameController and AIController. BuildMatch
 * creates the camera, pitch, ball and triggers, then binds MatchManager's fields to UI objects
 * under one canvas and to formation prefabs filled by Team. BuildPauseMenu then adds the pause
 * screens, which share the result holder and fade-out hole with MatchManager.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI.Extensions;

/// <summary>
/// The offline matches: what MatchManager, the pause menu, the controllers and the triggers find or
/// have bound, and the formation prefabs MatchManager instantiates. The pitch runs along z, red
/// defends the goal at negative z; the main camera looks straight down on it.
/// </summary>
static partial class Scenes
{
    public static void BuildSinglePlayer()
    {
        BuildMatch(false);
    }

    public static void BuildSplitScreen()
    {
        BuildMatch(true);
    }

    // A team's players and goalkeeper at red's positions (side 1) or turned half around (side -1);
    // equip adds what each scene's players carry besides.
    static void Team(GameObject root, string colour, Vector3[] positions, float side, System.Action<GameObject, bool> equip)
    {
        // The loop runs one past the positions, and the extra pass makes the keeper. With three
        // positions for red this gives red_player1 to red_player3, then goalkeeper_red.
        for (int i = 0; i <= positions.Length; i++)
        {
            bool keeper = i == positions.Length;
            var player = Obj(keeper ? "goalkeeper_" + colour : string.Format("{0}_player{1}", colour, i + 1), root);
            var position = keeper ? new Vector3(0f, 0.5f, -9f) : positions[i];
            // side -1 negates x and z, a half turn about the vertical: red's (-2, 0.5, -5) becomes
            // blue's (2, 0.5, 5), and the keeper moves from z -9 to 9.
            player.transform.position = new Vector3(position.x * side, position.y, position.z * side);
            player.tag = colour + "_team";
            player.AddComponent<MeshRenderer>();
            var body = player.AddComponent<Rigidbody>();
            // The keeper is kinematic, so forces do not move it, and it gets a box collider.
            // Outfield bodies get mass 10, drag 10, a capsule collider and a ConstantForce.
            body.isKinematic = keeper;
            if (keeper)
            {
                player.AddComponent<BoxCollider>();
            }
            else
            {
                body.mass = 10f;
                body.drag = 10f;
                player.AddComponent<CapsuleCollider>();
                player.AddComponent<ConstantForce>();
            }
            equip(player, keeper);
        }
    }

    static void MatchTeam(GameObject root, string colour, Vector3[] positions, float side)
    {
        Team(root, colour, positions, side, (player, keeper) =>
        {
            if (!keeper)
            {
                // Outfield players carry a trigger BoxCollider beside their solid capsule, plus
                // PlayerScript; keepers get nothing more here.
                player.AddComponent<BoxCollider>().isTrigger = true;
                player.AddComponent<PlayerScript>();
            }
        });
    }

    static void BuildMatch(bool splitScreen)
    {
        var camera = Obj("Main Camera");
        camera.tag = "MainCamera";
        var mainCamera = camera.AddComponent<Camera>();
        mainCamera.orthographic = true;
        // Orthographic size is half the view height. Looking straight down, the view spans z from
        // -12 to 12, which takes in the goal triggers at 10 and -10.
        mainCamera.orthographicSize = 12f;
        camera.transform.position = new Vector3(0f, 20f, 0f);
        camera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);

        // Camera presets that Menu.ChangeCamera moves the main camera to.
        var menu = Obj("Menu").AddComponent<Menu>();
        menu.gameCamera = mainCamera;
        // TopCamera reuses the main camera's spot; StandCamera sits behind red's end with
        // perspective, pitched 40 degrees. MatchPreset disables both, so only the main camera
        // renders.
        menu.Cameras = new List<Camera> { MatchPreset("TopCamera", camera.transform.position, 90f, true), MatchPreset("StandCamera", new Vector3(0f, 14f, -18f), 40f, false) };

        var pitch = Obj("Pitch");
        pitch.tag = "Pitch";
        pitch.AddComponent<MeshRenderer>();

        var ball = Obj("Ball");
        ball.tag = "Ball";
        ball.transform.position = new Vector3(0f, 0.5f, 0f);
        ball.AddComponent<MeshRenderer>();
        ball.AddComponent<Rigidbody>();
        ball.AddComponent<SphereCollider>();
        ball.AddComponent<BallScript>();

        // The goal triggers sit at z 10 and -10; each missed-chance trigger lies half a unit
        // nearer the centre.
        GoalAndOutOfBoundsTriggers();
        Trigger("BlueMissedChanceTrigger", 9.5f).AddComponent<MissedChanceScript>();
        Trigger("RedMissedChanceTrigger", -9.5f).AddComponent<MissedChanceScript>();

        Obj("AppearanceManager").AddComponent<AppearanceManager>();
        Obj("HomeAwayJerseyManager").AddComponent<HomeAwayJerseyManager>();

        var controller = Obj("Controller");
        // Split screen gets its own controller; single player gets GameController together with
        // AIController.
        if (splitScreen)
        {
            controller.AddComponent<GameControllerSplitScreen>();
        }
        else
        {
            controller.AddComponent<GameController>();
            controller.AddComponent<AIController>();
        }

        // The coin toss's canvas shows both teams' flags.
        var coinCanvas = CoinToss();
        var homeFlag = Img("HomeCoinFlag", coinCanvas).gameObject;
        // Each flag object is set as its own component's Flag.
        homeFlag.AddComponent<HomeCountryInGame>().Flag = homeFlag;
        var awayFlag = Img("AwayCoinFlag", coinCanvas).gameObject;
        awayFlag.AddComponent<AwayCountryInGame>().Flag = awayFlag;

        var canvas = Obj("Canvas");
        var results = Obj("ResultHolder", canvas);
        var fadeIn = Obj("FadeInHole", canvas).AddComponent<CircleHole>();
        var fadeOut = Obj("FadeOutHole", canvas).AddComponent<CircleHole>();

        var m = Obj("MatchManager").AddComponent<MatchManager>();
        m.StartMatchOnAwake = true;
        m.Ball = ball.transform;
        // Outfield positions of the red players; blue's are the same turned half around.
        m.PlayerFormations = new[]
        {
            new[] { new Vector3(-2f, 0.5f, -5f), new Vector3(2f, 0.5f, -5f), new Vector3(0f, 0.5f, -3f) },
            new[] { new Vector3(0f, 0.5f, -6f), new Vector3(-3f, 0.5f, -3f), new Vector3(3f, 0.5f, -3f) }
        }.Select((positions, i) => Engine.Prefab(null, root =>
        {
            // Select's index names the prefabs Formation1 and Formation2; each holds both teams,
            // red at the listed positions and blue mirrored.
            root.name = "Formation" + (i + 1);
            MatchTeam(root, "red", positions, 1f);
            MatchTeam(root, "blue", positions, -1f);
        })).ToList();
        m.HomeImage = Img("HomeFlag", results);
        m.HomeName = Text("HomeName", results);
        m.RedScoreText = Text("RedScore", results);
        m.BlueScoreText = Text("BlueScore", results);
        m.AwayName = Text("AwayName", results);
        m.AwayImage = Img("AwayFlag", results);
        m.QualityText = Text("GameSpeedText", canvas);
        m.SceneFadeInHole = fadeIn;
        m.SceneFadeOutHole = fadeOut;
        // Highlights start inactive, each with a Timer image child.
        m.RedPlayerHighlight = Highlight("RedPlayerHighlight");
        m.BluePlayerHighlight = Highlight("BluePlayerHighlight");

        m.GoalScoredPanel = Obj("GoalScoredPanel", canvas);
        m.GoalScoredImage = Img("GoalScoredImage", m.GoalScoredPanel);
        m.SponsoredByText = Text("SponsoredByText", m.GoalScoredPanel, "SPONSORED BY");
        m.TapToContinueText = Text("TapToContinueText", m.GoalScoredPanel, "TAP TO CONTINUE");
        // Deactivated after its children are added, so they exist but stay hidden until the panel
        // is shown.
        m.GoalScoredPanel.SetActive(false);

        m.GameOverPanel = Obj("GameOverPanel", canvas);
        m.GameOverText = Text("GameOverText", m.GameOverPanel);
        // Each handler gets its buttons as items, with labels taken from the names: RestartButton
        // reads RESTART.
        m.GameOverPanelHandler = ButtonMenu("GameOverPanelHandler", m.GameOverPanel, "RestartButton", "QuitButton");
        m.GameOverLeaguePanel = Obj("GameOverLeaguePanel", canvas);
        m.GameOverLeagueText = Text("GameOverLeagueText", m.GameOverLeaguePanel);
        m.LeagueMatchFinishedPanelHandler = ButtonMenu("LeagueMatchFinishedPanelHandler", m.GameOverLeaguePanel, "ContinueButton");

        // The pause menu receives the same result holder and fade-out hole that MatchManager got.
        BuildPauseMenu(canvas, results, fadeOut);
    }

    // The pause menu: pause, resume, settings (sound toggles, game speed), quit with its league/cup question.
    static void BuildPauseMenu(GameObject canvas, GameObject results, CircleHole fadeOut)
    {
        // One background parents the pause, settings and confirmation panels.
        var background = Obj("PauseMenuBackground", canvas);
        var pausePanel = Obj("PausePanel", background);
        var settingsPanel = Obj("PauseSettingsPanel", background);
        SettingsCheckBox("MusicToggle", settingsPanel, "Music", "MUSIC");
        SettingsCheckBox("SoundEffectsToggle", settingsPanel, "SoundEffects", "SOUND EFFECTS");
        // The speed chosen here is the one ResumeMatch applies.
        var speeds = Obj("GameSpeedSelector", settingsPanel).AddComponent<GameSpeedSelector>();
        // Uses the same 1 to 5 list as the main menu's selector.
        speeds.AvailableSpeeds = new List<int> { 1, 2, 3, 4, 5 };
        speeds.Label = Text("GameSpeedLabel", speeds.gameObject);
        var sure = Obj("AreYouSurePanel", background);
        var pause = Obj("PauseMenu").AddComponent<PauseMenuScript>();
        pause.PauseMenuBackground = background;
        pause.ResultHolder = results;
        pause.SceneFadeOutHole = fadeOut;
        pause.PauseMenu = ButtonMenu("PauseMenuHandler", pausePanel, "ResumeButton", "SettingsButton", "QuitMatchButton");
        pause.SettingsPanel = ButtonMenu("PauseSettingsHandler", settingsPanel, "CloseSettingsButton");
        pause.AreYouSurePanel = ButtonMenu("AreYouSureHandler", sure, "YesButton", "NoButton");
    }

    static Camera MatchPreset(string name, Vector3 position, float pitch, bool orthographic)
    {
        var camera = Obj(name).AddComponent<Camera>();
        // Disabled so that a preset only holds a pose and never renders.
        camera.enabled = false;
        camera.orthographic = orthographic;
        camera.orthographicSize = 12f;
        camera.transform.position = position;
        camera.transform.rotation = Quaternion.Euler(pitch, 0f, 0f);
        return camera;
    }

    // The coin toss: its canvas and camera are hidden once the coin has dropped.
    static GameObject CoinToss()
    {
        var canvas = Obj("CoinCanvas");
        // 50Cent is made a child of the 3D Gui camera object; neither gets components here, and
        // neither sits under the returned canvas.
        Obj("50Cent", Obj("3D Gui camera"));
        return canvas;
    }

    static void GoalAndOutOfBoundsTriggers()
    {
        Trigger("BlueGoalTrigger", 10f).AddComponent<GoalTriggerScript>();
        Trigger("RedGoalTrigger", -10f).AddComponent<GoalTriggerScript>();
        Trigger("OutOfBounds", 0f).AddComponent<OutOfBoundsScript>();
    }

    static GameObject Trigger(string name, float z)
    {
        var trigger = Obj(name);
        // Placed at height 0.5, the same as the ball and players; the BoxCollider keeps its
        // default size.
        trigger.transform.position = new Vector3(0f, 0.5f, z);
        trigger.AddComponent<BoxCollider>().isTrigger = true;
        return trigger;
    }

    static GameObject Highlight(string name)
    {
        var highlight = Obj(name);
        Img(name + "Timer", highlight);
        // Deactivated after the Timer child is added.
        highlight.SetActive(false);
        return highlight;
    }

    // A menu of buttons labelled after their names, fading with their panel.
    static MainMenuHandlers ButtonMenu(string name, GameObject panel, params string[] buttons)
    {
        // Labels strip "Button" and upper-case the rest: QuitMatchButton becomes QUITMATCH. The
        // null canvas leaves the handler object at the root.
        return Handle<MainMenuHandlers>(name, null, panel, buttons.Select(b => MenuBtn(b, panel, b.Replace("Button", "").ToUpper())).ToArray());
    }
}
