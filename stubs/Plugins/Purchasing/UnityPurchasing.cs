// Stand-in for Unity IAP (UnityEngine.Purchasing): initialises with the game's own product catalogue, each product
// priced from the store's own list (StoreProducts.json beside the build: currency and one price per product id; a
// product the list lacks is unavailable), and answers every purchase unpaid (OnPurchaseFailed) unless a test sets
// StandInStore.PayNextPurchases; each paid purchase gets its own transaction id.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
	public interface IPurchasingModule { }
	public interface IStoreConfiguration { }
}

namespace UnityEngine.Purchasing
{
	/// <summary>Test-facing switch of the stand-in store.</summary>
	public static class StandInStore
	{
		/// <summary>When true, purchases are paid (ProcessPurchase); when false (default) they fail as cancelled.</summary>
		public static bool PayNextPurchases;

		private class PriceList
		{
			public string currency;
			public Dictionary<string, decimal> prices;
		}

		private static PriceList s_list;

		private static PriceList List
		{
			get { return s_list ?? (s_list = JsonConvert.DeserializeObject<PriceList>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "StoreProducts.json")))); }
		}

		/// <summary>The store's price of each product id, read from StoreProducts.json (a test may add a product of its own).</summary>
		public static Dictionary<string, decimal> Prices { get { return List.prices; } }

		public static string Currency { get { return List.currency; } }
	}

	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum FakeStoreUIMode { Default, StandardUser, DeveloperUser }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreExtension { }

	public interface IAppleExtensions : IStoreExtension
	{
		void RegisterPurchaseDeferredListener(Action<Product> callback);
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IGooglePlayConfiguration : IStoreConfiguration
	{
		void SetPublicKey(string key);
	}

	public class ProductDefinition
	{
		public string id { get; private set; }
		public ProductType type { get; private set; }
		public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
	}

	public class ProductMetadata
	{
		public decimal localizedPrice { get; private set; }
		public string isoCurrencyCode { get; private set; }
		public ProductMetadata(decimal price, string currency) { localizedPrice = price; isoCurrencyCode = currency; }
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public bool availableToPurchase { get; private set; }
		public string transactionID { get; internal set; }
		public string receipt { get; internal set; }
		internal Product(ProductDefinition definition)
		{
			decimal price;
			this.definition = definition;
			availableToPurchase = StandInStore.Prices.TryGetValue(definition.id, out price);
			metadata = new ProductMetadata(price, StandInStore.Currency);
		}
	}

	public class ProductCollection
	{
		public Product[] all { get; private set; }
		internal ProductCollection(Product[] products) { all = products; }
		public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		public FakeStoreUIMode useFakeStoreUIMode { get; set; }
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder
	{
		private class GooglePlayConfiguration : IGooglePlayConfiguration
		{
			/// <summary>
			/// The key is dropped here, and no receipt is ever checked against it.
			/// </summary>
			public void SetPublicKey(string key) { }
		}

		internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

		public T Configure<T>() where T : IStoreConfiguration { return (T)(IStoreConfiguration)new GooglePlayConfiguration(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			Products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		private class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			private readonly IStoreListener m_listener;
			public ProductCollection products { get; private set; }

			public Store(IStoreListener listener, ConfigurationBuilder builder)
			{
				m_listener = listener;
				products = new ProductCollection(builder.Products.Select(d => new Product(d)).ToArray());
			}

			public void InitiatePurchase(Product product)
			{
				// This stub answers synchronously inside InitiatePurchase, where Unity IAP answers
				// after the store's purchase flow.
				if (product == null || !product.availableToPurchase || !StandInStore.PayNextPurchases)
				{
					m_listener.OnPurchaseFailed(product, product == null || !product.availableToPurchase ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.UserCancelled);
					return;
				}
				product.transactionID = Guid.NewGuid().ToString();
				product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + product.transactionID + "\"}";
				// The result is ignored, so a Pending answer is never delivered again, whereas
				// Unity IAP keeps such a purchase pending and re-delivers it.
				m_listener.ProcessPurchase(new PurchaseEventArgs(product));
			}

			public T GetExtension<T>() where T : IStoreExtension { return (T)(IStoreExtension)this; }
			public void RegisterPurchaseDeferredListener(Action<Product> callback) { }
			/// <summary>
			/// Restore reports success at once and replays no earlier purchase.
			/// </summary>
			public void RestoreTransactions(Action<bool> callback) { if (callback != null) callback(true); }
		}

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			Store store = new Store(listener, builder);
			// Initialization is synchronous and never fails, even when no product has a price,
			// whereas Unity IAP calls back later and gives NoProductsAvailable when no product is
			// available.
			listener.OnInitialized(store, store);
		}
	}
}
