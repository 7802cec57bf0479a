/*
 * Plain data types: a serializable set of client settings, and an event record that carries a type
 * code, the sender's id and an untyped payload.
 */
using UnityEngine;

[System.SerializableAttribute]
public class ActionClientConfig {
	public string GameVersion = "0";
	public int timeToReconnect=30;
	public int roomMaxPlayers=20;
	public int minutesToEnd=15;
	public bool autoJoinRandomRoom=true;
	public bool autoConnectOnStart=true;
}


public class ActionClientEvent{
	/// <summary>
	/// The payload is untyped; the handlers shown cast it to a Photon Hashtable.
	/// </summary>
	public object content;
	public byte type;
	public int senderId;
	
	//Types
	public const byte PLAYER_DAMAGED=1;
	public const byte PLAYER_DEAD=2;
	public const byte PLAYER_SCORE=3;
	public const byte PLAYER_MESSAGE=4;
	
	public ActionClientEvent (byte eventType,object content,int senderId){
		this.content=content;
		this.type=eventType;
		this.senderId=senderId;
	}
}
