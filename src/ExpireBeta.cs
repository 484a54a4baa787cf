/*
 * At start, compares the local clock with a fixed cutoff: once past it, removes the splash
 * component from the "logo" object; before it, destroys its own object.
 */
using UnityEngine;
using System;

public class ExpireBeta : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
		DateTime dt = new DateTime(2013,5,13);
		
		GameObject logo = GameObject.Find("logo");
		
		if (DateTime.Now > dt) {
			
			if (logo) {
				
				ShowSplashImages splash = logo.GetComponent<ShowSplashImages>();
				
				if(splash){
					
					Destroy(splash);
					
				}
				
			}
			
		}
		else{
			
			Destroy(this.gameObject);
			
		}
		
	}
	
}
