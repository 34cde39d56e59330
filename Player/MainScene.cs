// Player stands in for Unity's part: this builds the main scene in code, as Unity would load it.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using View = MainSceneController.ViewEnum;

/// <summary>
/// Builds the main scene: every object is named after the controller field it fills. The root
/// stays inactive while it is wired, and activating it at the end runs Awake in hierarchy order.
/// </summary>
public static class MainScene
{
    /// <summary>
    /// Every ViewEnum value needs an entry here. Build looks each one up by indexer, and a missing
    /// title throws KeyNotFoundException.
    /// </summary>
    static readonly Dictionary<View, string> titles = new Dictionary<View, string>
    {
        [View.MainMenu] = "喂小萌鸡", [View.Login] = "登录", [View.Home] = "首页", [View.Share] = "分享",
        [View.Strategy] = "攻略", [View.Setting] = "设置", [View.AboutUs] = "关于我们", [View.Relations] = "师徒关系",
        [View.Address] = "收货地址", [View.InviteCode] = "邀请码", [View.RedeemCode] = "兑换码",
    };

    public static GameObject Build()
    {
        var root = new GameObject("Main");
        // The root stays inactive while it is wired, so no Awake runs before its fields are set.
        // MainMenuViewController's Awake, for one, reads its buttons.
        root.SetActive(false);
        var canvas = Go("Canvas", root.transform);
        var views = new List<MainSceneController.ViewData>();
        // One view is made per enum value, in the enum's value order, which is also their sibling
        // order under Canvas.
        foreach (View name in Enum.GetValues(typeof(View)))
        {
            var view = Go(name.ToString(), canvas.transform);
            // The title is each view's first child. BuildLogin reads it back with GetChild(0), so
            // nothing may be added to a view before it.
            Label("title", view.transform, titles[name]);
            var onScreen = name == View.MainMenu;
            // This is integer maths. With a width of 1080 the main menu sits at x 540 and every
            // other view at 1620, one screen to the right, all at half height.
            view.transform.position = new Vector3(onScreen ? Screen.width / 2 : Screen.width * 3 / 2, Screen.height / 2);
            // Only MainMenu starts active. The others stay inactive, so their Awake waits until
            // they are first shown.
            view.SetActive(onScreen);
            views.Add(new MainSceneController.ViewData { name = name, view = view });
        }
        BuildMainMenu(Find(views, View.MainMenu));
        BuildLogin(Find(views, View.Login));
        BuildHome(Find(views, View.Home));
        // Strategy gets a controller with no fields wired.
        Find(views, View.Strategy).AddComponent<StrategyViewController>();
        BuildInviteCode(Find(views, View.InviteCode));
        // With these, every view in the titles table carries exactly one controller. A new view
        // needs a case here as well as a title.
        foreach (var plain in new[] { View.Share, View.Setting, View.AboutUs, View.Relations, View.Address, View.RedeemCode })
            Find(views, plain).AddComponent<BaseViewController>();

        var toastManager = Go("ToastManager", root.transform).AddComponent<ToastManager>();
        var dialogs = Go("Dialog", root.transform);
        var prefabs = Go("Prefabs", root.transform);
        // An inactive parent keeps the templates out of view and stops their Awake from running,
        // even after the root is activated.
        prefabs.SetActive(false);
        toastManager.toastPrefab = BuildToast(prefabs.transform);
        // This is wired after the Home controller exists but still before activation, so its Awake
        // already sees listItem.
        Find(views, View.Home).GetComponent<HomeViewController>().listItem = BuildMissionItem(prefabs.transform);

        var main = Go("MainSceneController", root.transform).AddComponent<MainSceneController>();
        main.toastManager = toastManager;
        main.views = views;
        main.dialogBg = Go("dialogBg", dialogs.transform);
        // With alpha 0 the backdrop draws nothing.
        main.dialogBg.AddComponent<Image>().color = new Color(0, 0, 0, 0);
        main.dialog = Go("dialog", dialogs.transform);
        main.textDialog = Label("textDialog", main.dialog.transform, "");
        main.buttonDialogYes = Btn("buttonDialogYes", main.dialog.transform, "确定");
        main.buttonDialogNo = Btn("buttonDialogNo", main.dialog.transform, "取消");

        // Awake now runs, in hierarchy order, on every component under an active object. Inactive
        // views, the prefabs and the system notice wait until they are activated.
        root.SetActive(true);
        return root;
    }

    static void BuildMainMenu(GameObject view)
    {
        var t = view.transform;
        var vc = view.AddComponent<MainMenuViewController>();
        vc.buttonPhoneLogin = Btn("buttonPhoneLogin", t, "手机号登录");
        vc.buttonWechatLogin = Btn("buttonWechatLogin", t, "微信登录");

        // The consent screen is active at load; its own Awake hides it until Show.
        var pp = Go("ProtocolAndPrivate", t).AddComponent<ProtocolAndPrivate>();
        vc.protocolAndPrivate = pp;
        pp.panelTotal = Go("panelTotal", pp.transform);
        var total = pp.panelTotal.transform;
        Label("summary", total, "欢迎使用喂小萌鸡！使用前请阅读并同意《用户协议》和《隐私政策》");
        pp.buttonViewDetail = Btn("buttonViewDetail", total, "查看详情");
        pp.buttonAgreementTotal = Btn("buttonAgreementTotal", total, "同意");
        pp.buttonDisagreementTotal = Btn("buttonDisagreementTotal", total, "不同意");

        pp.panelDetail = Go("panelDetail", pp.transform);
        var detail = pp.panelDetail.transform;
        pp.buttonPrivate = Tab("buttonPrivate", detail, "隐私政策");
        pp.buttonProtocol = Tab("buttonProtocol", detail, "用户协议");
        pp.contentPrivate = Label("contentPrivate", detail, "隐私政策：我们只收集提供服务所需的手机号和设备信息，不会出售您的个人信息。").gameObject;
        pp.contentProtocol = Label("contentProtocol", detail, "用户协议：请文明使用本应用，鸡蛋按订单寄送到您的收货地址。").gameObject;
        pp.buttonClose = Btn("buttonClose", detail, "关闭");
        pp.buttonAgreement = Btn("buttonAgreement", detail, "同意");
        pp.buttonDisagreement = Btn("buttonDisagreement", detail, "不同意");

        pp.panelDialog = Go("panelDialog", pp.transform);
        var dialog = pp.panelDialog.transform;
        Label("message", dialog, "需要同意协议才能继续使用");
        pp.buttonAgreementDialog = Btn("buttonAgreementDialog", dialog, "再看看");
        pp.buttonDisagreementDialog = Btn("buttonDisagreementDialog", dialog, "退出应用");
    }

    /// <summary>A tab button of the consent detail: the Button and its Text on one object.</summary>
    static Button Tab(string name, Transform parent, string text)
    {
        var go = Go(name, parent);
        go.AddComponent<Text>().text = text;
        return go.AddComponent<Button>();
    }

    static void BuildLogin(GameObject view)
    {
        var t = view.transform;
        var vc = view.AddComponent<LoginViewController>();
        // This relies on Build having added the title label as child 0.
        vc.title = t.GetChild(0).GetComponent<Text>();
        vc.inputPhone = Go("inputPhone", t).AddComponent<InputField>();
        vc.inputCode = Go("inputCode", t).AddComponent<InputField>();
        vc.verifyCodeButton = Btn("verifyCodeButton", t, "获取验证码");
        vc.loginButton = Btn("loginButton", t, "登录");
        vc.backButton = Btn("backButton", t, "返回");
        vc.Interface = "";
    }

    static void BuildHome(GameObject view)
    {
        var t = view.transform;
        var vc = view.AddComponent<HomeViewController>();
        var group = Go("toggleGroup", t);
        vc.toggleGroup = group.AddComponent<ToggleGroup>();
        vc.toggles = new List<Toggle>();
        // The tuple order fixes the toggle indices: 0 Feed, 1 Mission, 2 Mine.
        foreach (var (name, label) in new[] { ("Feed", "喂鸡"), ("Mission", "任务"), ("Mine", "我的") })
        {
            var toggle = Go(name, group.transform).AddComponent<Toggle>();
            Label("label", toggle.transform, label);
            vc.toggles.Add(toggle);
        }
        // Feed starts selected, set while the scene is still inactive.
        vc.toggles[0].isOn = true;
        vc.contentFeed = Go("contentFeed", t);
        vc.contentMission = Go("contentMission", t);
        vc.contentMine = Go("contentMine", t);

        // Feed tab.
        var feed = vc.contentFeed.transform;
        vc.bigCloud = Go("bigCloud", feed).transform;
        vc.smallCloud = Go("smallCloud", feed).transform;
        var chicken = Go("chickenAnimation", feed);
        var image = chicken.AddComponent<Image>();
        chicken.AddComponent<Button>();
        Label("Text", chicken.transform, "小鸡");
        vc.chickenAnimation = chicken.AddComponent<CAnimation>();
        vc.chickenAnimation.image = image;
        vc.chickenAnimation.animationDatas = new List<CAnimation.AnimationData>();
        // Every AnimationName gets three blank 200×200 frames with a centred pivot, so any name
        // the controller asks for is present.
        foreach (CAnimation.AnimationName name in Enum.GetValues(typeof(CAnimation.AnimationName)))
        {
            var frames = new List<Sprite>();
            for (var i = 0; i < 3; i++)
                frames.Add(Sprite.Create(new Texture2D(200, 200), new Rect(0, 0, 200, 200), new Vector2(0.5f, 0.5f)));
            vc.chickenAnimation.animationDatas.Add(new CAnimation.AnimationData { name = name, frames = frames });
        }
        vc.chickenDialog = Go("chickenDialog", feed);
        vc.chickenTalk = Label("chickenTalk", vc.chickenDialog.transform, "");
        vc.feedSlot = Label("feedSlot", feed, "");
        vc.feedEgg = Label("feedEgg", feed, "");
        vc.feedFodder = Label("feedFodder", feed, "");
        vc.eggSlider = Go("eggSlider", feed).AddComponent<Slider>();
        vc.feedBtn = Btn("feedBtn", feed, "喂食");
        vc.eggBtn = Btn("eggBtn", feed, "收鸡蛋");
        var loop = Go("loopMessager", feed);
        vc.loopMessager = loop.AddComponent<LoopMessager>();
        vc.loopMessager.background = Go("background", loop.transform).AddComponent<Image>();
        vc.loopMessager.content = Label("content", loop.transform, "");
        vc.buttonQuestionMark = Btn("buttonQuestionMark", feed, "?");
        vc.buttonGiftLeft = Btn("buttonGiftLeft", feed, "礼包");
        vc.buttonGiftRight = Btn("buttonGiftRight", feed, "礼包");

        // Mission tab.
        var mission = vc.contentMission.transform;
        vc.signItems = new List<SignItem>();
        // There are seven sign items, all named "signItem". Their list order matches their child
        // order.
        for (var i = 0; i < 7; i++)
        {
            var item = Go("signItem", mission).AddComponent<SignItem>();
            item.whiteDot = Go("whiteDot", item.transform);
            item.whiteDot.AddComponent<Image>();
            item.textName = Label("textName", item.transform, "");
            item.textValue = Label("textValue", item.transform, "");
            vc.signItems.Add(item);
        }
        vc.buttonSignByViewVideo = Btn("buttonSignByViewVideo", mission, "看视频签到");
        vc.listView = Go("listView", mission).AddComponent<ListView>();
        vc.listView.content = Go("content", vc.listView.transform).transform;
        vc.buttonShare = Btn("buttonShare", mission, "分享");

        // Mine tab.
        var mine = vc.contentMine.transform;
        vc.imageAvatar = Go("imageAvatar", mine).AddComponent<Image>();
        vc.textName = Label("textName", mine, "");
        vc.textInviteCode = Label("textInviteCode", mine, "");
        vc.buttonCopy = Btn("buttonCopy", mine, "复制");
        vc.wechatGray = Go("wechatGray", mine).AddComponent<Image>();
        vc.textWechatBind = Label("textWechatBind", mine, "");
        vc.buttonToBindWechat = Btn("buttonToBindWechat", mine, "绑定微信");
        vc.phoneGray = Go("phoneGray", mine).AddComponent<Image>();
        vc.textPhoneBind = Label("textPhoneBind", mine, "");
        vc.textSlot = Label("textSlot", mine, "");
        vc.buttonSlot = Btn("buttonSlot", mine, "兑换蛋槽");
        vc.eggCount = Label("eggCount", mine, "");
        vc.buttonEgg = Btn("buttonEgg", mine, "鸡蛋");
        vc.buttonHistroy = Btn("buttonHistroy", mine, "历史订单");
        vc.buttonRelations = Btn("buttonRelations", mine, "师徒");
        vc.buttonAddress = Btn("buttonAddress", mine, "地址");
        vc.buttonStrategy = Btn("buttonStrategy", mine, "攻略");
        vc.buttonSetting = Btn("buttonSetting", mine, "设置");

        // The notice pops over every tab, so it sits directly under Home.
        var notice = Go("systemNotice", t);
        vc.systemNotice = notice.AddComponent<SystemNotice>();
        vc.systemNotice.title = Label("title", notice.transform, "");
        vc.systemNotice.content = Label("content", notice.transform, "");
        vc.systemNotice.buttonClose = Btn("buttonClose", notice.transform, "关闭");
        vc.systemNotice.buttonAction = Btn("buttonAction", notice.transform, "查看活动");
        // The notice is hidden only after its fields are wired, and its Awake runs when it is
        // first shown.
        notice.SetActive(false);
    }

    static void BuildInviteCode(GameObject view)
    {
        var t = view.transform;
        var vc = view.AddComponent<InviteCodeViewController>();
        var code = Go("codeInput", t);
        vc.codeInput = code.AddComponent<CodeInput>();
        vc.codeInput.inputField = Go("inputField", code.transform).AddComponent<InputField>();
        vc.codeInput.codeTexts = new List<Text>();
        // There are six digit labels, all named "code", indexed in creation order.
        for (var i = 0; i < 6; i++) vc.codeInput.codeTexts.Add(Label("code", code.transform, ""));
        vc.buttonCommit = Btn("buttonCommit", t, "提交");
        // Commit starts disabled.
        vc.buttonCommit.interactable = false;
        vc.buttonBack = Btn("buttonBack", t, "返回");
    }

    static GameObject BuildToast(Transform prefabs)
    {
        var go = Go("Toast", prefabs);
        var toast = go.AddComponent<Toast>();
        toast.image = go.AddComponent<Image>();
        // The toast background is sized 600×80.
        toast.image.rectTransform.sizeDelta = new Vector2(600, 80);
        toast.text = Label("text", go.transform, "");
        return go;
    }

    static GameObject BuildMissionItem(Transform prefabs)
    {
        var go = Go("MissionItem", prefabs);
        var item = go.AddComponent<MissionItem>();
        item.textName = Label("textName", go.transform, "");
        item.textDesc = Label("textDesc", go.transform, "");
        item.textAward = Label("textAward", go.transform, "");
        item.buttonAction = Btn("buttonAction", go.transform, "去完成");
        // The button object holds no Text itself, so this finds the child label that Btn created.
        item.buttonText = item.buttonAction.GetComponentInChildren<Text>();
        return go;
    }

    /// <summary>
    /// List.Find yields null for an absent name, and .view then throws NullReferenceException.
    /// </summary>
    static GameObject Find(List<MainSceneController.ViewData> views, View name) => views.Find(v => v.name == name).view;

    static GameObject Go(string name, Transform parent)
    {
        var go = new GameObject(name);
        // With worldPositionStays false, the child keeps its zero local position and unit scale
        // instead of a world position.
        go.transform.SetParent(parent, false);
        return go;
    }

    static Text Label(string name, Transform parent, string text)
    {
        var label = Go(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>A button with its label on a child "Text".</summary>
    static Button Btn(string name, Transform parent, string label)
    {
        // The label is a child named "Text", so callers reach it through
        // GetComponentInChildren<Text>.
        var button = Go(name, parent).AddComponent<Button>();
        Label("Text", button.transform, label);
        return button;
    }
}
