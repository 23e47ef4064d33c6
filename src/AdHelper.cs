using System;
using UnityEngine;
using UnityEngine.Advertisements;
/// <summary>
/// Counts played sessions toward a rewarded ad, sets up Unity Ads and pays out when an ad is
/// watched to the end. Init loads the saved counter before it tries to initialize the ad service.
/// Each ReportSessionStarted call adds one, capped at 3, and saves the count, and IsSessionReady is
/// true only at exactly 3. ShowAd sends its result to OnAdShowEnds, which on a finished view calls
/// GiveReward and then opens the reward window. GiveReward pays the reward, resets the counter to
/// 0, saves it and raises OnRewardToken.
/// </summary>
public static class AdHelper
{
    /// <summary>
    /// Saved session count, kept in 0..3 by ReportSessionStarted and reset to 0 by GiveReward.
    /// </summary>
    private static int _adSessions = 0;

    public static event Action OnRewardToken;
    public static void Init()
    {
        _adSessions = PlayerPrefsSaver.ReadAdData();
        TryInitAfterStart();

    }
    public static void TryInitAfterStart()
    {
        bool adInitialized = false;
        // Initialization is tried only with network access, only when Unity Ads is not yet
        // initialized, and only on Android or iOS; other platforms fall through and nothing is
        // done.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (!Advertisement.isInitialized)
            {
                if (Advertisement.isSupported)
                {
                    Advertisement.allowPrecache = true;
                    if (Application.platform == RuntimePlatform.Android)
                    {
                        Advertisement.Initialize("ANDROID_GAME_ID", adInitialized);
                    }
                    else if (Application.platform == RuntimePlatform.IPhonePlayer)
                    {
                        Advertisement.Initialize("IOS_GAME_ID", adInitialized);
                    }

                }
                else
                {
                    Debug.LogWarning("Unity ad not supported!");
                }
            }
            else
            {
                Debug.Log("init already start");
            }
        }
        else
        {
            Debug.Log("no internet - no init");
        }

    }
    public static void ReportSessionStarted()
    {
        // Example: with the count already at 3, another call leaves it at 3 but still writes it to
        // storage.
        if (_adSessions < 3)
        {
            _adSessions++;
        }
        PlayerPrefsSaver.WriteAdData(_adSessions);
    }
    public static bool IsSessionReady()
    {
        if (_adSessions == 3)
            return true;
        else
            return false;
    }

    public static void OnAdShowEnds(ShowResult result)
    {
        // Only a finished view pays out; skipped or failed results fall through the switch with no
        // effect.
        switch (result)
        {
            case ShowResult.Finished:


                GiveReward();

                RewardWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Reward) as RewardWindow;
                window.Init(WheelRewards.Coins, 30);




                break;


        }
    }
    public static void ShowAd()
    {
        ShowOptions opt = new ShowOptions();
        opt.pause = true;
        opt.resultCallback = OnAdShowEnds;

        Advertisement.Show(null, opt);
    }
    public static void GiveReward()
    {
        UserDataHolder.GiveAdReward();
        _adSessions = 0;
        PlayerPrefsSaver.WriteAdData(_adSessions);

        if (OnRewardToken != null)
        {
            OnRewardToken();
        }
    }
}
