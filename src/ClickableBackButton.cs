/*
 * Returns to the previous level through the main camera's MenuLevelManager when selected and
 * ignores scrolling.
 */
using UnityEngine;

public class ClickableBackButton : ClickableObject
{
	public override bool Select()
	{
		MenuLevelManager menuLevelManager = Camera.main.GetComponent<MenuLevelManager>();

	    if (menuLevelManager) {
	        menuLevelManager.LoadPreviousLevel();
	    }

		return true;
	}

	public override void Scroll(Vector2 fingerPos)
	{
		return;
	}
}
