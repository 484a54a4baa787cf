/*
 * Flash turns the renderer on with opaque white and plays the sound; each fixed step then scales
 * alpha by 0.95 until near zero hides the renderer again.
 */
using UnityEngine;

public class FlashController : MonoBehaviour {

	private enum FlashState
	{
		idle,
		flashing
	}
	
	private FlashState flashState;
	private Color curColor = new Color(1,1,1,0);

	// Use this for initialization
	void Start () {
		flashState = FlashState.idle;
		GetComponent<Renderer>().enabled = false;	
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		if(flashState == FlashState.flashing){
			// From 1, alpha drops below 0.001 after 135 steps.
			curColor.a *= 0.95f;
			GetComponent<Renderer>().material.color = curColor;
			
			if(curColor.a <= 0.001){
				flashState = FlashState.idle;
				GetComponent<Renderer>().enabled = false;
			}
		}
	}
	
	void Flash(){
		flashState = FlashState.flashing;
		curColor = Color.white;
		GetComponent<AudioSource>().Play();
		GetComponent<Renderer>().enabled = true;
	}
}
