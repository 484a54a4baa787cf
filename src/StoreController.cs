/*
 * Connects the SmartIAP purchase library to the game. A single instance survives scene loads,
 * seeds static tables for a fixed SKU list, and starts the library. It then turns library events
 * into price text, purchase flags, an Episode Two unlock and calls to PurchaseController and
 * PreOrderController. Other code reads skuToPrices and skuToIsPurchased and can wait on
 * onStoreReady, which fires once prices are filled in.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class StoreController : MonoBehaviour {
	protected void Start() {
		// _instanceFound is static, so any later copy destroys its own GameObject. OnEnable has
		// already subscribed that copy's handlers; destruction runs OnDisable, which removes them
		// again.
		if (_instanceFound) {         
			Destroy(gameObject);  
			return;
		}
		_instanceFound = true;             
    // Keeps the surviving object, and with it its event subscriptions, alive across scene changes.
    DontDestroyOnLoad(this);  
    List<string> skus = new List<string>(  
      new string[]{  
          Game.PREORDER_SKU,
          Game.episodes[Episode.EPISODE_TWO].sku,
          "tsa_e2_usd3",
          "tsa_e2_usd6",
          "tsa_e2_usd12",
          "tsa_e2_usd24",
      }  
    );  
    // Every SKU starts as not purchased, with an empty price string and a price of 0, so lookups
    // made before the store answers find defaults instead of missing keys.
    foreach (string sku in skus)  
    {  
      skuToIsPurchased[sku] = false;  
      skuToPrices[sku] = string.Empty;
      skuToPricesDouble[sku] = 0.0;
    }

		// The library is touched only after the tables are seeded, because the item-data handler
		// walks the keys of skuToIsPurchased.
		InitializeStore();
	}

	/// <summary>
	/// Raised at the end of each OnItemDataReady, after all seeded SKUs are priced. It is not
	/// raised when item data fails.
	/// </summary>
	public static event Action onStoreReady;

	/// <summary>
	/// Display price per SKU, filled in by OnItemDataReady; empty until then.
	/// </summary>
	public static Dictionary<string, string> skuToPrices = new Dictionary<string, string>();
	public static Dictionary<string, bool> skuToIsPurchased = new Dictionary<string, bool>();

	private static Dictionary<string, double> skuToPricesDouble = new Dictionary<string, double>();

	private static bool _instanceFound = false;

	private void InitializeStore() {
		SmartIAP.Instance();
	}

	private void OnEnable() {
		SmartIAPAgent.OnBillingSupported				+= OnBillingSupported;
		SmartIAPAgent.OnSubscriptionSupported				+= OnSubscriptionSupported;
		SmartIAPAgent.OnItemDataReady					+= OnItemDataReady;
		SmartIAPAgent.OnItemDataFailed					+= OnItemDataFailed;
		SmartIAPAgent.OnOwnedItemReported				+= OnOwnedItemReported;
		SmartIAPAgent.OnPurchaseCompleted				+= OnPurchaseCompleted;
		SmartIAPAgent.OnPurchaseFailed					+= OnPurchaseFailed;
		SmartIAPAgent.OnPurchaseCancelled				+= OnPurchaseCancelled;
		SmartIAPAgent.OnItemAlreadyOwned				+= OnItemAlreadyOwned;
		SmartIAPAgent.OnPurchaseCancelledByStore		+= OnPurchaseCancelledByStore;
		SmartIAPAgent.OnReceiptPosted					+= OnReceiptPosted;
		SmartIAPAgent.OnFailedToPostReceipt				+= OnFailedToPostReceipt;
		SmartIAPAgent.OnStoreDetected					+= OnStoreDetected;
		SmartIAPAgent.OnCompletedTransactionsRestored	+= OnCompletedTransactionsRestored;
		SmartIAPAgent.OnCompletedTransactionsFailedToRestore	+= OnCompletedTransactionsFailedToRestore;
	}

	private void OnDisable() {
		SmartIAPAgent.OnBillingSupported				-= OnBillingSupported;
		SmartIAPAgent.OnSubscriptionSupported				-= OnSubscriptionSupported;
		SmartIAPAgent.OnItemDataReady					-= OnItemDataReady;
		SmartIAPAgent.OnItemDataFailed					-= OnItemDataFailed;
		SmartIAPAgent.OnOwnedItemReported				-= OnOwnedItemReported;
		SmartIAPAgent.OnPurchaseCompleted				-= OnPurchaseCompleted;
		SmartIAPAgent.OnPurchaseFailed					-= OnPurchaseFailed;
		SmartIAPAgent.OnPurchaseCancelled				-= OnPurchaseCancelled;
		SmartIAPAgent.OnItemAlreadyOwned				-= OnItemAlreadyOwned;
		SmartIAPAgent.OnPurchaseCancelledByStore		-= OnPurchaseCancelledByStore;
		SmartIAPAgent.OnReceiptPosted					-= OnReceiptPosted;
		SmartIAPAgent.OnFailedToPostReceipt				-= OnFailedToPostReceipt;
		SmartIAPAgent.OnStoreDetected					-= OnStoreDetected;
		SmartIAPAgent.OnCompletedTransactionsRestored	-= OnCompletedTransactionsRestored;
		SmartIAPAgent.OnCompletedTransactionsFailedToRestore	-= OnCompletedTransactionsFailedToRestore;
	}

	/// <summary>
	/// Returns 0 both for an unknown SKU and for one not yet priced, since TryGetValue leaves the
	/// out value at its default on a miss.
	/// </summary>
	private double GetPrice(string sku) {
		double price = 0d;
		skuToPricesDouble.TryGetValue(sku, out price);
		return price;
	}

	// Billing Supported Event
	private void OnBillingSupported(bool supported, string response) {
		// The support, detection, receipt and restore handlers only log, and only when
		// Game.DEBUG_BUILD is set; they change no state.
		if (Game.DEBUG_BUILD) {
			Debug.Log(GetType() + " - OnBillingSupported: supported -> " + supported.ToString() + ", response -> " + response);	
		}
	}
		
	// Subscription Supported Event
	private void OnSubscriptionSupported(bool supported, string response) {
		if (Game.DEBUG_BUILD) {
			Debug.Log(GetType() + " - OnSubscriptionSupported: supported -> " + supported.ToString() + ", response -> " + response);	
		}
	}
		       
	private void OnStoreDetected(SmartIAPStoreType store) {
		if (Game.DEBUG_BUILD) {
			Debug.Log(GetType() + " - OnStoreDetected Fired. Detected Store -> " + store.ToString());	
		}
	}
	
	private void OnItemDataReady() {
		if (Game.DEBUG_BUILD) {
			Debug.Log(GetType() + " - OnItemDataReady() Fired.");
		}

		// Only seeded SKUs are priced. The loop enumerates skuToIsPurchased and writes only to the
		// two price tables, so it never alters the collection it iterates. An SKU returned as the
		// default item keeps its earlier values.
		foreach (KeyValuePair<string, bool> skuToPurchased in skuToIsPurchased)
		{
			string sku = skuToPurchased.Key;
			SmartIAPItem item = SmartIAP.Instance().GetItemInfo(sku);
			if (item == default(SmartIAPItem))
				continue;
			float price = SmartIAP.Instance().GetItemPrice(sku);
			try  
			{  
				skuToPricesDouble[sku] = Convert.ToDouble(price);  
			}  
			catch (FormatException)  
			{  
				Debug.Log(GetType() + " - Unable to convert \"" + price + "\" to a Double.");
			}  
			catch (OverflowException)  
			{  
				Debug.Log(GetType() + " - \"" + price + "\"  is outside the range of a Double.");
			}
			// f2 rounds to two decimals: a price of 4.5 with currency eur reads "4.50 EUR".
			skuToPrices[sku] = price.ToString("f2") + " " + item.currency.ToUpper();
		}

		if (onStoreReady != null) {
			onStoreReady ();
		}
	}
	
	private void OnItemDataFailed(string err) {
		if (Game.DEBUG_BUILD) {
			Debug.Log(GetType() + " - OnItemDataFailed Fired. Err -> " + err);
		}
	}
	
	private void OnOwnedItemReported(string sku) {
		if (Game.DEBUG_BUILD) {
			Debug.Log(GetType() + " - OnOwnedItemReported(" + sku + ") Fired.");
		}
		// Owned, already-owned and completed purchases all mark the SKU bought and unlock Episode
		// Two, whatever the SKU is. Indexing adds the key if it was not seeded.
		skuToIsPurchased [sku] = true;
		Game.UnlockEpisode (Episode.EPISODE_TWO);
		// Each controller is called only when its Instance() returns one, so the flag and the
		// unlock stand even when neither controller exists.
		if (PurchaseController.Instance () != null) {
			PurchaseController.Instance ().OnPurchaseSuccess();
		}
		if (PreOrderController.Instance () != null) {
			// The pre-order controller gets OnOwnedItem here, whereas a completed purchase calls
			// its OnPurchaseSuccess.
			PreOrderController.Instance ().OnOwnedItem();
		}
	}
		    
	private void OnPurchaseCompleted(SmartIAPReceipt receipt) {
		if (Game.DEBUG_BUILD) {
			Debug.Log(GetType() + " - OnPurchaseCompleted Fired.\n" +
			          "{\n" +
			          "  sku -> " + receipt.sku + ", \n" +
			          "  purchaseTime -> " + receipt.purchaseTime + ", \n" +
			          "  orderId -> " + receipt.orderId + ", \n" +
			          "  purchaseToken -> " + receipt.purchaseToken + ", \n" +
			          "  purchaseState -> " + receipt.purchaseState + ", \n" +
			          "  packageName -> " + receipt.packageName + ", \n" +
			          "  originalJson -> " + receipt.originalJson + ", \n" +
			          "  developerPayload -> " + receipt.developerPayload + ", \n" +
			          "  data -> " + receipt.data + "\n" +
			          "}\n");	
		}
		skuToIsPurchased [receipt.sku] = true;
		Game.UnlockEpisode (Episode.EPISODE_TWO);
		if (PurchaseController.Instance () != null) {
			PurchaseController.Instance ().OnPurchaseSuccess();
		}
		if (PreOrderController.Instance () != null) {
			PreOrderController.Instance ().OnPurchaseSuccess();
		}
	}
	
	/// <summary>
	/// A failure changes no store state; it only informs the two controllers.
	/// </summary>
	private void OnPurchaseFailed(string sku, string err) {
		if (Game.DEBUG_BUILD) {
			Debug.Log(GetType() + " - OnPurchaseFailed Fired. sku -> " + sku + ", err -> " + err);	
		}
		if (PurchaseController.Instance () != null) {
			PurchaseController.Instance ().OnPurchaseFailed();
		}
		if (PreOrderController.Instance () != null) {
			PreOrderController.Instance ().OnPurchaseFailed();
		}
	}
	
	private void OnPurchaseCancelled(string sku) {
		if (Game.DEBUG_BUILD) {
			Debug.Log(GetType() + " - OnPurchaseCancelled Fired. sku -> " + sku);
		}
		if (PurchaseController.Instance () != null) {
			PurchaseController.Instance ().OnPurchaseCancelled();
		}
		if (PreOrderController.Instance () != null) {
			PreOrderController.Instance ().OnPurchaseCancelled();
		}
	}
		    
	private void OnItemAlreadyOwned(string sku) {
		if (Game.DEBUG_BUILD) {
			Debug.Log(GetType() + " - OnItemAlreadyOwned(" + sku + ") Fired.");
		}
		skuToIsPurchased [sku] = true;
		Game.UnlockEpisode (Episode.EPISODE_TWO);
		if (PurchaseController.Instance () != null) {
			PurchaseController.Instance ().OnPurchaseSuccess();
		}
		if (PreOrderController.Instance () != null) {
			PreOrderController.Instance ().OnOwnedItem();
		}
	}
		    
	/// <summary>
	/// A cancellation by the store reaches the controllers the same way as a user cancellation.
	/// </summary>
	private void OnPurchaseCancelledByStore(string sku) {
		if (Game.DEBUG_BUILD) {
			Debug.Log(GetType() + " - OnPurchaseCancelledByStore: sku -> " + sku);
		}
		if (PurchaseController.Instance () != null) {
			PurchaseController.Instance ().OnPurchaseCancelled();
		}
		if (PreOrderController.Instance () != null) {
			PreOrderController.Instance ().OnPurchaseCancelled();
		}
	}
		    
	private void OnReceiptPosted(string response) {
		if (Game.DEBUG_BUILD) {
			Debug.Log(GetType() + " - OnReceiptPosted Fired. Server Response: " + response);	
		}
	}
		    
	private void OnFailedToPostReceipt(string err) {
		if (Game.DEBUG_BUILD) {
			Debug.Log(GetType() + " - OnFailedToPostReceipt Fired. Err: " + err);	
		}
	}
	
	private void OnCompletedTransactionsRestored() {
		if (Game.DEBUG_BUILD) {
			Debug.Log(GetType() + " - OnCompletedTransactionsRestored() Fired.");
		}
	}
		    
	private void OnCompletedTransactionsFailedToRestore(string err) {
		if (Game.DEBUG_BUILD) {
			Debug.Log(GetType() + " - OnCompletedTransactionsFailedToRestore Fired. err -> " + err);
		}
	}
}
