/*
 * Covers the Player's first screens and the refusals on each path: the version retry at start, the
 * consent panels, phone login with its SMS countdown, and WeChat sign-in that binds a phone. Can
 * reads a Selectable's interactable flag. OnHome holds once a logged-in user with an invite code
 * is shown and no slide runs. Restart rebuilds the scene and singletons but carries the prefs
 * over, so a stored ident can be tested. Down points at loopback port 1, where no server listens,
 * so requests fail.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartLoginTests : GameTest
{
    const string Down = "http://127.0.0.1:1";
    static bool Can(string path) => Find<Selectable>(path).interactable;
    static bool OnHome() => UserData.Instance.logged && !string.IsNullOrEmpty(UserData.Instance.userInviteCode) && !IsMoving();

    // A second start of the Player: the prefs kept, the scene and statics new.
    static void Restart()
    {
        // The prefs pass through a temporary file across Engine.Reset, so an ident saved by an
        // earlier login survives. Afterwards the file setting is cleared and the file deleted, so
        // later Starts begin with no prefs.
        var file = Path.GetTempFileName();
        Engine.PrefsFile = file;
        PlayerPrefs.SetInt("protocol_agreed", 1);
        Engine.Reset();
        Engine.PrefsFile = null;
        File.Delete(file);
        // These singletons are cleared by reflection so they are built anew, as on a fresh launch.
        foreach (var t in new[] { typeof(UserData), typeof(Ads), typeof(Network) })
            t.GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        MainScene.Build();
    }

    [Fact]
    public void StartRetriesVersionUntilServerUpAndBackQuits()
    {
        Start(serverUrl: Down);
        Assert.Equal("YOUR_TRACKING_APP_ID", Tracking.Instance.appId);
        Assert.Contains("MainMenu/buttonPhoneLogin/Text: 手机号登录", Screen);
        Assert.DoesNotContain("ProtocolAndPrivate", Screen);
        // With the server down, a second of retries gets no version answer, and isShowAd stays
        // false.
        Run(1);
        Assert.False(MainSceneController.Instance.isShowAd);
        // Pointing the client at the live server lets a later retry succeed without a restart.
        Network.serverUrl = Url;
        RunUntil(() => MainSceneController.Instance.isShowAd);
        // The start path takes at least three seconds of game time.
        Assert.True(Time.time >= 3);
        // Escape on the main menu warns first and quits only on a second press.
        Engine.Press(KeyCode.Escape);
        Run(0.1f);
        Assert.Contains("再次按下返回键可退出应用", Screen);
        Assert.False(Engine.QuitRequested);
        Engine.Press(KeyCode.Escape);
        Run(0.1f);
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void ConsentTabsDetailAndAgree()
    {
        Start(agreed: false);
        Assert.Contains("panelTotal/summary", Screen);
        Tap("panelTotal/buttonViewDetail");
        Assert.Contains("panelDetail/contentPrivate", Screen);
        Assert.DoesNotContain("contentProtocol", Screen);
        // The selected tab's button is not interactable and has the focus colour; switching tabs
        // swaps both.
        Assert.False(Can("panelDetail/buttonPrivate"));
        var priv = Find<Text>("panelDetail/buttonPrivate");
        var prot = Find<Text>("panelDetail/buttonProtocol");
        var focus = priv.color;
        Tap("panelDetail/buttonProtocol");
        Assert.Contains("panelDetail/contentProtocol", Screen);
        Assert.DoesNotContain("contentPrivate", Screen);
        Assert.False(Can("panelDetail/buttonProtocol"));
        Assert.Equal(focus, prot.color);
        Assert.NotEqual(focus, priv.color);
        Tap("panelDetail/buttonPrivate");
        Assert.Contains("contentPrivate", Screen);
        Tap("panelDetail/buttonClose");
        Assert.Contains("panelTotal/summary", Screen);
        Assert.DoesNotContain("panelDetail", Screen);
        // Viewing and closing the detail does not count as agreement; only the agree button sets
        // protocol_agreed to 1.
        Assert.Equal(0, PlayerPrefs.GetInt("protocol_agreed"));
        Tap("panelTotal/buttonAgreementTotal");
        Assert.DoesNotContain("ProtocolAndPrivate", Screen);
        Assert.Equal(1, PlayerPrefs.GetInt("protocol_agreed"));
        Tap("MainMenu/buttonPhoneLogin");
        RunUntil(() => Shows("Login/title: 登录"));
    }

    [Fact]
    public void ConsentRefuseThenAgreeOrQuit()
    {
        Start(agreed: false);
        // Disagreeing replaces the summary with a confirm panel, and agreeing there returns to the
        // summary. Disagreeing on both panels requests quit, and consent stays at 0.
        Tap("panelTotal/buttonDisagreementTotal");
        Assert.Contains("panelDialog/message", Screen);
        Assert.DoesNotContain("panelTotal", Screen);
        Tap("panelDialog/buttonAgreementDialog");
        Assert.Contains("panelTotal/summary", Screen);
        Assert.DoesNotContain("panelDialog", Screen);
        Tap("panelTotal/buttonDisagreementTotal");
        Tap("panelDialog/buttonDisagreementDialog");
        Assert.True(Engine.QuitRequested);
        Assert.Equal(0, PlayerPrefs.GetInt("protocol_agreed"));
    }

    [Fact]
    public void PhoneLoginOpensHomeAndStoredIdentGoesStraightHome()
    {
        Start();
        var mobile = Login();
        var user = UserOf(mobile);
        Assert.True(OnHome());
        // Both tracking events, register and login, carry the user's id as a string.
        Assert.Equal(user.Id, UserData.Instance.userId);
        Assert.Equal(user.Ident, PlayerPrefs.GetString("user_ident"));
        Assert.Equal("" + user.Id, Tracking.Instance.registered);
        Assert.Equal("" + user.Id, Tracking.Instance.loggedIn);
        // After Restart the stored ident leads straight to Home, with no Login page.
        Restart();
        RunUntil(OnHome);
        Assert.Equal(user.InviteCode, UserData.Instance.userInviteCode);
        Assert.Contains("Home/title: 首页", Screen);
        Assert.DoesNotContain("Canvas/Login/", Screen);
    }

    [Fact]
    public void LoginPageChecksAndRefusals()
    {
        Start();
        Tap("MainMenu/buttonPhoneLogin");
        RunUntil(() => Shows("获取验证码") && !IsMoving());
        Assert.Contains("Login/title: 登录", Screen);
        // The ten-digit number is rejected on the client before any request is sent.
        Engine.Type("Login/inputPhone", "1281234567");
        Tap("Login/verifyCodeButton");
        Assert.Contains("请输入正确的手机号", Screen);
        var mobile = NewMobile();
        SendCode(mobile);
        Assert.Contains("发送验证码请求成功", Screen);
        Assert.False(Can("Login/verifyCodeButton"));
        // After 1.1s the 60-second countdown reads 59.
        Run(1.1f);
        Assert.Contains("verifyCodeButton/Text: 59秒", Screen);
        // Login stays disabled for a five-digit code and turns on at six digits, but 000000 is not
        // the sent code, so the server refuses it.
        Engine.Type("Login/inputCode", "12345");
        Assert.False(Can("Login/loginButton"));
        Engine.Type("Login/inputCode", "000000");
        Assert.True(Can("Login/loginButton"));
        Tap("Login/loginButton");
        RunUntil(() => Shows("手机号登陆失败,请重试"));
        Assert.False(UserData.Instance.logged);
        // The code button comes back only when the countdown ends, after 60 seconds of game time.
        RunUntil(() => Can("Login/verifyCodeButton"));
        Assert.True(Time.time > 60);
        Assert.Contains("verifyCodeButton/Text: 获取验证码", Screen);
        // With the server down, the button is disabled while the request is pending and is enabled
        // again once it fails.
        Network.serverUrl = Down;
        Tap("Login/verifyCodeButton");
        Assert.False(Can("Login/verifyCodeButton"));
        RunUntil(() => Shows("发送验证码请求失败,请重试"));
        Assert.True(Can("Login/verifyCodeButton"));
        Tap("Login/backButton");
        RunUntil(() => !IsMoving());
        Assert.DoesNotContain("Canvas/Login/", Screen);
        Assert.Contains("MainMenu/buttonPhoneLogin", Screen);
    }

    [Fact]
    public void WechatSignInBindsPhoneThenSignsInDirectly()
    {
        // A token no user holds yet sends WeChat sign-in to the bind-phone page, which uses the
        // existMobile interface.
        var token = WeChat.WXApi.Token = "wx" + NewMobile();
        Start();
        Tap("MainMenu/buttonWechatLogin");
        RunUntil(() => Shows("绑定手机号") && !IsMoving());
        Assert.Equal(token, UserData.Instance.userWXToken);
        Assert.Equal("/api/user/existMobile", Find<LoginViewController>("Login").Interface);
        var mobile = NewMobile();
        Engine.Type("Login/inputCode", SendCode(mobile));
        Tap("Login/loginButton");
        RunUntil(OnHome);
        var user = UserOf(mobile);
        Assert.Equal(token, user.WechatToken);
        Assert.Equal("" + user.Id, Tracking.Instance.registered);
        // On a second start the bound token signs in directly to the same user, with no bind page.
        Start();
        Tap("MainMenu/buttonWechatLogin");
        RunUntil(OnHome);
        Assert.Equal(user.Id, UserData.Instance.userId);
        Assert.DoesNotContain("绑定手机号", Screen);
        WeChat.WXApi.Token = "wx" + NewMobile();   // leave no bound token to later tests
    }

    [Fact]
    public void WechatBindRefusals()
    {
        Start();
        var bound = Login();
        // The first user now holds a different token, so their mobile is refused for this token
        // when the code is requested, and the button stays usable.
        lock (server.Gate) UserOf(bound).WechatToken = "wxOther" + bound;
        WeChat.WXApi.Token = "wx" + NewMobile();
        Start();
        Tap("MainMenu/buttonWechatLogin");
        RunUntil(() => Shows("绑定手机号") && !IsMoving());
        Engine.Type("Login/inputPhone", bound);
        Tap("Login/verifyCodeButton");
        RunUntil(() => Shows("该手机号已绑定其他微信"));
        Assert.True(Can("Login/verifyCodeButton"));
        var mobile = NewMobile();
        SendCode(mobile);
        // A new mobile with the wrong code 000000 fails, and no user is created on the server.
        Engine.Type("Login/inputCode", "000000");
        Tap("Login/loginButton");
        RunUntil(() => Shows("微信登陆失败,请重试"));
        Assert.False(UserData.Instance.logged);
        lock (server.Gate) Assert.DoesNotContain(server.Users, u => u.Mobile == mobile);
    }
}
