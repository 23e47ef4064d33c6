/*
 * Runs the in-level HUD. On start it gives the window anchor position to the shared windows
 * controller, shows the readable level number, and tells the task panel whether any offer is
 * available. Button and offer events are subscribed in OnEnable and removed in OnDisable, so the
 * handlers are attached only while the component is enabled. Leaving the level can start from the
 * exit button or the Escape key, and both go through TryExit.
 */
using UnityEngine;


public class FieldGUIController : MonoBehaviour
{
    public TextMesh LevelNumber;
    public tk2dUIItem ExitButton;
    public tk2dUIItem HelpButton;
    public tk2dUIItem LivesButton;
    public Transform WindowPoint;
    [SerializeField]
    private OfferButtonController offerButton;
    [SerializeField]
    private TaskPanelController taskPanelController;

    // Use this for initialization
    void Start()
    {
        AppController.GetInstance().WindowsController.SetWindowPoint(WindowPoint.position);
        int levelNumber = AppController.GetInstance().GetCurrentReadableLevelNubmer();
        LevelNumber.text = levelNumber.ToString();
        taskPanelController.ReportActionEnabled(UserDataHolder.IsAnyOfferAvaliable());
    }

    void OnEnable()
    {
        ExitButton.OnClickUIItem += ExitButton_OnClickUIItem;
        HelpButton.OnClickUIItem += HelpButton_OnClickUIItem;
        offerButton.OnButtonPressed += OfferButton_OnButtonPressed;
        UserDataHolder.OnOfferStatusChanges += UserDataHolder_OnOfferStatusChanges;
    }

    void OnDisable()
    {
        ExitButton.OnClickUIItem -= ExitButton_OnClickUIItem;
        HelpButton.OnClickUIItem -= HelpButton_OnClickUIItem;
        offerButton.OnButtonPressed -= OfferButton_OnButtonPressed;
        UserDataHolder.OnOfferStatusChanges -= UserDataHolder_OnOfferStatusChanges;
    }

    private void OnLivesButtonPressed(tk2dUIItem obj)
    {
        // Players in the unlimited state get nothing; everyone else gets the BuyLives window, cast
        // with as and initialised with the Store reason.
        if(!UserDataHolder.GetUnlimitedState())
        {
            WindowsController controller = AppController.GetInstance().WindowsController;
            BuyLivesWindow window = controller.ShowWindow(WindowType.BuyLives) as BuyLivesWindow;
            window.Init(BuyLivesReason.Store);
        }
    }

    private void ExitButton_OnClickUIItem(tk2dUIItem obj)
    {
        TryExit();
    }

    private void HelpButton_OnClickUIItem(tk2dUIItem obj)
    {
        AppController.GetInstance().WindowsController.ShowWindow(WindowType.Help);
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            TryExit();
        }
    }

    private void TryExit()
    {
        // Opening the level-exit window only when no window is open stops Escape or repeated
        // clicks from stacking it over another window or over itself.
        if (AppController.GetInstance().WindowsController.WindowsCount() == 0)
        {
            AppController.GetInstance().WindowsController.ShowWindow(WindowType.LevelExit);
        }
    }

    private bool ShowActionsWindows()
    {
        return false;
    }

    private void OfferButton_OnButtonPressed()
    {
        ShowActionsWindows();
    }

    private void UserDataHolder_OnOfferStatusChanges()
    {
    }

}
