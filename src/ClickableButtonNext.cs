/*
 * On select, sends Next(false) up the hierarchy; scrolling is ignored.
 */
using UnityEngine;

public class ClickableButtonNext : ClickableObject {
	
	public override bool Select() {
		SendMessageUpwards("Next", false);
		return true;
	}

	public override void Scroll(Vector2 fingerPos) {}
}
