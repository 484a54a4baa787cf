/*
 * Back button that calls DoBack with sceneToLoad on the main camera's InputController, or else on
 * its MenuInputController.
 */
using UnityEngine;

public class ClickableDoBackButton : ClickableObject {

	[SerializeField]
	private string sceneToLoad;
	
	public override bool Select() {
		
		base.Select();
		// An empty scene name is turned into null, so DoBack gets null when no scene is set.
		if(sceneToLoad == string.Empty) {
			sceneToLoad = null;
		}

		if(Camera.main.GetComponent<InputController>()) {
			Camera.main.GetComponent<InputController>().DoBack(sceneToLoad);
		} else if(Camera.main.GetComponent<MenuInputController>()) {
			Camera.main.GetComponent<MenuInputController>().DoBack(sceneToLoad);
		}

		return false;
	}

	public override void Scroll(Vector2 fingerPos) {}
}
