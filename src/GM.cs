/*
 * Keeps one game manager that survives scene loads and owns the player's Settings, the country,
 * ball and pitch catalogues, and the current match options. It turns game events into coin
 * rewards, statistics, leaderboard submissions, achievements and queued messages. Each Register
 * method changes Settings, calls UpdateStatisticsValues to refresh an open Stats screen, and
 * usually enqueues a localized Message. LoginToGooglePlay and HandleAuthenticted push the totals
 * to leaderboards once sign-in succeeds.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using SmartLocalization;

public class GM : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; every later copy of this object destroys itself, so all callers
    /// share one set of queues and services.
    /// </summary>
    public static GM instance = null;

    public int GoalsToScore = 3;

    //values to be awarded depending on the outcome of the game
    public int CoinsForVictory = 250;
    public int CoinsForDraw = 30;
    /// <summary>
    /// CoinsForDefeat is also the flat reward for every split-screen match.
    /// </summary>
    public int CoinsForDefeat = 50;
    public int CoinsForDefeatWhenScoredAtLeastOneGoal = 100;

    public int CoinsForLeagueWin = 750;
    public int CoinsForCupWin = 500;
    public int CoinsForRewardedAds = 200;
    public int CoinsForInitialBonus = 3000;
    public int CoinsBaseForDailyReward = 200;

    public Globals.AIDifficulty AIDifficulty;
    public Globals.GameMode GameMode;

    //Selected options
    public int HomeCountry;

	/// <summary>
	/// These fields hold country ids from the CountryService, not list positions.
	/// </summary>
	public int AwayCountry;
    public int LeagueCountry;
    public int CupCountry;
    public int MultiplayerCountry;
    public int BallId;
    public int PitchId;

    public Settings Settings;
    public CountryService Countries;
    public BallService Balls;
    public PitchService Pitches;

    public Globals.MenuScreen MenuScreen;

    public bool DisableAchievements;


	Queue<Message> _messageQueue;
    Queue<Message> _tutorialQueue;

    public Queue<Message> Messages
    {
        get
        {
            return _messageQueue;
        }
    }

    public Queue<Message> Tutorials
    {
        get { return _tutorialQueue; }
    }

    void Awake()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
        }

        // Only the first instance initializes; a later copy is destroyed, so the services are
        // built once.
        if (instance == null)
        {
            instance = this;
			_messageQueue = new Queue<Message>();
            _tutorialQueue = new Queue<Message>();

            Application.targetFrameRate = 60;

            // Settings must exist before LoadLanguageSettings, which reads Settings.Language.
            Settings = new Settings();

            Countries = new CountryService();
            Countries.Init("countries");

            Balls = new BallService();
            Balls.Init();

            Pitches = new PitchService();
            Pitches.Init();

            // Assumes at least two countries: home and away start as the first two, and the
            // league, cup and multiplayer choices as the first.
            HomeCountry = Countries.AllCountries()[0].id;
            AwayCountry = Countries.AllCountries()[1].id;

            LeagueCountry = Countries.AllCountries()[0].id;
            CupCountry = Countries.AllCountries()[0].id;
            MultiplayerCountry = Countries.AllCountries()[0].id;
            // In the pitch list position 1 is the pitch with Id 1, because position 0 holds the
            // Random entry.
            BallId = Balls.AllBalls()[1].Id;
            PitchId = Pitches.AllPitches()[1].Id;

            Debug.Log("Countries loaded: " + Countries.AllCountries().Count);

            LoadLanguageSettings();

            ConfigureGooglePlayGames();

            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    public void IncreaseQuality()
    {
        QualitySettings.IncreaseLevel(true);
    }

    public void DecreaseQuality()
    {
        QualitySettings.DecreaseLevel(true);
    }

    /// <summary>
    /// Does nothing when no languages are supported. With no saved language it uses the device
    /// culture if that is supported, and English otherwise.
    /// </summary>
    void LoadLanguageSettings()
    {
        if (LanguageManager.Instance.NumberOfSupportedLanguages > 0)
        {
            if (string.IsNullOrEmpty(instance.Settings.Language))
            {
                var deviceCulture = LanguageManager.Instance.GetDeviceCultureIfSupported();

                if (deviceCulture != null)
                {
                    LanguageManager.Instance.ChangeLanguage(deviceCulture);
                }
                else
                {
                    SetLanguage("en");
                }
            }
            else
            {
                SetLanguage(instance.Settings.Language);
            }
        }
    }

    /// <summary>
    /// Switches to the first supported language with this code; an unknown code leaves the current
    /// language unchanged.
    /// </summary>
    void SetLanguage(string lng)
    {
        var suportedLanguages = LanguageManager.Instance.GetSupportedLanguages();

        foreach (var language in suportedLanguages)
        {
            if (language.languageCode == lng)
            {
                LanguageManager.Instance.ChangeLanguage(language);
                break;
            }
        }
    }

    /// <summary>
    /// In single-player modes and multiplayer, the outcome comes from the score. With the default
    /// rewards, 3-1 pays 250 and extends the win streak, 0-2 pays 50, 1-2 pays 100 and 2-2 pays 30;
    /// the last three reset the streak. Any other mode leaves totalCoins at 0.
    /// </summary>
    public void RegisterMatch(int goalsScored, int goalsConceded)
    {
        int totalCoins = 0;
        var earnedCoinsMessageKey = "Message.EarnedCoins";

        if (instance.GameMode == Globals.GameMode.SinglePlayer || instance.GameMode == Globals.GameMode.SinglePlayerCup || instance.GameMode == Globals.GameMode.SinglePlayerLeague
            || instance.GameMode == Globals.GameMode.Multiplayer)
        {
            if (goalsScored > goalsConceded)
            {
                Settings.AllTimeWon++;
                Settings.WinStreak++;
                totalCoins = CoinsForVictory;
                LeaderboardService.Victories(Settings.AllTimeWon);
            }
            else if (goalsScored < goalsConceded)
            {
                Settings.AllTimeLost++;
                Settings.WinStreak = 0;
                totalCoins = goalsScored == 0 ? CoinsForDefeat : CoinsForDefeatWhenScoredAtLeastOneGoal;
                earnedCoinsMessageKey = "Message.EarnedCoinsDefeat";
            }
            else
            {
                Settings.AllTimeDrawn++;
                Settings.WinStreak = 0;
                totalCoins = CoinsForDraw;
            }
        }

        // Split screen overrides the outcome: it pays a flat CoinsForDefeat and zeroes both goal
        // counts, so the goal totals and the leaderboard stay unchanged.
        if (instance.GameMode == Globals.GameMode.SplitScreen)
        {
            totalCoins = CoinsForDefeat;
            goalsScored = 0;
            goalsConceded = 0;
            earnedCoinsMessageKey = "Message.EarnedCoins";
			AchievementService.CompletedSplitScreenMatch();
		}

		if (instance.GameMode == Globals.GameMode.Multiplayer)
		{
			AchievementService.CompletedMultiplayerMatch();
		}


        // The coin amount fills the first placeholder of the localized text; no message is queued
        // when no coins were earned.
        if (totalCoins > 0)
        {
			string message = string.Format(LanguageManager.Instance.GetTextValue(earnedCoinsMessageKey), totalCoins);
			Messages.Enqueue(new Message { Text = message, Icon = "messageCoin" });
        }

        Settings.AllTimeGoalsScored += goalsScored;
        Settings.AllTimeGoalsConceded += goalsConceded;
        Settings.Coins += totalCoins;
        Settings.AllTimeCoins += totalCoins;

		UpdateStatisticsValues();

        // The goal difference is sent only when this match had goals, since a 0-0 match cannot
        // change it.
        if (goalsScored > 0 || goalsConceded > 0)
        {
            LeaderboardService.GoalDifference(Settings.AllTimeGoalsScored - Settings.AllTimeGoalsConceded);
        }

        // Split-screen goals were zeroed above, so they earn no clean sheet.
        if (goalsConceded == 0 && instance.GameMode != Globals.GameMode.SplitScreen)
        {
            AchievementService.CleanSheet();
        }

        // Called on every registered match while the streak is 5 or more, not only when it reaches
        // 5.
        if (Settings.WinStreak >= 5)
        {
            AchievementService.FiveInARow();
        }

        if (goalsScored > goalsConceded)
        {
            if (instance.GameMode != Globals.GameMode.SplitScreen)
            {
                AchievementService.FirstWin();
            }
            if (instance.GameMode == Globals.GameMode.SinglePlayer || instance.GameMode == Globals.GameMode.SinglePlayerCup || instance.GameMode == Globals.GameMode.SinglePlayerLeague)
            {
                switch (instance.AIDifficulty)
                {
                    case Globals.AIDifficulty.Beginner:
                        AchievementService.BeginnerDefeated();
                        break;
                    case Globals.AIDifficulty.Amateur:
                        AchievementService.AmateurDefeated();
                        break;
                    case Globals.AIDifficulty.Advanced:
                        AchievementService.AdvancedDefeated();
                        break;
                    case Globals.AIDifficulty.Professional:
                        AchievementService.ProfessionalDefeated();
                        break;
                    case Globals.AIDifficulty.WorldClass:
                        AchievementService.WorldClassDefeated();
                        break;
                }
            }
        }
    }

    public void RegisterLeagueWin()
    {
        Settings.Coins += CoinsForLeagueWin;
        Settings.AllTimeCoins += CoinsForLeagueWin;
        string message = string.Format(LanguageManager.Instance.GetTextValue("Message.LeagueWinEarnedCoins"), CoinsForLeagueWin);

        Messages.Enqueue(new Message { Text = message, Icon = "LeagueWin" });

        UpdateStatisticsValues();
        AchievementService.WonTheLeague();
    }

    public void RegisterCupWin()
    {
        Settings.Coins += CoinsForCupWin;
        Settings.AllTimeCoins += CoinsForCupWin;
        string message = string.Format(LanguageManager.Instance.GetTextValue("Message.CupWinEarnedCoins"), CoinsForCupWin);

        Messages.Enqueue(new Message { Text = message, Icon = "CupWin" });

        UpdateStatisticsValues();
        AchievementService.WonTheCup();
    }

    public void RegisterRewardedAdWatching()
    {
        Settings.Coins += CoinsForRewardedAds;
        Settings.AllTimeCoins += CoinsForRewardedAds;
        UpdateStatisticsValues();
        string message = string.Format(LanguageManager.Instance.GetTextValue("Message.EarnedCoins"), CoinsForRewardedAds);
        Messages.Enqueue(new Message { Text = message, Icon = "messageCoin" });
    }

    public void RegisterQuit()
    {        
        UpdateStatisticsValues();
    }

    /// <summary>
    /// Sets InitialBonusRewarded after paying; this method does not read the flag.
    /// </summary>
    public void RegisterInitialCoinsBonus()
    {
        Settings.Coins += CoinsForInitialBonus;
        Settings.AllTimeCoins += CoinsForInitialBonus;
        UpdateStatisticsValues();

        Settings.InitialBonusRewarded = true;
        string message = string.Format(LanguageManager.Instance.GetTextValue("Message.InitialBonusRewarded"), CoinsForInitialBonus);
		Messages.Enqueue(new Message { Text = message, Icon = "messageCoin" });

    }

    /// <summary>
    /// Pays at most once per calendar day, comparing date parts of local time. Playing the day
    /// after LastPlayDate extends the streak, and a longer gap resets it to 1. A streak that would
    /// reach 6 wraps to 1, so with base 200 rewards run 200, 400, 600, 800, 1000, then 200 again.
    /// </summary>
    public void RegisterDailyBonus()
    {
        var today = DateTime.Now;

        if (Settings.LastPlayDate.Date < today.Date)
        {
            if (Settings.LastPlayDate.Date == today.AddDays(-1).Date)
            {
                Settings.ConsecutivetPlayDays++;
                if (Settings.ConsecutivetPlayDays == 6)
                {
                    Settings.ConsecutivetPlayDays = 1;
                }
            }
            else
            {
                Settings.ConsecutivetPlayDays = 1;
            }

            Settings.LastPlayDate = today.Date;

            int coins = CoinsBaseForDailyReward * Settings.ConsecutivetPlayDays;

            Settings.Coins += coins;
            Settings.AllTimeCoins += coins;
            UpdateStatisticsValues();

            string message = string.Format(LanguageManager.Instance.GetTextValue("Message.DailyBonusRewarded"), coins);
			Messages.Enqueue(new Message { Text = message, Icon = "messageCoin" });
		}
    }

    /// <summary>
    /// GameObject.Find sees only active objects, so when no Stats screen is open only Settings
    /// change.
    /// </summary>
    void UpdateStatisticsValues()
    {
        var statsScreen = GameObject.Find("Stats");

        if (statsScreen != null)
            statsScreen.GetComponent<Statistics>().UpdateValues();
    }

    /// <summary>
    /// Activating Play Games makes it the platform behind Unity's Social API, so the
    /// Social.localUser calls below go through it.
    /// </summary>
    void ConfigureGooglePlayGames()
    {
        GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
        .EnableSavedGames()
        .Build();

        GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
        GooglePlayGames.PlayGamesPlatform.Activate();
    }

    /// <summary>
    /// Returns at once when achievements are disabled. While ShouldAuthenticate is false, each call
    /// retries a silent sign-in if the user is not signed in. Otherwise it makes one interactive
    /// attempt, guarded by triedToLogin, and clears ShouldAuthenticate first so later calls take
    /// the silent path.
    /// </summary>
    public void LoginToGooglePlay()
    {
        if (instance.DisableAchievements)
        {
            return;
        }

        if (!Settings.ShouldAuthenticate)
        {
            if (!UnityEngine.Social.localUser.authenticated)
            {
                GooglePlayGames.PlayGamesPlatform.Instance.Authenticate((bool authenticated) =>
                {
                    if (authenticated)
                    {
                        HandleAuthenticted();
                    }
                }, true);
            }

            return;
        }

        if (triedToLogin)
        {
            return;
        }

        triedToLogin = true;

        Settings.ShouldAuthenticate = false;

        if (!UnityEngine.Social.localUser.authenticated)
        {
            UnityEngine.Social.localUser.Authenticate((bool authenticated) =>
            {
                if (authenticated)
                {
                    HandleAuthenticted();
                }
            });
        }
    }
    /// <summary>
    /// Never reset, so the interactive branch runs at most once for this instance.
    /// </summary>
    bool triedToLogin = false;

    /// <summary>
    /// Saves to the cloud and submits wins, all-time coins and goal difference from Settings.
    /// </summary>
    public void HandleAuthenticted()
    {
        CloudSavedGameManager.Save();
        LeaderboardService.Victories(Settings.AllTimeWon);
        LeaderboardService.Coins(Settings.AllTimeCoins);
        LeaderboardService.GoalDifference(Settings.AllTimeGoalsScored - Settings.AllTimeGoalsConceded);
    }
}
