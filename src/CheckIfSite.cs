/*
 * After three seconds, builds a browser script that sends the top window to redirectTo when its
 * hostname matches none of the listed hostnames, then runs it in the page.
 */
using System.Collections;
using UnityEngine;

public class CheckIfSite : MonoBehaviour {

	public string[] hostnames;
	public string redirectTo;
	
	void OnEnable(){
		StartCoroutine(check());
	}

	IEnumerator check(){
		yield return new WaitForSeconds(3);
		string script="if(";
		foreach(string hostname in hostnames){
			script+="window.top.location.hostname != '"+hostname+"' &&";
		}
		// Drops the final " &&" so that the last condition closes the if.
		script=script.Substring(0,script.Length-3);
		script+="){window.top.location='"+redirectTo+"'}";
		Application.ExternalEval(script);
	}
}
