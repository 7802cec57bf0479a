/*
 * Three seconds after being enabled, asks the client to start playing, and keeps asking every
 * frame after that while it stays enabled.
 */
using UnityEngine;

public class RespawnTime : MonoBehaviour {

	private float timer=0;
	
	void OnEnable(){
		timer=0;
	}
	
	void Update(){
		timer+=Time.deltaTime;
		if(timer>3){
			AbstractActionClient.instance.StartPlaying();
		}
	}
}
