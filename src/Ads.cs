/*
 * Holds the app's ad state and dialogs in one lazily created instance. getCodeDictFromNet fills
 * codeDict with the banner, reward and interstitial code ids from the server, and until that
 * answer arrives GetCode hands out "". ShowBanner loads one banner through adNative and reuses it
 * afterwards. The rewarded-video paths wrap their arguments into the ad slot's MediaExtra JSON and
 * pass verified rewards on to homeViewController, which must be set from outside before a video
 * finishes. Every LoadAlertAd and LoadNativeIntersititialAd variant funnels into ShowAlert, and a
 * yes answer is dispatched in OnAlertYes by the alert's origin.
 */
using System.Collections.Generic;
using System.Text.Json;
using ByteDance.Union;
using UnityEngine.UI;

/// <summary>
/// The banner, rewarded videos (their reward goes to HomeViewController.onAdsCallback) and the
/// alerts, which use MainSceneController's dialog: yes routes by the alert's name or extra "from".
/// </summary>
public class Ads
{
    private static Ads instance;
    public static Ads Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new Ads();
            }
            return instance;
        }
    }

    public HomeViewController homeViewController;
    /// <summary>
    /// A screen asked for the banner; the version answer shows it when it comes later.
    /// </summary>
    public bool showBannerCalled = false;
    /// <summary>
    /// The AdNative is created together with the instance, so every banner and video of the app
    /// goes through this one object.
    /// </summary>
    private AdNative adNative = SDK.CreateAdNative();
    private BannerAd bannerAd;
    /// <summary>
    /// Keys are the three slot kinds that getCodeDictFromNet reads from the answer's content
    /// object.
    /// </summary>
    private Dictionary<string, string> codeDict = new Dictionary<string, string>();

    public void getCodeDictFromNet()
    {
        NetInterface.getAdCodes((suc) =>
        {
            // content is read null-safely, so an answer without content leaves codeDict as it was.
            // A missing or non-string key also keeps any value stored earlier for that key.
            JSONObject content = new JSONObject(suc).GetField("content");
            foreach (string key in new[] { "banner", "reward", "interstitial" })
            {
                JSONObject code = content?.GetField(key);
                if (code != null && code.IsString)
                {
                    codeDict[key] = code.str;
                }
            }
        }, (err) => { ChickenUtils.LogError("getCodeDictFromNet error:" + err); });
    }

    private string GetCode(string key)
    {
        // A kind whose code has not arrived yet gives an empty code id, not an exception.
        return codeDict.ContainsKey(key) ? codeDict[key] : "";
    }

    public void ShowBanner()
    {
        // The flag is set before the isShowAd check, so a request made while ads are off is
        // remembered and can be honoured later.
        showBannerCalled = true;
        if (!MainSceneController.Instance.isShowAd)
        {
            return;
        }
        if (bannerAd == null)
        {
            // The banner is loaded only on the first call that passes the isShowAd check; later
            // calls show the same BannerAd again.
            bannerAd = adNative.LoadBannerAd(new AdSlot { CodeId = GetCode("banner") });
        }
        bannerAd.Show();
    }

    public bool bannerAdLoaded()
    {
        // True once a banner was loaded; hiding it does not reset bannerAd, so this stays true
        // after hideNativeNannerAd.
        return bannerAd != null;
    }

    public void hideNativeNannerAd()
    {
        showBannerCalled = false;
        // Before any banner was loaded the null-conditional makes this a no-op; only the request
        // flag is cleared.
        bannerAd?.Hide();
    }

    public void LoadRewardAd(long userId, string rewardName, string bindCross, string changeColor)
    {
        PlayRewardVideo(userId, new Dictionary<string, string> { { "reward", rewardName } }, rewardName, bindCross, changeColor);
    }

    public void LoadRewardAd(long userId, string rewardName, int type, string taskId, string bindCross, string changeColor)
    {
        // The number is sent as text inside MediaExtra, e.g. reward "task", type 2 and taskId "7"
        // serialize as {"reward":"task","type":"2","taskId":"7"}.
        PlayRewardVideo(userId, new Dictionary<string, string> { { "reward", rewardName }, { "type", "" + type }, { "taskId", taskId } }, rewardName, bindCross, changeColor);
    }

    private void PlayRewardVideo(long userId, Dictionary<string, string> extra, string rewardName, string bindCross, string changeColor)
    {
        // The user id goes to the slot as a decimal string, next to the serialized extra.
        AdSlot adSlot = new AdSlot { CodeId = GetCode("reward"), UserId = "" + userId, MediaExtra = JsonSerializer.Serialize(extra) };
        adNative.LoadRewardVideoAd(adSlot, (verified, reply) =>
        {
            // Only a verified playback credits the reward, through homeViewController with the
            // original reward name and display hints. An unverified one shows the reply as an ad
            // error, and a load failure only raises a toast.
            if (verified)
            {
                homeViewController.onAdsCallback(rewardName, bindCross, changeColor);
            }
            else
            {
                MainSceneController.showErrorAd(reply);
            }
        }, (code, message) =>
        {
            MainSceneController.Instance.toastManager.CreatToast("视频加载失败,请重试");
        });
    }

    public void LoadAlertAd(string name, string content)
    {
        ShowAlert(content, null, name, null);
    }

    public void LoadAlertAd(string name, string content, string buttonText)
    {
        ShowAlert(content, buttonText, name, null);
    }

    public void LoadAlertAd(string content, Dictionary<string, string> extra)
    {
        ShowAlert(content, null, null, extra);
    }

    public void LoadAlertAd(string content, string buttonText, Dictionary<string, string> extra)
    {
        ShowAlert(content, buttonText, null, extra);
    }

    public void LoadNativeIntersititialAd(string adType, string title, string content, string subContent, string buttonText, string imageUrl, Dictionary<string, string> extra)
    {
        // subContent, when present, is joined to content on a new line. The result is shown in the
        // same dialog as every other alert.
        ShowAlert(string.IsNullOrEmpty(subContent) ? content : content + "\n" + subContent, buttonText, null, extra);
    }

    /// <summary>
    /// The amount in extra "changeColor" is coloured; the yes button carries buttonText.
    /// </summary>
    private void ShowAlert(string content, string buttonText, string name, Dictionary<string, string> extra)
    {
        // An extra "from" overrides the name, so LoadAlertAd("feed", text) routes as "feed", while
        // an extra with "from" = "slot" routes as "slot" whatever name is passed.
        string from = extra != null && extra.ContainsKey("from") ? extra["from"] : name;
        if (extra != null && extra.ContainsKey("changeColor") && !string.IsNullOrEmpty(extra["changeColor"]))
        {
            // Every occurrence of the amount is wrapped in a rich-text colour tag: changeColor
            // "30" turns "get 30 eggs" into "get <color=#FC6E00>30</color> eggs".
            content = content.Replace(extra["changeColor"], "<color=#FC6E00>" + extra["changeColor"] + "</color>");
        }
        Text yesText = MainSceneController.Instance.buttonDialogYes.GetComponentInChildren<Text>();
        if (yesText != null)
        {
            // The yes label is set on every alert, so a custom label from an earlier alert falls
            // back to the default when buttonText is empty.
            yesText.text = string.IsNullOrEmpty(buttonText) ? "确定" : buttonText;
        }
        MainSceneController.Instance.ShowDialog(content, (yes) =>
        {
            if (yes)
            {
                // A no answer does nothing. A null extra is replaced by an empty dictionary so
                // that the TryGetValue lookups in OnAlertYes have something to read.
                OnAlertYes(from, extra ?? new Dictionary<string, string>());
            }
        });
    }

    private void OnAlertYes(string from, Dictionary<string, string> extra)
    {
        long userId = UserData.Instance.userId;
        extra.TryGetValue("bindCross", out string bindCross);
        extra.TryGetValue("changeColor", out string changeColor);
        // Origins not listed here close the dialog without any action.
        switch (from)
        {
            case "feed":
            case "eggs":
            case "bubble":
                LoadRewardAd(userId, from, bindCross, changeColor);
                break;
            case "slot":
                homeViewController.getSlotExchangeRequest();
                break;
            case Constants.INTER_TWO_BUTTON_PLAY_SIGLE_OR_DOUBLE:
            case Constants.INTER_ONE_BUTTON_PLAY_DIRECT:
                // A type that does not parse leaves type at 0, and the video is still requested
                // with that value.
                int.TryParse(extra["type"], out int type);
                LoadRewardAd(userId, "task", type, extra["taskId"], bindCross, changeColor);
                break;
        }
    }
}
