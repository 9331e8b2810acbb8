// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that knows the products it was given and answers every purchase unpaid.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable }
	public enum InitializationFailureReason { PurchasingUnavailable }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { PaymentDeclined }

	public interface IPurchasingModule { }
	public interface IExtensionProvider { }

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
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance()
		{
			return new StandardPurchasingModule();
		}
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			// The product type is dropped here; in Unity IAP the definition keeps it as its type.
			products.Add(new ProductDefinition { id = id });
			return this;
		}
	}

	public class ProductDefinition
	{
		public string id;
	}

	public class ProductMetadata
	{
		public string localizedPriceString = "0.00", localizedTitle, localizedDescription = "", isoCurrencyCode = "USD";
		public decimal localizedPrice;
	}

	public class Product
	{
		public ProductDefinition definition;
		public ProductMetadata metadata;
		public bool availableToPurchase = true;
		public string receipt;
		public bool hasReceipt { get { return receipt != null; } }
	}

	public class ProductCollection
	{
		internal readonly List<Product> list = new List<Product>();

		public Product WithID(string id)
		{
			return list.Find(p => p.definition.id == id);
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }

		internal PurchaseEventArgs(Product product)
		{
			purchasedProduct = product;
		}
	}

	public static class UnityPurchasing
	{
		class Store : IStoreController, IExtensionProvider
		{
			public ProductCollection products { get; } = new ProductCollection();

			// Nobody pays here: the store answers every purchase as declined.
			public void InitiatePurchase(Product product)
			{
				Engine.Log("Purchasing: purchase " + product.definition.id + " declined");
				listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
			}
		}

		static IStoreListener listener;
		static Store store;
		static int transactions;

		static UnityPurchasing()
		{
			Engine.Resetting += () => { listener = null; store = null; transactions = 0; };
		}

		// Answers at once with OnInitialized, holding the products the builder named.
		public static void Initialize(IStoreListener storeListener, ConfigurationBuilder builder)
		{
			listener = storeListener;
			store = new Store();
			foreach (ProductDefinition d in builder.products)
			{
				store.products.list.Add(new Product { definition = d, metadata = new ProductMetadata { localizedTitle = d.id } });
			}
			Engine.Log("Purchasing: initialized with " + store.products.list.Count + " products");
			// The listener is answered before Initialize returns here; in Unity IAP initialization
			// completes later and OnInitialized or OnInitializeFailed arrives asynchronously.
			listener.OnInitialized(store, store);
		}

		// Host/test only: the store's answer to a purchase that was paid, with a receipt.
		public static PurchaseProcessingResult SimulatePaidPurchase(string productId)
		{
			Product product = store == null ? null : store.products.WithID(productId);
			if (product == null) throw new InvalidOperationException("No initialized store holds product " + productId);
			transactions++;
			product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"T" + transactions + "\",\"Payload\":\"" + productId + "\"}";
			Engine.Log("Purchasing: purchase " + productId + " paid");
			return listener.ProcessPurchase(new PurchaseEventArgs(product));
		}
	}
}
