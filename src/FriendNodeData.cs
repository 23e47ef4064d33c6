/// <summary>
/// Plain data for one friend slot: display name, picture URL, level and social profile.
/// </summary>
public class FriendNodeData {
    public string Name;
    public string PictureUrl;
    public int Level;
    public SocialProfile profile;
}
