/// <summary>
/// Single shared instance, created on first access to Instance, that holds the current user's
/// session ident, ids, WeChat token, login flag and cached server JSON.
/// </summary>
public class UserData
{
    private static UserData instance;
    public static UserData Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new UserData();
            }
            return instance;
        }
    }

    public string userIdent;
    public long userId;
    public string userWXToken;
    public string userInviteCode;
    public bool logged;
    public int bubbleNumber;
    public JSONObject userInfoObject;
    public JSONObject userTaskListObject;
    public JSONObject userTaskSignListObject;
}
