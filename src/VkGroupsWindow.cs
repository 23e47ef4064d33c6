/*
 * Offers two VK groups. Each button joins its group or, if the player is already a member, opens
 * the group's page. Membership flags are static, so they outlive any one window; CheckIsMember
 * re-queries them on every enable, and the asynchronous answers redraw the labels through
 * UpdateButtonText. Buttons that need a VK session go through AuthBy, which locks the buttons,
 * shows the menu indicator and runs the join only after a successful login. A join reports back
 * through OnGroupEntered, which re-checks membership and shows an info window on success.
 */
using IntegrationData;
using IntegrationData.HttpUtils;
using JsonObject;
using UnityEngine;

public class VkGroupsWindow : BaseWindow
{
    public tk2dUIItem CloseButton;

    public tk2dUIItem MermaidButton;

    public tk2dUIItem VKButton;

    public TextMeshController VkGamesText;

    public TextMeshController VkMermaidText;

    private const string VK_GAMES = "http://vk.com/vkgames";

    private const string VK_GAMES_ID = "78616012";

    private const string VK_GAME_LINK = "http://vk.com/YOUR_VK_GROUP";

    private const string VK_MERMAID_ID = "YOUR_VK_GROUP_ID";

    /// <summary>
    /// Static, so shared by all instances and kept between openings. CheckIsMember resets both
    /// flags to false whenever no VK query can be made.
    /// </summary>
    private static bool isVkGamesMember;

    private static bool isVkMermaidMember;

    private MenuGUIController _menuGuiController;

    private void OnEnable()
    {
        _menuGuiController = FindObjectOfType<MenuGUIController>();
        CloseButton.OnClickUIItem += OnCloseButtonClick;
        VKButton.OnClickUIItem += OnVKButtonPressed;
        MermaidButton.OnClickUIItem += OnMermaidButtonPressed;
        // Queried on each enable; the results arrive later through the two member callbacks.
        CheckIsMember();
    }

    public void Init()
    {
        // Draws the labels from the cached flags straight away, before fresh answers arrive.
        UpdateButtonText();
    }

    private void OnDisable()
    {
        CloseButton.OnClickUIItem -= OnCloseButtonClick;
        VKButton.OnClickUIItem -= OnVKButtonPressed;
        MermaidButton.OnClickUIItem -= OnMermaidButtonPressed;
    }

    private void OnCloseButtonClick(tk2dUIItem obj)
    {
        OnWindowClose();
    }

    private void OnMermaidButtonPressed(tk2dUIItem obj)
    {
        var socType = AppController.GetInstance().SocialWorker.GetCurrentType();
        // With an active VK session the join runs directly. Otherwise it runs after login, and
        // only when the response Code is above zero.
        if (Integration.IsLogined() && socType == SocialNetworkType.VK)
        {
            JoinToVkGroup(VK_MERMAID_ID);
        }
        else
        {
            AuthBy(SocialNetworkType.VK, delegate { JoinToVkGroup(VK_MERMAID_ID); });
        }
    }

    private void OnVKButtonPressed(tk2dUIItem obj)
    {
        var socType = AppController.GetInstance().SocialWorker.GetCurrentType();
        if (Integration.IsLogined() && socType == SocialNetworkType.VK)
        {
            JoinToVkGroup(VK_GAMES_ID);
        }
        else
        {
            AuthBy(SocialNetworkType.VK, delegate { JoinToVkGroup(VK_GAMES_ID); });
        }
    }

    private void AuthBy(SocialNetworkType type, System.Action callback)
    {
        DisableAllButtons();
        AppController.GetInstance().SocialWorker.Login(type, delegate(LoginResponse response)
                                                                 {
                                                                     // OnLoginFinished runs first, so the buttons are
                                                                     // unlocked and the indicator is hidden before the
                                                                     // join request starts.
                                                                     OnLoginFinished(response);
                                                                     if (callback != null && response.Code > 0)
                                                                     {
                                                                         callback();
                                                                     }
                                                                 });
        _menuGuiController.Indicator.SetActive(true);
    }

    private void OnLoginFinished(LoginResponse response)
    {
        Debug.Log("ON Login Finished");
        _menuGuiController.Indicator.SetActive(false);
        EnableAllButtons();
        _menuGuiController.RefreshFacebookButton();
    }

    private void DisableAllButtons()
    {
        VKButton.GetComponent<BoxCollider>().enabled = false;
        CloseButton.GetComponent<BoxCollider>().enabled = false;
        MermaidButton.GetComponent<BoxCollider>().enabled = false;
    }

    private void EnableAllButtons()
    {
        VKButton.GetComponent<BoxCollider>().enabled = true;
        CloseButton.GetComponent<BoxCollider>().enabled = true;
        MermaidButton.GetComponent<BoxCollider>().enabled = true;
    }

    private void CheckIsMember()
    {
        // When not on VK, or when there is no adapter, both flags become false without a redraw
        // here.
        if (AppController.GetInstance().SocialWorker.GetCurrentType() == SocialNetworkType.VK)
        {
            var vkAdap = Integration.GetVkModileAdapter();
            if (vkAdap != null)
            {
                // Two independent requests. Each callback redraws both labels, so the order in
                // which the answers arrive does not matter.
                vkAdap.PerformIsMember(VK_GAMES_ID, OnVkGamesMemberFinished);
                vkAdap.PerformIsMember(VK_MERMAID_ID, OnVkMermaidMemberFinished);
            }
            else
            {
                isVkGamesMember = false;
                isVkMermaidMember = false;
            }
        }
        else
        {
            isVkGamesMember = false;
            isVkMermaidMember = false;
        }
    }

    private void OnVkGamesMemberFinished(HttpResponse res)
    {
        // Only a Success response changes the flag: "response" 1 means member, any other value
        // means not. Other response types keep the previous flag but still redraw.
        switch (res.Type)
        {
            case HttpResponseType.Success:
                var json = new JsonObject.JSON(res.www.text);
                if (json.ToInt("response") == 1)
                {
                    isVkGamesMember = true;
                }
                else
                {
                    isVkGamesMember = false;
                }
                break;
        }
        UpdateButtonText();
    }

    private void OnVkMermaidMemberFinished(HttpResponse res)
    {
        switch (res.Type)
        {
            case HttpResponseType.Success:
                var json = new JsonObject.JSON(res.www.text);
                if (json.ToInt("response") == 1)
                {
                    isVkMermaidMember = true;
                }
                else
                {
                    isVkMermaidMember = false;
                }
                break;
        }
        UpdateButtonText();
    }

    private void JoinToVkGroup(string groupId)
    {
        // A member is sent to the group's page and the method returns. A non-member, or an id not
        // listed, falls through to the join request. VK_GAMES_ID opens VK_GAMES, and VK_MERMAID_ID
        // opens VK_GAME_LINK.
        switch (groupId)
        {
            case VK_GAMES_ID:
                if (isVkGamesMember)
                {
                    Application.OpenURL(VK_GAMES);
                    return;
                }
                break;
            case VK_MERMAID_ID:
                if (isVkMermaidMember)
                {
                    Application.OpenURL(VK_GAME_LINK);
                    return;
                }
                break;
        }
        // The join is sent only while the current network is VK and an adapter exists; otherwise
        // the click does nothing.
        if (AppController.GetInstance().SocialWorker.GetCurrentType() == SocialNetworkType.VK)
        {
            var vkAdap = Integration.GetVkModileAdapter();
            if (vkAdap != null)
            {
                vkAdap.PerformJoinGroup(groupId, OnGroupEntered);
            }
        }
    }

    private void UpdateButtonText()
    {
        // Labels change only while _isActive is set. Answers arriving at other times still update
        // the static flags, and Init or the next answer redraws from them.
        if (_isActive)
        {
            if (isVkGamesMember)
            {
                VkGamesText.Text = "Перейти";
            }
            else
            {
                VkGamesText.Text = "Вступить";
            }
            if (isVkMermaidMember)
            {
                VkMermaidText.Text = "Перейти";
            }
            else
            {
                VkMermaidText.Text = "Вступить";
            }
            VkGamesText.Commit();
            VkMermaidText.Commit();
        }
    }

    private void OnGroupEntered(HttpResponse res)
    {
        // Membership is re-queried so the labels switch to "Перейти". The success message is shown
        // only when the request succeeded.
        CheckIsMember();
        if (res.Type == HttpResponseType.Success)
        {
            // The window returned by the controller is cast to InfoWindow to fill its title and
            // text.
            InfoWindow win = _windowsController.ShowWindow(WindowType.Info) as InfoWindow;
            win.Init("Информация", "Вы успешно вступили в группу");
        }
    }
}
