/*
 * Base for the game's tests. The constructor resets shared static state, starts a server and loads
 * the scene, and the helpers move the game forward by stepping Engine frames. Frames steps a fixed
 * amount of game time, while Until, Settle and Next also sleep so that server traffic can arrive
 * between steps. The helpers build on each other: Spawn uses Join, Opponent uses Spawn, Other and
 * Enter, and Event uses Next. Dispose undoes the console redirect and closes the peers and the
 * server.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using ExitGames.Client.Photon;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game's scene 1 against its own server stand-in on a free loopback port, and steps
// frames without real-time pacing. Other players are plain client connections.
public abstract class Play : IDisposable
{
    /// <summary>
    /// Calls Scenes.Register once, before any test constructor runs.
    /// </summary>
    static Play() => Scenes.Register();

    /// <summary>
    /// Replaced by Serve; a test can stop it to cut the client off.
    /// </summary>
    protected PhotonServer server;
    /// <summary>
    /// The peers made by Other, closed in Dispose.
    /// </summary>
    readonly List<NetworkingPeer> peers = new List<NetworkingPeer>();
    readonly StringWriter output = new StringWriter();
    /// <summary>
    /// The writer in place before the redirect, restored in Dispose.
    /// </summary>
    readonly TextWriter console = Console.Out;

    protected Play()
    {
        // The redirect comes first, so anything logged during setup reaches Output.
        Console.SetOut(output);
        // Serve runs before LoadLevel, so the port is set before the scene starts.
        Serve(10);
        // Clears the static kills field of Kills by reflection, so kill-feed lines don't carry
        // over from an earlier test.
        typeof(Kills).GetField("kills", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        openWindow.remoteUrl = string.Empty;
        Input.axes.Clear();
        Input.held.Clear();
        Screen.SetResolution(800, 600, false);
        Application.LoadLevel(1);
    }

    public void Dispose()
    {
        if (PhotonNetwork.connected)
        {
            PhotonNetwork.Disconnect();
            // One step after disconnecting, before the peers and server close.
            Engine.Step();
        }
        PhotonNetwork.OnEventCall = null;
        peers.ForEach(p => p.Close());
        server.Stop();
        Console.SetOut(console);
    }

    protected string Output => output.ToString();
    protected static PlayerController Controller => Find("Playing").GetComponent<PlayerController>();
    protected static GameObject Find(string path) => Program.Find(path);
    protected static bool Active(string path) => Find(path).activeInHierarchy;
    protected static void Command(string line) => Program.Command(line);

    protected void Serve(int maxClients)
    {
        server?.Stop();
        // Port 0 lets the server pick a free port, which is read back from Port.
        server = new PhotonServer(0, maxClients);
        PhotonNetwork.PhotonServerSettings.ServerPort = server.Port;
    }

    protected static void Frames(float seconds)
    {
        // Seconds over Time.deltaTime, rounded; with a deltaTime of 0.02, Frames(0.9f) steps 45
        // frames.
        for (int i = (int)Math.Round(seconds / Time.deltaTime); i > 0; i--) Engine.Step();
    }

    // Steps frames, giving the network time, until the condition holds.
    protected static void Until(Func<bool> condition)
    {
        // Gives up after 10 seconds of wall time, so the final Assert fails the test instead of
        // letting it hang.
        for (var clock = Stopwatch.StartNew(); !condition() && clock.ElapsedMilliseconds < 10000; Thread.Sleep(1)) Engine.Step();
        Assert.True(condition());
    }

    // A few frames that give the network time.
    protected static void Settle()
    {
        for (int i = 0; i < 10; i++)
        {
            // About 50 ms of wall time in all.
            Thread.Sleep(5);
            Engine.Step();
        }
    }

    protected static void Join() => Until(() => Active("JoinedRoom"));

    protected static Transform Spawn()
    {
        Join();
        Command("click JoinedRoom/AK47");
        Frames(0.5f);
        return Controller.playerTransform;
    }

    // Another player in the game's room; returns its actor number.
    protected int Other(string name, out NetworkingPeer peer)
    {
        peer = new NetworkingPeer("127.0.0.1", server.Port);
        peers.Add(peer);
        Next(peer, "connected");
        peer.Send("random", new Hashtable { ["name"] = name });
        int id = (int)Next(peer, "joined")[2];
        // Also stops waiting once the local client is in no room.
        Until(() => PhotonNetwork.room == null || PhotonNetwork.playerList.Any(p => p.ID == id));
        return id;
    }

    protected static object[] Next(NetworkingPeer peer, string kind, Func<object[], bool> match = null)
    {
        for (var clock = Stopwatch.StartNew(); clock.ElapsedMilliseconds < 10000; Thread.Sleep(1))
        {
            // Drains the queue: messages of another kind, or ones the filter rejects, are dropped
            // and no later Next can see them.
            while (peer.received.TryDequeue(out object[] m))
                if (kind.Equals(m?[0]) && (match == null || match(m))) return m;
            Engine.Step();
        }
        // Throws rather than asserting, naming the kind it waited for.
        throw new TimeoutException("no " + kind);
    }

    protected static object[] Event(NetworkingPeer peer, byte code) => Next(peer, "event", m => (byte)m[1] == code);
    protected static void Raise(NetworkingPeer peer, byte code, Hashtable content) => peer.Send("event", code, content);
    // The local player spawned with another player standing at the spawn point; returns its actor number.
    protected int Opponent(out NetworkingPeer peer)
    {
        Spawn();
        int id = Other("bob", out peer);
        Enter(peer, id);
        return id;
    }

    // Another player's object at the spawn point; returns the local copy.
    protected static Transform Enter(NetworkingPeer peer, int owner)
    {
        // View id owner*1000+1, for example 2001 for actor 2; view updates for this object use the
        // same id.
        peer.Send("inst", owner * 1000 + 1, "Main/PlayerAK47", 0f, 0f, 0f, 0f, 0f, 0f, 1f);
        PhotonView copy = null;
        Until(() => (copy = Object.FindObjectsOfType(typeof(PhotonView)).Cast<PhotonView>().FirstOrDefault(v => v.ownerId == owner)) != null);
        return copy.transform;
    }
}
