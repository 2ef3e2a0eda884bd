/*
 * Makes the assigned label visible on start, then rewrites it every frame with the current Photon
 * ping.
 */
using UnityEngine;
using UnityEngine.UI;

public class PingCounter : MonoBehaviour
{
  public Text PingText;
  void Start()
  {
    PingText.gameObject.SetActive(true);
  }
  void Update()
  {
    PingText.text = string.Format("Ping: {0}",PhotonNetwork.GetPing().ToString());
  }
}
