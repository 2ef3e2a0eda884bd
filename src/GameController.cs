/*
 * Turns touch or mouse drags into input for the red side each frame, following only one finger at
 * a time. While the state is RedActive and the active player is tagged red_team, dragging pulls
 * that player's force toward a target computed from the drag offset. Releasing plays a spring
 * sound sized by the force and then zeroes the force. In any other case, the drag slides the red
 * goalkeeper sideways, keeping its x within [-3, 3]. Through ITouchResetable, outside code can
 * drop the tracked finger and the drag origin; the blue reset does nothing here.
 */
using System.Resources;
using System.Linq;
using UnityEngine;

public class GameController : MonoBehaviour, ITouchResetable
{
    public Transform redGoalkeeper;

    Vector3 touchStartPositionRed = Vector3.zero;
    Touch? redPlayerTouch = null;

    Rigidbody redGoalKeeperRigidbody;

    float fingerDragFactor;

    void Start()
    {
        // InitGoalkeepers has to run first, because the rigidbody is read from the transform it
        // assigns. The drag factor is computed once from the screen DPI.
        InitGoalkeepers();
        redGoalKeeperRigidbody = redGoalkeeper.gameObject.GetComponent<Rigidbody>();
        fingerDragFactor = GeneralHelper.CalculateFingerDragFactor(Screen.dpi);
    }

    void Update()
    {
        // Touch handling takes priority whenever the platform reports touch support; the mouse is
        // used only when it does not.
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
            for (int i = 0; i < Input.touchCount; i++)
            {
                Vector3 touchPosition;
                Touch touch = Input.GetTouch(i);

                // The first touch seen while nothing is tracked takes control. Every other finger
                // is skipped until that one is released or reset.
                if (redPlayerTouch == null)
                {
                    redPlayerTouch = touch;
                }

                if (redPlayerTouch == null || touch.fingerId != redPlayerTouch.Value.fingerId)
                {
                    continue;
                }

                if (touch.phase == TouchPhase.Began)
                {
                    // reset the swipe to zero to fix position with the current one.
                    if (redPlayerTouch != null)
                    {
                        if (redPlayerTouch.Value.fingerId == touch.fingerId)
                        {
                            // A new press records the drag origin. Outside the red-active state,
                            // the keeper also jumps to the point of the press.
                            touchStartPositionRed = touch.position;
                            if (MatchManager.instance.GameState != Globals.GameState.RedActive)
                            {
                                // The camera's y is used as the projection depth. Only the
                                // resulting x is kept, clamped to [-3, 3], and the keeper's y and
                                // z stay fixed, so a world x of 4.2 places the keeper at 3.
                                var worldPoint = Camera.main.ScreenToWorldPoint(new Vector3(touchStartPositionRed.x, touchStartPositionRed.y, Camera.main.transform.position.y));
                                var newKeeperPosition = new Vector3(Mathf.Clamp(worldPoint.x, -3f, 3f), redGoalkeeper.position.y, redGoalkeeper.position.z);
                                redGoalKeeperRigidbody.MovePosition(newKeeperPosition);
                            }
                        }
                    }
                }
                else if (touch.phase == TouchPhase.Moved)
                {
                    touchPosition = touch.position;
                    if (redPlayerTouch != null)
                    {
                        if (redPlayerTouch.Value.fingerId == touch.fingerId)
                        {
                            // A zero origin means no origin is recorded, for example after
                            // ResetRedTouchStartPosition during a drag. The current position
                            // becomes the origin, so the delta for that frame is zero.
                            if (touchStartPositionRed == Vector3.zero)
                            {
                                touchStartPositionRed = touch.position;
                            }
                            Vector3 deltaForce = touchPosition - touchStartPositionRed;

                            if (MatchManager.instance.ActivePlayer != null
                                && MatchManager.instance.ActivePlayer.gameObject.tag == "red_team"
                                && MatchManager.instance.GameState == Globals.GameState.RedActive)
                            {
                                // The force moves toward the drag-derived target instead of
                                // jumping to it. Each step is capped at 12000 units per second,
                                // which is about 200 per frame at 60 fps.
                                MatchManager.instance.ActivePlayer.force = Vector3.MoveTowards(MatchManager.instance.ActivePlayer.force, GeneralHelper.CalculateActivePlayerForce(deltaForce, fingerDragFactor), Time.deltaTime * 12000f);
                            }
                            else
                            {
                                var worldPoint = Camera.main.ScreenToWorldPoint(new Vector3(touchPosition.x, touchPosition.y, Camera.main.transform.position.y));
                                var newKeeperPosition = new Vector3(Mathf.Clamp(worldPoint.x, -3f, 3f), redGoalkeeper.position.y, redGoalkeeper.position.z);
                                redGoalKeeperRigidbody.MovePosition(newKeeperPosition);
                            }
                        }
                    }

                }
                else if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended)
                {
                    if (redPlayerTouch != null)
                    {
                        if (redPlayerTouch.Value.fingerId == touch.fingerId)
                        {
                            if (MatchManager.instance.ActivePlayer != null
                                && MatchManager.instance.ActivePlayer.gameObject.tag == "red_team"
                                && MatchManager.instance.GameState == Globals.GameState.RedActive)
                            {
                                // On release, the spring sound plays at the magnitude of the
                                // built-up force before that force is zeroed. Tracking is cleared
                                // in every state, so the next touch can take control.
                                SoundManager.instance.PlaySpringSound(MatchManager.instance.ActivePlayer.force.magnitude);
                                MatchManager.instance.ActivePlayer.force = Vector3.zero;
                            }

                            redPlayerTouch = null;
                            touchStartPositionRed = Vector3.zero;
                        }
                    }
                }
            }
        }
    }


    private void HandleMouse()
    {
        // Mouse input follows the touch path, with redIsMoving taking the place of the tracked
        // finger.
        if (Input.GetMouseButtonDown(0)) // We started the drag
        {
            print("Mouse down");
            redIsMoving = true;
            touchStartPositionRed = Input.mousePosition;
            if (MatchManager.instance.GameState != Globals.GameState.RedActive)
            {
                var worldPoint = Camera.main.ScreenToWorldPoint(new Vector3(touchStartPositionRed.x, touchStartPositionRed.y, Camera.main.transform.position.y));
                var newKeeperPosition = new Vector3(Mathf.Clamp(worldPoint.x, -3f, 3f), redGoalkeeper.position.y, redGoalkeeper.position.z);
                redGoalKeeperRigidbody.MovePosition(newKeeperPosition);
            }
        }
        else if (Input.GetMouseButtonUp(0)) // Drag has ended
        {
            print("Mouse up");

            // A release counts only if a press on this controller started the drag.
            if (redIsMoving)
            {
                if (MatchManager.instance.ActivePlayer != null
                    && MatchManager.instance.ActivePlayer.gameObject.tag == "red_team"
                    && MatchManager.instance.GameState == Globals.GameState.RedActive)
                {
                    SoundManager.instance.PlaySpringSound(MatchManager.instance.ActivePlayer.force.magnitude);
                    MatchManager.instance.ActivePlayer.force = Vector3.zero;
                }

                redPlayerTouch = null;
                touchStartPositionRed = Vector3.zero;

                redIsMoving = false;
            }
        }
        else if (redIsMoving)
        {
            print("Mouse move");

            if (touchStartPositionRed == Vector3.zero)
            {
                touchStartPositionRed = Input.mousePosition;
            }
            var mousePosition = Input.mousePosition;
            var deltaForce = mousePosition - touchStartPositionRed;

            if (MatchManager.instance.ActivePlayer != null
                && MatchManager.instance.ActivePlayer.gameObject.tag == "red_team"
                && MatchManager.instance.GameState == Globals.GameState.RedActive)
            {
                MatchManager.instance.ActivePlayer.force = Vector3.MoveTowards(MatchManager.instance.ActivePlayer.force, GeneralHelper.CalculateActivePlayerForce(deltaForce, fingerDragFactor), Time.deltaTime * 12000f);
            }
            else
            {
                var worldPoint = Camera.main.ScreenToWorldPoint(new Vector3(mousePosition.x, mousePosition.y, Camera.main.transform.position.y));
                var newKeeperPosition = new Vector3(Mathf.Clamp(worldPoint.x, -3f, 3f), redGoalkeeper.position.y, redGoalkeeper.position.z);
                redGoalKeeperRigidbody.MovePosition(newKeeperPosition);
            }
        }
    }

    /// <summary>
    /// True from a left-button press until its release; only the mouse path reads it.
    /// </summary>
    bool redIsMoving = false;

    /// <summary>
    /// Clears the tracked finger and the drag origin but leaves redIsMoving alone. A held mouse
    /// drag therefore continues and takes its next position as the new origin.
    /// </summary>
    public void ResetRedTouchStartPosition()
    {
        redPlayerTouch = null;
        touchStartPositionRed = Vector3.zero;
    }

    public void ResetBlueTouchStartPosition()
    {
        // The blue side takes no input here, so this reset does nothing.
        return;
    }

    private void InitGoalkeepers()
    {
        // Replaces any assigned goalkeeper with the first red_team object whose name contains
        // "goalkeeper". First throws if no such object exists.
        redGoalkeeper = GameObject.FindGameObjectsWithTag("red_team").
            First(go => go.name.Contains("goalkeeper")).
            GetComponent<Transform>();
    }
}
