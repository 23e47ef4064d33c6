/// <summary>
/// Names the social network that Integration.Login should use.
/// </summary>
public class LoginOptions
{
    public SocialNetworkType SocialNetwork;
}
