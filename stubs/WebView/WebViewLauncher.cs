// Stand-in for the Android web-view plug-in com.brileren.customwebview.WebViewLauncher: it loads the page over
// HTTP through the host table and follows its redirects; where they reach the redirect address (or, without
// one, an address no stand-in serves) it answers the "WebView" object as the plug-in does.
using System;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

public class WebViewLauncher
{
    static readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { Timeout = TimeSpan.FromSeconds(15) };

    public void SetMargins(int left, int top, int right, int bottom) { }
    public void SetVisibility(bool visible) { }
    public void LoadURL(string url) { }
    public void ClearCookies() { Answer("ResetCookiesCallback", ""); }
    public void StartWebView(string url) { Navigate(url, null); }
    public void StartWebViewhRedirectUrl(string url, string redirectUrl) { Navigate(url, redirectUrl); }

    static void Navigate(string url, string redirectUrl)
    {
        Task.Run(async () =>
        {
            try
            {
                for (int hops = 0; hops < 10; hops++)
                {
                    if (redirectUrl != null && url.StartsWith(redirectUrl)) { Answer("RedirectCallback", url); return; }
                    if (redirectUrl == null && WWW.Resolve(url) == url) { Answer("GetTokenCallback", url); return; }
                    HttpResponseMessage response = await client.GetAsync(WWW.Resolve(url));
                    if (response.Headers.Location == null)
                    {
                        if (!response.IsSuccessStatusCode) Answer("ErrorCallback", (int)response.StatusCode + " " + response.ReasonPhrase);
                        return;
                    }
                    url = new Uri(new Uri(url), response.Headers.Location).ToString();
                }
                Answer("ErrorCallback", "too many redirects");
            }
            catch (Exception ex) { Answer("ErrorCallback", ex.Message); }
        });
    }

    static void Answer(string method, string value)
    {
        Engine.Post(() => { GameObject target = GameObject.Find("WebView"); if (target) target.SendMessage(method, value); });
    }
}
