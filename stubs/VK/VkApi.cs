// Stand-in for the VK Unity plug-in (VkApi): login asks the social web stand-in for this device's account token,
// and Call sends its method to that server's VK REST paths.
using System;
using UnityEngine;

namespace com.playGenesis.VkUnityPlugin
{
    public class ErrorInfo
    {
        public int error_code;
        public string error_msg;
    }

    public class VkToken
    {
        public string access_token;
    }

    public class VkApi
    {
        const string METHOD = "https://api.vk.com/method/";
        const string LOGIN = "https://api.vk.com/standin/login";

        static readonly VkApi instance = new VkApi();
        public static VkApi VkApiInstance { get { return instance; } }
        public static VkToken currentToken { get; private set; } = new VkToken();

        public event Action LoggedIn;
        public event Action LoggedOut;
        public event EventHandler<ErrorInfo> AccessDenied;

        public void Login()
        {
            new WWW(LOGIN).Then(www =>
            {
                string token = string.IsNullOrEmpty(www.error) ? new JsonObject.JSON(www.text).ToString("access_token") : null;
                if (string.IsNullOrEmpty(token))
                {
                    AccessDenied?.Invoke(this, new ErrorInfo { error_code = 5, error_msg = www.error ?? www.text });
                    return;
                }
                currentToken = new VkToken { access_token = token };
                LoggedIn?.Invoke();
            });
        }

        public void Logout()
        {
            currentToken = new VkToken();
            Engine.Post(() => LoggedOut?.Invoke());
        }

        public void Call(string urlWithMethodAndParams, Action<object, object[]> callback, object[] customArgs)
        {
            new WWW(METHOD + urlWithMethodAndParams).Then(www => callback?.Invoke(www.text, customArgs));
        }
    }
}
