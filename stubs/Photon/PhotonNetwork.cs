// Stand-in for Photon PUN (network server): a local room with no server. Connecting joins the lobby,
// joining a random room fails until one is open, creating a room makes us its master; the host's
// stand-in-only calls bring an opponent in or take him out, open a room he hosts and deliver his RPCs,
// his network instantiations and the serialized state of the views he owns.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class PhotonNetwork
{
    const int LocalPing = 20;
    static readonly List<PhotonPlayer> room = new List<PhotonPlayer>();
    static PhotonPlayer opponent;
    static bool opponentRoomOpen;

    public static bool automaticallySyncScene;
    public static bool connected { get; private set; }
    public static PhotonPlayer player { get; private set; } = new PhotonPlayer(-1, "");
    public static PhotonPlayer[] playerList { get { return room.ToArray(); } }
    public static PhotonPlayer[] otherPlayers { get { return room.Where(p => p != player).ToArray(); } }
    public static bool isMasterClient { get { return room.Count > 0 && room.OrderBy(p => p.ID).First() == player; } }
    public static int countOfPlayers { get { return connected ? (opponent != null ? 2 : 1) : 0; } }
    public static string playerName { get { return player.name; } set { player.name = value; } }

    // Stand-in only: "Object.Method(args)" of every RPC that went to the opponent.
    public static readonly List<string> SentToOthers = new List<string>();
    // Stand-in only: told of each RPC that reaches the opponent (method, args), after it ran here.
    public static Action<string, object[]> OpponentReceives;

    public static bool ConnectUsingSettings(string gameVersion)
    {
        connected = true;
        // The lobby is joined on connecting (PUN's autoJoinLobby), so OnJoinedLobby follows, not OnConnectedToMaster.
        Raise("OnJoinedLobby");
        return true;
    }

    public static bool JoinRandomRoom()
    {
        return JoinRandomRoom(null, 0);
    }

    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        if (!connected || room.Count > 0)
        {
            return false;
        }
        if (!opponentRoomOpen)
        {
            Raise("OnPhotonRandomJoinFailed", (object)new object[] { (short)32760, "No match found" });
            return true;
        }
        opponentRoomOpen = false;
        room.Add(opponent);
        player.ID = 2;
        room.Add(player);
        Raise("OnJoinedRoom");
        return true;
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!connected || room.Count > 0)
        {
            return false;
        }
        player.ID = 1;
        room.Add(player);
        Raise("OnJoinedRoom");
        return true;
    }

    public static void Disconnect()
    {
        connected = false;
        room.Clear();
        player.ID = -1;
        if (!opponentRoomOpen)
        {
            opponent = null;
        }
    }

    public static void LoadLevel(string levelName)
    {
        SceneManager.LoadScene(levelName);
    }

    public static int GetPing()
    {
        return connected ? LocalPing : 0;
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        return Create(prefabName, position, rotation, player.ID);
    }

    // Stand-in only: the opponent's PhotonNetwork.Instantiate creates the object here too, his views owned by him.
    public static GameObject OpponentInstantiate(string prefabName)
    {
        return OpponentInRoom ? Create(prefabName, Vector3.zero, Quaternion.identity, opponent.ID) : null;
    }

    static GameObject Create(string prefabName, Vector3 position, Quaternion rotation, int ownerId)
    {
        var prefab = Resources.Load(prefabName) as GameObject;
        if (prefab == null)
        {
            Debug.LogError("PhotonNetwork.Instantiate: no prefab " + prefabName);
            return null;
        }
        var go = UnityEngine.Object.Instantiate(prefab, position, rotation);
        foreach (var view in go.GetComponentsInChildren<PhotonView>(true))
        {
            view.ownerId = ownerId;
        }
        return go;
    }

    // Stand-in only: a new game starts with no connection and no opponent.
    public static void Reset()
    {
        Disconnect();
        opponent = null;
        opponentRoomOpen = false;
        SentToOthers.Clear();
    }

    // Stand-in only: the opponent joins our room (we must be alone in it).
    public static bool OpponentJoins()
    {
        if (room.Count != 1)
        {
            return false;
        }
        opponent = new PhotonPlayer(room.Max(p => p.ID) + 1, "Opponent");
        room.Add(opponent);
        Raise("OnPhotonPlayerConnected", opponent);
        return true;
    }

    // Stand-in only: the opponent leaves the room (or closes the room he opened).
    public static bool OpponentLeaves()
    {
        if (opponentRoomOpen)
        {
            opponentRoomOpen = false;
            opponent = null;
            return true;
        }
        if (opponent == null || !room.Remove(opponent))
        {
            return false;
        }
        var left = opponent;
        opponent = null;
        Raise("OnPhotonPlayerDisconnected", left);
        return true;
    }

    // Stand-in only: the opponent hosts an open room, so our next random join enters it as second player.
    public static bool OpenOpponentRoom()
    {
        if (room.Count > 0 || opponentRoomOpen)
        {
            return false;
        }
        opponent = new PhotonPlayer(1, "Opponent");
        opponentRoomOpen = true;
        return true;
    }

    // Stand-in only: the opponent's RPC reaches the target's [PunRPC] method here.
    public static bool DeliverOpponentRpc(GameObject target, string method, object[] args)
    {
        return OpponentInRoom && target != null && Invoke(target, method, args, true);
    }

    // Stand-in only: the state the opponent serialized for a view he owns is read by its OnPhotonSerializeView here.
    public static bool DeliverOpponentState(PhotonView view, object[] values)
    {
        if (!OpponentInRoom || view.isMine)
        {
            return false;
        }
        var stream = new PhotonStream(false);
        foreach (var value in values)
        {
            stream.SendNext(value);
        }
        return Invoke(view.gameObject, "OnPhotonSerializeView", new object[] { stream, new PhotonMessageInfo() }, false);
    }

    // Stand-in only: what this side's copy of the view writes (what its owner sends to the other side).
    public static object[] WriteState(PhotonView view)
    {
        var stream = new PhotonStream(true);
        Invoke(view.gameObject, "OnPhotonSerializeView", new object[] { stream, new PhotonMessageInfo() }, false);
        return stream.Values;
    }

    static bool OpponentInRoom
    {
        get { return opponent != null && room.Contains(opponent); }
    }

    internal static void SendRpc(PhotonView view, string method, PhotonTargets target, object[] args)
    {
        bool remote = OpponentInRoom;
        if (remote)
        {
            SentToOthers.Add(string.Format("{0}.{1}({2})", view.gameObject.name, method, string.Join(", ", args.Select(a => Convert.ToString(a, System.Globalization.CultureInfo.InvariantCulture)))));
        }
        if (target == PhotonTargets.All && !Invoke(view.gameObject, method, args, true))
        {
            Debug.LogError(string.Format("PhotonView.RPC: no [PunRPC] {0} on {1}", method, view.gameObject.name));
        }
        if (remote && OpponentReceives != null)
        {
            OpponentReceives(method, args);
        }
    }

    // Runs the method (with [PunRPC] when rpc) on each of the target's components that has it.
    internal static bool Invoke(GameObject target, string method, object[] args, bool rpc)
    {
        bool found = false;
        foreach (var component in target.GetComponents<Component>().ToArray())
        {
            var m = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length && (!rpc || x.IsDefined(typeof(PunRPC), true)));
            if (m != null)
            {
                found = true;
                Call(component, m, args);
            }
        }
        return found;
    }

    // Photon callbacks go to every active behaviour that has a method of that name, as SendMessage does.
    static void Raise(string callback, params object[] args)
    {
        foreach (var behaviour in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
        {
            var m = behaviour.GetType().GetMethod(callback, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m != null && m.GetParameters().Length == args.Length)
            {
                Call(behaviour, m, args);
            }
        }
    }

    static void Call(object target, MethodInfo m, object[] args)
    {
        try
        {
            m.Invoke(target, args);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
    }
}
