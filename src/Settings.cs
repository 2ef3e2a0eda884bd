using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The player's saved settings, totals and owned products. Every value is kept encrypted through
/// SecuredPlayerPrefs and saved as soon as it is set, so it survives a restart. A value never
/// saved reads as its first-launch default: no coins, no bonus paid yet, no tutorials shown,
/// sign-in asked for, music and sound on, normal game speed, no language chosen.
/// </summary>
public class Settings
{
    const string SecuredKey = "r3O/FBnAJACi3aJKhi+A13T3g0lYKOP/n6fHQfR4re8=";
    const string SecuredIV = "TAedSv9Fyyvfc6pCZm8zdA==";
    const char ListSeparator = ',';

    public Settings()
    {
        InitializeSecuredPlayerPrefs();
        UnlockedProducts = LoadList("UnlockedProducts");
        PurchasedProducts = LoadList("PurchasedProducts");
    }

    /// <summary>
    /// SecuredPlayerPrefs needs its key and IV before the first read or write; SaveManager calls
    /// this too, so saves work before any Settings exists.
    /// </summary>
    public static void InitializeSecuredPlayerPrefs()
    {
        SecuredPlayerPrefs.Initialize(SecuredKey, SecuredIV);
    }

    public int Coins
    {
        get { return SecuredPlayerPrefs.GetInt("Coins", 0); }
        set { SecuredPlayerPrefs.SetInt("Coins", value); }
    }

    public int AllTimeCoins
    {
        get { return SecuredPlayerPrefs.GetInt("AllTimeCoins", 0); }
        set { SecuredPlayerPrefs.SetInt("AllTimeCoins", value); }
    }

    public int AllTimeWon
    {
        get { return SecuredPlayerPrefs.GetInt("AllTimeWon", 0); }
        set { SecuredPlayerPrefs.SetInt("AllTimeWon", value); }
    }

    public int AllTimeDrawn
    {
        get { return SecuredPlayerPrefs.GetInt("AllTimeDrawn", 0); }
        set { SecuredPlayerPrefs.SetInt("AllTimeDrawn", value); }
    }

    public int AllTimeLost
    {
        get { return SecuredPlayerPrefs.GetInt("AllTimeLost", 0); }
        set { SecuredPlayerPrefs.SetInt("AllTimeLost", value); }
    }

    public int AllTimeGoalsScored
    {
        get { return SecuredPlayerPrefs.GetInt("AllTimeGoalsScored", 0); }
        set { SecuredPlayerPrefs.SetInt("AllTimeGoalsScored", value); }
    }

    public int AllTimeGoalsConceded
    {
        get { return SecuredPlayerPrefs.GetInt("AllTimeGoalsConceded", 0); }
        set { SecuredPlayerPrefs.SetInt("AllTimeGoalsConceded", value); }
    }

    public int WinStreak
    {
        get { return SecuredPlayerPrefs.GetInt("WinStreak", 0); }
        set { SecuredPlayerPrefs.SetInt("WinStreak", value); }
    }

    public int ConsecutivetPlayDays
    {
        get { return SecuredPlayerPrefs.GetInt("ConsecutivePlayDays", 0); }
        set { SecuredPlayerPrefs.SetInt("ConsecutivePlayDays", value); }
    }

    /// <summary>
    /// DateTime.MinValue until the first daily bonus, so the first visit is paid.
    /// </summary>
    public DateTime LastPlayDate
    {
        get { return new DateTime(long.Parse(SecuredPlayerPrefs.GetString("LastPlayDate", "0"))); }
        set { SecuredPlayerPrefs.SetString("LastPlayDate", value.Ticks.ToString()); }
    }

    public bool InitialBonusRewarded
    {
        get { return GetBool("InitialBonusRewarded", false); }
        set { SetBool("InitialBonusRewarded", value); }
    }

    public bool TutorialsDisplayed
    {
        get { return GetBool("TutorialsDisplayed", false); }
        set { SetBool("TutorialsDisplayed", value); }
    }

    /// <summary>
    /// True until the first interactive sign-in was tried; later launches sign in silently.
    /// </summary>
    public bool ShouldAuthenticate
    {
        get { return GetBool("ShouldAuthenticate", true); }
        set { SetBool("ShouldAuthenticate", value); }
    }

    public bool IsMusicEnabled
    {
        get { return GetBool("IsMusicEnabled", true); }
        set { SetBool("IsMusicEnabled", value); }
    }

    public bool AreSoundEffectsEnabled
    {
        get { return GetBool("AreSoundEffectsEnabled", true); }
        set { SetBool("AreSoundEffectsEnabled", value); }
    }

    /// <summary>
    /// The match's time scale.
    /// </summary>
    public int GameSpeed
    {
        get { return SecuredPlayerPrefs.GetInt("GameSpeed", 1); }
        set { SecuredPlayerPrefs.SetInt("GameSpeed", value); }
    }

    /// <summary>
    /// A language code, or empty while none was chosen (GM then takes the device's).
    /// </summary>
    public string Language
    {
        get { return SecuredPlayerPrefs.GetString("Language", string.Empty); }
        set { SecuredPlayerPrefs.SetString("Language", value ?? string.Empty); }
    }

    /// <summary>
    /// Products bought with coins. Change them through SaveUnlockedProduct.
    /// </summary>
    public List<string> UnlockedProducts { get; }

    /// <summary>
    /// Products bought through the store. Change them through SavePurchasedProduct and
    /// LoadPurchasedProducts.
    /// </summary>
    public List<string> PurchasedProducts { get; }

    /// <summary>
    /// Products read from the cloud save. Not kept locally: the cloud is their store, and
    /// CloudSavedGameManager fills this after each sign-in.
    /// </summary>
    public List<string> CloudUnlockedProducts { get; } = new List<string>();

    public void SaveUnlockedProduct(string productId)
    {
        if (!UnlockedProducts.Contains(productId))
        {
            UnlockedProducts.Add(productId);
            SaveList("UnlockedProducts", UnlockedProducts);
        }
    }

    /// <summary>
    /// True when the product was not owned before, so the caller knows to sync the cloud save.
    /// </summary>
    public bool SavePurchasedProduct(string productId)
    {
        if (PurchasedProducts.Contains(productId))
        {
            return false;
        }

        PurchasedProducts.Add(productId);
        SaveList("PurchasedProducts", PurchasedProducts);
        return true;
    }

    /// <summary>
    /// Adds the products the store holds receipts for. Products already saved stay, as the store
    /// does not always report every receipt.
    /// </summary>
    public void LoadPurchasedProducts(List<string> productIds)
    {
        foreach (var productId in productIds.Where(p => !PurchasedProducts.Contains(p)))
        {
            PurchasedProducts.Add(productId);
        }

        SaveList("PurchasedProducts", PurchasedProducts);
    }

    static bool GetBool(string key, bool defaultValue)
    {
        return SecuredPlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
    }

    static void SetBool(string key, bool value)
    {
        SecuredPlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    static List<string> LoadList(string key)
    {
        return SecuredPlayerPrefs.GetString(key, string.Empty).Split(new[] { ListSeparator }, StringSplitOptions.RemoveEmptyEntries).ToList();
    }

    static void SaveList(string key, List<string> values)
    {
        SecuredPlayerPrefs.SetString(key, string.Join(ListSeparator.ToString(), values.ToArray()));
    }
}
