/*
 * Menu panel for the Google Play Games account. It shows the player's name and avatar, signs in or
 * out, and opens the achievements and leaderboard screens. SetLoginText resets the panel when
 * signed out, CheckStats fills it when signed in, and Update polls for the avatar image, which may
 * arrive after the name. Preparation is skipped while achievements are disabled.
 */
using GooglePlayGames.BasicApi;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using SmartLocalization;

public class SocialHubScript : MainMenuHandlers
{
    public Image Avatar;
    public Text Name;
    public Text LoginText;

    public Button Achievements;
    public Button Leaderboards;

    /// <summary>
    /// Starts true so Update keeps polling for an avatar, and becomes false once a sprite has been
    /// built.
    /// </summary>
    bool imageRequested = true;
    // Use this for initialization
    public new void Start () 
    {
        base.Start();
    }
    
    public void PrepareToShow()
    {
        if(GM.instance.DisableAchievements)
            return;
        
        SetLoginText();
        CheckStats();
    }

    /// <summary>
    /// Prepares the panel first, then runs the base animation with no follow-up action.
    /// </summary>
    public void DisplayMenu()
    {
        PrepareToShow();
        DisplayMenu(null);
    }
    
    void Update () 
    {
        if(!imageRequested)
            return;

        // The cast throws if the social platform's local user is not a PlayGamesLocalUser.
        var user = (PlayGamesLocalUser) Social.localUser;
        if(user.image == null)
            return;
        
        imageRequested = false;
        // The sprite covers the whole texture with a centred pivot.
        var sprite = Sprite.Create(user.image, new Rect(0, 0, user.image.width, user.image.height), new Vector2(0.5f, 0.5f));
        Avatar.overrideSprite = sprite;
    }

    void AuthenticationComplete(bool authenticated)
    {
        // The label is refreshed for both outcomes; the rest runs only on success.
        SetLoginText();

        if(!authenticated)
            return;
        
        GM.instance.HandleAuthenticted();
        CheckStats();
    }

    void CheckStats()
    {
        if(!Social.localUser.authenticated)
            return;

        var user = (PlayGamesLocalUser) Social.localUser;
        Name.text = user.userName;
        imageRequested = true;
        if(user.image != null)
        {
            imageRequested = false;
            var sprite = Sprite.Create(user.image, new Rect(0, 0, user.image.width, user.image.height), new Vector2(0.5f, 0.5f));
            Avatar.overrideSprite = sprite;
        }
        // Enabled here and disabled in SetLoginText, so the buttons track sign-in.
        Leaderboards.enabled = true;
        Achievements.enabled = true;
    }

    void StatsRetrieved(CommonStatusCodes rc, PlayerStats stats)
    {
        if(rc != CommonStatusCodes.Success && rc != CommonStatusCodes.SuccessCached)
            return;
    }

    void SetLoginText()
    {
        if(Social.localUser.authenticated)
        {
            LoginText.text = LanguageManager.Instance.GetTextValue("Social.Logout");
        } else
        {
            Name.text = LanguageManager.Instance.GetTextValue("Social.NotLoggedIn");
            Leaderboards.enabled = false;
            Achievements.enabled = false;
            Avatar.overrideSprite = null;
            LoginText.text = LanguageManager.Instance.GetTextValue("Social.Login");
        }
    }

    public void ToggleLogin()
    {
        if(Social.localUser.authenticated)
        {
            // The label is refreshed right after SignOut, while sign-in refreshes it in the
            // AuthenticationComplete callback.
            PlayGamesPlatform.Instance.SignOut();
            SetLoginText();
        } else
        {
            Social.localUser.Authenticate(AuthenticationComplete);
        }
    }

    public void ShowAchievements()
    {
        PlayGamesPlatform.Instance.ShowAchievementsUI();
    }

    public void ShowLeaderboards()
    {
        PlayGamesPlatform.Instance.ShowLeaderboardUI();
    }
}
