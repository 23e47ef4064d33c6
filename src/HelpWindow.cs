/*
 * Help screen that shows the player's lives and coins and closes on the close button or Escape.
 * Each time it is enabled, it moves to the main camera's position and points its child camera
 * anchors at that camera.
 */
using UnityEngine;

public class HelpWindow : BaseWindow {
    public tk2dUIItem CloseButton;
    public TextMeshController LivesText;
    public TextMeshController CandiesText;
    public GameObject ScrollableContent;
    // Use this for initialization
    void Start () {
        LivesText.Text = UserDataHolder.GetLives().ToString();
        LivesText.Commit();
        CandiesText.Text = UserDataHolder.GetCoins().ToString();
        CandiesText.Commit();
    }

    void RefreshAnchors() {
        // Unity keeps the world position on unparenting. The window then takes the camera's x and
        // y, with z set to 0.
        transform.parent = null;
        var anchors = GetComponentsInChildren<tk2dCameraAnchor>();
        var camera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        transform.localPosition = camera.transform.localPosition;
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
        foreach (tk2dCameraAnchor anchor in anchors) {
            // Each anchor is pointed at the camera found by the MainCamera tag.
            anchor.AnchorCamera = camera;
        }
    }

    void OnEnable() {
        GameObject go = GameObject.Find("Anchor (UpperCenter)");
        if (go!=null){
            transform.parent = go.transform;
        }
        CloseButton.OnClickUIItem += OnCloseButtonPressed;
        RefreshAnchors();
    }

    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            OnWindowClose();
        }
    }

    void OnDisable() {
        CloseButton.OnClickUIItem -= OnCloseButtonPressed;
    }

    void OnCloseButtonPressed(tk2dUIItem obj) {
        OnWindowClose();
    }
}
