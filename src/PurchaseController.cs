/*
 * Sells the episode chosen in the inspector. Start hides the controls, then sends an owned
 * episode, or a SKU the store lists as bought, straight to its title scene through the
 * MenuLevelManager on the main camera. Otherwise it shows the login, purchase and restore
 * controls. Button clicks come through onClickedCallback, wired in OnEnable after Awake has
 * resolved the callers. Store results arrive through the public On* methods: success sets
 * isPurchaseComplete and loads the title scene, while failure or cancel restores the controls. A
 * restore hides everything for restoreTimeout seconds and brings the controls back unless a
 * purchase completed in the meantime.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PurchaseController : MonoBehaviour
{
	private const float EDITOR_WAIT_FOR_STORE_READY = 2.5f;
	private const float EDITOR_WAIT_FOR_PURCHASE = 2.5f;

	// Inspector Vars
	[SerializeField] private Episode episodeToPurchase;
	[SerializeField] private Transform purchaseButton;
	[SerializeField] private TextMesh priceTextMesh;
	[SerializeField] private Transform restoreButton;
	
	[SerializeField] private ClickableObject success;
	[SerializeField] private ClickableObject failed;
	
	/// <summary>
	/// The two spinners are separate, so purchase and restore states can be shown and cleared on
	/// their own.
	/// </summary>
	[SerializeField] private Transform buySpinner;			// displayed when we're purchasing a product
	[SerializeField] private Transform restoreSpinner;		// displayed when we're restoring transactions
	[SerializeField] private ClickableObject loginOpenPopupButton;
	
	[SerializeField] private float restoreTimeout = 10f;
	
	// Private vars
	private bool isPurchaseComplete;
	private ClickableGenericButton purchaseCaller;
	private ClickableGenericButton restoreCaller;
	private static PurchaseController _instance;

	public static PurchaseController Instance()
	{
		if (_instance == null)
		{
			_instance = FindObjectOfType(typeof(PurchaseController)) as PurchaseController;
		}
		return _instance;
	}

	public void OnPurchaseSuccess()
	{
		if (Game.DEBUG_BUILD) Debug.Log("(" + GetType() + ") - OnPurchaseSuccess()");
		// Set before the scene load, so a restore wait still running sees the purchase as complete
		// and leaves the controls hidden.
		isPurchaseComplete = true;
		
		SetBuySpinnerVisible(false);
		SetRestoreSpinnerVisible(false);
	
		GoToTitleScene();
	}

	public void OnPurchaseFailed()
	{
		if (Game.DEBUG_BUILD) Debug.Log("(" + GetType() + ") - OnPurchaseFailed()");

		SetBuySpinnerVisible(false);
		SetRestoreSpinnerVisible(false);
		
		DisplayFailedText();
		EnablePurchaseButton();
		EnableRestorePurchasesButton();
		EnableLoginButton();
	}

	public void OnPurchaseCancelled()
	{
		if (Game.DEBUG_BUILD) Debug.Log("(" + GetType() + ") - OnPurchaseCancelled()");

		SetBuySpinnerVisible(false);
		SetRestoreSpinnerVisible(false);
		
		EnablePurchaseButton();
		EnableRestorePurchasesButton();
		EnableLoginButton();
	}
	
	/// <summary>
	/// With no main camera it logs an error in debug builds; with a camera but no MenuLevelManager
	/// it does nothing.
	/// </summary>
	private void GoToTitleScene()
	{
		if (Camera.main)
		{
			MenuLevelManager manager = Camera.main.GetComponent<MenuLevelManager>();
			if (manager)
			{
				manager.LoadNewLevel(Game.episodes[episodeToPurchase].titleScene, true);
			}
		}
		else if (Game.DEBUG_BUILD)
		{
			Debug.LogError(GetType() + " - Error: Unable to find the Camera.main");
		}
	}

	void OnEnable()
	{
		// Awake runs before OnEnable on the same component, so both caller fields are already set
		// when these subscriptions happen.
		purchaseCaller.onClickedCallback += StartPurchase;
		restoreCaller.onClickedCallback += RestorePurchases;
	}

	void OnDisable()
	{
		purchaseCaller.onClickedCallback -= StartPurchase;
		restoreCaller.onClickedCallback -= RestorePurchases;
	}

	void Awake()
	{
		if (purchaseButton == null)
		{
			Debug.LogError(GetType() + " - Error: \"preOrderButton\" transform missing. ");
		}

		if (priceTextMesh == null)
		{
			Debug.LogError(GetType() + " - Error: \"priceTextMesh\" text mesh missing. ");
		}

		if (restoreButton == null)
		{
			Debug.LogError(GetType() + " - Error: \"restorePurchasesButton\" transform missing. ");
		}

		if (success == null)
		{
			Debug.LogError(GetType() + " - Error: \"success\" ClickableObject missing. ");
		}

		if (failed == null)
		{
			Debug.LogError(GetType() + " - Error: \"failed\" ClickableObject missing. ");
		}
		
		if (buySpinner == null)
		{
			Debug.LogError(GetType() + " - Error: \"spinner\" transform missing. ");
		}
		
		purchaseCaller = purchaseButton.GetComponent (typeof(ClickableGenericButton)) as ClickableGenericButton;
		if (purchaseCaller == null)
		{
			Debug.LogError(GetType() + " - Error: \"ClickableGenericButton\" component missing. ");
		}
		
		restoreCaller = restoreButton.GetComponent (typeof(ClickableGenericButton)) as ClickableGenericButton;
		if (restoreCaller == null)
		{
			Debug.LogError(GetType() + " - Error: \"ClickableGenericButton\" component missing. ");
		}
	}

	void Start()
	{
		// Everything starts hidden, so nothing can be clicked before the ownership check has
		// decided which state to show.
		DisableLoginButton();
		DisablePurchaseButton();
		DisableRestorePurchasesButton();
		
		if (Game.episodes[episodeToPurchase].unlocked)	// They already have the preorder item
		{
			GoToTitleScene();
		}
		else
		{
			var iter = StoreController.skuToIsPurchased.GetEnumerator();
			while (iter.MoveNext())
			{
				if (iter.Current.Key == Game.episodes[episodeToPurchase].sku && iter.Current.Value)
				{
					// A SKU the store reports as purchased goes to the title scene through the
					// success path; this class doesn't call Game.UnlockEpisode itself.
					OnPurchaseSuccess();
					return;
				}
			}
			
			EnableLoginButton();
			EnablePurchaseButton();
			EnableRestorePurchasesButton();
		}
	}

	private void StartPurchase()
	{
		if (Game.DEBUG_BUILD) Debug.Log("(" + GetType() + ") - StartPurchase()");

		// They already have the preorder item
		if (Game.episodes[episodeToPurchase].unlocked)
		{ 
			GoToTitleScene();
			return;
		}

		// All three controls are hidden before the store call, so the purchase can't be started
		// twice while the store request is pending.
		DisableRestorePurchasesButton();
		DisablePurchaseButton();
		DisableLoginButton();
		
		DisplayPurchaseSpinner();

		SmartIAP.Instance().Purchase(Game.episodes[episodeToPurchase].sku);
	}

	private void DisplaySuccessText()
	{
		if (Game.DEBUG_BUILD) Debug.Log("(" + GetType() + ") - DisplaySuccessText()");

		success.Activate(false);
		failed.Deactivate(false);
		SetBuySpinnerVisible(false);
	}

	private void DisplayFailedText()
	{
		if (Game.DEBUG_BUILD) Debug.Log("(" + GetType() + ") - DisplayFailedText()");

		success.Deactivate(false);
		failed.Activate(false);
		SetBuySpinnerVisible(false);
	}
	
	private void DisplayPurchaseSpinner()
	{
		if (Game.DEBUG_BUILD) Debug.Log("(" + GetType() + ") - DisplayPurchaseSpinner()");

		success.Deactivate(false);
		failed.Deactivate(false);
		
		SetBuySpinnerVisible(true);
	}

	private void SetBuySpinnerVisible(bool isVisible)
	{
		if (Game.DEBUG_BUILD) Debug.Log("(" + GetType() + ") - SetStoreSpinnerVisible(" + isVisible + ")");

		buySpinner.GetComponent<UnityEngine.Renderer>().enabled = isVisible;
	}
	
	private void SetRestoreSpinnerVisible(bool isVisible)
	{
		if (Game.DEBUG_BUILD) Debug.Log("(" + GetType() + ") - SetStoreSpinnerVisible(" + isVisible + ")");
		
		restoreSpinner.GetComponent<UnityEngine.Renderer>().enabled = isVisible;
	}

	private void SetButtonVisible(Transform button, bool isVisible)
	{
		foreach (Transform child in button)
		{
			child.GetComponent<UnityEngine.Renderer>().enabled = isVisible;
		}
	}

	private void EnablePurchaseButton()
	{
		if (Game.DEBUG_BUILD) Debug.Log("(" + GetType() + ") - EnablePurchaseButton()");
		
		// The price is read again each time the button reappears, so a price that loads later
		// shows up after a failed or cancelled attempt.
		GetAndShowPrices();

		SetButtonVisible(purchaseButton, true);
		purchaseButton.GetComponent<Collider>().enabled = true;
	}

	private void GetAndShowPrices()
	{
		// Set the price
		string priceText = string.Empty;
		// A missing price entry makes TryGetValue set priceText to null, replacing the
		// empty-string default.
		StoreController.skuToPrices.TryGetValue(Game.episodes[episodeToPurchase].sku, out priceText);
		priceTextMesh.text = priceText;
	}

	private void DisablePurchaseButton()
	{
		if (Game.DEBUG_BUILD) Debug.Log("(" + GetType() + ") - DisablePurchaseButton()");

		SetButtonVisible(purchaseButton, false);
		purchaseButton.GetComponent<Collider>().enabled = false;
	}

	private void EnableRestorePurchasesButton()
	{
		if (Game.DEBUG_BUILD) Debug.Log("(" + GetType() + ") - EnableRestorePurchasesButton()");

		SetButtonVisible(restoreButton, true);
		restoreButton.GetComponent<Collider>().enabled = true;
	}

	private void DisableRestorePurchasesButton()
	{
		if (Game.DEBUG_BUILD) Debug.Log("(" + GetType() + ") - DisableRestorePurchasesButton()");

		SetButtonVisible(restoreButton, false);
		restoreButton.GetComponent<Collider>().enabled = false;
	}

	private void EnableLoginButton()
	{
		loginOpenPopupButton.Activate(false);
	}

	private void DisableLoginButton()
	{
		loginOpenPopupButton.Deactivate(false);
	}

	private void RestorePurchases()
	{
		if (Game.DEBUG_BUILD) Debug.Log("(" + GetType() + ") - RestorePurchases()");

		SmartIAP.Instance().RestoreCompletedTransactions();

		// StartCoroutine runs the wait up to its first yield at once, so the controls are hidden
		// as soon as the restore request has been sent.
		StartCoroutine(WaitForRestorePurchases(restoreTimeout));
	}

	private IEnumerator WaitForRestorePurchases(float timeToWait)
	{
		if (Game.DEBUG_BUILD) Debug.Log("(" + GetType() + ") - WaitForRestorePurchases(" + timeToWait + ")");

		DisablePurchaseButton();
		DisableRestorePurchasesButton();
		DisableLoginButton();
		
		SetRestoreSpinnerVisible(true);
		failed.Deactivate(false);
		success.Deactivate(false);
		
		yield return new WaitForSeconds(timeToWait);
		
		// When no purchase completed, the controls come back after the full timeout even if the
		// restore answered earlier.
		if (!isPurchaseComplete)
		{
			EnablePurchaseButton();
			EnableRestorePurchasesButton();
			EnableLoginButton();
			
			SetRestoreSpinnerVisible(false);
		}
	}

	/// <summary>
	/// Both editor helpers finish after one frame without using timeToWait.
	/// </summary>
	private IEnumerator EditorWaitAndInitStore(float timeToWait)
	{
		yield return null;
	}

	private IEnumerator EditorWaitAndFinishPurchase(float timeToWait)
	{
		yield return null;
	}
}
