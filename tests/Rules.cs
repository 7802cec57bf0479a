/*
 * Pins down the rules that Jobs' scenarios depend on by setting a condition directly and checking
 * the exact limit that follows. The conditions are a changed weapon field, an overlong chat line,
 * a burst of kills, or a room made or closed by a raw peer. Some tests build their own
 * NetworkingPeer so that the room exists before the local client joins.
 */
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;

// The rules that the jobs rest on.
public class Rules : Play
{
    [Fact]
    public void ReloadAfterAttackBeforeReloadShotsStopsFiringUntilDone()
    {
        Opponent(out var peer);
        // Lowered to 3 so that the reload starts within one second of fire, after exactly 3 events
        // reach bob.
        Controller.weapon.attackBeforeReload = 3;
        Input.axes["Fire1"] = 1;
        Frames(1);
        Settle();
        Assert.True(Controller.weapon.isReloading());
        Assert.Equal(3, peer.received.Count(m => m[0].Equals("event")));
        Input.axes["Fire1"] = 0;
        // The reload is over within 2.5 seconds of release.
        Frames(2.5f);
        Assert.False(Controller.weapon.isReloading());
    }

    [Fact]
    public void ChatIsCappedAtSeventyCharacters()
    {
        Spawn();
        Other("bob", out var peer);
        Command("type \\n");
        Frames(0.02f);
        // Of 80 typed characters, only the first 70 are sent and stored, behind the name prefix.
        Command("type " + new string('a', 80) + "\\n");
        Frames(0.02f);
        Assert.Equal(new string('a', 70), ((Hashtable)Event(peer, 4)[2])["m"]);
        Assert.Equal(AbstractActionClient.instance.myCurrentName + ": " + new string('a', 70), Chat.messages[0]);
    }

    [Fact]
    public void KillFeedKeepsTheLastSixLines()
    {
        Spawn();
        Other("bob", out var peer);
        // Seven kills are credited, but the feed keeps only six lines.
        for (int i = 0; i < 7; i++) Raise(peer, 2, new Hashtable { ["p"] = PhotonNetwork.player.ID });
        Until(() => Controller.myCurrentScore == 7);
        Frames(0.02f);
        Assert.Equal(6, GUI.drawn.Count(t => t.EndsWith(" killed bob")));
    }

    [Fact]
    public void OnlyTheMasterCountsDownAndTheHudPadsSeconds()
    {
        var peer = new NetworkingPeer("127.0.0.1", server.Port);
        Next(peer, "connected");
        // bob creates the room first, with 65 seconds left, so the local client joins it as a
        // non-master.
        peer.Send("create", null, true, true, 20, new Hashtable { ["timeleft"] = 65 }, new Hashtable { ["name"] = "bob" });
        Next(peer, "joined");
        Spawn();
        Assert.False(PhotonNetwork.isMasterClient);
        Frames(1.1f);
        // Still 1:05 a second later, because only the master counts; seconds keep two digits.
        Assert.Contains("1:05", GUI.drawn);
        // Closing bob's connection makes the local client master, and it starts counting down.
        peer.Close();
        Until(() => PhotonNetwork.isMasterClient);
        Frames(1.1f);
        Assert.Contains("1:04", GUI.drawn);
    }

    [Fact]
    public void RandomJoinSkipsAClosedRoom()
    {
        var peer = new NetworkingPeer("127.0.0.1", server.Port);
        Next(peer, "connected");
        peer.Send("create", "closed", true, true, 20, new Hashtable { ["timeleft"] = 60 }, new Hashtable { ["name"] = "bob" });
        Next(peer, "joined");
        // Closed after bob joined it, so the local random join makes its own room and is alone
        // there.
        peer.Send("open", false);
        Join();
        Assert.NotEqual("closed", PhotonNetwork.room.name);
        Assert.Equal(1, PhotonNetwork.room.playerCount);
    }
}
