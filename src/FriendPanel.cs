/*
 * Shows four friend slots as a sliding window over the friends' progress data, which is padded
 * with empty entries to at least four. The left and right buttons move the window one entry at a
 * time. A coroutine requests a random friend's avatar every 3 seconds, and OnAvatarLoaded shows a
 * loaded avatar only if it matches the last request. Every loaded avatar is also passed to the
 * four slots. Handlers are added in OnEnable and removed in OnDisable, which also stops the
 * coroutine so that RefreshPanel can start it again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class FriendPanel : MonoBehaviour
{
    public tk2dUIItem ButtonLeft;
    public tk2dSprite ButtonLeftGraphics;

    public tk2dUIItem ButtonRight;
    public tk2dSprite ButtonRightGraphics;

    public GameObject DefaultAvatar;

    public Color DisabledColor;

    public FriendNode[] Nodes;

    public tk2dUIItem RandomFriendButton;
    public Renderer RandomPersonAvatar;

    /// <summary>
    /// Rebuilt by RefreshPanel, after which it holds at least four entries; it stays null until the
    /// first RefreshPanel call.
    /// </summary>
    private List<FriendNodeData> _currentData;

    /// <summary>
    /// Keeps RefreshPanel from starting a second rotation coroutine; OnDisable clears it after
    /// stopping all coroutines.
    /// </summary>
    private bool _isRandomAvatarLoadingStarted;
    /// <summary>
    /// Uid of the last requested random avatar; loaded avatars with any other id are not shown in
    /// the random slot.
    /// </summary>
    private string _uid;

    /// <summary>
    /// Index of the first entry shown, kept between 0 and Count minus 4.
    /// </summary>
    private int _viewIndex;

    private void Start()
    {
        // OnEnable runs before Start, so on the first enable _currentData is still null and the
        // panel is first filled here.
        RefreshPanel();
    }

    private void LoadNodes()
    {
        // With 6 entries, the right button stays enabled while _viewIndex is at most 1, so the
        // last window shows entries 2 to 5.
        if (_viewIndex + 4 < _currentData.Count)
            ButtonRightGraphics.color = Color.white;
        else
            ButtonRightGraphics.color = DisabledColor;

        if (_viewIndex > 0)
            ButtonLeftGraphics.color = Color.white;
        else
            ButtonLeftGraphics.color = DisabledColor;

        // Needs at least four Nodes; padding in RefreshPanel keeps every index below Count.
        for (int i = 0; i < 4; i++)
        {
            int index = i + _viewIndex;
            Nodes[i].Load(_currentData[index]);
        }
    }

    private void RefreshNodeCoins()
    {
        for (int i = 0; i < 4; i++)
            Nodes[i].RefreshCoin();
    }

    private void OnEnable()
    {
        ButtonRight.OnClickUIItem += OnButtonRightPressed;
        ButtonLeft.OnClickUIItem += OnButtonLeftPressed;

        foreach(var node in Nodes)
            node.Button.OnClickUIItem += OnFriendButtonPressed;

        AppController.GetInstance().OnApplicationUnpause += RefreshNodeCoins;

        AppController.GetInstance().AvatarLoader.OnAvatarLoaded += OnAvatarLoaded;
        RandomFriendButton.OnClickUIItem += OnRandomFriendButtonPressed;

        // A panel shown again restarts the avatar rotation that hiding it stopped.
        if (_currentData != null)
            RefreshPanel();
    }

    private void OnDisable()
    {
        ButtonRight.OnClickUIItem -= OnButtonRightPressed;
        ButtonLeft.OnClickUIItem -= OnButtonLeftPressed;

        foreach (var node in Nodes)
            node.Button.OnClickUIItem -= OnFriendButtonPressed;

        AppController.GetInstance().OnApplicationUnpause -= RefreshNodeCoins;

        AppController.GetInstance().AvatarLoader.OnAvatarLoaded -= OnAvatarLoaded;
        RandomFriendButton.OnClickUIItem -= OnRandomFriendButtonPressed;
        // Ends the avatar rotation; clearing the flag lets the next RefreshPanel restart it.
        StopAllCoroutines();
        _isRandomAvatarLoadingStarted = false;
    }

    private void OnFriendButtonPressed(tk2dUIItem obj)
    {
        EmptyAvatarAction();
    }

    private void OnButtonRightPressed(tk2dUIItem obj)
    {
        ListRight();
    }

    private void OnButtonLeftPressed(tk2dUIItem obj)
    {
        ListLeft();
    }

    private void ListRight()
    {
        if (_viewIndex + 4 < _currentData.Count)
        {
            _viewIndex++;
            LoadNodes();
        }
    }

    private void ListLeft()
    {
        if (_viewIndex > 0)
        {
            _viewIndex--;
            LoadNodes();
        }
    }

    private IEnumerator ChangeRandomAvatar()
    {
        while (true)
        {
            SocialProfile profile = AppController.GetInstance().SocialWorker.GetRandomizedFriend();
            // When there is no friend to pick, the default avatar replaces the random one.
            if (profile != null)
            {
                AppController.GetInstance().AvatarLoader.LoadAvatar(profile.PictureUrl, profile.Uid, false);
                _uid = profile.Uid;
            }
            else
            {
                RandomPersonAvatar.enabled = false;
                DefaultAvatar.SetActive(true);
            }

            yield return new WaitForSeconds(3);
        }
    }

    private void OnAvatarLoaded(LoadedAvatarData data)
    {
        // A null texture leaves the random slot unchanged, but the data is still passed to the
        // slots.
        if (_uid == data.Id && data.Texture != null)
        {
            RandomPersonAvatar.enabled = true;
            RandomPersonAvatar.material.mainTexture = data.Texture;
            DefaultAvatar.SetActive(false);
        }
        for (int i = 0; i < 4; i++)
            Nodes[i].OnAvatarLoaded(data);
    }

    private void EmptyAvatarAction()
    {
        // With no internet an info window opens; otherwise a login starts only if the user is not
        // logged in yet.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            InfoWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Info) as InfoWindow;
            window.Init(LangElement.NoInternetHeader, LangElement.NoInternetMessage);
        }
        else
        {
            SocialWorker social = AppController.GetInstance().SocialWorker;
            if (!social.IsLogined())
                social.LoginAnyPlace();

        }
    }

    private void OnRandomFriendButtonPressed(tk2dUIItem obj)
    {
        EmptyAvatarAction();
    }

    public void RefreshPanel()
    {
        _currentData = new List<FriendNodeData>();
        List<FriendProgress> progresses = AppController.GetInstance().SocialWorker.GetFriendsProgress();
        foreach(var progress in progresses)
        {
            FriendNodeData data = new FriendNodeData();
            data.Name = progress.profile.Name;
            data.PictureUrl = progress.profile.PictureUrl;
            data.profile = progress.profile;
            data.Level = progress.Level;
            _currentData.Add(data);
        }

        // With one friend, three empty entries are added so that LoadNodes can fill all four
        // slots.
        if (_currentData.Count < 4)
        {
            int length = 4 - _currentData.Count;
            for (int index = 0; index < length; index++)
            {
                FriendNodeData data = new FriendNodeData();
                _currentData.Add(data);
            }
        }

        if (!_isRandomAvatarLoadingStarted)
        {
            StartCoroutine(ChangeRandomAvatar());
            _isRandomAvatarLoadingStarted = true;
        }

        LoadNodes();
    }
}
