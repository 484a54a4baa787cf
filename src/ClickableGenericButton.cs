/*
 * Button whose select runs an optional callback assigned by other code. OnDisable clears the
 * callback, so it must be assigned again after the button is re-enabled.
 */
using UnityEngine;

public class ClickableGenericButton : ClickableObject {
	
	public delegate void OnClicked();
	public OnClicked onClickedCallback = null;

	public override void Scroll(Vector2 fingerPos) {
		//return - so triggered when pressing
	}

	public override bool Select() {
		if(onClickedCallback != null) {
			onClickedCallback();
		}
		return true;
	}
	
	private void OnDisable() {
		onClickedCallback = null;
	}
}
