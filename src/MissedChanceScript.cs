/*
 * Plays a missed-chance sound when a Ball-tagged object enters this trigger with a z speed above 7
 * in either direction.
 */
using UnityEngine;

public class MissedChanceScript : MonoBehaviour {
	void OnTriggerEnter(Collider other) {
		if (other.tag == "Ball") {
			Rigidbody ballRigidbody = other.gameObject.GetComponent<Rigidbody>();
			if (Mathf.Abs(ballRigidbody.velocity.z) > 7) {
				SoundManager.instance.PlayMissedChanceSound();
			}
		}
	}
}
