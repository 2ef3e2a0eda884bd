/*
 * Builds the main menu scene in a fixed order: the managers and sound clips first, then the menu
 * camera and the box holding the flag, then one canvas. Each screen on the canvas is a panel, plus
 * a handler object derived from MainMenuHandlers that lists the panel's items.
 * MainMenuEventHandler receives every screen handler's object. MainMenuScript on MainMenu gets the
 * camera, music, message boxes, statistics and fade hole. Handle, MenuBtn, Box and Clip are the
 * shared factories, and BuildMenuSetup, given the event handler, adds the setup screens before
 * MainMenuScript is attached.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

static partial class Scenes
{
    /// <summary>
    /// The menu: the persistent managers, the menu camera and box, and the canvas with every
    /// screen MainMenuEventHandler routes between (the setup screens come from BuildMenuSetup).
    /// </summary>
    public static void BuildMenu()
    {
        Obj("GM").AddComponent<GM>();
        Obj("AnalyticsManager").AddComponent<AnalyticsManager>();
        var sound = Obj("SoundManager").AddComponent<SoundManager>();
        // Effects play through an AudioSource on the manager's own object; each clip is made by
        // Clip with a name and a length in seconds.
        sound.EffectsSource = sound.gameObject.AddComponent<AudioSource>();
        sound.WhistleLong = Clip("WhistleLong", 2f);
        sound.WhistleShort = Clip("WhistleShort", 0.5f);
        sound.CrowdChant = Clip("CrowdChant", 8f);
        sound.CoinToss = Clip("CoinToss", 2f);
        sound.CoinDrop = Clip("CoinDrop", 0.5f);
        sound.Spring = Clip("Spring", 0.5f);
        sound.FootballKick = Clip("FootballKick", 0.3f);
        sound.MissedChance = Clip("MissedChance", 1f);
        Obj("AdsManager").AddComponent<AdsManager>();

        var camera = Obj("Main Camera");
        camera.transform.position = new Vector3(0f, 4f, -10f);
        var box = Obj("Box");
        var flag = Obj("Flag", box);
        flag.AddComponent<SkinnedMeshRenderer>().sharedMesh = new Mesh { name = "FlagMesh", blendShapeCount = 12 };
        flag.AddComponent<FlagAnimation>();

        var canvas = Obj("Canvas");

        // Start screen.
        var p = Obj("StartMenuPanel", canvas);
        Img("StartFlag", p).gameObject.AddComponent<FlagAnimator>().TextureName = "FlagSheet";
        var start = Handle<MainMenuHandlers>("StartMenu", canvas, p, MenuBtn("StartButton", p, "TAP TO START"));

        // Root screen: its second-to-last item is dropped when achievements are disabled.
        p = Obj("RootMenuPanel", canvas);
        // Store and About below are plain buttons outside the handler's items, so they carry no
        // fade component and no item handling.
        var root = Handle<MainMenuHandlers>("RootMenu", canvas, p,
            MenuBtn("SinglePlayerButton", p, "SINGLE PLAYER"), MenuBtn("SplitScreenButton", p, "SPLIT SCREEN"),
            MenuBtn("MultiplayerButton", p, "ONLINE"), MenuBtn("SocialHubButton", p, "SOCIAL"), MenuBtn("SettingsButton", p, "SETTINGS"));
        Btn("StoreButton", p, "STORE");
        Btn("AboutButton", p, "ABOUT");

        var settings = BuildSettings(canvas);

        p = Obj("AboutPanel", canvas);
        var aboutText = Text("AboutText", p, "A football game for one or two players, by flicks.").gameObject;
        aboutText.AddComponent<ButtonTextOnlyMenuItemAlpha>();
        // The about text is itself an item and fades through ButtonTextOnlyMenuItemAlpha,
        // alongside the BACK button.
        var about = Handle<AboutScript>("About", canvas, p, aboutText, MenuBtn("AboutBack", p, "BACK"));

        var store = BuildStore(canvas);
        var social = BuildSocialHub(canvas);

        var stats = Obj("Stats", canvas).AddComponent<Statistics>();
        // The statistics object sits at y 800, while every other panel is left at the origin.
        stats.transform.position = new Vector3(0f, 800f, 0f);
        stats.Played = Text("StatsPlayed", stats.gameObject);
        stats.Won = Text("StatsWon", stats.gameObject);
        stats.Lost = Text("StatsLost", stats.gameObject);
        stats.Drawn = Text("StatsDrawn", stats.gameObject);
        stats.GoalsScored = Text("StatsGoalsScored", stats.gameObject);
        stats.GoalsConceded = Text("StatsGoalsConceded", stats.gameObject);
        stats.Coins = Text("StatsCoins", stats.gameObject);
        stats.TotalCoins = Text("StatsTotalCoins", stats.gameObject);

        var messages = Box<MessageBox>("MessageBox", "Message", canvas);
        var tutorials = Box<TutorialBox>("TutorialBox", "Tutorial", canvas);
        // Both boxes animate over a duration of 1; Box has already left them inactive.
        messages.AnimationDuration = 1;
        tutorials.AnimationDuration = 1;
        var hole = Obj("FadeHole", canvas).AddComponent<CircleHole>();

        var handler = Obj("MainMenuEventHandler").AddComponent<MainMenuEventHandler>();
        var mainMenu = Obj("MainMenu");
        handler.Stats = stats;
        handler.Box = box;
        // The box's start pose is 3 units down and turned 45 degrees about y; its end pose is the
        // origin with no rotation.
        handler.initialBoxPosition = new Vector3(0f, -3f, 0f);
        handler.initialBoxRotation = new Vector3(0f, 45f, 0f);
        handler.finalBoxPosition = new Vector3(0f, 0f, 0f);
        handler.finalBoxRotation = new Vector3(0f, 0f, 0f);
        // Each screen reaches the event handler as its handler's GameObject, not as its panel.
        handler.StartMenuHandler = start.gameObject;
        handler.RootMenuHandler = root.gameObject;
        handler.SettingsMenuHandler = settings.gameObject;
        handler.MainMenuObject = mainMenu;
        handler.AboutHandler = about.gameObject;
        handler.StoreHandler = store.gameObject;
        handler.SocialHubHandler = social.gameObject;
        // The setup screens are built once the handler's fields are filled and before
        // MainMenuScript is attached.
        BuildMenuSetup(canvas, handler);

        var menu = mainMenu.AddComponent<MainMenuScript>();
        // Main Camera gets its Camera component only here, as the menu script takes it.
        menu.MenuCamera = camera.AddComponent<Camera>();
        var music = mainMenu.AddComponent<AudioSource>();
        music.clip = Clip("MenuMusic", 60f);
        // The 60-second menu music loops on MainMenu's own AudioSource.
        music.loop = true;
        menu.MenuHandlers = handler.gameObject;
        menu.MessageBox = messages;
        menu.TutorialBox = tutorials;
        menu.Stats = stats;
        menu.SceneFadeOutHole = hole;
    }

    static GameObject BuildSettings(GameObject canvas)
    {
        var p = Obj("SettingsPanel", canvas);
        // Every row carries CheckBoxAlphaScript. The handler's item order is music, sound,
        // language, speed, quality, tutorial, back.
        var music = SettingsCheckBox("MusicToggle", p, "Music", "MUSIC");
        music.AddComponent<CheckBoxAlphaScript>();
        var sound = SettingsCheckBox("SoundToggle", p, "SoundEffects", "SOUND EFFECTS");
        sound.AddComponent<CheckBoxAlphaScript>();

        var language = Obj("LanguageSelector", p);
        language.AddComponent<CheckBoxAlphaScript>();
        language.AddComponent<LanguageSelector>().Label = Text("LanguageLabel", language).gameObject;

        var speed = Obj("GameSpeedSelector", p);
        speed.AddComponent<CheckBoxAlphaScript>();
        var speeds = speed.AddComponent<GameSpeedSelector>();
        speeds.AvailableSpeeds = new List<int> { 1, 2, 3, 4, 5 };
        speeds.Label = Text("GameSpeedLabel", speed);

        var quality = Obj("Quality", p);
        quality.AddComponent<CheckBoxAlphaScript>();
        // The quality buttons are plain buttons inside the quality row, not items of their own.
        Btn("QualityDown", quality, "QUALITY -");
        Btn("QualityUp", quality, "QUALITY +");
        var tutorial = MenuBtn("TutorialButton", p, "TUTORIAL");
        return Handle<MainMenuHandlers>("Settings", canvas, p, music, sound, language, speed, quality, tutorial,
            MenuBtn("SettingsBack", p, "BACK")).gameObject;
    }

    // A labelled Toggle bound to one settings flag (the menu's and the pause menu's).
    static GameObject SettingsCheckBox(string name, GameObject parent, string key, string label)
    {
        var go = Obj(name, parent);
        // Label and Toggle share the object. The listener ignores the new value and calls
        // OnValueChanged on the SettingsToggle carrying Key; the pause menu uses the same keys.
        go.AddComponent<Text>().text = label;
        var toggle = go.AddComponent<Toggle>();
        var setting = go.AddComponent<SettingsToggle>();
        setting.Key = key;
        toggle.onValueChanged.AddListener(on => setting.OnValueChanged());
        return go;
    }

    static GameObject BuildStore(GameObject canvas)
    {
        var p = Obj("StorePanel", canvas);
        var category = Obj("Category", p);
        category.AddComponent<CheckBoxAlphaScript>();
        var subcategory = Obj("Subcategory", p);
        subcategory.AddComponent<CheckBoxAlphaScript>();
        var restore = Obj("RestoreContainer", p);
        Btn("RestoreButton", restore, "RESTORE");
        var nonRestore = Obj("NonRestoreContainer", p);
        var ad = MenuBtn("RewardedAdButton", nonRestore, "WATCH AD: +200");
        var scroll = Obj("ScrollView", p);
        // The scroll view is 1000 by 1200, and its content starts 1000 wide and 0 high; each item
        // template is 1000 by 200.
        scroll.AddComponent<RectTransform>().sizeDelta = new Vector2(1000f, 1200f);
        var content = Obj("StoreContent", scroll).AddComponent<RectTransform>();
        content.sizeDelta = new Vector2(1000f, 0f);
        scroll.AddComponent<ScrollRect>().content = content;
        var back = MenuBtn("StoreBack", p, "BACK");

        // The items are category, subcategory, ad button and back; the restore button and the
        // scroll view are not among them.
        var store = Handle<ProductsHandler>("Store", canvas, p, category, subcategory, ad, back);
        store.CategoryLabel = Text("CategoryLabel", category);
        store.SubcategoryLabel = Text("SubcategoryLabel", subcategory);
        store.RestoreContainer = restore;
        store.NonRestoreContainer = nonRestore;
        store.RewardedAdButton = ad.GetComponent<Button>();
        store.ScrollView = scroll;
        // Purchaser sits on the store handler's object, with its status text under the panel.
        store.Purchaser = store.gameObject.AddComponent<Purchaser>();
        store.Purchaser.Status = Text("PurchaserStatus", p);
        // The item template is built through Engine.Prefab. Btn puts a button's label Text on the
        // button object itself, which is why GetComponent<Text> finds the BUY and COINS labels.
        store.ItemTemplate = Engine.Prefab(null, item =>
        {
            item.name = "StoreItem";
            item.AddComponent<RectTransform>().sizeDelta = new Vector2(1000f, 200f);
            var product = item.AddComponent<ProductItem>();
            product.Title = Text("ItemTitle", item);
            product.Preview = Img("ItemPreview", item);
            var buy = Btn("BuyButton", item, "BUY");
            product.BuyButton = buy.gameObject;
            product.BuyButtonText = buy.GetComponent<Text>();
            var coins = Btn("CoinsButton", item, "COINS");
            product.CoinsButton = coins.gameObject;
            product.CoinsButtonText = coins.GetComponent<Text>();
        });
        return store.gameObject;
    }

    static GameObject BuildSocialHub(GameObject canvas)
    {
        var p = Obj("SocialHubPanel", canvas);
        var avatar = Img("Avatar", p);
        avatar.gameObject.AddComponent<MenuItemAlphaBase>();
        var name = Text("PlayerName", p);
        name.gameObject.AddComponent<ButtonTextOnlyMenuItemAlpha>();
        // The login button starts with an empty label; SocialHubScript holds its Text as
        // LoginText.
        var login = MenuBtn("LoginButton", p, "");
        var achievements = MenuBtn("AchievementsButton", p, "ACHIEVEMENTS");
        var leaderboards = MenuBtn("LeaderboardsButton", p, "LEADERBOARDS");
        var social = Handle<SocialHubScript>("SocialHub", canvas, p, avatar.gameObject, name.gameObject, login, achievements, leaderboards,
            MenuBtn("SocialBack", p, "BACK"));
        social.Avatar = avatar;
        social.Name = name;
        social.LoginText = login.GetComponent<Text>();
        social.Achievements = achievements.GetComponent<Button>();
        social.Leaderboards = leaderboards.GetComponent<Button>();
        return social.gameObject;
    }

    // A message box, inactive until the menu has faded in: container, icon, text and the Next/Dismiss button text.
    static T Box<T>(string name, string prefix, GameObject canvas) where T : MessageBox
    {
        var go = Obj(name, canvas);
        // Deactivated before T is added, so the box component joins an object that is already
        // inactive.
        go.SetActive(false);
        var box = go.AddComponent<T>();
        // Names come from the prefix: Message gives MessageContainer, MessageIcon, MessageText and
        // MessageDismiss, with the last three under the container.
        box.Container = Img(prefix + "Container", go).gameObject;
        box.Icon = Img(prefix + "Icon", box.Container);
        box.Text = Text(prefix + "Text", box.Container);
        // DismissText is the Text that Btn placed on the dismiss button itself.
        box.DismissText = Btn(prefix + "Dismiss", box.Container, "").GetComponent<Text>();
        return box;
    }

    static T Handle<T>(string name, GameObject canvas, GameObject panel, params GameObject[] items) where T : MainMenuHandlers
    {
        // With a null canvas the handler object stays at the root; the items are copied into a new
        // list.
        var handler = Obj(name, canvas).AddComponent<T>();
        handler.Panel = panel;
        handler.Items = new List<GameObject>(items);
        return handler;
    }

    // A menu button whose image and text fade in and out with its screen.
    static GameObject MenuBtn(string name, GameObject parent, string label)
    {
        var go = Btn(name, parent, label).gameObject;
        go.AddComponent<ButtonTextStandardMenuItemAlpha>();
        return go;
    }

    static AudioClip Clip(string name, float length)
    {
        // Only the clip's name and length are set.
        return new AudioClip { name = name, length = length };
    }
}
