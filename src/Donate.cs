/*
 * Selecting this button runs the base Select, then raises StartPurchaseEvent with its productID,
 * which DonationsController passes to SmartIAP as a purchase.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;

public class Donate : ClickableObject
{
	public string productID;

	public event Action<string> StartPurchaseEvent;

	public override void OnDestroy()
	{
		base.OnDestroy();
	}

	public override bool Select()
	{
		base.Select();

		if (StartPurchaseEvent != null)
			StartPurchaseEvent(productID);
		
		return true;
	}

	public override void Scroll(Vector2 fingerPos)
	{
		//Do nothing;
	}
}
