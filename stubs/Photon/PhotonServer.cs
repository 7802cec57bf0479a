// Stand-in for Photon's game server: a relay on loopback that keeps rooms, their players and properties,
// passes events, networked objects and view updates to the other players of a room, and refuses clients
// past its maximum. The master client of a room is its lowest actor number, as each client works out.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ExitGames.Client.Photon;

public class PhotonServer
{
    class Actor { public NetworkingPeer peer; public int id; public Hashtable properties; public GameRoom room; }

    class GameRoom
    {
        public string name;
        public bool open, visible;
        public int maxPlayers, nextActor = 1;
        public Hashtable properties;
        public List<Actor> actors = new List<Actor>();
        public List<object[]> instantiations = new List<object[]>();
    }

    readonly TcpListener listener;
    readonly int maxClients;
    readonly Dictionary<NetworkingPeer, Actor> clients = new Dictionary<NetworkingPeer, Actor>();
    readonly List<GameRoom> rooms = new List<GameRoom>();
    int roomCount;

    public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

    public PhotonServer(int port, int maxClients)
    {
        this.maxClients = maxClients;
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        new Thread(Accept) { IsBackground = true }.Start();
    }

    void Accept()
    {
        try
        {
            while (true)
            {
                var tcp = listener.AcceptTcpClient();
                lock (clients)
                {
                    var peer = new NetworkingPeer(tcp, Handle);
                    if (clients.Count >= maxClients)
                    {
                        peer.Send("full");
                        peer.Close();
                        continue;
                    }
                    clients[peer] = new Actor { peer = peer };
                    peer.Send("connected");
                }
            }
        }
        catch (Exception) { }
    }

    public void Stop()
    {
        listener.Stop();
        lock (clients) foreach (var peer in clients.Keys) peer.Close();
    }

    void Handle(NetworkingPeer peer, object[] m)
    {
        lock (clients)
        {
            if (!clients.TryGetValue(peer, out Actor a)) return;
            GameRoom room = a.room;
            switch (m?[0])
            {
                case null:
                    Leave(a);
                    clients.Remove(peer);
                    break;
                case "random":
                    // A room made with maxPlayers 0 is never found here, since no count is below
                    // 0, whereas Photon treats 0 as no limit.
                    room = rooms.Find(r => r.open && r.visible && r.actors.Count < r.maxPlayers);
                    if (room == null) peer.Send("nojoin");
                    else Join(a, room, (Hashtable)m[1]);
                    break;
                case "create":
                    room = new GameRoom
                    {
                        name = (string)m[1] ?? "room" + ++roomCount, open = (bool)m[2], visible = (bool)m[3],
                        maxPlayers = (int)m[4], properties = (Hashtable)m[5] ?? new Hashtable()
                    };
                    rooms.Add(room);
                    Join(a, room, (Hashtable)m[6]);
                    break;
                case "open": room.open = (bool)m[1]; break;
                case "roomprops":
                    room.properties.Merge((Hashtable)m[1]);
                    Others(a, "roomprops", m[1]);
                    break;
                case "playerprops":
                    a.properties.Merge((Hashtable)m[1]);
                    Others(a, "playerprops", a.id, m[1]);
                    break;
                case "event": Others(a, "event", m[1], m[2], a.id); break;
                case "inst":
                    var instantiation = new object[] { "inst", a.id }.Concat(m.Skip(1)).ToArray();
                    room.instantiations.Add(instantiation);
                    Others(a, instantiation);
                    break;
                case "destroy":
                    room.instantiations.RemoveAll(i => i[2].Equals(m[1]));
                    Others(a, m);
                    break;
                case "view": Others(a, m); break;
            }
        }
    }

    void Join(Actor a, GameRoom room, Hashtable properties)
    {
        a.room = room;
        a.id = room.nextActor++;
        a.properties = properties;
        Others(a, "enter", a.id, properties);
        room.actors.Add(a);
        a.peer.Send("joined", room.name, a.id, room.properties, room.actors.SelectMany(x => new object[] { x.id, x.properties }).ToArray());
        foreach (var instantiation in room.instantiations) a.peer.Send(instantiation);
    }

    // A leaving player's objects are dropped and the others told.
    void Leave(Actor a)
    {
        if (a.room == null) return;
        a.room.actors.Remove(a);
        // The leaving player's instantiations are always dropped, because CreateRoom never passes
        // cleanupCacheOnLeave; Photon keeps them when a room is created with it false.
        foreach (var instantiation in a.room.instantiations.Where(i => (int)i[1] == a.id).ToArray())
        {
            a.room.instantiations.Remove(instantiation);
            Others(a, "destroy", instantiation[2]);
        }
        Others(a, "left", a.id);
        if (a.room.actors.Count == 0) rooms.Remove(a.room);
    }

    void Others(Actor a, params object[] message)
    {
        foreach (var other in a.room.actors)
            if (other != a) other.peer.Send(message);
    }
}
