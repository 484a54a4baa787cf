/*
 * Runs the pre-order screen for episode two: Start shows a thank-you state if the episode is
 * already unlocked or the store lists the pre-order SKU as purchased, and otherwise shows the
 * pre-order button with its store price. Clicks arrive as events from the two button components
 * found in Awake; a purchase goes to SmartIAP and a restore starts a timed wait. The store's
 * answer comes back through the public On* methods, which unlock the episode or restore the
 * buttons. Every status view works by switching Renderer.enabled on a fixed set of transforms, and
 * the ownership check reads shared state in Game.episodes and StoreController.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PreOrderController : MonoBehaviour
{
	#region Pre-order Buttons

	[SerializeField] private Transform preOrderButton;
	[SerializeField] private TextMesh priceTextMesh;
	[SerializeField] private Transform restorePurchasesButton;

	#endregion
	#region Status Transforms

	[SerializeField] private Transform title;
	[SerializeField] private Transform text;
	[SerializeField] private Transform success;
	[SerializeField] private Transform failed;
	[SerializeField] private Transform error;

	/// <summary>
	/// Fetched from the error transform in Awake; DisplayErrorText writes the message into it, and
	/// every display method turns its renderer on or off through its gameObject.
	/// </summary>
	private TextMesh errorText;

	[SerializeField] private Transform spinnerOrdering;
	[SerializeField] private Transform spinnerStore;

	/// <summary>
	/// Seconds the restore wait keeps both buttons hidden before giving up. WaitForSeconds uses
	/// scaled time, so a Time.timeScale of 0 would hold the wait indefinitely.
	/// </summary>
	[SerializeField] private float restoreTimeout = 10f;

	#endregion
	#region Clickable Objects

	private ClickableStartPurchaseButton preorderCaller;
	private ClickableRestorePurchasesButton restoreCaller;
	private static PreOrderController _instance;

	#endregion

	/// <summary>
	/// Caches the first controller found in the scene. While none exists it returns null and
	/// searches again on the next call.
	/// </summary>
	public static PreOrderController Instance()
	{
		if (_instance == null)
		{
			_instance = FindObjectOfType(typeof(PreOrderController)) as PreOrderController;
		}
		return _instance;
	}

	/// <summary>
	/// The buttons stay hidden as StartPurchase left them, so after a success only the thank-you
	/// text remains.
	/// </summary>
	public void OnPurchaseSuccess()
	{
		if (Game.DEBUG_BUILD) Debug.Log("OnPurchaseSuccess()");
		Game.UnlockEpisode(Episode.EPISODE_TWO);

		DisplayThankYouText();
	}

	public void OnPurchaseFailed()
	{
		if (Game.DEBUG_BUILD) Debug.Log("OnPurchaseFailed()");

		// Only the pre-order button comes back here; the restore button stays hidden, unlike in
		// the cancel path.
		DisplayFailedText();
		EnablePreOrderButton();
	}

	public void OnPurchaseCancelled()
	{
		if (Game.DEBUG_BUILD) Debug.Log("OnPurchaseCancelled()");

		DisplayPreOrderText();
		EnableRestorePurchasesButton();
		EnablePreOrderButton();
	}

	/// <summary>
	/// Neither button is re-enabled. The default text is shown with the error message drawn on top,
	/// because DisplayErrorText leaves the other renderers alone.
	/// </summary>
	public void OnPurchaseError(string errorMessage)
	{
		if (Game.DEBUG_BUILD) Debug.Log("OnPurchaseError()");

		DisplayPreOrderText();
		DisplayErrorText(errorMessage);
	}

	/// <summary>
	/// Same effect as a purchase success. Start calls it when the store already lists the SKU as
	/// bought.
	/// </summary>
	public void OnOwnedItem()
	{
		if (Game.DEBUG_BUILD) Debug.Log("OnOwnedItem()");
		Game.UnlockEpisode(Episode.EPISODE_TWO);

		DisplayThankYouText();
	}

	void OnDisable()
	{
		preorderCaller.StartPurchaseEvent -= StartPurchase;
		restoreCaller.RestorePurchasesEvent -= RestorePurchases;
	}

	/// <summary>
	/// Missing references are only logged and execution goes on. The two button components must be
	/// resolved here, because Start subscribes to their events.
	/// </summary>
	void Awake()
	{
		if (preOrderButton == null)
		{
			Debug.LogError("Error: \"preOrderButton\" transform missing. (" + GetType() + ")");
		}

		if (priceTextMesh == null)
		{
			Debug.LogError("Error: \"priceTextMesh\" text mesh missing. (" + GetType() + ")");
		}

		if (restorePurchasesButton == null)
		{
			Debug.LogError("Error: \"restorePurchasesButton\" transform missing. (" + GetType() + ")");
		}

		if (title == null)
		{
			Debug.LogError("Error: \"title\" transform missing. (" + GetType() + ")");
		}

		if (text == null)
		{
			Debug.LogError("Error: \"text\" transform missing. (" + GetType() + ")");
		}

		if (success == null)
		{
			Debug.LogError("Error: \"success\" transform missing. (" + GetType() + ")");
		}

		if (failed == null)
		{
			Debug.LogError("Error: \"failed\" transform missing. (" + GetType() + ")");
		}

		if (error == null)
		{
			Debug.LogError("Error: \"error\" transform missing. (" + GetType() + ")");
		}
		errorText = error.GetComponent<TextMesh>();
		if (errorText == null)
		{
			Debug.LogError("Error: \"errorText\" missing a TextMesh . (" + GetType() + ")");
		}

		preorderCaller = preOrderButton.GetComponent<ClickableStartPurchaseButton>();
		if (preorderCaller == null)
		{
			Debug.LogError("Error: \"PreOrder\" component missing. (" + GetType() + ")");
		}

		restoreCaller = restorePurchasesButton.GetComponent<ClickableRestorePurchasesButton>();
		if (restoreCaller == null)
		{
			Debug.LogError("Error: \"RestorePurchases\" component missing. (" + GetType() + ")");
		}
	}

	void Start()
	{
		// Subscribing in Start is safe because Awake has already filled both caller fields.
		preorderCaller.StartPurchaseEvent += StartPurchase;
		restoreCaller.RestorePurchasesEvent += RestorePurchases;

		// An unlocked episode wins over the store data, so the store dictionary is checked only
		// when the local flag is false.
		if (Game.episodes[Episode.EPISODE_TWO].unlocked)	// They already have the preorder item
		{
			DisplayThankYouText();
		}
		else  
		{
			// Walks every pair and needs both the SKU key and a true value; the first match shows
			// the owned state and returns, so the pre-order button is never shown.
			var iter = StoreController.skuToIsPurchased.GetEnumerator();
			while (iter.MoveNext())
			{
				if (iter.Current.Key == Game.PREORDER_SKU && iter.Current.Value)
				{
					OnOwnedItem();
					return;
				}
			}

			EnablePreOrderButton();
		}
	}

	/// <summary>
	/// Clicking after the episode is unlocked only re-shows the thank-you text and sends no store
	/// request.
	/// </summary>
	private void StartPurchase()
	{
		if (Game.DEBUG_BUILD) Debug.Log("StartPurchase()");

		if (Game.episodes[Episode.EPISODE_TWO].unlocked) // They already have the preorder item
		{ 
			DisplayThankYouText();
		}
		else
		{
			// Both colliders are switched off before the store call, so further clicks cannot
			// start a second purchase while this one is pending.
			DisableRestorePurchasesButton();
			DisablePreOrderButton();
			DisplayPreOrderSpinner();

			SmartIAP.Instance().Purchase(Game.PREORDER_SKU);
		}
	}

	/// <summary>
	/// Sets all six status renderers, so the screen shows exactly one state. The thank-you, failed
	/// and spinner methods below follow the same pattern with a different renderer turned on.
	/// </summary>
	private void DisplayPreOrderText()
	{
		if (Game.DEBUG_BUILD) Debug.Log("DisplayPreOrderText()");

		success.GetComponent<UnityEngine.Renderer>().enabled = false;
		text.GetComponent<UnityEngine.Renderer>().enabled = true;
		failed.GetComponent<UnityEngine.Renderer>().enabled = false;
		errorText.gameObject.GetComponent<UnityEngine.Renderer>().enabled = false;
		
		spinnerOrdering.GetComponent<UnityEngine.Renderer>().enabled = false;
		spinnerStore.GetComponent<UnityEngine.Renderer>().enabled = false;
	}

	private void DisplayThankYouText()
	{
		if (Game.DEBUG_BUILD) Debug.Log("DisplayThankYouText()");

		success.GetComponent<UnityEngine.Renderer>().enabled = true;
		text.GetComponent<UnityEngine.Renderer>().enabled = false;
		failed.GetComponent<UnityEngine.Renderer>().enabled = false;
		errorText.gameObject.GetComponent<UnityEngine.Renderer>().enabled = false;

		spinnerOrdering.GetComponent<UnityEngine.Renderer>().enabled = false;
		spinnerStore.GetComponent<UnityEngine.Renderer>().enabled = false;
	}

	private void DisplayFailedText()
	{
		if (Game.DEBUG_BUILD) Debug.Log("DisplayFailedText()");

		success.GetComponent<UnityEngine.Renderer>().enabled = false;
		text.GetComponent<UnityEngine.Renderer>().enabled = false;
		failed.GetComponent<UnityEngine.Renderer>().enabled = true;
		errorText.gameObject.GetComponent<UnityEngine.Renderer>().enabled = false;

		spinnerOrdering.GetComponent<UnityEngine.Renderer>().enabled = false;
		spinnerStore.GetComponent<UnityEngine.Renderer>().enabled = false;
	}

	/// <summary>
	/// Unlike the other display methods, this one only adds the error text and hides the spinners,
	/// layering over whatever text is already visible.
	/// </summary>
	private void DisplayErrorText(string errorMessage)
	{
		if (Game.DEBUG_BUILD) Debug.Log("DisplayErrorText()");

		errorText.text = errorMessage;
		errorText.gameObject.GetComponent<UnityEngine.Renderer>().enabled = true;
		spinnerOrdering.GetComponent<UnityEngine.Renderer>().enabled = false;
		spinnerStore.GetComponent<UnityEngine.Renderer>().enabled = false;
	}

	private void DisplayPreOrderSpinner()
	{
		if (Game.DEBUG_BUILD) Debug.Log("DisplayPreOrderSpinner()");

		success.GetComponent<UnityEngine.Renderer>().enabled = false;
		text.GetComponent<UnityEngine.Renderer>().enabled = false;
		failed.GetComponent<UnityEngine.Renderer>().enabled = false;
		errorText.gameObject.GetComponent<UnityEngine.Renderer>().enabled = false;

		spinnerOrdering.GetComponent<UnityEngine.Renderer>().enabled = true;
		spinnerStore.GetComponent<UnityEngine.Renderer>().enabled = false;
	}

	private void SetStoreSpinnerVisible(bool isVisible)
	{
		if (Game.DEBUG_BUILD) Debug.Log("SetStoreSpinnerVisible(" + isVisible + ")");

		spinnerStore.GetComponent<UnityEngine.Renderer>().enabled = isVisible;
	}

	/// <summary>
	/// Toggles only the direct children's renderers, not the button's own. Each child is expected
	/// to carry a Renderer.
	/// </summary>
	private void SetButtonVisible(Transform button, bool isVisible)
	{
		foreach (Transform child in button)
		{
			child.GetComponent<UnityEngine.Renderer>().enabled = isVisible;
		}
	}

	private void EnablePreOrderButton()
	{
		if (Game.DEBUG_BUILD) Debug.Log("EnablePreOrderButton()");

		// Set the price
		string priceText = string.Empty;
		// When the SKU has no price entry, TryGetValue sets priceText to null, replacing the
		// empty-string default, and that value is assigned to the text mesh.
		StoreController.skuToPrices.TryGetValue(Game.PREORDER_SKU, out priceText);
		priceTextMesh.text = priceText;

		SetButtonVisible(preOrderButton, true);
		preOrderButton.GetComponent<Collider>().enabled = true;
	}

	private void DisablePreOrderButton()
	{
		if (Game.DEBUG_BUILD) Debug.Log("DisablePreOrderButton()");

		SetButtonVisible(preOrderButton, false);
		preOrderButton.GetComponent<Collider>().enabled = false;
	}

	private void EnableRestorePurchasesButton()
	{
		if (Game.DEBUG_BUILD) Debug.Log("EnableRestorePurchasesButton()");

		SetButtonVisible(restorePurchasesButton, true);
		restorePurchasesButton.GetComponent<Collider>().enabled = true;
	}

	private void DisableRestorePurchasesButton()
	{
		if (Game.DEBUG_BUILD) Debug.Log("DisableRestorePurchasesButton()");

		SetButtonVisible(restorePurchasesButton, false);
		restorePurchasesButton.GetComponent<Collider>().enabled = false;
	}

	private void RestorePurchases()
	{
		if (Game.DEBUG_BUILD) Debug.Log("RestorePurchases()");

		// The store request is sent first; the coroutine then hides the buttons right away,
		// because StartCoroutine runs it up to its first yield before returning.
		SmartIAP.Instance().RestoreCompletedTransactions();

		StartCoroutine(WaitForRestorePurchases(restoreTimeout));
	}

	/// <summary>
	/// Not cancelled by any store callback, so the buttons stay hidden for the full timeout. With
	/// the default of 10, a restore that finds nothing still shows the spinner for 10 seconds.
	/// </summary>
	private IEnumerator WaitForRestorePurchases(float timeToWait)
	{
		if (Game.DEBUG_BUILD) Debug.Log("WaitForRestorePurchases(" + timeToWait + ")");

		DisablePreOrderButton();
		DisableRestorePurchasesButton();

		DisplayPreOrderText();
		SetStoreSpinnerVisible(true);

		yield return new WaitForSeconds(timeToWait);

		// A restored item shows the thank-you text instead
		if (!Game.episodes[Episode.EPISODE_TWO].unlocked)
		{
			EnablePreOrderButton();
			EnableRestorePurchasesButton();

			SetStoreSpinnerVisible(false);
		}
	}

	/// <summary>
	/// Simulates store start-up in the editor: it shows the store spinner for timeToWait seconds,
	/// then shows the priced button.
	/// </summary>
	private IEnumerator EditorWaitAndInitStore(float timeToWait)
	{
		 Debug.Log("WaitAndInitStore(" + timeToWait + ")");

		SetStoreSpinnerVisible(true);
		yield return new WaitForSeconds(timeToWait);
		SetStoreSpinnerVisible(false);

		EnablePreOrderButton();
	}

	/// <summary>
	/// Shows the ordering spinner for timeToWait seconds, then the thank-you text, and only then
	/// unlocks the episode.
	/// </summary>
	private IEnumerator EditorWaitAndFinishPurchase(float timeToWait)
	{
		 Debug.Log("WaitAndFinishPurchase(" + timeToWait + ")");

		DisplayPreOrderSpinner();
		yield return new WaitForSeconds(timeToWait);
		DisplayThankYouText();

		Game.UnlockEpisode(Episode.EPISODE_TWO);
	}
}
