using UnityEngine;

/// <summary>
/// Keeps the ball in step between the two devices and hands over its physics state when ownership
/// moves.
/// </summary>
public class BallSyncScript : Photon.MonoBehaviour {
	private Vector3 latestCorrectPos;
	private Quaternion latestCorrectRot;
	private Vector3 latestCorrectVelocity;
	private bool latestCorrectIsKinematic;
	private float fraction;
	private float positionUpdateTimer;
	private bool lastFrameOwnership;
	private float updateEnablingTimer;
	Rigidbody ballRigidBody;
	Collider ballCollider;

	//  Ball "Junctions" have a point in time which they hand off command of the ball from one player to the other

	public void Awake() {
		// Seeded from the starting ownership so the first FixedUpdate does not mistake startup for
		// a handover.
		lastFrameOwnership = this.photonView.isMine;
		ballRigidBody = gameObject.GetComponent<Rigidbody>();
		ballCollider = gameObject.GetComponent<Collider>();
	}

	public bool IsBallActive
	{
		get { return ballCollider.enabled; }
	}

	/// <summary>
	/// Field order must match on both sides: position, rotation, velocity, kinematic flag.
	/// </summary>
	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		//  This is where we transmit from the player whose command over the ball is coming to an end
		if (stream.isWriting == true)
		{
			Vector3 transmitPos = ballRigidBody.position;
			Quaternion transmitRot = ballRigidBody.rotation;
			Vector3 transmitVelocity = ballRigidBody.velocity;
			bool transmitIsKinematic = ballRigidBody.isKinematic;
			stream.Serialize(ref transmitPos);
			stream.Serialize(ref transmitRot);
			stream.Serialize(ref transmitVelocity);
			stream.Serialize(ref transmitIsKinematic);
		}
		//  This is where we receive the last information from the transmission
		else
		{
			Vector3 receivedPos = Vector3.zero;
			Quaternion receivedRot = Quaternion.identity;
			Vector3 receivedVelocity = Vector3.zero;
			bool receivedIsKinematic = false;
			
			stream.Serialize(ref receivedPos);
			stream.Serialize(ref receivedRot);
			stream.Serialize(ref receivedVelocity);
			stream.Serialize(ref receivedIsKinematic);
			
			latestCorrectPos = receivedPos;
			latestCorrectRot = receivedRot;
			latestCorrectVelocity = receivedVelocity;
			latestCorrectIsKinematic = receivedIsKinematic;
			
			// Restart interpolation so the blend runs toward the freshly received state.
			fraction = 0.0f;
		}
	}

	/// <summary>
	/// Physics work: an ownership change is handled on its own frame and then returns, skipping any
	/// sync that frame.
	/// </summary>
	public void FixedUpdate() {	
		//  This is where we hand off ball control to the next player
		if (photonView.isMine != lastFrameOwnership)
		{
			// The new owner applies the shot state only once all three values have arrived; if any
			// is missing the ball keeps its local state.
			if (photonView.isMine == true) {
				if (MatchManagerMultiplayer.instance.ShotBallPosition != null) {
					if (MatchManagerMultiplayer.instance.ShotBallRotation != null) {
						if (MatchManagerMultiplayer.instance.ShotBallVelocity != null) {
							//  Start the transaction
							ballRigidBody.isKinematic = false;
							ballRigidBody.position = (Vector3)MatchManagerMultiplayer.instance.ShotBallPosition;
							ballRigidBody.velocity = (Vector3)MatchManagerMultiplayer.instance.ShotBallVelocity;
							ballRigidBody.rotation = (Quaternion)MatchManagerMultiplayer.instance.ShotBallRotation;
							// Cleared so a later ownership change cannot reuse an old shot.
							MatchManagerMultiplayer.instance.ShotBallPosition = null;
							MatchManagerMultiplayer.instance.ShotBallVelocity = null;
							MatchManagerMultiplayer.instance.ShotBallRotation = null;
						}
					}
				}
			}
			// Resetting this delays incoming updates for another half second after every handover.
			updateEnablingTimer = 0;
			lastFrameOwnership = photonView.isMine;
			return;
		}
		//  Here we are handling normal ball position updates
		if (!photonView.isMine)
		{
			updateEnablingTimer += (Time.deltaTime);
			//  Ensures that the players synchronize ball control management before enabling receipt of position updates
			if (updateEnablingTimer > 0.5f) {
				//  Only update the ball every .2 seconds
				if (positionUpdateTimer > 0.2f)
				{
					positionUpdateTimer = 0f;
					
					// At 0.02 seconds per step this adds 0.18, so the blend reaches the received
					// state after about six applied updates.
					fraction = fraction + Time.deltaTime * 9;
					
					//  Take the shortest route so we lag less when the ball is moving quickly
					if(Vector3.Distance(ballRigidBody.position, latestCorrectPos) > 3) {
						ballRigidBody.position = latestCorrectPos;
					} else {
						ballRigidBody.position = Vector3.Lerp(ballRigidBody.position, latestCorrectPos, fraction);
					}
					
					ballRigidBody.rotation = Quaternion.Lerp(ballRigidBody.rotation, latestCorrectRot, fraction);		  
					ballRigidBody.velocity = latestCorrectVelocity;
					ballRigidBody.isKinematic = latestCorrectIsKinematic;
				}
				else {
					positionUpdateTimer += Time.deltaTime;
				}
			}
		}
	}
}
