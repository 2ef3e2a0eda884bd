using UnityEngine;

/// <summary>
/// Keeps one league and one cup, as JSON through SecuredPlayerPrefs, so they survive a restart.
/// Each read returns a fresh copy; changes are kept only by saving it again.
/// </summary>
public class SaveManager
{
    const string LeagueKey = "SavedLeague";
    const string CupKey = "SavedCup";

    /// <summary>
    /// Null when no league was saved.
    /// </summary>
    public static League GetSavedLeague()
    {
        return Load<League>(LeagueKey);
    }

    public static void SaveLeague(League league)
    {
        Save(LeagueKey, league);
    }

    /// <summary>
    /// Null when no cup was saved.
    /// </summary>
    public static Cup GetSavedCup()
    {
        return Load<Cup>(CupKey);
    }

    public static void SaveCup(Cup cup)
    {
        Save(CupKey, cup);
    }

    static T Load<T>(string key) where T : class
    {
        Settings.InitializeSecuredPlayerPrefs();

        if (!SecuredPlayerPrefs.HasKey(key))
        {
            return null;
        }

        return JsonUtility.FromJson<T>(SecuredPlayerPrefs.GetString(key));
    }

    static void Save(string key, object value)
    {
        Settings.InitializeSecuredPlayerPrefs();
        SecuredPlayerPrefs.SetString(key, JsonUtility.ToJson(value));
        SecuredPlayerPrefs.Save();
    }
}
