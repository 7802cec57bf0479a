/*
 * Kill feed: a static list of killer and victim pairs, drawn top-down at the top-left of the
 * screen. The oldest entry is dropped five seconds after the last change and then every five
 * seconds. Because the list is static and created only once, entries survive the component being
 * re-enabled.
 */
using UnityEngine;
using System.Collections;

public class Kills : MonoBehaviour {

	private static ArrayList kills;
	private static float timerToRemoveOne=0;
	private float timeToRemove=5;
	public GUIStyle style;
	
	public static Kills instance;
	
	public void OnEnable(){
		instance=this;
		if(kills==null){
			kills=new ArrayList();
		}
	}
	
	public void Update(){
		timerToRemoveOne+=Time.deltaTime;
		if(timerToRemoveOne>timeToRemove){
			timerToRemoveOne=0;
			if(kills.Count>0){
				kills.RemoveAt(0);
			}
		}
	}
	
	public void newKill(string killer,string killed){
		Hashtable data=new Hashtable();
		data["killer"]=killer;
		data["killed"]=killed;
		// The list is trimmed before adding, so at most six entries are kept; with six present,
		// one is removed and the new one is added.
		if(kills.Count>5){
			kills.RemoveAt(0);
		}
		kills.Add(data);
    	timerToRemoveOne=0;
	}
	
	public void OnGUI(){
		float startLabel=5;
		foreach(Hashtable data in kills){
			GUI.Label(new Rect(5,startLabel,500,20),data["killer"]+" killed "+data["killed"],style);
			startLabel+=20;
		}
	}
}
