/*
 * Checks page sliding, the Escape key, the shared dialog, session loss and the static message
 * helpers of MainSceneController. Back presses Escape and then runs a tenth of a second, and
 * Toasts counts the toast manager's children. J builds the JSON reply, with a code and a message,
 * that the helpers parse.
 */
using System.Linq;
using ByteDance.Union;
using UnityEngine;
using Xunit;
using M = MainSceneController;
using V = MainSceneController.ViewEnum;

public class NavigationTests : GameTest
{
    static GameObject View(V v) => M.Instance.FindView(v);
    static void Back() { Engine.Press(KeyCode.Escape); Run(0.1f); }
    static int Toasts => M.Instance.toastManager.transform.childCount;
    static string J(int code, string msg) => "{\"code\":" + code + ",\"message\":\"" + msg + "\"}";

    [Fact]
    public void PageSlidesInAndEscapeClosesIt()
    {
        Start();
        var m = Login();
        RunUntil(() => Shows("系统公告"));
        Tap("systemNotice/buttonClose");
        Tap("Home/toggleGroup/Mine");
        var setting = View(V.Setting);
        Tap("contentMine/buttonSetting");
        // This second tap lands during the first slide and is dropped, so only Setting opens.
        Tap("contentMine/buttonRelations");
        // The banner is still shown while Setting slides and is hidden once the slide ends.
        Assert.True(setting.activeSelf && IsMoving() && BannerAd.Visible);
        RunUntil(() => !IsMoving());
        Assert.Equal(540f, setting.transform.position.x);
        Assert.False(BannerAd.Visible); // Home.OnHiden
        Assert.False(View(V.Relations).activeSelf); // dropped during the slide
        // Slots are changed on the server before going back, and 77 on screen shows that returning
        // to Home reloads the profile.
        lock (server.Gate) UserOf(m).Trench = 77;
        Back();
        RunUntil(() => !setting.activeSelf);
        Assert.Equal(1620f, setting.transform.position.x);
        RunUntil(() => Shows("textSlot: 77") && BannerAd.Visible); // Home.OnShown
        Assert.DoesNotContain("再次按下", Screen);
    }

    [Fact]
    public void EscapeOnHomeWarnsThenQuitsWithin2s()
    {
        Start();
        Login();
        RunUntil(() => Shows("公告已读"));
        Run(3.2f);
        Back();
        // The first Escape on Home only warns, with one toast.
        Assert.True(Shows("再次按下返回键可退出应用") && Toasts == 1);
        // After 2.1s the warning has lapsed, so the next Escape warns again instead of quitting;
        // an Escape right after that does quit.
        Run(2.1f);
        Back();
        Assert.True(Toasts == 2 && !Engine.QuitRequested);
        Back();
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void DialogAnswersYesOrNoAndHides()
    {
        Start();
        bool? got = null;
        var main = M.Instance;
        main.ShowDialog("确定吗", b => got = b);
        Assert.Equal("确定吗", Dialog);
        Tap("dialog/buttonDialogNo"); // still popping in
        // The early tap was ignored, so the callback has not run yet.
        Assert.Null(got);
        Answer(false);
        // Answering hides the dialog at once, while its background stays up a little longer and is
        // gone within 0.5s.
        Assert.True(got == false && !main.dialog.activeSelf && main.dialogBg.activeSelf);
        Run(0.5f);
        Assert.False(main.dialogBg.activeSelf);
        main.ShowDialog("再问", b => got = b);
        Answer(true);
        Assert.True(got == true && !main.dialog.activeSelf);
    }

    [Fact]
    public void UnknownIdentClosesPagesAndForgetsIt()
    {
        Start();
        Login();
        // checkLogin returns true both for a non-200 reply and for text that is not JSON. Each
        // call adds a 获取信息失败 line, and neither one logs the user out.
        Assert.True(M.Instance.checkLogin(J(500, "x")) && M.Instance.checkLogin("oops"));
        Assert.Equal(2, Screen.Split('\n').Count(l => l.EndsWith("获取信息失败")));
        Assert.True(View(V.Home).activeSelf && PlayerPrefs.HasKey("user_ident"));
        Tap("Home/toggleGroup/Mine");
        Tap("contentMine/buttonSetting");
        RunUntil(() => !IsMoving());
        // With the session dropped on the server, the request made on return to Home fails as
        // expired. That closes the pages, removes the stored ident and shows the main menu.
        lock (server.Gate) server.Sessions.Remove(UserData.Instance.userIdent);
        Back();
        RunUntil(() => Shows("session过期,请重新登录") && !View(V.Home).activeSelf);
        Assert.False(View(V.Login).activeSelf || View(V.Setting).activeSelf || PlayerPrefs.HasKey("user_ident"));
        Assert.True(View(V.MainMenu).activeSelf);
    }

    [Fact]
    public void MessageHelpersActOnlyOnTheirCode()
    {
        Start();
        // Each call in this group has a code its helper ignores. The success helpers act only on
        // 200, showErrorToast needs a non-200 code and a non-empty message, and showErrorAd needs
        // a non-200 code.
        M.showSucToast(J(400, "甲"));
        M.showErrorToast(J(200, "乙"));
        M.showErrorToast(J(400, ""));
        M.showErrorAd(J(200, "丙"));
        M.showSucAd(J(400, "丁"));
        Assert.True(Toasts == 0 && Engine.Find("Dialog/dialog") == null);
        M.showSucToast(J(200, "成功了"));
        M.showErrorToast(J(400, "失败了"));
        Assert.True(Shows("成功了") && Shows("失败了"));
        M.showErrorAd(J(-1, "出错了"));
        Assert.Equal("出错了", Dialog);
        Answer(true);
        // showSucAd colours the amount that getGreenString finds; when none is found the message
        // is shown unchanged.
        M.showSucAd(J(200, "恭喜获得25g饲料"));
        Assert.Equal("恭喜获得<color=#FC6E00>25g</color>饲料", Dialog);
        Answer(true);
        M.showSucAd(J(200, "操作成功"));
        Assert.Equal("操作成功", Dialog);
        Assert.Null(M.getGreenString(""));
        // A number followed by g or 枚 is kept with its unit. Counts in 次 or 个 and a zero give an
        // empty string, and an empty message gives null.
        Assert.Equal(new[] { "12.5g", "", "", "", "3枚" },
            new[] { "获得12.5g", "共5次", "第1关获得3个", "获得0个", "送3枚蛋" }.Select(M.getGreenString));
    }
}
