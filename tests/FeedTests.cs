/*
 * Tests the home screen's feed tab end to end against a running game server: each test starts the
 * game, logs in, taps controls, waits for text to appear and answers dialogs, then checks the
 * screen, the chicken's animation and the server's user record. Server state is read and changed
 * only while holding server.Gate, and tests that alter shared server settings restore them in
 * finally blocks. Until wraps RunUntil to append each newly seen chicken animation to seq, so that
 * a test can assert the order of the animations.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using ByteDance.Union;
using GameServer;
using UnityEngine;
using Xunit;
using A = CAnimation.AnimationName;

public class FeedTests : GameTest
{
    /// <summary>
    /// seq is a comma-separated list of the animations seen; last holds the most recent one so that
    /// repeated frames are not recorded twice.
    /// </summary>
    string seq = "", last;
    static A Anim => Home.chickenAnimation.currentAnimationName;

    // RunUntil that also records the chicken's animations as they change
    void Until(Func<bool> c, float s = 10) => RunUntil(() => { if (last != Anim + "") seq += (last = Anim + "") + ","; return c(); }, s);

    /// <summary>
    /// Waits for the notice that pops up after login and closes it, so that it does not cover later
    /// taps or hide the banner.
    /// </summary>
    static void CloseNotice()
    {
        RunUntil(() => Shows("systemNotice/title"));
        Tap("systemNotice/buttonClose");
    }

    [Fact]
    public void FeedEatsAndRefreshesCounters()
    {
        Start(); Login();
        // A fresh login starts with 3 slots, 0 eggs and 500 g of fodder.
        Assert.True(Shows("feedSlot: 3<size=24>个</size>") && Shows("feedEgg: 0<size=24>个</size>") && Shows("feedFodder: 500<size=24>g</size>"));
        Tap("contentFeed/feedBtn");
        Until(() => Shows("chickenTalk: 感谢主人"));
        // Feeding costs 100 g, so fodder drops from 500 to 400.
        Until(() => seq.Contains("EatStart,EatLoop,EatEnd,Stand,") && Shows("textDialog: 喂食成功") && Shows("feedFodder: 400<size=24>g</size>"));
        // One feed fills the egg bar to 0.2, compared to three decimal places.
        Assert.Equal(0.2f, Home.eggSlider.value, 3);
    }

    [Fact]
    public void FeedRefusedByMoodIsDoneByVideo()
    {
        Start(); var m = Login();
        // With two feeds already counted, the next feed is refused until a video is watched, and
        // the server then records it as the third.
        lock (server.Gate) UserOf(m).FeedTimes = 2;
        Tap("contentFeed/feedBtn");
        RunUntil(() => Shows("textDialog: 消耗100g饲料喂食一次"));
        Assert.Equal(A.Leap, Anim);
        Assert.True(Shows("chickenTalk: 小鸡心情不好，看一段视频才肯进食哦") && Shows("buttonDialogYes/Text: 观看视频喂食"));
        // Accepting plays the stub video, which posts the reward to the server before the feed
        // goes through.
        Answer(true);
        RunUntil(() => Shows("textDialog: 喂食成功") && Shows("feedFodder: 400<size=24>g</size>"));
        lock (server.Gate) Assert.Equal(3, UserOf(m).FeedTimes);
    }

    [Fact]
    public void EggsCollectedThroughVideo()
    {
        Start(); var m = Login();
        lock (server.Gate) { var u = UserOf(m); u.PendingEggs = 1; u.FeedEggs = 600; }
        Tap("contentFeed/eggBtn");
        RunUntil(() => Shows("textDialog: 播放视频引开小鸡，才能成功收取鸡蛋哦~"));
        Answer(true);
        RunUntil(() => Shows("textDialog: 领取鸡蛋成功") && Shows("feedEgg: 1<size=24>个</size>"));
        // Collecting drops the slot count from 3 to 2, and with FeedEggs set to 600 the egg bar
        // reads full.
        Assert.True(Shows("feedSlot: 2<size=24>个</size>"));
        Assert.Equal(1f, Home.eggSlider.value);
    }

    [Fact]
    public void BubbleRewardDoubledThroughVideo()
    {
        Start(); Login();
        RunUntil(() => Shows("buttonGiftRight"));
        Tap("contentFeed/buttonGiftRight");
        // Taking the right bubble gives 10 g and removes only that bubble; doubling then adds
        // another 10 g, so fodder goes 500 + 10 + 10 = 520.
        RunUntil(() => Shows("textDialog: 恭喜获得10g饲料\n观看视频领取双倍气泡奖励") && !Shows("buttonGiftRight") && Shows("buttonGiftLeft"));
        Assert.True(Shows("buttonDialogYes/Text: 奖励翻倍"));
        Answer(true);
        RunUntil(() => Shows("textDialog: 已翻倍获得气泡奖励") && Shows("feedFodder: 520<size=24>g</size>"));
    }

    [Fact]
    public void RefusalsShowTheServersMessage()
    {
        Start(); var m = Login();
        RunUntil(() => Shows("buttonGiftLeft"));
        // With 50 g of fodder, no pending egg and no bubbles, each of the three taps is refused
        // with the server's own message.
        lock (server.Gate) { var u = UserOf(m); u.Fodder = 50; u.Bubbles = 0; }
        foreach (var (b, msg) in new[] { ("feedBtn", "饲料不足100g，无法喂食"), ("eggBtn", "还没有可以收取的鸡蛋"), ("buttonGiftLeft", "没有可领取的气泡") })
        {
            Tap("contentFeed/" + b);
            RunUntil(() => Shows("textDialog: " + msg));
            if (b != "buttonGiftLeft") Assert.True(Anim == A.Leap && Shows("chickenTalk: " + msg));
            Answer(true);
        }
        // Leaving the feed tab and coming back reloads it, and the left bubble disappears because
        // the server now reports none.
        Tap("Home/toggleGroup/Mission");
        Tap("Home/toggleGroup/Feed");
        RunUntil(() => !Shows("buttonGiftLeft"));
    }

    [Fact]
    public void ChickenLeapsOnTapAndIdles()
    {
        Start(); Login();
        Tap("contentFeed/chickenAnimation");
        Assert.Equal(A.Leap, Anim);
        // The private list of idle lines is read by reflection to check that the tap showed one of
        // them.
        var lines = (string[])typeof(HomeViewController).GetField("normalChickenTalk", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Home);
        Assert.Contains(Find<UnityEngine.UI.Text>("chickenTalk").text, lines);
        // Waits up to 30 seconds of game time for both the music sequence and a talk to appear
        // among the idle animations.
        Until(() => seq.Contains("Stand,MusicStart,MusicLoop,MusicEnd,Stand,") && seq.Contains("Stand,Talk,Stand,"), 30);
        Assert.StartsWith("Leap,Stand,", seq);
    }

    [Fact]
    public void QuestionMarkHidesBannerUntilStrategyCloses()
    {
        Start(); Login();
        CloseNotice();
        Tap("contentFeed/buttonQuestionMark");
        RunUntil(() => Shows("Strategy/title") && !IsMoving());
        Assert.False(BannerAd.Visible);
        // Escape closes the strategy page, and the banner comes back once the transition ends.
        Engine.Press(KeyCode.Escape);
        RunUntil(() => !Shows("Strategy/title") && !IsMoving());
        Assert.True(BannerAd.Visible);
    }

    [Fact]
    public void RollingNoticeEveryMinute()
    {
        Start(); var m = Login();
        RunUntil(() => Home.loopMessager.content.text.Contains("欢迎来到小鸡农场"));
        lock (server.Gate) UserOf(m).Eggs = 7;
        // A minute later the rolling notice is fetched again and shows the egg count changed
        // above.
        Run(60);
        RunUntil(() => Home.loopMessager.content.text.Contains("累计领取7个鸡蛋"));
    }

    [Fact]
    public void PopupNoticeIsReadOpensUrlAndClosesToBanner()
    {
        Start(); var m = Login();
        RunUntil(() => Shows("公告已读") && Shows("systemNotice/title: 系统公告"));
        Assert.False(BannerAd.Visible);
        lock (server.Gate) Assert.Contains(1L, UserOf(m).ReadNotices);
        var w = new StringWriter(); var o = Console.Out;
        // Verbose logging is redirected into w just for the tap, so that the OpenURL line can be
        // checked.
        Console.SetOut(w); Engine.Verbose = true;
        Tap("systemNotice/buttonAction");
        Engine.Verbose = false; Console.SetOut(o);
        Assert.Contains("OpenURL " + Url + "/activity", w.ToString());
        Tap("systemNotice/buttonClose");
        Assert.False(Shows("systemNotice"));
        Assert.True(BannerAd.Visible);
    }

    [Fact]
    public void PopupNoticeWithoutIdIsNotRead()
    {
        Notice n;
        // Swaps in a notice with no id for this test only; the finally block restores the server's
        // notice even if an assertion fails.
        lock (server.Gate) { n = server.CurrentNotice; server.CurrentNotice = new Notice { Title = "无编号", Content = "内容", ActivityUrl = "" }; }
        try
        {
            Start(); var m = Login();
            RunUntil(() => Shows("公告id不合法") && Shows("systemNotice/title: 无编号"));
            Assert.False(Shows("systemNotice/buttonAction"));
            lock (server.Gate) Assert.Empty(UserOf(m).ReadNotices);
        }
        finally { lock (server.Gate) server.CurrentNotice = n; }
    }

    [Fact]
    public void BannerOnFeedAndMineOnlyAndGoneWithHome()
    {
        Start(); var m = Login();
        CloseNotice();
        Assert.True(BannerAd.Visible);
        Tap("Home/toggleGroup/Mission");
        Assert.False(BannerAd.Visible);
        Tap("Home/toggleGroup/Mine");
        Assert.True(BannerAd.Visible);
        // Removing the session makes the server reject the next request, after which the game
        // closes Home and the banner is hidden too.
        lock (server.Gate) server.Sessions.Remove(UserOf(m).Ident);
        Tap("Home/toggleGroup/Feed");
        RunUntil(() => Engine.Find("Canvas/Home") == null);
        Assert.False(BannerAd.Visible);
    }

    [Fact]
    public void BannerAskedBeforeTheVersionAnswerFollowsTheFlag()
    {
        Start(); Login();
        var id = UserData.Instance.userIdent;
        try
        {
            foreach (var flag in new[] { true, false })
            {
                // Home opens and asks for the banner while the server holds every answer
                lock (server.Gate) { server.VersionFlag = flag; Start(false); PlayerPrefs.SetString("user_ident", id); Tap("buttonAgreementTotal"); }
                Assert.False(BannerAd.Visible);
                // The sleep gives the server time to answer, and the tick delivers the posted
                // replies inside a frame; the banner is then loaded only when the version flag is
                // true.
                Thread.Sleep(1500);
                Engine.Tick(1f / 30);
                Assert.Equal(flag, Ads.Instance.bannerAdLoaded());
            }
        }
        finally { lock (server.Gate) server.VersionFlag = true; }
    }
}
