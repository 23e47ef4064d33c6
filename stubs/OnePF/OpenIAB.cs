// Stand-in for the OnePF OpenIAB billing plug-in: billing is supported and the SKUs are known, but nothing is
// owned and every purchase fails as cancelled (unpaid). Only a test's own call lets the next purchase through.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace OnePF
{
    public enum OptionsVerifyMode { VERIFY_EVERYTHING, VERIFY_SKIP, VERIFY_ONLY_KNOWN }

    public class Options
    {
        public OptionsVerifyMode verifyMode;
        public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
    }

    public class SkuDetails
    {
        public string Sku { get; internal set; }
        public string Price { get; internal set; }
        public string PriceValue { get; internal set; }
        public string CurrencyCode { get; internal set; }
        public string Json { get; internal set; }
        public override string ToString() { return "SkuDetails " + Sku + " " + Price; }
    }

    public class Purchase
    {
        public string Sku { get; internal set; }
        public string OrderId { get; internal set; }
    }

    public class Inventory
    {
        internal readonly Dictionary<string, SkuDetails> details = new Dictionary<string, SkuDetails>();
        internal readonly Dictionary<string, Purchase> owned = new Dictionary<string, Purchase>();
        public SkuDetails GetSkuDetails(string sku) { return details.TryGetValue(sku, out SkuDetails d) ? d : null; }
        public List<string> GetAllOwnedSkus() { return owned.Keys.ToList(); }
        public Purchase GetPurchase(string sku) { return owned.TryGetValue(sku, out Purchase p) ? p : null; }
    }

    public static class OpenIAB_Android
    {
        public const string STORE_GOOGLE = "com.google.play";
        public const string STORE_AMAZON = "com.amazon.apps";
    }

    public static class OpenIAB_iOS { public const string STORE = "appstore"; }

    public static class OpenIABEventManager
    {
        public static Action billingSupportedEvent;
        public static Action<string> billingNotSupportedEvent;
        public static Action<Inventory> queryInventorySucceededEvent;
        public static Action<string> queryInventoryFailedEvent;
        public static Action<Purchase> purchaseSucceededEvent;
        public static Action<int, string> purchaseFailedEvent;
        public static Action<Purchase> consumePurchaseSucceededEvent;
        public static Action<string> consumePurchaseFailedEvent;
        public static Action<string> transactionRestoredEvent;
        public static Action restoreSucceededEvent;
        public static Action<string> restoreFailedEvent;
    }

    public static class OpenIAB
    {
        const int RESULT_USER_CANCELED = 1;
        static readonly HashSet<string> skus = new HashSet<string>();
        static bool approveNext;
        static int orders;

        /// <summary>
        /// The storeName and storeSku arguments are ignored here, while the plug-in keeps them to
        /// translate each SKU for its store.
        /// </summary>
        public static void mapSku(string sku, string storeName, string storeSku) { skus.Add(sku); }
        /// <summary>
        /// The options, store keys included, are ignored in this stub, while the plug-in uses those
        /// keys to verify purchases.
        /// </summary>
        public static void init(Options options) { Engine.Post(() => OpenIABEventManager.billingSupportedEvent?.Invoke()); }
        public static void unbindService() { }

        public static void queryInventory(string[] skuList)
        {
            Inventory inventory = new Inventory();
            foreach (string sku in skuList.Where(skus.Contains))
                inventory.details[sku] = new SkuDetails { Sku = sku, Price = "$0.99", PriceValue = "0.99", CurrencyCode = "USD", Json = "" };
            Engine.Post(() => OpenIABEventManager.queryInventorySucceededEvent?.Invoke(inventory));
        }

        /// <summary>For tests only: the next purchase is paid, as if the player had paid the store.</summary>
        public static void ApproveNextPurchaseForTest() { approveNext = true; }

        public static void purchaseProduct(string sku, string developerPayload = "")
        {
            if (!approveNext)
            {
                Engine.Post(() => OpenIABEventManager.purchaseFailedEvent?.Invoke(RESULT_USER_CANCELED, "User canceled"));
                return;
            }
            approveNext = false;
            Purchase purchase = new Purchase { Sku = sku, OrderId = "order-" + ++orders };
            Engine.Post(() => OpenIABEventManager.purchaseSucceededEvent?.Invoke(purchase));
        }

        public static void consumeProduct(Purchase purchase)
        {
            // Consuming a purchase always succeeds here, even for one that the store never made.
            Engine.Post(() => OpenIABEventManager.consumePurchaseSucceededEvent?.Invoke(purchase));
        }
    }
}
