/*
 * Marks a collider as a damage zone; the weapon reads the owning view and the damage multiplier
 * from it.
 */
using UnityEngine;

public class HitBox : MonoBehaviour {
	
	public PhotonView view;
	public float dmgMultiplier=1;
}
