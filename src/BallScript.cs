/*
 * Keeps the ball moving while no player is active, and plays a kick sound on each collision.
 */
using UnityEngine;

public class BallScript : MonoBehaviour
{
    private Rigidbody rigidBody;

    // Use this for initialization
    void Start()
    {
        this.rigidBody = this.gameObject.GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        if (MatchManager.instance.ActivePlayer == null)
        {
            // 6.25 is 2.5 squared, so any speed under 2.5 is raised to exactly 2.5 along the
            // current direction; a ball at rest stays at rest.
            if (this.rigidBody.velocity.sqrMagnitude < 6.25f)
            {
                this.rigidBody.velocity = this.rigidBody.velocity.normalized * 2.5f;
            }
        }
    }

    void OnCollisionEnter()
    {
        SoundManager.instance.PlayFootballKickSound(this.rigidBody.velocity.sqrMagnitude);
    }
}
