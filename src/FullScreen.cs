/*
 * F11 toggles full screen at the current screen resolution.
 */
using UnityEngine;

public class FullScreen : MonoBehaviour {

	void LateUpdate(){
		if(Input.GetKeyUp(KeyCode.F11)){
			Screen.SetResolution(Screen.currentResolution.width,Screen.currentResolution.height,!Screen.fullScreen);
		}
	}
}
