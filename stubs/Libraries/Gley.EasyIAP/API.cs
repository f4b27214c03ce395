// Stand-in for Gley Easy IAP (the app store): three products with prices, none owned;
// purchases are declined (no payment method) and there is nothing to restore.
// Test-only switches: API.paid (purchases succeed) and a product's `active` (owned).
using System.Collections.Generic;

namespace Gley.EasyIAP
{
    public enum ShopProductNames { MahJongGameLicense, MahJongGameSessions, MahJongGameSubscription }

    public enum IAPOperationStatus { Success, Fail }

    public class StoreProduct
    {
        public string productName;
        public bool active;
        public string price;
    }

    public delegate void InitializeCallback(IAPOperationStatus status, string message, List<StoreProduct> shopProducts);
    public delegate void ProductCallback(IAPOperationStatus status, string message, StoreProduct product);

    public static class API
    {
        // Only tests set these; nothing in the stand-in does.
        public static bool paid;
        public static List<StoreProduct> products = new List<StoreProduct>
        {
            new StoreProduct { productName = "MahJongGameLicense", price = "$24.99" },
            new StoreProduct { productName = "MahJongGameSessions", price = "$0.99" },
            new StoreProduct { productName = "MahJongGameSubscription", price = "$4.99" },
        };

        static StoreProduct Find(ShopProductNames name)
        {
            return products.Find(p => p.productName == name.ToString());
        }

        public static void Initialize(InitializeCallback callback)
        {
            callback?.Invoke(IAPOperationStatus.Success, "Store initialized", products);
        }

        public static string GetLocalizedPriceString(ShopProductNames name)
        {
            StoreProduct product = Find(name);
            return product == null ? "-" : product.price;
        }

        public static void BuyProduct(ShopProductNames name, ProductCallback callback)
        {
            if (paid)
                callback?.Invoke(IAPOperationStatus.Success, "Purchased " + name, Find(name));
            else
                callback?.Invoke(IAPOperationStatus.Fail, "Payment declined: no payment method", Find(name));
        }

        public static void RestorePurchases(ProductCallback callback)
        {
            List<StoreProduct> owned = products.FindAll(p => p.active);
            if (owned.Count == 0)
                callback?.Invoke(IAPOperationStatus.Fail, "No purchases to restore", null);
            foreach (StoreProduct product in owned)
                callback?.Invoke(IAPOperationStatus.Success, "Restored " + product.productName, product);
        }
    }
}

namespace Gley.EasyIAP.Internal
{
    // UIAbout imports this namespace; nothing in it is called.
    public static class Marker { }
}
