/*
 * A third-person camera that chases a target with smoothing and raises or lowers its look point
 * with the mouse. FixedUpdate works out the desired position from an offset in the target's local
 * space. It lowers that position for the crouch state (lower 7) and pulls it in front of any
 * obstacle hit by a ray from the target. Update then smooths towards that position and looks at
 * the pitched point.
 */
using UnityEngine;

public class CameraFollower : MonoBehaviour {
	public GameObject whoToFollow;
	public Vector3 deltaPosition;
	public Vector3 deltaLook;
	private Vector3 targetPostion;
	public Vector3 whereToLook;
	private Vector3 speed;
	private Transform localTransform;
	public float timeToReach=0.1f;
	public float minY=-0.5f;
	public float maxY=1f;
	private float upMultiplier;
	private Vector3 direction;
	public LayerMask maskOfRayCast;
	public Vector3 addOnTargetIfColliedWithSomething;
	
	public static CameraFollower instance;
	
	private RaycastHit info;

	// Use this for initialization
	void OnEnable () {
		instance=this;
		localTransform=transform;
	}
	
	// Update is called once per frame
	void Update () {
		if(Screen.lockCursor && PlayerController.instance!=null && PlayerController.instance.isMovementEnable){
	        deltaLook.y+=Input.GetAxis("Mouse Y");
			// Pitch is an offset of the look point along the target's local up axis, kept within
			// minY..maxY.
			deltaLook.y=Mathf.Clamp(deltaLook.y,minY,maxY);
		}
		whereToLook=whoToFollow.transform.position+whoToFollow.transform.TransformDirection(deltaLook);
		localTransform.position=Vector3.SmoothDamp(localTransform.position,targetPostion,ref speed,timeToReach);
		localTransform.LookAt(whereToLook);
	}

	void FixedUpdate(){
		targetPostion=whoToFollow.transform.position+whoToFollow.transform.TransformDirection(deltaPosition);
		
		// Looking up lowers the camera slightly; for example, deltaLook.y = 1 lowers it by 0.1.
		targetPostion.y-=deltaLook.y*0.1f;
		
		if(PlayerController.instance!=null && PlayerController.instance.getCurrentAnimator().GetInteger("currentLower")==7){
			targetPostion.y-=0.8f;
		}
		
		direction=targetPostion-whoToFollow.transform.position;
		
		if(Physics.Raycast(whoToFollow.transform.position,direction,out info,deltaPosition.magnitude,maskOfRayCast)){
			// Puts the camera just in front of the hit point, a tenth of the offset back towards
			// the target, then adds the configured shift, which is halved while crouched.
			targetPostion=info.point+direction*-0.1f;
			if(PlayerController.instance!=null && PlayerController.instance.getCurrentAnimator().GetInteger("currentLower")==7){
				targetPostion+=addOnTargetIfColliedWithSomething*0.5f;
			}else{
				targetPostion+=addOnTargetIfColliedWithSomething;
			}
		}
	}
}
