/*
 * On start, waits timeToLoadNextLevel seconds, then loads the scene at build index 1.
 */
using UnityEngine;
using System.Collections;

public class SplashTimer : MonoBehaviour
{
	public float timeToLoadNextLevel;
	
	void Start( )
	{
		StartCoroutine(loadNextLevel());
	}

    private IEnumerator loadNextLevel() {
        yield return new WaitForSeconds(timeToLoadNextLevel);
        Application.LoadLevel(1);
    }
    
}
