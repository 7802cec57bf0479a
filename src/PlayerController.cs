/*
 * Controls the local player. On enable it spawns the networked soldier prefab at a random spawn
 * point, points the camera at it, and resets life and the weapon. Each Update builds movement from
 * input and applies gravity and jumping through the CharacterController. It also sets the animator
 * state integers, advances the weapon before firing it, and handles scoping, reloading and cursor
 * lock. FixedUpdate regenerates life and fades a blood overlay, while two event handlers apply
 * incoming damage and record kills.
 */
using UnityEngine;
using System.Collections;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class PlayerController : MonoBehaviour {
	public float speedRunning=5;
	public float speedWalking=2;
	public float gravity=10;
	public float jumpStrength=5;
	private float mouseSensitivityX=3;

	public GameObject sangue;
	
	public int currentLife=100;

	private float moreLife=0f;

	public int myCurrentScore=0;
	public int myCurrentDeaths=0;

	public string currentPrefabPlayer="Main/PlayerAK47";
	
	public Transform [] spawnPoints;
	public Transform cameraTransform;
	public Transform playerTransform;
	public Transform safeNonViewTransform;
	public bool isMovementEnable=true;
	private Vector3 velocity;
	private CharacterController controller;
	private float currentSpeed;
	private Vector3 currentVelocity;
	private GameObject currentPlayerObj;
	
	public LayerMask hitboxlayer;
	
	public AbstractActionWeapon weapon;

	private Animator animator;
	private Transform shootFrom;
	
	public static PlayerController instance;

	// Use this for initialization
	void Start () {
		instance=this;
		currentSpeed=speedRunning;
	}

	public Vector3 getCurrentVelocity(){
		return currentVelocity;
	}
	
	public Animator getCurrentAnimator(){
		return animator;
	}
	
	void OnEnable(){
		// Re-enabling destroys the earlier network soldier before a new one is spawned.
		if(currentPlayerObj!=null){
			PhotonNetwork.Destroy(currentPlayerObj);
		}
		currentPlayerObj=PhotonNetwork.Instantiate(currentPrefabPlayer,safeNonViewTransform.position,Quaternion.identity,0);
		animator=currentPlayerObj.transform.Find("soldier").gameObject.GetComponent<Animator>();
		shootFrom=currentPlayerObj.GetComponent<ActionPlayerView>().shootFrom.transform;
		controller=currentPlayerObj.GetComponent<CharacterController>();
		// Puts the player's own soldier and its children on the SelfPlayer layer.
		AbstractActionClient.instance.SetLayerRecursively(currentPlayerObj,LayerMask.NameToLayer("SelfPlayer"));
		
		playerTransform=currentPlayerObj.transform;
		// Integer Random.Range excludes the upper bound, so every spawn point can be chosen; an
		// empty array throws.
		playerTransform.position=spawnPoints[Random.Range(0,spawnPoints.Length)].position;
		cameraTransform.gameObject.GetComponent<CameraFollower>().whoToFollow=playerTransform.gameObject;
		Screen.lockCursor=true;
		
		currentLife=100;
		weapon.Prepare();
		sangueMaterial=sangue.renderer.material;
		sangueColor=sangueMaterial.color;
	}
	
	void OnBeforeDisable(){
		Screen.lockCursor=false;
	}
	
	private Color sangueColor;
	
	private Material sangueMaterial;
	void FixedUpdate(){
		// Overlay opacity rises as life falls; 100 life gives 0.1, 40 gives 0.7, and life at or
		// below 0 gives 1.1 or more.
		sangueColor.a=1.1f-(currentLife/100f);
		
		sangueMaterial.color=sangueColor;
		
		// At a rate of 2 per second, life rises by 1 roughly every half second, up to a cap of
		// 100.
		moreLife+=2*Time.fixedDeltaTime;
		if(moreLife>1){
			currentLife++;
			moreLife=0;
			if(currentLife>100){
				currentLife=100;
			}
		}
	}
	
	void OnDisable(){
		animator.SetInteger("currentUpper",0);
		animator.SetInteger("currentLower",0);
	}
	
	void Update () {
		// Animator states are reset every frame and set again below from input, so a state lasts
		// only while its input is held.
		animator.SetInteger("currentUpper",0);
		animator.SetInteger("currentLower",0);
		velocity=Vector3.zero;
        if(Screen.lockCursor && isMovementEnable){

			velocity.x=Input.GetAxisRaw("Horizontal")*currentSpeed;
	        velocity.z=Input.GetAxisRaw("Vertical")*currentSpeed;
			
			if(!controller.isGrounded){
				// Strafing speed is halved in the air.
				velocity.x*=0.5f;
			}
			
			// Lower-body state codes are: 2 forward, 6 backward, 5 and 4 strafing, 0 idle, 7
			// crouch, 1 airborne; upper state 5 goes with moving forward.
			if(velocity.z>0){
				animator.SetInteger("currentLower",2);
				animator.SetInteger("currentUpper",5);
			}else if(velocity.z<0){
				animator.SetInteger("currentLower",6);
				animator.SetInteger("currentUpper",0);
				velocity.z*=0.7f;
			}else{
				velocity.z*=0.7f;
				animator.SetInteger("currentUpper",0);
				if(velocity.x>0){
					animator.SetInteger("currentLower",5);
				}else if(velocity.x<0){
					animator.SetInteger("currentLower",4);
				}else{
					animator.SetInteger("currentLower",0);
				}
			}
			
			// The crouch state applies only when standing still with Left Control held.
			if(velocity.x==0 && velocity.z==0 && Input.GetKey(KeyCode.LeftControl)){
				animator.SetInteger("currentLower",7);
			}
			
			// Converts input from the player's local axes to world space before gravity is added.
			velocity=playerTransform.TransformDirection(velocity);
        }
        
        // Vertical speed carries over from the last frame so that gravity builds up; with gravity
        // 10 at 60 fps, it drops about 0.17 per frame.
        velocity.y=currentVelocity.y;
        if (!controller.isGrounded){
        	velocity.y-=gravity*Time.deltaTime;
        	animator.SetInteger("currentLower",1);
			animator.SetInteger("currentUpper",4);
        }else{
        	if(Input.GetAxis("Jump")>0 && Screen.lockCursor && isMovementEnable){
        		velocity.y=jumpStrength;
        	} 
        }
		
		currentVelocity=velocity;

		// Weapon timers advance before Attack, so a shot that becomes ready this frame fires now
		// and isFiring reports it until the next frame.
		weapon.Update();

		controller.Move(velocity*Time.deltaTime);
		
		if(Screen.lockCursor && isMovementEnable){
			float newRotation=playerTransform.eulerAngles.y+Input.GetAxis("Mouse X")*mouseSensitivityX;
			Vector3 newVector3=playerTransform.eulerAngles;
			newVector3.y=newRotation;
			playerTransform.eulerAngles=newVector3;
			// Firing requires being on the ground and not reloading; holding Fire2 makes the shot
			// precise.
			if(Input.GetAxis("Fire1")>0 && controller.isGrounded && !weapon.isReloading()){
				weapon.Attack(shootFrom.position,Input.GetAxis("Fire2")>0);
				// Remote views play shots for upper state 2, and it is set even when the weapon's
				// timer refuses the shot.
				animator.SetInteger("currentUpper",2);
			}
			
			// Holding Fire2 narrows the field of view to scopeView; otherwise it is 60 degrees.
			if(Input.GetAxis("Fire2")>0 && !weapon.isReloading()){
				CameraFollower.instance.camera.fieldOfView=weapon.scopeView;
			}else{
				CameraFollower.instance.camera.fieldOfView=60;
			}
			
			if(Input.GetKeyDown(KeyCode.R)){
				weapon.startReloading();
			}
			
			if(weapon.isReloading()){
				// Set last so that the reload state overrides the firing state.
				animator.SetInteger("currentUpper",1);
			}
		}else{
			// While the cursor is free, a Fire1 click locks it again and gives back control.
			if(Input.GetAxis("Fire1")>0){
				Screen.lockCursor=true;
				isMovementEnable=true;
			}
		}
		
		// Escape acts only while movement is enabled: it toggles the lock and disables movement,
		// and the click above returns control.
		if(Input.GetKeyUp(KeyCode.Escape)){
			if(instance.isMovementEnable){
				Screen.lockCursor=!Screen.lockCursor;
				instance.isMovementEnable=false;
			}			
		}
	}
	
	void OnPlayerDamaged(object evento){
		ActionClientEvent _evento=(ActionClientEvent)evento;
		Hashtable content=(Hashtable)_evento.content;
		// "p" is the damaged player's id and "d" the damage; damage is applied only when the id is
		// the local player's.
		int playerId=(int)content["p"];
		int dmg=(int)content["d"];
		if(playerId==PhotonNetwork.player.ID){
			currentLife-=dmg;
			if(currentLife<=0){
				// Reports the death with the damage sender as killer, then sets state 3 on both
				// layers, which stops the view overriding the spine.
				AbstractActionClient.instance.iDied(_evento.senderId);
				animator.SetInteger("currentUpper",3);
				animator.SetInteger("currentLower",3);
			}
		}
	}
	
	void OnPlayerDied(object evento){
		ActionClientEvent _evento=(ActionClientEvent)evento;
		Hashtable content=(Hashtable)_evento.content;
		// In this event the sender is the victim and "p" is the killer; the score rises only when
		// this player is the killer.
		int playerId=(int)content["p"];
		if(playerId==PhotonNetwork.player.ID){
			myCurrentScore++;
		}
		PhotonPlayer killed=getPlayerById(_evento.senderId);
		PhotonPlayer killer=getPlayerById(playerId);
		
		Kills.instance.newKill((string)killer.customProperties["name"],(string)killed.customProperties["name"]);
	}
	
	/// <summary>
	/// Linear search of the room's player list; returns null when no player has the id.
	/// </summary>
	public PhotonPlayer getPlayerById(int id){
		foreach(PhotonPlayer p in PhotonNetwork.playerList){
			if(p.ID==id){
				return p;
			}
		}
		return null;
	}
	
}
