/*
 * Builds the menu's setup screens at run time, one panel at a time under the given canvas. For
 * each screen it creates the panel and its labels, images and buttons, adds the selector or screen
 * script and fills that script's widget fields. It then stores the script's game object on the
 * MainMenuEventHandler so the handler can reach every screen. BuildMenuSetup makes the hub,
 * kick-off, country and appearance screens, calls BuildLeagueSetup and BuildCupSetup, and finishes
 * with split screen and multiplayer. Repeated table rows and cup bracket pieces are built once as
 * templates through Engine.Prefab callbacks. Tx, Im, Scroll and Rect are small helpers that return
 * GameObjects or RectTransforms so their results can be assigned straight to the scripts' fields.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The menu's game-setup screens: single-player hub, kick-off, country and appearance selectors,
/// league, cup, split screen and multiplayer setup, each with the widgets its script binds.
/// </summary>
static partial class Scenes
{
    public static void BuildMenuSetup(GameObject canvas, MainMenuEventHandler handler)
    {
        // Panels are built before their handlers, so their own Start runs before the handler's
        // Start hides them.
        var p = Obj("SinglePlayerHubPanel", canvas);
        // Handle gives back the screen's script component, and only its game object is kept on the
        // handler; the buttons are made as children of the panel and passed in the order they
        // appear on screen.
        handler.SinglePlayerHubHandler = Handle<MainMenuHandlers>("SinglePlayerHub", canvas, p,
            MenuBtn("KickOffButton", p, "KICK OFF"), MenuBtn("LeagueButton", p, "LEAGUE"), MenuBtn("CupButton", p, "CUP"), MenuBtn("SinglePlayerBack", p, "BACK")).gameObject;

        p = Obj("KickOffPanel", canvas);
        // The same home and away widgets are built again for the split screen panel, so both
        // screens show their own copies.
        Teams(p);
        // Each selector sits on its own child object, and its label is created beneath that object
        // rather than directly under the panel.
        var difficulty = Obj("Difficulty", p).AddComponent<DifficultySelector>();
        difficulty.Label = Tx("DifficultyLabel", difficulty.gameObject);
        var goals = Obj("Goals", p).AddComponent<GoalScoreSelector>();
        goals.Label = Tx("GoalsLabel", goals.gameObject);
        handler.KickOffHandler = Handle<MainMenuHandlers>("KickOff", canvas, p,
            MenuBtn("HomeTeamButton", p, "HOME"), MenuBtn("AwayTeamButton", p, "AWAY"), MenuBtn("AppearanceButton", p, "PITCH & BALL"),
            MenuBtn("KickOffStart", p, "PLAY"), MenuBtn("KickOffBack", p, "BACK")).gameObject;

        p = Obj("CountryPanel", canvas);
        // CountrySelector goes on the panel itself, so its flag and two labels are direct children
        // of the panel.
        var country = p.AddComponent<CountrySelector>();
        country.Flag = Im("CountryFlag", p);
        country.Label = Tx("CountryName", p);
        country.RegionLabel = Tx("CountryRegion", p);
        handler.CountryHandler = Handle<MainMenuHandlers>("CountrySelect", canvas, p,
            MenuBtn("PreviousRegionButton", p, "<<"), MenuBtn("NextRegionButton", p, ">>"), MenuBtn("PreviousCountryButton", p, "<"),
            MenuBtn("NextCountryButton", p, ">"), MenuBtn("CountryDone", p, "DONE")).gameObject;

        p = Obj("AppearancePanel", canvas);
        var look = p.AddComponent<AppearanceSelector>();
        look.PitchPreview = Im("PitchPreview", p);
        look.PitchSelectorLabel = Tx("PitchLabel", p);
        look.PitchLockedPanel = Obj("PitchLocked", p);
        look.BallPreview = Im("BallPreview", p);
        look.BallSelectorLabel = Tx("BallLabel", p);
        look.BallLockedPanel = Obj("BallLocked", p);
        // The SELECT button is created under the panel but is not among the items passed to
        // Handle; only AppearanceSelector holds a reference to it.
        look.SelectButton = MenuBtn("AppearanceSelect", p, "SELECT");
        handler.AppearanceHandler = Handle<MainMenuHandlers>("Appearance", canvas, p,
            MenuBtn("PitchArrows", p, "< PITCH >"), MenuBtn("BallArrows", p, "< BALL >")).gameObject;

        BuildLeagueSetup(canvas, handler);
        BuildCupSetup(canvas, handler);

        p = Obj("SplitScreenPanel", canvas);
        Teams(p);
        handler.SplitScreenHandler = Handle<MainMenuHandlers>("SplitScreen", canvas, p,
            MenuBtn("SplitHomeButton", p, "HOME"), MenuBtn("SplitAwayButton", p, "AWAY"), MenuBtn("SplitAppearanceButton", p, "PITCH & BALL"),
            MenuBtn("SplitScreenStart", p, "PLAY"), MenuBtn("SplitScreenBack", p, "BACK")).gameObject;

        p = Obj("MultiplayerCreatePanel", canvas);
        // The flag and name are made before Handle so they exist under the panel, but they can
        // only be handed to the script after Handle has returned it.
        var flag = Im("MultiplayerFlag", p);
        var name = Tx("MultiplayerName", p);
        var multi = Handle<MultiplayerCreateScript>("MultiplayerCreate", canvas, p,
            MenuBtn("MultiplayerCountryButton", p, "TEAM"), MenuBtn("MultiplayerAppearanceButton", p, "PITCH & BALL"),
            MenuBtn("MultiplayerStart", p, "PLAY"), MenuBtn("MultiplayerBack", p, "BACK"));
        multi.Flag = flag;
        multi.Name = name;
        handler.MultiplayerCreateHandler = multi.gameObject;
    }

    static void BuildLeagueSetup(GameObject canvas, MainMenuEventHandler handler)
    {
        // The form row is filled (GetComponentInChildren) while the panel is still hidden, so it sits
        // outside the panel, as an item that fades in and out with the screen.
        var p = Obj("LeagueMainPanel", canvas);
        var form = Obj("LeagueForm", canvas);
        form.AddComponent<CheckBoxAlphaScript>();
        // The continue button starts with an empty label, and the form row is passed to Handle as
        // a fourth item after the three buttons.
        var main = Handle<LeagueMainScript>("LeagueMain", canvas, p,
            MenuBtn("LeagueContinue", p, ""), MenuBtn("LeagueCreateNew", p, "NEW LEAGUE"), MenuBtn("LeagueMainBack", p, "BACK"), form);
        // This relies on Items keeping the order the widgets were passed in, so index 0 is
        // LeagueContinue and index 1 is LeagueCreateNew.
        main.ContinueExistingButton = main.Items[0];
        main.CreateNewButton = main.Items[1];
        // ContinueLeagueText is the continue button object itself, not a separate text child, so
        // the LocalizedText added next sits on the button.
        main.ContinueLeagueText = main.ContinueExistingButton;
        main.ContinueLeagueText.AddComponent<SmartLocalization.Editor.LocalizedText>().localizedKey = "League.ContinueExisting";
        main.Flag = Im("LeagueFlag", p);
        main.Name = Tx("LeagueTeam", p);
        main.LeaguePosition = Tx("LeaguePosition", p);
        main.LeagueRecord = Tx("LeagueRecord", p);
        main.LeagueNextOponent = Tx("LeagueNextOpponent", p);
        main.LeagueForm = new List<GameObject>();
        // Five slots are created under the form object, not the panel; for example, i = 1 gives an
        // image named Form1 with a text child Form1Text, and the list keeps them in order from
        // Form1 to Form5.
        for (int i = 1; i <= 5; i++)
        {
            var slot = Im("Form" + i, form);
            Tx("Form" + i + "Text", slot);
            main.LeagueForm.Add(slot);
        }
        // RGBA values are in the 0–1 range: green for a win, red for a loss, amber for a draw and
        // mid grey for an unknown result.
        main.FormWon = new Color(0f, 0.8f, 0f, 1f);
        main.FormLost = new Color(0.8f, 0f, 0f, 1f);
        main.FormDraw = new Color(0.9f, 0.7f, 0f, 1f);
        main.FormUnknown = new Color(0.5f, 0.5f, 0.5f, 1f);
        handler.LeagueMainHandler = main.gameObject;

        p = Obj("LeagueCreatePanel", canvas);
        var flag = Im("LeagueCreateFlag", p);
        var name = Tx("LeagueCreateTeam", p);
        var label = Tx("LeagueTeamsLabel", p);
        var create = Handle<LeagueCreateScript>("LeagueCreate", canvas, p,
            MenuBtn("LeagueTeamsArrows", p, "< TEAMS >"), MenuBtn("LeagueCountryButton", p, "TEAM"), MenuBtn("LeagueAppearanceButton", p, "PITCH & BALL"),
            MenuBtn("LeagueCreateStart", p, "CREATE"), MenuBtn("LeagueCreateBack", p, "BACK"));
        create.Label = label;
        create.Flag = flag;
        create.Name = name;
        handler.LeagueCreateHandler = create.gameObject;

        p = Obj("LeagueCentralPanel", canvas);
        var central = Handle<LeagueCentralScript>("LeagueCentral", canvas, p,
            MenuBtn("LeaguePlay", p, "PLAY"), MenuBtn("LeagueStandingsButton", p, "TABLE"), MenuBtn("LeagueFixturesButton", p, "FIXTURES"),
            MenuBtn("LeagueCentralBack", p, "BACK"));
        // Items[0] is the PLAY button, given to the script a second time as the button for the
        // next game.
        central.NextGameButton = central.Items[0];
        central.HomeFlag = Im("LeagueHomeFlag", p);
        central.HomeName = Tx("LeagueHomeName", p);
        central.UserControlledHome = Im("LeagueUserHome", p);
        // The away flag, name and user marker are nested under LeagueNextGame, so showing or
        // hiding that object affects them together, while the home widgets stay directly under the
        // panel.
        central.NextGameTeamPanel = Obj("LeagueNextGame", p);
        central.AwayFlag = Im("LeagueAwayFlag", central.NextGameTeamPanel);
        central.AwayName = Tx("LeagueAwayName", central.NextGameTeamPanel);
        central.UserControlledAway = Im("LeagueUserAway", central.NextGameTeamPanel);
        // LeagueCompleteText is a child of LeagueComplete, so it is only visible when that panel
        // is active.
        central.LeagueCompletePanel = Obj("LeagueComplete", p);
        central.LeagueCompleteText = Tx("LeagueCompleteText", central.LeagueCompletePanel);
        handler.LeagueCentralHandler = central.gameObject;

        p = Obj("LeagueStandingsPanel", canvas);
        var standings = Handle<LeagueStandingsScript>("LeagueStandings", canvas, p, MenuBtn("LeagueStandingsBack", p, "BACK"));
        // Scroll returns a 1000×1200 view whose ScrollRect content child starts at zero height.
        standings.ScrollView = Scroll("StandingsScroll", p);
        // Each standings row is 1000 wide, the same width as the scroll content, and has one text
        // or image cell per field: position, flag, team, played, won, drawn, lost, goals for,
        // goals against and points.
        standings.ItemTemplate = Engine.Prefab(null, row =>
        {
            row.name = "StandingRow";
            Rect(row, 1000f, 40f);
            row.AddComponent<Image>();
            var s = row.AddComponent<LeagueStandingItem>();
            s.PositionObject = Tx("Pos", row);
            s.TeamFlagObject = Im("Flag", row);
            s.TeamNameObject = Tx("Team", row);
            s.GamesPlayedObject = Tx("P", row);
            s.GamesWonObject = Tx("W", row);
            s.GamesDrawnObject = Tx("D", row);
            s.GamesLostObject = Tx("L", row);
            s.GoalsScoredObject = Tx("GF", row);
            s.GoalsConcededObject = Tx("GA", row);
            s.PointsObject = Tx("Pts", row);
        });
        handler.LeagueStandingsHandler = standings.gameObject;

        p = Obj("LeagueFixturesPanel", canvas);
        var fixtures = Handle<LeagueFixturesScript>("LeagueFixtures", canvas, p,
            MenuBtn("PreviousRoundButton", p, "<"), MenuBtn("NextRoundButton", p, ">"), MenuBtn("LeagueFixturesBack", p, "BACK"));
        fixtures.RoundText = Tx("RoundText", p);
        fixtures.ScrollView = Scroll("FixturesScroll", p);
        // Fixture rows use the same 1000×40 size as standings rows and are laid out as home flag,
        // home name, score, away name and away flag.
        fixtures.ItemTemplate = Engine.Prefab(null, row =>
        {
            row.name = "FixtureRow";
            Rect(row, 1000f, 40f);
            row.AddComponent<Image>();
            var f = row.AddComponent<LeagueFixtureItem>();
            f.HomeTeamFlag = Im("HomeFlag", row);
            f.HomeTeamName = Tx("Home", row);
            f.Score = Tx("Score", row);
            f.AwayTeamName = Tx("Away", row);
            f.AwayTeamFlag = Im("AwayFlag", row);
        });
        handler.LeagueFixturesHandler = fixtures.gameObject;
    }

    static void BuildCupSetup(GameObject canvas, MainMenuEventHandler handler)
    {
        var p = Obj("CupMainPanel", canvas);
        // The cup main screen mirrors the league one, but it has no form row and no LocalizedText
        // is added to the continue button.
        var main = Handle<CupMainScript>("CupMain", canvas, p,
            MenuBtn("CupContinue", p, ""), MenuBtn("CupCreateNew", p, "NEW CUP"), MenuBtn("CupMainBack", p, "BACK"));
        // As in the league setup, Items[0] and Items[1] are the continue and new-cup buttons, and
        // ContinueCupText is the continue button itself.
        main.ContinueExistingButton = main.Items[0];
        main.CreateNewButton = main.Items[1];
        main.ContinueCupText = main.ContinueExistingButton;
        main.Flag = Im("CupFlag", p);
        main.Name = Tx("CupTeam", p);
        main.CupStage = Tx("CupStageText", p);
        main.CupNextOponent = Tx("CupNextOpponent", p);
        handler.CupMainHandler = main.gameObject;

        p = Obj("CupCreatePanel", canvas);
        var flag = Im("CupCreateFlag", p);
        var name = Tx("CupCreateTeam", p);
        var label = Tx("CupTeamsLabel", p);
        var create = Handle<CupCreateScript>("CupCreate", canvas, p,
            MenuBtn("CupTeamsArrows", p, "< TEAMS >"), MenuBtn("CupCountryButton", p, "TEAM"), MenuBtn("CupAppearanceButton", p, "PITCH & BALL"),
            MenuBtn("CupCreateStart", p, "CREATE"), MenuBtn("CupCreateBack", p, "BACK"));
        create.Label = label;
        create.Flag = flag;
        create.Name = name;
        handler.CupCreateHandler = create.gameObject;

        p = Obj("CupCentralPanel", canvas);
        var central = Handle<CupCentralScript>("CupCentral", canvas, p,
            MenuBtn("CupPlay", p, "PLAY"), MenuBtn("CupRoundsButton", p, "RESULTS"), MenuBtn("CupCentralBack", p, "BACK"));
        central.NextGameButton = central.Items[0];
        central.HomeFlag = Im("CupHomeFlag", p);
        central.HomeName = Tx("CupHomeName", p);
        central.UserControlledHome = Im("CupUserHome", p);
        // The away widgets are again grouped under CupNextGame so they can be toggled as one, and
        // CupCompleteText sits under CupComplete.
        central.NextGameTeamPanel = Obj("CupNextGame", p);
        central.AwayFlag = Im("CupAwayFlag", central.NextGameTeamPanel);
        central.AwayName = Tx("CupAwayName", central.NextGameTeamPanel);
        central.UserControlledAway = Im("CupUserAway", central.NextGameTeamPanel);
        central.CupCompletePanel = Obj("CupComplete", p);
        central.CupCompleteText = Tx("CupCompleteText", central.CupCompletePanel);
        handler.CupCentralHandler = central.gameObject;

        p = Obj("CupRoundsPanel", canvas);
        var rounds = Handle<CupRoundsScript>("CupRounds", canvas, p, MenuBtn("CupRoundsBack", p, "BACK"));
        rounds.ScrollView = Scroll("BracketScroll", p);
        // A cup match is 400×100 with two team containers, each holding a flag, name and score; it
        // uses white as the normal colour, green for the winner and red for the loser.
        rounds.MatchPrefab = Engine.Prefab(null, m =>
        {
            m.name = "CupMatch";
            Rect(m, 400f, 100f);
            var c = m.AddComponent<CupMatch>();
            c.FirstTeamContainer = Im("First", m);
            c.FirstFlag = Im("FirstFlag", c.FirstTeamContainer);
            c.FirstName = Tx("FirstName", c.FirstTeamContainer);
            c.FirstScore = Tx("FirstScore", c.FirstTeamContainer);
            c.SecondTeamContainer = Im("Second", m);
            c.SecondFlag = Im("SecondFlag", c.SecondTeamContainer);
            c.SecondName = Tx("SecondName", c.SecondTeamContainer);
            c.SecondScore = Tx("SecondScore", c.SecondTeamContainer);
            c.NormalColor = Color.white;
            c.WinnerColor = new Color(0f, 0.8f, 0f, 1f);
            c.LoserColor = new Color(0.8f, 0f, 0f, 1f);
        });
        // Bracket pieces are 200×100 plain images, and stage headers are 400×60 with a text child
        // bound to CupStage.Text.
        rounds.BracketPrefab = Engine.Prefab(null, b =>
        {
            b.name = "CupBracket";
            Rect(b, 200f, 100f);
            b.AddComponent<Image>();
        });
        rounds.StagePrefab = Engine.Prefab(null, s =>
        {
            s.name = "CupStage";
            Rect(s, 400f, 60f);
            s.AddComponent<CupStage>().Text = Tx("StageText", s);
        });
        handler.CupRoundsHandler = rounds.gameObject;
    }

    /// <summary>
    /// Home and away team widgets, as HomeCountry and AwayCountry bind them.
    /// </summary>
    static void Teams(GameObject panel)
    {
        // The home and away widgets each live on their own child object, with the flag and name
        // beneath it.
        var home = Obj("HomeTeam", panel).AddComponent<HomeCountry>();
        home.Flag = Im("HomeFlag", home.gameObject);
        home.Text = Tx("HomeName", home.gameObject);
        var away = Obj("AwayTeam", panel).AddComponent<AwayCountry>();
        away.Flag = Im("AwayFlag", away.gameObject);
        away.Text = Tx("AwayName", away.gameObject);
    }

    /// <summary>
    /// Tx returns the GameObject rather than the text component because the scripts' widget fields
    /// here are GameObjects.
    /// </summary>
    static GameObject Tx(string name, GameObject parent)
    {
        return Text(name, parent).gameObject;
    }

    static GameObject Im(string name, GameObject parent)
    {
        return Img(name, parent).gameObject;
    }

    /// <summary>
    /// The view, not its content, is returned; scripts reach the content through the ScrollRect's
    /// content field.
    /// </summary>
    static GameObject Scroll(string name, GameObject parent)
    {
        var view = Obj(name, parent);
        Rect(view, 1000f, 1200f);
        var content = Obj(name + "Content", view);
        view.AddComponent<ScrollRect>().content = Rect(content, 1000f, 0f);
        return view;
    }

    /// <summary>
    /// Rect reuses an existing RectTransform or adds one, sets its sizeDelta and returns it so
    /// Scroll can assign it directly to ScrollRect.content.
    /// </summary>
    static RectTransform Rect(GameObject go, float width, float height)
    {
        var r = go.GetComponent<RectTransform>() ?? go.AddComponent<RectTransform>();
        r.sizeDelta = new Vector2(width, height);
        return r;
    }
}
