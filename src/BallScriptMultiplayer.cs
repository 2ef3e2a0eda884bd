/*
 * Runs on the ball. It plays a kick sound on each collision and receives goal and out-of-bounds
 * RPCs, which it passes to the match manager singleton.
 */
using UnityEngine;

public class BallScriptMultiplayer : Photon.MonoBehaviour { 
	Rigidbody rigidBody;

	void Start() {
		rigidBody = gameObject.GetComponent<Rigidbody>();
	}

	void FixedUpdate() {
		if (photonView.isMine == true) {
			if(MatchManagerMultiplayer.instance.ActivePlayer == null) {
				// 6.25 is 2.5 squared, so the owner lifts any slower velocity to length 2.5 while
				// no player is active.
				if(rigidBody.velocity.sqrMagnitude < 6.25f) {
					rigidBody.velocity = rigidBody.velocity.normalized * 2.5f;
				}
			}
		}
	}

	void OnCollisionEnter()
	{
		SoundManager.instance.PlayFootballKickSound(rigidBody.velocity.sqrMagnitude);
	}

	[PunRPC]
	public void GoalNotification(string goalName) {
		SoundManager.instance.PlayWhistleLong();
		
		// A ball in the blue goal scores for red, and the reverse.
		if (goalName == "BlueGoalTrigger") {
			MatchManagerMultiplayer.instance.IncreaseRedScore(true);
		}
		else if    (goalName == "RedGoalTrigger") {
			MatchManagerMultiplayer.instance.IncreaseBlueScore(true);
		}
	}

	[PunRPC]
	public void OutOfBoundsNotification() {
		MatchManagerMultiplayer.instance.HandleOutOfBounds(true);
	}
}
