using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// `opponent join|leave|host` and `opponent rpc OBJECT METHOD [ARGS]`: the other player of the
/// network stand-in. Each answer also lists (and drops) what was sent to the opponent since the last one.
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
        else
        {
            output.AppendLine("usage: opponent join|leave|host, opponent rpc OBJECT METHOD [ARGS]");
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
        return PhotonNetwork.DeliverOpponentRpc(target, method, values)
            ? string.Format("opponent called {0}.{1}", objectName, method)
            : "no opponent in the room";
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
