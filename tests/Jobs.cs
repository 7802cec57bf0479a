/*
 * Drives the game through whole player scenarios using Play's helpers. Command strings click, type
 * and press keys, Frames and Until advance the engine, and NetworkingPeer connections stand in for
 * the other players. The checks read scene objects by path, the captured console Output, the
 * strings in GUI.drawn and the messages the peers receive. Each test starts from the fresh scene
 * and server that Play's constructor makes.
 */
using System.Linq;
using System.Text.RegularExpressions;
using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;

// One test a job of ../shared/JOBS.md, in its order.
public class Jobs : Play
{
    /// <summary>
    /// The local player's current display name; the kill-feed, chat and ranking checks build their
    /// expected lines from it.
    /// </summary>
    static string MyName => AbstractActionClient.instance.myCurrentName;

    [Fact]
    public void Splash()
    {
        // Loads scene 0 on top of the scene 1 that the constructor loaded; the two checks place
        // the title screen's appearance between 0.9 and 1.1 seconds.
        Application.LoadLevel(0);
        Frames(0.9f);
        Assert.DoesNotContain(Engine.roots, go => go.name == "TitleScreen");
        Frames(0.2f);
        Assert.True(Active("TitleScreen"));
    }

    [Fact]
    public void ConnectAndMatch()
    {
        Frames(1.9f);
        Assert.True(Active("TitleScreen"));
        Join();
        // Singleline lets .* cross the newlines between logged lines, so this checks only that the
        // three states were activated in this order.
        Assert.Matches(new Regex("active: Connecting.*active: JoiningRandomRoom.*active: JoinedRoom", RegexOptions.Singleline), Output);
        Assert.Equal(60, PhotonNetwork.room.customProperties["timeleft"]);
        Assert.Equal(20, AbstractActionClient.instance.options.maxPlayers);
        // A second connection joins at random, lands in the same room and raises the count to 2.
        Other("bob", out _);
        Assert.Equal(2, PhotonNetwork.room.playerCount);
    }

    [Fact]
    public void ConnectionProblems()
    {
        server.Stop();
        Until(() => Active("ConnectionFailed"));
        // A server with no client slots, so the next connect attempt is refused as full.
        Serve(0);
        Command("click ConnectionFailed/ConnectButton");
        Until(() => Active("ServerIsFull"));
        // With no wildcards the three log lines must be adjacent: the reconnect timer shows and
        // hides right before ServerIsFull.
        Assert.Matches(new Regex("active: ReconnectTiming\ninactive: ReconnectTiming\nactive: ServerIsFull"), Output);
        Serve(10);
        Command("click ServerIsFull/ConnectButton");
        Join();
        server.Stop();
        Until(() => Active("Disconnected"));
        // The server is stopped again, so this button leads straight to ConnectionFailed, checked
        // with no frames stepped after the click.
        Command("click Disconnected/ConnectButton");
        Assert.True(Active("ConnectionFailed"));
    }

    [Fact]
    public void PlayerName()
    {
        Join();
        Assert.StartsWith("guest_", MyName);
        Command("click JoinedRoom/NameButton");
        Assert.True(Active("JoinedRoom/NamePanel"));
        Assert.False(Active("JoinedRoom/NameButton"));
        Assert.Equal(MyName, Find("JoinedRoom/NamePanel/Input").GetComponent<UIInput>().value);
        string name = MyName + "x";
        // bob joins before the edit, so he is in the room when the property changes.
        Other("bob", out var bob);
        // One typed character is appended, and one frame later the new name is already a player
        // property that has reached bob, without Enter being pressed.
        Command("type x");
        Frames(0.02f);
        Assert.Equal(name, PhotonNetwork.player.customProperties["name"]);
        Assert.Equal(name, ((Hashtable)Next(bob, "playerprops")[2])["name"]);
        // The escaped newline acts as Enter and sends the client back to Connecting.
        Command("type \\n");
        Until(() => Active("Connecting"));
    }

    [Fact]
    public void WeaponChoiceAndSpawn()
    {
        Join();
        Other("bob", out var bob);
        Command("click JoinedRoom/Sniper");
        // Choosing the sniper gives these stats, in order: damage 50, 5 attacks before reload, 1
        // attack per second, reload time 3 and scope view 15.
        Assert.Equal(new[] { 50f, 5, 1, 3, 15 }, new[] { Controller.weapon.damage, Controller.weapon.attackBeforeReload, Controller.weapon.attacksPerSecond, Controller.weapon.reloadTime, Controller.weapon.scopeView });
        Assert.True(Active("Playing"));
        Assert.True(Screen.lockCursor);
        // bob's inst message carries the prefab path at index 3.
        Assert.Equal("Main/PlayerAK47", Next(bob, "inst")[3]);
        Frames(0.1f);
        // Vectors are compared as text, so differences below the printed precision still pass.
        Assert.Equal(Find("Playing/SpawnPoint").transform.position.ToString(), Controller.playerTransform.position.ToString());
        Assert.Same(Controller.playerTransform.gameObject, Find("Playing/Camera").GetComponent<CameraFollower>().whoToFollow);
    }

    [Fact]
    public void MoveJumpCrouchLook()
    {
        Transform player = Spawn(), camera = Find("Playing/Camera").transform;
        Animator animator = player.Find("soldier").GetComponent<Animator>();
        // Full forward input for 0.5 seconds carries the player about 2.5 units along z, which is
        // about 5 units a second.
        Input.axes["Vertical"] = 1;
        Frames(0.5f);
        Assert.InRange(player.position.z, 2.4f, 2.6f);
        Assert.Equal(2, animator.GetInteger("currentLower"));
        // The camera trails between 2.5 and 4 units behind the player.
        Assert.InRange(camera.position.z, player.position.z - 4, player.position.z - 2.5f);
        Input.axes["Vertical"] = 0;
        // Full Mouse X for 0.2 seconds turns the player about 30 degrees, which is about 150
        // degrees a second.
        Input.axes["Mouse X"] = 1;
        Frames(0.2f);
        Assert.InRange(player.eulerAngles.y, 29.9f, 30.1f);
        Input.axes["Mouse X"] = 0;
        Frames(0.5f);
        // After 0.5 more seconds the camera faces whereToLook to within 0.001, and its yaw is
        // within a degree of the player's.
        Vector3 look = Find("Playing/Camera").GetComponent<CameraFollower>().whereToLook - camera.position;
        Assert.InRange(Vector3.Dot(look.normalized, camera.rotation * Vector3.forward), 0.999f, 1.001f);
        Assert.InRange(camera.eulerAngles.y, 29f, 31f);
        Input.axes["Jump"] = 1;
        Frames(0.1f);
        Assert.True(player.position.y > 0);
        Assert.Equal(1, animator.GetInteger("currentLower"));
        Input.axes["Jump"] = 0;
        // 1.2 seconds after the jump the player is back at exactly height 0.
        Frames(1.2f);
        Assert.Equal(0, player.position.y);
        Command("down LeftControl");
        Frames(0.02f);
        Assert.Equal(7, animator.GetInteger("currentLower"));
    }

    [Fact]
    public void ShootAndReload()
    {
        int bob = Opponent(out var peer);
        Input.axes["Fire1"] = 1;
        // Event waits for the first code 1 event and drops everything queued before it; p names
        // the target and d the damage.
        var hit = (Hashtable)Event(peer, 1)[2];
        Assert.Equal(bob, hit["p"]);
        Assert.Equal(10, hit["d"]);
        Frames(1);
        Input.axes["Fire1"] = 0;
        Settle();
        // Counts only the events still queued after the first hit was taken, so this means 7 to 9
        // more over one second of held fire.
        Assert.InRange(peer.received.Count(m => m[0].Equals("event")), 7, 9);
        Assert.Contains(Engine.roots, go => go.name == "Impact(Clone)");
        Command("key R");
        Frames(0.02f);
        Assert.True(Controller.weapon.isReloading());
        Assert.NotNull(Controller.playerTransform.Find("reloadingSource"));
        // Holding Fire2 through the reload narrows the field of view to 30.
        Input.axes["Fire2"] = 1;
        Frames(2.6f);
        Assert.Equal(30, Find("Playing/Camera").GetComponent<Camera>().fieldOfView);
    }

    [Fact]
    public void DamageDeathRespawn()
    {
        Transform player = Spawn();
        int bob = Other("bob", out var peer);
        // The code 1 event names the local actor in p, so the local player takes the 30 damage.
        Raise(peer, 1, new Hashtable { ["p"] = PhotonNetwork.player.ID, ["d"] = 30 });
        Until(() => Controller.currentLife < 100);
        Assert.InRange(Controller.currentLife, 70, 71);
        Frames(0.02f);
        Assert.InRange(Find("Playing/Blood").renderer.material.color.a, 0.39f, 0.41f);
        Frames(1);
        // One second later, life has regained about 2 points.
        Assert.InRange(Controller.currentLife, 72, 73);
        // 100 damage kills the player, so the death count becomes 1 and a code 2 event naming bob
        // goes out.
        Raise(peer, 1, new Hashtable { ["p"] = PhotonNetwork.player.ID, ["d"] = 100 });
        Until(() => Active("Dead"));
        Assert.Equal(1, Controller.myCurrentDeaths);
        Assert.Equal(bob, ((Hashtable)Event(peer, 2)[2])["p"]);
        // Dead lasts more than 2.9 and less than 3.1 seconds.
        Frames(2.9f);
        Assert.True(Active("Dead"));
        Frames(0.2f);
        Assert.True(Active("Playing"));
        // The old player object was destroyed, which Unity's == reports as null, and a new one has
        // taken its place.
        Assert.True(player == null);
        Assert.NotNull(Controller.playerTransform);
    }

    [Fact]
    public void KillFeedAndScore()
    {
        Spawn();
        Other("bob", out var peer);
        // A code 2 event naming the local actor credits the local player with killing bob.
        Raise(peer, 2, new Hashtable { ["p"] = PhotonNetwork.player.ID });
        Until(() => Controller.myCurrentScore == 1);
        Frames(0.02f);
        Assert.Contains(MyName + " killed bob", GUI.drawn);
        // The kill-feed line is gone 5.1 seconds later.
        Frames(5.1f);
        Assert.DoesNotContain(MyName + " killed bob", GUI.drawn);
    }

    [Fact]
    public void Chat()
    {
        Spawn();
        Other("bob", out var peer);
        Command("type \\n");
        Frames(0.02f);
        Assert.True(Active("ChatInput"));
        Command("type hello\\n");
        Frames(0.02f);
        Assert.False(Active("ChatInput"));
        // Chat goes out as code 4 with the text in m; the sender's name is added only when the
        // line is shown.
        Assert.Equal("hello", ((Hashtable)Event(peer, 4)[2])["m"]);
        Raise(peer, 4, new Hashtable { ["m"] = "hi" });
        // global:: reaches the Chat class, because this test method's name hides it.
        Until(() => global::Chat.messages.Contains("bob: hi"));
        Frames(0.02f);
        Assert.Contains(MyName + ": hello", GUI.drawn);
        Assert.Contains("bob: hi", GUI.drawn);
        Command("type \\n");
        Frames(0.02f);
        // Escape closes the reopened input without sending and gives movement back.
        Command("key Escape");
        Frames(0.04f);
        Assert.False(Active("ChatInput"));
        Assert.True(Controller.isMovementEnable);
        // The earlier local line has expired while bob's later one remains.
        Frames(5);
        Assert.Equal(new[] { "bob: hi" }, global::Chat.messages.Cast<string>());
    }

    [Fact]
    public void OtherPlayersMovement()
    {
        Transform player = Spawn();
        int bob = Other("bob", out var peer);
        // The first view message bob gets carries the local position in its first three values.
        var mine = (object[])Next(peer, "view")[2];
        Assert.Equal(player.position.ToString(), new Vector3((float)mine[0], (float)mine[1], (float)mine[2]).ToString());
        Transform copy = Enter(peer, bob);
        // The view id bob*1000+1 matches the object Enter made for bob; its first three values set
        // the position, and the test then checks the shot effect, the sound, the position and the
        // animator value.
        peer.Send("view", bob * 1000 + 1, new object[] { 5f, 0f, 4f, 1f, 0f, 0f, 0f, 0f, 0f, 0f, 2, 2, 10f });
        Until(() => copy.Find("ShootFrom").Find("fx").gameObject.activeSelf);
        Assert.Contains("active: SoundAK47Shot(Clone)", Output);
        Frames(0.2f);
        Assert.Equal("(5.00, 0.00, 4.00)", copy.position.ToString());
        Assert.Equal(2, copy.Find("soldier").GetComponent<Animator>().GetInteger("currentLower"));
    }

    [Fact]
    public void MatchTimer()
    {
        Spawn();
        Other("bob", out var peer);
        // The local client made this room, so it counts timeleft down once a second; the change
        // reaches bob as roomprops, with the properties at index 1.
        Frames(1.1f);
        Assert.Equal(59, ((Hashtable)Next(peer, "roomprops")[1])["timeleft"]);
        Frames(0.02f);
        Assert.Contains("0:" + PhotonNetwork.room.customProperties["timeleft"], GUI.drawn);
        // Writing 1 into the local timeleft makes the next tick end the match.
        PhotonNetwork.room.customProperties["timeleft"] = 1;
        Frames(1.1f);
        Assert.True(Active("RoomTimeEnded"));
        // The match filter skips older roomprops and finds the one that set timeleft to 0.
        Assert.Equal(0, ((Hashtable)Next(peer, "roomprops", m => ((Hashtable)m[1])["timeleft"].Equals(0))[1])["timeleft"]);
    }

    [Fact]
    public void MatchEndAndRanking()
    {
        Spawn();
        Other("bob", out var bob);
        Other("carl", out var carl);
        string room = PhotonNetwork.room.name;
        Controller.myCurrentScore = 2;
        Controller.myCurrentDeaths = 1;
        // timeleft 0 ends the match within two frames, and the pending-score text is drawn.
        PhotonNetwork.room.customProperties["timeleft"] = 0;
        Frames(0.04f);
        Assert.True(Active("RoomTimeEnded"));
        Assert.Contains("Calculando Pontuacao", GUI.drawn);
        // Waits for the local client's own code 3 result before the others send theirs, with s for
        // score and d for deaths.
        Event(bob, 3);
        Raise(bob, 3, new Hashtable { ["s"] = 2, ["d"] = 3 });
        Raise(carl, 3, new Hashtable { ["s"] = 1, ["d"] = 0 });
        Until(() => GUI.drawn.Contains("Ranking"));
        var names = GUI.drawn.Where(t => t == MyName || t == "bob" || t == "carl");
        // The drawn order is score 2 with 1 death, then 2 with 3, then 1 with 0.
        Assert.Equal(new[] { MyName, "bob", "carl" }, names);
        // The next-match countdown keeps going below zero, both in the GUI and in the
        // RoomTimeEnded text.
        Assert.Contains("NEXT MATCH AT -2", GUI.drawn);
        Frames(0.02f);
        Assert.Equal("WAITING... -2", Find("RoomTimeEnded").GetComponent<TextMesh>().text);
        Until(() => Active("JoinedRoom"));
        // The next match is played in a different room.
        Assert.NotEqual(room, PhotonNetwork.room.name);
    }

    [Fact]
    public void FrameRate()
    {
        Frames(1);
        // The frame counter is the only text drawn, and after one second it reads between 45 and
        // 51.
        Assert.InRange(int.Parse(GUI.drawn.Single()), 45, 51);
    }

    [Fact]
    public void FullScreen()
    {
        // F11 toggles full screen, where the width is 1280 instead of the 800 the constructor set.
        Command("key F11");
        Frames(0.04f);
        Assert.True(Screen.fullScreen);
        Assert.Equal(1280, Screen.width);
        Command("key F11");
        Frames(0.04f);
        Assert.False(Screen.fullScreen);
    }

    [Fact]
    public void MenuButtons()
    {
        Join();
        Command("hover JoinedRoom/AK47");
        // The material's text form shows its color: red while hovered, white again once the
        // pointer leaves.
        Assert.Equal("RGBA(1.000, 0.300, 0.300, 1.000)", Find("JoinedRoom/AK47").renderer.material.ToString());
        Command("leave JoinedRoom/AK47");
        Assert.Equal("RGBA(1.000, 1.000, 1.000, 1.000)", Find("JoinedRoom/AK47").renderer.material.ToString());
        Command("click JoinedRoom/NameButton");
        Assert.True(Active("JoinedRoom/NamePanel"));
        Assert.False(Active("JoinedRoom/NameButton"));
    }

    [Fact]
    public void ViewportCamera()
    {
        Join();
        Frames(0.04f);
        var camera = Find("JoinedRoom/ViewportCamera").GetComponent<Camera>();
        // Values for the 800 by 600 window; the size is compared to 3 decimal places.
        Assert.Equal("(x:0.305, y:0.327, width:0.390, height:0.346)", camera.rect.ToString());
        Assert.Equal(0.3464f, camera.orthographicSize, 3);
    }

    [Fact]
    public void LinkButton()
    {
        Join();
        // The link target has to load before a click can open it.
        Until(() => openWindow.remoteUrl != string.Empty);
        Command("click JoinedRoom/LinkButton");
        Assert.Contains("OpenURL: http://www.freegamesportal.example/shooter", Output);
    }

    [Fact]
    public void SiteLock()
    {
        // No ExternalEval call happens before 2.9 seconds, and this exact script has been issued
        // by 3.1 seconds.
        Frames(2.9f);
        Assert.DoesNotContain("ExternalEval", Output);
        Frames(0.2f);
        Assert.Contains("ExternalEval: if(window.top.location.hostname != 'freegamesportal.example' &&window.top.location.hostname != 'www.freegamesportal.example'){window.top.location='http://www.freegamesportal.example/'}", Output);
    }

    [Fact]
    public void EffectAndSoundCleanUp()
    {
        Opponent(out var peer);
        Input.axes["Fire1"] = 1;
        // A single shot, because fire is released once the hit reaches bob.
        Event(peer, 1);
        Input.axes["Fire1"] = 0;
        Frames(0.02f);
        Assert.Contains(Engine.roots, go => go.name == "Impact(Clone)");
        Assert.Contains(Engine.roots, go => go.name == "SoundAK47Shot(Clone)");
        Frames(0.6f);
        // Both the impact and the shot sound are removed within 0.6 seconds.
        Assert.DoesNotContain(Engine.roots, go => go.name == "Impact(Clone)" || go.name == "SoundAK47Shot(Clone)");
    }
}
