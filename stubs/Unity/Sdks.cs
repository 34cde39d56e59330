// Stand-ins for the outside SDKs: the ad SDK (ByteDance.Union: a banner, and a rewarded video that,
// standing for the ad network too, posts its reward to the game server's reward address), the
// analytics SDK (Tracking: it logs) and WeChat (an authorization that answers a token, a share
// that answers done). Their answers reach the game inside a frame, as a real SDK's callbacks would.
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using UnityEngine;

namespace ByteDance.Union
{
    public static class SDK
    {
        public static AdNative CreateAdNative() => new AdNative();
    }

    public sealed class AdSlot
    {
        public string CodeId;
        public string UserId;
        public string MediaExtra;
    }

    public sealed class BannerAd
    {
        public string CodeId { get; internal set; }
        /// <summary>Whether a banner is on screen now.</summary>
        public static bool Visible { get; set; }
        public void Show() { Visible = true; Debug.Log("BannerAd " + CodeId + " shown"); }
        public void Hide() { Visible = false; Debug.Log("BannerAd " + CodeId + " hidden"); }
    }

    public sealed class AdNative
    {
        /// <summary>The game server's reward address, where the ad network reports a watched video.</summary>
        public static string RewardUrl = "http://127.0.0.1:8080/api/ad/reward";
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        public BannerAd LoadBannerAd(AdSlot adSlot) => new BannerAd { CodeId = adSlot.CodeId };

        /// <summary>Plays the video, posts the reward (user id and extra) and then answers with the
        /// reward address's reply: onRewardVerify(verified, reply), or onError when it can't be reached.</summary>
        public void LoadRewardVideoAd(AdSlot adSlot, Action<bool, string> onRewardVerify, Action<int, string> onError)
        {
            Debug.Log("RewardVideoAd " + adSlot.CodeId + " played for " + adSlot.UserId + ": " + adSlot.MediaExtra);
            var body = JsonSerializer.Serialize(new { userId = adSlot.UserId, extra = adSlot.MediaExtra });
            client.PostAsync(RewardUrl, new StringContent(body, Encoding.UTF8, "application/json")).ContinueWith(task =>
            {
                if (task.IsFaulted) { Engine.Post(() => onError(-1, task.Exception.GetBaseException().Message)); return; }
                var reply = task.Result.Content.ReadAsStringAsync().Result;
                var verified = task.Result.IsSuccessStatusCode;
                Engine.Post(() => onRewardVerify(verified, reply));
            });
        }
    }

    public interface IDislikeInteractionListener
    {
        void OnSelected(int index, string reason);
        void OnCancel();
    }

    /// <summary>Hands the Android object's dislike events to the listener.</summary>
    public sealed class DislikeInteractionCallback : AndroidJavaProxy
    {
        readonly IDislikeInteractionListener listener;
        public DislikeInteractionCallback(IDislikeInteractionListener listener) : base("DislikeInteractionCallback") { this.listener = listener; }
        public void onSelected(int index, string reason) => listener.OnSelected(index, reason);
        public void onCancel() => listener.OnCancel();
        public override string ToString() => javaInterface;
    }
}

public class Tracking
{
    public static readonly Tracking Instance = new Tracking();
    bool printLog;
    public string appId, registered, loggedIn;
    void Log(string message) { if (printLog) Debug.Log("Tracking " + message); }
    public void setPrintLog(bool print) => printLog = print;
    public void init(string appKey, string channel) { appId = appKey; Log("init " + appKey + " " + channel); }
    public void register(string account) { registered = account; Log("register " + account); }
    public void login(string account) { loggedIn = account; Log("login " + account); }
}

namespace WeChat
{
    public static class WXApi
    {
        /// <summary>This device's WeChat account: the same token on every start on this machine.</summary>
        public static string Token = "wx" + Convert.ToHexString(Encoding.UTF8.GetBytes(Environment.MachineName)).ToLowerInvariant();
        public static void Auth(Action<string> onToken) { Debug.Log("WeChat authorization"); Engine.Post(() => onToken(Token)); }
        public static void Share(string title, string url, Action<bool> onDone) { Debug.Log("WeChat share " + title + " " + url); Engine.Post(() => onDone(true)); }
    }
}
