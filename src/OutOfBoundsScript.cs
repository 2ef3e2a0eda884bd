/*
 * Reacts when the ball leaves this trigger: online, only the client owning the ball broadcasts an
 * out-of-bounds RPC to everyone; offline, the match manager is told directly.
 */
using UnityEngine;
public class OutOfBoundsScript : MonoBehaviour
{
  void OnTriggerExit(Collider other)
  {

    if (other.tag == "Ball")
    {
      if (PhotonNetwork.connected)
      {
        PhotonView ballPhotonView = other.gameObject.GetComponent<PhotonView>();
        if (ballPhotonView.isMine)
        {
          ballPhotonView.RPC("OutOfBoundsNotification", PhotonTargets.All);
        }
      }
      else
      {
        MatchManager.instance.HandleOutOfBounds(true);
      }

    }
  }
}
