/*
 * Drives the three in-game bonus buttons: hoop, dolphin and tornado. A click passes its bonus's
 * enable flag and then reaches CheckAndUse. CheckAndUse either starts the effect through Hoop.Use,
 * Dolphin.Use or FieldController.UseTornado, or opens a buy window when the player owns none. The
 * start callback ConsumeBounsOrCoins spends the bonus and notifies the tutorial controller. For
 * hoop and dolphin, the end callback ShowButtons restores the button panel. Tutorial mode skips
 * the lock and ownership checks and spends nothing, and the first use ends it.
 */
using UnityEngine;
using System;

public class BonusesController : MonoBehaviour {
    public FieldController FieldController;
    public tk2dUIItem TornadoButton;
    public tk2dUIItem DolphinButton;
    public tk2dUIItem HoopButton;
    public Dolphin Dolphin;
    public Hoop Hoop;
    public TextMesh HoopQuantity;
    public TextMesh DolphinQuantity;
    public TextMesh TornadoQuantity;
    public TextMeshController BonusDescription;
    public GameObject DescriptionGroup;
    public GameObject ButtonsGroup;
    public tk2dSprite DescriptionSprite;
    public GameObject[] AnotherGUI;
    public tk2dUIItem CancelButton;
    public TextMeshController PriceText;
    public TextMeshController CancelText;
    public GameObject PriceGroup;
    public GameObject QuantityGroup;
    public TextMeshController DesctiptionQuantity;
    public FieldTutorialsContoller TutorialController;
    public tk2dSprite BonusIconHoop;
    public tk2dSprite BonusIconDolphin;
    public tk2dSprite BonusIconTornado;
    public GameObject QuantityHoop;
    public GameObject QuantityDolphin;
    public GameObject QuantityTornado;

    /// <summary>
    /// Per-bonus click gates. Start sets all three to true, and a click on a bonus whose flag is
    /// false is ignored.
    /// </summary>
    private bool _isCanUseHoop;
    private bool _isCanUseDolphin;
    private bool _isCanUseTornado;
    /// <summary>
    /// While set, CheckAndUse skips the input-lock and ownership checks, and ConsumeBounsOrCoins
    /// spends nothing. ConsumeBounsOrCoins clears this flag on the first use.
    /// </summary>
    private bool _tutorialMode;

    public void StartTutorialMode() {
        _tutorialMode = true;
    }

    public void EndTutorialMode() {
        _tutorialMode = false;
    }

    /// <summary>
    /// Labels are filled once here. Later refreshes follow each use attempt and the buy window's
    /// callback.
    /// </summary>
    private void Start(){
        RefreshQuantityText();
        _isCanUseHoop = true;
        _isCanUseDolphin = true;
        _isCanUseTornado = true;
    }

    /// <summary>
    /// Handlers are attached here and detached in OnDisable, so a disabled controller receives no
    /// clicks and repeated enables don't stack handlers.
    /// </summary>
    void OnEnable() {
        TornadoButton.OnClickUIItem += OnTornadoButtonPressed;
        DolphinButton.OnClickUIItem += OnDolphinButtonPressed;
        HoopButton.OnClickUIItem += OnHoopPressed;
        CancelButton.OnClickUIItem += OnCancelButtonClick;
    }

    void OnDisable() {
        TornadoButton.OnClickUIItem -= OnTornadoButtonPressed;
        DolphinButton.OnClickUIItem -= OnDolphinButtonPressed;
        HoopButton.OnClickUIItem -= OnHoopPressed;
        CancelButton.OnClickUIItem -= OnCancelButtonClick;
    }

    private void OnTornadoButtonPressed(tk2dUIItem obj) {
        if (_isCanUseTornado == true) {
            CheckAndUse(BonusTypes.Tornado);
        }
    }

    private void OnDolphinButtonPressed(tk2dUIItem obj) {
        if (_isCanUseDolphin == true) {
            CheckAndUse(BonusTypes.Dolphin);
        }
    }

    private void OnHoopPressed(tk2dUIItem obj) {
        if (_isCanUseHoop == true) {
            CheckAndUse(BonusTypes.Hoop);
        }
    }

    private bool IsHasMoney(int money){
        return UserDataHolder.GetCoins() > money;
    }

    /// <summary>
    /// Outside tutorial mode, the click is dropped while the field's input is locked. An owned
    /// bonus is started with coins set to false. Otherwise the buy window opens with
    /// RefreshQuantityText as its callback, so the labels update after a purchase. The cast uses
    /// as, so a window of another type skips Init. Labels are refreshed on every path except the
    /// locked-input return.
    /// </summary>
    private void CheckAndUse(BonusTypes type){
        if (_tutorialMode == false) {
            if(FieldController.GetInputLockedState()){
                return;
            }
            if (UserDataHolder.CheckBonus(type)) {
                PrepareUseBonus(type, false);
            } else {
                BuyBonusIngameWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.BuyBonusIngame) as BuyBonusIngameWindow;
                if(window != null) {
                    window.Init(type);
                    window.Callback = RefreshQuantityText;
                }
            }
        } else {
            // In tutorial mode the bonus starts regardless of ownership. ConsumeBounsOrCoins then
            // ignores the coins flag and only ends tutorial mode.
            PrepareUseBonus(type, true);
        }
        RefreshQuantityText();
    }

    /// <summary>
    /// The coins flag is only forwarded here. A type outside the three cases falls through the
    /// switch and starts nothing.
    /// </summary>
    private void PrepareUseBonus(BonusTypes type, bool coins){
        switch (type) {
            case BonusTypes.Hoop:
                PrepareUseHoop(coins);
                break;
            case BonusTypes.Tornado:
                PrepareUseTornado(coins);
                break;
            case BonusTypes.Dolphin:
                PrepareUseDolphin(coins);
                break;
        }
    }

    /// <summary>
    /// Hoop.Use runs the consume delegate at once, before its animation, and keeps ShowButtons for
    /// when the animation ends.
    /// </summary>
    private void PrepareUseHoop(bool coins){
        Hoop.Use(new Action(ShowButtons), delegate {
            ConsumeBounsOrCoins(BonusTypes.Hoop, coins);
        });
    }

    private void PrepareUseDolphin(bool coins) {
        Dolphin.Use(new Action(ShowButtons), delegate {
            ConsumeBounsOrCoins(BonusTypes.Dolphin, coins);
        });
    }

    /// <summary>
    /// Tornado has no selection step. The bonus is consumed immediately, and the field runs the
    /// tornado with an empty completion callback, so ShowButtons is not called for this bonus.
    /// </summary>
    private void PrepareUseTornado(bool coins){
        OnTornadoSelectionFinished(coins);
    }

    private void OnTornadoSelectionFinished(bool coins) {
        ConsumeBounsOrCoins(BonusTypes.Tornado, coins);
        FieldController.UseTornado(delegate {
        });
    }

    /// <summary>
    /// Runs as each bonus starts. Outside tutorial mode it spends coins when coins is true, or the
    /// owned bonus otherwise. In tutorial mode nothing is spent and tutorial mode ends, so only one
    /// free use is given. Either way the cancel button is hidden, the description count is updated
    /// and the tutorial controller is told the use began.
    /// </summary>
    private void ConsumeBounsOrCoins(BonusTypes type, bool coins){
        if (_tutorialMode == false) {
            if (coins == true) {
                UserDataHolder.UseBonusWithCoins(type);
            } else {
                UserDataHolder.UseBonus(type);
            }
        } else {
            EndTutorialMode();
        }
        CancelButton.gameObject.SetActive(false);
        RefreshSingleTextMesh(DesctiptionQuantity.TextMesh, type);
        TutorialController.OnBonuseUseStarted();
    }

    private void RefreshQuantityText(){
        RefreshSingleTextMesh(HoopQuantity, BonusTypes.Hoop);
        RefreshSingleTextMesh(DolphinQuantity, BonusTypes.Dolphin);
        RefreshSingleTextMesh(TornadoQuantity, BonusTypes.Tornado);
    }

    /// <summary>
    /// Any count of zero or below shows "0"; for example, a GetBonus result of -1 still displays 0.
    /// </summary>
    private void RefreshSingleTextMesh(TextMesh textMesh, BonusTypes type){
        int value = UserDataHolder.GetBonus(type);
        if (value > 0) {
            textMesh.text = value.ToString();
        } else {
            textMesh.text = "0";
        }
    }

    private void ShowBonusDescription(BonusTypes type) {
        ButtonsGroup.SetActive(false);
        DescriptionGroup.SetActive(true);
        CancelButton.gameObject.SetActive(true);

        switch (type) {
            case BonusTypes.Hoop:
                DescriptionSprite.SetSprite("bonusNet");
                BonusDescription.Text = LangManager.GetText(LangElement.HoopDescription);
                BonusDescription.Commit();
                break;
            case BonusTypes.Dolphin:
                DescriptionSprite.SetSprite("bonusDolphin");
                BonusDescription.Text = LangManager.GetText(LangElement.DolphinDescription);
                BonusDescription.Commit();
                break;
            case BonusTypes.Tornado:
                DescriptionSprite.SetSprite("bonusSwirl");
                BonusDescription.Text = LangManager.GetText(LangElement.TornadoDescription);
                BonusDescription.Commit();
                break;
        }

        int value = UserDataHolder.GetBonus(type);
        if (value > 0) {
            QuantityGroup.SetActive(true);
            DesctiptionQuantity.Text = value.ToString();
            DesctiptionQuantity.Commit();
            PriceGroup.SetActive(false);
        } else {
            QuantityGroup.SetActive(false);
            PriceGroup.SetActive(true);
            PriceText.Text = UserDataHolder.GetBonusPrice(type).ToString();
            PriceText.Commit();
        }

        CancelText.Text = LangManager.GetText(LangElement.ButtonLabelCancel);
        CancelText.Commit();
    }

    /// <summary>
    /// End callback for hoop and dolphin. It refreshes the counts, swaps the description panel back
    /// to the buttons and tells the tutorial controller the use ended.
    /// </summary>
    private void ShowButtons() {
        RefreshQuantityText();
        ButtonsGroup.SetActive(true);
        DescriptionGroup.SetActive(false);
        TutorialController.OnBonusUseEnded();
    }

    /// <summary>
    /// Cancel has an effect only while the field is in selection mode.
    /// </summary>
    private void OnCancelButtonClick(tk2dUIItem obj) {
        if (FieldController.GetSelectionModeState()) {
            FieldController.EndSelectionMode();
        }
    }
}
