/*
 * On-screen chat. Incoming player messages are added to a shared list, the oldest line is dropped
 * every five seconds, and lines are drawn from the bottom up with the newest lowest. Enter opens
 * the input field and freezes movement; submitting or pressing Escape sends any text, restores
 * movement and hides the field.
 */
using UnityEngine;
using System.Collections;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class Chat : MonoBehaviour
{
	private static float timerToRemoveOne=0;
	private float timeToRemove=5;
	public static ArrayList messages;
	public GUIStyle style;

	public GameObject chatinput;
	public static string newMessage=string.Empty;

	/// <summary>
	/// The payload's "m" entry holds the text, and the client turns the sender id into a name.
	/// </summary>
	void OnPlayerMessage(object evento){
		ActionClientEvent _evento=(ActionClientEvent)evento;
		Hashtable content=(Hashtable)_evento.content;
		
		messages.Add(AbstractActionClient.instance.getPlayerName(_evento.senderId)+": "+(string)content["m"]);
    	// A new message restarts the removal countdown, so the oldest line lasts another
    	// timeToRemove seconds.
    	timerToRemoveOne=0;
	}	
	
	public void Start ()
	{
		messages=new ArrayList();
	}
	
	/// <summary>
	/// Set after a submit so that the Enter press which submitted does not reopen the field at
	/// once.
	/// </summary>
	private bool nextEnterIgnore=false;

	public void Update(){
		timerToRemoveOne+=Time.deltaTime;
		if(timerToRemoveOne>timeToRemove){
			// Subtracting keeps the leftover time, so exactly one line is removed every five
			// seconds.
			timerToRemoveOne-=timeToRemove;
			if(messages.Count>0){
				messages.RemoveAt(0);
			}
		}
		
		if(Input.inputString.Contains("\n") || Input.inputString.Contains("\r")){
			if(PlayerController.instance.isMovementEnable){
				if(!nextEnterIgnore){
					PlayerController.instance.isMovementEnable=false;
					UIInput.selection=chatinput.GetComponent<UIInput>();
					chatinput.SetActive(true);
				}else{
					nextEnterIgnore=false;
				}
			}
		}
		
		if(Input.GetKeyUp(KeyCode.Escape)){
			if(chatinput.activeSelf){
				OnSubmitEnter();
				nextEnterIgnore=false;
			}
		}
		
	}
	
	public void OnDisable(){
		chatinput.SetActive(false);
	}
	
	public void OnGUI(){
		float startLabel=Screen.height-25;
		
		startLabel-=20;

		// The newest message, at the end of the list, is drawn first on the lowest row; for
		// example, with a 720 px screen the rows are at y = 675, then 655.
		for(int i=messages.Count-1;i>=0;i--){
			GUI.Label(new Rect(5,startLabel,500,20),(string)messages[i],style);
			startLabel-=20;
		}
	}
	
	public void OnSubmitEnter(){
		if(chatinput.GetComponent<UIInput>().value!=string.Empty){
			timerToRemoveOne=0;
      		AbstractActionClient.instance.sendChatMessage(chatinput.GetComponent<UIInput>().value);
			chatinput.GetComponent<UIInput>().value=string.Empty;
		}
		PlayerController.instance.isMovementEnable=true;
		chatinput.SetActive(false);
		nextEnterIgnore=true;
	}
	
}
