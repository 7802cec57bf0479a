/*
 * Destroys the object as soon as its audio source stops playing.
 */
using UnityEngine;

public class DestroySoundAfter : MonoBehaviour {

	public AudioSource clip;
	
	void FixedUpdate(){
		if(!clip.isPlaying){
			Object.Destroy(gameObject);
		}
	}
}
