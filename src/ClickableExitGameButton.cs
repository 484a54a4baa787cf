/*
 * Button that runs the base select and then quits the application.
 */
using UnityEngine;

public class ClickableExitGameButton : ClickableObject {
	
	public override bool Select() {
		
		base.Select();
		Application.Quit();
		return true;
	}
}
