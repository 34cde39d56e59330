/*
 * Runs the first screen's open logic. Until the "protocol_agreed" pref is 1, opening it registers
 * OnProtocolAgreed with the consent panel and shows that panel instead of going on. Once consent
 * is stored, either at open or through the callback, a stored "user_ident" marks the user as
 * logged in and asks for Home. The two buttons start phone login through the Login view or WeChat
 * authorization, and each has a short cooldown.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The first screen: phone or WeChat login. Its first open shows the consent screen until the
/// user agrees; a stored user ident goes straight to Home.
/// </summary>
public class MainMenuViewController : BaseViewController
{
    public Button buttonPhoneLogin;
    public Button buttonWechatLogin;
    public ProtocolAndPrivate protocolAndPrivate;

    void Awake()
    {
        buttonPhoneLogin.onClick.AddListener(OnButtonPhoneLoginClicked);
        buttonWechatLogin.onClick.AddListener(OnButtonWechatLoginClicked);
    }

    public override void OnOpen()
    {
        base.OnOpen();
        // An unset key reads as 0, so a first run always reaches the consent panel.
        if (PlayerPrefs.GetInt("protocol_agreed") != 1)
        {
            protocolAndPrivate.OnAgreement(OnProtocolAgreed, null);
            protocolAndPrivate.Show(0, true);
            return;
        }
        OpenHomeIfLogged();
    }

    private void OnProtocolAgreed()
    {
        PlayerPrefs.SetInt("protocol_agreed", 1);
        OpenHomeIfLogged();
    }

    private void OpenHomeIfLogged()
    {
        // The ident is the one stored by NetInterface's SaveLogin after a successful login.
        // Without it the screen stays open for a manual login.
        string ident = PlayerPrefs.GetString("user_ident");
        if (!string.IsNullOrEmpty(ident))
        {
            UserData.Instance.userIdent = ident;
            UserData.Instance.logged = true;
            SendMsg(Constants.EVENT_OPEN_VIEW, MainSceneController.ViewEnum.Home);
        }
    }

    private void OnButtonPhoneLoginClicked()
    {
        LoginViewController.loginType = "normal";
        // Clears Login's Interface before every phone login, so a value left by an earlier flow
        // does not carry over.
        MainSceneController.Instance.FindView(MainSceneController.ViewEnum.Login).GetComponent<LoginViewController>().Interface = "";
        SendMsg(Constants.EVENT_OPEN_VIEW, MainSceneController.ViewEnum.Login);
        ChickenUtils.SetButtonCooldown(this, buttonPhoneLogin, 0.15f);
    }

    private void OnButtonWechatLoginClicked()
    {
        Network.wxAuth();
        ChickenUtils.SetButtonCooldown(this, buttonWechatLogin, 0.15f);
    }

    public override void OnBackPressed(int Count)
    {
        // Count 1 warns and Count 2 quits; any other count is ignored.
        if (Count == 1)
        {
            toastManager.CreatToast("再次按下返回键可退出应用");
        }
        else if (Count == 2)
        {
            Application.Quit();
        }
    }
}
