/*
 * Synchronises a networked soldier over Photon. On each serialisation the owner writes position,
 * rotation, velocity, two animator state integers and a camera pitch, and other clients read them
 * back in the same order. Remote copies then interpolate towards the received values. Update lerps
 * the remote transform and, while the upper state is 2, plays shot sounds and the muzzle flash.
 * LateUpdate runs after animation and overrides the spine pitch so the torso follows the aim,
 * except in upper state 3.
 */
using UnityEngine;

public class ActionPlayerView : MonoBehaviour{
	private PhotonView phtView;
	
	private Quaternion targetQuaternium;
	private Vector3 targetPosition;

	private Quaternion originalQuaternium;
	private Vector3 originalPosition;
	
	public GameObject shootFrom;
	private GameObject firingEffect;

	// Link to animator
	public Animator animator;
	
	public GameObject soundToInstantiate;
	
	private float tLerp = 0;
	
	private bool receivedPackage=false;
	
	private float currentRotation;
	private float originalRotation;
	
	private Transform spineTransform;

	public float fxPerSecond;
	private float timer=0;
	private float nextSoundIn;
	
	private float fxOnTimer=0;
	/// <summary>
	/// Longest time, in seconds, that the muzzle flash stays visible between shot sounds.
	/// </summary>
	private float maxFxOn=.15f;
	
	void OnEnable(){
		phtView=GetComponent<PhotonView>();
		firingEffect=shootFrom.transform.Find("fx").gameObject;
		// Delay between shot sounds; for example, 8 per second gives 0.125 s.
		nextSoundIn=1f/fxPerSecond;
		// Requires a child path Hips/Spine under the animator's object.
		spineTransform=animator.gameObject.transform.Find("Hips").Find("Spine");
	}
	
	void OnPhotonSerializeView (PhotonStream stream, PhotonMessageInfo info)
	{
		if(PhotonNetwork.connectedAndReady){
		    if (stream.isWriting)
		    {
				Vector3 pos=transform.position;
				Vector3 vel=Vector3.zero;
				if(PlayerController.instance!=null)vel=PlayerController.instance.getCurrentVelocity();
				Quaternion quat=transform.localRotation;
				float px,py,pz,qw,qx,qy,qz,vx,vy,vz;
				int currentUpper,currentLower;
				
				px=pos.x;
				py=pos.y;
				pz=pos.z;
				
				qw=quat.w;
				qx=quat.x;
				qy=quat.y;
				qz=quat.z;
				
				vx=vel.x;
				vy=vel.y;
				vz=vel.z;
								
				currentUpper=animator.GetInteger("currentUpper");
				currentLower=animator.GetInteger("currentLower");

				// The camera pitch plus 10 degrees is used as the spine tilt; LateUpdate uses the
				// same formula for the local player.
				float eulerWithDelta=CameraFollower.instance.transform.eulerAngles.x+10f;

				currentRotation=eulerWithDelta;
				
				// Write order must match the read order below field for field: ten floats, then
				// two ints, then one float.
				stream.Serialize(ref px);
				stream.Serialize(ref py);
				stream.Serialize(ref pz);
				stream.Serialize(ref qw);
				stream.Serialize(ref qx);
				stream.Serialize(ref qy);
				stream.Serialize(ref qz);
				stream.Serialize(ref vx);
				stream.Serialize(ref vy);
				stream.Serialize(ref vz);
				stream.Serialize(ref currentUpper);
				stream.Serialize(ref currentLower);
				stream.Serialize(ref eulerWithDelta);

		    }
		    else
		    {
				// Marks that a target exists, so Update starts interpolating only after the first
				// packet arrives.
				receivedPackage=true;
				
				float px,py,pz,qw,qx,qy,qz,vx,vy,vz;
				float eulerWithDelta;
				
				px=0;
				py=0;
				pz=0;
				
				qw=0;
				qx=0;
				qy=0;
				qz=0;
				
				vx=0;
				vy=0;
				vz=0;
				
				eulerWithDelta=0;
				
				int currentUpper,currentLower;

				stream.Serialize(ref px);
				stream.Serialize(ref py);
				stream.Serialize(ref pz);
				stream.Serialize(ref qw);
				stream.Serialize(ref qx);
				stream.Serialize(ref qy);
				stream.Serialize(ref qz);
				stream.Serialize(ref vx);
				stream.Serialize(ref vy);
				stream.Serialize(ref vz);
				
				currentUpper=0;
				currentLower=0;
				
				stream.Serialize(ref currentUpper);
				stream.Serialize(ref currentLower);
				
				stream.Serialize(ref eulerWithDelta);

				currentRotation=eulerWithDelta;
				
				//Interpolation start
				tLerp=0;
				
				// Every packet restarts interpolation, from the current pose towards the received
				// one.
				originalPosition=transform.position;
				targetPosition=new Vector3(px,py,pz);

				originalQuaternium=transform.rotation;								
				// The Quaternion constructor takes x, y, z, w while the stream carries w first;
				// reading the named locals keeps the components aligned.
				targetQuaternium=new Quaternion(qx,qy,qz,qw);
				
				// The spine pitch at the moment the packet arrives becomes the start point of the
				// LateUpdate lerp.
				originalRotation=spineTransform.eulerAngles.x;
				
				//Apply animation 
				animator.SetInteger("currentUpper",currentUpper);
				animator.SetInteger("currentLower",currentLower);
		    }
		}
	}
	
	
	void LateUpdate(){
		// PlayerController sets upper state 3 on death; in that state the spine is left to the
		// animation.
		if(animator.GetInteger("currentUpper")!=3){
			if(phtView.isMine){
				currentRotation=CameraFollower.instance.transform.eulerAngles.x+10f;
				spineTransform.eulerAngles=new Vector3(currentRotation,spineTransform.eulerAngles.y,spineTransform.eulerAngles.z);
			}else{
				// LerpAngle takes the short way across the 0/360 wrap for the remote spine pitch.
				spineTransform.eulerAngles=new Vector3(Mathf.LerpAngle(originalRotation,currentRotation,tLerp),spineTransform.eulerAngles.y,spineTransform.eulerAngles.z);
			}
		}
	}
	
	void Update(){
		if (!phtView.isMine && receivedPackage) {
			// At a rate of 16, interpolation finishes about 1/16 s after a packet, which is
			// roughly 4 frames at 60 fps.
			tLerp += 16f * Time.deltaTime;
			tLerp = Mathf.Clamp(tLerp,0f,1f);
			transform.localPosition = Vector3.Lerp (originalPosition,targetPosition,tLerp);
			transform.localRotation = Quaternion.Slerp (originalQuaternium,targetQuaternium,tLerp);
		}

		if(animator!=null){
			int animIndex=animator.GetInteger("currentUpper");
			// Upper state 2 is the firing state that PlayerController sets when Fire1 triggers an
			// attack.
			if(animIndex==2){
				// A sound is spawned and the flash shown at most once per nextSoundIn; between
				// sounds, the flash is hidden after maxFxOn seconds.
				if(timer>=nextSoundIn){
					timer=0;
					Instantiate(soundToInstantiate,firingEffect.transform.position,Quaternion.identity);
					if(!firingEffect.activeSelf){
						firingEffect.SetActive(true);
						fxOnTimer=0;
					}
				}else{
					fxOnTimer+=Time.deltaTime;
					if(fxOnTimer>maxFxOn){
						fxOnTimer=0;
						firingEffect.SetActive(false);
					}
				}
			}else{
				firingEffect.SetActive(false);
			}
			// The timer keeps running when not firing, so the first shot of a burst sounds at once
			// if nextSoundIn has already passed.
			timer+=Time.deltaTime;
		}
	}
}
