/*
 * Drives the Mine tab and the invite-code page by taps and typing, then checks the drawn screen
 * and the server-side user, which is read under the server's Gate lock. Mine logs in a fresh user
 * and waits for the slot label. Open and Close check that a page slides in to x 540 and leaves
 * again on Escape. InviteFromTask reaches the invite page through the Mission list. Several tests
 * change the server's user between taps to choose which refusal the client meets.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using V = MainSceneController.ViewEnum;

public class MineTests : GameTest
{
    /// <summary>
    /// This is the full dialog line as Screen prints it, colour tag included; both the pre-check
    /// and the refused exchange must show exactly this text.
    /// </summary>
    const string NoFodder = "textDialog: 饲料不足<color=#FC6E00>100g</color>，无法兑换蛋槽哦";
    static GameObject View(V v) => MainSceneController.Instance.FindView(v);
    static Button Commit => Find<Button>("InviteCode/buttonCommit");

    /// <summary>
    /// A textSlot label on screen shows the Mine content has been drawn from the loaded profile;
    /// the new mobile is returned so the server user can be looked up.
    /// </summary>
    static string Mine()
    {
        var m = Login();
        Tap("toggleGroup/Mine");
        RunUntil(() => Shows("textSlot: "));
        return m;
    }

    static void Open(string button, V v)
    {
        Tap(button);
        RunUntil(() => !IsMoving());
        // 540 is the resting x of a page that has fully slid in; MinePagesOpenAndClose finds the
        // page at 1620 after it closes.
        Assert.Equal(540f, View(v).transform.position.x);
    }

    static void Close(V v)
    {
        Engine.Press(KeyCode.Escape);
        RunUntil(() => !View(v).activeSelf && !IsMoving());
    }

    static void Alert(string text) => RunUntil(() => Shows("textDialog: " + text));

    /// <summary>
    /// This relies on the invite task being the first MissionItem clone for a fresh user, because
    /// the tap path uses index [0].
    /// </summary>
    static void InviteFromTask()
    {
        Tap("toggleGroup/Mission");
        RunUntil(() => Shows("MissionItem(Clone)[0]/textName: 填写邀请码"));
        Open("MissionItem(Clone)[0]/buttonAction", V.InviteCode);
    }

    static void Submit(string code, string toast)
    {
        Engine.Type("codeInput/inputField", code);
        Tap("InviteCode/buttonCommit");
        RunUntil(() => Shows("text: " + toast));
    }

    [Fact]
    public void MineShowsProfileCopiesCodeAndHistory()
    {
        Start();
        var m = Mine();
        var u = UserOf(m);
        RunUntil(() => Find<Image>("contentMine/imageAvatar").sprite != null);
        foreach (var s in new[] { "textName: " + u.Name, "textInviteCode: " + u.InviteCode, "textWechatBind: 微信 未绑定",
            "textPhoneBind: 手机 已绑定", "textSlot: 3", "eggCount: 0" })
            Assert.Contains("contentMine/" + s, Screen);
        Tap("contentMine/buttonCopy");
        // The copy button writes the invite code to the system clipboard, and the toasts from both
        // taps are on screen together.
        Assert.Equal(u.InviteCode, GUIUtility.systemCopyBuffer);
        Tap("contentMine/buttonHistroy");
        Assert.True(Shows("text: 复制邀请码成功") && Shows("text: 查看历史"));
    }

    [Fact]
    public void MinePagesOpenAndClose()
    {
        Start();
        Mine();
        // buttonEgg and buttonAddress both lead to the Address view.
        foreach (var (b, v) in new[] { ("buttonSetting", V.Setting), ("buttonEgg", V.Address), ("buttonAddress", V.Address),
            ("buttonRelations", V.Relations), ("buttonStrategy", V.Strategy) })
        {
            Open("contentMine/" + b, v);
            Close(v);
            Assert.Equal(1620f, View(v).transform.position.x);
        }
        // Each Escape here only closed a page and never reached the quit path.
        Assert.False(Engine.QuitRequested);
    }

    [Fact]
    public void BindWechatThenAnotherAccountIsRefused()
    {
        Start();
        var m = Mine();
        // The WeChat token is static and shared across tests, so it is saved here and restored at
        // the end.
        var token = WeChat.WXApi.Token;
        WeChat.WXApi.Token = "wx" + m;
        Tap("contentMine/buttonToBindWechat");
        RunUntil(() => Shows("textWechatBind: 微信 已绑定") && Shows("text: 绑定微信成功"));
        lock (server.Gate) Assert.Equal("wx" + m, UserOf(m).WechatToken);
        // Start resets only the client, so the server keeps the first user's binding. When a
        // second user offers the same token it is refused, and nothing is stored for them.
        Start();
        var other = Mine();
        Tap("contentMine/buttonToBindWechat");
        RunUntil(() => Shows("text: 该微信已绑定其他账号"));
        Assert.True(Shows("textWechatBind: 微信 未绑定"));
        lock (server.Gate) Assert.Null(UserOf(other).WechatToken);
        WeChat.WXApi.Token = token;
    }

    [Fact]
    public void SlotExchangeAddsSlot()
    {
        Start();
        var m = Mine();
        Tap("contentMine/buttonSlot");
        Alert("消耗100g饲料增加1个蛋槽");
        Answer(true);
        Alert("增加蛋槽成功");
        RunUntil(() => Shows("textSlot: 4"));
        // A new user has 3 slots, so one exchange gives 4, and the 100g cost leaves 400 of the
        // starting 500.
        lock (server.Gate) Assert.True(UserOf(m).Trench == 4 && UserOf(m).Fodder == 400);
    }

    [Fact]
    public void SlotRefusedWithoutFodderAtCheckOrExchange()
    {
        Start();
        var m = Mine();
        // With 50g the client's own check refuses before any confirm dialog appears.
        lock (server.Gate) UserOf(m).Fodder = 50;
        Tap("contentMine/buttonSlot");
        RunUntil(() => Shows(NoFodder));
        Answer(true);
        lock (server.Gate) UserOf(m).Fodder = 100;
        // This gives the dismissed dialog a few frames before the slot button is tapped again.
        Run(0.2f);
        Tap("contentMine/buttonSlot");
        Alert("消耗100g饲料增加1个蛋槽");
        // Fodder drops to 99 after the prompt but before the yes, so the server refuses at the
        // exchange itself; slots stay at 3 and fodder at 99.
        lock (server.Gate) UserOf(m).Fodder = 99;
        Answer(true);
        RunUntil(() => Shows(NoFodder));
        lock (server.Gate) Assert.True(UserOf(m).Trench == 3 && UserOf(m).Fodder == 99);
    }

    [Fact]
    public void InviteCodeRecordsInviterOnce()
    {
        Start();
        var master = UserOf(Login());
        Start();
        var m = Login();
        InviteFromTask();
        // Commit stays off while the field is empty.
        Assert.False(Commit.interactable);
        // The input is the code in lower case plus a seventh character. The six code cells show
        // only the first six characters, each lower-cased, and the server still matches the code
        // to the inviter.
        Engine.Type("codeInput/inputField", master.InviteCode.ToLower() + "X");
        Assert.True(Commit.interactable);
        // Removing carriage returns lets the \n-terminated lines match on either newline style.
        for (var i = 0; i < 6; i++)
            Assert.Contains($"codeInput/code[{i}]: {master.InviteCode.ToLower()[i]}\n", Screen.Replace("\r", ""));
        Tap("InviteCode/buttonCommit");
        RunUntil(() => Shows("text: 填写邀请码成功，获得50g饲料"));
        // The inviter gains 50g: 500 + 50 = 550.
        lock (server.Gate) Assert.True(UserOf(m).MasterCode == master.InviteCode && master.Fodder == 550);
        Run(0.2f);
        // A second submission is refused because an inviter is already recorded.
        Submit(master.InviteCode, "已经填写过邀请码");
        Tap("InviteCode/buttonBack");
        RunUntil(() => !View(V.InviteCode).activeSelf);
    }

    [Fact]
    public void InviteCodeRefusesUnknownOwnAndShortCodes()
    {
        Start();
        var m = Login();
        InviteFromTask();
        // An unknown code and the user's own code are each refused with their own toast.
        Submit("AAAAA-", "邀请码不存在");
        Run(0.2f);
        Submit(UserData.Instance.userInviteCode, "不能填写自己的邀请码");
        Run(0.2f);
        // Two characters keep Commit disabled, and after leaving and reopening the page Commit is
        // disabled again; the server records no inviter.
        Engine.Type("codeInput/inputField", "AB");
        Assert.False(Commit.interactable);
        Tap("InviteCode/buttonBack");
        RunUntil(() => !View(V.InviteCode).activeSelf && !IsMoving());
        InviteFromTask();
        Assert.False(Commit.interactable);
        lock (server.Gate) Assert.Null(UserOf(m).MasterCode);
    }
}
