/*
 * Registers one no-ads product and nine character products with the store, then sends each
 * purchase, failure, restore or not-ready request into Finish. Finish records no ads and hides the
 * banner, passes character results to the character picker by message, hides objToHide, and calls
 * UIManager.FadeOut when the banner started the purchase. storeController and storeExtensions stay
 * null until OnInitialized, so requests made before then end at once as failures.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Buys through the store: no ads, and characters 1 to 9 (product kProductIDChar + the digit).
/// Whatever the answer, objToHide (the progress panel) is hidden again.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener {

	public const string kProductIDNoAds = "noads";
	public const string kProductIDChar = "character";

	public GameObject objToHide;
	// Set when the in-game banner started the purchase, which paused the game.
	public bool buyingNoAdsFromBanner;

	IStoreController storeController;
	IExtensionProvider storeExtensions;

	void Start() {
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		builder.AddProduct(kProductIDNoAds, ProductType.NonConsumable);
		// Here i runs from 1 to 9, giving ids character1 to character9. BuyChar(3) asks for
		// character3, while BuyChar(10) finds no product and fails at once.
		for (int i = 1; i < 10; i++) {
			builder.AddProduct(kProductIDChar + i, ProductType.NonConsumable);
		}
		UnityPurchasing.Initialize(this, builder);
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
		storeController = controller;
		storeExtensions = extensions;
	}

	public void BuyNoAds() {
		BuyProductID(kProductIDNoAds);
	}

	public void BuyChar(int index) {
		BuyProductID(kProductIDChar + index);
	}

	void BuyProductID(string productId) {
		Product product = storeController != null ? storeController.products.WithID(productId) : null;
		// A missing controller, an unknown id or an unavailable product all end in Finish with
		// bought false, so the progress panel still closes.
		if (product != null && product.availableToPurchase) {
			storeController.InitiatePurchase(product);
		} else {
			Debug.Log("BuyProductID: not purchasing, product not found or store not ready: " + productId);
			Finish(productId, false);
		}
	}

	public void RestorePurchases() {
		if (storeExtensions == null) {
			// A restore asked for before initialisation ends as a failure with a null id, so only
			// objToHide and the banner flag are handled.
			Finish(null, false);
			return;
		}
		// Restored products arrive through ProcessPurchase before this callback.
		storeExtensions.GetExtension<IAppleExtensions>().RestoreTransactions(result => {
			Debug.Log("RestorePurchases continuing: " + result);
			Finish(null, false);
		});
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
		Finish(args.purchasedProduct.definition.id, true);
		// Complete tells the store the purchase is already recorded, so it is not delivered again
		// later.
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
		Debug.Log("OnPurchaseFailed: " + product.definition.id + ", " + failureReason);
		Finish(product.definition.id, false);
	}

	void Finish(string productId, bool bought) {
		if (bought && productId == kProductIDNoAds) {
			ObscuredPrefs.SetBool("noads", true);
			GlobalManager.HideBanner();
			UIManager ui = Camera.main.GetComponent<UIManager>();
			ui.bannerNoAds.SetActive(false);
			ui.OnPurchaseFinished();
		}
		// Character ids reach the picker whether bought or not, with null as the payload for a
		// failure. The noads id and restore's null id never match this prefix.
		if (productId != null && productId.StartsWith(kProductIDChar) && GlobalManager.characterPicker) {
			GlobalManager.characterPicker.SendMessage("PurchaserCallback", bought ? productId : null);
		}

		if (objToHide) {
			objToHide.SetActive(false);
		}
		if (buyingNoAdsFromBanner) {
			// The flag is cleared before FadeOut, so a later purchase that did not start from the
			// banner skips the fade.
			buyingNoAdsFromBanner = false;
			Camera.main.GetComponent<UIManager>().FadeOut();
		}
	}
}
