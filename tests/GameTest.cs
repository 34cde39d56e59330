// Runs the game as the Player does: the main scene from Player's MainScene on the engine stand-in,
// against one GameServer started in-process on a free port.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using GameServer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest
{
    protected static readonly Server server = StartServer();
    static int mobiles = new System.Random().Next(1000000, 9000000);

    static Server StartServer()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var s = new Server(port);
        s.Start();
        return s;
    }

    protected static string Url => "http://127.0.0.1:" + server.Port;

    /// <summary>A fresh start: no scene, no statics, no prefs; agreed to the consent screen unless told not to.</summary>
    protected static void Start(bool agreed = true, string serverUrl = null)
    {
        Engine.Verbose = false;
        Engine.PrefsFile = null;
        Engine.Reset();
        foreach (var t in new[] { typeof(UserData), typeof(Ads), typeof(Network) })
            t.GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        MainSceneController.Instance = null;
        ByteDance.Union.BannerAd.Visible = false;
        Network.serverUrl = serverUrl ?? Url;
        ByteDance.Union.AdNative.RewardUrl = Url + "/api/ad/reward";
        if (agreed) PlayerPrefs.SetInt("protocol_agreed", 1);
        MainScene.Build();
    }

    /// <summary>Runs frames until the condition holds (network answers come in real time).</summary>
    protected static void RunUntil(Func<bool> condition, float seconds = 10)
    {
        var until = DateTime.Now.AddSeconds(seconds);
        while (!condition())
        {
            Assert.True(DateTime.Now < until, "timed out; the screen shows:\n" + Engine.Show());
            Engine.Tick(1f / 30);
            Thread.Sleep(1);
        }
    }

    /// <summary>Runs frames for this much game time.</summary>
    protected static void Run(float seconds)
    {
        for (float t = 0; t < seconds; t += 1f / 30)
        {
            Engine.Tick(1f / 30);
            Thread.Sleep(1);
        }
    }

    protected static string Screen => Engine.Show();
    protected static bool Shows(string text) => Screen.Contains(text);
    protected static void Tap(string path) => Assert.True(Engine.Tap(path), "cannot tap " + path + "\n" + Screen);
    protected static T Find<T>(string path) => Engine.Find(path).GetComponent<T>();
    protected static HomeViewController Home => Find<HomeViewController>("Home");

    protected static string NewMobile() => "138" + Interlocked.Increment(ref mobiles).ToString("D8");

    protected static User UserOf(string mobile)
    {
        lock (server.Gate) return server.Users.First(u => u.Mobile == mobile);
    }

    /// <summary>Sends the SMS code from the Login page and waits for the countdown.</summary>
    protected static string SendCode(string mobile)
    {
        Engine.Type("Login/inputPhone", mobile);
        Tap("Login/verifyCodeButton");
        RunUntil(() => Shows("60秒"));
        lock (server.Gate) return server.SmsCodes[mobile];
    }

    /// <summary>Phone login from the main menu, as a user does it; ends on Home with the profile loaded.</summary>
    protected static string Login(string mobile = null)
    {
        mobile = mobile ?? NewMobile();
        Tap("MainMenu/buttonPhoneLogin");
        RunUntil(() => Shows("获取验证码") && !IsMoving());
        Engine.Type("Login/inputCode", SendCode(mobile));
        Tap("Login/loginButton");
        RunUntil(() => !string.IsNullOrEmpty(UserData.Instance.userInviteCode) && !IsMoving());
        return mobile;
    }

    /// <summary>True while a page slides.</summary>
    protected static bool IsMoving() => (bool)typeof(MainSceneController).GetField("isTransRunning", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(MainSceneController.Instance);

    /// <summary>Taps the dialog's yes (or no) once its pop-in is done.</summary>
    protected static void Answer(bool yes)
    {
        RunUntil(() => Engine.Find("Dialog/dialog") != null);
        Run(0.6f);
        Tap(yes ? "dialog/buttonDialogYes" : "dialog/buttonDialogNo");
    }

    protected static string Dialog => Find<UnityEngine.UI.Text>("dialog/textDialog").text;
}
