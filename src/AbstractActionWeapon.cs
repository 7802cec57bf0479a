/*
 * A serializable hitscan weapon that limits shots with a fire-rate timer and a shot count, then
 * runs a timed reload. Prepare must run first to set the wait between shots. Update must then be
 * called every frame to advance either the attack timer or the reload timer. Attack casts a ray
 * through the screen centre with random spread, sends scaled damage to the owner of any HitBox it
 * hits and spawns an impact effect chosen by layer. Each reload sound object is parented under the
 * player and replaces the earlier one.
 */
using UnityEngine;

[System.SerializableAttribute]
public class AbstractActionWeapon {
	public float distance;
	public int damage;
	public float attacksPerSecond;
	public float reloadTime;
	public int attackBeforeReload;
	
	public EffectOnCollisionWithLayerMask [] effectOnLayerCollision;
	public float scopeView=30;
	public string shootsound;

	public bool isFiring;
	
	private int currentAttackCount;
	
	private float attackTimer;
	private float timeToWaitAfterNextAttack;

	private bool reloading;
	private float reloadingTimer;
	
	public static GameObject reloadingGO;

	public bool isReloading(){
		return reloading;
	}
	
	public void Prepare(){
		// Seconds between shots; for example, 10 attacks per second gives 0.1. If attacksPerSecond
		// is zero this becomes infinity, so the timer check in Attack never passes.
		timeToWaitAfterNextAttack=1f/attacksPerSecond;
		// Because the timer starts at zero, the first shot waits one full interval after Prepare.
		attackTimer=0;
		currentAttackCount=0;
	}
	
	public RaycastHit Attack(){
		return Attack(Vector3.zero,false);
	}
	
	public RaycastHit Attack(Vector3 from, bool precise){
		RaycastHit info;
		
		// A shot fires only when a full interval has passed and no reload is running; in every
		// other case an empty RaycastHit is returned.
		if(attackTimer>=timeToWaitAfterNextAttack && !reloading){
			
			isFiring=true;
			
			attackTimer=0;
			
			currentAttackCount++;
			// Reaching attackBeforeReload starts the reload automatically, and this shot still
			// raycasts; with a value of 30, the 30th shot fires and then triggers the reload.
			if(currentAttackCount>=attackBeforeReload){
				reloading=true;
				reloadingTimer=0;
				// The prefab is loaded once and cached in a static field that every weapon
				// instance shares.
				if(reloadingGO==null){
					reloadingGO=(GameObject)Resources.Load("Main/SoundReloading");
				}
				GameObject go=(GameObject)GameObject.Instantiate(reloadingGO,PlayerController.instance.playerTransform.position,Quaternion.identity);
				// Any earlier reload sound under the player is destroyed, so only the new one
				// named reloadingSource stays attached.
				Transform existInPlayer=PlayerController.instance.playerTransform.Find("reloadingSource");
				if(existInPlayer!=null){
					GameObject.Destroy(existInPlayer.gameObject);
				}
				go.transform.parent=PlayerController.instance.playerTransform;
				go.name="reloadingSource";
			}
			Ray gatherInfo;
			// Aimed shots scatter up to 5 pixels around screen centre and other shots up to 20;
			// integer Random.Range excludes the upper bound, so the range is -5..4 or -20..19.
			if(precise){
				gatherInfo=Camera.main.ScreenPointToRay(new Vector3(Screen.width/2+Random.Range(-5,5),Screen.height/2+Random.Range(-5,5)));
			}else{
				gatherInfo=Camera.main.ScreenPointToRay(new Vector3(Screen.width/2+Random.Range(-20,20),Screen.height/2+Random.Range(-20,20)));
			}
			
			
			// A collider counts only if it is in the player's hitbox layer mask and within
			// distance.
			if(Physics.Raycast(gatherInfo,out info,distance,PlayerController.instance.hitboxlayer)){
				HitBox hb=info.collider.gameObject.GetComponent<HitBox>();
				if(hb!=null){
					// Damage is scaled by the hitbox multiplier and truncated; for example, 25 ×
					// 1.5 = 37.5 becomes 37.
					AbstractActionClient.instance.damagePlayer (hb.view.ownerId,(int)(damage*hb.dmgMultiplier));
				}
				playEffects(info);
			}
			
		}else{
			info=new RaycastHit();
		}
		
		return info;
	}
	
	public void startReloading(){
		// A manual reload starts only after at least one shot; reloadingTimer is not reset here.
		if(currentAttackCount>0){
			reloading=true;
			if(reloadingGO==null){
				reloadingGO=(GameObject)Resources.Load("Main/SoundReloading");
			}
			GameObject go=(GameObject)GameObject.Instantiate(reloadingGO,PlayerController.instance.playerTransform.position,Quaternion.identity);
			Transform existInPlayer=PlayerController.instance.playerTransform.Find("reloadingSource");
			if(existInPlayer!=null){
				GameObject.Destroy(existInPlayer.gameObject);
			}
			go.transform.parent=PlayerController.instance.playerTransform;
			go.name="reloadingSource";
		}
	}
	
	public void Update(){
		// Because this is cleared every frame, isFiring is true only from a successful Attack
		// until the next Update call.
		isFiring=false;
		if(reloading){
			reloadingTimer+=Time.deltaTime;
			if(reloadingTimer>=reloadTime){
				reloading=false;
				// When a reload finishes, the attack timer is left full, so the next shot can fire
				// immediately.
				attackTimer=timeToWaitAfterNextAttack;
				reloadingTimer=0;
				currentAttackCount=0;
			}
		}else{
			// The timer stops at the interval instead of growing without bound.
			if(attackTimer<timeToWaitAfterNextAttack){
				attackTimer+=Time.deltaTime;
			}
		}
	}
	
	public void playEffects(RaycastHit info){
		// Only the first entry whose mask contains the hit object's layer spawns its effect, which
		// is turned to face along the surface normal.
		foreach(EffectOnCollisionWithLayerMask a in effectOnLayerCollision){
			if(IsInLayerMask(info.collider.gameObject,a.layer)){
				Object.Instantiate(
					Resources.Load(a.effectPrefabPath),
					info.point,
					Quaternion.FromToRotation(Vector3.forward,info.normal)
				);
				break;
			}
		}
	}
	
	private bool IsInLayerMask(GameObject obj, LayerMask mask){
	    // Tests the bit for the object's layer; for example, layer 8 checks 1<<8 = 256.
	    return ((mask.value & (1 << obj.layer)) > 0);
	}
	
}
