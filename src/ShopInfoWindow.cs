/*
 * Shows the result of a shop action. Init fills the icon and the message for a bought item type
 * and count. InitNoMoney turns the window into a shortage notice whose second button opens the
 * Bank window. Both buttons close through CloseWindow, which calls OnWindowClose and then any
 * stored callback.
 */
using UnityEngine;

public class ShopInfoWindow : BaseWindow
{
    public tk2dUIItem CloseButton;

    public tk2dUIItem ShareButton;

    public tk2dSprite Image;

    private System.Action _callback;

    public TextMeshController multiText;

    public TextMeshController ShareButtonText;

    public GameObject NoMoneyObject;

    public TextMeshController Message;

    private bool _noMoneyMode;

    public void Init(CandyShopType type, int count)
    {
        // For a count of 1 the multiplier label is left as it is; a count of 3 shows "x3".
        if (count > 1)
        {
            multiText.gameObject.SetActive(true);
            multiText.Text = "x" + count;
            multiText.Commit();
        }
        // The message is built in pieces: count 3 with Bomb gives "YOU BOUGHT 3 bomb", and the
        // plural step turns it into "YOU BOUGHT 3 bombs". A type not listed keeps the current
        // sprite and only the count text.
        Message.Text = "YOU BOUGHT " + count + " ";
        switch (type)
        {
            case CandyShopType.Lives:
                Image.SetSprite("heart_1");
                Message.Text += "live";
                break;
            case CandyShopType.Shovel:
                Image.SetSprite("shovel");
                Message.Text += "shovel";
                break;
            case CandyShopType.Bomb:
                Image.SetSprite("bomb");
                Message.Text += "bomb";
                break;
            case CandyShopType.Mixer:
                Image.SetSprite("mixer");
                Message.Text += "mixer";
                break;
        }
        if (count > 1)
        {
            Message.Text += "s";
        }
        Message.Commit();
    }

    public void InitNoMoney()
    {
        // OnButtonSharePressed reads this flag to choose between opening the bank and simply
        // closing.
        _noMoneyMode = true;
        NoMoneyObject.SetActive(true);
        Image.gameObject.SetActive(false);
        Message.Text = "NO MORE LOLLYPOPS";
        Message.Commit();
        ShareButtonText.Text = "BUY";
        ShareButtonText.Commit();
    }

    private void OnEnable()
    {
        CloseButton.OnClickUIItem += OnButtonClosePressed;
        ShareButton.OnClickUIItem += OnButtonSharePressed;
    }

    private void OnDisable()
    {
        CloseButton.OnClickUIItem -= OnButtonClosePressed;
        ShareButton.OnClickUIItem -= OnButtonSharePressed;
    }

    protected virtual void OnButtonClosePressed(tk2dUIItem obj)
    {
        CloseWindow();
    }

    protected virtual void OnButtonSharePressed(tk2dUIItem obj)
    {
        if (_noMoneyMode)
        {
            // The Bank window is requested before this window closes.
            AppController.GetInstance().WindowsController.ShowWindow(WindowType.Bank);
            CloseWindow();
        }
        else
        {
            CloseWindow();
        }
    }

    private void CloseWindow()
    {
        OnWindowClose();
        if (_callback != null)
        {
            _callback();
        }
    }
}
