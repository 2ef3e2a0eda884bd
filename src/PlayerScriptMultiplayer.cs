/*
 * Links one player piece to the networked ball. Unity trigger callbacks time how long the ball
 * stays in this player's trigger: after half a second the player becomes the match's active one,
 * and after a second and a half the master client hands ball ownership to this player's owner.
 * Leaving the trigger undoes the activation and stops the possession countdown, and switches
 * ownership for a fast shot aimed at the opponent goal. Shared match state lives on
 * MatchManagerMultiplayer.instance, and the ConstantForce is streamed through
 * OnPhotonSerializeView and smoothed in Update.
 */
using System.Collections;
using Globals;
using VALBEZA.Utils;
using UnityEngine;
using UnityEngine.UI;
public class PlayerScriptMultiplayer : Photon.MonoBehaviour
{
  /// <summary>
  /// The ConstantForce on this object; it is what gets registered as the match's active player and
  /// what is streamed to other clients.
  /// </summary>
  ConstantForce activePlayer;
  bool isBallTouched;
  float activationTimer;
  float ballSwitchTimer;
  bool activationPerformed;
  bool ballOwnerSwitchPerformed;
  CapsuleCollider bodyColider;
  /// <summary>
  /// Latest force received from the owning client; remote copies ease toward it in Update.
  /// </summary>
  Vector3 correctSpringForce;
  ITouchResetable resetableController;
  /// <summary>
  /// Seconds elapsed in the current possession countdown; zeroed when the countdown finishes or
  /// when the ball leaves the trigger.
  /// </summary>
  float timer;
  Coroutine timerCoroutine;
  void Start()
  {
    activePlayer = GetComponent<ConstantForce>();
    bodyColider = GetComponent<CapsuleCollider>();
  }
  void Update()
  {
    if (!photonView.isMine && activePlayer != null)
    {
      // The lerp factor is ten times the frame time, so at 0.016 s per frame each frame closes 16%
      // of the remaining gap, smoothing the jumps between network updates.
      activePlayer.force = Vector3.Lerp(activePlayer.force, correctSpringForce, Time.deltaTime * 10);
    }
  }
  void OnTriggerEnter(Collider other)
  {
    if (other.tag == "Ball")
    {
      isBallTouched = false;
      // A fresh contact restarts both delays from zero, so each entry can activate and transfer
      // once.
      ResetCountersAndFlags();
    }
  }
  void OnTriggerStay(Collider other)
  {
    if (other.tag == "Ball")
    {
      if (!ballOwnerSwitchPerformed)
      {
        ballSwitchTimer += Time.deltaTime;
        // Once 1.5 s of continuous contact has passed, the flag keeps this block from running
        // again until the counters are reset on the next entry or exit.
        if (ballSwitchTimer > 1.5f)
        {
          ballOwnerSwitchPerformed = true;
          PhotonView ballPhotonView = other.gameObject.GetComponent<PhotonView>();
          var ownerId = ballPhotonView.ownerId;
          // Only the master client transfers, and only when the ball's current owner differs from
          // this player's owner.
          if (PhotonNetwork.isMasterClient && ownerId != photonView.ownerId)
          {
            ballPhotonView.TransferOwnership(photonView.ownerId);
          }
        }
      }

      if (!activationPerformed)
      {
        activationTimer += Time.deltaTime;

        // After 0.5 s of contact this player becomes the active one, which always happens before
        // the 1.5 s ownership step.
        if (activationTimer >= 0.5f)
        {
          activationPerformed = true;
          MatchManagerMultiplayer.instance.ActivePlayer = activePlayer;
          // The body capsule stays disabled until OnTriggerExit turns it back on when the ball
          // leaves.
          bodyColider.enabled = false;
          if (gameObject.tag == "red_team")
          {

            MatchManagerMultiplayer.instance.GameState = GameState.RedActive;
            MatchManagerMultiplayer.instance.LastActiveTeam = GameState.RedActive;
            // The controller is looked up lazily on the first activation by searching the scene
            // for an object named Controller.
            if (resetableController == null)
            {
              SetControllerObject();
            }
            resetableController.ResetRedTouchStartPosition();
            SetRedPlayerHighlight();
          }
          else if (gameObject.tag == "blue_team")
          {

            MatchManagerMultiplayer.instance.GameState = GameState.BlueActive;
            MatchManagerMultiplayer.instance.LastActiveTeam = GameState.BlueActive;
            if (resetableController == null)
            {
              SetControllerObject();
            }
            resetableController.ResetBlueTouchStartPosition();
            SetBluePlayerHighlight();
          }
        }
      }
    }
  }
  private void SetBluePlayerHighlight()
  {
    if (MatchManagerMultiplayer.instance.BluePlayerHighlight != null)
    {
      // Moves the shared highlight under this player on the horizontal plane while keeping the
      // highlight's own height.
      MatchManagerMultiplayer.instance.BluePlayerHighlight.transform.position = new Vector3(gameObject.transform.position.x, MatchManagerMultiplayer.instance.BluePlayerHighlight.transform.position.y, gameObject.transform.position.z);
      MatchManagerMultiplayer.instance.BluePlayerHighlight.SetActive(true);
      // The handle is kept so OnTriggerExit can stop this countdown early.
      timerCoroutine = StartCoroutine(StartPossessionTimer());
    }
  }
  private void SetRedPlayerHighlight()
  {
    if (MatchManagerMultiplayer.instance.RedPlayerHighlight != null)
    {
      MatchManagerMultiplayer.instance.RedPlayerHighlight.transform.position = new Vector3(gameObject.transform.position.x, MatchManagerMultiplayer.instance.RedPlayerHighlight.transform.position.y, gameObject.transform.position.z);
      MatchManagerMultiplayer.instance.RedPlayerHighlight.SetActive(true);
      timerCoroutine = StartCoroutine(StartPossessionTimer());
    }
  }
  void OnTriggerExit(Collider other)
  {
    // Cleared for any collider leaving, not only the ball.
    isBallTouched = false;
    if (other.tag == "Ball")
    {
      bodyColider.enabled = true;
      // Highlights are hidden and the countdown stopped only when both highlight objects exist;
      // the timer is zeroed so the next possession starts at full time.
      if (MatchManagerMultiplayer.instance.RedPlayerHighlight != null && MatchManagerMultiplayer.instance.BluePlayerHighlight != null)
      {
        MatchManagerMultiplayer.instance.RedPlayerHighlight.SetActive(false);
        MatchManagerMultiplayer.instance.BluePlayerHighlight.SetActive(false);
        if (timerCoroutine != null)
        {
          timer = 0;
          StopCoroutine(timerCoroutine);
        }
      }
      MatchManagerMultiplayer.instance.GameState = GameState.BallInMotion;
      if (MatchManagerMultiplayer.instance.ActivePlayer != null)
      {
        Rigidbody ballRigidbody = other.gameObject.GetComponent<Rigidbody>();

        // A squared speed above 100 means faster than 10 units per second; only such shots that
        // are also aimed at the opponent goal switch ownership.
        if (ballRigidbody.velocity.sqrMagnitude > 100f &&
            IsOponentGoalTargeted(ballRigidbody.position, ballRigidbody.velocity))
        {
          MatchManagerMultiplayer.instance.SwitchBallOwnership();
        }
        // The released player's force is zeroed before the active slot is cleared, so it stops
        // pushing once the ball is gone.
        MatchManagerMultiplayer.instance.ActivePlayer.force = Vector3.zero;
        MatchManagerMultiplayer.instance.ActivePlayer = null;
      }
      ResetCountersAndFlags();
    }
  }
  void OnCollisionEnter(Collision collision)
  {
    if (collision.gameObject.tag == "Ball")
    {
      // Records the team tag of whichever player last physically hit the ball.
      MatchManagerMultiplayer.instance.BallLastTouchedBy = gameObject.tag;
      if (GM.instance.GameMode == GameMode.FriendlyMode &&
          !isBallTouched &&
          gameObject.tag == "blue_team" &&
          MatchManagerMultiplayer.instance.LastActiveTeam == GameState.BlueActive
      )
      {
        Rigidbody ballRb = collision.gameObject.GetComponent<Rigidbody>();
        // Normalizing keeps the direction but sets the speed to 1, e.g. (3, 0, 4) becomes (0.6, 0,
        // 0.8); isBallTouched limits this to the first hit since the flag was last cleared by a
        // trigger entry or exit.
        ballRb.velocity = ballRb.velocity.normalized;
        isBallTouched = true;
      }
    }
  }
  void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
  {
    if (stream.isWriting)
    {
      // The owner writes its force only when the ConstantForce was found; other clients read it
      // into correctSpringForce.
      if (activePlayer != null)
      {
        stream.SendNext(activePlayer.force);
      }
    }
    else
    {
      correctSpringForce = (Vector3)stream.ReceiveNext();
    }
  }
  private void SetControllerObject()
  {
    GameObject controller = GameObject.Find("Controller");
    resetableController = controller.GetComponent<ITouchResetable>();
  }

  private void ResetCountersAndFlags()
  {
    activationPerformed = false;
    ballOwnerSwitchPerformed = false;
    activationTimer = 0;
    ballSwitchTimer = 0;
  }

  private bool IsOponentGoalTargeted(Vector3 ballPosition, Vector3 ballVelocity)
  {
    // Mask selecting only physics layer 12, so the ray ignores every other layer.
    var penaltiLayer = 1 << 12;

    RaycastHit hit;

    // Casts at most 60 units from the ball along the velocity passed through RemoveYComponent.
    if (Physics.Raycast(ballPosition, ballVelocity.RemoveYComponent(), out hit, 60, penaltiLayer))
    {

      // && binds tighter than ||, so this reads as a red active player hitting the blue goal
      // collider, or a blue active player hitting the red goal collider.
      if (MatchManagerMultiplayer.instance.ActivePlayer.gameObject.tag == "red_team" &&
            hit.collider.gameObject.name == "BlueGoalTargetingCollider" ||
          MatchManagerMultiplayer.instance.ActivePlayer.gameObject.tag == "blue_team" &&
            hit.collider.gameObject.name == "RedGoalTargetingCollider")
      {
        return true;
      }
    }
    return false;
  }
  private IEnumerator StartPossessionTimer()
  {
    // Picks the team's highlight image and the opposing team's reset position; exactly one client
    // ends the attack, the master for blue and the other client for red.
    var shouldCallResetBallMethod = false;
    Image highlightImage;
    Vector3 resetBallPosition;

    if (gameObject.tag == "blue_team")
    {
      highlightImage = MatchManagerMultiplayer.instance.BluePlayerHighlight.GetComponentInChildren<Image>();
      resetBallPosition = PlayerPositions.RedPlayerBallResetPosition;

      if (PhotonNetwork.isMasterClient)
      {
        shouldCallResetBallMethod = true;
      }
    }
    else
    {
      highlightImage = MatchManagerMultiplayer.instance.RedPlayerHighlight.GetComponentInChildren<Image>();
      resetBallPosition = PlayerPositions.BluePlayerBallResetPosition;

      if (!PhotonNetwork.isMasterClient)
      {
        shouldCallResetBallMethod = true;
      }
    }

    // The limit is 15 times Time.timeScale while the timer adds scaled frame time, so at a steady
    // non-zero scale the countdown lasts about 15 real seconds; at scale 0 the limit is 0 and it
    // ends at once.
    while (timer < 15 * Time.timeScale)
    {
      timer += Time.deltaTime;
      // Fill drains linearly from 1 to 0; at timeScale 1, after 7.5 s it shows 0.5.
      highlightImage.fillAmount = 1f - (timer / (15 * Time.timeScale));
      // Yielding 0 resumes the loop on the next frame.
      yield return 0;
    }
    timer = 0;
    // Reached only when the countdown ran out; an exit that stops the coroutine skips this call.
    if (shouldCallResetBallMethod)
    {
      MatchManagerMultiplayer.instance.HandleAttackTimeOver(resetBallPosition);
    }
  }
}
