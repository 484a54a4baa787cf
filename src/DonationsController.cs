using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Listens to the Donate buttons and buys the product each one asks for. The store's answer comes
/// back through StoreController.
/// </summary>
public class DonationsController : MonoBehaviour
{
	[SerializeField] private Donate[] donateButtons;

	void OnEnable()
	{
		foreach (Donate donate in donateButtons)
			donate.StartPurchaseEvent += StartPurchase;
	}

	void OnDisable()
	{
		foreach (Donate donate in donateButtons)
			donate.StartPurchaseEvent -= StartPurchase;
	}

	private void StartPurchase(string productID)
	{
		if (Game.DEBUG_BUILD) Debug.Log("(" + GetType() + ") - StartPurchase(" + productID + ")");

		SmartIAP.Instance().Purchase(productID);
	}
}
