/*
 * Clicking this object's collider asks the client to connect.
 */
using UnityEngine;

public class ConnectButton : MonoBehaviour {

	void OnMouseDown () {
		AbstractActionClient.instance.Connect();
	}
}
