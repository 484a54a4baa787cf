/*
 * Clickable object whose only change is ignoring scroll input.
 */
using UnityEngine;

public class ClickableLoginButton : ClickableObject
{
	public override void Scroll(Vector2 fingerPos)
	{
		return;
	}
}
