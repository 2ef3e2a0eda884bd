/*
 * Runs a two-player networked match from one scene-wide singleton. It tosses a coin to pick the
 * starting side, keeps the score, resets the ball, hands the ball between peers and ends or leaves
 * the match. Handoff state travels two ways: SwitchBallOwnership sends the ball's vectors by RPC
 * through the match maker's PhotonView, and BallSyncScript reads the nullable ShotBall fields when
 * ownership changes. A goal starts a chain of three iTween steps, from AnimateGoalImage to
 * ContinueGoalAnimation to CompleteGoalAnimation. A Hashtable carries the reset choice through
 * that chain, and the last step runs the game-over check. Awake finds scene objects by name, and
 * later methods rely on those references.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;
using SmartLocalization;
using UnityEngine.UI.Extensions;

public class MatchManagerMultiplayer : MonoBehaviour {
	/// <summary>
	/// The first Awake sets this, and any later copy destroys its own GameObject, so other scripts
	/// reach the match through this field.
	/// </summary>
	public static MatchManagerMultiplayer instance = null;
	/// <summary>
	/// The ball script checks this for null: while it is null, the owning client keeps the ball
	/// rolling at a minimum speed.
	/// </summary>
	public ConstantForce ActivePlayer;
	public Transform Ball;
	public Text RedScoreText;
	public Text BlueScoreText;
	public Text HomeName;
	public Text AwayName;
	public Image HomeFlag;
	public Image AwayFlag;
	public Text QualityText;

	public Image GoalScoredImage;
	public GameObject GoalScoredPanel;

	public float FadeOutDuration = 1f;

	/// <summary>
	/// Out of bounds compares this with "red_team"; any other value, including null, restarts play
	/// from red's reset position.
	/// </summary>
	public string BallLastTouchedBy;
	public Globals.GameState GameState;
	public Globals.GameState LastActiveTeam;

	public GameObject GameOverPanel;
	public Text GameOverText;

	public bool StartMatchOnAwake;

	public GameObject RedPlayerHighlight;
	public GameObject BluePlayerHighlight;

	/// <summary>
	/// IncreaseRedScore and IncreaseBlueScore raise these, and a match ends when either exactly
	/// equals GM.instance.GoalsToScore.
	/// </summary>
	int redScore;
	int blueScore;
	BoxCollider blueGoalCollider;
	BoxCollider redGoalCollider;

	GameObject coinCanvas;
	GameObject coinCamera;
	GameObject coin;
	PhotonView matchMakerPhotonView;
	PhotonView ballPhotonView;
	float timer;
	int ping;

	GameObject waitingForOpponentPanel;

	//  Ball transfer variables
	public Vector3? ShotBallPosition;
	/// <summary>
	/// Null means no pending handoff: BallSyncScript applies the stored state only when all three
	/// fields are set, then sets them back to null.
	/// </summary>
	public Vector3? ShotBallVelocity;
    public Quaternion? ShotBallRotation;

    /// <summary>
    /// Its radiusPecent is tweened from 200 to 0 to close the view before a restart or a quit.
    /// </summary>
    public CircleHole SceneFadeOutHole;

	void Awake()
	{
		//Check if instance already exists
		if (instance == null) {
			//if not, set instance to this
			instance = this;
			// Shows the speed before Start changes it; Start rewrites this label after it sets
			// timeScale to 2.
			QualityText.text = string.Format("Gamespeed: {0}X", Time.timeScale);
			// GameObject.Find returns null for a missing or inactive object, so each named object
			// must be active in the scene or the GetComponent call fails here.
			blueGoalCollider = GameObject.Find("BlueGoalTrigger").GetComponent<BoxCollider>();
			redGoalCollider = GameObject.Find("RedGoalTrigger").GetComponent<BoxCollider>();
			coinCanvas = GameObject.Find ("CoinCanvas");
			coinCamera = GameObject.Find ("3D Gui camera");
			coin = GameObject.Find ("50Cent");
			matchMakerPhotonView = GameObject.Find("MultiplayerMatchMaker").GetComponent<PhotonView>();
			// Ball must already be assigned in the inspector when Awake runs.
			ballPhotonView = Ball.gameObject.GetComponent<PhotonView>();
			waitingForOpponentPanel = GameObject.Find ("WaitingForOpponentPanel");
		}

		//If instance already exists and it's not this:
		else if (instance != this)
		{
			//Then destroy this. This enforces our singleton pattern, meaning there can only ever be one instance of a GameManager.
			Destroy(gameObject);
		}
	}

	void Start () {
		// Every match starts at double speed, and the speed buttons step up or down by 0.1 from
		// here.
		Time.timeScale = 2f;
		QualityText.text = string.Format("Gamespeed: {0}X", Time.timeScale);
		RedScoreText.text = "0";
		BlueScoreText.text = "0";
		// When this is false, play begins only when something calls StartCoinToss.
		if (StartMatchOnAwake) {
			StartCoinToss();
		}
	}

	public void StartCoinToss() {
		StartCoroutine(TossCoin());
	}

	/// <summary>
	/// Called after the coin toss with the starting side's reset position; only the ball's owner
	/// actually moves the ball.
	/// </summary>
	public void StartMatch(Vector3 ballStartPosition) {
		UpdateScoreText();
		ResetBallPosition(ballStartPosition);
		SoundManager.instance.PlayWhistleLong();
		SoundManager.instance.PlayCrowdChant();
	}

	public void IncreaseQuality() {
		QualitySettings.IncreaseLevel(true);
	}

	public void DecreaseQuality() {
		QualitySettings.DecreaseLevel(true);
	}

	public void ResetBallPosition(Vector3 newPosition) {
		Rigidbody ballRigidBody = Ball.gameObject.GetComponent<Rigidbody>();
		// Every client turns gravity on, but only the owner moves the ball; other clients get the
		// owner's state through BallSyncScript.
		ballRigidBody.useGravity = true;
		if (ballPhotonView.isMine ==  true) {
			ballRigidBody.velocity = Vector3.zero;
			ballRigidBody.angularVelocity = Vector3.zero;
			Ball.position = newPosition;
		}
	}

	public void SwitchBallOwnership() {
		// With the opponent gone there is no one to hand the ball to, so it stays in play here.
		if (PhotonNetwork.otherPlayers.Length == 0) {
			return;
		}
		// Both the sender and the receiver set isKinematic here. BallSyncScript clears it on the
		// client that gains ownership, and on the other client it copies the flag it receives.
		Rigidbody ballRigidBody = Ball.gameObject.GetComponent<Rigidbody>();
		if (ballPhotonView.isMine ==  true) {
			 // Take the ball information we just calculated and set it out via RPC
			matchMakerPhotonView.RPC("SetBallVectorsBeforeFreeze", PhotonTargets.Others, ballRigidBody.position, ballRigidBody.velocity, ballRigidBody.rotation);
			// Exactly one other player is in the room.
			ballPhotonView.TransferOwnership(PhotonNetwork.otherPlayers[0].ID);
		}
		// Local object is temporarily frozen in preparation to receiving new location from peer
		ballRigidBody.isKinematic = true;
	} 

	void EnableGoalTriggers()
	{
		redGoalCollider.enabled = true;
		blueGoalCollider.enabled = true;
	}

	public void ResetBallPosition() {
		// This overload always restarts play from red's reset position.
		ResetBallPosition(Globals.PlayerPositions.RedPlayerBallResetPosition);
	}

	/// <summary>
	/// With resetBall false the method only blows the whistle; the ball script's out-of-bounds RPC
	/// always passes true.
	/// </summary>
	public void HandleOutOfBounds(bool resetBall = true) {
		SoundManager.instance.PlayWhistleShort();
		
		if (resetBall) {
			if (BallLastTouchedBy == "red_team") {
				ResetBallPosition(Globals.PlayerPositions.BluePlayerBallResetPosition);
			}
			else {
				ResetBallPosition(Globals.PlayerPositions.RedPlayerBallResetPosition);
			}
		}
	}

	public void IncreaseRedScore(bool resetBall = true) {
		redScore++;

		// The master client plays red and gets the achievement for red goals; IncreaseBlueScore
		// uses the opposite test for the other client.
		if (PhotonNetwork.isMasterClient) {
			AchievementService.FirstGoal();
		}
		
		UpdateScoreText();
		
		// After red scores, blue restarts from its own reset position.
		AnimateGoalImage(Globals.PlayerPositions.BluePlayerBallResetPosition, resetBall);
	}
	
	
	public void IncreaseBlueScore(bool resetBall = true) {
		blueScore++;

		if (!PhotonNetwork.isMasterClient) {
			AchievementService.FirstGoal();
		}

		UpdateScoreText();
		
		AnimateGoalImage(Globals.PlayerPositions.RedPlayerBallResetPosition, resetBall);
	}

	/// <summary>
	/// The fade ignores timeScale, so it takes FadeOutDuration real seconds at any game speed;
	/// RestartCallback then runs.
	/// </summary>
	public void RestartMatch() {
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 200f,
			"to", 0f,
			"time", FadeOutDuration,
			"ignoretimescale", true,
			"onupdate",  (System.Action<object>)((val) =>
		{
			SceneFadeOutHole.radiusPecent = (float)val;
			SceneFadeOutHole.SetAllDirty();
		}), "oncomplete", "RestartCallback"));
	}

	public void RestartCallback() {
		if (PhotonNetwork.connected == true)
		{
			// When online, the restart goes out as an RPC to every client, including this one;
			// offline, only this scene reloads.
			matchMakerPhotonView.RPC("RestartLevel", PhotonTargets.All);
		}
		else
		{
			SceneManager.LoadScene(SceneManager.GetActiveScene().name);
		}
	}

	/// <summary>
	/// This disconnects first, so the fade and MatchQuitCallback run offline, and the callback
	/// shows an interstitial before it loads Menu.
	/// </summary>
	public void QuitMatch() {
		if (PhotonNetwork.connected == true)
		{
			PhotonNetwork.Disconnect();
		}
		SoundManager.instance.StopCrowdChant();
		waitingForOpponentPanel.SetActive(false);

		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 200f,
			"to", 0f,
			"time", FadeOutDuration,
			"ignoretimescale", true,
			"onupdate",  (System.Action<object>)((val) =>
		{
			SceneFadeOutHole.radiusPecent = (float)val;
			SceneFadeOutHole.SetAllDirty();
		}), "oncomplete", "MatchQuitCallback"));
	}

	public void MatchQuitCallback() {
		AdsManager.instance.DisplayInterstitial();
		//  Reload first level
		SceneManager.LoadScene("Menu");
	}

	public void IncreaseTimescale() {
		Time.timeScale += 0.1f;
		QualityText.text = string.Format("Gamespeed: {0}X", Time.timeScale);
	}

	public void DecreaseTimescale() {
		Time.timeScale -= 0.1f;
		// Only the lower end is clamped; repeated presses stop at 0.1 instead of reaching zero or
		// a negative scale.
		if (Time.timeScale < 0.1f) {
			Time.timeScale = 0.1f;
		}
		QualityText.text = string.Format("Gamespeed: {0}X", Time.timeScale);
	}

	public void HandleAttackTimeOver(Vector3 resetPosition) {
		// Sends the reset position through the match maker's PhotonView to all clients, this one
		// included.
		matchMakerPhotonView.RPC("PerformBallReset", PhotonTargets.All, resetPosition);
	}

	/// <summary>
	/// Red is checked first. For example, with GoalsToScore 3 and a 3–2 score, GameOverText gets
	/// the red-wins text with the home country, upper-cased, and the method returns true.
	/// </summary>
	bool PerformGameOverCheck() {
		bool leftTeamIsMasterClient = PhotonNetwork.isMasterClient;
		// The lookup keys come from the shown team names, for example a home label "Spain" looks
		// up "Country.Spain".
		string homeCountry = SmartLocalization.LanguageManager.Instance.GetTextValue("Country." + HomeName.text);
		string awayCountry = SmartLocalization.LanguageManager.Instance.GetTextValue("Country." + AwayName.text);

		if (redScore == GM.instance.GoalsToScore) {
			string translation = LanguageManager.Instance.GetTextValue("GameOver.RedTeamWins");
			GameOverText.text = string.Format(translation, homeCountry).ToUpper();
			return true;
		}
		else if (blueScore == GM.instance.GoalsToScore) {
			string translation = LanguageManager.Instance.GetTextValue("GameOver.BlueTeamWins");
			GameOverText.text = string.Format(translation, awayCountry).ToUpper();
			return true;
		}
		return false;
	}

	void UpdateScoreText() {
		RedScoreText.text = redScore.ToString();
		BlueScoreText.text = blueScore.ToString();
	}

	public void AnimateGoalImage(Vector3 resetBallPosition,  bool resetBall = true) {
		// The image starts 1000 units left of its current x and slides to x 0, keeping y and z.
		Vector3 localPositionIn = (new Vector3(GoalScoredImage.rectTransform.localPosition.x - 1000,GoalScoredImage.rectTransform.localPosition.y, GoalScoredImage.rectTransform.localPosition.z));
		Vector3 localPositionMid = (new Vector3(0, GoalScoredImage.rectTransform.localPosition.y, GoalScoredImage.rectTransform.localPosition.z));

		// iTween passes this table through oncompleteparams to ContinueGoalAnimation and then to
		// CompleteGoalAnimation, so the reset choice outlives both tweens.
		Hashtable methodParameters = new Hashtable();
		methodParameters.Add("resetBallPosition", resetBallPosition);
		methodParameters.Add("resetBall", resetBall);

		GoalScoredPanel.SetActive(true);
		GoalScoredImage.gameObject.SetActive(true);
		// The tween eases with easeOutBack over 2 seconds, and the onupdate lambda writes each
		// interpolated Vector3 into the image's local position.
		iTween.ValueTo(GoalScoredImage.gameObject,
		               iTween.Hash("from", localPositionIn,
		            "to", localPositionMid,
		            "easetype", iTween.EaseType.easeOutBack,
		            "time", 2,
		            "oncomplete", "ContinueGoalAnimation",
		            "oncompletetarget", gameObject,
		            "oncompleteparams", methodParameters,
		            "onupdate",
		            (System.Action<object>)(newVal => {
			GoalScoredImage.rectTransform.localPosition = (Vector3)newVal;
		})));
	}

	public void ContinueGoalAnimation(object methodParametersHash) {
		Vector3 localPositionMid = (new Vector3(GoalScoredImage.rectTransform.localPosition.x, GoalScoredImage.rectTransform.localPosition.y, GoalScoredImage.rectTransform.localPosition.z));
		// After a one-second delay the image slides from where the first tween left it, normally x
		// 0, to 1000 units right.
		Vector3 localPositionOut = (new Vector3(GoalScoredImage.rectTransform.localPosition.x + 1000,GoalScoredImage.rectTransform.localPosition.y, GoalScoredImage.rectTransform.localPosition.z));

		iTween.ValueTo(GoalScoredImage.gameObject,
		               iTween.Hash("from", localPositionMid,
		            "to", localPositionOut,
		            "easetype", iTween.EaseType.easeInOutBack,
		            "delay", 1,
		            "time", 2,
		            "oncomplete", "CompleteGoalAnimation",
		            "oncompletetarget", gameObject,
		            "oncompleteparams", methodParametersHash,
		            "onupdate",
		            (System.Action<object>)(newVal => {
			GoalScoredImage.rectTransform.localPosition = (Vector3)newVal;
		})));
	}

	public void CompleteGoalAnimation(object methodParametersHash) {
		Hashtable methodParameters = methodParametersHash as Hashtable;
		Vector3 resetBallPosition = (Vector3)methodParameters["resetBallPosition"];
		bool resetBall = (bool)methodParameters["resetBall"];
		GoalScoredPanel.SetActive(false);
		GoalScoredImage.gameObject.SetActive(false);
		// Putting the image back at the centre means the next goal's slide starts at x -1000.
		GoalScoredImage.rectTransform.localPosition = Vector3.zero;

		// A finished match stops here: the ball is deactivated instead of reset.
		if (PerformGameOverCheck()) {
			GameOverPanel.SetActive(true);
			SoundManager.instance.StopCrowdChant();
            // The match is registered from this device's side, its own goals first: the master
            // client holds red and the other client holds blue.
            if (PhotonNetwork.isMasterClient)
            {
                GM.instance.RegisterMatch(redScore, blueScore);
            }
            else
            {
                GM.instance.RegisterMatch(blueScore, redScore);
            }
			Ball.gameObject.SetActive (false);

		}
		else if (resetBall == true) {
			ResetBallPosition(resetBallPosition);
		}
	}

	public void TransmitSpringSound (float forceMagnitude) {
		// Sends the force magnitude to every client, this one included, so each one can play the
		// spring sound.
		matchMakerPhotonView.RPC("PlaySpringSoundOverNetwork", PhotonTargets.All, forceMagnitude);
	} 

	/// <summary>
	/// Spins the coin 20 degrees each frame for 4 seconds of scaled time, so at timeScale 2 the
	/// spin takes about 2 real seconds.
	/// </summary>
	IEnumerator TossCoin() {
		timer = 0f;
		SoundManager.instance.PlayCoinTossSound();
		while (timer < 4f)
		{
			timer += Time.deltaTime;
			coin.transform.Rotate(20, 0f, 0f);
			yield return null;
		}
		
		timer = 0f;
		// Random.Range with int bounds excludes the upper bound, so the draw is 1 or 2.
		int coinTossOutcome = Random.Range(1, 3); //1: red restart  2: blue restart
            
            // Online, only the master client sends its draw to all clients, so both peers use one
            // outcome and the other client's draw goes unused.
            if (PhotonNetwork.connected) {
                if (PhotonNetwork.isMasterClient) {
                    matchMakerPhotonView.RPC("SetCoinTossResult",  
                                             PhotonTargets.All, coinTossOutcome);
                }
            }
            else
            {
                Vector3 ballStartPosition = (coinTossOutcome == 1 ? Globals.PlayerPositions.RedPlayerBallResetPosition : Globals.PlayerPositions.BluePlayerBallResetPosition);
                // Turns the coin to a fixed face for the drawn side.
                coin.transform.localRotation = (coinTossOutcome == 1 ? Quaternion.Euler(0, 180f, 0f) : Quaternion.Euler(180f, 180f, 0f));
                SoundManager.instance.StopCoinTossSound();
                SoundManager.instance.PlayCoinDropSound();
                // The result stays on screen for 3 seconds of scaled time before the coin view is
                // hidden and play starts.
                yield return new WaitForSeconds(3);
                coinCanvas.SetActive(false);
                coinCamera.SetActive(false);
                StartMatch(ballStartPosition);
            }
	}
	
	/// <summary>
	/// Waits one ping, which is measured once and cached because zero means not yet read, then
	/// unfreezes the ball and applies the given state; a 120 ms ping waits 0.12 seconds.
	/// </summary>
	IEnumerator PauseBallMovement(Rigidbody ballRigidbody, Vector3 position, Vector3 velocity, Quaternion rotation) {
		if (ping == 0) {
			ping = PhotonNetwork.GetPing();
		}

		yield return new WaitForSeconds(ping / 1000f);
		ballRigidbody.isKinematic = false;
		ballRigidbody.position = position;
		ballRigidbody.velocity = velocity;
		ballRigidbody.rotation = rotation;
	}
}
