/*
 * Opens urlToOpen in a browser when the object is clicked. When remote lookup is on, the first
 * enable downloads a list of "appId;url" lines and takes the URL whose first field equals the
 * Photon AppID.
 */
using UnityEngine;
using System.Collections;

public class openWindow : MonoBehaviour {
    public string urlToOpen = "http://www.freegamesportal.example/";

    public bool useRemoteSource = true;
    public string remoteSource = "http://www.freegamesportal.example/game.links";

    /// <summary>
    /// Static, so the first URL found is shared by every instance and later enables skip the
    /// download.
    /// </summary>
    public static string remoteUrl = string.Empty;

    public void OnEnable() {
    

        if(remoteUrl == string.Empty && useRemoteSource) {
            StartCoroutine(loadSource());
        }
        else if(useRemoteSource && remoteUrl != string.Empty) {
            urlToOpen = remoteUrl;
        }
    }

    private IEnumerator loadSource() {
        WWW loadSource = new WWW(remoteSource);

        yield return loadSource;


        // Only lines with exactly two fields count, and the first match wins. With no match,
        // urlToOpen keeps its inspector value.
        string[] lines = loadSource.text.Split('\n');
	    foreach (string line in lines) {
            string[] parames = line.Split(';');
            if(parames.Length == 2 && parames[0] == PhotonNetwork.PhotonServerSettings.AppID) { 
                remoteUrl = parames[1];
                urlToOpen = remoteUrl;
                break;
            }
	    }

    }

    void OnMouseDown() {
        Application.OpenURL(urlToOpen);
    }



}
