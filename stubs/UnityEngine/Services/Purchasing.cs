// Stand-in for Unity IAP (UnityEngine.Purchasing), written for this project's headless build: a store that answers
// unpaid. Products have no receipts, a purchase fails through the listener's OnPurchaseFailed (PaymentDeclined) and
// restoring finds nothing; only a test's own StandInStore.SetPaid makes the next purchase of a product succeed
// through ProcessPurchase. Callbacks come at once.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable, PaymentDeclined }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable }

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

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public class ProductDefinition
	{
		internal ProductDefinition(string id) { this.id = storeSpecificId = id; }
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get { return ""; } }
	}

	public class Product
	{
		internal Product(ProductDefinition definition) { this.definition = definition; }
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; } = new ProductMetadata();
		/// <summary>
		/// Always true here; Unity IAP takes this from the store's product data.
		/// </summary>
		public bool availableToPurchase { get { return true; } }
		public bool hasReceipt { get; internal set; }
	}

	public class ProductCollection
	{
		readonly Product[] products;
		internal ProductCollection(Product[] products) { this.products = products; }
		public Product[] all { get { return products; } }
		public Product WithID(string id) { return products.FirstOrDefault(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
		public Product purchasedProduct { get; private set; }
	}

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

		/// <summary>
		/// The product type is dropped here; in Unity IAP it is kept on the product's definition.
		/// </summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.RemoveAll(p => p.id == id);
			products.Add(new ProductDefinition(id));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			if (builder.products.Count == 0) { listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable); return; }
			var store = new StandInStore(listener, builder.products.Select(d => new Product(d)).ToArray());
			listener.OnInitialized(store, store);
		}
	}

	/// <summary>The store behind UnityPurchasing. SetPaid is the test hook: nothing in the game calls it.</summary>
	public sealed class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
	{
		static readonly HashSet<string> paid = new HashSet<string>();

		static StandInStore() { Host.ResetStatics += paid.Clear; }

		/// <summary>Test hook: the next purchase of this product succeeds through the listener's ProcessPurchase.</summary>
		public static void SetPaid(string productId) { paid.Add(productId); }

		readonly IStoreListener listener;

		internal StandInStore(IStoreListener listener, Product[] products)
		{
			this.listener = listener;
			this.products = new ProductCollection(products);
		}

		public ProductCollection products { get; private set; }

		public void InitiatePurchase(Product product)
		{
			if (product == null || !products.all.Contains(product)) { listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable); return; }
			if (!paid.Remove(product.definition.id)) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
			product.hasReceipt = true;
			// The listener's result is dropped: Pending holds nothing open here, while Unity IAP
			// keeps such a purchase pending until ConfirmPendingPurchase and offers it again at
			// the next start.
			listener.ProcessPurchase(new PurchaseEventArgs(product));
		}

		public T GetExtension<T>() where T : IStoreExtension { return this is T extension ? extension : default(T); }

		public void RestoreTransactions(Action<bool> callback) { callback?.Invoke(true); }
	}
}
