/*
 * Decides which player of a team holds the ball in single-player matches. Entering the ball's
 * trigger resets a counter, staying in it adds up time, and after 0.5 s the player becomes
 * MatchManager's active player: its body collider is switched off, the game state is set for its
 * team, the controller's touch start is reset and a highlight with a 15 s countdown appears. The
 * ball leaving the trigger, or the countdown ending, releases it: the collider returns, the
 * highlights hide, the state becomes BallInMotion and the active force is zeroed. All match state
 * is shared through the MatchManager.instance singleton.
 */
using System.Collections;
using Globals;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Single-player twin of PlayerScriptMultiplayer: a player that keeps the ball for half a second
/// becomes the active player of its team until the ball leaves it or its 15 s possession ends.
/// </summary>
public class PlayerScript : MonoBehaviour
{
    /// <summary>
    /// This player's ConstantForce becomes MatchManager's ActivePlayer, and its force is set to
    /// zero on release.
    /// </summary>
    ConstantForce activePlayer;
    CapsuleCollider bodyColider;
    /// <summary>
    /// The controller is looked up on the first activation only and then kept.
    /// </summary>
    ITouchResetable resetableController;
    float activationTimer;
    bool activationPerformed;
    /// <summary>
    /// At most one possession countdown per player is tracked, and StopPossessionTimer clears it
    /// before a new one starts.
    /// </summary>
    Coroutine timerCoroutine;

    void Start()
    {
        activePlayer = GetComponent<ConstantForce>();
        bodyColider = GetComponent<CapsuleCollider>();
    }

    void OnTriggerEnter(Collider other)
    {
        // When the ball re-enters, the half-second count starts again from zero.
        if (other.tag == "Ball")
        {
            ResetCountersAndFlags();
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (other.tag == "Ball" && !activationPerformed)
        {
            // Physics callbacks see the fixed step as deltaTime, so with the default 0.02 s step
            // it takes 25 steps in contact to reach 0.5 s.
            activationTimer += Time.deltaTime;

            if (activationTimer >= 0.5f)
            {
                // Once activated, counting stops until the ball leaves or enters again and the
                // flags are reset.
                activationPerformed = true;
                MatchManager.instance.ActivePlayer = activePlayer;
                bodyColider.enabled = false;
                if (resetableController == null)
                {
                    SetControllerObject();
                }
                // A player with neither team tag still becomes the active player, but no game
                // state, touch reset or highlight is set.
                if (gameObject.tag == "red_team")
                {
                    MatchManager.instance.GameState = GameState.RedActive;
                    MatchManager.instance.LastActiveTeam = GameState.RedActive;
                    resetableController.ResetRedTouchStartPosition();
                    SetPlayerHighlight(MatchManager.instance.RedPlayerHighlight);
                }
                else if (gameObject.tag == "blue_team")
                {
                    MatchManager.instance.GameState = GameState.BlueActive;
                    MatchManager.instance.LastActiveTeam = GameState.BlueActive;
                    resetableController.ResetBlueTouchStartPosition();
                    SetPlayerHighlight(MatchManager.instance.BluePlayerHighlight);
                }
            }
        }
    }

    private void SetPlayerHighlight(GameObject highlight)
    {
        // Without a highlight no countdown starts, so possession never times out.
        if (highlight != null)
        {
            // The highlight moves under the player's x and z but keeps its own height.
            highlight.transform.position = new Vector3(gameObject.transform.position.x, highlight.transform.position.y, gameObject.transform.position.z);
            highlight.SetActive(true);
            StopPossessionTimer();
            timerCoroutine = StartCoroutine(StartPossessionTimer(highlight));
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Ball")
        {
            ReleaseBall();
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Ball")
        {
            MatchManager.instance.BallLastTouchedBy = gameObject.tag;
        }
    }

    private void ReleaseBall()
    {
        bodyColider.enabled = true;
        // The highlights are hidden and the countdown stopped only when both highlights exist.
        if (MatchManager.instance.RedPlayerHighlight != null && MatchManager.instance.BluePlayerHighlight != null)
        {
            MatchManager.instance.RedPlayerHighlight.SetActive(false);
            MatchManager.instance.BluePlayerHighlight.SetActive(false);
            StopPossessionTimer();
        }
        MatchManager.instance.GameState = GameState.BallInMotion;
        // The shared active player's force is zeroed before it is cleared, so it stops being
        // pushed, even if that player is a different one.
        if (MatchManager.instance.ActivePlayer != null)
        {
            MatchManager.instance.ActivePlayer.force = Vector3.zero;
            MatchManager.instance.ActivePlayer = null;
        }
        ResetCountersAndFlags();
    }

    private void SetControllerObject()
    {
        GameObject controller = GameObject.Find("Controller");
        resetableController = controller.GetComponent<ITouchResetable>();
    }

    private void ResetCountersAndFlags()
    {
        activationPerformed = false;
        activationTimer = 0;
    }

    private void StopPossessionTimer()
    {
        if (timerCoroutine != null)
        {
            StopCoroutine(timerCoroutine);
            timerCoroutine = null;
        }
    }

    private IEnumerator StartPossessionTimer(GameObject highlight)
    {
        // The first Image found drains from full to empty over the 15 s; for example, at 7.5 s its
        // fillAmount is 1 − 7.5/15 = 0.5.
        Image highlightImage = highlight.GetComponentInChildren<Image>();
        // The ball goes to the other side when time runs out.
        Vector3 resetBallPosition = gameObject.tag == "blue_team" ? PlayerPositions.RedPlayerBallResetPosition : PlayerPositions.BluePlayerBallResetPosition;

        // 15 s at any match speed; a paused match (time scale 0) does not count.
        float timer = 0;
        while (timer < 15)
        {
            timer += Time.timeScale > 0 ? Time.unscaledDeltaTime : 0;
            highlightImage.fillAmount = 1f - (timer / 15);
            yield return 0;
        }
        // The handle is cleared first so that ReleaseBall's StopPossessionTimer does nothing and
        // this coroutine goes on to the whistle and the ball reset.
        timerCoroutine = null;
        // No physics step reports the ball leaving the player once it is moved, so the player lets
        // it go here.
        ReleaseBall();
        SoundManager.instance.PlayWhistleShort();
        // The ball is placed at the reset position of the team that did not hold it, as chosen at
        // the start of the countdown.
        MatchManager.instance.ResetBallPosition(resetBallPosition);
    }
}
