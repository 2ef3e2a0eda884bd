// Stand-in for Google Play Games (GooglePlayGames): the sign-in service for a local player "Player". Sign-in (kept
// until sign-out), reported achievements and scores and saved games live in a small store file, playgames.json under
// Application.persistentDataPath; the two UI calls print what was reported. Every call back comes at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    // What the service remembers for this player.
    internal class PlayGamesStore
    {
        public bool SignedIn { get; set; }
        public Dictionary<string, double> Achievements { get; set; } = new Dictionary<string, double>();
        public Dictionary<string, long> Scores { get; set; } = new Dictionary<string, long>();
        public Dictionary<string, StoredGame> Games { get; set; } = new Dictionary<string, StoredGame>();
    }

    public class PlayGamesLocalUser : ILocalUser
    {
        readonly PlayGamesPlatform _platform;

        internal PlayGamesLocalUser(PlayGamesPlatform platform)
        {
            _platform = platform;
        }

        public bool authenticated { get; internal set; }

        public string userName
        {
            get { return authenticated ? "Player" : ""; }
        }

        // No avatar picture is served here.
        public Texture2D image
        {
            get { return null; }
        }

        public void Authenticate(Action<bool> callback)
        {
            _platform.Authenticate(callback, false);
        }
    }

    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform _instance;
        readonly PlayGamesClientConfiguration _config;
        readonly PlayGamesLocalUser _user;
        readonly string _path;

        // Stand-in only: the text the last ShowAchievementsUI/ShowLeaderboardUI showed.
        public static string LastShownUI { get; private set; }

        public static bool DebugLogEnabled { get; set; }

        PlayGamesPlatform(PlayGamesClientConfiguration config)
        {
            _config = config;
            _user = new PlayGamesLocalUser(this);
            _path = Path.Combine(Application.persistentDataPath, "playgames.json");
            Store = File.Exists(_path) ? JsonSerializer.Deserialize<PlayGamesStore>(File.ReadAllText(_path)) : new PlayGamesStore();
        }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PlayGamesPlatform(new PlayGamesClientConfiguration.Builder().Build());
                }
                return _instance;
            }
        }

        // Stand-in only: reported achievements (id -> best progress) and scores (leaderboard id -> best score).
        public static IDictionary<string, double> Achievements
        {
            get { return Instance.Store.Achievements; }
        }

        public static IDictionary<string, long> Scores
        {
            get { return Instance.Store.Scores; }
        }

        internal PlayGamesStore Store { get; private set; }

        // Each call starts the service afresh, as at an app launch: nobody is signed in yet and the store is read again
        // from the current persistentDataPath.
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            _instance = new PlayGamesPlatform(configuration);
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser
        {
            get { return _user; }
        }

        public ISavedGameClient SavedGame
        {
            get { return _config.EnableSavedGames ? new SavedGameClient(this) : null; }
        }

        // An interactive sign-in succeeds; a silent one only while the player has not signed out since signing in.
        public void Authenticate(Action<bool> callback, bool silent)
        {
            _user.authenticated = !silent || Store.SignedIn;
            Store.SignedIn = _user.authenticated;
            SaveStore();
            Log("Authenticate" + (silent ? " (silent): " : ": ") + _user.authenticated);
            callback(_user.authenticated);
        }

        public void SignOut()
        {
            _user.authenticated = false;
            Store.SignedIn = false;
            SaveStore();
            Log("SignOut");
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (_user.authenticated)
            {
                Store.Achievements[achievementID] = Math.Max(progress, Store.Achievements.GetValueOrDefault(achievementID));
                SaveStore();
                Log("ReportProgress " + achievementID + " " + progress);
            }
            callback(_user.authenticated);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (_user.authenticated)
            {
                Store.Scores[board] = Store.Scores.TryGetValue(board, out long best) ? Math.Max(best, score) : score;
                SaveStore();
                Log("ReportScore " + board + " " + score);
            }
            callback(_user.authenticated);
        }

        public void ShowAchievementsUI()
        {
            Show("ShowAchievementsUI", "Achievements", Store.Achievements.Select(a => a.Key + " " + a.Value + "%"));
        }

        public void ShowLeaderboardUI()
        {
            Show("ShowLeaderboardUI", "Leaderboards", Store.Scores.Select(s => s.Key + " " + s.Value));
        }

        void Show(string call, string title, IEnumerable<string> lines)
        {
            if (!_user.authenticated)
            {
                Debug.Log(call + ": not signed in");
                return;
            }
            LastShownUI = title + ":" + string.Concat(lines.Select(l => "\n  " + l));
            Debug.Log(LastShownUI);
        }

        internal void SaveStore()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllText(_path, JsonSerializer.Serialize(Store));
        }

        static void Log(string text)
        {
            if (DebugLogEnabled)
            {
                Debug.Log("[Play Games] " + text);
            }
        }
    }
}
