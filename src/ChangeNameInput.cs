/*
 * Name-entry panel. When enabled, it fills the field with the client's current name, focuses it
 * and puts the cursor at the end; each edit is sent to the client, and submitting connects.
 */
using UnityEngine;

public class ChangeNameInput : MonoBehaviour {

	public GameObject inputName;
	
	// Use this for initialization
	void OnEnable () {
		inputName.GetComponent<UIInput>().value=AbstractActionClient.instance.myCurrentName;
		UIInput.selection=inputName.GetComponent<UIInput>();
		inputName.GetComponent<UIInput>().cursorPosition=inputName.GetComponent<UIInput>().value.Length;
		inputName.SetActive(true);
	}
	
	void OnDisable(){
		inputName.SetActive(false);
	}
	
	public void OnChange(){
		AbstractActionClient.instance.setMyName(inputName.GetComponent<UIInput>().value);
	}
	
	public void OnSubmit(){
		AbstractActionClient.instance.Connect();
	}
}
