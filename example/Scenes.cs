// The game's scenes and prefabs, built in code as the editor would have saved them; the prefabs are blank
// placeholders, with no art.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Scenes
{
    public static void Register()
    {
        LayerMask.names = new[] { "Default", "SelfPlayer", "HitBox" };
        // The splash scene is added first, ahead of Client, so it is the scene Program.Play loads
        // with LoadLevel(0).
        Engine.scenes.Add(() => Make("Splash").AddComponent<SplashTimer>().timeToLoadNextLevel = 1);
        Engine.scenes.Add(Client);
    }

    static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
    {
        var go = new GameObject(name);
        // The parent is set before localPosition, so the coordinates given are taken relative to
        // the parent.
        if (parent != null) go.transform.parent = parent.transform;
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    static GameObject Button(string name, GameObject parent)
    {
        var button = Make(name, parent);
        button.AddComponent<Renderer>();
        button.AddComponent<Clickable>();
        return button;
    }

    static void Client()
    {
        // Prefabs runs each time this scene is built; Prefab writes Resources.prefabs by indexer,
        // so a rebuild replaces entries rather than failing on a duplicate key.
        Prefabs();
        var chatInput = Make("ChatInput");
        chatInput.AddComponent<UIInput>();
        chatInput.SetActive(false);

        var client = Make("Client").AddComponent<SimpleActionClient>();
        client.config.minutesToEnd = 1;
        client.gameObject.AddComponent<CurrentFrameRate>();
        client.gameObject.AddComponent<FullScreen>();
        var site = client.gameObject.AddComponent<CheckIfSite>();
        site.hostnames = new[] { "freegamesportal.example", "www.freegamesportal.example" };
        site.redirectTo = "http://www.freegamesportal.example/";
        var menuCamera = Make("MenuCamera", null, 0, 0, -10).AddComponent<Camera>();

        string[] names = { "TitleScreen", "Connecting", "JoiningRandomRoom", "JoinedRoom", "Playing", "Dead", "RoomTimeEnded", "ReconnectTiming", "ServerIsFull", "ConnectionFailed", "Disconnected" };
        // Every screen is a root object carrying a TextMesh with its own name, so Program's "show"
        // lists screens by name; only TitleScreen starts active.
        var screens = names.ToDictionary(n => n, n => Make(n));
        foreach (var screen in screens.Values)
        {
            screen.AddComponent<TextMesh>().text = screen.name;
            screen.SetActive(screen.name == "TitleScreen");
        }
        client.behaviourTitleScreen = screens["TitleScreen"];
        client.behaviourConnecting = screens["Connecting"];
        client.behaviourJoiningRandomRoom = screens["JoiningRandomRoom"];
        client.behaviourJoinedRoom = screens["JoinedRoom"];
        client.behaviourPlaying = screens["Playing"];
        client.behaviourDead = screens["Dead"];
        client.behaviourOnRoomTimeEnded = screens["RoomTimeEnded"];
        client.behaviourReconnectTiming = screens["ReconnectTiming"];
        client.behaviourServerIsFull = screens["ServerIsFull"];
        client.behaviourConnectionFailed = screens["ConnectionFailed"];
        client.behaviourDisconnected = screens["Disconnected"];
        // Each of the three failure screens gets its own child named ConnectButton, so a path such
        // as ServerIsFull/ConnectButton picks one of them.
        foreach (string name in new[] { "ConnectionFailed", "ServerIsFull", "Disconnected" })
            Button("ConnectButton", screens[name]).AddComponent<ConnectButton>();

        var playing = screens["Playing"];
        var controller = playing.AddComponent<PlayerController>();
        var joined = screens["JoinedRoom"];
        // Both weapon buttons drive the one PlayerController on Playing; AK47 keeps
        // SetWeaponAndStart's defaults, while Sniper overrides ammo, damage, rate, reload and
        // scope.
        Button("AK47", joined).AddComponent<SetWeaponAndStart>().controller = controller;
        var sniper = Button("Sniper", joined).AddComponent<SetWeaponAndStart>();
        sniper.controller = controller;
        sniper.attackBeforeReload = 5;
        sniper.damage = 50;
        sniper.attacksPerSecond = 1;
        sniper.reloadTime = 3;
        sniper.scopeView = 15;

        // NameButton's EnableGameObject shows NamePanel and hides the button itself; the panel's
        // Input child starts inactive.
        var nameButton = Make("NameButton", joined);
        var namePanel = Make("NamePanel", joined);
        namePanel.SetActive(false);
        var showPanel = nameButton.AddComponent<EnableGameObject>();
        showPanel.objsToEnable = new[] { namePanel };
        showPanel.objsToDisable = new[] { nameButton };
        var changeName = namePanel.AddComponent<ChangeNameInput>();
        changeName.inputName = Make("Input", namePanel);
        changeName.inputName.SetActive(false);
        var nameInput = changeName.inputName.AddComponent<UIInput>();
        // UIInput runs onChange when its value changes and onSubmit on Enter, here passing both to
        // ChangeNameInput.
        nameInput.onChange.Add(changeName.OnChange);
        nameInput.onSubmit.Add(changeName.OnSubmit);

        // The link source is a file URI for game.links in the program's own folder.
        Make("LinkButton", joined).AddComponent<openWindow>().remoteSource = new Uri(Path.Combine(AppContext.BaseDirectory, "game.links")).AbsoluteUri;
        var viewport = Make("ViewportCamera", joined);
        viewport.AddComponent<Camera>();
        var ui = viewport.AddComponent<UIViewport>();
        ui.sourceCamera = menuCamera;
        // The corners sit at (-3, 2) and (3, -2) relative to ViewportCamera, six units across and
        // four high.
        ui.topLeft = Make("TopLeft", viewport, -3, 2).transform;
        ui.bottomRight = Make("BottomRight", viewport, 3, -2).transform;

        controller.spawnPoints = new[] { Make("SpawnPoint", playing).transform };
        // OutOfView sits 100 units below Playing's origin, where the one spawn point is.
        controller.safeNonViewTransform = Make("OutOfView", playing, 0, -100).transform;
        // Shifting 1 by the layer number turns it into a mask with a single bit set.
        controller.hitboxlayer = 1 << LayerMask.NameToLayer("HitBox");
        // "Main/Impact" is the path Prefabs registers, so collisions with the hitbox layer spawn
        // that effect.
        controller.weapon.effectOnLayerCollision = new[] { new EffectOnCollisionWithLayerMask { layer = controller.hitboxlayer, effectPrefabPath = "Main/Impact" } };
        controller.sangue = Make("Blood", playing);
        controller.sangue.AddComponent<Renderer>();
        var camera = Make("Camera", playing);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        var follower = camera.AddComponent<CameraFollower>();
        follower.deltaPosition = new Vector3(0, 2, -3);
        follower.deltaLook = new Vector3(0, 1.5f, 3);
        controller.cameraTransform = camera.transform;
        var chat = playing.AddComponent<Chat>();
        chat.chatinput = chatInput;
        // Submitting the chat field goes to Chat.OnSubmitEnter.
        chatInput.GetComponent<UIInput>().onSubmit.Add(chat.OnSubmitEnter);
        playing.AddComponent<Kills>();
        playing.AddComponent<TimeLeftOnRoom>();

        screens["Dead"].AddComponent<RespawnTime>();
        // Both screens get a ReconnectIn5Secs and a ShowMissingTime wired to that same screen's
        // TextMesh and reconnect; only RoomTimeEnded also gets SendAndReceiveOfWinner.
        foreach (string name in new[] { "RoomTimeEnded", "ReconnectTiming" })
        {
            var reconnect = screens[name].AddComponent<ReconnectIn5Secs>();
            if (name == "RoomTimeEnded") screens[name].AddComponent<SendAndReceiveOfWinner>();
            var missing = screens[name].AddComponent<ShowMissingTime>();
            missing.meshText = screens[name].GetComponent<TextMesh>();
            missing.reconnect = reconnect;
        }
    }

    static GameObject Prefab(string path, GameObject go)
    {
        Resources.prefabs[path] = go;
        // Taking the template out of Engine.roots keeps it out of the scene and out of
        // Program.Find, while Resources.prefabs still holds it for Resources.Load.
        Engine.roots.Remove(go);
        return go;
    }

    static GameObject Sound(string name, float length)
    {
        var go = Make(name);
        var source = go.AddComponent<AudioSource>();
        // The AudioSource length is set here, and DestroySoundAfter is given that source as its
        // clip.
        source.length = length;
        go.AddComponent<DestroySoundAfter>().clip = source;
        return Prefab("Main/" + name, go);
    }

    static void Prefabs()
    {
        Sound("SoundReloading", 2.5f);
        var impact = Make("Impact");
        var particles = impact.AddComponent<ParticleSystem>();
        particles.duration = 0.5f;
        impact.AddComponent<Renderer>();
        impact.AddComponent<DestroyShootEffectAfter>().particles = particles;
        Prefab("Main/Impact", impact);

        var player = Make("PlayerAK47");
        var view = player.AddComponent<PhotonView>();
        var playerView = player.AddComponent<ActionPlayerView>();
        // The PhotonView observes ActionPlayerView, so PhotonNetwork.Service calls its
        // OnPhotonSerializeView for views this client owns.
        view.observed = playerView;
        player.AddComponent<CharacterController>();
        var soldier = Make("soldier", player);
        playerView.animator = soldier.AddComponent<Animator>();
        Make("Spine", Make("Hips", soldier, 0, 1));
        playerView.shootFrom = Make("ShootFrom", player, 0.3f, 1.5f, 0.5f);
        // The muzzle effect under ShootFrom starts inactive.
        Make("fx", playerView.shootFrom).SetActive(false);
        // Sound returns the registered template, so the shot sound is also the prefab
        // "Main/SoundAK47Shot".
        playerView.soundToInstantiate = Sound("SoundAK47Shot", 0.3f);
        playerView.fxPerSecond = 8;
        var hitBox = Make("HitBox", player, 0, 1.5f);
        hitBox.layer = LayerMask.NameToLayer("HitBox");
        hitBox.AddComponent<SphereCollider>();
        // The hitbox sits on the HitBox layer, the one controller.hitboxlayer masks, and links
        // back to the player's view.
        hitBox.AddComponent<HitBox>().view = view;
        Prefab("Main/PlayerAK47", player);
    }
}
