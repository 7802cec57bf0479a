/*
 * On mouse release over this object, deactivates one set of objects and then activates another, so
 * any object in both sets ends up active.
 */
using UnityEngine;

public class EnableGameObject : MonoBehaviour {
	
	public GameObject[] objsToEnable;
	public GameObject[] objsToDisable;
	
	void OnMouseUp () {
		foreach(GameObject go in objsToDisable){
			go.SetActive(false);
		}
		foreach(GameObject go in objsToEnable){
			go.SetActive(true);
		}
	}
	
}
