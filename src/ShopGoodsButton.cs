/*
 * Shop button that buys Count items of Type at 100 coins each when clicked. It then shows the shop
 * info window, set up either for the purchase or with a not-enough-coins message.
 */
using UnityEngine;

public class ShopGoodsButton : MonoBehaviour {

    public int Count = 0;

    public CandyShopType Type;

    private tk2dUIItem button;

    private void Awake()
    {
        button = GetComponent<tk2dUIItem>();
    }

    /// <summary>
    /// Subscribing in OnEnable and unsubscribing in OnDisable keeps a disabled button from reacting
    /// to clicks. Awake must already have found the tk2dUIItem.
    /// </summary>
    private void OnEnable()
    {
        button.OnClickUIItem += OnBuyClick;
    }

    private void OnDisable()
    {
        button.OnClickUIItem -= OnBuyClick;
    }

    private void OnBuyClick(tk2dUIItem obj)
    {
        // The price is 100 per item, so Count 5 costs 500. In the affordable branch, the window is
        // set up before BuyCandyShopItem runs.
        int price = Count * 100;
        if (UserDataHolder.CheckCoins(price))
        {
            ShopInfoWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.ShopInfo) as ShopInfoWindow;
            window.Init(Type, Count);
            UserDataHolder.BuyCandyShopItem(Type, Count, price);
        }
        else
        {
            ShopInfoWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.ShopInfo) as ShopInfoWindow;
            window.InitNoMoney();
        }   
    }
}
