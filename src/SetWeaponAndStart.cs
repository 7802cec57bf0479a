/*
 * Clicking this object copies its inspector prefab path and weapon settings into the controller,
 * then starts play.
 */
using UnityEngine;

public class SetWeaponAndStart : MonoBehaviour {

	public PlayerController controller;

	public string prefabPlayer = "Main/PlayerAK47";
	public int attackBeforeReload = 30;
	public int damage = 10;
	public float attacksPerSecond = 8f;
	public float distance = 1000f;
	public float reloadTime = 2.5f;
	public float scopeView = 30f;
	public string shootsound = "Main/SoundAK47Shot";

	void OnMouseUp () {
	
		controller.currentPrefabPlayer = prefabPlayer;
		controller.weapon.attackBeforeReload = attackBeforeReload;
		controller.weapon.damage = damage;
		controller.weapon.attacksPerSecond = attacksPerSecond;
		controller.weapon.distance = distance;
		controller.weapon.reloadTime = reloadTime;
		controller.weapon.shootsound = shootsound;
		controller.weapon.scopeView = scopeView;
		
			// Play starts only after every weapon value above has been assigned.
			AbstractActionClient.instance.StartPlaying();
		
	}
}
