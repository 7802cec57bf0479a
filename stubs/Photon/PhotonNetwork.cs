// Stand-in for Photon's classic networking for Unity (the client side): connects over TCP to the server
// stand-in named in PhotonServerSettings.json and hands each callback by name to every active MonoBehaviour
// that has the method, during the engine's frame.
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.Json;
using ExitGames.Client.Photon;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    public class Hashtable : System.Collections.Generic.Dictionary<object, object>
    {
        public new object this[object key]
        {
            get => TryGetValue(key, out object value) ? value : null;
            set => base[key] = value;
        }

        internal void Merge(Hashtable changes)
        {
            foreach (var pair in changes.ToArray()) this[pair.Key] = pair.Value;
        }
    }
}

public enum DisconnectCause { Exception, MaxCcuReached }
public class TypedLobby { public static readonly TypedLobby Default = new TypedLobby(); }
public class RaiseEventOptions { public static readonly RaiseEventOptions Default = new RaiseEventOptions(); }
public struct PhotonMessageInfo { }

public class ServerSettings
{
    public string ServerAddress;
    public int ServerPort;
    public string AppID;
}

public class RoomOptions
{
    public bool isOpen, isVisible, cleanupCacheOnLeave;
    public int maxPlayers;
    public Hashtable customRoomProperties;
}

public class PhotonPlayer
{
    public int ID;
    public Hashtable customProperties;

    public PhotonPlayer(int id, Hashtable properties) { ID = id; customProperties = properties; }

    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        customProperties.Merge(propertiesToSet);
        if (this == PhotonNetwork.player && PhotonNetwork.room != null) PhotonNetwork.Send("playerprops", propertiesToSet);
    }
}

public class Room
{
    public string name;
    public Hashtable customProperties;
    internal System.Collections.Generic.List<PhotonPlayer> players = new System.Collections.Generic.List<PhotonPlayer>();

    public int playerCount => players.Count;
    /// <summary>
    /// Setting open here only sends the change and keeps no value; there is no getter, while PUN
    /// also stores it and lets it be read.
    /// </summary>
    public bool open { set => PhotonNetwork.Send("open", value); }

    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        customProperties.Merge(propertiesToSet);
        PhotonNetwork.Send("roomprops", propertiesToSet);
    }
}

public class PhotonView : MonoBehaviour
{
    public int viewID, ownerId;
    public Component observed;
    public bool isMine => ownerId == PhotonNetwork.player.ID;
}

public class PhotonStream
{
    public bool isWriting;
    internal System.Collections.Generic.List<object> data = new System.Collections.Generic.List<object>();
    int next;

    public void Serialize(ref float value) => value = Pass(value);
    public void Serialize(ref int value) => value = Pass(value);

    T Pass<T>(T value)
    {
        if (isWriting) data.Add(value);
        return isWriting ? value : (T)data[next++];
    }
}

// Services the connection once a frame, as the engine's Update.
public class PhotonHandler : MonoBehaviour
{
    void Update() => PhotonNetwork.Service();
}

public static class PhotonNetwork
{
    public delegate void EventCallback(byte eventCode, object content, int senderId);
    public static EventCallback OnEventCall;
    /// <summary>
    /// sendRate is never read in this stub, while in PUN it sets how often outgoing data is sent;
    /// here only sendRateOnSerialize paces view updates.
    /// </summary>
    public static int sendRate, sendRateOnSerialize = 10;
    public static bool autoJoinLobby;
    public static ServerSettings PhotonServerSettings = JsonSerializer.Deserialize<ServerSettings>(
        File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "PhotonServerSettings.json")), new JsonSerializerOptions { IncludeFields = true });
    public static PhotonPlayer player = new PhotonPlayer(-1, new Hashtable());
    public static Room room;
    static NetworkingPeer peer;
    static PhotonHandler handler;
    static int lastViewId;
    static float nextSerialize;
    static bool disconnecting;

    public static bool connected => peer != null;
    /// <summary>
    /// Same as connected in this stub; in PUN connectedAndReady is false while the client is still
    /// connecting or changing servers.
    /// </summary>
    public static bool connectedAndReady => connected;
    public static bool isMasterClient => room != null && room.players.Min(p => p.ID) == player.ID;
    public static PhotonPlayer[] playerList => room == null ? new[] { player } : room.players.ToArray();

    // Refused while a disconnect is still in progress, as the library connects only from the disconnected state.
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (disconnecting) return false;
        if (handler == null)
        {
            handler = new GameObject("PhotonMono").AddComponent<PhotonHandler>();
            Object.DontDestroyOnLoad(handler.gameObject);
        }
        try { peer = new NetworkingPeer(PhotonServerSettings.ServerAddress, PhotonServerSettings.ServerPort); }
        catch (SocketException) { return false; }
        return true;
    }

    // Leaves the room and closes the connection; the disconnect completes, and the scripts are told, at the
    // next service.
    public static void Disconnect()
    {
        peer.Close();
        Closed();
        disconnecting = true;
    }

    static void Closed()
    {
        peer = null;
        foreach (PhotonView view in Object.FindObjectsOfType(typeof(PhotonView))) Object.Destroy(view.gameObject);
        room = null;
        player.ID = -1;
    }

    public static bool JoinRandomRoom() => Send("random", player.customProperties);

    /// <summary>
    /// typedLobby and roomOptions.cleanupCacheOnLeave are not sent, unlike PUN, which uses both.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) =>
        Send("create", roomName, roomOptions.isOpen, roomOptions.isVisible, roomOptions.maxPlayers, roomOptions.customRoomProperties, player.customProperties);

    /// <summary>
    /// sendReliable and options are ignored: every event goes to all other players in the room,
    /// with no caching or receiver groups, whatever the options ask.
    /// </summary>
    public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options) =>
        Send("event", eventCode, eventContent);

    // Loads the prefab through Resources; its PhotonView gets a new view id owned by the local player.
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
    {
        // The group argument is ignored here; in PUN it sets the new object's interest group.
        int id = player.ID * 1000 + ++lastViewId;
        Send("inst", id, prefabName, position.x, position.y, position.z, rotation.x, rotation.y, rotation.z, rotation.w);
        return Spawn(player.ID, id, prefabName, position, rotation);
    }

    static GameObject Spawn(int owner, int id, string prefabName, Vector3 position, Quaternion rotation)
    {
        var go = (GameObject)Object.Instantiate(Resources.Load(prefabName), position, rotation);
        var view = go.GetComponent<PhotonView>();
        view.ownerId = owner;
        view.viewID = id;
        return go;
    }

    public static void Destroy(GameObject targetGo)
    {
        Send("destroy", targetGo.GetComponent<PhotonView>().viewID);
        Object.Destroy(targetGo);
    }

    internal static bool Send(params object[] message)
    {
        peer?.Send(message);
        return peer != null;
    }

    static void Callback(string methodName, object argument = null)
    {
        foreach (var go in Object.FindObjectsOfType(typeof(MonoBehaviour)).Select(c => ((Component)c).gameObject).Distinct())
            go.SendMessage(methodName, argument, SendMessageOptions.DontRequireReceiver);
    }

    static PhotonView View(object id) => Object.FindObjectsOfType(typeof(PhotonView)).Cast<PhotonView>().FirstOrDefault(v => v.viewID == (int)id);
    static PhotonPlayer Player(object id) => room.players.Find(p => p.ID == (int)id);

    internal static void Service()
    {
        while (peer != null && peer.received.TryDequeue(out object[] m)) Handle(m);
        if (disconnecting)
        {
            disconnecting = false;
            Callback("OnDisconnectedFromPhoton");
        }
        if (room == null || Time.time < nextSerialize) return;
        nextSerialize = Time.time + 1f / sendRateOnSerialize;
        foreach (PhotonView view in Object.FindObjectsOfType(typeof(PhotonView)))
        {
            if (!view.isMine) continue;
            var stream = new PhotonStream { isWriting = true };
            view.observed.Send("OnPhotonSerializeView", stream, new PhotonMessageInfo());
            Send("view", view.viewID, stream.data.ToArray());
        }
    }

    static void Handle(object[] m)
    {
        switch (m?[0])
        {
            case null:
                Closed();
                Callback("OnConnectionFail", DisconnectCause.Exception);
                Callback("OnDisconnectedFromPhoton");
                break;
            case "connected": Callback("OnConnectedToMaster"); break;
            case "full":
                peer.Close();
                peer = null;
                Callback("OnPhotonMaxCccuReached");
                Callback("OnConnectionFail", DisconnectCause.MaxCcuReached);
                break;
            case "nojoin": Callback("OnPhotonRandomJoinFailed"); break;
            case "joined":
                room = new Room { name = (string)m[1], customProperties = (Hashtable)m[3] };
                player.ID = (int)m[2];
                var list = (object[])m[4];
                for (int i = 0; i < list.Length; i += 2)
                    room.players.Add((int)list[i] == player.ID ? player : new PhotonPlayer((int)list[i], (Hashtable)list[i + 1]));
                Callback("OnJoinedRoom");
                break;
            case "enter":
                var entered = new PhotonPlayer((int)m[1], (Hashtable)m[2]);
                room.players.Add(entered);
                Callback("OnPhotonPlayerConnected", entered);
                break;
            case "left":
                var left = Player(m[1]);
                room.players.Remove(left);
                Callback("OnPhotonPlayerDisconnected", left);
                break;
            case "roomprops":
                room.customProperties.Merge((Hashtable)m[1]);
                Callback("OnPhotonCustomRoomPropertiesChanged", m[1]);
                break;
            case "playerprops":
                var changed = Player(m[1]);
                changed.customProperties.Merge((Hashtable)m[2]);
                Callback("OnPhotonPlayerPropertiesChanged", new[] { changed, m[2] });
                break;
            case "event": OnEventCall?.Invoke((byte)m[1], m[2], (int)m[3]); break;
            case "inst":
                Spawn((int)m[1], (int)m[2], (string)m[3], new Vector3((float)m[4], (float)m[5], (float)m[6]),
                    new Quaternion((float)m[7], (float)m[8], (float)m[9], (float)m[10]));
                break;
            case "destroy":
                var destroyed = View(m[1]);
                if (destroyed != null) Object.Destroy(destroyed.gameObject);
                break;
            case "view":
                var stream = new PhotonStream();
                stream.data.AddRange((object[])m[2]);
                View(m[1])?.observed.Send("OnPhotonSerializeView", stream, new PhotonMessageInfo());
                break;
        }
    }
}
