/*
 * Destroys the effect object once its particles have finished or its renderer is no longer
 * visible.
 */
using UnityEngine;

public class DestroyShootEffectAfter : MonoBehaviour {

	public ParticleSystem particles;
	
	void FixedUpdate(){
		if(!particles.IsAlive() || !renderer.isVisible){
			Object.Destroy(gameObject);
		}
	}
}
