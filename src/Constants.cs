/// <summary>
/// Holds string constants: five three-letter EVENT_ codes and two longer INTER_ values, all
/// compile-time const, so they can serve as switch case labels.
/// </summary>
public class Constants {
	public const string EVENT_PHONE_LOGIN = "epl";
	public const string EVENT_WECHAT_LOGIN = "ewl";
	public const string EVENT_OPEN_VIEW = "eov";
	public const string EVENT_CLOSE_VIEW = "ecv";
	public const string EVENT_LOG_OUT = "elo";

    public const string INTER_ONE_BUTTON_PLAY_DIRECT = "doubletaskvideo";
    public const string INTER_TWO_BUTTON_PLAY_SIGLE_OR_DOUBLE = "doubletask";
}
