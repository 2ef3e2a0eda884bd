// Stand-in for Photon PUN (network server): a networked object's view (owner, RPCs, serialization) and
// the small types that go with it.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PhotonView : UnityEngine.MonoBehaviour
{
    const float SerializeInterval = 0.1f;
    // 0: a scene object, controlled by the master client.
    public int ownerId;
    float serializeTimer;

    public bool isMine
    {
        get { return PhotonNetwork.connected && (ownerId == PhotonNetwork.player.ID || (ownerId == 0 && PhotonNetwork.isMasterClient)); }
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonNetwork.SendRpc(this, methodName, target, parameters ?? new object[0]);
    }

    public void TransferOwnership(PhotonPlayer newOwner)
    {
        TransferOwnership(newOwner.ID);
    }

    public void TransferOwnership(int newOwnerId)
    {
        ownerId = newOwnerId;
    }

    // Ten times a second the owner writes its observed state for the other side. The opponent's copy
    // runs no physics here, so what he sends for the views he owns is the state this side has.
    void Update()
    {
        serializeTimer += Time.unscaledDeltaTime;
        if (serializeTimer < SerializeInterval || PhotonNetwork.otherPlayers.Length == 0)
        {
            return;
        }
        serializeTimer = 0;
        var stream = new PhotonStream(true);
        PhotonNetwork.Invoke(gameObject, "OnPhotonSerializeView", new object[] { stream, new PhotonMessageInfo() }, false);
        if (!isMine && stream.Count > 0)
        {
            stream.isWriting = false;
            PhotonNetwork.Invoke(gameObject, "OnPhotonSerializeView", new object[] { stream, new PhotonMessageInfo() }, false);
        }
    }
}

public class PhotonPlayer
{
    public int ID;
    public string name;

    public PhotonPlayer(int id, string name)
    {
        ID = id;
        this.name = name;
    }
}

public enum PhotonTargets
{
    All,
    Others,
    MasterClient,
    AllBuffered,
    OthersBuffered
}

public class PhotonStream
{
    readonly List<object> data = new List<object>();
    int readIndex;

    public PhotonStream(bool write)
    {
        isWriting = write;
    }

    public bool isWriting { get; internal set; }

    public int Count
    {
        get { return data.Count; }
    }

    public void SendNext(object obj)
    {
        data.Add(obj);
    }

    public object ReceiveNext()
    {
        return data[readIndex++];
    }

    public void Serialize<T>(ref T value)
    {
        if (isWriting)
        {
            SendNext(value);
        }
        else
        {
            value = (T)ReceiveNext();
        }
    }
}

public struct PhotonMessageInfo
{
}

public class RoomOptions
{
    public bool isVisible = true;
    public bool isOpen = true;
    public byte maxPlayers;
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}
