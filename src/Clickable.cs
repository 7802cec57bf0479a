/*
 * Lowers the material's green and blue to 0.3 while the mouse is over the object, and sets them
 * back to 1 on exit or when disabled.
 */
using UnityEngine;

public class Clickable : MonoBehaviour {
	
	public Texture2D cursorHover;
	
	void OnMouseEnter () {
		Color a=renderer.material.color;
		a.b=0.3f;
		a.g=0.3f;
		renderer.material.color=a;
	}
	
	void OnMouseExit () {
		Color a=renderer.material.color;
		a.b=1f;
		a.g=1f;
		renderer.material.color=a;
	}
	
	void OnDisable(){
		OnMouseExit();
	}
	
	
}
