using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The menu's game-setup screens: single-player hub, kick-off, country and appearance selectors,
/// league, cup, split screen and multiplayer setup, each with the widgets its script binds.
/// </summary>
static partial class Scenes
{
    static GameObject _standingRow, _fixtureRow, _cupMatch, _cupBracket, _cupStage;

    public static void BuildMenuSetup(GameObject canvas, MainMenuEventHandler handler)
    {
        // Panels are built before their handlers, so their own Start runs before the handler's
        // Start hides them.
        var p = Obj("SinglePlayerHubPanel", canvas);
        handler.SinglePlayerHubHandler = Handler<MainMenuHandlers>("SinglePlayerHub", canvas, p,
            Item("KickOffButton", p, "KICK OFF"), Item("LeagueButton", p, "LEAGUE"), Item("CupButton", p, "CUP"), Item("SinglePlayerBack", p, "BACK")).gameObject;

        p = Obj("KickOffPanel", canvas);
        Teams(p);
        var difficulty = Obj("Difficulty", p).AddComponent<DifficultySelector>();
        difficulty.Label = Tx("DifficultyLabel", difficulty.gameObject);
        var goals = Obj("Goals", p).AddComponent<GoalScoreSelector>();
        goals.Label = Tx("GoalsLabel", goals.gameObject);
        handler.KickOffHandler = Handler<MainMenuHandlers>("KickOff", canvas, p,
            Item("HomeTeamButton", p, "HOME"), Item("AwayTeamButton", p, "AWAY"), Item("AppearanceButton", p, "PITCH & BALL"),
            Item("KickOffStart", p, "PLAY"), Item("KickOffBack", p, "BACK")).gameObject;

        p = Obj("CountryPanel", canvas);
        var country = p.AddComponent<CountrySelector>();
        country.Flag = Im("CountryFlag", p);
        country.Label = Tx("CountryName", p);
        country.RegionLabel = Tx("CountryRegion", p);
        handler.CountryHandler = Handler<MainMenuHandlers>("CountrySelect", canvas, p,
            Item("PreviousRegionButton", p, "<<"), Item("NextRegionButton", p, ">>"), Item("PreviousCountryButton", p, "<"),
            Item("NextCountryButton", p, ">"), Item("CountryDone", p, "DONE")).gameObject;

        p = Obj("AppearancePanel", canvas);
        var look = p.AddComponent<AppearanceSelector>();
        look.PitchPreview = Im("PitchPreview", p);
        look.PitchSelectorLabel = Tx("PitchLabel", p);
        look.PitchLockedPanel = Obj("PitchLocked", p);
        Tx("PitchLockedText", look.PitchLockedPanel, "LOCKED");
        Btn("PitchStoreButton", look.PitchLockedPanel, "STORE");
        look.BallPreview = Im("BallPreview", p);
        look.BallSelectorLabel = Tx("BallLabel", p);
        look.BallLockedPanel = Obj("BallLocked", p);
        Tx("BallLockedText", look.BallLockedPanel, "LOCKED");
        Btn("BallStoreButton", look.BallLockedPanel, "STORE");
        look.SelectButton = Item("AppearanceSelect", p, "SELECT");
        handler.AppearanceHandler = Handler<MainMenuHandlers>("Appearance", canvas, p,
            Item("PitchArrows", p, "< PITCH >"), Item("BallArrows", p, "< BALL >"), look.SelectButton).gameObject;

        BuildLeagueSetup(canvas, handler);
        BuildCupSetup(canvas, handler);

        p = Obj("SplitScreenPanel", canvas);
        Teams(p);
        handler.SplitScreenHandler = Handler<MainMenuHandlers>("SplitScreen", canvas, p,
            Item("SplitHomeButton", p, "HOME"), Item("SplitAwayButton", p, "AWAY"), Item("SplitAppearanceButton", p, "PITCH & BALL"),
            Item("SplitScreenStart", p, "PLAY"), Item("SplitScreenBack", p, "BACK")).gameObject;

        p = Obj("MultiplayerCreatePanel", canvas);
        var flag = Im("MultiplayerFlag", p);
        var name = Tx("MultiplayerName", p);
        var multi = Handler<MultiplayerCreateScript>("MultiplayerCreate", canvas, p,
            Item("MultiplayerCountryButton", p, "TEAM"), Item("MultiplayerAppearanceButton", p, "PITCH & BALL"),
            Item("MultiplayerStart", p, "PLAY"), Item("MultiplayerBack", p, "BACK"));
        multi.Flag = flag;
        multi.Name = name;
        handler.MultiplayerCreateHandler = multi.gameObject;
    }

    static void BuildLeagueSetup(GameObject canvas, MainMenuEventHandler handler)
    {
        var p = Obj("LeagueMainPanel", canvas);
        var main = Handler<LeagueMainScript>("LeagueMain", canvas, p,
            Item("LeagueContinue", p, ""), Item("LeagueCreateNew", p, "NEW LEAGUE"), Item("LeagueMainBack", p, "BACK"));
        main.ContinueExistingButton = main.Items[0];
        main.CreateNewButton = main.Items[1];
        main.ContinueLeagueText = main.ContinueExistingButton;
        main.ContinueLeagueText.AddComponent<SmartLocalization.Editor.LocalizedText>().localizedKey = "League.ContinueExisting";
        main.Flag = Im("LeagueFlag", p);
        main.Name = Tx("LeagueTeam", p);
        main.LeaguePosition = Tx("LeaguePosition", p);
        main.LeagueRecord = Tx("LeagueRecord", p);
        main.LeagueNextOponent = Tx("LeagueNextOpponent", p);
        var form = Obj("LeagueForm", p);
        main.LeagueForm = new List<GameObject>();
        for (int i = 1; i <= 5; i++)
        {
            var slot = Im("Form" + i, form);
            Tx("Form" + i + "Text", slot);
            main.LeagueForm.Add(slot);
        }
        main.FormWon = new Color(0f, 0.8f, 0f, 1f);
        main.FormLost = new Color(0.8f, 0f, 0f, 1f);
        main.FormDraw = new Color(0.9f, 0.7f, 0f, 1f);
        main.FormUnknown = new Color(0.5f, 0.5f, 0.5f, 1f);
        handler.LeagueMainHandler = main.gameObject;

        p = Obj("LeagueCreatePanel", canvas);
        var flag = Im("LeagueCreateFlag", p);
        var name = Tx("LeagueCreateTeam", p);
        var label = Tx("LeagueTeamsLabel", p);
        var create = Handler<LeagueCreateScript>("LeagueCreate", canvas, p,
            Item("LeagueTeamsArrows", p, "< TEAMS >"), Item("LeagueCountryButton", p, "TEAM"), Item("LeagueAppearanceButton", p, "PITCH & BALL"),
            Item("LeagueCreateStart", p, "CREATE"), Item("LeagueCreateBack", p, "BACK"));
        create.Label = label;
        create.Flag = flag;
        create.Name = name;
        handler.LeagueCreateHandler = create.gameObject;

        p = Obj("LeagueCentralPanel", canvas);
        var central = Handler<LeagueCentralScript>("LeagueCentral", canvas, p,
            Item("LeaguePlay", p, "PLAY"), Item("LeagueStandingsButton", p, "TABLE"), Item("LeagueFixturesButton", p, "FIXTURES"),
            Item("LeagueCentralBack", p, "BACK"));
        central.NextGameButton = central.Items[0];
        central.HomeFlag = Im("LeagueHomeFlag", p);
        central.HomeName = Tx("LeagueHomeName", p);
        central.UserControlledHome = Im("LeagueUserHome", p);
        central.NextGameTeamPanel = Obj("LeagueNextGame", p);
        central.AwayFlag = Im("LeagueAwayFlag", central.NextGameTeamPanel);
        central.AwayName = Tx("LeagueAwayName", central.NextGameTeamPanel);
        central.UserControlledAway = Im("LeagueUserAway", central.NextGameTeamPanel);
        central.LeagueCompletePanel = Obj("LeagueComplete", p);
        central.LeagueCompleteText = Tx("LeagueCompleteText", central.LeagueCompletePanel);
        handler.LeagueCentralHandler = central.gameObject;

        if (_standingRow == null)
        {
            _standingRow = Engine.Prefab(null, row =>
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
        }
        p = Obj("LeagueStandingsPanel", canvas);
        var standings = Handler<LeagueStandingsScript>("LeagueStandings", canvas, p, Item("LeagueStandingsBack", p, "BACK"));
        standings.ScrollView = Scroll("StandingsScroll", p);
        standings.ItemTemplate = _standingRow;
        handler.LeagueStandingsHandler = standings.gameObject;

        if (_fixtureRow == null)
        {
            _fixtureRow = Engine.Prefab(null, row =>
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
        }
        p = Obj("LeagueFixturesPanel", canvas);
        var fixtures = Handler<LeagueFixturesScript>("LeagueFixtures", canvas, p,
            Item("PreviousRoundButton", p, "<"), Item("NextRoundButton", p, ">"), Item("LeagueFixturesBack", p, "BACK"));
        fixtures.RoundText = Tx("RoundText", p);
        fixtures.ScrollView = Scroll("FixturesScroll", p);
        fixtures.ItemTemplate = _fixtureRow;
        handler.LeagueFixturesHandler = fixtures.gameObject;
    }

    static void BuildCupSetup(GameObject canvas, MainMenuEventHandler handler)
    {
        var p = Obj("CupMainPanel", canvas);
        var main = Handler<CupMainScript>("CupMain", canvas, p,
            Item("CupContinue", p, ""), Item("CupCreateNew", p, "NEW CUP"), Item("CupMainBack", p, "BACK"));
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
        var create = Handler<CupCreateScript>("CupCreate", canvas, p,
            Item("CupTeamsArrows", p, "< TEAMS >"), Item("CupCountryButton", p, "TEAM"), Item("CupAppearanceButton", p, "PITCH & BALL"),
            Item("CupCreateStart", p, "CREATE"), Item("CupCreateBack", p, "BACK"));
        create.Label = label;
        create.Flag = flag;
        create.Name = name;
        handler.CupCreateHandler = create.gameObject;

        p = Obj("CupCentralPanel", canvas);
        var central = Handler<CupCentralScript>("CupCentral", canvas, p,
            Item("CupPlay", p, "PLAY"), Item("CupRoundsButton", p, "RESULTS"), Item("CupCentralBack", p, "BACK"));
        central.NextGameButton = central.Items[0];
        central.HomeFlag = Im("CupHomeFlag", p);
        central.HomeName = Tx("CupHomeName", p);
        central.UserControlledHome = Im("CupUserHome", p);
        central.NextGameTeamPanel = Obj("CupNextGame", p);
        central.AwayFlag = Im("CupAwayFlag", central.NextGameTeamPanel);
        central.AwayName = Tx("CupAwayName", central.NextGameTeamPanel);
        central.UserControlledAway = Im("CupUserAway", central.NextGameTeamPanel);
        central.CupCompletePanel = Obj("CupComplete", p);
        central.CupCompleteText = Tx("CupCompleteText", central.CupCompletePanel);
        handler.CupCentralHandler = central.gameObject;

        if (_cupMatch == null)
        {
            _cupMatch = Engine.Prefab(null, m =>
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
            _cupBracket = Engine.Prefab(null, b =>
            {
                b.name = "CupBracket";
                Rect(b, 200f, 100f);
                b.AddComponent<Image>();
            });
            _cupStage = Engine.Prefab(null, s =>
            {
                s.name = "CupStage";
                Rect(s, 400f, 60f);
                s.AddComponent<CupStage>().Text = Tx("StageText", s);
            });
        }
        p = Obj("CupRoundsPanel", canvas);
        var rounds = Handler<CupRoundsScript>("CupRounds", canvas, p, Item("CupRoundsBack", p, "BACK"));
        rounds.ScrollView = Scroll("BracketScroll", p);
        rounds.MatchPrefab = _cupMatch;
        rounds.BracketPrefab = _cupBracket;
        rounds.StagePrefab = _cupStage;
        handler.CupRoundsHandler = rounds.gameObject;
    }

    /// <summary>
    /// Home and away team widgets, as HomeCountry and AwayCountry bind them.
    /// </summary>
    static void Teams(GameObject panel)
    {
        var home = Obj("HomeTeam", panel).AddComponent<HomeCountry>();
        home.Flag = Im("HomeFlag", home.gameObject);
        home.Text = Tx("HomeName", home.gameObject);
        var away = Obj("AwayTeam", panel).AddComponent<AwayCountry>();
        away.Flag = Im("AwayFlag", away.gameObject);
        away.Text = Tx("AwayName", away.gameObject);
    }

    static T Handler<T>(string name, GameObject canvas, GameObject panel, params GameObject[] items) where T : MainMenuHandlers
    {
        var h = Obj(name, canvas).AddComponent<T>();
        h.Panel = panel;
        h.Items = new List<GameObject>(items);
        return h;
    }

    /// <summary>
    /// A menu button whose image and text fade with the screen's show and hide animation.
    /// </summary>
    static GameObject Item(string name, GameObject parent, string label)
    {
        var b = Btn(name, parent, label).gameObject;
        b.AddComponent<ButtonTextStandardMenuItemAlpha>();
        return b;
    }

    static GameObject Tx(string name, GameObject parent, string text = "")
    {
        return Text(name, parent, text).gameObject;
    }

    static GameObject Im(string name, GameObject parent)
    {
        return Img(name, parent).gameObject;
    }

    static GameObject Scroll(string name, GameObject parent)
    {
        var view = Obj(name, parent);
        Rect(view, 1000f, 1200f);
        var content = Obj(name + "Content", view);
        view.AddComponent<ScrollRect>().content = Rect(content, 1000f, 0f);
        return view;
    }

    static RectTransform Rect(GameObject go, float width, float height)
    {
        var r = go.GetComponent<RectTransform>() ?? go.AddComponent<RectTransform>();
        r.sizeDelta = new Vector2(width, height);
        return r;
    }
}
