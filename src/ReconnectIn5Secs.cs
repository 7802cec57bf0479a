/*
 * After being enabled, counts TimeToReconnect down in whole seconds, with the time left visible in
 * leftTime, then asks the client to connect.
 */
using UnityEngine;
using System.Collections;

public class ReconnectIn5Secs : MonoBehaviour {

	public float leftTime;
	public float TimeToReconnect=5f;
	
	void OnEnable(){
		leftTime=TimeToReconnect;
		StartCoroutine(reconnect());
	}
	
	IEnumerator reconnect(){
		// A fractional start such as 2.5 still waits three seconds, because the loop runs while
		// the value is above zero.
		while(leftTime>0){
			yield return new WaitForSeconds(1);
			leftTime--;
		}
		AbstractActionClient.instance.Connect();
	}
}
