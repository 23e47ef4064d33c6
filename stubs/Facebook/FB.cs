// Stand-in for the Facebook Unity SDK (FB, FBResult): login goes to the social web stand-in, which holds this
// device's account and hands back its token; feed posts and app requests go to that server's Graph paths.
using System;
using System.Collections.Generic;
using UnityEngine;

public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool isUnityShown);
public delegate void FacebookDelegate(FBResult result);

public class FBResult
{
    public FBResult(string text, string error) { Text = text ?? ""; Error = error; }
    public string Text { get; private set; }
    public string Error { get; private set; }
}

public static class FB
{
    const string GRAPH = "https://graph.facebook.com/v2.2";
    const string LOGIN = "https://graph.facebook.com/standin/login";

    public static bool IsInitialized { get; private set; }
    public static bool IsLoggedIn { get; private set; }
    public static string AccessToken { get; private set; } = "";

    /// <summary>
    /// In this stub, onHideUnity is never called, unlike the SDK, which calls it when its dialogs
    /// cover the game.
    /// </summary>
    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
    {
        IsInitialized = true;
        Engine.Post(() => onInitComplete());
    }

    /// <summary>
    /// The scope argument is ignored here, while the SDK asks the player for these permissions.
    /// </summary>
    public static void Login(string scope = "", FacebookDelegate callback = null)
    {
        new WWW(LOGIN).Then(www =>
        {
            string token = string.IsNullOrEmpty(www.error) ? new JsonObject.JSON(www.text).ToString("access_token") : null;
            IsLoggedIn = !string.IsNullOrEmpty(token);
            AccessToken = token ?? "";
            callback?.Invoke(new FBResult(www.text, www.error));
        });
    }

    public static void Logout()
    {
        IsLoggedIn = false;
        AccessToken = "";
    }

    /// <summary>
    /// The toId, action and properties arguments are ignored in this stub, while the SDK passes
    /// them to its feed dialog.
    /// </summary>
    public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "",
        string picture = "", string mediaSource = "", string actionName = "", string actionLink = "", string reference = "",
        Dictionary<string, string[]> properties = null, FacebookDelegate callback = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("access_token", AccessToken);
        form.AddField("link", link);
        form.AddField("name", linkName);
        form.AddField("caption", linkCaption);
        form.AddField("description", linkDescription);
        form.AddField("picture", picture);
        Send(GRAPH + "/me/feed", form, callback);
    }

    public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null,
        int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("access_token", AccessToken);
        form.AddField("message", message);
        form.AddField("to", string.Join(",", to ?? new string[0]));
        Send(GRAPH + "/me/apprequests", form, callback);
    }

    static void Send(string url, WWWForm form, FacebookDelegate callback)
    {
        new WWW(url, form).Then(www => callback?.Invoke(new FBResult(www.text, www.error)));
    }
}
