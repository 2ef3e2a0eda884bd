/*
 * Runs two-player split-screen control on one device. Touches below half the screen height belong
 * to red, and those at or above it belong to blue. During its own turn, each side's tracked finger
 * eases its drag into the active player's force through MatchManager. Otherwise the finger's x
 * position slides that side's goalkeeper along a clamped line. On release, a spring sound sized by
 * the force plays locally and the force is zeroed. Goalkeepers are located once in Start, and the
 * reset methods let callers clear one side's tracking.
 */
using System.Linq;
using UnityEngine;

public class GameControllerSplitScreen : MonoBehaviour, ITouchResetable
{
	/// <summary>
	/// Public, but InitGoalkeepers overwrites both in Start, so any value assigned in the inspector
	/// is replaced.
	/// </summary>
	public Transform redGoalkeeper;

	public Transform blueGoalkeeper;

	/// <summary>
	/// For each side, Vector3.zero means no drag origin yet; the next move then becomes the origin.
	/// </summary>
	private Vector3 touchStartPositionRed;

	private Vector3 touchStartPositionBlue;

	/// <summary>
	/// Each side tracks at most one finger, and only its fingerId is compared later.
	/// </summary>
	private Touch? redPlayerTouch;

	private Touch? bluePlayerTouch;

	private Rigidbody redGoalKeeperRigidbody;

	private Rigidbody blueGoalKeeperRigidbody;

	private float fingerDragFactor;

	private void Start()
	{
		// Must run before the GetComponent calls below, which read the transforms it assigns;
		// First throws if no object named like a goalkeeper exists.
		this.InitGoalkeepers();
		this.redGoalKeeperRigidbody = this.redGoalkeeper.gameObject.GetComponent<Rigidbody>();
		this.blueGoalKeeperRigidbody = this.blueGoalkeeper.gameObject.GetComponent<Rigidbody>();
		this.fingerDragFactor = GeneralHelper.CalculateFingerDragFactor(Screen.dpi);
	}

	private void Update()
	{
		if (Input.touchCount > 0)
		{
			for (int i = 0; i < Input.touchCount; i++)
			{
				Touch touch = Input.GetTouch(i);
				if (!this.redPlayerTouch.HasValue)
				{
					// Unity measures screen y from the bottom, so red owns the lower half.
					// Screen.height / 2 uses integer division, so with a height of 1081 the split
					// is at 540 and a touch at y 540.5 goes to blue.
					if (touch.position.y < (float)(Screen.height / 2) && (!this.bluePlayerTouch.HasValue || this.bluePlayerTouch.Value.fingerId != touch.fingerId))
					{
						this.redPlayerTouch = touch;
					}
				}
				if (!this.bluePlayerTouch.HasValue)
				{
					// The fingerId check stops a finger that red just claimed from also being
					// claimed by blue in the same pass.
					if (touch.position.y >= (float)(Screen.height / 2) && (!this.redPlayerTouch.HasValue || this.redPlayerTouch.Value.fingerId != touch.fingerId))
					{
						this.bluePlayerTouch = touch;
					}
				}
				// Fingers owned by neither side are skipped entirely.
				if (this.redPlayerTouch.HasValue && touch.fingerId == this.redPlayerTouch.Value.fingerId || (this.bluePlayerTouch.HasValue && touch.fingerId == this.bluePlayerTouch.Value.fingerId))
				{
					if (touch.phase == TouchPhase.Began)
					{
						// Red is tested first; the blue branch runs only when the touch is not
						// red's.
						if (this.redPlayerTouch.HasValue && this.redPlayerTouch.Value.fingerId == touch.fingerId)
						{
							this.touchStartPositionRed = touch.position;
							// Outside red's turn, a new touch snaps red's keeper to the finger's
							// x, clamped to the range -3 to 3.
							if (MatchManager.instance.GameState != Globals.GameState.RedActive)
							{
								Vector3 worldPoint = Camera.main.ScreenToWorldPoint(new Vector3(this.touchStartPositionRed.x, this.touchStartPositionRed.y, Camera.main.transform.position.y));
								Vector3 newKeeperPosition = new Vector3(Mathf.Clamp(worldPoint.x, -3f, 3f), this.redGoalkeeper.position.y, this.redGoalkeeper.position.z);
								this.redGoalKeeperRigidbody.MovePosition(newKeeperPosition);
							}
						}
						else if (this.bluePlayerTouch.HasValue)
						{
							if (this.bluePlayerTouch.Value.fingerId == touch.fingerId)
							{
								this.touchStartPositionBlue = touch.position;
								if (MatchManager.instance.GameState != Globals.GameState.BlueActive)
								{
									Vector3 worldPoint = Camera.main.ScreenToWorldPoint(new Vector3(this.touchStartPositionBlue.x, this.touchStartPositionBlue.y, Camera.main.transform.position.y));
									Vector3 newKeeperPosition = new Vector3(Mathf.Clamp(worldPoint.x, -3f, 3f), this.blueGoalkeeper.position.y, this.blueGoalkeeper.position.z);
									this.blueGoalKeeperRigidbody.MovePosition(newKeeperPosition);
								}
							}
						}
					}
					else if (touch.phase == TouchPhase.Moved)
					{
						Vector3 touchPosition = touch.position;
						if (this.redPlayerTouch.HasValue && this.redPlayerTouch.Value.fingerId == touch.fingerId)
						{
							// A zero origin means the Began phase was missed, for example after a
							// reset, so this move becomes the origin with a zero delta.
							if (this.touchStartPositionRed == Vector3.zero)
							{
								this.touchStartPositionRed = touch.position;
							}
							Vector3 deltaForce = touchPosition - this.touchStartPositionRed;
							if (MatchManager.instance.ActivePlayer != null && MatchManager.instance.ActivePlayer.gameObject.tag == "red_team" && MatchManager.instance.GameState == Globals.GameState.RedActive)
							{
								// Both sides share the 12000 per second cap, so both players
								// charge shots at equal rates.
								MatchManager.instance.ActivePlayer.force = Vector3.MoveTowards(MatchManager.instance.ActivePlayer.force, GeneralHelper.CalculateActivePlayerForce(deltaForce, this.fingerDragFactor), Time.deltaTime * 12000f);
							}
							else
							{
								// Outside red's turn, dragging slides red's keeper; the camera's y
								// height is used as the depth for the screen-to-world conversion.
								Vector3 worldPoint = Camera.main.ScreenToWorldPoint(new Vector3(touchPosition.x, touchPosition.y, Camera.main.transform.position.y));
								Vector3 newKeeperPosition = new Vector3(Mathf.Clamp(worldPoint.x, -3f, 3f), this.redGoalkeeper.position.y, this.redGoalkeeper.position.z);
								this.redGoalKeeperRigidbody.MovePosition(newKeeperPosition);
							}
						}
						else if (this.bluePlayerTouch.HasValue)
						{
							if (this.bluePlayerTouch.Value.fingerId == touch.fingerId)
							{
								// Blue handles its origin the same way as red, with its own
								// sentinel.
								if (this.touchStartPositionBlue == Vector3.zero)
								{
									this.touchStartPositionBlue = touch.position;
								}
								Vector3 deltaForce = touchPosition - this.touchStartPositionBlue;
								if (MatchManager.instance.ActivePlayer != null && MatchManager.instance.ActivePlayer.gameObject.tag == "blue_team" && MatchManager.instance.GameState == Globals.GameState.BlueActive)
								{
									MatchManager.instance.ActivePlayer.force = Vector3.MoveTowards(MatchManager.instance.ActivePlayer.force, GeneralHelper.CalculateActivePlayerForce(deltaForce, this.fingerDragFactor), Time.deltaTime * 12000f);
								}
								else
								{
									Vector3 worldPoint = Camera.main.ScreenToWorldPoint(new Vector3(touchPosition.x, touchPosition.y, Camera.main.transform.position.y));
									Vector3 newKeeperPosition = new Vector3(Mathf.Clamp(worldPoint.x, -3f, 3f), this.blueGoalkeeper.position.y, this.blueGoalkeeper.position.z);
									this.blueGoalKeeperRigidbody.MovePosition(newKeeperPosition);
								}
							}
						}
					}
					else if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended)
					{
						if (this.redPlayerTouch.HasValue)
						{
							if (this.redPlayerTouch.Value.fingerId == touch.fingerId)
							{
								if (MatchManager.instance.ActivePlayer != null && MatchManager.instance.ActivePlayer.gameObject.tag == "red_team" && MatchManager.instance.GameState == Globals.GameState.RedActive)
								{
									// The sound plays with the force magnitude before the force is
									// zeroed; the reverse order would always play at 0.
									SoundManager.instance.PlaySpringSound(MatchManager.instance.ActivePlayer.force.magnitude);
									MatchManager.instance.ActivePlayer.force = Vector3.zero;
								}
								this.redPlayerTouch = null;
								this.touchStartPositionRed = Vector3.zero;
								// Skips the blue check, since a finger just released by red cannot
								// also be blue's.
								continue;
							}
						}
						if (this.bluePlayerTouch.HasValue)
						{
							if (this.bluePlayerTouch.Value.fingerId == touch.fingerId)
							{
								if (MatchManager.instance.ActivePlayer != null && MatchManager.instance.ActivePlayer.gameObject.tag == "blue_team" && MatchManager.instance.GameState == Globals.GameState.BlueActive)
								{
									SoundManager.instance.PlaySpringSound(MatchManager.instance.ActivePlayer.force.magnitude);
									MatchManager.instance.ActivePlayer.force = Vector3.zero;
								}
								// Clearing lets the next touch in the upper half claim blue
								// control.
								this.bluePlayerTouch = null;
								this.touchStartPositionBlue = Vector3.zero;
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Clears red's finger and origin, so the next lower-half touch is claimed fresh.
	/// </summary>
	public void ResetRedTouchStartPosition()
	{
		this.redPlayerTouch = null;
		this.touchStartPositionRed = Vector3.zero;
	}

	public void ResetBlueTouchStartPosition()
	{
		this.bluePlayerTouch = null;
		this.touchStartPositionBlue = Vector3.zero;
	}

	/// <summary>
	/// Matches any name containing "goalkeeper" within each team tag; First takes the first match
	/// and throws InvalidOperationException if there is none.
	/// </summary>
	private void InitGoalkeepers()
	{
		this.redGoalkeeper = (from go in GameObject.FindGameObjectsWithTag("red_team")
		where go.name.Contains("goalkeeper")
		select go).First<GameObject>().GetComponent<Transform>();
		this.blueGoalkeeper = (from go in GameObject.FindGameObjectsWithTag("blue_team")
		where go.name.Contains("goalkeeper")
		select go).First<GameObject>().GetComponent<Transform>();
	}
}
