/*
 * Wraps the IAP plugin for the game's non-consumable products and records ownership in
 * PlayerPrefs. Init builds a map from store ids to OFCProduct values and requests product data;
 * ProductsRetrieved marks the store ready, keeps the product list, replays Android purchases and
 * notifies listeners. A purchase, restore or replay sets the shared pendingProduct first, because
 * ProductPurchased receives only a success flag and reads that field to know which product to
 * mark. OwnsProduct and OwnsGameMode read the stored marks, with a fixed set of modes free.
 */
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using System;

public class OFCStoreWrapper{
	private const string androidPublicKey = "YOUR_ANDROID_PUBLIC_KEY";
	public delegate void ProductsRetrievedEventDelegate();
	public delegate void ProductPurchasedEventDelegate(OFCProduct product, bool success);

	public static List<IAPProduct> AvailableProducts = new List<IAPProduct>();

	public static ProductsRetrievedEventDelegate OnProductsRetrieved;
	public static ProductPurchasedEventDelegate OnProductPurchased;
	private static Dictionary<string, OFCProduct> productsLookupList = new Dictionary<string, OFCProduct>();
	public static GameObject iosCanvas;
	public static bool IsInitiated = false;
	private static OFCProduct pendingProduct;

	public static GameMode[] FreeGameModes = new GameMode[]{
		GameMode.Easy,
		GameMode.Medium,
		GameMode.Hard,
		GameMode.DontTouchGround,
		GameMode.SecretA,
		GameMode.SecretB,
		GameMode.Tutorial
	};

	public static void Init() {
		// IsInitiated is only set once products arrive, so calling again before then rebuilds the
		// map; the Clear keeps the Adds from throwing on duplicate keys.
		if (IsInitiated)
			return;

		productsLookupList.Clear();
		productsLookupList.Add("ofc.mode.nightmare", OFCProduct.GM_NIGHTMARE);
		productsLookupList.Add("ofc.mode.doom", OFCProduct.GM_DOOM);
		productsLookupList.Add("ofc.mode.feverdream", OFCProduct.GM_FEVERDREAM);
		productsLookupList.Add("ofc.mode.bouldercade", OFCProduct.GM_BOULDERCADE);
		productsLookupList.Add("ofc.mode.noflip", OFCProduct.GM_NOFLIP);
		productsLookupList.Add("ofc.mode.leapoffaith", OFCProduct.GM_LEAPOFFAITH);
		productsLookupList.Add("ofc.mode.labyrinth", OFCProduct.GM_LABYRINTH);
		productsLookupList.Add("ofc.mode.nomistakes", OFCProduct.GM_NOMISTAKES);
		productsLookupList.Add("ofc.mode.1024boosts", OFCProduct.GM_MANYJUMPS);
		productsLookupList.Add("ofc.mode.moonofdeath", OFCProduct.GM_ONENODE);

		productsLookupList.Add("ofc.rocket.a", OFCProduct.R_ONE);
		productsLookupList.Add("ofc.rocket.b", OFCProduct.R_TWO);
		productsLookupList.Add("ofc.suit.a", OFCProduct.S_ONE);
		productsLookupList.Add("ofc.suit.b", OFCProduct.S_TWO);
		productsLookupList.Add("ofc.ads.remove", OFCProduct.EXTRA_NOADS);

		string[] productIds = productsLookupList.Keys.ToArray();
		IAP.init(androidPublicKey);
		// Passes the same id array for both list arguments; ProductsRetrieved gets the result.
		IAP.requestProductData(productIds, productIds, ProductsRetrieved);
    }

    public static void PurchaseItem(OFCProduct product, ProductPurchasedEventDelegate onPurchaseComplete = null) {
		// Replaces any earlier callback; null is allowed and ProductPurchased then only records
		// ownership.
		OnProductPurchased = onPurchaseComplete;
		string productId = GetProductIdForPlatform(product);
        pendingProduct = product;
		IAP.purchaseNonconsumableProduct(productId, ProductPurchased);

	}

    public static void RestorePurchases() {
        // Restored products only record ownership, with no purchase callback.
        OnProductPurchased = null;
        IAP.restoreCompletedTransactions(RestorePurchase);
	}

    private static void RestorePurchase(string productId) {
        // The Dictionary indexer throws if the restored id is not in the map.
        pendingProduct = productsLookupList[productId];
        ProductPurchased(true, null);
    }

    private static void ProductPurchased(bool success, string errorMessage) {

		// A Unity object that has been destroyed tests false; the canvas is removed on success and
		// on failure alike.
		if (iosCanvas) {
			UnityEngine.Object.Destroy(iosCanvas);
			iosCanvas = null;
		}
		Debug.Log("-----------------PRODUCT PURCHASED:------------------");
		Debug.Log(success + "   " + errorMessage);
        // A failed purchase leaves ownership unchanged and skips the callback.
        if (!success) { // this will occur on error
            Debug.Log("Error");
            return;
        }

        OFCProduct product = pendingProduct;
        // Key is the enum name plus "_purchased", e.g. GM_DOOM_purchased.
        PlayerPrefs.SetInt(product.ToString() + "_purchased", 1);
		

		if (OnProductPurchased != null) {
			OnProductPurchased(product, success);
		}
	}

    private static string GetProductIdForPlatform(OFCProduct product) {
		// Linear reverse search of the map; a product absent from it yields the fixed fallback
		// string, which is not one of the mapped ids.
		foreach (KeyValuePair<string, OFCProduct> entry in productsLookupList) {
			if (entry.Value == product) {
				return entry.Key;
			}
		}
		return "sweet";
	}

    private static OFCProduct GetProductFromId(string productId) {
        return productsLookupList[productId];
    }


    public static IAPProduct GetProductInfo(OFCProduct product) {
		string productId = GetProductIdForPlatform(product);

		// Returns null until ProductsRetrieved has filled the list, or when the store did not
		// return this id.
		foreach (IAPProduct p in AvailableProducts) {
			if (p.productId == productId)
				return p;
		}
		return null;
	}

    private static void ProductsRetrieved(List<IAPProduct> products) {
		IsInitiated = true;
		AvailableProducts = products;
        // Each Android purchase is replayed as a successful purchase, marking ownership and
        // invoking any stored OnProductPurchased.
        foreach(GooglePurchase purchase in IAP.androidPurchasedItems) {
            pendingProduct = productsLookupList[purchase.productId];
            ProductPurchased(true, null);
        }

		if (OnProductsRetrieved != null) {
			OnProductsRetrieved();
		}
        Debug.Log("---products retrieved---");
    }

    public static bool OwnsProduct(OFCProduct product) {
		// The -1 default makes a product never recorded read as not owned; any positive value
		// counts as owned.
		return PlayerPrefs.GetInt(product.ToString() + "_purchased", -1) > 0;
	}


    public static bool OwnsGameMode(GameMode mode) {
        // Free modes need no purchase; any other mode goes through GameModeToProduct, which throws
        // for modes outside its switch.
        if (FreeGameModes.Contains(mode))
            return true;
        return OwnsProduct(GameModeToProduct(mode));
    }

    public static OFCProduct GameModeToProduct(GameMode gameMode) {
		switch (gameMode) {
			case GameMode.Nightmare:
				return OFCProduct.GM_NIGHTMARE;
			case GameMode.Doom:
				return OFCProduct.GM_DOOM;
			case GameMode.FeverDream:
				return OFCProduct.GM_FEVERDREAM;
			case GameMode.LeapOfFaith:
				return OFCProduct.GM_LEAPOFFAITH;
			case GameMode.Labyrinth:
				return OFCProduct.GM_LABYRINTH;
			case GameMode.ManyJumps:
				return OFCProduct.GM_MANYJUMPS;
			case GameMode.NoFlip:
				return OFCProduct.GM_NOFLIP;
			case GameMode.OneNode:
				return OFCProduct.GM_ONENODE;
			case GameMode.BoulderCade:
				return OFCProduct.GM_BOULDERCADE;
			case GameMode.NoMistakes:
				return OFCProduct.GM_NOMISTAKES;
			default: throw new Exception("Gamemode " + gameMode + " is not added in product lookup!");
		}
	}

    /// <summary>
    /// Inverse of GameModeToProduct; products outside these cases, such as rockets, suits or ad
    /// removal, throw.
    /// </summary>
    public static GameMode ProductToGameMode(OFCProduct product) {
		switch (product) {
		case OFCProduct.GM_NIGHTMARE:
			return GameMode.Nightmare;
		case OFCProduct.GM_DOOM:
			return GameMode.Doom;
		case OFCProduct.GM_FEVERDREAM:
			return GameMode.FeverDream;
		case OFCProduct.GM_LEAPOFFAITH:
			return GameMode.LeapOfFaith;
		case OFCProduct.GM_LABYRINTH:
			return GameMode.Labyrinth;
		case OFCProduct.GM_MANYJUMPS:
			return GameMode.ManyJumps;
		case OFCProduct.GM_NOFLIP:
			return GameMode.NoFlip;
		case OFCProduct.GM_ONENODE:
			return GameMode.OneNode;
		case OFCProduct.GM_BOULDERCADE:
			return GameMode.BoulderCade;
		case OFCProduct.GM_NOMISTAKES:
			return GameMode.NoMistakes;
		default: throw new Exception("Product " + product + " is not added in product lookup!");
		}
	}

}
