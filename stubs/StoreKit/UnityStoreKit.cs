// Stand-in for UnityStoreKit, the in-app purchase plug-in (not available here): a billing stand-in.
// It knows the products (id and cost) from StoreKit/products.csv next to the binaries, has no local
// market price, and answers every purchase unpaid on the frame after it starts. Only an explicit
// CompletePendingPurchase call (a test acting as the paying player) answers a pending purchase as paid.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public class UnityStoreKit
{
	public class Product
	{
		public float productCost;
	}

	private static UnityStoreKit _instance;
	public static UnityStoreKit Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new UnityStoreKit();
			}
			return _instance;
		}
	}

	private readonly Dictionary<string, Product> products = new Dictionary<string, Product>();
	private Action<bool> pendingPurchase;
	private GameObject answerer;

	private UnityStoreKit()
	{
		string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "StoreKit", "products.csv"));
		for (int i = 1; i < lines.Length; ++i)
		{
			string[] cols = lines[i].Split(',');
			Product product = new Product();
			product.productCost = float.Parse(cols[1].Trim(), CultureInfo.InvariantCulture);
			products[cols[0].Trim()] = product;
		}
	}

	/// <summary>
	/// No store is reached, so there is never a localized price.
	/// </summary>
	public string GetLocalMarketPrice(string productId)
	{
		return String.Empty;
	}

	public Product GetProductFromId(string productId)
	{
		Product product;
		return products.TryGetValue(productId, out product) ? product : null;
	}

	/// <summary>
	/// Starts a purchase; onPurchaseDone(paid) is called once the store answers. The stand-in answers
	/// unpaid on the next frame.
	/// </summary>
	public void PurchaseProduct(string productId, Action<bool> onPurchaseDone)
	{
		pendingPurchase = onPurchaseDone;
		if (answerer == null)
		{
			answerer = new GameObject("UnityStoreKit");
			answerer.AddComponent<Answerer>();
			UnityEngine.Object.DontDestroyOnLoad(answerer);
		}
	}

	/// <summary>
	/// Answers the pending purchase as paid. Nothing in the stand-in calls this.
	/// </summary>
	public void CompletePendingPurchase()
	{
		Answer(true);
	}

	private void Answer(bool paid)
	{
		Action<bool> purchase = pendingPurchase;
		pendingPurchase = null;
		if (purchase != null)
			purchase(paid);
	}

	private class Answerer : MonoBehaviour
	{
		void Update()
		{
			UnityStoreKit.Instance.Answer(false);
		}
	}
}
