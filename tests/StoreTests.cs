/*
 * Tests the in-app store flow end to end through its scenes. Each test opens a store menu with
 * StoreScenes.Menu, tells SmartIAP how the next purchase should answer (UnpaidAnswer or MarkPaid),
 * clicks a button and advances frames with Engine. It then asserts on button visibility, spinners,
 * StoreController's dictionaries, PlayerPrefs and which scene loads. The answer must be set before
 * the click it should affect, and Relaunch checks what is kept across a restart.
 */
using System.Threading;
using UnityEngine;
using Xunit;

public class StoreTests : GameTest {
	/// <summary>
	/// Episode-two product id, shared by the purchase, restore and episode-menu tests.
	/// </summary>
	const string EpisodeTwoSku = "tsa_e2_purchase";

	/// <summary>
	/// GameObject.Find returns null when no active object has the name, so a missing object fails
	/// the test here with a NullReferenceException.
	/// </summary>
	static Transform Find(string name) {
		return GameObject.Find(name).transform;
	}

	static bool EpisodeTwoUnlocked {
		get { return Game.IsEpisodeUnlocked(Episode.EPISODE_TWO); }
	}

	/// <summary>
	/// Passes a 5-second limit to Engine.RunUntil; the tests assert on its bool result.
	/// </summary>
	static bool Loaded(string scene) {
		return Engine.RunUntil(() => Engine.LoadedScenes.Contains(scene), 5f);
	}

	[Fact]
	public void StoreFillsThePricesAndThePriceTextsShowThemWhenReady() {
		StoreScenes.Menu(StoreScenes.Purchase);

		// Six prices are expected, each formatted as the amount followed by the currency code, for
		// example "23.99 USD".
		Assert.Equal(6, StoreController.skuToPrices.Count);
		Assert.Equal("23.99 USD", StoreController.skuToPrices["tsa_e2_usd24"]);
		Assert.Equal("4.99 USD", Find("episodePrice").GetComponent<TextMesh>().text);
		Assert.Equal("4.99 USD", Find("price").GetComponent<TextMesh>().text);
	}

	[Fact]
	public void UnpaidPurchaseShowsTheFailedOrCancelledStateAndEnablesTheButtonsAgain() {
		StoreScenes.Menu(StoreScenes.Purchase);
		Transform purchase = Find("purchase"), restore = Find("restore");
		ClickableObject failed = Find("failed").GetComponent<ClickableObject>();

		// No answer is set before this click, so it uses SmartIAP's default unpaid answer, and the
		// failed object is expected to stay enabled.
		StoreScenes.Click(purchase);
		Assert.False(failed.disabled);
		Assert.True(StoreScenes.Shown(purchase) && StoreScenes.Shown(restore));
		Assert.True(purchase.GetComponent<Collider>().enabled);
		Assert.False(Find("buySpinner").GetComponent<Renderer>().enabled);

		// Switching the answer to CANCELLED is expected to disable the failed object, which
		// separates cancelled from failed.
		SmartIAP.UnpaidAnswer = SmartIAP.Unpaid.CANCELLED;
		StoreScenes.Click(purchase);
		Assert.True(failed.disabled);
		Assert.True(StoreScenes.Shown(purchase) && StoreScenes.Shown(restore));
		Assert.False(Find("buySpinner").GetComponent<Renderer>().enabled);

		// None of the three records may change: the game's unlock flag, the store dictionary or
		// PlayerPrefs.
		Assert.False(EpisodeTwoUnlocked);
		Assert.False(StoreController.skuToIsPurchased[EpisodeTwoSku]);
		Assert.Equal(0, PlayerPrefs.GetInt(PersistentData.EPISODE_TWO_UNLOCKED));
	}

	[Fact]
	public void PaidPurchaseUnlocksEpisodeTwoAndItsChaptersAndIsKeptAfterARestart() {
		// Different chapter counts per episode show that Game.UnlockedChapters follows the current
		// episode: 5 before the purchase and 10 after it.
		PlayerPrefs.SetInt(PersistentData.EP_ONE_UNLOCKED_CHAPTERS, 5);
		PlayerPrefs.SetInt(PersistentData.EP_TWO_UNLOCKED_CHAPTERS, 10);
		StoreScenes.Menu(StoreScenes.Purchase);
		Assert.Equal(5, Game.UnlockedChapters);

		SmartIAP.MarkPaid(EpisodeTwoSku);
		StoreScenes.Click(Find("purchase"));
		Assert.True(EpisodeTwoUnlocked);
		Assert.Equal(10, Game.UnlockedChapters);
		Assert.True(Loaded("ep2_title"));

		// The unlock must survive a relaunch, and the purchase menu then goes straight to
		// ep2_title.
		Relaunch();
		StoreScenes.Menu(StoreScenes.Purchase);
		Assert.True(EpisodeTwoUnlocked);
		Assert.True(Loaded("ep2_title"));
	}

	[Fact]
	public void RestoreWaitsItsTimeoutWhenNothingIsOwnedAndUnlocksWhatTheStoreReports() {
		StoreScenes.Menu(StoreScenes.Purchase);
		Transform purchase = Find("purchase"), restore = Find("restore");
		Renderer spinner = Find("restoreSpinner").GetComponent<Renderer>();

		StoreScenes.Click(restore);
		// The spinner is still on at 9.5 seconds and off at 10.5, so the restore timeout must fall
		// between those two times.
		Engine.RunFor(9.5f);
		Assert.True(spinner.enabled);
		Assert.False(StoreScenes.Shown(purchase) || StoreScenes.Shown(restore));
		Engine.RunFor(1f);
		Assert.False(spinner.enabled);
		Assert.True(StoreScenes.Shown(purchase) && StoreScenes.Shown(restore));
		Assert.False(EpisodeTwoUnlocked);

		// Once the product is paid, a restore unlocks at once with no waiting.
		SmartIAP.MarkPaid(EpisodeTwoSku);
		StoreScenes.Click(restore);
		Assert.True(EpisodeTwoUnlocked);
		Assert.True(Loaded("ep2_title"));
	}

	[Fact]
	public void PreOrderRestoreHidesItsButtonUntilTheTimeoutAndThanksForARestoredOrder() {
		StoreScenes.Menu(StoreScenes.PreOrder);
		Transform preorder = Find("preorder"), restore = Find("restore");
		Renderer spinner = Find("spinnerStore").GetComponent<Renderer>();

		StoreScenes.Click(restore);
		Assert.True(spinner.enabled);
		// Unlike the purchase menu, here the restore button hides itself and disables its collider
		// while it waits.
		Assert.False(StoreScenes.Shown(restore) || restore.GetComponent<Collider>().enabled);
		Engine.RunFor(10.5f);
		Assert.False(spinner.enabled);
		Assert.True(StoreScenes.Shown(restore) && restore.GetComponent<Collider>().enabled);
		Assert.True(StoreScenes.Shown(preorder));

		SmartIAP.MarkPaid(Game.PREORDER_SKU);
		StoreScenes.Click(restore);
		Assert.True(EpisodeTwoUnlocked);
		Assert.True(Find("success").GetComponent<Renderer>().enabled);
		Assert.False(spinner.enabled);
		// After a restored pre-order, the pre-order button is expected to be hidden within 10.5
		// seconds.
		Engine.RunFor(10.5f);
		Assert.False(StoreScenes.Shown(preorder));
	}

	[Fact]
	public void PreOrderLeavesItsSpinnerOnFailedCancelledAndPaidAnswers() {
		StoreScenes.Menu(StoreScenes.PreOrder);
		Transform preorder = Find("preorder");
		Renderer spinner = Find("spinnerOrdering").GetComponent<Renderer>();
		Assert.Equal("4.99 USD", Find("price").GetComponent<TextMesh>().text);

		StoreScenes.Click(preorder);
		// The spinner is expected to be off after every answer, the paid one included.
		Assert.False(spinner.enabled);
		Assert.True(Find("failed").GetComponent<Renderer>().enabled);
		Assert.True(StoreScenes.Shown(preorder));

		SmartIAP.UnpaidAnswer = SmartIAP.Unpaid.CANCELLED;
		StoreScenes.Click(preorder);
		Assert.False(spinner.enabled);
		Assert.True(Find("text").GetComponent<Renderer>().enabled);
		Assert.True(StoreScenes.Shown(preorder) && StoreScenes.Shown(Find("restore")));
		Assert.False(EpisodeTwoUnlocked);

		SmartIAP.MarkPaid(Game.PREORDER_SKU);
		StoreScenes.Click(preorder);
		Assert.False(spinner.enabled);
		Assert.True(Find("success").GetComponent<Renderer>().enabled);
		Assert.True(EpisodeTwoUnlocked);
	}

	[Fact]
	public void DonateBuysItsProductThroughTheStore() {
		StoreScenes.Menu(StoreScenes.Donations);
		Transform donate = Find("donate");

		StoreScenes.Click(donate);
		SmartIAP.UnpaidAnswer = SmartIAP.Unpaid.CANCELLED;
		StoreScenes.Click(donate);
		// Neither the default answer nor the cancelled one may mark the donation as purchased.
		Assert.False(StoreController.skuToIsPurchased["tsa_e2_usd3"]);

		SmartIAP.MarkPaid("tsa_e2_usd3");
		StoreScenes.Click(donate);
		Assert.True(StoreController.skuToIsPurchased["tsa_e2_usd3"]);
		// No exception may be logged across all three donate clicks.
		Assert.False(Logged("EXCEPTION"));
	}

	[Fact]
	public void LockedEpisodeTwoLeadsToTheMontageAndShowsLockedUntilBought() {
		StoreScenes.Menu(Game.EPISODES_SCENE);
		// GameObject converts to true only when the object was found.
		Assert.True(GameObject.Find("buyBanner"));
		Assert.False(GameObject.Find("thanks"));
		Assert.Equal("unpurchased", Find("Middle").GetComponent<Renderer>().material.name);
		Assert.True(StoreScenes.WaitFor(() => Logged("No promotional image found")));

		StoreScenes.Click(Find("episode2"));
		Assert.True(Loaded(StoreScenes.Purchase));
		// Three seconds of frames run before the paid click.
		Engine.RunFor(3f);
		SmartIAP.MarkPaid(EpisodeTwoSku);
		StoreScenes.Click(Find("purchase"));
		Assert.True(Loaded("ep2_title"));

		Relaunch();
		StoreScenes.Menu(Game.EPISODES_SCENE);
		Assert.False(GameObject.Find("buyBanner"));
		Assert.True(GameObject.Find("thanks"));
		Assert.Equal("purchased", Find("Middle").GetComponent<Renderer>().material.name);
		// Waits 300 ms of real time and runs one frame, then checks that the promotional-image
		// message is absent once episode two is owned.
		Thread.Sleep(300);
		Engine.Frame();
		Assert.False(Logged("No promotional image found"));

		StoreScenes.Click(Find("episode2"));
		Assert.True(Loaded("ep2_title"));
	}
}
