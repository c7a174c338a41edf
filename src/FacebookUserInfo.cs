/// <summary>
/// Plain data holder for an invitable friend's token, id, name and avatar URL.
/// </summary>
public class FacebookUserInfo
{
    public string InviteToken;
    public string Id;
    public string Name;
    public string AvatarUrl;
}
