    /*
     * Shows the player's coin count and opens the bank when tapped. The text refreshes on Start,
     * on every enable, and whenever UserDataHolder raises OnCoinsChanged while the panel is
     * enabled. The subscriptions last only from OnEnable to OnDisable.
     */
    using UnityEngine;

    public class CoinsPanelController : MonoBehaviour
    {
        public TextMeshController CoinsText;
        public tk2dUIItem CoinsButton;

        void Start()
        {
            RefreshCoinsText();
        }

        private void RefreshCoinsText()
        {
            CoinsText.Text = UserDataHolder.GetCoins().ToString();
            CoinsText.Commit();
        }

        private void OnEnable()
        {
            RefreshCoinsText();
            CoinsButton.OnClickUIItem += OnCoinsButtonPressed;
            UserDataHolder.OnCoinsChanged += OnCoinsChanged;
        }

        private void OnDisable()
        {
            CoinsButton.OnClickUIItem -= OnCoinsButtonPressed;
            UserDataHolder.OnCoinsChanged -= OnCoinsChanged;
        }

        private void OnCoinsButtonPressed(tk2dUIItem obj)
        {
            // Sets the analytics transaction reason before the bank window opens as a store visit.
            AnalyticsSender.Reason = TransactionReason.Simple;
            BankWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Bank) as BankWindow;
            window.SetReason(BankWindowReason.OpenStore);
        }

        private void OnCoinsChanged()
        {
            RefreshCoinsText();
        }
    }
