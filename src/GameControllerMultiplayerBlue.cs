/*
 * Turns touch or mouse drags into input for the blue side in a multiplayer match, following only
 * one finger at a time and reading state from MatchManagerMultiplayer. While the state is
 * BlueActive and the active player is tagged blue_team, dragging pulls that player's force toward
 * a target computed with the negated drag factor. Releasing sends the force magnitude to
 * TransmitSpringSound and then zeroes the force. In any other case, the drag slides the blue
 * goalkeeper sideways within x [-3, 3]. The goalkeeper is not found at startup; it is searched for
 * lazily when input first arrives. Through ITouchResetable, outside code can reset blue tracking,
 * while the red reset does nothing.
 */
using System.Resources;
using System.Linq;
using UnityEngine;
using System;

public class GameControllerMultiplayerBlue : MonoBehaviour, ITouchResetable
{
    Transform blueGoalkeeper;

    Vector3 touchStartPositionBlue = Vector3.zero;
    Touch? bluePlayerTouch = null;

    Rigidbody blueGoalKeeperRigidbody;

    float fingerDragFactor;

    void Start()
    {
        // Only the drag factor is set at start; CheckIfGoalkeepersAreSet finds the goalkeeper
        // later.
        fingerDragFactor = GeneralHelper.CalculateFingerDragFactor(Screen.dpi);
    }

    void Update()
    {
        if (Input.touchSupported)
        {
            HandleTouch();
        }
        else if (Input.mousePresent)
        {
            HandleMouse();
        }
    }

    private void HandleTouch()
    {
        if (Input.touchCount > 0)
        {
            // The goalkeeper search runs on every frame that has at least one touch, until it
            // succeeds.
            CheckIfGoalkeepersAreSet();

            for (int i = 0; i < Input.touchCount; i++)
            {
                Vector3 touchPosition;
                Touch touch = Input.GetTouch(i);

                if (bluePlayerTouch == null)
                {
                    // The first touch seen while none is tracked takes control. Other fingers are
                    // ignored until that one is released or reset.
                    bluePlayerTouch = touch;
                }

                if (bluePlayerTouch == null || touch.fingerId != bluePlayerTouch.Value.fingerId)
                {
                    continue;
                }

                if (touch.phase == TouchPhase.Began)
                {
                    // reset the swipe to zero to fix position with the current one.
                    if (bluePlayerTouch != null)
                    {
                        if (bluePlayerTouch.Value.fingerId == touch.fingerId)
                        {
                            touchStartPositionBlue = touch.position;
                            if (MatchManagerMultiplayer.instance.GameState != Globals.GameState.BlueActive)
                            {
                                // Outside the blue-active state, a press moves the keeper to the
                                // point of the press. The camera's y is used as the depth, and
                                // only x is used, clamped to [-3, 3].
                                var worldPoint = Camera.main.ScreenToWorldPoint(new Vector3(touchStartPositionBlue.x, touchStartPositionBlue.y, Camera.main.transform.position.y));
                                var newKeeperPosition = new Vector3(Mathf.Clamp(worldPoint.x, -3f, 3f), blueGoalkeeper.position.y, blueGoalkeeper.position.z);
                                blueGoalKeeperRigidbody.MovePosition(newKeeperPosition);
                            }
                        }
                    }
                }
                else if (touch.phase == TouchPhase.Moved)
                {
                    touchPosition = touch.position;
                    if (bluePlayerTouch != null)
                    {
                        if (bluePlayerTouch.Value.fingerId == touch.fingerId)
                        {
                            // A zero origin means no origin is recorded, so the first move after a
                            // reset becomes the origin and gives a zero delta.
                            if (touchStartPositionBlue == Vector3.zero)
                            {
                                touchStartPositionBlue = touch.position;
                            }
                            Vector3 deltaForce = touchPosition - touchStartPositionBlue;

                            if (MatchManagerMultiplayer.instance.ActivePlayer != null
                                && MatchManagerMultiplayer.instance.ActivePlayer.gameObject.tag == "blue_team"
                                && MatchManagerMultiplayer.instance.GameState == Globals.GameState.BlueActive)
                            {
                                // The factor is negated here, unlike in the red controller. The
                                // force moves toward the target by at most 12000 units per second,
                                // which is about 200 per frame at 60 fps.
                                MatchManagerMultiplayer.instance.ActivePlayer.force = Vector3.MoveTowards(MatchManagerMultiplayer.instance.ActivePlayer.force, GeneralHelper.CalculateActivePlayerForce(deltaForce, -fingerDragFactor), Time.deltaTime * 12000f);
                            }
                            else
                            {
                                var worldPoint = Camera.main.ScreenToWorldPoint(new Vector3(touchPosition.x, touchPosition.y, Camera.main.transform.position.y));
                                var newKeeperPosition = new Vector3(Mathf.Clamp(worldPoint.x, -3f, 3f), blueGoalkeeper.position.y, blueGoalkeeper.position.z);
                                blueGoalKeeperRigidbody.MovePosition(newKeeperPosition);
                            }
                        }
                    }

                }
                else if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended)
                {
                    if (bluePlayerTouch != null)
                    {
                        if (bluePlayerTouch.Value.fingerId == touch.fingerId)
                        {
                            if (MatchManagerMultiplayer.instance.ActivePlayer != null
                                && MatchManagerMultiplayer.instance.ActivePlayer.gameObject.tag == "blue_team"
                                && MatchManagerMultiplayer.instance.GameState == Globals.GameState.BlueActive)
                            {
                                // The release magnitude goes to TransmitSpringSound instead of
                                // SoundManager, and then the force is cleared. Tracking is reset
                                // whatever the state.
                                MatchManagerMultiplayer.instance.TransmitSpringSound(MatchManagerMultiplayer.instance.ActivePlayer.force.magnitude);
                                MatchManagerMultiplayer.instance.ActivePlayer.force = Vector3.zero;
                            }

                            bluePlayerTouch = null;
                            touchStartPositionBlue = Vector3.zero;
                        }
                    }
                }
            }
        }
    }


    private void HandleMouse()
    {
        if (Input.GetMouseButtonDown(0)) // We started the drag
        {
            // The search happens on press only. Moves require blueIsMoving, which is set right
            // after this call, so the search has always run before any drag.
            CheckIfGoalkeepersAreSet();

            print("Mouse down");
            blueIsMoving = true;
            touchStartPositionBlue = Input.mousePosition;
            if (MatchManagerMultiplayer.instance.GameState != Globals.GameState.BlueActive)
            {
                var worldPoint = Camera.main.ScreenToWorldPoint(new Vector3(touchStartPositionBlue.x, touchStartPositionBlue.y, Camera.main.transform.position.y));
                var newKeeperPosition = new Vector3(Mathf.Clamp(worldPoint.x, -3f, 3f), blueGoalkeeper.position.y, blueGoalkeeper.position.z);
                blueGoalKeeperRigidbody.MovePosition(newKeeperPosition);
            }
        }
        else if (Input.GetMouseButtonUp(0)) // Drag has ended
        {
            print("Mouse up");

            // A release with no earlier press on this controller is ignored.
            if (blueIsMoving)
            {
                if (MatchManagerMultiplayer.instance.ActivePlayer != null
                    && MatchManagerMultiplayer.instance.ActivePlayer.gameObject.tag == "blue_team"
                    && MatchManagerMultiplayer.instance.GameState == Globals.GameState.BlueActive)
                {
                    MatchManagerMultiplayer.instance.TransmitSpringSound(MatchManagerMultiplayer.instance.ActivePlayer.force.magnitude);
                    MatchManagerMultiplayer.instance.ActivePlayer.force = Vector3.zero;
                }

                bluePlayerTouch = null;
                touchStartPositionBlue = Vector3.zero;

                blueIsMoving = false;
            }
        }
        else if (blueIsMoving)
        {
            print("Mouse move");

            var mousePosition = Input.mousePosition;

            if (touchStartPositionBlue == Vector3.zero)
            {
                touchStartPositionBlue = mousePosition;
            }
            var deltaForce = mousePosition - touchStartPositionBlue;

            if (MatchManagerMultiplayer.instance.ActivePlayer != null
                && MatchManagerMultiplayer.instance.ActivePlayer.gameObject.tag == "blue_team"
                && MatchManagerMultiplayer.instance.GameState == Globals.GameState.BlueActive)
            {
                // Uses the same negated factor and capped step as the touch path.
                MatchManagerMultiplayer.instance.ActivePlayer.force = Vector3.MoveTowards(MatchManagerMultiplayer.instance.ActivePlayer.force, GeneralHelper.CalculateActivePlayerForce(deltaForce, -fingerDragFactor), Time.deltaTime * 12000f);
            }
            else
            {
                var worldPoint = Camera.main.ScreenToWorldPoint(new Vector3(mousePosition.x, mousePosition.y, Camera.main.transform.position.y));
                var newKeeperPosition = new Vector3(Mathf.Clamp(worldPoint.x, -3f, 3f), blueGoalkeeper.position.y, blueGoalkeeper.position.z);
                blueGoalKeeperRigidbody.MovePosition(newKeeperPosition);
            }
        }
    }

    /// <summary>
    /// Searches blue_team objects for a name starting with "goalkeeper_blue", but only while no
    /// keeper is stored. If none is found, both fields stay null and the search runs again on the
    /// next call.
    /// </summary>
    private void CheckIfGoalkeepersAreSet()
    {
        if (blueGoalkeeper == null)
        {
            var goalkeeperObject = GameObject.FindGameObjectsWithTag("blue_team").
            FirstOrDefault(go => go.name.StartsWith("goalkeeper_blue"));

            if (goalkeeperObject != null)
            {
                blueGoalkeeper = goalkeeperObject.transform;
                blueGoalKeeperRigidbody = goalkeeperObject.GetComponent<Rigidbody>();
            }
        }


    }

    /// <summary>
    /// Set on a left-button press and cleared on release; it marks a mouse drag in progress.
    /// </summary>
    bool blueIsMoving = false;

    public void ResetRedTouchStartPosition()
    {
        // Red input is not handled here, so this reset does nothing.
        return;
    }

    public void ResetBlueTouchStartPosition()
    {
        // Clears the tracked finger and the drag origin but leaves blueIsMoving set, so a held
        // mouse drag takes its next position as the new origin.
        bluePlayerTouch = null;
        touchStartPositionBlue = Vector3.zero;
    }
}
