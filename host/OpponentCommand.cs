using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// `opponent join|leave|host`, `opponent rpc OBJECT METHOD [ARGS]`, `opponent state OBJECT [VALUES]`
/// and `opponent give|take OBJECT`: the other player of the network stand-in. Each answer also lists
/// (and drops) what was sent to the opponent since the last one.
/// </summary>
static partial class Scenes
{
    public static string Opponent(string[] args)
    {
        if (args.Length > 0 && args[0] == "opponent")
        {
            args = args.Skip(1).ToArray();
        }
        string verb = args.Length > 0 ? args[0] : "";
        var output = new StringBuilder();
        if (verb == "join")
        {
            output.AppendLine(PhotonNetwork.OpponentJoins() ? "opponent joined the room" : "no room with a free place");
        }
        else if (verb == "leave")
        {
            output.AppendLine(PhotonNetwork.OpponentLeaves() ? "opponent left" : "no opponent");
        }
        else if (verb == "host")
        {
            output.AppendLine(PhotonNetwork.OpenOpponentRoom() ? "opponent hosts an open room" : "cannot host now");
        }
        else if (verb == "rpc" && args.Length >= 3)
        {
            output.AppendLine(OpponentRpc(args[1], args[2], args.Skip(3).ToArray()));
        }
        else if (verb == "state" && args.Length >= 2)
        {
            output.AppendLine(OpponentState(args[1], args.Skip(2).ToArray()));
        }
        else if ((verb == "give" || verb == "take") && args.Length == 2)
        {
            output.AppendLine(OpponentTransfers(args[1], verb == "give"));
        }
        else
        {
            output.AppendLine("usage: opponent join|leave|host, opponent rpc OBJECT METHOD [ARGS], opponent state OBJECT [VALUES], opponent give|take OBJECT");
        }
        foreach (var sent in PhotonNetwork.SentToOthers)
        {
            output.AppendLine("sent to opponent: " + sent);
        }
        PhotonNetwork.SentToOthers.Clear();
        return output.ToString().TrimEnd();
    }

    static string OpponentRpc(string objectName, string method, string[] texts)
    {
        var target = GameObject.Find(objectName);
        if (target == null)
        {
            return "no active object " + objectName;
        }
        // The opponent sends typed values: each text is read as the [PunRPC] method's parameter type.
        var rpc = target.GetComponents<Component>()
            .SelectMany(c => c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            .FirstOrDefault(m => m.Name == method && m.IsDefined(typeof(PunRPC), true) && m.GetParameters().Length == texts.Length);
        if (rpc == null)
        {
            return string.Format("no [PunRPC] {0} with {1} arguments on {2}", method, texts.Length, objectName);
        }
        var parameters = rpc.GetParameters();
        var values = new object[texts.Length];
        for (int i = 0; i < texts.Length; i++)
        {
            values[i] = ParseRpcValue(texts[i], parameters[i].ParameterType);
        }
        if (!PhotonNetwork.DeliverOpponentRpc(target, method, values))
        {
            return "no opponent in the room";
        }
        // His RPCs go to all, so his own copy runs it too.
        OpponentRuns(method, values);
        return string.Format("opponent called {0}.{1}", objectName, method);
    }

    // The opponent's copy of the game runs the setup it sends or gets: he instantiates his team over the
    // network (red when he is the master, blue when he is the guest), so it appears here as well.
    static void OpponentRuns(string method, object[] args)
    {
        if (method == "SetupGameObjectsAndStartGame")
        {
            PhotonNetwork.OpponentInstantiate(string.Format("{0}Team{1}", PhotonNetwork.isMasterClient ? "Blue" : "Red", args[0]));
        }
    }

    // With values: the state he serialized for his view, read here (each value typed like the one this side's copy
    // writes). Without: the state this side's copy writes, what he gets while the view is ours.
    static string OpponentState(string objectName, string[] texts)
    {
        var target = GameObject.Find(objectName);
        var view = target != null ? target.GetComponent<PhotonView>() : null;
        if (view == null)
        {
            return "no active networked object " + objectName;
        }
        object[] own = PhotonNetwork.WriteState(view);
        if (texts.Length == 0)
        {
            return string.Format("{0} {1}: {2}", objectName, view.isMine ? "sends" : "shows", string.Join(" ", own.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture))));
        }
        if (texts.Length != own.Length)
        {
            return string.Format("{0} takes {1} values: {2}", objectName, own.Length, string.Join(" ", own.Select(v => v.GetType().Name)));
        }
        var values = texts.Select((text, i) => ParseRpcValue(text, own[i].GetType())).ToArray();
        return PhotonNetwork.DeliverOpponentState(view, values)
            ? string.Format("opponent sent the state of {0}", objectName)
            : view.isMine ? objectName + " is yours: he takes your state" : "no opponent in the room";
    }

    static string OpponentTransfers(string objectName, bool toUs)
    {
        var target = GameObject.Find(objectName);
        var view = target != null ? target.GetComponent<PhotonView>() : null;
        if (view == null || PhotonNetwork.otherPlayers.Length == 0)
        {
            return view == null ? "no active networked object " + objectName : "no opponent in the room";
        }
        view.TransferOwnership(toUs ? PhotonNetwork.player.ID : PhotonNetwork.otherPlayers[0].ID);
        return string.Format("{0} is now {1}", objectName, toUs ? "yours" : "his");
    }

    static object ParseRpcValue(string text, Type type)
    {
        if (type == typeof(Vector3) || type == typeof(Quaternion))
        {
            var v = text.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            var vector = new Vector3(v[0], v[1], v[2]);
            return type == typeof(Vector3) ? (object)vector : Quaternion.Euler(vector);
        }
        return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }
}
