/*
 * Turns touch or mouse input into red-side control for a networked match. A drag is measured from
 * where it started. While it is red's turn and the active player is tagged "red_team", that drag
 * is eased into the active player's force. At other times the pointer's x position slides the red
 * goalkeeper along a clamped line. On release, a spring sound sized by the force is sent through
 * MatchManagerMultiplayer and the force is cleared. The goalkeeper is found lazily on the first
 * input, and both reset methods clear the tracked touch for the interface's callers.
 */
using System.Linq;
using UnityEngine;

public class GameControllerMultiplayerRed : MonoBehaviour, ITouchResetable
{
	/// <summary>
	/// Null until CheckIfGoalkeepersAreSet finds the keeper; if the search fails, it is retried on
	/// the next input.
	/// </summary>
	private Transform redGoalkeeper;

	/// <summary>
	/// Vector3.zero means no origin yet; the next move or drag frame then takes the current pointer
	/// position as the origin.
	/// </summary>
	private Vector3 touchStartPositionRed;

	/// <summary>
	/// Only the fingerId of the captured touch is compared afterwards; its position and phase are
	/// read from each frame's fresh Touch.
	/// </summary>
	private Touch? redPlayerTouch;

	private Rigidbody redGoalKeeperRigidbody;

	private float fingerDragFactor;

	/// <summary>
	/// Mouse only: true from button down until button up, so the drag branch runs every held frame,
	/// even without motion.
	/// </summary>
	private bool redIsMoving;

	private void Start()
	{
		// Computed once from the screen's dpi and passed into every force calculation, so drag
		// length is scaled per device.
		this.fingerDragFactor = GeneralHelper.CalculateFingerDragFactor(Screen.dpi);
	}

	private void Update()
	{
		// Touch input takes precedence; the mouse is read only on devices that report no touch
		// support.
		if (Input.touchSupported)
		{
			this.HandleTouch();
		}
		else if (Input.mousePresent)
		{
			this.HandleMouse();
		}
	}

	private void HandleTouch()
	{
		if (Input.touchCount > 0)
		{
			this.CheckIfGoalkeepersAreSet();
			for (int i = 0; i < Input.touchCount; i++)
			{
				Touch touch = Input.GetTouch(i);
				// If no finger is tracked, the first touch in this frame's list claims red
				// control; other fingers are ignored until it ends or a reset clears it.
				if (!this.redPlayerTouch.HasValue)
				{
					this.redPlayerTouch = touch;
				}
				if (this.redPlayerTouch.HasValue)
				{
					if (touch.fingerId == this.redPlayerTouch.Value.fingerId)
					{
						if (touch.phase == TouchPhase.Began)
						{
							if (this.redPlayerTouch.HasValue)
							{
								if (this.redPlayerTouch.Value.fingerId == touch.fingerId)
								{
									this.touchStartPositionRed = touch.position;
									// Outside red's turn, a new touch snaps the keeper to the
									// finger. The camera's y height is used as the depth for the
									// screen-to-world conversion, and x is clamped, so a world x
									// of 4.2 becomes 3.
									if (MatchManagerMultiplayer.instance.GameState != Globals.GameState.RedActive)
									{
										Vector3 worldPoint = Camera.main.ScreenToWorldPoint(new Vector3(this.touchStartPositionRed.x, this.touchStartPositionRed.y, Camera.main.transform.position.y));
										Vector3 newKeeperPosition = new Vector3(Mathf.Clamp(worldPoint.x, -3f, 3f), this.redGoalkeeper.position.y, this.redGoalkeeper.position.z);
										this.redGoalKeeperRigidbody.MovePosition(newKeeperPosition);
									}
								}
							}
						}
						else if (touch.phase == TouchPhase.Moved)
						{
							Vector3 touchPosition = touch.position;
							if (this.redPlayerTouch.HasValue)
							{
								if (this.redPlayerTouch.Value.fingerId == touch.fingerId)
								{
									// A zero origin here means the Began phase was missed, for
									// example after a reset, so this move becomes the origin and
									// yields a zero delta.
									if (this.touchStartPositionRed == Vector3.zero)
									{
										this.touchStartPositionRed = touch.position;
									}
									Vector3 deltaForce = touchPosition - this.touchStartPositionRed;
									if (MatchManagerMultiplayer.instance.ActivePlayer != null && MatchManagerMultiplayer.instance.ActivePlayer.gameObject.tag == "red_team" && MatchManagerMultiplayer.instance.GameState == Globals.GameState.RedActive)
									{
										// MoveTowards limits the change to 12000 units per second;
										// at 60 fps that is 200 per frame, so the force ramps
										// toward the drag target instead of jumping.
										MatchManagerMultiplayer.instance.ActivePlayer.force = Vector3.MoveTowards(MatchManagerMultiplayer.instance.ActivePlayer.force, GeneralHelper.CalculateActivePlayerForce(deltaForce, this.fingerDragFactor), Time.deltaTime * 12000f);
									}
									else
									{
										Vector3 worldPoint = Camera.main.ScreenToWorldPoint(new Vector3(touchPosition.x, touchPosition.y, Camera.main.transform.position.y));
										Vector3 newKeeperPosition = new Vector3(Mathf.Clamp(worldPoint.x, -3f, 3f), this.redGoalkeeper.position.y, this.redGoalkeeper.position.z);
										this.redGoalKeeperRigidbody.MovePosition(newKeeperPosition);
									}
								}
							}
						}
						else if ((touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended) && this.redPlayerTouch.HasValue && this.redPlayerTouch.Value.fingerId == touch.fingerId)
						{
							if (MatchManagerMultiplayer.instance.ActivePlayer != null && MatchManagerMultiplayer.instance.ActivePlayer.gameObject.tag == "red_team" && MatchManagerMultiplayer.instance.GameState == Globals.GameState.RedActive)
							{
								// The sound is sent with the force magnitude before the force is
								// zeroed; reversing the order would always send 0.
								MatchManagerMultiplayer.instance.TransmitSpringSound(MatchManagerMultiplayer.instance.ActivePlayer.force.magnitude);
								MatchManagerMultiplayer.instance.ActivePlayer.force = Vector3.zero;
							}
							// Release clears tracking on any turn, so the next touch can claim red
							// control.
							this.redPlayerTouch = null;
							this.touchStartPositionRed = Vector3.zero;
						}
					}
				}
			}
		}
	}

	private void HandleMouse()
	{
		// Button down mirrors a touch Began: it records the origin and snaps the keeper when it is
		// not red's turn.
		if (Input.GetMouseButtonDown(0))
		{
			this.CheckIfGoalkeepersAreSet();
			Debug.Log("Mouse down");
			this.redIsMoving = true;
			this.touchStartPositionRed = Input.mousePosition;
			if (MatchManagerMultiplayer.instance.GameState != Globals.GameState.RedActive)
			{
				Vector3 worldPoint = Camera.main.ScreenToWorldPoint(new Vector3(this.touchStartPositionRed.x, this.touchStartPositionRed.y, Camera.main.transform.position.y));
				Vector3 newKeeperPosition = new Vector3(Mathf.Clamp(worldPoint.x, -3f, 3f), this.redGoalkeeper.position.y, this.redGoalkeeper.position.z);
				this.redGoalKeeperRigidbody.MovePosition(newKeeperPosition);
			}
		}
		else if (Input.GetMouseButtonUp(0))
		{
			Debug.Log("Mouse up");
			// A button up without a matching button down is ignored.
			if (this.redIsMoving)
			{
				if (MatchManagerMultiplayer.instance.ActivePlayer != null && MatchManagerMultiplayer.instance.ActivePlayer.gameObject.tag == "red_team" && MatchManagerMultiplayer.instance.GameState == Globals.GameState.RedActive)
				{
					MatchManagerMultiplayer.instance.TransmitSpringSound(MatchManagerMultiplayer.instance.ActivePlayer.force.magnitude);
					MatchManagerMultiplayer.instance.ActivePlayer.force = Vector3.zero;
				}
				this.redPlayerTouch = null;
				this.touchStartPositionRed = Vector3.zero;
				this.redIsMoving = false;
			}
		}
		else if (this.redIsMoving)
		{
			Debug.Log("Mouse move");
			if (this.touchStartPositionRed == Vector3.zero)
			{
				this.touchStartPositionRed = Input.mousePosition;
			}
			Vector3 mousePosition = Input.mousePosition;
			Vector3 deltaForce = mousePosition - this.touchStartPositionRed;
			if (MatchManagerMultiplayer.instance.ActivePlayer != null && MatchManagerMultiplayer.instance.ActivePlayer.gameObject.tag == "red_team" && MatchManagerMultiplayer.instance.GameState == Globals.GameState.RedActive)
			{
				MatchManagerMultiplayer.instance.ActivePlayer.force = Vector3.MoveTowards(MatchManagerMultiplayer.instance.ActivePlayer.force, GeneralHelper.CalculateActivePlayerForce(deltaForce, this.fingerDragFactor), Time.deltaTime * 12000f);
			}
			else
			{
				Vector3 worldPoint = Camera.main.ScreenToWorldPoint(new Vector3(mousePosition.x, mousePosition.y, Camera.main.transform.position.y));
				Vector3 newKeeperPosition = new Vector3(Mathf.Clamp(worldPoint.x, -3f, 3f), this.redGoalkeeper.position.y, this.redGoalkeeper.position.z);
				this.redGoalKeeperRigidbody.MovePosition(newKeeperPosition);
			}
		}
	}

	/// <summary>
	/// Searches objects tagged "red_team" for a name starting with "goalkeeper_red"; FirstOrDefault
	/// gives null when none exists, which leaves both fields unset.
	/// </summary>
	private void CheckIfGoalkeepersAreSet()
	{
		if (this.redGoalkeeper == null)
		{
			GameObject goalkeeperObject = (from go in GameObject.FindGameObjectsWithTag("red_team")
			where go.name.StartsWith("goalkeeper_red")
			select go).FirstOrDefault<GameObject>();
			if (goalkeeperObject != null)
			{
				this.redGoalkeeper = goalkeeperObject.transform;
				this.redGoalKeeperRigidbody = goalkeeperObject.GetComponent<Rigidbody>();
			}
		}
	}

	/// <summary>
	/// Clears the finger and origin but not redIsMoving, so a held mouse drag carries on and takes
	/// its next frame as the new origin.
	/// </summary>
	public void ResetRedTouchStartPosition()
	{
		this.redPlayerTouch = null;
		this.touchStartPositionRed = Vector3.zero;
	}

	/// <summary>
	/// Left empty because this controller drives only the red side.
	/// </summary>
	public void ResetBlueTouchStartPosition()
	{
	}
}
