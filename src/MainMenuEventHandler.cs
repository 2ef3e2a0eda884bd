/*
 * Runs the main menu's screen-to-screen navigation and starts matches. Start caches the components
 * of the screen objects set in the Inspector and places the menu box model. Every public method
 * depends on those cached references. Each screen change hides the current screen and shows the
 * next one from the action passed to HideMenuAndExecuteAction. The country, appearance and store
 * screens are shared by several flows: a Caller field records which screen to return to, and a
 * callback writes the chosen values into GM.instance. Methods that start a match hide the stats,
 * hide the current screen, navigate away, set GM.instance.GameMode and load the match scene
 * asynchronously.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuEventHandler: MonoBehaviour
{
    /// <summary>
    /// GotoModeAndScene writes _selectedScene and _selectedGameMode, and the deferred navigation
    /// action reads them later. If that method runs twice before the action fires, the values from
    /// the second call are the ones used.
    /// </summary>
    private string _selectedScene;
    private Globals.GameMode _selectedGameMode;
    /// <summary>
    /// Stats is shown when ShowStartMenu brings up the root menu. Each method that leaves the menu
    /// for a match scene hides it.
    /// </summary>
    public Statistics Stats;
    public GameObject Box;
    /// <summary>
    /// Start applies initialBoxPosition and initialBoxRotation. The final pair is the target that
    /// both ShowStartMenu and PutBoxInFinalPosition move Box towards.
    /// </summary>
    public Vector3 initialBoxPosition;
    public Vector3 initialBoxRotation;
    public Vector3 finalBoxPosition;
    public Vector3 finalBoxRotation;

    /// <summary>
    /// Each of these GameObjects must carry the component that Start fetches from it, either
    /// MainMenuHandlers or a more specific script. If the component is missing, the cached field is
    /// null and the navigation methods that use it fail when called.
    /// </summary>
    public GameObject StartMenuHandler;
    public GameObject RootMenuHandler;
    public GameObject SettingsMenuHandler;
    public GameObject MainMenuObject;
    public GameObject SinglePlayerHubHandler;
    public GameObject KickOffHandler;
    public GameObject CountryHandler;
    public GameObject LeagueMainHandler;
    public GameObject LeagueCreateHandler;
    public GameObject LeagueCentralHandler;
    public GameObject LeagueStandingsHandler;
    public GameObject LeagueFixturesHandler;
    public GameObject CupMainHandler;
    public GameObject CupCreateHandler;
    public GameObject CupCentralHandler;
    public GameObject CupRoundsHandler;
    public GameObject MultiplayerCreateHandler;
    public GameObject SplitScreenHandler;
    public GameObject AboutHandler;
    public GameObject StoreHandler;
    public GameObject AppearanceHandler;
    public GameObject SocialHubHandler;
    
    /// <summary>
    /// These component caches are filled once in Start and every public method relies on them, so
    /// none of those methods may run before Start has.
    /// </summary>
    private MainMenuHandlers _startMenuHandler;
    private MainMenuHandlers _rootMenuHandler;
    private MainMenuHandlers _settingsMenuHandler;
    private MainMenuScript _mainMenuScript;
    private MainMenuHandlers _singlePlayerHubScript;
    private MainMenuHandlers _kickOffScript;
    private MainMenuHandlers _countryScript;
    private MainMenuHandlers _appearanceScript;
    private LeagueMainScript _leagueMainScript;
    private LeagueCreateScript _leagueCreateScript;
    private LeagueCentralScript _leagueCentralScript;
    private LeagueStandingsScript _leagueStandingsScript;
    private LeagueFixturesScript _leagueFixturesScript;
    private CupMainScript _cupMainScript;
    private CupCreateScript _cupCreateScript;
    private CupCentralScript _cupCentralScript;
    private CupRoundsScript _cupRoundsScript;
    private MultiplayerCreateScript _multiplayerCreateScript;
    private MainMenuHandlers _splitScreenScript;
    private AboutScript _aboutScript;
    private ProductsHandler _storeScript;
    /// <summary>
    /// _countrySelector and _appearanceSelector come from the Panel of the country and appearance
    /// screens, not from the handler objects themselves.
    /// </summary>
    private CountrySelector _countrySelector;
    private AppearanceSelector _appearanceSelector;
    private SocialHubScript _socialHubScript;
    
    // Use this for initialization
    private void Start () {
        _startMenuHandler = StartMenuHandler.GetComponent<MainMenuHandlers>();
        _rootMenuHandler = RootMenuHandler.GetComponent<MainMenuHandlers>();
        _settingsMenuHandler = SettingsMenuHandler.GetComponent<MainMenuHandlers>();
        _singlePlayerHubScript = SinglePlayerHubHandler.GetComponent<MainMenuHandlers>();
        _kickOffScript = KickOffHandler.GetComponent<MainMenuHandlers>();
        _countryScript = CountryHandler.GetComponent<MainMenuHandlers>();
        _leagueMainScript = LeagueMainHandler.GetComponent<LeagueMainScript>();
        _leagueCreateScript = LeagueCreateHandler.GetComponent<LeagueCreateScript>();
        _leagueCentralScript = LeagueCentralHandler.GetComponent<LeagueCentralScript>();
        _leagueStandingsScript = LeagueStandingsHandler.GetComponent<LeagueStandingsScript>();
        _leagueFixturesScript = LeagueFixturesHandler.GetComponent<LeagueFixturesScript>();
        _cupMainScript = CupMainHandler.GetComponent<CupMainScript>();
        _cupCreateScript = CupCreateHandler.GetComponent<CupCreateScript>();
        _cupCentralScript = CupCentralHandler.GetComponent<CupCentralScript>();
        _cupRoundsScript = CupRoundsHandler.GetComponent<CupRoundsScript>();
        _multiplayerCreateScript = MultiplayerCreateHandler.GetComponent<MultiplayerCreateScript>();
        _splitScreenScript = SplitScreenHandler.GetComponent<MainMenuHandlers>();
        _aboutScript = AboutHandler.GetComponent<AboutScript>();
        _storeScript = StoreHandler.GetComponent<ProductsHandler>();
        _appearanceScript = AppearanceHandler.GetComponent<MainMenuHandlers>();
        
        // These two lookups go through the Panel of handlers cached above, so they must stay after
        // the assignments of _countryScript and _appearanceScript.
        _countrySelector = _countryScript.Panel.GetComponent<CountrySelector>();
        _appearanceSelector = _appearanceScript.Panel.GetComponent<AppearanceSelector>();
        _mainMenuScript = MainMenuObject.GetComponent<MainMenuScript>();
        _socialHubScript = SocialHubHandler.GetComponent<SocialHubScript>();
        
        Box.transform.position = initialBoxPosition;
        // Transform.Rotate adds initialBoxRotation as Euler angles on top of the rotation Box
        // already has in the scene, whereas the position is set outright.
        Box.transform.Rotate(initialBoxRotation);
        
        if (GM.instance.DisableAchievements) 
        {
            // When DisableAchievements is set, the root menu item second from the end is
            // deactivated and then dropped from Items. SetActive must come first, because after
            // RemoveAt the same index refers to a different item. Items needs at least two entries
            // here.
            _rootMenuHandler.Items[_rootMenuHandler.Items.Count - 2].SetActive(false);
            _rootMenuHandler.Items.RemoveAt(_rootMenuHandler.Items.Count - 2);
        }
    }
    
    // Update is called once per frame
    private void Update () {
    }

    public void PutBoxInFinalPosition()
    {
        // Snaps Box to the final rotation and position with a time of zero, the same targets
        // ShowStartMenu reaches through an animation.
        iTween.RotateTo(Box, finalBoxRotation, 0f);
        iTween.MoveTo(Box, finalBoxPosition, 0f);
    }

    public void ShowStartMenu()
    {
        // Box moves over twice the start menu's item animation duration, for example 1 second when
        // ManuItemAnimationDuration is 0.5. The start menu hide is started right after, without
        // waiting for the tween.
        iTween.RotateTo(Box, finalBoxRotation, _startMenuHandler.ManuItemAnimationDuration * 2);
        iTween.MoveTo(Box, finalBoxPosition, _startMenuHandler.ManuItemAnimationDuration * 2);
        _startMenuHandler.HideMenuAndExecuteAction(() =>
        {
            // The root menu is displayed from the start menu's hide action, and the Google Play
            // login runs from the action given to DisplayMenu. Stats, reward messages and
            // tutorials are set up right after the DisplayMenu call returns, not from its action.
            _rootMenuHandler.DisplayMenu(() =>
            {
                GM.instance.LoginToGooglePlay();
            });
            Stats.Show();
            _mainMenuScript.DisplayInitialRewardMessage();
            _mainMenuScript.DisplayDailyRewardMessage();
            _mainMenuScript.SetupTutorials();
        });
    }
    
    public void LoadSinglePlayerScene()
    {
        // Goes through GotoModeAndScene, which hides the root menu rather than a sub-screen.
        GotoModeAndScene(Globals.GameMode.SinglePlayer, "SinglePlayerScene");
    }

    public void LoadSplitScreenScene()
    {
        // Defaults the split-screen teams to the first and second entries of AllCountries, so that
        // list needs at least two countries. Any earlier home or away choice is overwritten each
        // time this screen is entered.
        GM.instance.HomeCountry = GM.instance.Countries.AllCountries()[0].id;
        GM.instance.AwayCountry = GM.instance.Countries.AllCountries()[1].id;
        _rootMenuHandler.HideMenuAndExecuteAction(() =>
        {
            _splitScreenScript.DisplayMenu();
        });
    }
    
    public void LoadMultiplayerScene()
    {
        GotoModeAndScene(Globals.GameMode.Multiplayer, "MultiplayerScene");
    }
    
    public void LoadSettings()
    {
        // Screen switches follow one pattern: the current screen's HideMenuAndExecuteAction
        // receives an action that displays the next screen, so the new screen is only shown from
        // that action.
        _rootMenuHandler.HideMenuAndExecuteAction(() =>
        {
            _settingsMenuHandler.DisplayMenu();
        });
    }
    
    public void CloseSettings()
    {
        _settingsMenuHandler.HideMenuAndExecuteAction(() =>
        {
            _rootMenuHandler.DisplayMenu();
        });
    }
    
    public void LoadAbout()
    {
        _rootMenuHandler.HideMenuAndExecuteAction(() =>
        {
            _aboutScript.DisplayMenu();
        });
    }
    
    public void CloseAbout()
    {
         _aboutScript.HideMenuAndExecuteAction(() =>
         {
             _rootMenuHandler.DisplayMenu();
         });
    }

    public void LoadShop()
    {
        AnalyticsManager.instance.RegisterStoreOpen("MainMenu");
        // Caller records which screen CloseShop returns to. It is set to the root menu here and to
        // the appearance screen by OpenStorePitch and OpenStoreBall.
        _storeScript.Caller = _rootMenuHandler;
        // PrepareToShow is called before the root menu starts hiding, so it has run by the time
        // the hide action calls DisplayMenu.
        _storeScript.PrepareToShow();
        _rootMenuHandler.HideMenuAndExecuteAction(() =>
        {
            _storeScript.DisplayMenu();
        });
    }

    public void CloseShop()
    {
        _storeScript.HideMenuAndExecuteAction(() =>
        {
            // Caller is read when the hide action runs and is not cleared here, so the store
            // returns to whichever screen opened it most recently.
            _storeScript.Caller.DisplayMenu();
        });
    }

    public void ShowTutorial()
    {
        // Queues tutorials through the static MainMenuScript.EnqueueTutorials with false, not
        // through the cached _mainMenuScript instance, and switches no screen.
        MainMenuScript.EnqueueTutorials(false);
    }

    public void ShowSocialHub()
    {
        _rootMenuHandler.HideMenuAndExecuteAction(() =>
        {
            _socialHubScript.DisplayMenu();
        });
    }

    public void HideSocialHub()
    {
        _socialHubScript.HideMenuAndExecuteAction(() =>
        {
            _rootMenuHandler.DisplayMenu();
        });
    }

    #region Single Player

    public void GoToSinglePlayerHub()
    {
        _rootMenuHandler.HideMenuAndExecuteAction(() =>
        {
            _singlePlayerHubScript.DisplayMenu();
        });
    }

    public void ShowKickOff()
    {
        // Kick-off also resets the home and away teams to the first two countries on every entry,
        // so AllCountries must return at least two.
        GM.instance.HomeCountry = GM.instance.Countries.AllCountries()[0].id;
        GM.instance.AwayCountry = GM.instance.Countries.AllCountries()[1].id;
        _singlePlayerHubScript.HideMenuAndExecuteAction(() =>
        {
            _kickOffScript.DisplayMenu();
        });
    }

    public void ShowLeague()
    {
        // PrepeareToShow runs on the league main screen before the hub starts hiding, so that
        // preparation has happened before the hide action displays the screen.
        _leagueMainScript.PrepeareToShow();
        _singlePlayerHubScript.HideMenuAndExecuteAction(() =>
        {
            _leagueMainScript.DisplayMenu();
        });
    }

    public void CloseSinglePlayerHub()
    {
        _singlePlayerHubScript.HideMenuAndExecuteAction(() =>
        {
            _rootMenuHandler.DisplayMenu();
        });
    }
    public void ShowCup()
    {
        // Same order as ShowLeague: prepare the cup main screen first, then hide the hub and
        // display it.
        _cupMainScript.PrepeareToShow();
        _singlePlayerHubScript.HideMenuAndExecuteAction(() =>
        {
            _cupMainScript.DisplayMenu();
        });
    }

    #region Kick Off

    public void StartKickOff()
    {
        // Starting a kick-off match records the analytics event and the first-match achievement
        // right away, before any screen animation.
        AnalyticsManager.instance.RegisterGameStart("StartSinglePlayerGame"); 
        AchievementService.FirstMatch();
        // The scene change is wrapped so it runs only from the kick-off screen's hide action, and
        // then only from inside NavigateAwayAndExecuteAction.
        Action loadSinglePlayer = () =>
        {
            _mainMenuScript.NavigateAwayAndExecuteAction(() =>
            {
                // Any open Photon connection is closed before the offline match. GameMode is set
                // before LoadSceneAsync so the value is already in GM.instance when the scene load
                // begins.
                if (PhotonNetwork.connected)
                {
                    PhotonNetwork.Disconnect();
                }
        
                GM.instance.GameMode = Globals.GameMode.SinglePlayer;
                SceneManager.LoadSceneAsync("SinglePlayerScene");
            });
        };
        // Stats is hidden immediately, while the kick-off screen is still hiding.
        Stats.Hide();
        _kickOffScript.HideMenuAndExecuteAction(loadSinglePlayer);
    }

    public void CloseKickOff()
    {
        _kickOffScript.HideMenuAndExecuteAction(() =>
        {
            _singlePlayerHubScript.DisplayMenu();
        });
    }

    public void KickOffSelectHomeTeam()
    {
        // The shared country screen is configured in three steps before it opens: Caller for the
        // way back, the current home team preselected, and a callback that stores the chosen id in
        // HomeCountry. Nothing is written to GM.instance until CloseCountrySelect invokes that
        // callback.
        _countrySelector.Caller = _kickOffScript;
        _countrySelector.PreselectCountryWithId(GM.instance.HomeCountry);
        _countrySelector.ActionToCallOnSelect = id =>
        {
            GM.instance.HomeCountry = id;
        };
        _kickOffScript.HideMenuAndExecuteAction(() =>
        {
            _countryScript.DisplayMenu();
        });
    }
    
    public void KickOffSelectAwayTeam()
    {
        _countrySelector.Caller = _kickOffScript;
        // Same setup as for the home team, but the preselection and the callback use AwayCountry.
        _countrySelector.PreselectCountryWithId(GM.instance.AwayCountry);
        _countrySelector.ActionToCallOnSelect = id =>
        {
            GM.instance.AwayCountry = id;
        };
        _kickOffScript.HideMenuAndExecuteAction(() =>
        {
            _countryScript.DisplayMenu();
        });
    }
    
    public void KickOffSelectAppearance()
    {
        _appearanceSelector.Caller = _kickOffScript;
        // The appearance callback receives the pitch id and then the ball id, and PreselectValues
        // takes them in the same order.
        _appearanceSelector.PreselectValues(GM.instance.PitchId, GM.instance.BallId);
        _appearanceSelector.ActionToCallOnSelect = (pitchId, ballId) =>
        {
            GM.instance.BallId = ballId;
            GM.instance.PitchId = pitchId;
        };
        _kickOffScript.HideMenuAndExecuteAction(() =>
        {
            _appearanceScript.DisplayMenu();
        });
    }

    public void CloseCountrySelect()
    {
        // Caller is copied to a local before it is cleared below, because the display action runs
        // later and would otherwise read null.
        var caller = _countrySelector.Caller;
        // When a callback is set, it receives SelectedId, so closing the screen commits the
        // current selection. The null-conditional call does nothing if no callback was set.
        _countrySelector.ActionToCallOnSelect?.Invoke(_countrySelector.SelectedId);
        // Clearing the callback and Caller means a later flow cannot write to an old target or
        // return to an old screen. Each opening method sets both again.
        _countrySelector.ActionToCallOnSelect = null;
        _countrySelector.Caller = null;
        _countryScript.HideMenuAndExecuteAction(() =>
        {
            caller.DisplayMenu();
        });
    }

    public void CloseAppearanceSelector()
    {
        var caller = _appearanceSelector.Caller;
        // Pitch and ball are passed in the order that the callbacks set by the opening methods
        // expect.
        _appearanceSelector.ActionToCallOnSelect?.Invoke(_appearanceSelector.SelectedPitchId, _appearanceSelector.SelectedBallId);
        _appearanceSelector.ActionToCallOnSelect = null;
        _appearanceSelector.Caller = null;
        _appearanceScript.HideMenuAndExecuteAction(() =>
        {
            caller.DisplayMenu();
        });
    }

    public void OpenStorePitch()
    {
        AnalyticsManager.instance.RegisterStoreOpen("PitchSelector");
        // The store is told to return to the appearance screen. OpenStoreBall does the same and
        // differs only in the analytics label.
        _storeScript.Caller = _appearanceScript;
        _storeScript.PrepareToShow();
        _appearanceScript.HideMenuAndExecuteAction(() =>
        {
            _storeScript.DisplayMenu();
        });
    }

    public void OpenStoreBall()
    {
        AnalyticsManager.instance.RegisterStoreOpen("BallSelector");
        _storeScript.Caller = _appearanceScript;
        _storeScript.PrepareToShow();
        _appearanceScript.HideMenuAndExecuteAction(() =>
        {
            _storeScript.DisplayMenu();
        });
    }

    private void StartSinglePlayerWithDifficulty(Globals.AIDifficulty difficulty)
    {
        // Sets AIDifficulty before LoadSinglePlayerScene, which then goes through
        // GotoModeAndScene.
        GM.instance.AIDifficulty = difficulty;
        LoadSinglePlayerScene();
    }

    #endregion

    #region League

    public void GoBackToSinglePlayerFromLeagueMain()
    {
        _leagueMainScript.HideMenuAndExecuteAction(() =>
        {
            _singlePlayerHubScript.DisplayMenu();
        });
    }
    
    public void ShowExistingLeague()
    {
        // League central is displayed here without a preparation call, unlike the paths that lead
        // into league main.
        _leagueMainScript.HideMenuAndExecuteAction(() =>
        {
            _leagueCentralScript.DisplayMenu();
        });
    }
    
    public void ShowNewLeague()
    {
        // Each new league starts with the first country as LeagueCountry, which is set before
        // PrepareForDisplay is called on the create screen.
        GM.instance.LeagueCountry = GM.instance.Countries.AllCountries()[0].id;
        _leagueCreateScript.PrepareForDisplay();
        _leagueMainScript.HideMenuAndExecuteAction(() =>
        {
            _leagueCreateScript.DisplayMenu();
        });
    }

    public void GoBackToLeagueMainFromCreate()
    {
        // Returning to league main from create or central calls PrepeareToShow first, so the
        // screen is prepared again before it is displayed.
        _leagueMainScript.PrepeareToShow();
        _leagueCreateScript.HideMenuAndExecuteAction(() =>
        {
            _leagueMainScript.DisplayMenu();
        });
    }

    public void ShowCountrySelectorForLeagueCreate()
    {
        // Caller is the create screen, so CloseCountrySelect returns there, and the choice is
        // written to LeagueCountry.
        _countrySelector.Caller = _leagueCreateScript;
        _countrySelector.PreselectCountryWithId(GM.instance.LeagueCountry);
        _countrySelector.ActionToCallOnSelect = id =>
        {
            GM.instance.LeagueCountry = id;
        };
        _leagueCreateScript.HideMenuAndExecuteAction(() =>
        {
            _countryScript.DisplayMenu();
        });
    }

    public void CreateNewLeague()
    {
        // CreateLeague is called before the create screen starts hiding, and league central is
        // displayed from the hide action.
        _leagueCreateScript.CreateLeague();
        _leagueCreateScript.HideMenuAndExecuteAction(() =>
        {
            _leagueCentralScript.DisplayMenu();
        });
    }

    public void ShowSelectAppearanceForLeagueCreate()
    {
        _appearanceSelector.Caller = _leagueCreateScript;
        _appearanceSelector.PreselectValues(GM.instance.PitchId, GM.instance.BallId);
        _appearanceSelector.ActionToCallOnSelect = (pitchId, ballId) =>
        {
            GM.instance.BallId = ballId;
            GM.instance.PitchId = pitchId;
        };
        _leagueCreateScript.HideMenuAndExecuteAction(() =>
        {
            _appearanceScript.DisplayMenu();
        });
    }

    public void GoBackToLeagueMainFromCentral()
    {
        _leagueMainScript.PrepeareToShow();
        _leagueCentralScript.HideMenuAndExecuteAction(() =>
        {
            _leagueMainScript.DisplayMenu();
        });
    }

    public void PlayLeagueGame()
    {
        AnalyticsManager.instance.RegisterGameStart("StartLeagueGame"); 
        // SetMatchParameters on league central runs before the scene change is queued, and
        // therefore before LoadSceneAsync.
        _leagueCentralScript.SetMatchParameters();
        AchievementService.FirstMatch();
        
        Action loadSinglePlayer = () =>
        {
            _mainMenuScript.NavigateAwayAndExecuteAction(() =>
            {
                if (PhotonNetwork.connected)
                {
                    PhotonNetwork.Disconnect();
                }

                // GameMode SinglePlayerLeague marks league play, while the scene loaded is the
                // same SinglePlayerScene that kick-off uses.
                GM.instance.GameMode = Globals.GameMode.SinglePlayerLeague;
                SceneManager.LoadSceneAsync("SinglePlayerScene");
            });
        };
        Stats.Hide();
        _leagueCentralScript.HideMenuAndExecuteAction(loadSinglePlayer);
    }

    public void ShowLeagueFixtures()
    {
        _leagueCentralScript.HideMenuAndExecuteAction(() =>
        {
            _leagueFixturesScript.DisplayMenu();
        });
    }

    public void ShowLeagueStandings()
    {
        _leagueCentralScript.HideMenuAndExecuteAction(() =>
        {
            _leagueStandingsScript.DisplayMenu();
        });
    }

    public void GoBackToLeagueCenralFromStandings()
    {
        _leagueStandingsScript.HideMenuAndExecuteAction(() =>
        {
            _leagueCentralScript.DisplayMenu();
        });
    }

    public void GoBackToLeagueCenralFromFixtures()
    {
        _leagueFixturesScript.HideMenuAndExecuteAction(() =>
        {
            _leagueCentralScript.DisplayMenu();
        });
    }

    #endregion
    #region Cup

    public void GoBackToSinglePlayerFromCupMain()
    {
        _cupMainScript.HideMenuAndExecuteAction(() =>
        {
            _singlePlayerHubScript.DisplayMenu();
        });
    }
    
    public void ShowExistingCup()
    {
        _cupMainScript.HideMenuAndExecuteAction(() =>
        {
            _cupCentralScript.DisplayMenu();
        });
    }
    
    public void ShowNewCup()
    {
        // As with leagues, CupCountry restarts at the first country each time a new cup is begun.
        GM.instance.CupCountry = GM.instance.Countries.AllCountries()[0].id;
        _cupCreateScript.PrepareForDisplay();
        _cupMainScript.HideMenuAndExecuteAction(() =>
        {
            _cupCreateScript.DisplayMenu();
        });
    }

    public void GoBackToCupMainFromCreate()
    {
        _cupMainScript.PrepeareToShow();
        _cupCreateScript.HideMenuAndExecuteAction(() =>
        {
            _cupMainScript.DisplayMenu();
        });
    }

    public void ShowCountrySelectorForCupCreate()
    {
        // Caller is the cup create screen, and the chosen id is written to CupCountry when the
        // country screen closes.
        _countrySelector.Caller = _cupCreateScript;
        _countrySelector.PreselectCountryWithId(GM.instance.CupCountry);
        _countrySelector.ActionToCallOnSelect = id =>
        {
            GM.instance.CupCountry = id;
        };
        _cupCreateScript.HideMenuAndExecuteAction(() =>
        {
            _countryScript.DisplayMenu();
        });
    }

    public void CreateNewCup()
    {
        // CreateCup is called before the create screen starts hiding, and cup central is displayed
        // from the hide action.
        _cupCreateScript.CreateCup();
        _cupCreateScript.HideMenuAndExecuteAction(() =>
        {
            _cupCentralScript.DisplayMenu();
        });
    }

    public void ShowSelectAppearanceForCupCreate()
    {
        _appearanceSelector.Caller = _cupCreateScript;
        _appearanceSelector.PreselectValues(GM.instance.PitchId, GM.instance.BallId);
        _appearanceSelector.ActionToCallOnSelect = (pitchId, ballId) =>
        {
            GM.instance.BallId = ballId;
            GM.instance.PitchId = pitchId;
        };
        _cupCreateScript.HideMenuAndExecuteAction(() =>
        {
            _appearanceScript.DisplayMenu();
        });
    }

    public void GoBackToCupMainFromCentral()
    {
        _cupMainScript.PrepeareToShow();
        _cupCentralScript.HideMenuAndExecuteAction(() =>
        {
            _cupMainScript.DisplayMenu();
        });
    }

    public void PlayCupGame()
    {
        AnalyticsManager.instance.RegisterGameStart("StartCupGame"); 
        // Cup games follow the PlayLeagueGame sequence, with cup central supplying the match
        // parameters and GameMode set to SinglePlayerCup.
        _cupCentralScript.SetMatchParameters();
        AchievementService.FirstMatch();

        Action loadSinglePlayer = () =>
        {
            _mainMenuScript.NavigateAwayAndExecuteAction(() =>
            {
                if (PhotonNetwork.connected)
                {
                    PhotonNetwork.Disconnect();
                }

                GM.instance.GameMode = Globals.GameMode.SinglePlayerCup;
                SceneManager.LoadSceneAsync("SinglePlayerScene");
            });
        };
        Stats.Hide();
        _cupCentralScript.HideMenuAndExecuteAction(loadSinglePlayer);
    }

    public void ShowCupRounds()
    {
        _cupCentralScript.HideMenuAndExecuteAction(() =>
        {
            _cupRoundsScript.DisplayMenu();
        });
    }

    public void GoBackToCupCentralFromRounds()
    {
        _cupRoundsScript.HideMenuAndExecuteAction(() =>
        {
            _cupCentralScript.DisplayMenu();
        });
    }

    #endregion

    #endregion

    #region Split Screen

    public void StartSplitScreen()
    {
        AnalyticsManager.instance.RegisterGameStart("StartSplitscreenGame"); 
        AchievementService.FirstMatch();
        // Split screen loads its own scene, SplitScreenScene, after the same Photon disconnect and
        // GameMode assignment as the single-player starts.
        Action loadSplitScreen = () =>
        {
            _mainMenuScript.NavigateAwayAndExecuteAction(() =>
            {
                if (PhotonNetwork.connected)
                {
                    PhotonNetwork.Disconnect();
                }
        
                GM.instance.GameMode = Globals.GameMode.SplitScreen;
                SceneManager.LoadSceneAsync("SplitScreenScene");
            });
        };
        Stats.Hide();
        _splitScreenScript.HideMenuAndExecuteAction(loadSplitScreen);
    }
    
    public void CloseSplitScreen()
    {
        _splitScreenScript.HideMenuAndExecuteAction(() =>
        {
            _rootMenuHandler.DisplayMenu();
        });
    }
    
    public void SplitScreenSelectHomeTeam()
    {
        // Split-screen team picks share HomeCountry and AwayCountry with kick-off, but Caller
        // points back to the split-screen screen.
        _countrySelector.Caller = _splitScreenScript;
        _countrySelector.PreselectCountryWithId(GM.instance.HomeCountry);
        _countrySelector.ActionToCallOnSelect = id =>
        {
            GM.instance.HomeCountry = id;
        };
        _splitScreenScript.HideMenuAndExecuteAction(() =>
        {
            _countryScript.DisplayMenu();
        });
    }
    
    public void SplitScreenSelectAwayTeam()
    {
        _countrySelector.Caller = _splitScreenScript;
        _countrySelector.PreselectCountryWithId(GM.instance.AwayCountry);
        _countrySelector.ActionToCallOnSelect = id =>
        {
            GM.instance.AwayCountry = id;
        };
        _splitScreenScript.HideMenuAndExecuteAction(() =>
        {
            _countryScript.DisplayMenu();
        });
    }
    
    public void ShowSelectAppearanceForSplitScreen()
    {
        _appearanceSelector.Caller = _splitScreenScript;
        _appearanceSelector.PreselectValues(GM.instance.PitchId, GM.instance.BallId);
        _appearanceSelector.ActionToCallOnSelect = (pitchId, ballId) =>
        {
            GM.instance.BallId = ballId;
            GM.instance.PitchId = pitchId;
        };
        _splitScreenScript.HideMenuAndExecuteAction(() =>
        {
            _appearanceScript.DisplayMenu();
        });
    }

    #endregion

    private void GotoModeAndScene(Globals.GameMode mode, string scene)
    {
        // The mode and scene are stored in fields and read inside the deferred action, whereas the
        // other start methods use constants inside their lambdas.
        _selectedScene = scene;
        _selectedGameMode = mode;
        AchievementService.FirstMatch();
        Action gotoMode = () =>
        {
            _mainMenuScript.NavigateAwayAndExecuteAction(() =>
            {
                GM.instance.GameMode = _selectedGameMode;
                SceneManager.LoadSceneAsync(_selectedScene);
            });
        };
        Stats.Hide();
        // This path hides the root menu and leaves any Photon connection as it is.
        _rootMenuHandler.HideMenuAndExecuteAction(gotoMode);
    }

    #region Multiplayer

    public void GoToMultiplayerCreate()
    {
        _rootMenuHandler.HideMenuAndExecuteAction(() =>
        {
            _multiplayerCreateScript.DisplayMenu();
        });
    }
    
    public void GoBackToModeSelectionFromMultiplayerCreate()
    {
        _multiplayerCreateScript.HideMenuAndExecuteAction(() =>
        {
            _rootMenuHandler.DisplayMenu();
        });
    }
    
    public void ShowCountrySelectorForMultiplayerCreate()
    {
        // Multiplayer keeps its own MultiplayerCountry, while PitchId and BallId are shared with
        // the other modes.
        _countrySelector.Caller = _multiplayerCreateScript;
        _countrySelector.PreselectCountryWithId(GM.instance.MultiplayerCountry);
        _countrySelector.ActionToCallOnSelect = id =>
        {
            GM.instance.MultiplayerCountry = id;
        };
        _multiplayerCreateScript.HideMenuAndExecuteAction(() =>
        {
            _countryScript.DisplayMenu();
        });
    }
    
    public void ShowSelectAppearanceForMultiplayer()
    {
        _appearanceSelector.Caller = _multiplayerCreateScript;
        _appearanceSelector.PreselectValues(GM.instance.PitchId, GM.instance.BallId);
        _appearanceSelector.ActionToCallOnSelect = (pitchId, ballId) =>
        {
            GM.instance.BallId = ballId;
            GM.instance.PitchId = pitchId;
        };
        _multiplayerCreateScript.HideMenuAndExecuteAction(() =>
        {
            _appearanceScript.DisplayMenu();
        });
    }
    
    public void StartMultiplayerMatch()
    {
        AnalyticsManager.instance.RegisterGameStart("StartMultiplayerGame"); 
        AchievementService.FirstMatch();
        // No Photon disconnect happens here, unlike the offline starts. The multiplayer screen
        // hides, then the view navigates away and MultiplayerScene loads with GameMode
        // Multiplayer.
        Action startMultiplayerMatch = () =>
        {
            _mainMenuScript.NavigateAwayAndExecuteAction(() =>
            {
                GM.instance.GameMode = Globals.GameMode.Multiplayer;
                SceneManager.LoadSceneAsync("MultiplayerScene");
            });
        };
        Stats.Hide();
        _multiplayerCreateScript.HideMenuAndExecuteAction(startMultiplayerMatch);
    }

    #endregion
    
    public void DisplayRewardedAd()
    {
        // Passes straight through to AdsManager.instance and changes no screen.
        AdsManager.instance.DisplayRewardedAd();
    }
}
