/*
 * Selecting this button runs the base Select, then raises StartPurchaseEvent with no arguments
 * when anything listens.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;

public class ClickableStartPurchaseButton : ClickableObject
{
	public event Action StartPurchaseEvent;

	public override void OnDestroy()
	{
		base.OnDestroy();
	}

	public override bool Select()
	{
		base.Select();
		
		if (StartPurchaseEvent != null)
			StartPurchaseEvent();
		return true;
	}

	public override void Scroll(Vector2 fingerPos)
	{
	}
}
