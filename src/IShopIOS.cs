/*
 * Wraps the OpenIAB billing plugin in a persistent scene object and exposes static calls for
 * buying items and reading prices. Awake stores the singleton and subscribes to OpenIAB events.
 * Start maps each configured item name as its SKU, adds store keys and calls OpenIAB.init. A
 * billing-supported event sets _isSupported and triggers Init, which queries inventory once and
 * caches SKU details in AllItems. BuyItem starts a purchase, and a successful purchase is consumed
 * at once. OnItemPurchaseSucceded is raised only after the consume succeeds, with PurchaseData
 * built from the cached details. The static helpers reach instance data through _singletone, so
 * Awake and Start must have run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OnePF;
using UnityEngine;

public class ShopController: MonoBehaviour {
	private const string GOOGLE_PLAY = "com.android.vending";
	private const string AMAZON = "com.amazon.venezia";
	private const string YANDEX_STORE = "com.yandex.com";
	private const string T_STORE = "something";
	private const string SAMSUNG_APPs = "com.sec.android.app.samsungapps";
	private const string THIS_PACKAGE_NAME = "com.brileren.KK2";
	private const string NOKIA = "com.nokia.payment.iapenabler";
	
	/// <summary>
	/// Inspector list of shop entries; every lookup by ShopTypes takes the first entry with that
	/// type.
	/// </summary>
	[SerializeField]
	private ShopItem[] Items = null;
	/// <summary>
	/// Only entries of type Google contribute a key in Start; other store types are ignored.
	/// </summary>
	[SerializeField]
	private ItemStore[] Stores = null;
	/// <summary>
	/// Raised only after the purchased product has been consumed, not when the purchase itself
	/// completes.
	/// </summary>
	public static event Action<PurchaseData> OnItemPurchaseSucceded;
	/// <summary>
	/// Carries the type of the last item passed to BuyItem, because OpenIAB's failure event names
	/// no item.
	/// </summary>
	public static event Action<ShopTypes> OnItemPurchaseFailed;
	/// <summary>
	/// Raised by BuyItem instead of purchasing when billing is unavailable, with the error from the
	/// last billing-not-supported event.
	/// </summary>
	public static event Action<String> OnBillingNotSupported;
	
	/// <summary>
	/// Set in Awake; static methods read instance fields through it, so they depend on Awake having
	/// run.
	/// </summary>
	private static ShopController _singletone;
	private static ShopTypes _currentItem;
	/// <summary>
	/// False until OpenIAB reports billing support; Init and BuyItem both return early while it is
	/// false.
	/// </summary>
	private static bool _isSupported = false;
	
	/// <summary>
	/// Item names in Items order, built in Start; used both to query inventory and as the keys of
	/// AllItems.
	/// </summary>
	private String[] _sku;
	
	private static String _purchaseError;
	/// <summary>
	/// Set true when a purchase starts; BuyItem ignores requests while it is true.
	/// </summary>
	public static bool IsProcessingPayment { get; set; }
	
	#region MonoBehaviour
	
	private void Awake() {
		// Keeps the shop alive across scene loads so billing callbacks still reach a subscriber.
		DontDestroyOnLoad(gameObject);
		_singletone = this;

		OpenIABEventManager.billingSupportedEvent += onBillingSupported;
		OpenIABEventManager.billingNotSupportedEvent += onBillingNotSupported;
		OpenIABEventManager.queryInventorySucceededEvent += onQueryInventorySucceeded;
		OpenIABEventManager.queryInventoryFailedEvent += onQueryInventoryFailed;
		OpenIABEventManager.purchaseSucceededEvent += onPurchaseSucceded;
		OpenIABEventManager.purchaseFailedEvent += onPurchaseFailed;
		OpenIABEventManager.consumePurchaseSucceededEvent += onConsumePurchaseSucceeded;
		OpenIABEventManager.consumePurchaseFailedEvent += onConsumePurchaseFailed;
		OpenIABEventManager.transactionRestoredEvent += onTransactionRestored;
		OpenIABEventManager.restoreSucceededEvent += onRestoreSucceeded;
		OpenIABEventManager.restoreFailedEvent += onRestoreFailed;
	}
	
	private void OnDestroy() {
		// Removes the same handlers added in Awake so the static OpenIAB events hold no references
		// to a destroyed object.
		OpenIABEventManager.billingSupportedEvent -= onBillingSupported;
		OpenIABEventManager.billingNotSupportedEvent -= onBillingNotSupported;
		OpenIABEventManager.queryInventorySucceededEvent -= onQueryInventorySucceeded;
		OpenIABEventManager.queryInventoryFailedEvent -= onQueryInventoryFailed;
		OpenIABEventManager.purchaseSucceededEvent -= onPurchaseSucceded;
		OpenIABEventManager.purchaseFailedEvent -= onPurchaseFailed;
		OpenIABEventManager.consumePurchaseSucceededEvent -= onConsumePurchaseSucceeded;
		OpenIABEventManager.consumePurchaseFailedEvent -= onConsumePurchaseFailed;
		OpenIABEventManager.transactionRestoredEvent -= onTransactionRestored;
		OpenIABEventManager.restoreSucceededEvent -= onRestoreSucceeded;
		OpenIABEventManager.restoreFailedEvent -= onRestoreFailed;

		OpenIAB.unbindService();
	}
	
	private void Start() {
		// Requires Items to be assigned in the inspector; AllItems is sized for one entry per
		// item.
		_sku = new String[Items.Length];
		AllItems = new Dictionary<string, SkuDetails>(Items.Length);
		for (int i = 0; i < Items.Length; i++) {
			// Each item name serves as its own SKU in the Google, Amazon and iOS mappings.
			OpenIAB.mapSku(Items[i].Name, OpenIAB_Android.STORE_GOOGLE, Items[i].Name);
			OpenIAB.mapSku(Items[i].Name, OpenIAB_Android.STORE_AMAZON, Items[i].Name);
			OpenIAB.mapSku(Items[i].Name, OpenIAB_iOS.STORE, Items[i].Name);
			_sku[i] = Items[i].Name;
		}
		
		Options options = new Options();

		options.verifyMode = OptionsVerifyMode.VERIFY_EVERYTHING;
		// Reads Stores through _singletone, which is this instance once Awake has run.
		foreach (ItemStore store in _singletone.Stores) {
			switch(store.Type) {
				case StoreTypes.Google: {
					options.storeKeys.Add(OpenIAB_Android.STORE_GOOGLE, store.PublicKey);
					break;
				}
			}
		}
		
		// The outcome arrives later through billingSupportedEvent or billingNotSupportedEvent.
		OpenIAB.init(options);
	}

	/// <summary>
	/// Queries only when billing is supported and AllItems is still empty, so calls after a
	/// successful query do nothing.
	/// </summary>
	public static void Init() {
		if (!_isSupported) {
			Debug.LogWarning("========>Init: Payment system NOT SUPPORTED!");
			return;
		}
		if (AllItems.Count == 0) {
			OpenIAB.queryInventory(_singletone._sku);
		}
	}

	/// <summary>
	/// Maps SKU name to store details; a value can be null when the inventory returned no details
	/// for that SKU.
	/// </summary>
	public static Dictionary<String, SkuDetails> AllItems { get; private set; }
	#endregion

	#region Billing
	private void onBillingSupported() {
		_isSupported = true;
		// Init is called only after the flag is set, because Init returns early while _isSupported
		// is false.
		Init();
	}

	private void onBillingNotSupported(String error) {
		Debug.LogWarning("ShopController. Billing not supported: " + error);
		_isSupported = false;
		// Kept so later BuyItem calls can tell listeners why billing is unavailable.
		_purchaseError = error;
	}
	
	private void onQueryInventorySucceeded(Inventory inventory) {
		if (inventory == null) {
			Debug.Log("onQueryInventorySucceeded: inventory is null");
			return;
		}
		// Adds only SKUs not cached yet, so a repeated query never duplicates or overwrites
		// existing entries.
		foreach (string sku in _sku) {
			if (!AllItems.ContainsKey(sku)) {
				AllItems.Add(sku, inventory.GetSkuDetails(sku));
				if (inventory.GetSkuDetails(sku) == null) {
					Debug.Log(String.Format("inventory.GetSkuDetails({0}) is Null", sku));
				} else {
					Debug.Log(inventory.GetSkuDetails(sku).ToString());
				}
			}
		}
		// Every owned SKU is consumed here, so an earlier purchase left unconsumed still completes
		// through onConsumePurchaseSucceeded.
		List<String> skusToConsume = inventory.GetAllOwnedSkus();
		Debug.Log("Query inventory succeeded: " + inventory);
		foreach (String sku in skusToConsume) {		
			OpenIAB.consumeProduct(inventory.GetPurchase(sku));
			Debug.Log("==> Purchase restored: " + sku);
		}
	}
	
	private void onQueryInventoryFailed(string error) {
		Debug.LogWarning("Query inventory failed: " + error);
	}

	private void onPurchaseSucceded(Purchase purchase) {
		// Consumes right away; listeners are notified from the consume callback, not from this
		// one.
		OpenIAB.consumeProduct(purchase);
	}
	
	private void onPurchaseFailed(int errorCode, string error) {
		Debug.LogWarning("Purchase failed: " + error);
		if (OnItemPurchaseFailed != null) {
			OnItemPurchaseFailed(_currentItem);
		}
	}

	/// <summary>
	/// Builds PurchaseData for the first Items entry whose name equals the consumed SKU. Nothing is
	/// raised when no listener is attached or no entry matches.
	/// </summary>
	private void onConsumePurchaseSucceeded(Purchase purchase) {
		Debug.Log("Consume purchase succeded: " + purchase.Sku);
		if (OnItemPurchaseSucceded != null) {
			for (int i = 0; i < Items.Length; i++) {
				if (Items[i].Name == purchase.Sku) {
					PurchaseData data = new PurchaseData();
					data.Type = Items[i].Type;
					
					if (AllItems.ContainsKey(Items[i].Name)) {
						SkuDetails items = AllItems[Items[i].Name];
						if (items != null) {
							
							if (!String.IsNullOrEmpty(items.Json)) {
								
								data.ReadDataFromJson(items.Json);
							} else {
								data.CurrencyCode = items.CurrencyCode;
								int price = 0;
								if (int.TryParse(items.PriceValue, out price)) {
									data.PriceInMicros = price * 1000000;
								}
								
							}
							
							if (items.PriceValue != null) {
								data.PriceInMicros = 0;
								int.TryParse(items.PriceValue, out data.PriceInMicros);
							}
							
							if (items.CurrencyCode != null) {
								data.CurrencyCode = items.CurrencyCode;
							}
							
							if (items.Sku != null) {
								data.Sku = items.Sku;
							}
						}
					}

					// Taken from the consumed purchase, so it is set even when no SKU details were
					// cached.
					data.TransactionID = purchase.OrderId;
					OnItemPurchaseSucceded(data);
					break;
				}
			}
		}
	}
	
	private void onConsumePurchaseFailed(String error) {
		Debug.LogWarning("Consume purchase failed: " + error);
	}

	private void onTransactionRestored(string sku) {
		Debug.Log("Transaction restored: " + sku);
	}
	
	private void onRestoreSucceeded() {
		Debug.Log("Transactions restored successfully");
	}
	
	private void onRestoreFailed(string error) {
		Debug.Log("Transaction restore failed: " + error);
	}
	
	/// <summary>
	/// When billing is unavailable it only raises OnBillingNotSupported. Otherwise it starts a
	/// purchase for the first item of this type. Requests made while a payment is in progress, or
	/// for a type with no item, are dropped without notice.
	/// </summary>
	public static void BuyItem(ShopTypes type) {
		if (!_isSupported) {
			if (OnBillingNotSupported != null) {
				OnBillingNotSupported(_purchaseError);
			}
			return;
		}
		if (!IsProcessingPayment && _singletone.Items.Any(x => x.Type == type)) {
			ShopItem item = _singletone.Items.FirstOrDefault(x => x.Type == type);
			if (item != null) {
				// Remembered for onPurchaseFailed, which receives no item from OpenIAB.
				_currentItem = type;
				Debug.Log("BuyItem! store name: "+ item.Name);
				IsProcessingPayment = true;
				OpenIAB.purchaseProduct(item.Name, String.Empty);
			} else {
				Debug.LogError("Unknown shop type: " + type);
			}
		}
	}

	/// <summary>
	/// Returns the store's formatted price of the first item of this type that has cached details.
	/// It returns an empty string when inventory is not loaded or nothing matches.
	/// </summary>
	public static string GetPriceForItem(ShopTypes type) {
		string result = string.Empty;
		if (AllItems != null) {
			foreach (var item in _singletone.Items) {
				if (item.Type == type && AllItems.ContainsKey(item.Name)) {
					if (AllItems[item.Name] != null) {
						result = AllItems[item.Name].Price;
						break;
					}
				}
			}
		}
		return result;
	}
	
	/// <summary>
	/// The loop does not stop at a match, so with several items of one type the last item with
	/// cached details decides the result. It returns 0 when nothing matches or when PriceValue
	/// cannot be parsed as a double.
	/// </summary>
	public static double GetPriceValueForItem(ShopTypes type) {
		double result = 0;
		if (AllItems != null) {
			foreach (var item in _singletone.Items) {
				if (item.Type == type && AllItems.ContainsKey(item.Name)) {
					if (AllItems[item.Name] != null) {
						if (!double.TryParse(AllItems[item.Name].PriceValue, out result)) {
							Debug.LogError(string.Format("cannot parse price for item {0}, priceValue: {1}", item.Name, AllItems[item.Name].PriceValue));
						}
					}
				}
			}
		}
		return result;
	}
	
	/// <summary>
	/// Returns the currency code of the first matching item that has cached details, and an empty
	/// string otherwise.
	/// </summary>
	public static string GetCurrencyCodeForItem(ShopTypes type) {
		string result = string.Empty;
		if (AllItems != null) {
			foreach(var item in _singletone.Items) {
				if (item.Type == type && AllItems.ContainsKey(item.Name)) {
					if (AllItems[item.Name] != null) {
						return AllItems[item.Name].CurrencyCode;
					}
				}
			}
		}
		return result;
	}

	private void OnApplicationQuit() {
		// Unbinds on quit as well as in OnDestroy.
		OpenIAB.unbindService();
	}
	#endregion
}

/// <summary>
/// Inspector entry pairing a shop type with the SKU name used for it in every store.
/// </summary>
[Serializable]
public class ShopItem {
	public ShopTypes Type;
	public String Name;
}

/// <summary>
/// Inspector entry giving a store type and its public key; only Google keys are passed to OpenIAB.
/// </summary>
[Serializable]
public class ItemStore {
	public StoreTypes Type;
	public String PublicKey;
}

/// <summary>
/// Payload handed to OnItemPurchaseSucceded listeners; price and currency keep their defaults when
/// no SKU details were cached.
/// </summary>
public class PurchaseData {
	public ShopTypes Type;
	public String CurrencyCode;
	public int PriceInMicros;
	public string TransactionID;
	public string Sku;
	public void ReadDataFromJson(String json) {
		
	}
}
