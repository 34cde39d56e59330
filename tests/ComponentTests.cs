/*
 * Tests the game's UI components one by one, built in one of two ways: Make, Go, Add and On
 * assemble a component under an inactive root and then activate it, as a loading scene would,
 * while Held copies a component found in the main scene's views. Each test drives its component by
 * taps, text, engine ticks or reflection on private fields, and then reads back text, colours,
 * positions, clipboard contents and callbacks. Tick advances the engine in 1/32-second steps so
 * that timed effects see many frames.
 */
using System.Linq;
using System.Reflection;
using ByteDance.Union;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ComponentTests : GameTest
{
    const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
    /// <summary>
    /// Shared by the helpers below; each Make call replaces it, so Go and Add always attach to the
    /// root made most recently.
    /// </summary>
    static GameObject root;
    // Make, wire, On: as a scene loads; Held: a copy from the scene.
    static T Make<T>() where T : Component { Start(); (root = new GameObject("R")).SetActive(false); return root.AddComponent<T>(); }
    static GameObject Go(string n) { var g = new GameObject(n); g.transform.SetParent(root.transform); return g; }
    static T Add<T>(string n) where T : Component => Go(n).AddComponent<T>();
    /// <summary>
    /// Activating the root only after the fields are wired means anything the component does on
    /// activation already sees its references.
    /// </summary>
    static void On() => root.SetActive(true);
    /// <summary>
    /// Looks through the main scene's views in order and instantiates a copy of the first matching
    /// component it finds, so the scene's own component is left untouched; First throws if no view
    /// has one.
    /// </summary>
    static T Held<T>() where T : Component { Start(); return Object.Instantiate(MainSceneController.Instance.views.Select(v => v.view.GetComponentInChildren<T>()).First(c => c != null)); }
    /// <summary>
    /// For s = 1 this runs 32 ticks, because 1/32 is exact in binary floating point and the sum
    /// reaches s without drift.
    /// </summary>
    static void Tick(float s) { for (float t = 0; t < s; t += 1f / 32) Engine.Tick(1f / 32); }

    [Fact]
    public void OrderItemCopies()
    {
        var o = Make<OrderItem>();
        (o.textOrderNumber, o.textExpressNumber, o.buttonCopyOrderNumber, o.buttonCopyExpressNumber) = (Add<Text>("o"), Add<Text>("e"), Add<Button>("co"), Add<Button>("ce"));
        (o.textOrderNumber.text, o.textExpressNumber.text) = ("NO1", "SF2");
        On();
        Tap("co");
        // With no toast manager wired, the copy still happens but no 复制 toast appears; the private
        // field is then set by reflection so that the second tap can show one.
        Assert.True(GUIUtility.systemCopyBuffer == "NO1" && !Shows("复制"));
        typeof(OrderItem).GetField("toastManager", Any).SetValue(o, Find<ToastManager>("ToastManager"));
        Tap("ce");
        Assert.True(GUIUtility.systemCopyBuffer == "SF2" && Shows("复制快递单号成功"));
    }

    [Fact]
    public void ItemsLook()
    {
        var r = Make<RelationItem>();
        (r.imageType, r.textType, r.noMaster, r.info) = (Add<Image>("i"), Add<Text>("t"), Go("n"), Go("f"));
        On();
        // Encodes one look as the type label, whether noMaster and info are active, and the image
        // colour converted to bytes.
        string Look(int t) { r.SetType((RelationItem.Type)t); return $"{r.textType.text}{r.noMaster.activeSelf}{r.info.activeSelf}{(Color32)r.imageType.color}"; }
        const string o = "RGBA(252, 110, 0, 255)", g = "徒FalseTrueRGBA(89, 191, 17, 255)";
        // Types 0 and 1 both show 师 in orange, with noMaster and info swapped; 2 gives 徒 in green,
        // and 9 is expected to look the same as 2.
        Assert.Equal(new[] { "师TrueFalse" + o, "师FalseTrue" + o, g, g }, new[] { 0, 1, 2, 9 }.Select(Look));
        var d = Make<DemoItem>();
        var (image, text) = (Add<Image>("i"), Add<Text>("t"));
        On();
        // The test never assigns these children to d, so DemoItem must pick up the Image and Text
        // under its root by itself; before any content is set, the text shows "-".
        Assert.Equal("-", text.text);
        d.SetContent("你好", Color.black);
        Assert.True(text.text == "你好" && image.color.Equals(Color.black));
        var s = Held<SignItem>();
        Assert.False(s.isHighLignt);
        s.isHighLignt = true;
        s.SetNameAndValue("第1天", "10g");
        // The copy made by Held is on screen, so its child texts can be found by name.
        Assert.True(s.whiteDot.activeSelf && Shows("textName: 第1天") && Shows("textValue: 10g"));
    }

    [Fact]
    public void CodeInputDropsExtra()
    {
        var c = Held<CodeInput>();
        var got = "";
        c.SetOnCodeChangedListener(v => got = v);
        string Boxes(string s) { c.inputField.text = s; return got + ":" + string.Join(",", c.codeTexts.Select(t => t.text)); }
        // Seven digits keep only the first six, and both the callback and the boxes see the
        // trimmed value; setting "9" afterwards clears every box past the first.
        Assert.Equal(new[] { "123456:1,2,3,4,5,6", "9:9,,,,," }, new[] { "1234567", "9" }.Select(Boxes));
    }

    [Fact]
    public void CAnimationLoops()
    {
        var a = Held<CAnimation>();
        var f = a.animationDatas[1].frames;
        var seen = "";
        a.SetOnAnimationEnd(n => seen += n);
        a.SetAnimation(CAnimation.AnimationName.Talk, 2);
        // Sampling every second tick reads frames 0, 1, 2 and then repeats; the end callback adds
        // Talk just before the sixth sample, after two loops, and the animation keeps going, so
        // the callback fires again before the twelfth sample.
        for (int i = 0; i < 24; i++) { Engine.Tick(1f / 60); seen += i % 2 == 1 ? f.IndexOf(a.image.sprite) + " " : ""; }
        Assert.Equal("0 1 2 0 1 Talk2 0 1 2 0 1 Talk2 ", seen);
    }

    [Fact]
    public void GradientByHeight()
    {
        var g = new GameObject("g").AddComponent<Gradient>();
        var vh = new VertexHelper();
        // The vertices are added out of height order; red runs from 0 at the lowest vertex to 255
        // at the highest, and y = 50, halfway, gives 127.
        foreach (var y in new[] { 0f, 100, 50 }) vh.AddVert(new UIVertex { position = new Vector3(0, y) });
        g.ModifyMesh(vh);
        var v = new UIVertex();
        Assert.Equal(new[] { 0, 255, 127 }, Enumerable.Range(0, 3).Select(i => { vh.PopulateUIVertex(ref v, i); return (int)v.color.r; }));
    }

    [Fact]
    public void LoopMessagerScrolls()
    {
        var l = Held<LoopMessager>();
        var (bg, t) = (l.background, l.content);
        l.Show("abc");
        var seen = "";
        // The ticks add up, so samples fall at 0, 0.4, 27.9 and 56.4 seconds: the background
        // widens from 84 to 580 and the text appears at about x 570, scrolls left past 250 and
        // then past zero, and the bar shrinks back and hides the text.
        foreach (var s in new[] { 0, 0.4f, 27.5f, 28.5f }) { Tick(s); seen += $"{bg.rectTransform.sizeDelta.x} {t.isActiveAndEnabled} {(int)t.transform.position.x / 10},"; }
        Assert.Equal("84 False 0,580 True 57,580 True 25,84 False -7,", seen); // to -72
    }

    [Fact]
    public void SystemNoticeCallsBack()
    {
        var n = Held<SystemNotice>();
        int acts = 0;
        n.Show("公告", "", "", () => acts++, () => acts += n.gameObject.activeSelf ? 10 : 100);
        Assert.True(Shows("title: 公告") && Engine.Find("systemNotice(Clone)/buttonAction") == null);
        Tap("systemNotice(Clone)/buttonClose");
        for (int i = 0; i < 2; i++) { n.Show("", "", "x", () => acts++, null); Tap("systemNotice(Clone)/buttonAction"); }
        // 102 is 100 from the close tap, meaning the notice was already inactive when its close
        // callback ran, plus 1 from each of the two action taps; an empty button text leaves
        // buttonAction hidden.
        Assert.Equal(102, acts);
    }

    [Fact]
    public void ToastsStackUp()
    {
        Start();
        var tm = Find<ToastManager>("ToastManager");
        foreach (var s in "一二三") tm.CreatToast(s + "");
        Run(0.3f);
        // The children are in creation order: the newest toast sits at 0, and the earlier two have
        // been pushed up to 140 and 220.
        Assert.Equal(new[] { 220f, 140f, 0f }, tm.transform.Cast<Transform>().Select(t => t.localPosition.y));
    }

    [Fact]
    public void ChickenUtilsCountdown()
    {
        Start();
        var b = Find<Button>("buttonPhoneLogin");
        ChickenUtils.SetButtonCooldownBySeconds(b, b, 3, true);
        var seen = "";
        for (int i = 0; i < 4; i++) { seen += b.interactable + b.GetComponentInChildren<Text>().text + " "; Tick(1); }
        // The button stays disabled and counts down from 3秒, and after three seconds it gets its
        // own label back and becomes tappable again.
        Assert.Equal("False3秒 False2秒 False1秒 True手机号登录 ", seen);
        // 72 is 3 characters times 24, since each character of the stub font is as wide as the
        // font size.
        Assert.Equal(72, ChickenUtils.GetFontlen("abc", 24));
    }

    /// <summary>
    /// Serves both as the Android object, recording each method name and its single argument, and
    /// as the dislike listener, appending the index and reason it is given.
    /// </summary>
    class Java : AndroidJavaObject, IDislikeInteractionListener
    {
        public string Log = "";
        public object Arg;
        public Java() : base("") { }
        public override void Call(string m, params object[] a) { Log += m + " "; Arg = a.SingleOrDefault(); }
        public void OnSelected(int i, string reason) => Log += i + reason;
        public void OnCancel() { }
    }

    [Fact]
    public void AdsHelperAndAdDislike()
    {
        var f = typeof(AdsHelper).GetField("adNative", Any);
        // Clearing the static field makes the first LoadSplashAd create the ad native; the second
        // call must reuse the same instance.
        f.SetValue(null, null);
        AdsHelper.LoadSplashAd();
        var a = f.GetValue(null);
        AdsHelper.LoadSplashAd();
        Assert.True(a != null && a == f.GetValue(null));
        var java = new Java();
        // The constructor is non-public, so it is invoked by reflection with the recording object
        // in place of the Android one.
        var ad = (AdDislike)typeof(AdDislike).GetConstructors(Any)[0].Invoke(new object[] { java });
        ad.ShowDislikeDialog();
        ad.SetDislikeInteractionCallback(java);
        // The argument passed to setDislikeInteractionCallback must be the proxy, and calling its
        // onSelected must reach the listener, which appends 2x to the log.
        Assert.IsType<DislikeInteractionCallback>(java.Arg).onSelected(2, "x");
        Assert.Equal("showDislikeDialog setDislikeInteractionCallback 2x", java.Log);
    }
}
