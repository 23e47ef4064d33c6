/*
 * Shop window with package buttons spread over three horizontal pages (0 to 2), plus labels for
 * current lives and coins. Clicks from every package button, including the hidden special offer,
 * go to OnPackageClick. It buys through the PaymentController or shows an offline message, then
 * closes the window. The left and right buttons change _curPage, and RefreshButton updates which
 * arrows are visible. Update then slides the Pages transform toward that page's x each frame.
 */
using System;
using UnityEngine;

public class BankWindow : BaseWindow
{
	

    public tk2dUIItem CloseButton;

    [SerializeField]
    private BasePackageButton[] buttons;
    [SerializeField]
    private BasePackageButton specialOfferButton;

    public TextMeshController CandiesText;
    public TextMeshController LivesText;

    public tk2dUIItem HelpButton;
    public tk2dUIItem LeftButton;
    public tk2dUIItem RightButton;
    public tk2dUIItem AdsButton;
    private int _curPage;
    public Transform Pages;

    /// <summary>
    /// Horizontal offset per page: page n sits at x = n * -760, so page 2 is at -1520.
    /// </summary>
    private int _pageGap = -760;
    /// <summary>
    /// Resting y for Pages. Start replaces it with the scene's own y, so snapping in Update keeps
    /// that height.
    /// </summary>
    private float _curY = 525;

    public BankWindow()
    {
    }

    private void Start()
    {
        // Hidden, but its click handler is still subscribed in OnEnable.
        specialOfferButton.gameObject.SetActive (false);
        foreach (BasePackageButton button in buttons)
        {
            button.Init();    
        }
        RefreshButton();
        _curY = Pages.transform.localPosition.y;
    }

    public void SetPage(int page)
    {
        _curPage = page;
        // Jumps straight to the page with no slide, because Update only moves Pages when x differs
        // from the target.
        Pages.localPosition = new Vector3(_curPage * _pageGap, Pages.localPosition.y, Pages.localPosition.z);
    }

    private void RefreshButton()
    {
        // Whenever this runs, including at the end of OnEnable, the window's local position ends
        // as (0, 0, 40).
        transform.localPosition = new Vector3(0, 0, 40);
        LivesText.Text = UserDataHolder.GetLives().ToString();
        LivesText.Commit();
        CandiesText.Text = UserDataHolder.GetCoins().ToString();
        CandiesText.Commit();
        // Arrows hide at the two ends of the 0..2 page range.
        if (_curPage == 0)
        {
            LeftButton.gameObject.SetActive(false);
        }
        else
        {
            LeftButton.gameObject.SetActive(true);
        }
        if (_curPage == 2)
        {
            RightButton.gameObject.SetActive(false);
        }
        else
        {
            RightButton.gameObject.SetActive(true);
        }
    }

    public void SetReason(BankWindowReason reason)
    {
    }

    private void OnEnable()
    {
        // Reparents under the upper-center anchor when one exists in the scene; otherwise the
        // window keeps its current parent.
        GameObject upperParent = GameObject.Find("Anchor (UpperCenter)");
        if (upperParent != null){
            transform.parent = upperParent.transform;
        }
        transform.localPosition = new Vector3(0, 0, -60);
        CloseButton.OnClickUIItem += OnCloseButtonPressed;
        foreach (BasePackageButton button in buttons)
        {
            button.OnPackageButtonPressed += OnPackageClick;
        }
        specialOfferButton.OnPackageButtonPressed += OnPackageClick;
        LeftButton.OnClickUIItem += OnLeftButtonPressed;
        RightButton.OnClickUIItem += OnRightButtonPressed;
        HelpButton.OnClickUIItem += OnHelpButtonPressed;
        AdsButton.OnClickUIItem += OnAdButtonPressed;
        RefreshButton();
    }
    private void OnDisable()
    {
        CloseButton.OnClickUIItem -= OnCloseButtonPressed;
        foreach (BasePackageButton button in buttons)
        {
            button.OnPackageButtonPressed -= OnPackageClick;
        }
        specialOfferButton.OnPackageButtonPressed -= OnPackageClick;
        LeftButton.OnClickUIItem -= OnLeftButtonPressed;
        RightButton.OnClickUIItem -= OnRightButtonPressed;
        HelpButton.OnClickUIItem -= OnHelpButtonPressed;
        AdsButton.OnClickUIItem -= OnAdButtonPressed;
    }

    private void OnAdButtonPressed(tk2dUIItem obj)
    {
        // Closing first queues destruction; Destroy takes effect at frame end, so ShowAd still
        // runs.
        OnWindowClose();
        AdHelper.ShowAd();
    }

    private void OnHelpButtonPressed(tk2dUIItem obj)
    {
        AppController.GetInstance().WindowsController.ShowWindow(WindowType.Help);
    }

    private void OnLeftButtonPressed(tk2dUIItem obj)
    {
        _curPage--;
        // Clamped so the page never drops below 0; Update then slides to it.
        if (_curPage <= 0)
        {
            _curPage = 0;
        }
        RefreshButton();
    }

    private void OnRightButtonPressed(tk2dUIItem obj)
    {
        _curPage++;
        if (_curPage >= 2)
        {
            _curPage = 2;
        }
        RefreshButton();
    }

    /// <summary>
    /// Moves Pages at 2000 units per second toward the target x and snaps once within 6 units,
    /// which stops it bouncing past the target. Example: going from page 0 to page 1, x falls from
    /// 0 toward -760 by about 33 units per frame at 60 fps. It then snaps to -760, with y restored
    /// to _curY and z set to -2.
    /// </summary>
    private void Update()
    {
        if (Math.Abs(Pages.localPosition.x - _curPage * _pageGap) <= 6)
        {
            Pages.localPosition = new Vector3(_curPage * _pageGap, _curY, -2);
        }
        if (Pages.localPosition.x < _curPage * _pageGap)
        {
            Pages.localPosition += new Vector3(2000 * Time.deltaTime, 0, 0);
        }
        if (Pages.localPosition.x > _curPage * _pageGap)
        {
            Pages.localPosition -= new Vector3(2000 * Time.deltaTime, 0, 0);
        }
    }

    private void OnCloseButtonPressed(tk2dUIItem obj)
    {
        OnWindowClose();
    }

    private void OnPackageClick(PurchaseType type)
    {

        // Check for internet.
        if (IsInternet())
        {
            PaymentController pController = AppController.GetInstance().PaymentController;
            pController.PurchaseItem(type);
        } else
        {
            ShowNoInternetMessage();
        }

        // Closes whether or not a purchase started, including after the offline info window opens.
        OnWindowClose();
    }
    
    private void ShowNoInternetMessage ()
	{
		InfoWindow infoWindow = AppController.GetInstance ().WindowsController.ShowWindow (WindowType.Info) as InfoWindow;
		infoWindow.Init ("Connection failed", "Check your internet connection and try again!");
	}
	
	private bool IsInternet ()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}


    /// <summary>
    /// Maps each TransactionItem to a fixed count; None and any item not listed give 0.
    /// </summary>
    public int GetBonusCount(TransactionItem item)
    {
        switch (item)
        {
            case TransactionItem.None:
                return 0;
            case TransactionItem.Package1:
                return 10;
            case TransactionItem.Package2:
                return 12;
            case TransactionItem.Package3:
                return 14;
            case TransactionItem.Hoop:
                return 1;
            case TransactionItem.Dolphin:
                return 1;
            case TransactionItem.Tornado:
                return 1;
            default:
                return 0;
        }
    }
}
