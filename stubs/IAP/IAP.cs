// Stands in for the in-app billing plugin (IAP, IAPProduct, GooglePurchase): products are listed, but nothing is paid unless a test approves.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class IAPProduct
{
	public string productId;
}

public class GooglePurchase
{
	public string productId;
}

public static class IAP
{
	public static List<GooglePurchase> androidPurchasedItems = new List<GooglePurchase>();
	static readonly List<string> bought = new List<string>();
	static bool approveNext;

	// Test only: the next purchase is paid.
	public static void ApproveNextPurchaseForTest()
	{
		approveNext = true;
	}

	// Between tests: nothing paid, nothing approved.
	public static void ResetForTest()
	{
		bought.Clear();
		approveNext = false;
	}

	public static void init(string androidPublicKey)
	{
	}

	public static void requestProductData(string[] iosProductIds, string[] androidSkus, Action<List<IAPProduct>> completionHandler)
	{
		completionHandler(androidSkus.Select(id => new IAPProduct { productId = id }).ToList());
	}

	public static void purchaseNonconsumableProduct(string productId, Action<bool, string> completionHandler)
	{
		bool paid = approveNext;
		approveNext = false;
		Debug.Log("IAP: purchase of " + productId + (paid ? " approved" : " not paid"));
		if (paid)
			bought.Add(productId);
		completionHandler(paid, paid ? null : "Payment not completed");
	}

	// Calls back once for each product this store account has paid for.
	public static void restoreCompletedTransactions(Action<string> completionHandler)
	{
		Debug.Log("IAP: restore returned " + bought.Count + " purchases");
		foreach (string id in bought.ToList())
			completionHandler(id);
	}
}
