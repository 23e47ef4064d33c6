/*
 * Links coin packages to the ShopController store layer. PurchaseItem maps a PurchaseType to a
 * ShopTypes and starts the purchase, and the result comes back through ShopController events that
 * are subscribed while this component is enabled. On success the purchase is recorded and reported
 * with the fixed fallback price, and a reward window shows the coins granted; on failure an info
 * window appears. Price getters prefer the store's values and fall back to fixed dollar amounts.
 */
using UnityEngine;

public class PaymentController : MonoBehaviour {
    private const float PRICE_1 = 0.99f;
    private const float PRICE_2 = 2.99f;
    private const float PRICE_3 = 4.99f;
    private const string DEFAULT_CURRENCY = "$";

    public event System.Action OnQueryInventorySucceded;

    public void Init() {
        ShopController.Init();
    }

    private void OnEnable() {
        ShopController.OnItemPurchaseSucceded += OnItemPurchaseSucceded;
        ShopController.OnItemPurchaseFailed += OnItemPurchaseFailed;
    }

    private void OnDisable() {
        ShopController.OnItemPurchaseSucceded -= OnItemPurchaseSucceded;
        ShopController.OnItemPurchaseFailed -= OnItemPurchaseFailed;
    }

    private void OnItemPurchaseFailed(ShopTypes obj) {
        // The processing flag is cleared on both the failure and the success path.
        ShopController.IsProcessingPayment = false;

        var window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Info) as InfoWindow;
        window.Init("Information", "Purchase Failed");
    }

    private void OnItemPurchaseSucceded(PurchaseData obj) {
        Debug.Log("item purchase OK");
        ShopController.IsProcessingPayment = false;

        var purchaseType = GetPurchaseTypeFromShopType(obj.Type);

        UserDataHolder.AddPurchase(purchaseType);
        // The reported amount is always the fixed fallback price for the package, never the
        // store's price.
        UserDataHolder.ReportPurchaseForAction(GetDefaultPrice(purchaseType), purchaseType);

        var window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Reward) as RewardWindow;
        window.Init(WheelRewards.Coins, UserDataHolder.GetCoinsFromPurchaseType(purchaseType));
    }

    public void PurchaseItem(PurchaseType type) {
        ShopController.BuyItem(GetShopTypeFromPurchaseType(type));
    }

    /// <summary>
    /// Unmatched types fall back to the first package. The reverse mapping below does the same, so
    /// an unknown value ends up as package 1 either way.
    /// </summary>
    private ShopTypes GetShopTypeFromPurchaseType(PurchaseType type) {
        switch (type) {
            case PurchaseType.CoinsPackage1:
                return ShopTypes.Coins1;

            case PurchaseType.CoinsPackage2:
                return ShopTypes.Coins2;

            case PurchaseType.CoinsPackage3:
                return ShopTypes.Coins3;
        }

        return ShopTypes.Coins1;
    }

    private PurchaseType GetPurchaseTypeFromShopType(ShopTypes type) {
        switch (type) {
            case ShopTypes.Coins1:
                return PurchaseType.CoinsPackage1;

            case ShopTypes.Coins2:
                return PurchaseType.CoinsPackage2;

            case ShopTypes.Coins3:
                return PurchaseType.CoinsPackage3;
        }

        return PurchaseType.CoinsPackage1;
    }

    /// <summary>
    /// Returns the store's price string when it is non-empty. Otherwise it builds one from the
    /// fallback price plus a space and "$", for example 2.99 followed by " $" for package 2.
    /// </summary>
    public string GetPriceForPackage(PurchaseType type) {
        var shopType = GetShopTypeFromPurchaseType(type);
        var price = ShopController.GetPriceForItem(shopType);

        if (!string.IsNullOrEmpty(price)) {
            return price;
        }

        return GetDefaultPrice(type) + " " + DEFAULT_CURRENCY;
    }

    public double GetPriceValueForPackage(PurchaseType type) {
        var shopType = GetShopTypeFromPurchaseType(type);
        var price = ShopController.GetPriceValueForItem(shopType);

        // A store value of zero or below is replaced by the fixed fallback price.
        if (price > 0) {
            return price;
        }

        return GetDefaultPrice(type);
    }

    /// <summary>
    /// Fixed fallback prices per package; any type not listed returns 0.
    /// </summary>
    public float GetDefaultPrice(PurchaseType type) {
        switch (type) {
            case PurchaseType.CoinsPackage1:
                return PRICE_1;

            case PurchaseType.CoinsPackage2:
                return PRICE_2;

            case PurchaseType.CoinsPackage3:
                return PRICE_3;
        }

        return 0F;
    }
}
