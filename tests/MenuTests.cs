/*
 * Plays the menu scene through the GameHost's commands and checks printed screens,
 * GM.instance.Settings, recorded analytics events, Play Games achievements, scores and cloud
 * saves. Tests that share a TestHost.NewDir directory build several hosts on the same save, so
 * what one launch writes is what the next one reads, and Saved always reads the current
 * GM.instance. Call waits after every call so transitions have finished before the next show.
 * Date-dependent bonuses are steered by rewriting LastPlayDate between launches.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using UnityAnalytics = UnityEngine.Analytics.Analytics;

/// <summary>
/// The menu scene's screens, played through the host's commands.
/// </summary>
public class MenuTests
{
    /// <summary>
    /// Read through GM.instance on every access and never cached, so it follows whichever instance
    /// is current.
    /// </summary>
    static Settings Saved
    {
        get { return GM.instance.Settings; }
    }

    static string Show(GameHost game)
    {
        return game.Execute("show");
    }

    static void Call(GameHost game, string what, float wait = 3f)
    {
        // Unlike Run in the match tests, only "error:" with the colon fails; the output of the
        // wait is ignored.
        Assert.DoesNotContain("error:", game.Execute("call " + what));
        game.Execute("wait " + wait);
    }

    [Fact]
    public void StartShowsTheLogoThenLoadsTheMenuWithCountriesAndLanguage()
    {
        var game = TestHost.NewGame();
        Assert.StartsWith("Scene: Logo", Show(game));
        // The logo fades in, then out, before the menu loads.
        game.Execute("wait 0.1");
        // The logo starts fully transparent, is past half opacity after about 1.1 s, and is fading
        // again at 3.1 s while the logo scene is still up.
        Assert.Equal(0f, LogoAlpha(game));
        game.Execute("wait 1");
        Assert.True(LogoAlpha(game) > 0.5f);
        game.Execute("wait 2");
        Assert.StartsWith("Scene: Logo", Show(game));
        Assert.True(LogoAlpha(game) < 0.5f);
        // By 9.1 s the menu has loaded.
        game.Execute("wait 6");
        string screen = Show(game);
        Assert.StartsWith("Scene: Menu", screen);
        Assert.Contains("StartButton: TAP TO START", screen);
        Assert.True(GM.instance.Countries.AllCountries().Count >= 2);
        // English is the language when nothing is saved and the device culture is not changed.
        Assert.Equal("en", Language());

        // No saved language: the device's when supported, else English.
        var device = CultureInfo.CurrentUICulture;
        // The UI culture is process-wide, so it is put back in finally even when an assertion
        // fails.
        try
        {
            // German is supported, so it is picked; French is not, so English is used.
            CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
            TestHost.NewGame().Execute("wait 9");
            Assert.Equal("de", Language());
            CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
            TestHost.NewGame().Execute("wait 9");
            Assert.Equal("en", Language());
        }
        finally
        {
            CultureInfo.CurrentUICulture = device;
        }
    }

    static float LogoAlpha(GameHost game)
    {
        // The greedy ".*" skips to the last number inside RGBA(...), which is the alpha.
        var alpha = Regex.Match(game.Execute("show Logo"), @"color=RGBA\(.*, ([\d.]+)\)").Groups[1].Value;
        return float.Parse(alpha, CultureInfo.InvariantCulture);
    }

    static string Language()
    {
        return SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture.languageCode;
    }

    [Fact]
    public void FirstVisitPaysTheBonusOnceAndShowsMessagesAndTutorialsOneAtATime()
    {
        string dir = TestHost.NewDir();
        // A new directory is a first visit.
        var game = new GameHost(dir);
        game.Execute("wait 9");
        Assert.True(Saved.ShouldAuthenticate);
        game.Execute("call MainMenuEventHandler ShowStartMenu");
        // Sign-in waits until the root menu has appeared, then is asked for once.
        game.Execute("wait 0.9");
        // At 0.9 s the root menu is up but sign-in has not happened yet; by 3.0 s it has, and the
        // flag is cleared so it is not asked for again.
        Assert.Contains("SinglePlayerButton: SINGLE PLAYER", Show(game));
        Assert.False(Social.localUser.authenticated);
        game.Execute("wait 2.1");
        Assert.True(Social.localUser.authenticated);
        Assert.False(Saved.ShouldAuthenticate);
        string screen = Show(game);
        // 3000 for the first visit and 200 for the first day.
        Assert.Contains("StatsCoins: 3200", screen);
        Assert.Contains("MessageText: Welcome! Here are 3000 coins to start.", screen);
        Assert.Contains("MessageDismiss: Next", screen);
        Assert.Contains("TutorialText: Welcome! Flick your players to score goals.", screen);
        // Six tutorials are still queued behind the one on screen.
        Assert.Equal(6, GM.instance.Tutorials.Count);

        // Messages come one at a time: the first shows Next, the last shows Dismiss.
        Call(game, "MessageBox DismissMessage", 1.2f);
        screen = Show(game);
        Assert.Contains("MessageText: Daily bonus: 200 coins.", screen);
        Assert.Contains("MessageDismiss: Dismiss", screen);
        Call(game, "MessageBox DismissMessage", 1.2f);
        Assert.DoesNotContain("MessageText", Show(game));

        // After six dismissals the seventh and last tutorial is showing.
        for (int i = 0; i < 6; i++)
        {
            Call(game, "TutorialBox DismissMessage", 1.2f);
        }
        screen = Show(game);
        Assert.Contains("TutorialText: Split screen: two players on one device, one half each.", screen);
        Assert.Contains("TutorialDismiss: Dismiss", screen);
        Call(game, "TutorialBox DismissMessage", 1.2f);
        Assert.DoesNotContain("TutorialText", Show(game));

        // Same day, second launch: no bonus and no tutorials again.
        game = TestHost.AtRootMenu(dir);
        screen = Show(game);
        // Coins stay at 3200, since a second launch on the same day pays no bonus.
        Assert.Contains("StatsCoins: 3200", screen);
        Assert.DoesNotContain("MessageText", screen);
        Assert.DoesNotContain("TutorialText", screen);
        Assert.Empty(GM.instance.Tutorials);
        Assert.True(Social.localUser.authenticated);
    }

    [Fact]
    public void DailyBonusGrowsOnConsecutiveDaysAndResetsAfterAMissedDay()
    {
        string dir = TestHost.NewDir();
        TestHost.AtRootMenu(dir);
        // Yesterday as the last play date makes the next launch a consecutive day.
        Saved.LastPlayDate = DateTime.Today.AddDays(-1);

        var game = TestHost.AtRootMenu(dir);
        string screen = Show(game);
        // The consecutive-day bonus doubles to 400: 3200 + 400 = 3600.
        Assert.Contains("MessageText: Daily bonus: 400 coins.", screen);
        Assert.Contains("StatsCoins: 3600", screen);

        // Three days back is a missed day, so the bonus falls back to 200: 3600 + 200 = 3800.
        Saved.LastPlayDate = DateTime.Today.AddDays(-3);
        game = TestHost.AtRootMenu(dir);
        Assert.Contains("MessageText: Daily bonus: 200 coins.", Show(game));
        Assert.Equal(3800, Saved.Coins);
    }

    [Fact]
    public void SettingsChangeMusicSoundLanguageAndSpeedAndAreKept()
    {
        string dir = TestHost.NewDir();
        var game = TestHost.AtRootMenu(dir);
        Call(game, "MainMenuEventHandler LoadSettings");
        string screen = Show(game);
        Assert.Contains("LanguageLabel: ENGLISH", screen);
        Assert.Contains("GameSpeedLabel: NORMAL", screen);
        Assert.DoesNotContain("SinglePlayerButton", screen);
        // The menu music is playing before the toggle.
        Assert.Contains("isPlaying=True", game.Execute("show MainMenu"));

        // The toggle command prints the new state; music stops within 0.1 s and the choice is
        // saved.
        Assert.Equal("MusicToggle: off", game.Execute("toggle MusicToggle"));
        game.Execute("wait 0.1");
        Assert.Contains("isPlaying=False", game.Execute("show MainMenu"));
        Assert.False(Saved.IsMusicEnabled);
        game.Execute("toggle SoundToggle");
        Assert.False(Saved.AreSoundEffectsEnabled);

        // English steps to Deutsch, after which the speed label is shown in German.
        game.Execute("call LanguageSelector NextLanguage");
        game.Execute("call GameSpeedSelector Next");
        game.Execute("wait 0.1");
        screen = Show(game);
        Assert.Contains("LanguageLabel: DEUTSCH", screen);
        Assert.Contains("GameSpeedLabel: SCHNELL", screen);
        Assert.Equal(2, Saved.GameSpeed);

        // Quality moves one level each way.
        int quality = QualitySettings.GetQualityLevel();
        game.Execute("call GM IncreaseQuality");
        Assert.Equal(quality + 1, QualitySettings.GetQualityLevel());
        game.Execute("call GM DecreaseQuality");
        Assert.Equal(quality, QualitySettings.GetQualityLevel());

        Call(game, "MainMenuEventHandler CloseSettings");
        Assert.Contains("SinglePlayerButton", Show(game));

        // Restart: everything chosen is back, and so are the coins.
        game = TestHost.AtRootMenu(dir);
        // Settings do not touch the coins.
        Assert.Contains("StatsCoins: 3200", Show(game));
        Assert.Equal("de", Language());
        Assert.Contains("isPlaying=False", game.Execute("show MainMenu"));
        Call(game, "MainMenuEventHandler LoadSettings");
        screen = Show(game);
        Assert.Contains("LanguageLabel: DEUTSCH", screen);
        Assert.Contains("GameSpeedLabel: SCHNELL", screen);
        // The toggles come back off, and turning music on restarts it.
        Assert.Contains("isOn=False", game.Execute("show MusicToggle"));
        Assert.Contains("isOn=False", game.Execute("show SoundToggle"));
        Assert.Equal("MusicToggle: on", game.Execute("toggle MusicToggle"));
        game.Execute("wait 0.1");
        Assert.Contains("isPlaying=True", game.Execute("show MainMenu"));
    }

    [Fact]
    public void AboutTutorialReplayAndEscapeQuits()
    {
        string dir = TestHost.NewDir();
        // The first launch takes the welcome messages and tutorials, so this second one opens
        // clean.
        TestHost.AtRootMenu(dir);
        var game = TestHost.AtRootMenu(dir);
        Call(game, "MainMenuEventHandler LoadAbout");
        string screen = Show(game);
        Assert.Contains("AboutText:", screen);
        Assert.DoesNotContain("SinglePlayerButton", screen);
        Call(game, "MainMenuEventHandler CloseAbout");
        Assert.Contains("SinglePlayerButton", Show(game));

        Assert.DoesNotContain("TutorialText", Show(game));
        // A replay starts at the second tutorial and leaves five queued.
        Call(game, "MainMenuEventHandler ShowTutorial", 1f);
        Assert.Contains("TutorialText: The player with the ball is highlighted.", Show(game));
        Assert.Equal(5, GM.instance.Tutorials.Count);

        Assert.False(game.Finished);
        // Escape at the root menu ends the game.
        game.Execute("key Escape");
        Assert.True(game.Finished);
    }

    [Fact]
    public void StoreUnlocksWithCoinsBuysOnlyWhenPaidPaysForAdsAndClosesToItsOpener()
    {
        string dir = TestHost.NewDir();
        var game = TestHost.AtRootMenu(dir);
        Call(game, "MainMenuEventHandler LoadShop");
        string screen = Show(game);
        Assert.Contains("CategoryLabel: Balls", screen);
        Assert.Contains("SubcategoryLabel: Packs", screen);
        Assert.Contains("ItemTitle: Ball Pack 1", screen);

        game.Execute("call Store NextSubCategory");
        game.Execute("wait 0.1");
        screen = Show(game);
        Assert.Contains("SubcategoryLabel: Items", screen);
        // Africa costs 2000 coins.
        Assert.Contains("ItemTitle: Africa\nCoinsButton: 2000", screen);

        // Enough coins: unlocked and paid for; too few: a message and nothing spent.
        game.Execute("call StoreItem(Clone)#2 Coins");
        // 3200 - 2000 = 1200, and the product is unlocked.
        Assert.Equal(1200, Saved.Coins);
        Assert.Contains("balls-africa", Saved.UnlockedProducts);
        Assert.Contains(GM.instance.Messages, m => m.Text == "Africa is yours!");
        // Comet also costs 2000, more than the 1200 left, so only a message is added.
        game.Execute("call StoreItem(Clone)#3 Coins");
        Assert.Equal(1200, Saved.Coins);
        Assert.DoesNotContain("balls-comet", Saved.UnlockedProducts);
        Assert.Contains(GM.instance.Messages, m => m.Text == "You need 2000 coins for Comet.");
        Assert.Contains("ItemTitle: Africa\nItemTitle: Comet\nCoinsButton: 2000", Show(game));

        // Real money: declined unless paid.
        game.Execute("call Store PreviousSubCategory");
        game.Execute("wait 0.1");
        // Until MarkPaid the purchase is declined, and neither products nor coins change.
        game.Execute("call StoreItem(Clone)#1 Buy");
        Assert.Empty(Saved.PurchasedProducts);
        Assert.Equal(1200, Saved.Coins);
        StandInStore.MarkPaid("ball-pack1");
        game.Execute("call StoreItem(Clone)#1 Buy");
        // The bought pack now shows the next pack after it.
        Assert.Contains("ball-pack1", Saved.PurchasedProducts);
        Assert.Contains(GM.instance.Messages, m => m.Text == "Ball Pack 1 is yours!");
        Assert.Contains("ItemTitle: Ball Pack 1\nItemTitle: Ball Pack 2", Show(game));
        // Signed in: the purchase goes to the cloud save at once.
        Assert.Contains("ball-pack1", Cloud());

        game.Execute("call MainMenuEventHandler DisplayRewardedAd");
        game.Execute("wait 0.1");
        // A rewarded ad pays 200: 1200 to 1400.
        Assert.Equal(1400, Saved.Coins);

        Call(game, "MainMenuEventHandler CloseShop");
        screen = Show(game);
        Assert.Contains("SinglePlayerButton", screen);
        Assert.DoesNotContain("CategoryLabel", screen);

        // Opened from the ball selector, it closes back there.
        Call(game, "MainMenuEventHandler GoToSinglePlayerHub");
        Call(game, "MainMenuEventHandler ShowKickOff");
        Call(game, "MainMenuEventHandler KickOffSelectAppearance");
        // The store's opener is recorded in the analytics event and decides where CloseShop
        // returns.
        Call(game, "MainMenuEventHandler OpenStoreBall");
        Assert.Equal("OpenStore source=BallSelector", UnityAnalytics.Events.Last());
        Assert.Contains("CategoryLabel: Balls", Show(game));
        Call(game, "MainMenuEventHandler CloseShop");
        Assert.Contains("(active)", game.Execute("show AppearancePanel"));
        Assert.DoesNotContain("CategoryLabel", Show(game));

        // Unlocks and coins survive a restart.
        TestHost.AtRootMenu(dir);
        // Coins, unlocks and purchases are read back from the save after a restart.
        Assert.Equal(1400, Saved.Coins);
        Assert.Contains("balls-africa", Saved.UnlockedProducts);
        Assert.Contains("ball-pack1", Saved.PurchasedProducts);
    }

    [Fact]
    public void SocialHubSignsInAndOutShowsBothScreensAndSavesToTheCloud()
    {
        string dir = TestHost.NewDir();
        var game = TestHost.AtRootMenu(dir);
        Call(game, "MainMenuEventHandler ShowSocialHub");
        string screen = Show(game);
        // A new save is signed in after launch.
        Assert.Contains("PlayerName: Player", screen);
        Assert.Contains("LoginButton: Sign out", screen);

        game.Execute("call SocialHub ToggleLogin");
        screen = Show(game);
        Assert.Contains("PlayerName: Not signed in", screen);
        Assert.Contains("LoginButton: Sign in", screen);
        // Signed out, the achievements button is disabled and calling it only reports "not signed
        // in".
        Assert.Contains("Button: enabled=False", game.Execute("show AchievementsButton"));
        Assert.Contains("not signed in", game.Execute("call SocialHub ShowAchievements"));

        // A purchase while signed out reaches the cloud save at the next sign-in.
        Call(game, "MainMenuEventHandler HideSocialHub");
        Call(game, "MainMenuEventHandler LoadShop");
        // Bought while signed out, the pack is saved locally but not yet sent to the cloud.
        StandInStore.MarkPaid("ball-pack2");
        game.Execute("call StoreItem(Clone)#2 Buy");
        Assert.Contains("ball-pack2", Saved.PurchasedProducts);
        Call(game, "MainMenuEventHandler CloseShop");
        Call(game, "MainMenuEventHandler ShowSocialHub");

        // Signing in pushes the cloud save and the totals.
        string output = game.Execute("call SocialHub ToggleLogin");
        // Signing in writes the cloud save, which now holds the pack.
        Assert.Contains("Saved Game Write: Success", output);
        Assert.Contains("ball-pack2", Cloud());
        Assert.Contains("LoginButton: Sign out", Show(game));
        Assert.Contains("Button: enabled=True", game.Execute("show LeaderboardsButton"));
        Assert.StartsWith("Achievements:", game.Execute("call SocialHub ShowAchievements"));
        // The coins leaderboard gets the current 3200; no coins were spent, since the pack was
        // paid with money.
        Assert.Contains("LEADERBOARD_COINS_ID 3200", game.Execute("call SocialHub ShowLeaderboards"));
        Assert.StartsWith("Leaderboards:", PlayGamesPlatform.LastShownUI);

        Call(game, "MainMenuEventHandler HideSocialHub");
        Assert.Contains("SinglePlayerButton", Show(game));

        // Another device signing in to the same account gets the cloud's purchases.
        string other = TestHost.NewDir();
        // Copying the Play Games account file makes the new directory sign in as the same player.
        File.Copy(Path.Combine(dir, "playgames.json"), Path.Combine(other, "playgames.json"));
        TestHost.AtRootMenu(other);
        // Both products reach the new save as cloud unlocks.
        Assert.Contains("ball-pack2", Saved.CloudUnlockedProducts);
        Assert.Contains("balls-modern", Saved.CloudUnlockedProducts);
    }

    // What the cloud save holds (read as the signed-in player).
    static string Cloud()
    {
        string data = null;
        var client = PlayGamesPlatform.Instance.SavedGame;
        // Reads the network copy only; data is filled in by the nested callbacks.
        client.OpenWithAutomaticConflictResolution("purchasecloudsync", DataSource.ReadNetworkOnly, ConflictResolutionStrategy.UseLongestPlaytime,
            (status, saved) => client.ReadBinaryData(saved, (s, bytes) => data = Encoding.UTF8.GetString(bytes)));
        // Null if the callbacks have not run by the time the open call returns.
        return data;
    }

    [Fact]
    public void AnalyticsRecordStoreOpensAndGameStartsAndTheMatchIsReportedAndKept()
    {
        string dir = TestHost.NewDir();
        var game = TestHost.AtRootMenu(dir);
        // Events are counted from here so earlier launches do not matter.
        int before = UnityAnalytics.Events.Count;
        Call(game, "MainMenuEventHandler LoadShop");
        Assert.Equal("OpenStore source=MainMenu", UnityAnalytics.Events.Last());
        Call(game, "MainMenuEventHandler CloseShop");
        Call(game, "MainMenuEventHandler GoToSinglePlayerHub");
        Call(game, "MainMenuEventHandler ShowKickOff");
        Call(game, "MainMenuEventHandler KickOffSelectAppearance");
        // A locked pitch (Meadow) is what sends a player to the store.
        for (int i = 0; i < 4; i++)
        {
            Call(game, "AppearancePanel NextPitch", 0.1f);
        }
        // The fourth pitch is locked, so the select button is hidden and the store is the way on.
        Assert.Contains("(inactive)", game.Execute("show AppearanceSelect"));
        Call(game, "MainMenuEventHandler OpenStorePitch");
        Assert.Equal("OpenStore source=PitchSelector", UnityAnalytics.Events.Last());
        // The store closes back to the pitch selector, which closes back to the kick-off.
        Call(game, "MainMenuEventHandler CloseShop");
        Call(game, "MainMenuEventHandler CloseAppearanceSelector");
        // Closing the store then the selector goes back to the kick-off panel.
        Assert.Contains("(active)", game.Execute("show KickOffPanel"));
        game.Execute("call MainMenuEventHandler StartKickOff");
        Assert.Equal("StartSinglePlayerGame", UnityAnalytics.Events.Last());
        // Three events: the store from the menu, the store from the pitch selector and the game
        // start.
        Assert.Equal(before + 3, UnityAnalytics.Events.Count);
        Assert.Contains("ACHIEVEMENT_ID_FIRST_MATCH", PlayGamesPlatform.Achievements.Keys);

        // Achievements and scores are reported as they are earned: the first goal, then the win.
        game.Execute("wait 12");
        // Twelve seconds cover the scene load and the coin toss.
        Assert.StartsWith("Scene: SinglePlayerScene", Show(game));
        for (int goal = 1; goal <= 3; goal++)
        {
            foreach (string line in new[] { "enter BlueGoalTrigger Ball", "wait 4", "tap", "wait 2" })
            {
                Assert.DoesNotContain("error", game.Execute(line));
            }
            Assert.Contains("ACHIEVEMENT_ID_FIRST_GOAL", PlayGamesPlatform.Achievements.Keys);
            // The victories score is only reported with the third goal, when the match is won.
            Assert.Equal(goal == 3 ? 1 : 0, PlayGamesPlatform.Scores["LEADERBOARD_VICTORIES_ID"]);
        }
        Assert.Contains("ACHIEVEMENT_ID_FIRST_WIN", PlayGamesPlatform.Achievements.Keys);
        // A 3-0 win reports a goal difference of 3.
        Assert.Equal(3, PlayGamesPlatform.Scores["LEADERBOARD_GOAL_DIFFERENCE_ID"]);

        // The stats and coins the match paid survive a restart.
        game = TestHost.AtRootMenu(dir);
        string screen = Show(game);
        Assert.Contains("StatsPlayed: 1\nStatsWon: 1", screen);
        Assert.Contains("StatsGoalsScored: 3", screen);
        // 3200 + 250 for the win = 3450.
        Assert.Contains("StatsCoins: 3450", screen);
    }
}
