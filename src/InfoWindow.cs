/*
 * Message box: Init sets the header and body text, either directly or through LangManager lookups,
 * and the close button closes it.
 */
using UnityEngine;

public class InfoWindow : BaseWindow {
    public tk2dUIItem CloseButton;
    public TextMeshController Header;
    public TextMeshController Message;

    public void Init(LangElement header, LangElement message) {
        // Resolves both keys and passes the resulting strings to the string overload.
        Init(LangManager.GetText(header), LangManager.GetText(message));
    }

    public void Init(string header, string message) {
        Header.Text = header;
        Header.Commit();
        Message.Text = message;
        Message.Commit();
    }

    void OnEnable() {
        CloseButton.OnClickUIItem += OnCloseButtonPressed;
    }

    void OnDisable() {
        CloseButton.OnClickUIItem -= OnCloseButtonPressed;
    }

    void OnCloseButtonPressed(tk2dUIItem obj) {
        OnWindowClose();
    }
}
