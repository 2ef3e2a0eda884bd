/*
 * Pairs two players through Photon PUN and sets up a two-player match on every client. Start
 * connects, waits, or has the master client broadcast SetupGameObjectsAndStartGame when a room
 * already holds two players. The connection callbacks join a random room for two and create one
 * when none is found, and the player already in the room fires the same RPC when the second
 * arrives. Setup runs on every client: the master client spawns the red team and owns the ball,
 * while the other client spawns blue and mirrors its cameras. Each side then sends its country
 * code so the other can set flags and kits, and the remaining RPCs relay coin toss, ball state and
 * sounds.
 */
using Photon;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;

public class Matchmaker : PunBehaviour
{
    /// <summary>
    /// Shown while this client is alone in the room and hidden by the setup RPC; OnJoinedLobby
    /// writes the waiting message into its first Text child, counting inactive ones.
    /// </summary>
    public GameObject WaitingForOpponentPanel;

    /// <summary>
    /// The three coin objects are looked up by name in Start, and GameObject.Find only returns
    /// active objects; the coin is turned by SetCoinTossResult, and the canvas and camera are
    /// hidden after the toss.
    /// </summary>
    private GameObject coinCanvas;
    private GameObject coinCamera;
    private GameObject coin;

    void Start()
    {
        coinCanvas = GameObject.Find("CoinCanvas");
        coinCamera = GameObject.Find("3D Gui camera");
        coin = GameObject.Find("50Cent");

        // Scene loads are not copied from the master client, so RestartLevel and the returns to
        // Menu load a scene only on the client that runs them.
        PhotonNetwork.automaticallySyncScene = false;

        if (!PhotonNetwork.connected)
        {
            // The version string keeps this client apart from clients that connect with a
            // different one; PUN's lobby setting decides whether OnConnectedToMaster or
            // OnJoinedLobby follows.
            PhotonNetwork.ConnectUsingSettings("0.5");
        }
        else if (PhotonNetwork.playerList.Length == 2)
        {
            // This branch is reached when the scene starts with a connection and two players
            // already present, as after RestartLevel. Only the master client sends, so the setup
            // runs once per client, and Random.Range with an int maximum excludes it, giving a
            // formation index of 1, 2 or 3.
            if (PhotonNetwork.isMasterClient)
            {
                int selectedFormationIndex = UnityEngine.Random.Range(1, 4);
                photonView.RPC("SetupGameObjectsAndStartGame", PhotonTargets.All, selectedFormationIndex);
            }
        }
        else
        {
            // This covers being connected without exactly two players in the room.
            WaitingForOpponentPanel.SetActive(true); 
        }
    }

    public override void OnConnectedToMaster()
    {
        // Asks for a room made for two players, as OnPhotonRandomJoinFailed creates them; if none is
        // found, OnPhotonRandomJoinFailed creates one.
        PhotonNetwork.JoinRandomRoom(null, 2);
    }

    public override void OnJoinedLobby()
    {
        var texts = WaitingForOpponentPanel.GetComponentsInChildren<Text>(true);
        // countOfPlayers counts players online across the application, not players in this room.
        texts[0].text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("Multiplayer.WaitingForOpponentText"), PhotonNetwork.countOfPlayers);

        PhotonNetwork.playerName = string.Format("Name{0}", PhotonNetwork.countOfPlayers);

        // Unlike OnConnectedToMaster, this join sets no player-count filter; a failure still ends
        // in OnPhotonRandomJoinFailed.
        PhotonNetwork.JoinRandomRoom();
    }

    public override void OnJoinedRoom()
    {
        // The room's creator sees only itself here, while a joiner sees two and waits for the
        // setup RPC sent from the other client.
        if (PhotonNetwork.playerList.Length == 1)
        {
            WaitingForOpponentPanel.SetActive(true);
        }
    }

    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        // This callback runs on the client already in the room, so one client picks the formation
        // and the RPC gives both clients the same index.
        if (PhotonNetwork.playerList.Length == 2)
        {
            int selectedFormationIndex = UnityEngine.Random.Range(1, 4);
            photonView.RPC("SetupGameObjectsAndStartGame", PhotonTargets.All, selectedFormationIndex);
        }
    }

    public override void OnPhotonMaxCccuReached()
    {
        GM.instance.Messages.Enqueue(new Message()
        {
            Text = SmartLocalization.LanguageManager.Instance.GetTextValue("Message.MaxOnlinePlayersReached"),
            Icon = "exclamationMark"
        });

        PhotonNetwork.LoadLevel("Menu");
    }

    public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
        // create a new room if there is no active room
        var roomOptions = new RoomOptions() { isVisible = true, maxPlayers = 2, isOpen = true };
        // A null name lets the server name the room, and maxPlayers 2 matches the player count
        // asked for in OnConnectedToMaster.
        PhotonNetwork.CreateRoom(null, roomOptions, TypedLobby.Default);
    }

    public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        // Any opponent leaving ends the match: this client disconnects, stops the chant, queues a
        // localized notice and returns to Menu.
        PhotonNetwork.Disconnect();

        SoundManager.instance.StopCrowdChant();

        GM.instance.Messages.Enqueue(new Message()
        {
            Text = SmartLocalization.LanguageManager.Instance.GetTextValue("Message.OtherPlayerQuit"),
            Icon = "exclamationMark"
        });

        PhotonNetwork.LoadLevel("Menu");
    }

    [PunRPC]
    public void SetupGameObjectsAndStartGame(int selectedFormationIndex)
    {
        // Runs on both clients with the same formation index; each client instantiates only its
        // own team over the network, so the other team appears through Photon.
        WaitingForOpponentPanel.SetActive(false);

        // Reset scores
        MatchManagerMultiplayer.instance.RedScoreText.text = "0";
        MatchManagerMultiplayer.instance.BlueScoreText.text = "0";

        GameObject controllerObject = GameObject.Find("Controller");

        GameObject ball = MatchManagerMultiplayer.instance.Ball.gameObject;
        ball.SetActive(true);

        if (PhotonNetwork.isMasterClient)
        {
            var ballPhotonView = ball.GetComponent<PhotonView>();
            if (!ballPhotonView.isMine)
            {
                // Ownership moves to the master client so its client drives the ball's
                // synchronised state.
                ballPhotonView.TransferOwnership(PhotonNetwork.player);
            }

            GameObject teamGO = PhotonNetwork.Instantiate(string.Format("RedTeam{0}", selectedFormationIndex), Vector3.zero, Quaternion.identity, 0);

            var countryCode = GM.instance.Countries.GetCountryWithId(GM.instance.MultiplayerCountry).countryCode;
            Texture jerseyTexture = Resources.Load<Texture>(string.Format("Jerseys/{0}", countryCode));
            // A missing Jerseys resource loads as null and keeps the prefab's texture; otherwise
            // every direct child of the team must have a Renderer.
            if (jerseyTexture)
            {
                foreach (Transform child in teamGO.transform)
                {
                    Renderer childRenderer = child.gameObject.GetComponent<Renderer>();
                    childRenderer.material.SetTexture("_MainTex", jerseyTexture);
                }
            }

            MatchManagerMultiplayer.instance.HomeFlag.overrideSprite = Resources.Load<Sprite>(string.Format("Flags/{0}", countryCode));
            MatchManagerMultiplayer.instance.HomeName.text = countryCode;
            // The other client shows this code as its own opponent and recolors both teams with
            // it.
            photonView.RPC("SetRemotePlayerJerseys", PhotonTargets.Others, countryCode);
            
            // Deactivate blue goal trigger
            var blueGoalTrigger = GameObject.Find("BlueGoalTrigger");
            // The master client disables BlueGoalTrigger and the guest disables RedGoalTrigger, so
            // each client keeps one of the two triggers active.
            if (blueGoalTrigger != null)
            {
                blueGoalTrigger.SetActive(false);
            }

            // Removing earlier red or blue controllers keeps a repeated setup, such as after a
            // restart, from leaving both on the Controller object.
            CleanPreviosControllers(controllerObject);

            controllerObject.AddComponent<GameControllerMultiplayerRed>();
        }
        else
        {
            GameObject teamGO = PhotonNetwork.Instantiate(string.Format("BlueTeam{0}", selectedFormationIndex), Vector3.zero, Quaternion.identity, 0);
            
            var countryCode = GM.instance.Countries.GetCountryWithId(GM.instance.MultiplayerCountry).countryCode;
            Texture jerseyTexture = Resources.Load<Texture>(string.Format("Jerseys/{0}", countryCode));
            if (jerseyTexture)
            {
                foreach (Transform child in teamGO.transform)
                {
                    Renderer childRenderer = child.gameObject.GetComponent<Renderer>();
                    childRenderer.material.SetTexture("_MainTex", jerseyTexture);
                }
            }

            MatchManagerMultiplayer.instance.AwayFlag.overrideSprite = Resources.Load<Sprite>(string.Format("Flags/{0}", countryCode));
            MatchManagerMultiplayer.instance.AwayName.text = countryCode;
            photonView.RPC("SetRemotePlayerJerseys", PhotonTargets.Others, countryCode);

            // Deactivate red goal trigger
            var redGoalTrigger = GameObject.Find("RedGoalTrigger");
            if (redGoalTrigger != null)
            {
                redGoalTrigger.SetActive(false);
            }

            CleanPreviosControllers(controllerObject);
            controllerObject.AddComponent<GameControllerMultiplayerBlue>();
        }

        if (!PhotonNetwork.isMasterClient)
        {
            // Negating x and z and adding 180 degrees of yaw turns each camera half a turn about
            // the vertical axis through the origin. For example, a camera at (3, 10, -20) with yaw
            // 0 ends at (-3, 10, 20) with yaw 180.
            Camera[] cameras = FindObjectsOfType<Camera>();
            foreach (var camera in cameras)
            {
                // Mirror the camera position on the x- and z-axis, since the blue team is at the opposite goal
                Vector3 adjustedPositionVector = new Vector3(-camera.transform.position.x,
                    camera.transform.position.y,
                    -camera.transform.position.z);

                // Rotate camera by 180 degrees on the y-axis
                Quaternion adjustedRotation = Quaternion.Euler(camera.transform.eulerAngles.x,
                    camera.transform.eulerAngles.y + 180,
                    camera.transform.eulerAngles.z);

                camera.transform.position = adjustedPositionVector;
                camera.transform.rotation = adjustedRotation;
            }
        }

        // Every client starts its own coin toss; the result arrives later through
        // SetCoinTossResult.
        MatchManagerMultiplayer.instance.StartCoinToss();
    }

    [PunRPC]
    public void RestartLevel()
    {
        // Reloading reruns Start, whose two-player branch starts a new setup; each client reloads
        // only when it receives this RPC.
        PhotonNetwork.LoadLevel(SceneManager.GetActiveScene().name);
    }

    [PunRPC]
    public void SetCoinTossResult(int coinTossOutcome)
    {
        // Outcome 1 is red team, which is master client
        Vector3 ballStartPosition;

        // Any outcome other than 1 counts as a win for blue. The two rotations differ by a half
        // turn on x, which flips the coin to its other face.
        if (coinTossOutcome == 1)
        {
            // Red player wins coin toss
            coin.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);

            ballStartPosition = Globals.PlayerPositions.RedPlayerBallResetPosition;
        }
        else
        {
            // Blue player wins coin toss
            coin.transform.localRotation = Quaternion.Euler(180f, 180f, 0f);

            ballStartPosition = Globals.PlayerPositions.BluePlayerBallResetPosition;
        }
        
        SoundManager.instance.StopCoinTossSound();
        SoundManager.instance.PlayCoinDropSound();
        // The ball position is chosen now but used only when the coroutine starts the match.
        StartCoroutine(HideCoinAndStartMatch(ballStartPosition));
    }

    [PunRPC]
    public void SetBallVectorsBeforeFreeze(Vector3 position, Vector3 velocity, Quaternion rotation)
    {
        // These values are only stored here for MatchManagerMultiplayer to use.
        MatchManagerMultiplayer.instance.ShotBallPosition = position;
        MatchManagerMultiplayer.instance.ShotBallVelocity = velocity;
        MatchManagerMultiplayer.instance.ShotBallRotation = rotation;
    }

    [PunRPC]
    public void PerformBallReset(Vector3 resetPosition)
    {
        SoundManager.instance.PlayWhistleShort();
        MatchManagerMultiplayer.instance.ResetBallPosition(resetPosition);
    }

    [PunRPC]
    public void PlaySpringSoundOverNetwork(float forceMagnitude)
    {
        SoundManager.instance.PlaySpringSound(forceMagnitude);
    }

    [PunRPC]
    public void SetRemotePlayerJerseys(string countryCode)
    {
        // The tags give fixed colours: red is always the master's team, so on the guest the red
        // players are the opponent's even though they get the home kit.
        List<GameObject> redTeamMembers = GameObject.FindGameObjectsWithTag("red_team").ToList();
        List<GameObject> blueTeamMembers = GameObject.FindGameObjectsWithTag("blue_team").ToList();

        // The master client receives the guest's code and shows it as away; the guest receives the
        // master's code and shows it as home.
        if (PhotonNetwork.isMasterClient)
        {
            MatchManagerMultiplayer.instance.AwayFlag.overrideSprite = Resources.Load<Sprite>(string.Format("Flags/{0}", countryCode));
            MatchManagerMultiplayer.instance.AwayName.text = countryCode;
        }
        else
        {
            MatchManagerMultiplayer.instance.HomeFlag.overrideSprite = Resources.Load<Sprite>(string.Format("Flags/{0}", countryCode));
            MatchManagerMultiplayer.instance.HomeName.text = countryCode;
        }

        // Both kits are requested with the pair of codes read back from the name texts. A null
        // texture leaves that team's current material unchanged.
        var homeCountryCode = MatchManagerMultiplayer.instance.HomeName.text;
        var awayCountryCode = MatchManagerMultiplayer.instance.AwayName.text;

        Texture homeJerseyTexture = KitService.HomeKit(homeCountryCode, awayCountryCode);
        Texture awayJerseyTexture = KitService.AwayKit(homeCountryCode, awayCountryCode);

        if (homeJerseyTexture)
        {
            foreach (var player in redTeamMembers)
            {
                Renderer childRenderer = player.GetComponent<Renderer>();
                childRenderer.material.SetTexture("_MainTex", homeJerseyTexture);
            }
        }

        if (awayJerseyTexture)
        {
            foreach (var player in blueTeamMembers)
            {
                Renderer childRenderer = player.GetComponent<Renderer>();
                childRenderer.material.SetTexture("_MainTex", awayJerseyTexture);
            }
        }
    }

    IEnumerator HideCoinAndStartMatch(Vector3 ballStartPosition)
    {
        // Wait for the coin to drop
        yield return new WaitForSeconds(3);

        // The three-second wait gives the coin time to land before the coin view is hidden and
        // play begins.
        coinCanvas.SetActive(false);
        coinCamera.SetActive(false);

        // Start the match
        MatchManagerMultiplayer.instance.StartMatch(ballStartPosition);
    }

    // Clean other controller components
    private void CleanPreviosControllers(GameObject controllerObject)
    {
        // Destroy on a component takes effect at the end of the frame, so an old controller can
        // still exist next to the newly added one for the rest of that frame.
        var redController = controllerObject.GetComponent<GameControllerMultiplayerRed>();
        var blueController = controllerObject.GetComponent<GameControllerMultiplayerBlue>();

        if (blueController != null)
        {
            Destroy(blueController);
        }
        if (redController != null)
        {
            Destroy(redController);
        }
    }
}
