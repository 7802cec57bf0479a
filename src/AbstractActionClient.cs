/*
 * Drives a Photon multiplayer session: it connects, joins or creates a room, and switches the
 * visible state object as network callbacks arrive. setCurrentBehaviour is the single path for
 * those switches. It notifies the outgoing object, deactivates it and activates the new one. The
 * master client counts down a "timeleft" room property once per second. Every client reads that
 * property and shows the end screen when it reaches zero. Gameplay actions are sent as raised
 * events with Hashtable payloads, and incoming events are forwarded by SendMessage to whichever
 * state object is current.
 */
using UnityEngine;
using System.Collections;

public class AbstractActionClient : MonoBehaviour {
    public string myCurrentName = string.Empty;
    public ActionClientConfig config;
    public RoomOptions options;
    private float timer = 0;
    /// <summary>
    /// Set by Connect when a connection is already open; OnDisconnectedFromPhoton reads and clears
    /// it so the disconnect leads to a fresh Connect instead of the disconnected screen.
    /// </summary>
    private bool connectWhenDisconnected = false;
    [System.NonSerialized]
    public DisconnectCause lastDisconnectCause = DisconnectCause.Exception;


    /// <summary>
    /// Static handle assigned in Start; timeLeftOnRoom treats null as "no session".
    /// </summary>
    public static AbstractActionClient instance = null;

    /// <summary>
    /// Seconds left in the room, read from the shared "timeleft" property; returns 1 when there is
    /// no instance or room so the zero check in FixedUpdate cannot fire outside a room.
    /// </summary>
    public int timeLeftOnRoom
    {
        get
        {
            if (instance == null || PhotonNetwork.room == null)
                return 1;
            return (int)(PhotonNetwork.room.customProperties["timeleft"]);
        }
    }

    public GameObject behaviourConnecting;
    public GameObject behaviourDisconnected;
    public GameObject behaviourConnectionFailed;
    public GameObject behaviourServerIsFull;
    public GameObject behaviourJoiningRandomRoom;
    public GameObject behaviourJoinedRoom;
    public GameObject behaviourReconnectTiming;
    public GameObject behaviourPlaying;
    public GameObject behaviourDead;
    public GameObject behaviourOnRoomTimeEnded;
    public GameObject behaviourTitleScreen;


    /// <summary>
    /// Assigned the title screen in Start without SetActive, so that object's visibility stays as
    /// set in the scene until the first switch.
    /// </summary>
    private GameObject currentBehaviour = null;

    // Use this for initialization
    protected void Start () {
        instance = this;
        // Fifteen network sends and fifteen serializations per second.
        PhotonNetwork.sendRate = 15;
        PhotonNetwork.sendRateOnSerialize = 15;
        Application.runInBackground = true;
        PhotonNetwork.autoJoinLobby = false;
        // Without this subscription, events raised by other players would never reach
        // EventHandler.
        PhotonNetwork.OnEventCall += this.EventHandler;
        // Unique-ish default name from the current UTC second and millisecond, e.g. second 7 and
        // millisecond 42 give "guest_742".
        setMyName("guest_" + System.DateTime.UtcNow.Second + "" + System.DateTime.UtcNow.Millisecond);

        currentBehaviour = behaviourTitleScreen;
        

        if (config.autoConnectOnStart)
        {
            StartCoroutine(ConnectIn2Secs());
        }
        
    }

    

    IEnumerator ConnectIn2Secs()
    {
        yield return new WaitForSeconds(2);
        Connect();
    }

    public void Connect()
    {
        // Any existing connection is dropped first, and the connect waits until it has closed. The
        // local score and deaths start again from zero.
        if (PhotonNetwork.connected)
        {
            connectWhenDisconnected = true;
            PhotonNetwork.Disconnect();
            return;
        }
        if (PlayerController.instance != null)
        {
            PlayerController.instance.myCurrentScore = 0;
            PlayerController.instance.myCurrentDeaths = 0;
        }

        OnConnecting();
        // A false return means the connect request could not start, so the failure screen is shown
        // with the Exception cause.
        if (!PhotonNetwork.ConnectUsingSettings(config.GameVersion))
        {
            OnConnectionFail(DisconnectCause.Exception);
        }   
    }


    void FixedUpdate()
    {
        
        
        if (PhotonNetwork.room != null)
        {
            
            // Only the master client decrements, so the countdown is not applied once per player.
            if (PhotonNetwork.isMasterClient)
            {
                timer += Time.fixedDeltaTime;
                // Once more than one second has built up, the overshoot is dropped and the
                // property drops by one. The new value is pushed to the room so all clients read
                // the same figure.
                if (timer > 1)
                {
                    timer = 0;
                    var prop = PhotonNetwork.room.customProperties;
                    prop["timeleft"] = (int)prop["timeleft"] - 1;
                    PhotonNetwork.room.SetCustomProperties(prop);
                }
            }
        }
        // Runs on every client each fixed step; OnRoomTimeEnd ignores repeats.
        if (timeLeftOnRoom <= 0 && PhotonNetwork.connected && PhotonNetwork.room != null)
        {
            OnRoomTimeEnd();
        }
    }

    #region Network Callback

    protected void OnConnectedToMaster()
    {
        // Re-applies the stored name to the player's custom properties before asking for a random
        // room.
        if (config.autoJoinRandomRoom)
        {
            setMyName(myCurrentName);
            PhotonNetwork.JoinRandomRoom();
            OnJoiningRandomRoom();
        }
    }

    public void setMyName(string name)
    {
        // Without a player object only the local field is updated.
        if (PhotonNetwork.player != null)
        {
            var props = PhotonNetwork.player.customProperties;
            props["name"] = name;
            PhotonNetwork.player.SetCustomProperties(props);
        }
        myCurrentName = name;
    }

    public string getPlayerName(int id)
    {
        PhotonPlayer p = PlayerController.instance.getPlayerById(id);
        if (p != null)
        {
            var props = p.customProperties;
            return (string)props["name"];
        }
        // Fixed placeholder returned when the id no longer matches a player in the room.
        return "[SAIU DA PARTIDA]";
    }

    protected void OnPhotonRandomJoinFailed()
    {
        prepareNewRoomOptions();

        // No random room was available, so a new one is created with a null name, leaving the
        // server to assign one.
        PhotonNetwork.CreateRoom(null, options, TypedLobby.Default);

    }

    protected void prepareNewRoomOptions()
    {
        options = new RoomOptions();
        options.isOpen = true;
        options.isVisible = true;
        options.maxPlayers = config.roomMaxPlayers;
        options.cleanupCacheOnLeave = true;
        options.customRoomProperties = new ExitGames.Client.Photon.Hashtable();
        // Stored in seconds, e.g. minutesToEnd 5 gives 300.
        options.customRoomProperties.Add("timeleft", config.minutesToEnd * 60);
    }

    #endregion


    public void setCurrentBehaviour(GameObject behaviour)
    {
        if (currentBehaviour != null)
        {
            // Receivers are optional for both notifications; passing the current object again
            // deactivates and reactivates it.
            currentBehaviour.SendMessage("OnBeforeDisable",SendMessageOptions.DontRequireReceiver);
            currentBehaviour.SetActive(false);
            currentBehaviour.SendMessage("OnAfterDisable", SendMessageOptions.DontRequireReceiver);
        }
        currentBehaviour = behaviour;
        currentBehaviour.SetActive(true);
    }

    #region Client Callback
    protected void OnConnecting()
    {
        setCurrentBehaviour(behaviourConnecting);
    }
    protected void OnJoiningRandomRoom()
    {
        setCurrentBehaviour(behaviourJoiningRandomRoom);
    }

    protected void OnConnectionFail(DisconnectCause cause)
    {
        // MaxCcuReached selects the server-full screen; every other cause shows the generic
        // failure screen.
        if (cause == DisconnectCause.MaxCcuReached)
        {
            setCurrentBehaviour(behaviourServerIsFull);
        }
        else
        {
            setCurrentBehaviour(behaviourConnectionFailed);
        }
        
    }

    protected void OnPhotonMaxCccuReached()
    {
        setCurrentBehaviour(behaviourReconnectTiming);
    }

    protected void OnDisconnectedFromPhoton()
    {
        // Consumes the reconnect request made by Connect, which then starts a new connection.
        if (connectWhenDisconnected)
        {
            connectWhenDisconnected = false;
            Connect();
            return;
        }
        setCurrentBehaviour(behaviourDisconnected);
    }

    

    protected void OnJoinedRoom()
    {
        setCurrentBehaviour(behaviourJoinedRoom);

    }

    protected void OnDead()
    {
        setCurrentBehaviour(behaviourDead);
    }

    public void StartPlaying()
    {
        setCurrentBehaviour(behaviourPlaying);
    }

    public void OnRoomTimeEnd()
    {
        // Keeps the end screen from being torn down and re-shown on every fixed step while time
        // stays at zero.
        if (currentBehaviour != behaviourOnRoomTimeEnded)
        {
            setCurrentBehaviour(behaviourOnRoomTimeEnded);
        }
    }


    protected void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        
    }

    protected void OnPhotonPlayerDisconnected(PhotonPlayer other)
    {
        
    }

    protected void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
    {
        
    }

    protected void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
    {
        
    }
    #endregion
    #region Game Callbacks

    /// <summary>
    /// Wraps the four known event codes in an ActionClientEvent and forwards them to the current
    /// state object; other codes are ignored.
    /// </summary>
    protected void EventHandler(byte eventCode, object content, int senderId)
    {
        if (eventCode == ActionClientEvent.PLAYER_DAMAGED)
        {
            currentBehaviour.SendMessage("OnPlayerDamaged", new ActionClientEvent(eventCode,content,senderId),SendMessageOptions.DontRequireReceiver);
        }
        else if (eventCode == ActionClientEvent.PLAYER_DEAD)
        {
            currentBehaviour.SendMessage("OnPlayerDied", new ActionClientEvent(eventCode, content, senderId), SendMessageOptions.DontRequireReceiver);
        }
        else if (eventCode == ActionClientEvent.PLAYER_SCORE)
        {
            currentBehaviour.SendMessage("OnPlayerScore", new ActionClientEvent(eventCode, content, senderId), SendMessageOptions.DontRequireReceiver);
        }
        else if(eventCode == ActionClientEvent.PLAYER_MESSAGE)
        {
            currentBehaviour.SendMessage("OnPlayerMessage", new ActionClientEvent(eventCode, content, senderId), SendMessageOptions.DontRequireReceiver);
        }
    }

    public void sendPlayerScore(int score,int deaths)
    {
        ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();
        hash["s"] = score;
        hash["d"] = deaths;
        // The third argument asks for reliable delivery.
        PhotonNetwork.RaiseEvent(ActionClientEvent.PLAYER_SCORE, hash, true, RaiseEventOptions.Default);
    }

    public void damagePlayer(int damagedPlayer,int damage)
    {
        ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();
        // "p" holds the damaged player's id and "d" the damage amount.
        hash.Add("p", damagedPlayer);
        hash.Add("d", damage);
        PhotonNetwork.RaiseEvent(ActionClientEvent.PLAYER_DAMAGED, hash, true, RaiseEventOptions.Default);

    }

    public void iDied(int playerWhoKilledMe)
    {
        // Switches to the dead screen and counts the death locally before telling the other
        // players who the killer was.
        OnDead();
        PlayerController.instance.myCurrentDeaths++;
        ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();
        hash.Add("p", playerWhoKilledMe);
        PhotonNetwork.RaiseEvent(ActionClientEvent.PLAYER_DEAD, hash, true, RaiseEventOptions.Default);
    }

    public void sendChatMessage(string message)
    {
        // Messages are cut to at most 70 characters.
        if (message.Length > 70) message = message.Substring(0,70);
        // Added locally because events raised with default options reach the other players only.
        Chat.messages.Add(getPlayerName (PhotonNetwork.player.ID) + ": " + message);
        ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();
        hash.Add("m", message);
        PhotonNetwork.RaiseEvent(ActionClientEvent.PLAYER_MESSAGE, hash, true, RaiseEventOptions.Default);
    }

    #endregion

    public void SetLayerRecursively(GameObject obj, int newLayer)
    {
        obj.layer = newLayer;

        // Applies the layer depth-first to every descendant.
        foreach (Transform child in obj.transform)
            SetLayerRecursively(child.gameObject, newLayer);
    }

}
