// Stand-in for the Muneris SDK's virtual store (billing). Package queries answer from the "products"
// list of the local configuration; every purchase answers unpaid (failed). A paid product message
// comes only from a test calling DeliverProductMessageForTest. Not the real SDK.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Muneris.VirtualStore
{
	public interface IVirtualStoreCallback : IMunerisCallback
	{
		void OnProductPackagesQuery(List<ProductPackage> productPackages, VirtualStoreException exception);
	}

	public interface IProductMessageCallback : IMunerisCallback { void OnProductMessageReceive(ProductMessage productMessage); }

	public interface IPurchaseStatusCallback : IMunerisCallback
	{
		void OnProductPackagePurchase(ProductPackage productPackage, VirtualStoreException exception);
	}

	public class VirtualStoreException : MunerisException
	{
		public VirtualStoreException(string message = null) : base(message) { }
	}

	public class VirtualStorePurchaseCancelledException : VirtualStoreException { }

	public class Product
	{
		public string ProductId;
		public override string ToString() { return "Product " + ProductId; }
	}

	public class ProductPackageBundle
	{
		public Product Product;
		public int? Quantity;
	}

	public class AppStoreInfo
	{
		public string LocalPriceWithCurrency;
	}

	public class ProductPackage
	{
		public string PackageId;
		public string Name;
		public string Price;
		public AppStoreInfo AppStoreInfo;
		public List<ProductPackageBundle> ProductPackageBundles = new List<ProductPackageBundle>();
		public override string ToString() { return "ProductPackage " + PackageId + " (" + Name + ", " + (Price ?? "no price") + ")"; }
	}

	public class ProductMessage : Message
	{
		public List<ProductPackageBundle> ProductPackageBundles = new List<ProductPackageBundle>();
		public override string ToString() { return "ProductMessage " + string.Join(", ", ProductPackageBundles.Select(b => b.Product.ProductId + " x" + b.Quantity)); }
	}

	public static class VirtualStore
	{
		public static void QueryProductPackages(string[] packageIds)
		{
			List<ProductPackage> packages = packageIds.Select(Package).ToList();
			global::Muneris.Muneris.Dispatch<IVirtualStoreCallback>(c => c.OnProductPackagesQuery(packages, null));
		}

		public static void Purchase(string packageId)
		{
			ProductPackage p = Package(packageId);
			VirtualStoreException e = new VirtualStoreException("purchase of " + packageId + " failed: no store is connected, nothing was paid");
			global::Muneris.Muneris.Dispatch<IPurchaseStatusCallback>(c => c.OnProductPackagePurchase(p, e));
		}

		// For tests only (nothing in the SDK calls it): delivers a paid product message to the listeners.
		public static void DeliverProductMessageForTest(string productId, int quantity, string text = null)
		{
			ProductMessage m = new ProductMessage { Text = text };
			m.ProductPackageBundles.Add(new ProductPackageBundle { Product = new Product { ProductId = productId }, Quantity = quantity });
			global::Muneris.Muneris.Dispatch<IProductMessageCallback>(c => c.OnProductMessageReceive(m));
		}

		// Name and price from the configuration's "products" entry with this packageId, else the id and no price.
		static ProductPackage Package(string packageId)
		{
			Hashtable h = (global::Muneris.Muneris.Config("products") as ArrayList)?.OfType<Hashtable>().FirstOrDefault(x => x["packageId"] as string == packageId);
			string price = h?["price"] as string;
			return new ProductPackage {
				PackageId = packageId,
				Name = h?["name"] as string ?? packageId,
				Price = price,
				AppStoreInfo = price == null ? null : new AppStoreInfo { LocalPriceWithCurrency = price }
			};
		}
	}
}
