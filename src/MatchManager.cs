/*
 * Runs one match scene: it picks a random player formation, shows the two countries' codes and
 * flags, opens a circular reveal, spins a coin to choose which side gets the ball, then handles
 * goals, out-of-bounds plays, game over and the exits to the menu. Each goal passes through a
 * chain of tween callbacks. The score method updates the text and slides the goal banner in, its
 * completion starts a wait for a tap, the tap slides the banner out, and that completion checks
 * for game over or resets the ball. The red and blue scores are shared state, read by the score
 * labels, the game-over check, the saved league or cup results and the registered match. Scene
 * exits fade a second circle closed, and the tween's completion then calls the method it names.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

using SmartLocalization;

public class MatchManager : MonoBehaviour {

    public ConstantForce ActivePlayer;
    public Transform Ball;
    public Text RedScoreText;
    public Text BlueScoreText;
    public Image HomeImage;
    public Image AwayImage;
    public Text HomeName;
    public Text AwayName;
    public Text QualityText;
    public List<GameObject> PlayerFormations;
    public GameObject GoalScoredPanel;
    public Image GoalScoredImage;
    public Text SponsoredByText;
    public Text TapToContinueText;
	/// <summary>
	/// Compared only with "red_team" in HandleOutOfBounds; any other value, including null, gives
	/// the red side the restart.
	/// </summary>
	public string BallLastTouchedBy;
	public Globals.GameState GameState;
    public Globals.GameState LastActiveTeam;
    public GameObject GameOverPanel;
    public Text GameOverText;
    public GameObject GameOverLeaguePanel;
    public Text GameOverLeagueText;

    public bool StartMatchOnAwake;

    public GameObject RedPlayerHighlight;
    public GameObject BluePlayerHighlight;

    /// <summary>
    /// Goal counts for this match; each goal adds one, and PerformGameOverCheck ends the match when
    /// either equals GoalsToScore exactly.
    /// </summary>
    int redScore;
    int blueScore;

    /// <summary>
    /// Looked up by object name in Awake; EnableGoalTriggers switches both on.
    /// </summary>
    BoxCollider blueGoalCollider;
    BoxCollider redGoalCollider;

    //Coin Toss stuff
    GameObject coinCanvas;
    GameObject coinCamera;
    GameObject coin;
    /// <summary>
    /// Accumulates scaled frame time during the coin spin; TossCoin zeroes it before and after the
    /// spin.
    /// </summary>
    float timer;
    /// <summary>
    /// Captured in Start and restored after each goal, because the tap prompt's slide-in ends at
    /// whatever position the prompt holds when the slide starts.
    /// </summary>
    Vector3 TapToContinueTextInitialPosition;

    public MainMenuHandlers GameOverPanelHandler;
    public MainMenuHandlers WaitingForOponentPanelHandler;
    public MainMenuHandlers LeagueMatchFinishedPanelHandler;

    /// <summary>
    /// Set by the first MatchManager to wake; any later one destroys its own GameObject.
    /// </summary>
    public static MatchManager instance;

    // -------------------- Iris stuff

    public CircleHole SceneFadeInHole;
    /// <summary>
    /// SceneFadeInHole's radius is animated from 0 to 200 to reveal the scene, and this one from
    /// 200 to 0 to cover it before leaving.
    /// </summary>
    public CircleHole SceneFadeOutHole;
    public float FadeOutDuration = 1f;

    /// <summary>
    /// The one action waiting for the reveal to finish; a second call to OpenIrisAndExecuteAction
    /// before the first tween ends replaces it, so both completions would run the newer action.
    /// </summary>
    System.Action _action;

    /// <summary>
    /// Resolved in Start from the home and away ids held by GM; their country codes give the names,
    /// the flag sprite paths and the localization keys for the winner text.
    /// </summary>
    Country _home;
    Country _away;

    void Awake()
    {
        if (MatchManager.instance == null)
        {
            MatchManager.instance = this;
            
            // The text shows the time scale as it stands at wake-up; Start applies the saved game
            // speed and writes the text again.
            QualityText.text = string.Format("Gamespeed: {0}X", Time.timeScale);
            blueGoalCollider = GameObject.Find("BlueGoalTrigger").GetComponent<BoxCollider>();
            redGoalCollider = GameObject.Find("RedGoalTrigger").GetComponent<BoxCollider>();
            coinCanvas = GameObject.Find("CoinCanvas");
            coinCamera = GameObject.Find("3D Gui camera");
            coin = GameObject.Find("50Cent");

            // Only the instance that becomes the singleton calls SetFormation, so a duplicate adds
            // no second set of players.
            SetFormation();
        }
        else if (MatchManager.instance != this)
        {
            Destroy(this.gameObject);
        }
    }

    // Use this for initialization
    void Start () {

        TapToContinueTextInitialPosition = TapToContinueText.rectTransform.localPosition;

        // The saved speed becomes the engine's time scale, so physics and Time.deltaTime follow
        // it, while the tweens in this class pass ignoretimescale and run in real time.
        Time.timeScale = (float)GM.instance.Settings.GameSpeed;
        QualityText.text = string.Format("Gamespeed: {0}X", Time.timeScale);

        RedScoreText.text = "0";
        BlueScoreText.text = "0";

        _home = GM.instance.Countries.GetCountryWithId(GM.instance.HomeCountry);
        _away = GM.instance.Countries.GetCountryWithId(GM.instance.AwayCountry);

        HomeName.text = _home.countryCode;
        AwayName.text = _away.countryCode;

        // Flags load from Resources under "Flags/" plus the country code; a code XX loads
        // "Flags/XX".
        HomeImage.overrideSprite = Resources.Load<Sprite>(string.Format("Flags/{0}", _home.countryCode));
        AwayImage.overrideSprite = Resources.Load<Sprite>(string.Format("Flags/{0}", _away.countryCode));

        if (StartMatchOnAwake) {
            // The coin toss starts only once the reveal has fully opened, through the stored
            // action that OpenIrisAnimationComplete runs.
            OpenIrisAndExecuteAction(() => StartCoinToss());
        }

    }

    public void StartCoinToss()
    {
        StartCoroutine(TossCoin());
    }

    /// <summary>
    /// Called by TossCoin with the chosen side's start position; refreshes the score labels, places
    /// the ball, then plays the long whistle and the crowd chant.
    /// </summary>
    public void StartMatch(Vector3 ballStartPosition)
    {
		UpdateScoreText ();
        ResetBallPosition(ballStartPosition);
        SoundManager.instance.PlayWhistleLong();
		SoundManager.instance.PlayCrowdChant ();
    }


	public void IncreaseQuality()
	{
		// The true argument tells Unity to apply costly changes, such as anti-aliasing, at once.
		QualitySettings.IncreaseLevel (true);
	}

	public void DecreaseQuality()
	{
		QualitySettings.DecreaseLevel (true);
	}

    public void ResetBallPosition(Vector3 newPosition)
    {
        // Clearing velocity and spin stops leftover motion from the previous play.
        Rigidbody ballRigidBody = Ball.gameObject.GetComponent<Rigidbody>();
        ballRigidBody.velocity = Vector3.zero;
        ballRigidBody.angularVelocity = Vector3.zero;
            
        Ball.position = newPosition;
        // Gravity is switched on after the move, so the ball settles from its new position.
        Ball.gameObject.GetComponent<Rigidbody>().useGravity = true;
    }

    void EnableGoalTriggers()
    {
        redGoalCollider.enabled = true;
        blueGoalCollider.enabled = true;
    }

    /// <summary>
    /// This form always restarts from the red player's reset position.
    /// </summary>
    public void ResetBallPosition() {
        ResetBallPosition(Globals.PlayerPositions.RedPlayerBallResetPosition);        
    }

    public void HandleOutOfBounds(bool resetBall = true)
    {
        // The whistle always sounds, even when resetBall is false and the ball stays where it is.
        SoundManager.instance.PlayWhistleShort();

        if (resetBall)
        {
            // The side that did not touch the ball last gets it: a last touch by "red_team"
            // restarts from the blue position, and anything else restarts from the red position.
            if (BallLastTouchedBy == "red_team")
            {
                ResetBallPosition(Globals.PlayerPositions.BluePlayerBallResetPosition);
            }
            else
            {
                ResetBallPosition(Globals.PlayerPositions.RedPlayerBallResetPosition);
            }
        }

    }

	/// <summary>
	/// A red goal hands the restart to blue, so the banner gets the blue reset position; the ball
	/// moves there only after the banner finishes, and only if the match is not over.
	/// </summary>
	public void IncreaseRedScore(bool resetBall = true)
	{
		redScore++;

        // The first-goal achievement is reported only outside split screen and only for red's
        // goals.
        if (GM.instance.GameMode != Globals.GameMode.SplitScreen) { 
            AchievementService.FirstGoal();
        }


		UpdateScoreText ();
        AnimateGoalImage(Globals.PlayerPositions.BluePlayerBallResetPosition, resetBall);        
	}

	/// <summary>
	/// Works like IncreaseRedScore but reports no achievement; a blue goal hands the restart to
	/// red.
	/// </summary>
	public void IncreaseBlueScore(bool resetBall = true)
	{
		blueScore++;
		UpdateScoreText ();
        AnimateGoalImage(Globals.PlayerPositions.RedPlayerBallResetPosition, resetBall);
	}

    public void RestartMatch()
    {
        // The game-over panel hides first; its callback fades the cover circle from radius 200 to
        // 0 over FadeOutDuration seconds of real time, and iTween then calls ReloadScene by name
        // on this GameObject.
        GameOverPanelHandler.HideMenuAndExecuteAction(() =>
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", 200f, "to", 0f, "time", FadeOutDuration, "ignoretimescale", true,
                             "onupdate", (System.Action<object>)((val) =>
                             {
                                 SceneFadeOutHole.radiusPecent = (float) val;
                                 SceneFadeOutHole.SetAllDirty();
                             }),
                                      "oncomplete", "ReloadScene"
                            ));
        });
        
    }

    public void ReloadScene()
    {
        // Online, the restart goes as an RPC to every player, the sender included, through the
        // PhotonView on the MultiplayerMatchMaker object; offline, the active scene reloads by its
        // own name.
        if (PhotonNetwork.connected)
        {
            var multiplayerMatchMaker = GameObject.Find("MultiplayerMatchMaker").GetComponent<PhotonView>();        
            multiplayerMatchMaker.RPC("RestartLevel", PhotonTargets.All);
        }
        else
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
    }

    public void QuitMatch()
    {
        // The disconnect happens at once, before the panel hides and the fade runs.
        if(PhotonNetwork.connected)
        {
            PhotonNetwork.Disconnect();
        }
    
        GameOverPanelHandler.HideMenuAndExecuteAction(() =>
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", 200f, "to", 0f, "time", FadeOutDuration, "ignoretimescale", true,
                             "onupdate", (System.Action<object>)((val) =>
                             {
                                 SceneFadeOutHole.radiusPecent = (float)val;
                                 SceneFadeOutHole.SetAllDirty();
                             }),
                                      "oncomplete", "GoToMenu"
                            ));
        });        
    }

    public void GoToMenu()
    {
        // An interstitial is requested on every quit, and MenuScreen is set so the menu scene
        // opens on the main menu.
        AdsManager.instance.DisplayInterstitial();
        GM.instance.MenuScreen = Globals.MenuScreen.MainMenu;
        SceneManager.LoadScene("Menu");
    }

	public void IncreaseTimescale()
	{
		// There is no upper clamp here, unlike in DecreaseTimescale; each call adds 0.1.
		Time.timeScale += .1f;
		QualityText.text = string.Format ("Gamespeed: {0}X", Time.timeScale);
	}

	public void DecreaseTimescale()
	{
		// Clamped at 0.1: from 0.15 one step gives 0.05, which is raised to 0.1, so the scale
		// never reaches zero or goes negative.
		Time.timeScale -= .1f;

		if (Time.timeScale < .1f) {
			Time.timeScale = .1f;
		}

		QualityText.text = string.Format ("Gamespeed: {0}X", Time.timeScale);
	}

    /// <summary>
    /// Returns true once either score equals GoalsToScore, and writes the result text before
    /// returning. League and cup results go to GameOverLeagueText from the red side's view
    /// (victory, defeat or elimination). Every other mode names the winning country in
    /// GameOverText.
    /// </summary>
    bool PerformGameOverCheck()
    {

        if (GM.instance.GameMode == Globals.GameMode.SinglePlayerLeague)
        {
            if (redScore == GM.instance.GoalsToScore)
            {
                GameOverLeagueText.text = LanguageManager.Instance.GetTextValue("GameOver.Victory").ToUpper();
                return true;
            }
            else if (blueScore == GM.instance.GoalsToScore)
            {
                GameOverLeagueText.text = LanguageManager.Instance.GetTextValue("GameOver.Defeat").ToUpper();
                return true;
            }
        }

        // A league match with no winner yet also falls into the else branch below, whose checks
        // find no winner either, so the method returns false.
        if (GM.instance.GameMode == Globals.GameMode.SinglePlayerCup)
        {
            if (redScore == GM.instance.GoalsToScore)
            {
                GameOverLeagueText.text = LanguageManager.Instance.GetTextValue("GameOver.Victory").ToUpper();
                return true;
            }
            else if (blueScore == GM.instance.GoalsToScore)
            {
                GameOverLeagueText.text = LanguageManager.Instance.GetTextValue("GameOver.Elimination").ToUpper();
                return true;
            }
        }
        else
        {
            if (redScore == GM.instance.GoalsToScore)
            {
                // The localized format takes the country name as {0}; the name is looked up under
                // "Country." plus the code, and the whole text is upper-cased.
                string victoryFormat = LanguageManager.Instance.GetTextValue("GameOver.RedTeamWins");
                string teamName = LanguageManager.Instance.GetTextValue("Country." + _home.countryCode);
                string winnerText = string.Format(victoryFormat, teamName).ToUpper();

                GameOverText.text = winnerText;
                return true;
            }
            else if (blueScore == GM.instance.GoalsToScore)
            {
                string victoryFormat = LanguageManager.Instance.GetTextValue("GameOver.BlueTeamWins");
                string teamName = LanguageManager.Instance.GetTextValue("Country." + _away.countryCode);
                string winnerText = string.Format(victoryFormat, teamName).ToUpper();

                GameOverText.text = winnerText;
                return true;
            }
        }

        return false;
    }

	void UpdateScoreText()
	{
        if (PhotonNetwork.connected)
        {
            // Assumes a two-player room: index 0 is the one other player. If the opponent has
            // left, the list is empty and his name is left blank.
            var opponentName = PhotonNetwork.otherPlayers.Length > 0 ? PhotonNetwork.otherPlayers[0].name : "";

            // The master client's own name goes with the red score and the opponent's with the
            // blue; other clients see the opponent on the red label and themselves on the blue,
            // e.g. "name 2" and "1 opponent".
            if (PhotonNetwork.isMasterClient)
            {
                RedScoreText.text = string.Format("{0} {1}", PhotonNetwork.playerName, redScore.ToString());
                BlueScoreText.text = string.Format("{0} {1}", blueScore.ToString(), opponentName);
            }
            else
            {
                RedScoreText.text = string.Format("{0} {1}", opponentName, redScore.ToString());
                BlueScoreText.text = string.Format("{0} {1}", blueScore.ToString(), PhotonNetwork.playerName);
            }
        }
        else if(GM.instance.GameMode == Globals.GameMode.SinglePlayerLeague)
        {
            // When the league team is not the home country, the two labels swap, so with red 1 and
            // blue 3 the red label shows 3 and the blue label 1; the cup branch below does the
            // same with the cup team.
            RedScoreText.text = (GM.instance.LeagueCountry == GM.instance.HomeCountry) ? redScore.ToString() : blueScore.ToString();
            BlueScoreText.text = (GM.instance.LeagueCountry == GM.instance.HomeCountry) ? blueScore.ToString() : redScore.ToString(); ;
        }
        else if (GM.instance.GameMode == Globals.GameMode.SinglePlayerCup)
        {
            RedScoreText.text = (GM.instance.CupCountry == GM.instance.HomeCountry) ? redScore.ToString() : blueScore.ToString();
            BlueScoreText.text = (GM.instance.CupCountry == GM.instance.HomeCountry) ? blueScore.ToString() : redScore.ToString(); ;
        }
        else
        {
            RedScoreText.text = redScore.ToString();
            BlueScoreText.text = blueScore.ToString();
        }
	}

	public void AnimateGoalImage(Vector3 resetBallPosition, bool resetBall = true)
	{
        // The banner ad shows while the goal panel is up; CompleteGoalAnimation hides it again.
        AdsManager.instance.ShowBanner();

        GoalScoredPanel.SetActive(true);

        TapToContinueText.gameObject.SetActive(false);

        // The goal image slides in from 1000 units left of its current x to x 0; starting at 0, it
        // moves from -1000 to 0 in 0.75 seconds of real time with an overshooting ease.
        var startPosition = new Vector3(GoalScoredImage.rectTransform.localPosition.x - 1000f, GoalScoredImage.rectTransform.localPosition.y, GoalScoredImage.rectTransform.localPosition.z);
        var endPosition = new Vector3(0f, GoalScoredImage.rectTransform.localPosition.y, GoalScoredImage.rectTransform.localPosition.z);

        // Carries the restart position and flag through the tween callbacks until
        // CompleteGoalAnimation reads them by these keys.
        var methodParametersHash = iTween.Hash("resetBallPosition", resetBallPosition, "resetBall", resetBall);

        GoalScoredImage.gameObject.SetActive(true);
        // The completion calls StartWaitForBannerDismissClickCoroutine on this GameObject rather
        // than on the image, and passes the hash along.
        iTween.ValueTo(GoalScoredImage.gameObject, 
                       iTween.Hash("from", startPosition,
                                   "to", endPosition,
                                   "ignoretimescale", true,
                                   "easetype", iTween.EaseType.easeOutBack,
                                   "time", .75,
                                   "oncomplete", "StartWaitForBannerDismissClickCoroutine",
                                   "oncompletetarget", gameObject,
                                   "oncompleteparams", methodParametersHash,
                                   "onupdate", (System.Action<object>)((newVal) =>
                                   {
                                       GoalScoredImage.rectTransform.localPosition = (Vector3)newVal;
                                   })
                                   ));

        // With a banner loaded, the sponsored-by label slides in from 1000 units right to x 0,
        // starting one second after the goal image; otherwise the label is hidden.
        if (AdsManager.instance.IsBannerLoaded())
        {
            var startPos = new Vector3(SponsoredByText.rectTransform.localPosition.x + 1000f, SponsoredByText.rectTransform.localPosition.y, SponsoredByText.rectTransform.localPosition.z);
            var endPos = new Vector3(0f, SponsoredByText.rectTransform.localPosition.y, SponsoredByText.rectTransform.localPosition.z);

            SponsoredByText.gameObject.SetActive(true);
            SponsoredByText.rectTransform.localPosition = startPos;
            iTween.ValueTo(SponsoredByText.gameObject, 
                                iTween.Hash("from", startPos, 
                                            "to", endPos,
                                            "ignoretimescale", true,
                                            "easetype", iTween.EaseType.easeOutBack,
                                            "delay", 1,
                                            "time", .75,
                                            "onupdate", (System.Action<object>)((newVal) =>
                                            {
                                                SponsoredByText.rectTransform.localPosition = (Vector3) newVal;
                                            })
                                            ));
        }
        else
        {
            SponsoredByText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Runs after the tap: the goal image waits one second, then slides 1000 units right from where
    /// it stands, and its completion calls CompleteGoalAnimation with the same hash.
    /// </summary>
    public void ContinueGoalAnimation(object methodParametersHash)
    {
        var startPosition = new Vector3(GoalScoredImage.rectTransform.localPosition.x, GoalScoredImage.rectTransform.localPosition.y, GoalScoredImage.rectTransform.localPosition.z);
        var endPosition = new Vector3(GoalScoredImage.rectTransform.localPosition.x + 1000f, GoalScoredImage.rectTransform.localPosition.y, GoalScoredImage.rectTransform.localPosition.z);
           

        iTween.ValueTo(GoalScoredImage.gameObject, 
                                 iTween.Hash("from", startPosition, 
                                    "to", endPosition,
                                    "ignoretimescale", true,
                                    "easetype", iTween.EaseType.easeInOutBack,
                                    "delay", 1,
                                    "time", .75,
                                    "oncomplete", "CompleteGoalAnimation",
                                    "oncompletetarget", gameObject,
                                    "oncompleteparams", methodParametersHash,
                                    "onupdate", (System.Action<object>)((newVal) =>
                                    {
                                      GoalScoredImage.rectTransform.localPosition = (Vector3) newVal;
                                    })
                            ));

        // The sponsored label leaves at once, moving 1000 units left, while the goal image is
        // still in its one-second delay.
        if (AdsManager.instance.IsBannerLoaded())
        {
            var defaultPosition = new Vector3(SponsoredByText.rectTransform.localPosition.x, SponsoredByText.rectTransform.localPosition.y, SponsoredByText.rectTransform.localPosition.z);
            var outOfscreenPosition = new Vector3(SponsoredByText.rectTransform.localPosition.x - 1000f, SponsoredByText.rectTransform.localPosition.y, SponsoredByText.rectTransform.localPosition.z);
            SponsoredByText.enabled = true;

            iTween.ValueTo(SponsoredByText.gameObject, 
                                    iTween.Hash("from", defaultPosition, 
                                                "to", outOfscreenPosition,
                                                "ignoretimescale", true,
                                                "easetype", iTween.EaseType.easeInOutBack,
                                                "time", .75,
                                                "onupdate", (System.Action<object>)((newVal) =>
                                                {
                                                    SponsoredByText.rectTransform.localPosition = (Vector3) newVal;
                                                })
                                                ));
        }
    }


    /// <summary>
    /// Undoes the goal screen by hiding and recentring the image, restoring the tap prompt position
    /// and hiding the panel and banner, then either ends the match or resumes play.
    /// </summary>
    public void CompleteGoalAnimation(object methodParametersHash)
    {

        // Expects the Hashtable built in AnimateGoalImage; the casts need both keys to be present.
        var methodParams = methodParametersHash as Hashtable;
        Vector3 resetBallPosition = (Vector3) methodParams["resetBallPosition"];
        bool resetBall = (bool) methodParams["resetBall"];

        GoalScoredImage.gameObject.SetActive(false);
        GoalScoredImage.rectTransform.localPosition = Vector3.zero;
        TapToContinueText.rectTransform.localPosition = TapToContinueTextInitialPosition;
        GoalScoredPanel.SetActive(false);

        if (AdsManager.instance.IsBannerLoaded())
        {
            SponsoredByText.gameObject.SetActive(false);
            // The label goes back to x 0 because AnimateGoalImage starts its slide 1000 units
            // right of the current position, so after an exit at -1000 it would otherwise start at
            // 0.
            SponsoredByText.rectTransform.localPosition = new Vector3(0f, SponsoredByText.rectTransform.localPosition.y, SponsoredByText.rectTransform.localPosition.z);
        }

        AdsManager.instance.HideBanner();

        // On game over, league and cup modes first store the user's result and simulate the rest
        // of the round, then show the finished panel; other modes show the game-over panel. Every
        // mode then registers the final score, stops the chant and hides the ball.
        if (PerformGameOverCheck())
        {
            if (GM.instance.GameMode == Globals.GameMode.SinglePlayerLeague)
            {
                SimulateMatchesFromCurrentRound();
                LeagueMatchFinishedPanelHandler.DisplayMenu(null);
            }
            else if (GM.instance.GameMode == Globals.GameMode.SinglePlayerCup)
            {
                SimulateMatchesFromCurrentRoundCup();
                LeagueMatchFinishedPanelHandler.DisplayMenu(null);
            }
            else
            {
                GameOverPanelHandler.DisplayMenu(null);
            }        

            GM.instance.RegisterMatch(redScore, blueScore);

            SoundManager.instance.StopCrowdChant();
            Ball.gameObject.SetActive(false);
        }
        else if (resetBall)
        {
            // With no game over, the ball moves to the conceding side only when the goal was
            // counted with resetBall true; otherwise it stays where it is.
            ResetBallPosition(resetBallPosition);
        }
    }

    void StartWaitForBannerDismissClickCoroutine(object methodParametersHash)
    {
        // The tap wait starts at once, while the prompt drops 1000 units from above to its current
        // position after a two-second delay, so a tap during that delay already continues the
        // animation.
        StartCoroutine(WaitForBannerDismissClick(methodParametersHash));

        var startPos = new Vector3(TapToContinueText.rectTransform.localPosition.x, TapToContinueText.rectTransform.localPosition.y + 1000f, TapToContinueText.rectTransform.localPosition.z);
        var endPos = new Vector3(TapToContinueText.rectTransform.localPosition.x, TapToContinueText.rectTransform.localPosition.y, TapToContinueText.rectTransform.localPosition.z);

        TapToContinueText.gameObject.SetActive(true);
        TapToContinueText.rectTransform.localPosition = startPos;
        iTween.ValueTo(TapToContinueText.gameObject, 
                                iTween.Hash("from", startPos, 
                                            "to", endPos,
                                            "ignoretimescale", true,
                                            "delay", 2,
                                            "easetype", iTween.EaseType.easeOutBack,
                                            "time", .75,
                                            "onupdate", (System.Action<object>)((newVal) =>
                                            {
                                                TapToContinueText.rectTransform.localPosition = (Vector3) newVal;
                                            })
                                            ));
    }

    IEnumerator WaitForBannerDismissClick(object methodParametersHash)
    {
        // Devices that support touch wait for a new touch, once any finger still down is lifted;
        // other devices wait for a left mouse button release. If neither is true, the wait ends at once.
        if (Input.touchSupported)
        {
            while (Input.touchCount > 0) yield return 0;
            while (Input.touchCount == 0) yield return 0;
        }
        else if (Input.mousePresent)
        {
            while (!Input.GetMouseButtonUp(0)) yield return 0;
        }

        // Hides the prompt; CompleteGoalAnimation later restores its position.
        TapToContinueText.gameObject.SetActive(false);

        ContinueGoalAnimation(methodParametersHash);
    }

    /// <summary>
    /// Spins the coin 20 degrees about x each frame until four seconds of scaled time pass, so a
    /// higher game speed shortens the spin.
    /// </summary>
    IEnumerator TossCoin()
    {
        timer = 0;

        SoundManager.instance.PlayCoinTossSound();

        while (timer < 4)
        {
            timer += Time.deltaTime;
            coin.transform.Rotate(20f, 0f, 0f);
            yield return 0;
        }
        timer = 0;

        var coinTossOutcome = UnityEngine.Random.Range(1, 3); //// Get Random number between 1 and 2

        // Online, only the master client's roll is used, sent to all players with
        // SetCoinTossResult; other clients discard their own roll, and in either case nothing
        // further runs here after the spin.
        if (PhotonNetwork.connected)
        {
            if (PhotonNetwork.isMasterClient)
            {
                var multiplayerMatchMaker = GameObject.Find("MultiplayerMatchMaker").GetComponent<PhotonView>();
                multiplayerMatchMaker.RPC("SetCoinTossResult", PhotonTargets.All, coinTossOutcome);
            }
        }
        else
        {
            Vector3 ballStartPosition;

            // Outcome 1 gives red the ball and shows one face of the coin; outcome 2 gives blue
            // the ball and turns the coin 180 degrees about x.
            if (coinTossOutcome == 1)
            {
                ballStartPosition = Globals.PlayerPositions.RedPlayerBallResetPosition;
                coin.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
            }
            else
            {
                ballStartPosition = Globals.PlayerPositions.BluePlayerBallResetPosition;
                coin.transform.localRotation = Quaternion.Euler(180f, 180f, 0f);
            }

            SoundManager.instance.StopCoinTossSound();
            SoundManager.instance.PlayCoinDropSound();

            // The three-second pause uses scaled time and keeps the dropped coin visible before
            // the coin canvas and its camera are switched off.
            yield return new WaitForSeconds(3f);

            coinCanvas.SetActive(false);
            coinCamera.SetActive(false);

            StartMatch(ballStartPosition);
        }
    }

    /// <summary>
    /// Picks the menu screen to return to by mode (league central, cup central, or single player
    /// otherwise), then fades out and loads the menu through GoToMenuEndMatch.
    /// </summary>
    public void GoBackToLeagueCentral()
    {
        if (GM.instance.GameMode == Globals.GameMode.SinglePlayerLeague)
        {
            GM.instance.MenuScreen = Globals.MenuScreen.SinglePlayerLeagueCentral;
        }
        else if (GM.instance.GameMode == Globals.GameMode.SinglePlayerCup)
        {
            GM.instance.MenuScreen = Globals.MenuScreen.SinglePlayerCupCentral;
        }
        else
        {
            GM.instance.MenuScreen = Globals.MenuScreen.SinglePlayer;
        }

        LeagueMatchFinishedPanelHandler.HideMenuAndExecuteAction(() =>
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", 200f, "to", 0f, "time", FadeOutDuration, "ignoretimescale", true,
                             "onupdate", (System.Action<object>)((val) =>
                             {
                                 SceneFadeOutHole.radiusPecent = (float)val;
                                 SceneFadeOutHole.SetAllDirty();
                             }),
                                      "oncomplete", "GoToMenuEndMatch"
                            ));
        });
    }

    public void GoToMenuEndMatch()
    {
        //Randomly play interstitial
        if(UnityEngine.Random.Range(0, 10) >= 5)
        {
            // Range(0, 10) yields 0 to 9, so values 5 to 9 show the interstitial, about half the
            // time.
            AdsManager.instance.DisplayInterstitial();
        }

        SceneManager.LoadScene("Menu");
    }

    // -------------------- Iris stuff
    
    public void OpenIrisAndExecuteAction(System.Action action)
    {
        _action = action;

        // The reveal grows from 0 to 200 in one second of real time with a quartic ease-in, then
        // iTween calls OpenIrisAnimationComplete by name on this GameObject.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 200f, "time", 1f, "ignoretimescale", true, "oncomplete", "OpenIrisAnimationComplete", "easetype", iTween.EaseType.easeInQuart,
                    
                         "onupdate", (System.Action<object>)((val) =>
                         {
                             SceneFadeInHole.radiusPecent = (float)val;
                             SceneFadeInHole.SetAllDirty();
                         })
    
                        ));
    }

    void OpenIrisAnimationComplete()
    {
        // A null action is skipped, so the reveal can run with nothing after it.
        if (_action != null)
        {
            _action();
        }
    }

    /// <summary>
    /// Records the user's league result, simulates the rest of the first unfinished round and
    /// saves; it returns without changes when there is no saved league, no unfinished round or no
    /// fixture for the user's team.
    /// </summary>
    void SimulateMatchesFromCurrentRound()
    {
        var league = SaveManager.GetSavedLeague();
        if (league == null)
        {
            return;
        }

        var currentRound = league.Rounds.Where(r => !r.IsFinished).FirstOrDefault();

        if (currentRound == null)
        {
            return;
        }

        var usersFixture = currentRound.Fixtures.Where(f => f.HomeTeamId == league.UserTeamId || f.AwayTeamId == league.UserTeamId).FirstOrDefault();

        if (usersFixture == null)
        {
            return;
        }

        // The user always plays as red, so red's score goes to whichever side of the fixture is
        // the user's team; with the user away, red 3 and blue 1 give home 1, away 3.
        usersFixture.HomeScore = usersFixture.HomeTeamId == league.UserTeamId ? redScore : blueScore;
        usersFixture.AwayScore = usersFixture.AwayTeamId == league.UserTeamId ? redScore : blueScore;
        usersFixture.MatchFinished = true;

        foreach (LeagueFixture fixture in currentRound.Fixtures)
        {
            if (fixture == usersFixture)
            {
                continue;
            }

            // Every other fixture of the round gets a simulated result, with GoalsToScore passed
            // in.
            MatchResult result = MatchSimulator.SimulateMatch(fixture.HomeTeamId, fixture.AwayTeamId, GM.instance.GoalsToScore, true);
            fixture.HomeScore = result.HomeScore;
            fixture.AwayScore = result.AwayScore;
            fixture.MatchFinished = true;
        }

        SaveManager.SaveLeague(league);

        // The table is computed only after the last round, and a league win is registered when the
        // user's team tops it.
        if (league.Rounds.IndexOf(currentRound) == (league.Rounds.Count - 1))
        {
            List<LeagueStanding> standings = league.CalculateStandings();

            if (standings[0].TeamId == league.UserTeamId)
            {
                GM.instance.RegisterLeagueWin();
            }
        }
    }

    /// <summary>
    /// Cup counterpart of the league method: records the user's match, simulates the round and
    /// moves winners on, and when the user lost, simulates every later round too. It saves once at
    /// the end and has the same early returns.
    /// </summary>
    void SimulateMatchesFromCurrentRoundCup()
    {
        var cup = SaveManager.GetSavedCup();
        if (cup == null)
        {
            return;
        }

        CupRound currentRound = cup.Rounds.Where(r => !r.IsFinished).FirstOrDefault();
        // Keeps the round the user just played, because currentRound is reassigned while later
        // rounds are simulated.
        CupRound firstUnplayedRound = currentRound;

        if (currentRound == null)
        {
            return;
        }

        var usersFixture = currentRound.Fixtures.Where(f => f.HomeTeamId == cup.UserTeamId || f.AwayTeamId == cup.UserTeamId).FirstOrDefault();

        if (usersFixture == null)
        {
            return;
        }

        // True when blue outscored red, which is when the user lost and left the cup. The branch
        // below that simulates the rest of the cup depends on this meaning.
        bool userEliminated = redScore < blueScore;

        usersFixture.HomeScore = usersFixture.HomeTeamId == cup.UserTeamId ? redScore : blueScore;
        usersFixture.AwayScore = usersFixture.AwayTeamId == cup.UserTeamId ? redScore : blueScore;
        usersFixture.MatchFinished = true;

        foreach (CupFixture fixture in currentRound.Fixtures)
        {
            if (fixture == usersFixture)
            {
                continue;
            }

            MatchResult result = MatchSimulator.SimulateMatch(fixture.HomeTeamId, fixture.AwayTeamId, GM.instance.GoalsToScore, false);
            fixture.HomeScore = result.HomeScore;
            fixture.AwayScore = result.AwayScore;
            fixture.MatchFinished = true;
        }

        int roundIndex = cup.Rounds.IndexOf(currentRound);

        // Put winners into next round
        if (roundIndex < (cup.Rounds.Count - 1))
        {
            // Winners pair up by position: next-round fixture i takes the winners of fixtures 2i
            // and 2i+1, so with 8 fixtures, next fixture 2 gets the winners of fixtures 4 and 5.
            for (int i = 0; i < currentRound.Fixtures.Count / 2; i++)
            {
                int homeFixtureIdx = i * 2;
                int awayFixtureIdx = (i * 2) + 1;

                CupFixture nextFixture = cup.Rounds[roundIndex + 1].Fixtures[i];
                nextFixture.HomeTeamId = currentRound.Fixtures[homeFixtureIdx].WinningTeam();
                nextFixture.AwayTeamId = currentRound.Fixtures[awayFixtureIdx].WinningTeam();
            }
        }

        // If user was eliminated, simulate the rest of the cup
        if (userEliminated)
        {
            // Each later round is simulated in turn and feeds its winners into the round after it,
            // through to the final.
            roundIndex++;
            while(roundIndex < cup.Rounds.Count)
            {
                currentRound = cup.Rounds[roundIndex];

                foreach (var fixture in currentRound.Fixtures)
                {
                    MatchResult result = MatchSimulator.SimulateMatch(fixture.HomeTeamId, fixture.AwayTeamId, GM.instance.GoalsToScore, false);
                    fixture.HomeScore = result.HomeScore;
                    fixture.AwayScore = result.AwayScore;
                    fixture.MatchFinished = true;
                }

                int nextRoundIndex = roundIndex + 1;

                if (nextRoundIndex < cup.Rounds.Count)
                {
                    for (int i = 0; i < currentRound.Fixtures.Count / 2; i++)
                    {
                        int homeFixtureIdx = i * 2;
                        int awayFixtureIdx = (i * 2) + 1;

                        CupFixture nextFixture = cup.Rounds[nextRoundIndex].Fixtures[i];
                        nextFixture.HomeTeamId = currentRound.Fixtures[homeFixtureIdx].WinningTeam();
                        nextFixture.AwayTeamId = currentRound.Fixtures[awayFixtureIdx].WinningTeam();
                    }
                }

                roundIndex = nextRoundIndex;
            }
        }
        else //User won the match
        {
            // Tally up win if this is the final
            if(cup.Rounds.IndexOf(firstUnplayedRound) == (cup.Rounds.Count - 1))
            {
                GM.instance.RegisterCupWin();
            }
        }

        SaveManager.SaveCup(cup);
    }

    /// <summary>
    /// Picks one prefab at random and instantiates it at the origin; Range's upper bound is
    /// exclusive, so any index from 0 to Count-1 can come up, and the list needs at least one
    /// entry.
    /// </summary>
    void SetFormation()
    {
        var formation = PlayerFormations[Random.Range(0, PlayerFormations.Count)];
        Instantiate(formation, Vector3.zero, Quaternion.identity);
    }
}
