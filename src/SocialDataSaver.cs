/*
 * Keeps one cached SocialDataContainer loaded from PlayerPrefsSaver and exposes reads and writes
 * of its parts. ReadData must run first, since every other method except Clear dereferences the
 * cached container. Each save method changes the cached container and then writes the whole
 * container back.
 */
using System.Collections.Generic;
using System.Linq;

public class SocialDataSaver
{
    private SocialDataContainer _container;

    public SocialDataSaver()
    {
    }

    public void ReadData()
    {
        _container = PlayerPrefsSaver.ReadSocialDataContainer();
    }

    public void GetSocialData(out List<FriendProgress> fProgress, out List<SocialProfile> appFriends, out List<SocialProfile> invFriends)
    {
        // The arrays are copied into new lists, so a caller's edits reach the container only
        // through SaveSocialData.
        fProgress = new List<FriendProgress>(_container.FriendsProgress);
        appFriends = new List<SocialProfile>(_container.AppFriends);
        invFriends = new List<SocialProfile>(_container.InvitableFriends);
    }

    public void SaveSocialData(List<FriendProgress> fProgress, List<SocialProfile> appFriends, List<SocialProfile> invFriends)
    {
        _container.FriendsProgress = fProgress.ToArray();
        _container.AppFriends = appFriends.ToArray();
        _container.InvitableFriends = invFriends.ToArray();
        PlayerPrefsSaver.WriteSocialDataContainer(_container);
    }

    public void SaveFriendsScore(FriendsLevelScore score)
    {
        // Season and Level index the fixed grid directly, so both must be within its bounds. A
        // later score for the same cell replaces the earlier one.
        _container.FriendsScore[score.Season, score.Level] = score;
        PlayerPrefsSaver.WriteSocialDataContainer(_container);
    }

    public FriendsLevelScore[,] GetFriendsScore()
    {
        // Returns the cached grid itself. Edits to it are stored only when a later save writes the
        // container.
        return _container.FriendsScore;
    }

    public SocialProfile GetUserProfile()
    {
        if (_container.UserProfile == null )
        {
            return null;
        }
        // A profile with an empty Uid is treated as absent.
        if (string.IsNullOrEmpty(_container.UserProfile.Uid))
        {
            return null;
        }
        return _container.UserProfile;
    }

    public void SaveUserProfile(SocialProfile profile)
    {
        _container.UserProfile = profile;
        PlayerPrefsSaver.WriteSocialDataContainer(_container);
    }

    public void Clear()
    {
        // Only the stored copy is cleared. The cached container is left unchanged, so a later save
        // writes its data back.
        PlayerPrefsSaver.ClearSocialDataContainer();
    }
}
