/*
 * Exercises the Mission tab's task list and seven-day sign-in row against the live server, setting
 * task states by editing the user's task logs under the Gate lock. Open logs a new user in and
 * runs the optional setup before the lists are fetched. It then waits until both the task list and
 * the last sign item are filled. Item, Label, Orange and Do find a task row by its shown name,
 * then read its button text or colour or tap it by child index. Fodder checks start from the 500 a
 * new user holds.
 */
using System;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

public class MissionTests : GameTest
{
    static string Open(Action<User> setup = null)
    {
        Start();
        var m = Login();
        // The setup runs before the Mission tab is tapped, so the list the client fetches already
        // reflects it.
        if (setup != null) lock (server.Gate) setup(UserOf(m));
        Tap("Home/toggleGroup/Mission");
        // The 喂鸡 row shows the task list has arrived, and a non-empty signItems[6] shows the sign
        // list has.
        RunUntil(() => Item("喂鸡") != null && Home.signItems[6].textValue.text != "");
        return m;
    }

    /// <summary>
    /// `i &amp;&amp;` uses Unity's object truth test to skip children without a MissionItem;
    /// FirstOrDefault gives null when no row has the name.
    /// </summary>
    static MissionItem Item(string name) => Home.listView.content.Cast<Transform>()
        .Select(t => t.GetComponent<MissionItem>()).FirstOrDefault(i => i && i.textName.text == name);
    static string Label(string name) => Item(name)?.buttonText.text;
    /// <summary>
    /// Orange means a normal colour with red above 0.9 and green below 0.5; the pattern only binds
    /// the colour to c.
    /// </summary>
    static bool Orange(string name) => Item(name).buttonAction.colors.normalColor is var c && c.r > 0.9f && c.g < 0.5f;
    /// <summary>
    /// The tap path indexes clones by position, so the row's index among the content children is
    /// found first. Do returns false when the button cannot be tapped, and First throws when no row
    /// has the name.
    /// </summary>
    static bool Do(string name)
    {
        var c = Home.listView.content;
        var k = Enumerable.Range(0, c.childCount).First(j => c.GetChild(j).GetComponent<MissionItem>().textName.text == name);
        return Engine.Tap($"content/MissionItem(Clone)[{k}]/buttonAction");
    }
    /// <summary>
    /// A page counts as shown when its x is within 1 of 540; a missing page reads as x 0, so it
    /// counts as not shown.
    /// </summary>
    static bool At(string view) => Math.Abs((Engine.Find("Canvas/" + view)?.transform.position.x ?? 0) - 540) < 1;
    static T Of<T>(string m, Func<User, T> f) { lock (server.Gate) return f(UserOf(m)); }

    [Fact]
    public void TaskListShowsEachTaskFromItsLog()
    {
        Open();
        // A new user has nine rows, and switching tabs back and forth later must not add
        // duplicates.
        Assert.Equal(9, Home.listView.content.childCount);
        Assert.Equal("填写好友的邀请码", Item("填写邀请码").textDesc.text);
        Assert.Equal("50g饲料", Item("填写邀请码").textAward.text);
        Assert.Equal("1个蛋槽", Item("完善收货地址").textAward.text);
        foreach (var n in new[] { "填写邀请码", "微信转发", "观看视频", "喂鸡" }) Assert.Equal("做任务", Label(n));
        Assert.Equal("领奖励", Label("登录账号"));
        // Orange does not follow the label alone: 观看视频 is orange while still showing 做任务, and 登录账号
        // is claimable and orange right after login.
        Assert.True(Orange("登录账号") && Orange("观看视频") && !Orange("填写邀请码") && !Orange("喂鸡"));
        foreach (var tab in new[] { "Feed", "Mission", "Feed", "Mission" }) Tap("Home/toggleGroup/" + tab);
        Run(1);
        Assert.Equal(9, Home.listView.content.childCount);
    }

    [Fact]
    public void FinishedTasksAreDoneOrLeftOut()
    {
        // Each setup line puts one task log into a state the assertions then read. Task 4 done
        // drops 登录账号 from the list, tasks 6 and 7 read as 已完成, and tasks 8 and 1 make 喂鸡 and 填写邀请码
        // claimable.
        Open(u => { u.Task(4).Log.Status = true; u.Task(6).Log = new TaskLog { Num = 1, Status = true };
            u.Task(7).Log.Num = 5; u.Task(8).Log.FodderNumberKeep = 10; u.Task(1).Log = new TaskLog { Num = 1 }; });
        Assert.DoesNotContain("登录账号", Screen);
        Assert.Equal(8, Home.listView.content.childCount);
        Assert.Equal("已完成", Label("微信转发"));
        // A finished row's button cannot be tapped.
        Assert.False(Do("微信转发"));
        Assert.Equal("已完成", Label("观看视频"));
        Assert.True(Label("喂鸡") == "领奖励" && Orange("喂鸡"));
        Assert.True(Label("填写邀请码") == "领奖励" && Orange("填写邀请码"));
    }

    [Fact]
    public void SignByVideo()
    {
        var m = Open();
        // The rewards shown are fodder of 10, 10, 20, 20, 30 and 30 for six days, then a slot on
        // day seven.
        Assert.Equal("+10 +10 +20 +20 +30 +30 +1", string.Join(" ", Home.signItems.Select(s => s.textValue.text)));
        Assert.Equal("饲料 饲料 饲料 饲料 饲料 饲料 蛋槽", string.Join(" ", Home.signItems.Select(s => s.textName.text)));
        Assert.True(Home.signItems.All(s => s.isHighLignt) && Home.buttonSignByViewVideo.interactable);
        Tap("contentMission/buttonSignByViewVideo");
        RunUntil(() => Shows("textDialog: 签到成功") && !Home.signItems[0].isHighLignt);
        Assert.True(Home.signItems[1].isHighLignt && !Home.buttonSignByViewVideo.interactable);
        // Day one's 10 on top of 500 gives 510.
        Assert.Equal(510, Of(m, u => u.Fodder));
    }

    [Fact]
    public void SignRefusedShowsTheServersMessage()
    {
        var m = Open();
        // Marking today as signed makes the server refuse; the client shows the server's own
        // message, and day one stays unsigned.
        lock (server.Gate) UserOf(m).LastSignDate = DateTime.Today;
        Tap("contentMission/buttonSignByViewVideo");
        RunUntil(() => Shows("textDialog: 今天已经签到过了"));
        Assert.False(Of(m, u => u.SignDays[0]));
    }

    [Fact]
    public void FailedListRequestsToast()
    {
        Start();
        Login();
        // Port 1 on loopback has no listener, so both list requests fail and the list stays empty.
        Network.serverUrl = "http://127.0.0.1:1";
        Tap("Home/toggleGroup/Mission");
        RunUntil(() => Shows("获取任务列表失败") && Shows("获取签到列表失败"));
        Assert.Equal(0, Home.listView.content.childCount);
    }

    [Fact]
    public void ClaimDirectShowsColouredAmount()
    {
        Start();
        var m = Login();
        Tap("contentFeed/feedBtn");
        RunUntil(() => Shows("textDialog: 喂食成功"));
        Tap("Home/toggleGroup/Mission");
        RunUntil(() => Label("喂鸡") == "领奖励");
        Do("喂鸡");
        // Feeding leaves 400 and the claim adds 10, giving 410; the claimed row goes back to 做任务.
        RunUntil(() => Shows("textDialog: 恭喜获得<color=#FC6E00>10g</color>饲料") && Label("喂鸡") == "做任务");
        Assert.Equal(410, Of(m, u => u.Fodder));
        // A message with no plain amount, such as 2*5g, is shown as sent, without a colour tag.
        MainSceneController.showSucAd("{\"code\":200,\"message\":\"恭喜获得2*5g饲料\"}");
        RunUntil(() => Shows("textDialog: 恭喜获得2*5g饲料"));
    }

    [Fact]
    public void ClaimAfterVideo()
    {
        var m = Open();
        Do("登录账号");
        RunUntil(() => Shows("textDialog: 恭喜获得20g饲料") && Item("喂鸡") != null && Item("登录账号") == null);
        // 500 + 20 = 520, and the claimed 登录账号 row leaves the list.
        Assert.Equal(520, Of(m, u => u.Fodder));
    }

    [Fact]
    public void WechatAuthThenClaimAndDouble()
    {
        var m = Open();
        WeChat.WXApi.Token = "wx" + m;
        Do("绑定微信");
        RunUntil(() => Label("绑定微信") == "领奖励" && Shows("绑定微信成功"));
        Do("绑定微信");
        // The claim pays 30 and offers a double; answering yes pays another 30, so fodder goes
        // from 530 to 560.
        RunUntil(() => Shows("textDialog: 恭喜获得<color=#FC6E00>30g</color>饲料\n可以领双倍哟") && Item("绑定微信") == null);
        Assert.Equal(530, Of(m, u => u.Fodder));
        Answer(true);
        RunUntil(() => Shows("textDialog: 恭喜获得30g饲料\n") && Of(m, u => u.Fodder) == 560 && Item("喂鸡") != null);
    }

    [Fact]
    public void ClaimRefusals()
    {
        // The setup makes 喂鸡 claimable in the fetched list. Resetting the keep count to 0 on the
        // server afterwards makes the claim refused as unfinished.
        var m = Open(u => u.Task(8).Log.FodderNumberKeep = 10);
        lock (server.Gate) UserOf(m).Task(8).Log.FodderNumberKeep = 0;
        Do("喂鸡");
        RunUntil(() => Shows("textDialog: 任务未完成"));
        // Once task 4 is also marked done, the same claim fails the server's check instead; fodder
        // never moves from 500.
        lock (server.Gate) UserOf(m).Task(4).Log.Status = true;
        Run(0.3f);
        Do("喂鸡");
        RunUntil(() => Shows("任务校验失败"));
        Assert.Equal(500, Of(m, u => u.Fodder));
    }

    [Fact]
    public void DoTaskOpensItsPage()
    {
        // Clearing task 4's log keeps 登录账号 in the list, so its do-task button can open Login.
        Open(u => u.Task(4).Log = null);
        foreach (var (task, view) in new[] { ("填写邀请码", "InviteCode"), ("兑换码兑换", "RedeemCode"), ("登录账号", "Login"),
            ("分享给好友", "Share"), ("完善收货地址", "Address"), (null, "Share") })
        {
            if (task == null) Tap("contentMission/buttonShare"); else Do(task);
            RunUntil(() => At(view) && !IsMoving());
            Engine.Press(KeyCode.Escape);
            RunUntil(() => !At(view) && !IsMoving() && Item("喂鸡") != null);
        }
        // The do-task button of 喂鸡 switches Home from the Mission content to the Feed content.
        Do("喂鸡");
        RunUntil(() => Home.contentFeed.activeSelf && !Home.contentMission.activeSelf);
    }

    [Fact]
    public void WechatShareIsReported()
    {
        var m = Open();
        Do("微信转发");
        RunUntil(() => Shows("textDialog: 分享成功") && Label("微信转发") == "领奖励");
        // The share is recorded as one count on task 6, and the row becomes claimable.
        Assert.Equal(1, Of(m, u => u.Task(6).Log.Num));
    }

    [Fact]
    public void WatchVideoTask()
    {
        var m = Open();
        Do("观看视频");
        RunUntil(() => Shows("textDialog: 观看视频才能领取奖励哦"));
        Answer(true);
        RunUntil(() => Shows("textDialog: 恭喜获得25g饲料") && Item("观看视频") != null);
        // Watching pays 25 (500 + 25 = 525), and task 7's count rises to 1.
        Assert.Equal(525, Of(m, u => u.Fodder));
        Assert.Equal(1, Of(m, u => u.Task(7).Log.Num));
    }
}
