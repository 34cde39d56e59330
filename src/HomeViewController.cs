/*
 * Runs the home screen. Three content panels (feed, mission, mine) are switched by a group of
 * toggles. Each panel fills its widgets from NetInterface requests, whose success and failure
 * callbacks parse JSON replies into Text, Slider and Button widgets and into UserData.Instance
 * fields. Reward flows go to Ads.Instance under a reward name; the public onAdsCallback takes the
 * same names ("feed", "sign", "bubble", "eggs", "task") to alert and refresh the matching data.
 * Awake wires listeners once, OnOpen and OnShown re-request data each time the view appears, and
 * currentContent decides banner visibility across tab changes and view lifecycle calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HomeViewController : BaseViewController
{

    /// <summary>
    /// Awake attaches each toggle in the list to this group. Their GameObject names must be exactly
    /// "Feed", "Mission" or "Mine", because OnToggleValueChanged and the pathId 8 case of
    /// OnMissionItemClicked pick tabs by name.
    /// </summary>
    public ToggleGroup toggleGroup;
    public List<Toggle> toggles;
    public GameObject contentFeed;
    public GameObject contentMission;
    public GameObject contentMine;

    /// <summary>
    /// OnOpen registers OnChikenAnimationEnd as this component's end callback, and that callback
    /// chains one clip to the next. OnOpen also rebinds the Button found on the same GameObject.
    /// </summary>
    public CAnimation chickenAnimation;
    public GameObject chickenDialog;
    public Text chickenTalk;
    public Text feedSlot;
    public Text feedEgg;
    public Text feedFodder;
    public Slider eggSlider;
    public Button feedBtn;
    public Button eggBtn;
    public SystemNotice systemNotice;
    /// <summary>
    /// Seconds since the last notice refresh. Update adds frame time and resets the value to zero
    /// once it reaches 60, so any overshoot is dropped: 60.02 becomes 0, not 0.02.
    /// </summary>
    float noticeCounter = 0;

    /// <summary>
    /// The panel currently shown. Awake sets it to contentFeed, and after that only
    /// OnToggleValueChanged changes it. OnClosed, OnHiden, OnShown and OnOpen read it to decide
    /// whether to show or hide the banner, so it must stay in step with the SetActive calls on the
    /// panels.
    /// </summary>
    private GameObject currentContent = null;

    public Transform bigCloud;
    public Transform smallCloud;
    public LoopMessager loopMessager;
    public Button buttonQuestionMark;
    public Button buttonGiftLeft;
    public Button buttonGiftRight;

    /// <summary>
    /// A fixed set of sign-in slots, reused on every refresh. runSignListRequest picks an entry by
    /// the server id minus one, so the list order must match those ids.
    /// </summary>
    public List<SignItem> signItems;
    public ListView listView;
    public GameObject listItem;
    public Button buttonShare;
    public Button buttonSignByViewVideo;
    /// <summary>
    /// Only runSignListRequest sets this, from the "today" field, and only the sign-video button
    /// handler reads it. It stays false until the first sign list arrives, so a click before then
    /// does nothing.
    /// </summary>
    private bool shouldPlaySignVideo;
    private bool loopTweensStarted;

    public Button buttonHistroy;
    public Button buttonSetting;
    public Image imageAvatar;
    public Text textName;
    public Button buttonCopy;
    public Text textInviteCode;
    /// <summary>
    /// Backing field for WechatBinded. Assign it only through that property so the gray overlay and
    /// the label stay in step with it.
    /// </summary>
    private bool wechatBinded;
    public Image wechatGray;
    public Text textWechatBind;
    public Button buttonToBindWechat;
    private bool phoneBinded;
    public Image phoneGray;
    public Text textPhoneBind;
    public Text textSlot;
    public Button buttonSlot;
    public Text eggCount;
    public Button buttonEgg;
    public Button buttonRelations;
    public Button buttonAddress;
    public Button buttonStrategy;

    /// <summary>
    /// Stores this instance on Ads.Instance.homeViewController and shows only the feed panel. It
    /// then attaches every toggle to the group, subscribes OnToggleValueChanged, and runs the three
    /// per-tab wiring methods. Listeners are added here because Awake runs once per component;
    /// adding them in OnOpen would stack duplicate handlers on every open.
    /// </summary>
    void Awake()
    {
        Ads.Instance.homeViewController = this;

        contentFeed.SetActive(true);
        contentMission.SetActive(false);
        contentMine.SetActive(false);

        foreach (Toggle t in toggles)
        {
            t.group = toggleGroup;
            t.onValueChanged.AddListener(OnToggleValueChanged);
        }

        OnFeedAwake();
        OnMissionAwake();
        OnMineAwake();
        feedBtn.onClick.AddListener(OnButtonFeedClicked);
        eggBtn.onClick.AddListener(OnButtonReceiveEggClicked);

        // Must agree with the panel made active above, because the toggle handler compares against
        // this value to decide which panel to close.
        currentContent = contentFeed;
    }
    void Update()
    {
        // Time.deltaTime is added every frame; at a steady 60 frames per second the counter
        // reaches 60 after roughly 3600 frames.
        noticeCounter += Time.deltaTime;
        if (noticeCounter >= 60)
        {
            noticeCounter = 0;
            runLoopNoticeRequest();
        }
    }

    /// <summary>
    /// Public entry point keyed by a reward name. A null or empty name returns before anything else
    /// runs. Any other name first refreshes user info, then picks an alert and an extra reload:
    /// "sign" reloads the sign list, "bubble" the bubble count and "task" the task list. "feed" and
    /// "eggs" only show an alert, and an unknown name gets only the user-info refresh.
    /// </summary>
    public void onAdsCallback(string rewardName, string bindCross, string changeColor)
    {
        if (string.IsNullOrEmpty(rewardName))
        {
            return;
        }
        requestUserInfo();
        if (rewardName.Equals("feed"))
        {
            Ads.Instance.LoadAlertAd("nothing", "喂食成功");
        }
        else if (rewardName.Equals("sign"))
        {
            Ads.Instance.LoadAlertAd("nothing", "签到成功");
            runSignListRequest();
        }
        else if (rewardName.Equals("bubble"))
        {
            Ads.Instance.LoadAlertAd("nothing", "已翻倍获得气泡奖励");
            runBubbleNumRequest();
        }
        else if (rewardName.Equals("eggs"))
        {
            Ads.Instance.LoadAlertAd("nothing", "领取鸡蛋成功");
        }
        else if (rewardName.Equals("task"))
        {
            // A non-empty bindCross replaces the fixed message and is passed with a "from" entry
            // of "nothing". The task list is reloaded in both cases.
            if (!string.IsNullOrEmpty(bindCross))
            {
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                dictionary.Add("from", "nothing");
                Ads.Instance.LoadAlertAd(bindCross, "确定", dictionary);
            }
            else
            {
                Ads.Instance.LoadAlertAd("nothing", "已翻倍获得任务奖励");
            }
            runTaskListRequest();
        }
    }

    /// <summary>
    /// Fetches the rolling notices and joins every entry of the "content" array into one string,
    /// each entry followed by six spaces. String entries contribute their text; other entries
    /// contribute their JSON form. For example, ["A","B"] gives "A      B      ". An empty array or
    /// a missing field leaves the messager showing its previous text. A failure is passed to
    /// MainSceneController.Instance.checkLogin.
    /// </summary>
    void runLoopNoticeRequest()
    {
        NetInterface.getNoticeRollList((successMsg) =>
        {
            JSONObject json = new JSONObject(successMsg);
            if (json != null && json.HasField("content"))
            {
                JSONObject content = json.GetField("content");
                if (content != null && content.IsArray)
                {
                    string msgs = "";
                    foreach (JSONObject item in content.list)
                    {
                        msgs += ((item.IsString ? item.str : item.ToString()) + "      ");
                    }
                    if (msgs.Length > 0)
                    {
                        loopMessager?.Show(msgs);
                    }
                }
            }

        }, (faildMsg) =>
        {
            // 刷新token错误 显示登录
            MainSceneController.Instance.checkLogin(faildMsg);
        });
    }
    /// <summary>
    /// Stores the bubble count in UserData.Instance.bubbleNumber and shows one gift button per
    /// bubble, up to two: 0 hides both, 1 shows only the left, 2 or more shows both. A negative
    /// count matches no branch and leaves the buttons unchanged. A non-numeric "content" or a
    /// failed request hides both buttons and stores 0.
    /// </summary>
    void runBubbleNumRequest()
    {
        NetInterface.getBubbleNum((successMsg) =>
        {
            JSONObject json = new JSONObject(successMsg);
            if (json != null)
            {
                JSONObject content = json.GetField("content");
                if (content != null && content.IsNumber)
                {
                    // The JSON integer is cast once, and that single int goes to both UserData and
                    // num.
                    int num = UserData.Instance.bubbleNumber = (int)content.i;
                    if (num == 0)
                    {
                        buttonGiftLeft.gameObject.SetActive(false);
                        buttonGiftRight.gameObject.SetActive(false);
                    }
                    else if (num == 1)
                    {
                        buttonGiftLeft.gameObject.SetActive(true);
                        buttonGiftRight.gameObject.SetActive(false);
                    }
                    else if (num >= 2)
                    {
                        buttonGiftLeft.gameObject.SetActive(true);
                        buttonGiftRight.gameObject.SetActive(true);
                    }
                }
                else
                {
                    buttonGiftLeft.gameObject.SetActive(false);
                    buttonGiftRight.gameObject.SetActive(false);
                    UserData.Instance.bubbleNumber = 0;
                }
            }
        }, (faildMsg) =>
        {
            buttonGiftLeft.gameObject.SetActive(false);
            buttonGiftRight.gameObject.SetActive(false);
            UserData.Instance.bubbleNumber = 0;
            ChickenUtils.LogInfo(faildMsg);
        });
    }

    /// <summary>
    /// Feeding takes two steps: getFeedAction is sent only after getFeedCheck succeeds. In the
    /// action's reply, code -5000 makes the chicken leap and speak, and offers a video feed through
    /// an alert tagged "feed". Code 200 starts EatStart, which OnChikenAnimationEnd carries through
    /// EatLoop and EatEnd back to Stand, and then refreshes user info. Any other code produces no
    /// reaction.
    /// </summary>
    void OnButtonFeedClicked()
    {
        NetInterface.getFeedCheck((sucMsg) =>
        {
            NetInterface.getFeedAction((successMsg) =>
            {
                JSONObject json = new JSONObject(successMsg);
                if (json != null)
                {
                    var codeObject = json.GetField("code");
                    if (codeObject.IsNumber && (int)codeObject.n == -5000)
                    {
                        chickenAnimation.SetAnimation(CAnimation.AnimationName.Leap, 3);
                        ShowChickenTalk("小鸡心情不好，看一段视频才肯进食哦");
                        Ads.Instance.LoadAlertAd("feed", "消耗100g饲料喂食一次", "观看视频喂食");
                    }
                    else if (codeObject.IsNumber && (int)codeObject.n == 200)
                    {
                        chickenAnimation.SetAnimation(CAnimation.AnimationName.EatStart, 1);
                        ShowChickenTalk("感谢主人");
                        Ads.Instance.LoadAlertAd("nothing", "喂食成功");
                        requestUserInfo();
                    }
                }
                else
                {
                    ShowChickenTalk("这次喂食没有成功呐");
                    chickenAnimation.SetAnimation(CAnimation.AnimationName.Leap, 3);
                }
            }, (errorMsg) =>
            {
                // The failure body is parsed as JSON. Only a numeric code other than 200, together
                // with a non-empty string "message", triggers a reaction: a leap, the message as
                // chicken speech, and the same message in an alert. Anything else fails silently.
                JSONObject subJson = new JSONObject(errorMsg);
                if (subJson != null)
                {
                    var codeObject = subJson.GetField("code");
                    if (codeObject != null && codeObject.IsNumber && (int)codeObject.n != 200)
                    {
                        var messageObject = subJson.GetField("message");
                        if (messageObject != null && messageObject.IsString && !string.IsNullOrEmpty(messageObject.str))
                        {
                            chickenAnimation.SetAnimation(CAnimation.AnimationName.Leap, 3);
                            ShowChickenTalk(messageObject.str);
                            Ads.Instance.LoadAlertAd("nothing", messageObject.str);
                        }
                    }
                }
            });
        }, (errorMsg) =>
        {
            // The check's failure switches to Talk first. When the body carries a usable message,
            // Leap replaces Talk right after, so Talk remains only when no message is shown.
            chickenAnimation.SetAnimation(CAnimation.AnimationName.Talk, 4);
            JSONObject subJson = new JSONObject(errorMsg);
            if (subJson != null)
            {
                var codeObject = subJson.GetField("code");
                if (codeObject != null && codeObject.IsNumber && (int)codeObject.n != 200)
                {
                    var messageObject = subJson.GetField("message");
                    if (messageObject != null && messageObject.IsString && !string.IsNullOrEmpty(messageObject.str))
                    {
                        chickenAnimation.SetAnimation(CAnimation.AnimationName.Leap, 3);
                        ShowChickenTalk(messageObject.str);
                        Ads.Instance.LoadAlertAd("nothing", messageObject.str);
                    }
                }
            }
        });

    }
    /// <summary>
    /// Sends getEggCheck first. On success it offers an alert tagged "eggs", the name onAdsCallback
    /// answers with a confirmation. Failures are handled like the feed failures: a non-200 code
    /// with a message is spoken by the chicken and shown in an alert.
    /// </summary>
    void OnButtonReceiveEggClicked()
    {
        NetInterface.getEggCheck((sucMsg) =>
        {
            Ads.Instance.LoadAlertAd("eggs", "播放视频引开小鸡，才能成功收取鸡蛋哦~");
        }, (errorMsg) =>
        {
            JSONObject subJson = new JSONObject(errorMsg);
            if (subJson != null)
            {
                var codeObject = subJson.GetField("code");
                if (codeObject != null && codeObject.IsNumber && (int)codeObject.n != 200)
                {
                    var messageObject = subJson.GetField("message");
                    if (messageObject != null && messageObject.IsString && !string.IsNullOrEmpty(messageObject.str))
                    {
                        chickenAnimation.SetAnimation(CAnimation.AnimationName.Leap, 3);
                        ShowChickenTalk(messageObject.str);
                        Ads.Instance.LoadAlertAd("nothing", messageObject.str);
                    }
                }
            }
        });
    }

    /// <summary>
    /// First notice fetch, so the messager has text before the 60-second timer in Update fires for
    /// the first time.
    /// </summary>
    void Start()
    {
        runLoopNoticeRequest();
    }
    /// <summary>
    /// Hides the banner only when the feed or mine panel is current, the two panels whose open
    /// methods show it. Leaving from the mission panel skips the call.
    /// </summary>
    public override void OnClosed()
    {
        if (this.currentContent == this.contentFeed || this.currentContent == this.contentMine)
        {
            if (Ads.Instance.bannerAdLoaded())
            {
                Ads.Instance.hideNativeNannerAd();
            }
        }
    }
    /// <summary>
    /// Applies the same rule as OnClosed when the view is hidden rather than closed.
    /// </summary>
    public override void OnHiden()
    {
        if (this.currentContent == this.contentFeed || this.currentContent == this.contentMine)
        {
            
            if (Ads.Instance.bannerAdLoaded())
            {
                Ads.Instance.hideNativeNannerAd();
            }
        }
    }
    /// <summary>
    /// Refreshes user info, the sign list and the task list every time the view is shown. It shows
    /// the banner when the feed or mine panel is current, which mirrors the hide rule in OnHiden.
    /// </summary>
    public override void OnShown()
    {
        requestUserInfo();
        runSignListRequest();
        runTaskListRequest();

        if (this.currentContent == this.contentFeed || this.currentContent == this.contentMine)
        {
            Ads.Instance.ShowBanner();
        }
    }
    /// <summary>
    /// On every open this rebinds the animation-end callback and the chicken's click handler, and
    /// refreshes user info and the bubble count. It shows the banner only when the feed panel is
    /// current, then requests the popup notice. ShowAlertNotification stops sending that request
    /// once any answer has arrived.
    /// </summary>
    public override void OnOpen()
    {
        // These tweens loop forever (-1), so they are started on the first OnOpen call only.
        if (!loopTweensStarted)
        {
            loopTweensStarted = true;
            // Arguments follow DOTween's order: duration 30 s, strength 3, vibrato 3, randomness
            // 90, no snapping, no fade-out. Yoyo loops play each pass forward, then backward.
            bigCloud.DOShakePosition(30, 3, 3, 90, false, false).SetLoops(-1, LoopType.Yoyo);
            smallCloud.DOShakePosition(30, 3, 3, 90, false, false).SetLoops(-1, LoopType.Yoyo);
            // Each gift button scales to 1.2 times unit size over 1 s and back again, pulsing for
            // as long as it is active.
            buttonGiftLeft.transform.DOScale(Vector3.one * 1.2f, 1).SetLoops(-1, LoopType.Yoyo);
            buttonGiftRight.transform.DOScale(Vector3.one * 1.2f, 1).SetLoops(-1, LoopType.Yoyo);
        }
        chickenAnimation.SetOnAnimationEnd(OnChikenAnimationEnd);

        // Clears the handler added by the previous OnOpen. Without this, every open would add
        // another handler, and one tap would run the leap-and-talk several times.
        chickenAnimation.GetComponent<Button>().onClick.RemoveAllListeners();
        chickenAnimation.GetComponent<Button>().onClick.AddListener(() =>
        {

            chickenAnimation.SetAnimation(CAnimation.AnimationName.Leap, 3);
            // Random.Range with int arguments excludes the upper bound, so the index runs from 0
            // to Length - 1 and every phrase can be chosen.
            int i = UnityEngine.Random.Range(0, normalChickenTalk.Length);
            ShowChickenTalk(normalChickenTalk[i]);
        });
        requestUserInfo();
        runBubbleNumRequest();
        // Unlike OnShown, this gives the banner only to the feed panel, not to the mine panel.
        if (this.currentContent == this.contentFeed)
        {
            Ads.Instance.ShowBanner();
        }
        ShowAlertNotification();
    }

    private void OnToggleValueChanged(bool isOn)
    {
        // onValueChanged fires on both the toggle being switched off and the one being switched
        // on. Acting only when isOn is true stops the tab from being switched twice.
        foreach (Toggle toggle in this.toggleGroup.ActiveToggles())
        {
            if (isOn)
            {
                // The close step compares against currentContent before it is reassigned below, so
                // it sees the panel being left. Re-selecting the current tab's name skips the
                // close, and the mission panel has no close step at all.
                if (this.currentContent == this.contentFeed && !toggle.name.Equals("Feed"))
                {
                    OnFeedClose();
                }
                else if (this.currentContent == this.contentMine && !toggle.name.Equals("Mine"))
                {
                    OnMineClose();
                }

                // Each case activates exactly one panel and runs that panel's open method, and
                // only then updates currentContent. A toggle with any other name changes nothing.
                switch (toggle.name)
                {
                    case "Feed":
                        contentFeed.SetActive(true);
                        contentMission.SetActive(false);
                        contentMine.SetActive(false);

                        OnFeedOpen();

                        currentContent = contentFeed;
                        break;
                    case "Mission":
                        contentFeed.SetActive(false);
                        contentMission.SetActive(true);
                        contentMine.SetActive(false);
                        OnMissionOpen();

                        currentContent = contentMission;
                        break;
                    case "Mine":
                        contentFeed.SetActive(false);
                        contentMission.SetActive(false);
                        contentMine.SetActive(true);
                        OnMineOpen();

                        currentContent = contentMine;
                        break;
                }
            }
        }
    }

    #region feed
    /// <summary>
    /// Refreshes user info and the gift buttons, then shows the banner without checking any
    /// condition.
    /// </summary>
    void OnFeedOpen()
    {
        requestUserInfo();
        runBubbleNumRequest();
        Ads.Instance.ShowBanner();
    }
    /// <summary>
    /// Hides the banner only if Ads reports one as loaded. Both trace lines go through
    /// ChickenUtils.LogError.
    /// </summary>
    void OnFeedClose()
    {
        ChickenUtils.LogError("OnFeedClose");
        if (Ads.Instance.bannerAdLoaded())
        {
            ChickenUtils.LogError("hideNativeNannerAd");
            Ads.Instance.hideNativeNannerAd();
        }
    }
    /// <summary>
    /// Runs once from Awake. The dialog starts inactive at zero scale, so the scale-to-1 tween in
    /// ShowChickenTalk grows it from nothing.
    /// </summary>
    void OnFeedAwake()
    {
        buttonQuestionMark.onClick.AddListener(OnButtonQuestionMarkClicked);


        chickenDialog.SetActive(false);
        chickenDialog.transform.localScale = Vector3.zero;


        buttonGiftLeft.onClick.AddListener(OnButtonGiftLeftClicked);
        buttonGiftRight.onClick.AddListener(OnButtonGiftRightClicked);
    }
    /// <summary>
    /// Asks whether a bubble can be collected. On success, the "content" string becomes the
    /// bindCross text for runBubbleAction, along with a second string that
    /// MainSceneController.getGreenString derives from it. Failures go to
    /// MainSceneController.showErrorAd.
    /// </summary>
    void runBubbleCheckRequest()
    {
        NetInterface.getBubbleCheck((suc) =>
        {
            JSONObject json = new JSONObject(suc);
            if (json != null)
            {
                JSONObject content = json.GetField("content");
                string differentColor = MainSceneController.getGreenString(content.str);

                runBubbleAction(content.str, differentColor);
            }
        }, MainSceneController.showErrorAd);
    }

    /// <summary>
    /// Collects the bubble, then offers doubling through an alert. Its values carry "from" =
    /// "bubble" and, when bindCross is non-empty, the bindCross text. The alert text is bindCross,
    /// a newline and the video prompt. User info and the bubble count are then refreshed, which
    /// updates the gift buttons.
    /// </summary>
    public void runBubbleAction(string bindCross, string changeColor)
    {
        NetInterface.getBubbleAction((success) =>
        {

            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add("from", "bubble");

            if (!string.IsNullOrEmpty(bindCross))
            {
                values.Add("bindCross", bindCross);
                Ads.Instance.LoadAlertAd(bindCross + "\n观看视频领取双倍气泡奖励", "奖励翻倍", values);
            }
            else
            {
                Ads.Instance.LoadAlertAd(bindCross + "\n观看视频领取双倍气泡奖励", "奖励翻倍", values);
            }

            requestUserInfo();
            runBubbleNumRequest();
        }, MainSceneController.showErrorAd);
    }

    /// <summary>
    /// Both gift buttons run the same check; which buttons are visible depends only on the count
    /// from runBubbleNumRequest.
    /// </summary>
    void OnButtonGiftRightClicked()
    {
        runBubbleCheckRequest();
    }

    void OnButtonGiftLeftClicked()
    {
        runBubbleCheckRequest();
    }
    /// <summary>
    /// Hides the banner, requests the Strategy view through SendMsg, then looks the view up and
    /// gives its controller Ads.Instance.ShowBanner as its callback. If FindView returns null, or
    /// the object has no StrategyViewController, no callback is set.
    /// </summary>
    void OnButtonQuestionMarkClicked()
    {
        if (Ads.Instance.bannerAdLoaded())
        {
            Ads.Instance.hideNativeNannerAd();
        }
        SendMsg(Constants.EVENT_OPEN_VIEW, MainSceneController.ViewEnum.Strategy);
        GameObject strategyView = MainSceneController.Instance.FindView(MainSceneController.ViewEnum.Strategy);
        if (strategyView != null)
        {
            StrategyViewController strategyViewController = strategyView.GetComponent<StrategyViewController>();
            if (strategyViewController != null)
            {
                strategyViewController.callback = Ads.Instance.ShowBanner;
            }
        }
    }
    /// <summary>
    /// Chains the chicken's animations: the end of each clip picks the next one. Eating runs
    /// EatStart, EatLoop, EatEnd, then Stand. From Stand, Random.Range(0, 3) yields 0, 1 or 2, so
    /// MusicStart follows one time in three and Talk with a random phrase otherwise. Music runs
    /// MusicStart, MusicLoop, MusicEnd, then Stand. Talk and Leap return to Stand, and any name not
    /// listed starts nothing.
    /// </summary>
    void OnChikenAnimationEnd(CAnimation.AnimationName name)
    {

        if (name == CAnimation.AnimationName.EatStart)
        {
            chickenAnimation.SetAnimation(CAnimation.AnimationName.EatLoop, 3);
        }
        else if (name == CAnimation.AnimationName.EatLoop)
        {
            chickenAnimation.SetAnimation(CAnimation.AnimationName.EatEnd, 1);
        }
        else if (name == CAnimation.AnimationName.EatEnd)
        {
            chickenAnimation.SetAnimation(CAnimation.AnimationName.Stand, 3);
        }
        else if (name == CAnimation.AnimationName.Stand)
        {
            if (UnityEngine.Random.Range(0, 3) == 1)
            {
                chickenAnimation.SetAnimation(CAnimation.AnimationName.MusicStart, 1);
            }
            else
            {
                chickenAnimation.SetAnimation(CAnimation.AnimationName.Talk, 4);
                int i = UnityEngine.Random.Range(0, normalChickenTalk.Length);
                ShowChickenTalk(normalChickenTalk[i]);
            }
        }
        else if (name == CAnimation.AnimationName.MusicStart)
        {
            chickenAnimation.SetAnimation(CAnimation.AnimationName.MusicLoop, 3);
        }
        else if (name == CAnimation.AnimationName.MusicLoop)
        {
            chickenAnimation.SetAnimation(CAnimation.AnimationName.MusicEnd, 1);
        }
        else if (name == CAnimation.AnimationName.MusicEnd)
        {
            chickenAnimation.SetAnimation(CAnimation.AnimationName.Stand, 3);
        }
        else if (name == CAnimation.AnimationName.Talk)
        {
            chickenAnimation.SetAnimation(CAnimation.AnimationName.Stand, 3);
        }
        else if (name == CAnimation.AnimationName.Leap)
        {
            chickenAnimation.SetAnimation(CAnimation.AnimationName.Stand, 3);
        }



    }
    /// <summary>
    /// Shows the dialog with the given text and scales it up over 0.2 s with OutBack easing. Any
    /// pending hide coroutine is stopped first, so a new line restarts the 4.8 s countdown instead
    /// of being cut short by an earlier one.
    /// </summary>
    private void ShowChickenTalk(string talkStr)
    {
        chickenDialog.SetActive(true);
        chickenTalk.text = talkStr;
        chickenDialog.transform.DOScale(1, 0.2f).SetEase(Ease.OutBack);
        if (hideTalkCoroutine != null)
        {
            StopCoroutine(this.hideTalkCoroutine);
        }
        hideTalkCoroutine = StartCoroutine(HideChickTalk());
    }
    /// <summary>
    /// Handle of the running HideChickTalk coroutine. It is kept so that ShowChickenTalk can stop
    /// an older countdown before starting a new one.
    /// </summary>
    Coroutine hideTalkCoroutine = null;
    /// <summary>
    /// Waits 4.8 s, then shrinks the dialog to zero over 0.2 s with InBack easing. The completion
    /// callback deactivates the dialog and pins its scale at zero, the starting state
    /// ShowChickenTalk expects. A line therefore stays visible for about 5 s.
    /// </summary>
    private IEnumerator HideChickTalk()
    {
        yield return new WaitForSeconds(4.8f);
        chickenDialog.transform.DOScale(0, 0.2f).SetEase(Ease.InBack).OnComplete(() =>
        {
            chickenDialog.SetActive(false);
            chickenDialog.transform.localScale = Vector3.zero;
        });
    }
    #endregion

    #region mission
    /// <summary>
    /// Runs once from Awake to wire the share and sign-video buttons.
    /// </summary>
    void OnMissionAwake()
    {
        buttonShare.onClick.AddListener(OnButtonShareClicked);
        buttonSignByViewVideo.onClick.AddListener(OnButtonSignByViewVideoClicked);
    }

    /// <summary>
    /// Acts only after the last sign list reported "today" as false. The "sign" reward name is the
    /// one onAdsCallback answers by reloading the sign list. The last two arguments are passed as
    /// empty strings.
    /// </summary>
    void OnButtonSignByViewVideoClicked()
    {
        if (shouldPlaySignVideo)
        {
            Ads.Instance.LoadRewardAd(UserData.Instance.userId, "sign", "", "");
        }
    }

    /// <summary>
    /// Reloads both mission lists every time the mission tab is selected.
    /// </summary>
    void OnMissionOpen()
    {
        ChickenUtils.LogInfo("OnMissionOpen");
        runTaskListRequest();
        runSignListRequest();
    }

    /// <summary>
    /// Builds the mission list from "content", an array of arrays. Every object in every inner
    /// array becomes a MissionItem cloned from listItem, and non-array entries are skipped. Each
    /// item gets a log state: 0 with the do-task label, 1 with the claim label, or 2 with the done
    /// label. OnMissionItemClicked reads this state later. A failed request shows a toast.
    /// </summary>
    private void runTaskListRequest()
    {
        // Clears the list before the request, so a failed request leaves the list empty and shows
        // a toast instead, and again on the answer, so overlapping refreshes don't stack items.
        listView.RemoveAllItems();
        NetInterface.getUserTaskList((succesMsg) =>
        {
            listView.RemoveAllItems();
            // The parsed reply is stored on UserData.Instance.userTaskListObject as well as being
            // read here.
            UserData.Instance.userTaskListObject = new JSONObject(succesMsg);

            if (UserData.Instance.userTaskListObject != null)
            {
                JSONObject subJson = UserData.Instance.userTaskListObject.GetField("content");
                if (subJson != null && subJson.IsArray)
                {
                    // i counts across all groups and advances only for items added to the list.
                    // For example, [[a, b], [c]] gives indices 0, 1 and 2. If b is a finished type
                    // 1 item, it is destroyed and c gets index 1.
                    int i = 0;
                    foreach (JSONObject item in subJson.list)
                    {
                        if (item != null && item.IsArray)
                        {
                            foreach (JSONObject subItem in item.list)
                            {
                                MissionItem missionItem = Instantiate(listItem).GetComponent<MissionItem>();
                                missionItem.index = i;
                                missionItem.SetOnItemClicked(OnMissionItemClicked);
                                ChickenUtils.LogError("item:" + subItem.ToString());
                                JSONObject itemObject = subItem.GetField("name");
                                if (itemObject != null && itemObject.IsString)
                                {
                                    missionItem.textName.text = itemObject.str;
                                }
                                itemObject = subItem.GetField("unit");
                                if (itemObject != null && itemObject.IsNumber)
                                {
                                    // unit 0 labels the award as grams of fodder; any other number
                                    // labels it as egg slots. A missing unit leaves the item's
                                    // default.
                                    missionItem.unit = itemObject.i == 0 ? "g饲料" : "个蛋槽";
                                }
                                itemObject = subItem.GetField("description");
                                if (itemObject != null && itemObject.IsString)
                                {
                                    missionItem.textDesc.text = itemObject.str;
                                }
                                itemObject = subItem.GetField("fodderNumber");
                                if (itemObject != null && itemObject.IsNumber)
                                {
                                    // The award text is the number followed by the unit, so
                                    // fodderNumber 25 with unit 0 gives "25g饲料". A JSON null gives
                                    // empty text and fodderNumber -1, and a missing field changes
                                    // neither.
                                    missionItem.textAward.text = itemObject.n + missionItem.unit;
                                    missionItem.fodderNumber = itemObject.n;
                                }
                                else if (itemObject != null && itemObject.IsNull)
                                {
                                    missionItem.textAward.text = "";
                                    missionItem.fodderNumber = -1;
                                }
                                itemObject = subItem.GetField("type");
                                if (itemObject != null && itemObject.IsNumber)
                                {
                                    missionItem.type = (int)itemObject.i;
                                }
                                itemObject = subItem.GetField("isDouble");
                                if (itemObject != null && itemObject.IsNumber)
                                {
                                    missionItem.isDouble = (int)itemObject.i;
                                }
                                itemObject = subItem.GetField("id");
                                if (itemObject != null && itemObject.IsNumber)
                                {
                                    missionItem.id = (int)itemObject.i;
                                }
                                itemObject = subItem.GetField("sumNum");
                                if (itemObject != null && itemObject.IsNumber)
                                {
                                    missionItem.sumNum = (int)itemObject.i;
                                }
                                itemObject = subItem.GetField("pathId");
                                if (itemObject != null && itemObject.IsNumber)
                                {
                                    missionItem.pathId = (int)itemObject.i;
                                }
                                var logObject = subItem.GetField("log");
                                // sumNum is fetched again as a raw object, for the num comparison
                                // used by types 4 and 5.
                                var sumNumObj = subItem.GetField("sumNum");
                                // A null log means the task has not been started: state 0 with the
                                // do-task label. Type 5 items also get the orange colour block.
                                if (logObject != null && logObject.IsNull)
                                {
                                    missionItem.log = 0;
                                    missionItem.SetButtonText("做任务");
                                    if (missionItem.type == 5)
                                    {

                                        // #FC6E00 is applied to all three interactive states.
                                        // disabledColor is copied from the button, so the disabled
                                        // look keeps its existing colour.
                                        Color newCol;
                                        ColorUtility.TryParseHtmlString("#FC6E00", out newCol);
                                        var colors = new ColorBlock
                                        {
                                            normalColor = newCol,
                                            highlightedColor = newCol,
                                            pressedColor = newCol,
                                            colorMultiplier = 1f,
                                            fadeDuration = 0.1f,
                                            disabledColor = missionItem.buttonAction.colors.disabledColor,
                                        };
                                        missionItem.buttonAction.colors = colors;
                                    }

                                }
                                else if (logObject != null && !logObject.IsNull)
                                {
                                    // A boolean status gives state 2 when true and state 1 when
                                    // false, with the matching done or claim label. Finished type
                                    // 1 items are destroyed and skipped, so they never enter the
                                    // list and do not advance i.
                                    var statusOb = logObject.GetField("status");
                                    if (statusOb != null && statusOb.IsBool)
                                    {
                                        missionItem.log = statusOb.b ? 2 : 1;
                                        missionItem.SetButtonText(statusOb.b ? "已完成" : "领奖励");

                                        if (missionItem.type == 1 && statusOb.b)
                                        {
                                            Destroy(missionItem.gameObject);
                                            continue;
                                        }
                                    }
                                    // 饲料都大于0f，领奖
                                    if (missionItem.type == 2)
                                    {
                                        // For type 2, fodderNumberKeep overrides the status
                                        // result. A value above 0 is stored and gives state 1 with
                                        // the claim label; zero, negative or missing gives state
                                        // 0.
                                        JSONObject fodderNumberKeep = logObject.GetField("fodderNumberKeep");
                                        if (fodderNumberKeep != null && fodderNumberKeep.n > 0f)
                                        {
                                            missionItem.fodderNumberKeep = fodderNumberKeep.n;
                                            missionItem.SetButtonText("领奖励");
                                            missionItem.log = 1;
                                        }
                                        else
                                        {
                                            missionItem.SetButtonText("做任务");
                                            missionItem.log = 0;
                                        }
                                    }
                                    // 不领取 0 ，满额时，领取
                                    if (missionItem.type == 4)
                                    {

                                        // Type 4 compares num with sumNum. When they are equal,
                                        // the item is claimable (1), unless status is true, which
                                        // makes it done (2). When they differ, a false status
                                        // gives do task (0) and a true status gives done. For
                                        // example, num 3 and sumNum 3 with status false gives
                                        // claim, while num 2 gives do task. A non-numeric num
                                        // leaves the status result in place.
                                        var numOb = logObject.GetField("num");
                                        if (numOb != null && numOb.IsNumber)
                                        {
                                            if (numOb != null && numOb.IsNumber && sumNumObj != null && sumNumObj.IsNumber && numOb.n.Equals(sumNumObj.n))
                                            {
                                                missionItem.type4Num = numOb.n;
                                                missionItem.SetButtonText("领奖励");
                                                missionItem.log = 1;

                                                if (statusOb.b)
                                                {
                                                    missionItem.SetButtonText("已完成");
                                                    missionItem.log = 2;
                                                }
                                            }
                                            else
                                            {
                                                if (!statusOb.b)
                                                {
                                                    missionItem.SetButtonText("做任务");
                                                    missionItem.log = 0;
                                                }
                                                else
                                                {
                                                    missionItem.SetButtonText("已完成");
                                                    missionItem.log = 2;
                                                }
                                            }

                                        }
                                    }
                                    if (missionItem.type == 5)
                                    {
                                        // Type 5 has no claim state: num equal to sumNum means
                                        // done, and anything else means do task with the orange
                                        // colours. Either way, num is also kept in type4Num.
                                        var numOb = logObject.GetField("num");
                                        if (numOb != null && numOb.IsNumber && sumNumObj != null && sumNumObj.IsNumber && numOb.n.Equals(sumNumObj.n))
                                        {
                                            missionItem.type4Num = numOb.n;
                                            missionItem.SetButtonText("已完成");
                                            missionItem.log = 2;
                                        }
                                        else
                                        {
                                            missionItem.SetButtonText("做任务");
                                            missionItem.log = 0;
                                            Color newCol;
                                            ColorUtility.TryParseHtmlString("#FC6E00", out newCol);
                                            var colors = new ColorBlock
                                            {
                                                normalColor = newCol,
                                                highlightedColor = newCol,
                                                pressedColor = newCol,
                                                colorMultiplier = 1f,
                                                fadeDuration = 0.1f,
                                                disabledColor = missionItem.buttonAction.colors.disabledColor,
                                            };
                                            missionItem.buttonAction.colors = colors;
                                        }
                                    }

                                }
                                // The button is disabled exactly when its label reads done, and a
                                // claim label gets the orange colour block. Both checks read
                                // buttonText.text, so they follow whatever label the branches
                                // above left.
                                missionItem.buttonAction.interactable = !"已完成".Equals(missionItem.buttonText.text);
                                if ("领奖励".Equals(missionItem.buttonText.text))
                                {
                                    Color newCol;
                                    ColorUtility.TryParseHtmlString("#FC6E00", out newCol);
                                    var colors = new ColorBlock
                                    {
                                        normalColor = newCol,
                                        highlightedColor = newCol,
                                        pressedColor = newCol,
                                        colorMultiplier = 1f,
                                        fadeDuration = 0.1f,
                                        disabledColor = missionItem.buttonAction.colors.disabledColor,
                                    };
                                    missionItem.buttonAction.colors = colors;
                                }
                                // Items are added only after all fields and states are set;
                                // destroyed type 1 items never reach this line.
                                listView.AddItem(missionItem.gameObject);
                                ++i;
                            }
                        }
                    }
                }
            }
        }, (errorMsg) =>
        {
            toastManager.CreatToast("获取任务列表失败");
        });
    }
    /// <summary>
    /// Writes the "signList" entries into the fixed signItems slots instead of creating new
    /// objects. A true "today" disables the video button and clears shouldPlaySignVideo, false
    /// enables both, and a missing or non-boolean value disables both. A failure logs the error and
    /// shows a toast.
    /// </summary>
    void runSignListRequest()
    {
        NetInterface.getUserTaskSignList((succesMsg) =>
        {
            UserData.Instance.userTaskSignListObject = new JSONObject(succesMsg);

            if (UserData.Instance.userTaskSignListObject != null)
            {
                JSONObject contentObject = UserData.Instance.userTaskSignListObject.GetField("content");
                var signListObject = contentObject.GetField("signList");
                if (signListObject != null && signListObject.IsArray)
                {
                    int i = 0;
                    foreach (JSONObject item in signListObject)
                    {
                        SignItem signItemTemp = null;
                        var signItemObject = item.GetField("id");
                        if (signItemObject != null && signItemObject.IsNumber)
                        {
                            // The slot index is id minus one, floored at 0. Id 1 gives 0, id 7
                            // gives 6, and id 0 also gives 0. A missing or non-numeric id leaves
                            // signItemTemp null, and the entry is skipped.
                            signItemTemp = signItems[(int)signItemObject.n - 1 > 0 ? (int)signItemObject.n - 1 : 0];
                        }

                        if (signItemTemp != null)
                        {
                            signItemObject = item.GetField("unit");
                            if (signItemObject != null && signItemObject.IsNumber)
                            {
                                // unit 1 labels the slot as egg slots and any other number as
                                // fodder. The integer is compared through its string form.
                                signItemTemp.textName.text = (signItemObject.i + "").Equals("1") ? "蛋槽" : "饲料";
                            }
                            signItemObject = item.GetField("taskAward");
                            if (signItemObject != null && signItemObject.IsNumber)
                            {
                                // The award is shown with a plus sign, so 25 shows "+25".
                                signItemTemp.textValue.text = "+" + signItemObject.f;
                            }
                            signItemObject = item.GetField("isSign");
                            if (signItemObject != null && signItemObject.IsBool)
                            {
                                // Slots whose isSign is false are highlighted.
                                signItemTemp.isHighLignt = !signItemObject.b;
                            }
                            signItemObject = item.GetField("id");
                            if (signItemObject != null && signItemObject.IsNumber)
                            {
                                signItemTemp.id = (int)signItemObject.n;
                            }
                            signItemObject = item.GetField("parentId");
                            if (signItemObject != null && signItemObject.IsNumber)
                            {
                                signItemTemp.parentId = (int)signItemObject.n;
                            }
                            signItemObject = item.GetField("type");
                            if (signItemObject != null && signItemObject.IsNumber)
                            {
                                signItemTemp.type = (int)signItemObject.i;
                            }
                        }

                        ++i;
                    }
                    signListObject = contentObject.GetField("today");
                    if (signListObject != null && signListObject.IsBool)
                    {
                        this.shouldPlaySignVideo = this.buttonSignByViewVideo.interactable = !signListObject.b;
                    }
                    else
                    {
                        this.shouldPlaySignVideo = this.buttonSignByViewVideo.interactable = false;
                    }
                }

            }
        }, (errorMsg) =>
        {
            ChickenUtils.LogError("OnMissionOpen error:" + errorMsg);
            toastManager.CreatToast("获取签到列表失败");
        });
    }
    /// <summary>
    /// Splits clicks into a claim path and a navigation path. Claiming runs in state 1, or for type
    /// 2 with fodderNumberKeep above 0. It first calls getTaskCashingCheck, then isDouble chooses
    /// the payout: 0 claims directly, 1 claims and then offers doubling, 2 goes straight to a
    /// reward video tagged "task". Navigation runs for a non-type-2 item in state 0, or a type-2
    /// item with a negative fodderNumberKeep. Done items (state 2) match neither path.
    /// </summary>
    void OnMissionItemClicked(MissionItem item)
    {
        ChickenUtils.LogInfo("clicked item MissionItem:" + item.ToString());
        if (item.log == 1 || (item.type == 2 && item.fodderNumberKeep > 0))
        {
            NetInterface.getTaskCashingCheck((successMsg) =>
            {
                if (item.isDouble == 0)
                {
                    SendTaskCheckPrizeRequest($"{item.type}", $"{item.id}");
                }
                else if (item.isDouble == 1)
                {
                    SendTaskCheckPrizeRequestDoubleOne(item);
                }
                else if (item.isDouble == 2)
                {
                    string bindcross = "恭喜获得" + item.textAward.text;
                    // Builds the fodder number followed by "g" for fodder units and "个" otherwise,
                    // so 25 fodder gives "25g".
                    string changecolor = $"{item.fodderNumber}" + (item.unit.Equals("g饲料") ? "g" : "个");
                    Ads.Instance.LoadRewardAd(UserData.Instance.userId, "task", item.type, $"{item.id}", bindcross, changecolor);
                }
            }, (faildMsg) =>
            {
                toastManager.CreatToast("任务校验失败");
            });

        }
        if ((item.log == 0 && item.type != 2) || (item.type == 2 && item.fodderNumberKeep < 0))
        {
            switch (item.pathId)
            {
                case 1:// 回到邀请码填写页面
                    SendMsg(Constants.EVENT_OPEN_VIEW, MainSceneController.ViewEnum.InviteCode);
                    break;
                case 2:
                    SendMsg(Constants.EVENT_OPEN_VIEW, MainSceneController.ViewEnum.RedeemCode);
                    break;
                case 3:
                    //  弹起微信授权
                    Network.wxAuth();
                    break;
                case 4:
                    SendMsg(Constants.EVENT_OPEN_VIEW, MainSceneController.ViewEnum.Login);
                    break;
                case 5://  分享
                    OnButtonShareClicked();
                    break;
                case 6://  微信转发
                    Network.wxShare();
                    break;
                case 7://  观看视频
                    Dictionary<string, string> values = new Dictionary<string, string>();
                    values.Add("from", Constants.INTER_ONE_BUTTON_PLAY_DIRECT);
                    values.Add("type", $"{item.type}");
                    values.Add("taskId", $"{item.id}");
                    values.Add("changeColor", "25g");
                    values.Add("bindCross", "恭喜获得25g饲料");
                    // These amounts are fixed at 25g regardless of the item's own award.
                    Ads.Instance.LoadNativeIntersititialAd("0", "提示", "观看视频才能领取奖励哦", "", "领取", null, values);
                    break;
                case 8://  喂鸡页面
                    // Turning on the Feed toggle fires its onValueChanged, so OnToggleValueChanged
                    // performs the actual tab switch and closes the current panel.
                    foreach (Toggle t in toggles)
                    {
                        if (t.name.Equals("Feed"))
                        {
                            t.isOn = true;
                        }
                    }
                    break;
                case 9://  完善收货地址
                    SendMsg(Constants.EVENT_OPEN_VIEW, MainSceneController.ViewEnum.Address);

                    break;
                // Any pathId outside 1 to 9 does nothing.
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Public handler that shows any non-empty "message" from the reply in an alert, then reloads
    /// the task list whatever the reply contained.
    /// </summary>
    public void onWechatShareResponse(string msg)
    {
        JSONObject jsonObject = new JSONObject(msg);
        if (jsonObject != null)
        {
            JSONObject subJson = jsonObject.GetField("message");
            if (subJson != null && subJson.IsString && !string.IsNullOrEmpty(subJson.str))
            {
                Ads.Instance.LoadAlertAd("nothing", subJson.str);
            }
        }
        runTaskListRequest();
    }

    /// <summary>
    /// Claims the single reward first. On success it offers doubling through a two-button
    /// interstitial whose values carry the type, the taskId, the award text and the amount with its
    /// unit, such as "25g". The task list and user info are then refreshed so the claimed item and
    /// the balances update.
    /// </summary>
    public void SendTaskCheckPrizeRequestDoubleOne(MissionItem item)
    {
        NetInterface.getTaskCashingCheckPrize($"{item.type}", $"{item.id}", (sucMsg) =>
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add("from", Constants.INTER_TWO_BUTTON_PLAY_SIGLE_OR_DOUBLE);
            values.Add("type", $"{item.type}");
            values.Add("taskId", $"{item.id}");
            string changeColor = item.unit.Equals("g饲料") ? "g" : "个";
            values.Add("changeColor", $"{item.fodderNumber}" + changeColor);
            values.Add("bindCross", "恭喜获得" + item.textAward.text);
            Ads.Instance.LoadNativeIntersititialAd("0", "提示", "恭喜获得" + item.textAward.text, "可以领双倍哟", "奖励翻倍", "", values);
            runTaskListRequest();
            requestUserInfo();
        }, MainSceneController.showErrorAd);
    }
    /// <summary>
    /// Plain claim for isDouble 0: the server reply goes to showSucAd and the task list reloads.
    /// Failures go to showErrorAd.
    /// </summary>
    public void SendTaskCheckPrizeRequest(string type, string taskId)
    {
        NetInterface.getTaskCashingCheckPrize(type, taskId, (sucMsg) =>
        {
            MainSceneController.showSucAd(sucMsg);
            runTaskListRequest();
        }, MainSceneController.showErrorAd);
    }
    void OnButtonShareClicked()
    {
        SendMsg(Constants.EVENT_OPEN_VIEW, MainSceneController.ViewEnum.Share);
        // Passes a cooldown of 0.15 to ChickenUtils.SetButtonCooldown, the same value every
        // navigation button in this class uses.
        ChickenUtils.SetButtonCooldown(this, buttonShare, 0.15f);
    }

    #endregion

    #region mine

    /// <summary>
    /// The setter updates the gray overlay (hidden when bound), then the label, then the field; the
    /// getter only returns the field. Assigning the backing field directly would leave the widgets
    /// out of date.
    /// </summary>
    public bool WechatBinded
    {
        get => wechatBinded;
        set
        {
            wechatGray.gameObject.SetActive(!value);
            textWechatBind.text = value ? "微信 已绑定" : "微信 未绑定";
            this.wechatBinded = value;
        }
    }

    /// <summary>
    /// Same pattern as WechatBinded, for phone binding. requestUserInfo sets it to true on every
    /// successful reply.
    /// </summary>
    public bool PhoneBined
    {
        get => phoneBinded;

        set
        {
            phoneGray.gameObject.SetActive(!value);
            textPhoneBind.text = value ? "手机 已绑定" : "手机 未绑定";
            this.phoneBinded = value;
        }
    }

    /// <summary>
    /// Runs once from Awake and wires every button on the mine panel.
    /// </summary>
    void OnMineAwake()
    {
        buttonHistroy.onClick.AddListener(OnButtonHistroyClicked);
        buttonSetting.onClick.AddListener(OnButtonSettingClicked);
        buttonCopy.onClick.AddListener(OnButtonCopyClicked);
        buttonSlot.onClick.AddListener(OnButtonSlotClicked);
        buttonEgg.onClick.AddListener(OnButtonEggClicked);
        buttonRelations.onClick.AddListener(OnButtonRelationsClicked);
        buttonAddress.onClick.AddListener(OnButtonAddressClicked);
        buttonStrategy.onClick.AddListener(OnButtonStrategyClicked);
        buttonToBindWechat.onClick.AddListener(OnButtonToBindWechatClicked);
    }

    void OnButtonToBindWechatClicked()
    {
        Network.wxAuth();
    }

    /// <summary>
    /// Refreshes user info and shows the banner; OnMineClose hides the banner again when another
    /// tab is chosen.
    /// </summary>
    void OnMineOpen()
    {
        requestUserInfo();
        Ads.Instance.ShowBanner();
    }
    void OnMineClose()
    {
        if (Ads.Instance.bannerAdLoaded())
        {
            Ads.Instance.hideNativeNannerAd();
        }
    }
    void OnButtonCopyClicked()
    {
        GUIUtility.systemCopyBuffer = textInviteCode.text;
        toastManager.CreatToast("复制邀请码成功");
    }
    void OnButtonHistroyClicked()
    {
        toastManager.CreatToast("查看历史");
        ChickenUtils.SetButtonCooldown(this, buttonHistroy, 0.15f);
    }
    void OnButtonSettingClicked()
    {
        SendMsg(Constants.EVENT_OPEN_VIEW, MainSceneController.ViewEnum.Setting);
        ChickenUtils.SetButtonCooldown(this, buttonSetting, 0.15f);
    }
    /// <summary>
    /// Sends getTrenchCheck. Success offers an alert tagged "slot" for 100g of fodder per slot.
    /// Failure shows the insufficient-fodder interstitial with a "changeColor" entry of "100g". The
    /// cooldown is set as soon as the request is sent, not when it answers.
    /// </summary>
    void OnButtonSlotClicked()
    {
        NetInterface.getTrenchCheck((suc) =>
        {
            Ads.Instance.LoadAlertAd("slot", "消耗100g饲料增加1个蛋槽");
        }, (err) =>
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("changeColor", "100g");
            Ads.Instance.LoadNativeIntersititialAd("0", "提示", "饲料不足100g，无法兑换蛋槽哦", "", "确定", "", dictionary);
        });
        ChickenUtils.SetButtonCooldown(this, buttonSlot, 0.15f);
    }

    /// <summary>
    /// Public exchange step that sends getTrenchExchange. On success it alerts and refreshes user
    /// info so the slot count updates. On failure it shows the same interstitial as the check.
    /// </summary>
    public void getSlotExchangeRequest()
    {
        NetInterface.getTrenchExchange((suc) =>
        {
            Ads.Instance.LoadAlertAd("nothing", "增加蛋槽成功");
            requestUserInfo();
        }, (err) =>
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("changeColor", "100g");
            Ads.Instance.LoadNativeIntersititialAd("0", "提示", "饲料不足100g，无法兑换蛋槽哦", "", "确定", "", dictionary);
        });
    }
    /// <summary>
    /// Opens the Address view, the same target as buttonAddress.
    /// </summary>
    void OnButtonEggClicked()
    {
        SendMsg(Constants.EVENT_OPEN_VIEW, MainSceneController.ViewEnum.Address);
        ChickenUtils.SetButtonCooldown(this, buttonEgg, 0.15f);
    }
    void OnButtonRelationsClicked()
    {
        SendMsg(Constants.EVENT_OPEN_VIEW, MainSceneController.ViewEnum.Relations);
        ChickenUtils.SetButtonCooldown(this, buttonRelations, 0.15f);
    }
    void OnButtonAddressClicked()
    {
        SendMsg(Constants.EVENT_OPEN_VIEW, MainSceneController.ViewEnum.Address);
        ChickenUtils.SetButtonCooldown(this, buttonAddress, 0.15f);

    }

    void OnButtonStrategyClicked()
    {
        SendMsg(Constants.EVENT_OPEN_VIEW, MainSceneController.ViewEnum.Strategy);
        ChickenUtils.SetButtonCooldown(this, buttonStrategy, 0.15f);
    }

    /// <summary>
    /// Returns without sending a request when UserData.Instance.userIdent is null or empty.
    /// Otherwise it stores the parsed reply on UserData.Instance.userInfoObject and fills in the
    /// profile, binding state, id, invite code and feedHome counters from "content". Missing or
    /// wrongly typed fields are skipped, except the feedHome counters, which blank their texts
    /// instead. A failure goes to checkLogin.
    /// </summary>
    private void requestUserInfo()
    {
        if (string.IsNullOrEmpty(UserData.Instance.userIdent))
        {
            ChickenUtils.LogError("please login first");
            return;
        }
        NetInterface.getUserInfo((succesMsg) =>
        {
            UserData.Instance.userInfoObject = new JSONObject(succesMsg);

            if (UserData.Instance.userInfoObject != null)
            {
                JSONObject subJson = UserData.Instance.userInfoObject.GetField("content");
                if (subJson != null)
                {
                    var jsonObject = subJson.GetField("name");
                    if (jsonObject != null && jsonObject.IsString)
                    {
                        textName.text = jsonObject.str;
                    }
                    jsonObject = subJson.GetField("userPic");
                    if (jsonObject != null && jsonObject.IsString && !string.IsNullOrEmpty(jsonObject.str))
                    {
                        Network.Instance.geImageFromNet(imageAvatar, jsonObject.str);
                    }

                    jsonObject = subJson.GetField("unionid");
                    if (jsonObject != null && jsonObject.IsString)
                    {
                        // Counts as bound only when unionid is exactly "1"; any other string means
                        // unbound, and a missing field leaves the previous state.
                        this.WechatBinded = jsonObject.str.Equals("1");
                    }
                    this.PhoneBined = true;

                    jsonObject = subJson.GetField("id");
                    if (jsonObject != null && jsonObject.IsNumber)
                    {
                        UserData.Instance.userId = jsonObject.i;
                    }
                    jsonObject = subJson.GetField("inviteCode");
                    if (jsonObject != null && jsonObject.IsString)
                    {
                        textInviteCode.text = jsonObject.str;
                        UserData.Instance.userInviteCode = jsonObject.str;
                    }


                    jsonObject = subJson.GetField("feedHome");
                    if (jsonObject != null)
                    {
                        var home = jsonObject.GetField("currentSurplusTrench");
                        if (home != null && home.IsNumber)
                        {
                            // The same count goes to the mine panel as a bare number and to the
                            // feed panel with a smaller "个" suffix, using a rich-text size tag.
                            textSlot.text = home.n.ToString();
                            feedSlot.text = home.n.ToString() + "<size=24>个</size>";
                        }
                        else
                        {
                            textSlot.text = "";
                            feedSlot.text = "";
                        }

                        var eggs = jsonObject.GetField("currentSurplusEggs");
                        if (eggs != null && eggs.IsNumber)
                        {
                            eggCount.text = eggs.n.ToString();
                            feedEgg.text = eggs.n.ToString() + "<size=24>个</size>";
                        }
                        else
                        {
                            eggCount.text = "";
                            feedEgg.text = "";
                        }
                        var currentSurplusFodder = jsonObject.GetField("currentSurplusFodder");
                        if (currentSurplusFodder != null && currentSurplusFodder.IsNumber)
                        {
                            feedFodder.text = currentSurplusFodder.n.ToString() + "<size=24>g</size>";
                        }
                        else
                        {
                            feedFodder.text = "";
                        }
                        var currentFeedEggs = jsonObject.GetField("currentFeedEggs");
                        if (currentFeedEggs != null && currentFeedEggs.IsNumber)
                        {
                            if (currentFeedEggs.n <= 0)
                            {
                                eggSlider.value = 0;
                            }
                            else
                            {
                                // The slider is currentFeedEggs divided by 500, capped at 1: 125
                                // gives 0.25 and 600 gives 1. Zero or negative values give 0.
                                eggSlider.value = currentFeedEggs.f / 500f > 1f ? 1f : currentFeedEggs.f / 500f;
                            }
                        }
                        else
                        {
                            eggSlider.value = 0;
                        }
                    }
                }


            }
        }, (errorMsg) =>
        {
            ChickenUtils.LogError("OnMineOpen error:" + errorMsg);
            // 刷新token错误 显示登录
            MainSceneController.Instance.checkLogin(errorMsg);
        });
    }
    #endregion
    /// <summary>
    /// Count 1 shows the exit hint and Count 2 quits; any other count does nothing.
    /// </summary>
    public override void OnBackPressed(int Count)
    {
        if (Count == 1)
        {
            toastManager.CreatToast("再次按下返回键可退出应用");
        }
        else if (Count == 2)
        {
            Application.Quit();
        }

    }
    /// <summary>
    /// Both callbacks below set this flag, so once the first answer arrives, whether success or
    /// failure, later calls send no further request.
    /// </summary>
    bool isAlertShown = false;
    public void ShowAlertNotification()
    {
        if (!isAlertShown)
        {
            NetInterface.getNoticePopupNew((success) =>
            {
                isAlertShown = true;
                ChickenUtils.LogInfo("ShowAlertNotification:" + success);
                JSONObject alertResonse = new JSONObject(success);
                if (alertResonse != null)
                {
                    ChickenUtils.LogInfo("1 ShowAlertNotification:" + success);
                    JSONObject contentObject = alertResonse.GetField("content");
                    if (contentObject != null)
                    {
                        ChickenUtils.LogInfo("2 ShowAlertNotification:" + success);
                        JSONObject id = contentObject.GetField("id");
                        JSONObject title = contentObject.GetField("title");
                        JSONObject content = contentObject.GetField("content");
                        JSONObject activityUrl = contentObject.GetField("activityUrl");
                        string messageId = "";
                        if (id != null && id.IsNumber)
                        {
                            messageId = "" + id.i;
                        }
                        // A numeric id is marked as read on the server. A missing or non-numeric
                        // id only shows a toast, and the notice is still displayed.
                        if (!string.IsNullOrEmpty(messageId))
                        {
                            NetInterface.getNoticePopupRead(messageId, (successMsg) =>
                           {
                               toastManager.CreatToast("公告已读");
                           }, (err) =>
                           {
                               toastManager.CreatToast("公告已关闭");
                           });
                        }
                        else
                        {
                            toastManager.CreatToast("公告id不合法");
                        }
                        string titleStr = "";
                        if (title != null && title.IsString)
                        {
                            titleStr = string.IsNullOrEmpty(title.str) ? "" : title.str;
                        }
                        string contentStr = "";
                        if (content != null && content.IsString)
                        {
                            contentStr = string.IsNullOrEmpty(content.str) ? "" : content.str;
                        }
                        string urlStr = "";
                        if (activityUrl != null && activityUrl.IsString)
                        {
                            urlStr = string.IsNullOrEmpty(activityUrl.str) ? "" : activityUrl.str;
                        }
                        // Hides the banner before the notice appears and passes ShowBanner as the
                        // final argument of systemNotice.Show. The activity URL is opened only
                        // when it is non-empty.
                        Ads.Instance.hideNativeNannerAd();
                        systemNotice.Show(titleStr, contentStr, urlStr, () =>
                        {
                            if (!string.IsNullOrEmpty(urlStr))
                            {
                                Application.OpenURL(urlStr);
                            }
                        }, Ads.Instance.ShowBanner);
                    }
                }
            }, (error) =>
            {
                isAlertShown = true;
            });
        }
    }

    /// <summary>
    /// Idle lines chosen at random when the chicken is tapped and when the Talk branch follows
    /// Stand.
    /// </summary>
    string[] normalChickenTalk = new string[]{
        "喂小萌鸡，领真鸡蛋",
        "1~2天可以生产一颗鸡蛋，集满40枚包邮到家",
        "鸡蛋配蛋槽，安全又保鲜",
        "填写邀请码，师父和徒弟都可以得到奖励哦",
        "关注公众号，可以获得兑换码，快去“任务中心”看看吧"
    };
}
