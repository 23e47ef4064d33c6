/*
 * Info window that sets its message label to the localized auth-success text.
 */
using UnityEngine;

public class AuthSucessWindow : BaseInfoWindow
{
	public TextMeshController Message;

    public AuthSucessWindow()
	{
	}
	public void Init (bool fistTimeLogin)
	{
		Message.Text = LangManager.GetText (LangElement.AuthSuccessMessage);
		Message.Commit ();
	}
}
