using System.Linq;
using Globals;
using UnityEngine;

/// <summary>
/// The computer opponent playing blue in single player, at GM.instance.AIDifficulty: a blue player
/// holding the ball is driven toward the red goal after a delay and then let go; the delay
/// shortens and the aim sharpens with difficulty. Otherwise the blue goalkeeper follows the ball.
/// </summary>
public class AIController : MonoBehaviour
{
    public Transform blueGoalkeeper;
    public float ShotForce = 1500f;

    Rigidbody blueGoalKeeperRigidbody;
    Transform redGoal;
    ConstantForce heldPlayer;
    float holdTimer;
    float aimError;

    void Start()
    {
        blueGoalkeeper = GameObject.FindGameObjectsWithTag("blue_team").
            First(go => go.name.Contains("goalkeeper")).
            GetComponent<Transform>();
        blueGoalKeeperRigidbody = blueGoalkeeper.gameObject.GetComponent<Rigidbody>();
        redGoal = GameObject.Find("RedGoalTrigger").transform;
    }

    void Update()
    {
        int level = (int)GM.instance.AIDifficulty;
        var player = MatchManager.instance.ActivePlayer;

        if (player != null && player.gameObject.tag == "blue_team" && MatchManager.instance.GameState == GameState.BlueActive)
        {
            if (heldPlayer != player)
            {
                heldPlayer = player;
                NewAttempt(level);
            }
            float delay = 2.5f - level * 0.5f;
            holdTimer += Time.deltaTime;

            if (holdTimer >= delay + 0.5f)
            {
                // Let go, as a finger leaving the screen does; try again if the ball stays.
                SoundManager.instance.PlaySpringSound(player.force.magnitude);
                player.force = Vector3.zero;
                NewAttempt(level);
            }
            else if (holdTimer >= delay)
            {
                Vector3 target = redGoal.position + Vector3.right * aimError;
                Vector3 direction = target - player.transform.position;
                direction.y = 0;
                player.force = Vector3.MoveTowards(player.force, direction.normalized * ShotForce, Time.deltaTime * 12000f);
            }
        }
        else
        {
            heldPlayer = null;
            float ballX = Mathf.Clamp(MatchManager.instance.Ball.position.x, -3f, 3f);
            float x = Mathf.MoveTowards(blueGoalkeeper.position.x, ballX, (1 + level) * 2f * Time.deltaTime);
            blueGoalKeeperRigidbody.MovePosition(new Vector3(x, blueGoalkeeper.position.y, blueGoalkeeper.position.z));
        }
    }

    private void NewAttempt(int level)
    {
        holdTimer = 0;
        // Beginner misses by up to 3 units sideways, world class aims at the goal's middle.
        aimError = Random.Range(-1f, 1f) * (4 - level) * 0.75f;
    }
}
