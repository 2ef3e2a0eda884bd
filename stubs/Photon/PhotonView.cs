// Stand-in for Photon PUN (network server): a networked object's view (owner, RPCs) and the small types
// that go with it. Serialization runs when a state crosses: PhotonNetwork.WriteState / DeliverOpponentState.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PhotonView : UnityEngine.MonoBehaviour
{
    // 0: a scene object, controlled by the master client.
    public int ownerId;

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
        // Only the local ownerId changes here; PUN also sends the new owner to the other clients.
        ownerId = newOwnerId;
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

/// <summary>
/// PUN also has MasterClient and buffered targets such as AllBuffered.
/// </summary>
public enum PhotonTargets
{
    All,
    Others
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

    internal object[] Values
    {
        get { return data.ToArray(); }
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
