/*
 * Purchasing singleton that lives across scenes: SingletonAwake registers the five store products
 * and starts billing initialization, and OnInitialized keeps the controller that the Buy methods
 * use. ProcessPurchase unlocks the full game itself and raises OnAcquireFullGame; any other
 * product goes to the first IPurchaseStore found among the scene's behaviours. Rewarded videos go
 * through the ads manager and end in that same store's WatchVideo.
 */
using System;
using Cat.GameManagement;
using Stores;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Buys through the store's billing; a paid purchase is handed to the IPurchaseStore in the scene.
/// </summary>
public class IAPPurchaser : Singleton<IAPPurchaser>, IStoreListener
{
	public static event Action OnAcquireFullGame;

	public int livesPerPack = 10;

	public int livesWithNoAds = 5;

	private IStoreController _controller;

	protected override void SingletonAwake() {
		DontDestroyOnLoad(gameObject);
		// Consumables can be bought again; non-consumables are one-time purchases the store keeps
		// as owned.
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		builder.AddProduct(StoreProducts.Lives, ProductType.Consumable);
		builder.AddProduct(StoreProducts.NoAds, ProductType.NonConsumable);
		builder.AddProduct(StoreProducts.TemporaryInfiniteLives, ProductType.Consumable);
		builder.AddProduct(StoreProducts.InfiniteLives, ProductType.NonConsumable);
		builder.AddProduct(StoreProducts.FullGame, ProductType.NonConsumable);
		UnityPurchasing.Initialize(this, builder);
	}

	public void BuyLives() {
		Buy(StoreProducts.Lives);
	}

	public void BuyNoAds() {
		Buy(StoreProducts.NoAds);
	}

	public void BuyTemporaryInfiniteLives() {
		Buy(StoreProducts.TemporaryInfiniteLives);
	}

	public void BuyInfiniteLives() {
		Buy(StoreProducts.InfiniteLives);
	}

	public void BuyFullGame() {
		Buy(StoreProducts.FullGame);
	}

	// The rewarded video: lives are given once it has played to the end.
	public void WatchVideo() {
		AddsManager ads = Singleton<AddsManager>.instance;
		// Removing first keeps a single subscription however many times the video is requested.
		ads.OnVideoSucess -= OnVideoWatched;
		ads.OnVideoSucess += OnVideoWatched;
		ads.ShowRewardVideoAD();
	}

	private void OnVideoWatched() {
		// Unsubscribes after one reward, so a later video needs a new WatchVideo call.
		Singleton<AddsManager>.instance.OnVideoSucess -= OnVideoWatched;
		IPurchaseStore store = FindStore();
		if (store != null)
			store.WatchVideo();
	}

	private void Buy(string productId) {
		_controller.InitiatePurchase(_controller.products.WithID(productId));
	}

	/// <summary>
	/// Scans every active MonoBehaviour and returns the first that implements IPurchaseStore, or
	/// null if none does.
	/// </summary>
	private static IPurchaseStore FindStore() {
		foreach (MonoBehaviour behaviour in FindObjectsOfType<MonoBehaviour>()) {
			IPurchaseStore store = behaviour as IPurchaseStore;
			if (store != null)
				return store;
		}
		return null;
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
		_controller = controller;
	}

	public void OnInitializeFailed(InitializationFailureReason error) {
		Debug.LogError("Billing not available: " + error);
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason) {
		Debug.Log("Purchase of " + product.definition.id + " failed: " + reason);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
		string id = args.purchasedProduct.definition.id;
		if (id == StoreProducts.FullGame) {
			GameSettings.IsGameUnlocked = true;
			if (OnAcquireFullGame != null)
				OnAcquireFullGame();
			// Complete tells the billing system the purchase is delivered, so it is not sent
			// again.
			return PurchaseProcessingResult.Complete;
		}
		IPurchaseStore store = FindStore();
		// Lives grant livesPerPack (10 by default); no ads also grants livesWithNoAds.
		if (id == StoreProducts.Lives)
			store.SimpleBuyLifes(livesPerPack);
		else if (id == StoreProducts.NoAds)
			store.RemoveForcedAds(livesWithNoAds);
		else if (id == StoreProducts.TemporaryInfiniteLives)
			store.TemporaryInifnityLife();
		else if (id == StoreProducts.InfiniteLives)
			store.InfinityLife();
		return PurchaseProcessingResult.Complete;
	}
}
