/*
 * Shows one episode's store price in a TextMesh by looking up the episode's sku in
 * StoreController.skuToPrices. The text is filled in Awake and again each time StoreController
 * raises onStoreReady. It stays empty while no price is known for the sku.
 */
using UnityEngine;

public class EpisodePriceRetriever : MonoBehaviour
{
	[SerializeField] private Episode episodeToCheck = Episode.EPISODE_TWO;

	private TextMesh tm;
	private string sku = string.Empty;

	private void OnEnable()
	{
		StoreController.onStoreReady += ActivateButton;
	}

	private void OnDisable()
	{
		StoreController.onStoreReady -= ActivateButton;
	}

	private void Awake()
	{
		ActivateButton();
	}

	private void ActivateButton()
	{
		if(Game.DEBUG_BUILD)
			Debug.Log("(" + GetType() + ") - ActivateButton()");

		if (!tm)
			Init();
		// Init can fail to find a TextMesh, and then nothing is written.
		if (!tm)
			return;

		if (!StoreController.skuToPrices.ContainsKey(sku))
		{
			tm.text = string.Empty;
		}
		else
		{
			tm.text = StoreController.skuToPrices[sku];
		}
	}

	private void Init()
	{
		tm = GetComponent<TextMesh>();
		sku = Game.episodes[episodeToCheck].sku;

		if (!tm)
		{
			// Falls back to a TextMesh on a child object.
			tm = GetComponentInChildren<TextMesh>();
			if (!tm)
			{
				Debug.Log(GetType() + " - Error: Unable to retrieve the TextMesh.");
				gameObject.SetActive(false);
				return;
			}
        }
	}
}
