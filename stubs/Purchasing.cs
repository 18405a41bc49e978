// Stand-in for Unity IAP (UnityEngine.Purchasing), the billing service: it answers unpaid. Products
// come back without a receipt and a purchase is declined, unless a test grants a receipt.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void InitiatePurchase(string productId);
	}

	public interface IExtensionProvider { T GetExtension<T>(); }
	public interface IAppleExtensions { void RestoreTransactions(Action<bool> callback); }
	public interface IMicrosoftConfiguration { bool useMockBillingSystem { get; set; } }
	public interface IGooglePlayConfiguration { void SetPublicKey(string key); }

	public static class GooglePlay { public const string Name = "GooglePlay"; }

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
	}

	// Product ids by store: { { "removeads", GooglePlay.Name } }.
	public class IDs : IEnumerable
	{
		readonly Dictionary<string, string> ids = new Dictionary<string, string>();
		public void Add(string id, params string[] stores) { foreach (string store in stores) ids[store] = id; }
		public string For(string store, string fallback) => ids.TryGetValue(store, out string id) ? id : fallback;
		public IEnumerator GetEnumerator() => ids.GetEnumerator();
	}

	public class ProductDefinition
	{
		public string id, storeSpecificId;
		public ProductType type;
	}

	public class ProductMetadata
	{
		/// <summary>
		/// Every product gets this fixed price and currency, whereas Unity IAP fills them from the
		/// store's catalogue for the player's locale.
		/// </summary>
		public string localizedTitle, localizedDescription, isoCurrencyCode = "USD", localizedPriceString = "$0.99";
		public decimal localizedPrice = 0.99m;
	}

	public class Product
	{
		public ProductDefinition definition;
		public ProductMetadata metadata;
		public bool availableToPurchase = true;
		public string receipt => UnityPurchasing.granted.Contains(definition.id) ? "{\"Store\":\"test\",\"TransactionID\":\"" + definition.id + "\"}" : null;
		public bool hasReceipt => receipt != null;
	}

	public class ProductCollection
	{
		public Product[] all;
		public Product WithID(string id) => Array.Find(all, p => p.definition.id == id);
	}

	public class PurchaseEventArgs { public Product purchasedProduct; }

	public class ConfigurationBuilder : IMicrosoftConfiguration, IGooglePlayConfiguration
	{
		public readonly List<Product> products = new List<Product>();
		bool IMicrosoftConfiguration.useMockBillingSystem { get; set; }
		public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();
		public T Configure<T>() => (T)(object)this;
		void IGooglePlayConfiguration.SetPublicKey(string key) => UnityPurchasing.Log("Google Play public key set");

		public void AddProduct(string id, ProductType type, IDs storeIds)
		{
			string storeId = storeIds.For(GooglePlay.Name, id);
			products.Add(new Product
			{
				definition = new ProductDefinition { id = id, storeSpecificId = storeId, type = type },
				metadata = new ProductMetadata { localizedTitle = id, localizedDescription = storeId }
			});
			UnityPurchasing.Log("product " + id + " (" + type + ", " + storeId + ")");
		}
	}

	public static class UnityPurchasing
	{
		internal static readonly HashSet<string> granted = new HashSet<string>();

		// For tests only: the one way to a paid product.
		public static void GrantReceiptForTest(string productId)
		{
			granted.Add(productId);
			Log("receipt granted for " + productId);
		}

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			Log("initialised with " + builder.products.Count + " products");
			var store = new Store { listener = listener, products = new ProductCollection { all = builder.products.ToArray() } };
			// OnInitialized runs synchronously inside Initialize and queries no store; in Unity
			// IAP it arrives later, once the store has answered.
			listener.OnInitialized(store, store);
		}

		internal static void Log(string message) => Debug.Log("Purchasing: " + message);

		class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			public IStoreListener listener;
			public ProductCollection products { get; set; }
			public T GetExtension<T>() => (T)(object)this;
			public void InitiatePurchase(string productId) => InitiatePurchase(products.WithID(productId));

			public void InitiatePurchase(Product product)
			{
				Log("purchase of " + product.definition.id + (product.hasReceipt ? " granted" : " declined"));
				// The listener hears the outcome before InitiatePurchase returns, and only a
				// test-granted receipt succeeds; in Unity IAP the outcome comes later, from the
				// store's purchase flow.
				if (product.hasReceipt) listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
				else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
			}

			public void RestoreTransactions(Action<bool> callback)
			{
				Log("restore transactions: nothing to restore");
				// This always reports false, while the real Apple extension reports whether the
				// restore itself succeeded.
				callback(false);
			}
		}
	}
}
