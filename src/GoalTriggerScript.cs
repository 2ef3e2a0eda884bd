using UnityEngine;

/// <summary>
/// One per goal. The trigger's object name decides which side scores, so the names must stay
/// "BlueGoalTrigger" and "RedGoalTrigger".
/// </summary>
public class GoalTriggerScript : MonoBehaviour
{
    float lastGoalTriggeredTime = 0;

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Ball")
        {
            //cannot trigger 2 goals for the same goal trigger in less than 2 seconds
            if (Time.time - lastGoalTriggeredTime < 2f)
            {
                return;
            }

            lastGoalTriggeredTime = Time.time;

            if (PhotonNetwork.connected)
            {
                //In multi-player, the MasterClient's GoalTrigger will not trigger any message.
                //Instead, it will await for all other clients to send goaltrigger messages to it.
                //This way we ensure a "goal" will only be registered if the ball crosses the
                //goal line fromo both client's perspectives.
                var view = other.gameObject.GetComponent<PhotonView>();
                // Each client reports only one of the two goals, so each goal is judged by a
                // single client's physics. The ball must carry a PhotonView.
                if (gameObject.name == "BlueGoalTrigger" && !PhotonNetwork.isMasterClient)
                {
                    view.RPC("GoalNotification", PhotonTargets.All, gameObject.name);
                }
                else if (gameObject.name == "RedGoalTrigger" && PhotonNetwork.isMasterClient)
                {
                    view.RPC("GoalNotification", PhotonTargets.All, gameObject.name);
                }
            }
            else
            {
                SoundManager.instance.PlayWhistleLong();

                if (gameObject.name == "BlueGoalTrigger")
                {
                    // The blue goal scores for red, and the red goal scores for blue.
                    MatchManager.instance.IncreaseRedScore(true);
                }
                else if (gameObject.name == "RedGoalTrigger")
                {
                    MatchManager.instance.IncreaseBlueScore(true);
                }
            }
        }
    }
}
