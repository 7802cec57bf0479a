/*
 * On each physics step, writes the reconnect countdown into a 3D text label.
 */
using UnityEngine;

public class ShowMissingTime : MonoBehaviour {

	public TextMesh meshText;
	public ReconnectIn5Secs reconnect;

	void FixedUpdate () {
		meshText.text = "WAITING... " + reconnect.leftTime;
	}
}
