/*
 * Drives a single-scene UI in which panels slide in from the right and a list serves as the stack
 * of open views. Awake wires every view controller to a shared toast manager and to message and
 * dialog callbacks, opens the main menu, and starts a retried request that decides whether banner
 * ads show. Views ask for transitions through string messages, and a flag drops further messages
 * until the running animation's completion callback or an error clears it. Update turns two Escape
 * presses within two seconds into different back events, and static helpers turn JSON replies with
 * code and message fields into toasts or alert ads.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MainSceneController : MonoBehaviour, ISceneController
{
    /// <summary>
    /// Key read from the content object of the version-control reply; its boolean value decides
    /// banner visibility.
    /// </summary>
    const string version_tag = "1.0.0";
    /// <summary>
    /// Set in Awake; the toast helpers and the version-request callbacks reach this object through
    /// it, so they depend on Awake having run.
    /// </summary>
    public static MainSceneController Instance;
    public ToastManager toastManager;
    [Serializable]
    public class ViewData
    {
        public ViewEnum name;
        public GameObject view;
    }
    public enum ViewEnum
    {
        MainMenu,
        Login, //登录窗口
        Home,
        Share,
        Strategy,
        Setting,
        AboutUs,
        Relations,
        Address,
        InviteCode,
        RedeemCode,
    }
    public List<ViewData> views;
    /// <summary>
    /// Open views in opening order, with the last element on top. Awake adds only MainMenu; other
    /// views are added once their slide-in finishes and are removed by reference wherever they sit.
    /// </summary>
    List<GameObject> viewStack = new List<GameObject>();
    public GameObject dialogBg;
    public GameObject dialog;
    public Button buttonDialogYes;
    public Button buttonDialogNo;
    public Text textDialog;
    /// <summary>
    /// pressedBack marks that a first Escape was seen; timer counts seconds since then and ends the
    /// window after 2.
    /// </summary>
    private bool pressedBack = false;
    private float timer = 0.0f;
    private bool mIsShowAd = false;
    public bool isShowAd { get { return mIsShowAd; } set { mIsShowAd = value; } }
    /// <summary>
    /// Delay in seconds before retrying the version request; grows by 3 after every failure.
    /// </summary>
    long bannerReloadDuration = 0;
    private void runVersionControlRequest()
    {
        NetInterface.getTaskVersionControl(delegate (string suc)
        {
            JSONObject json = new JSONObject(suc);
            JSONObject content = json?.GetField("content");
            JSONObject isShowPlayBanner = content?.GetField(version_tag);
            // Missing content, a missing key or a non-boolean value all count as true, so banners
            // show unless the server sends false.
            if (isShowPlayBanner != null && isShowPlayBanner.IsBool)
            {
                MainSceneController.Instance.isShowAd = isShowPlayBanner.b;
            }
            else
            {
                MainSceneController.Instance.isShowAd = true;
            }
            // The banner is shown from here only when Ads.Instance.showBannerCalled is already
            // set.
            if(MainSceneController.Instance.isShowAd&& Ads.Instance.showBannerCalled)
            {
                Ads.Instance.ShowBanner();
            }
        }, delegate (string error)
        {
            // Retries wait 3, 6, 9 ... 60 seconds, so there are twenty retries; the next failure
            // pushes the delay to 63 and no further retry is scheduled.
            bannerReloadDuration += 3;
            ChickenUtils.LogError("runVersionControlRequest error:" + error);
            if (bannerReloadDuration <= 60)
            {
                // Invoke finds the method by its name string, so renaming runVersionControlRequest
                // ends the retries without a compile error.
                Instance.Invoke("runVersionControlRequest", bannerReloadDuration);
            }
        });
        
    }
    private void Awake()
    {
        Tracking.Instance.setPrintLog(true);
        Tracking.Instance.init("YOUR_TRACKING_APP_ID", "_default_");
        // Assigned before the version request and view wiring so their later callbacks find this
        // object.
        Instance = this;
        Application.targetFrameRate = 30;
        Ads.Instance.getCodeDictFromNet();
        dialogBg.SetActive(false);
        dialog.SetActive(false);
        runVersionControlRequest();
        // Every listed view gets the shared toast manager, its enum name and the two callbacks;
        // only MainMenu is pushed and opened here, and the rest wait for an open message.
        foreach (var viewData in views)
        {
            //初始化view
            IViewController vc = viewData.view.GetComponent<IViewController>();
            vc.toastManager = toastManager;
            vc.viewName = viewData.name;
            //回调事件
            vc.SendMsg = OnRecieveMessage;
            vc.ShowDialog = ShowDialog;
            if (viewData.name == ViewEnum.MainMenu)
            {
                PushView(viewData.view);
                vc.OnOpen();
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Escape is handled only while some view is on the stack, and it goes to the top view.
        GameObject currentViewObject = GetCurrentView();
        if (currentViewObject != null)
        {
            IViewController currentView = currentViewObject.GetComponent<IViewController>();
            // Within the window a second Escape sends 2; outside it, Escape sends 1 and opens a
            // new window. Example: presses at 0 s and 1.5 s send 1 then 2, while presses at 0 s
            // and 2.5 s send 1 twice.
            if (pressedBack == true)
            {
                timer += Time.deltaTime;
                if (timer > 2)
                {
                    pressedBack = false;
                }

                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    if (currentView != null)
                    {
                        //2是退出
                        currentView.OnBackPressed(2);
                    }
                }
            }
            else
            {
                //1是提示
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    if (currentView != null)
                    {
                        currentView.OnBackPressed(1);
                    }
                    pressedBack = true;
                    timer = 0;
                }
            }
        }
    }
    //转场过滤字段
    bool isTransRunning = false;
    private void OnRecieveMessage(string msg, object v)
    {
        // A message arriving while a transition runs is dropped, not queued; every branch below
        // must clear isTransRunning, either in a completion callback, in a catch or directly.
        if (isTransRunning)
        {
            return;
        }
        isTransRunning = true;
        GameObject obj = null;
        switch (msg)
        {
            case Constants.EVENT_LOG_OUT:
                // v names the view to log out from; when it is MainMenu nothing slides out.
                if ((ViewEnum)v == ViewEnum.MainMenu)
                {
                    isTransRunning = false;
                }
                else
                {
                    try
                    {
                        obj = FindView((ViewEnum)v);
                        obj.transform.DOMoveX(Screen.width * 3 / 2, 0.45f).SetEase(Ease.InOutBack).OnComplete(() =>
                        {
                            obj.SetActive(false);
                            obj.GetComponent<IViewController>().OnClosed();
                            isTransRunning = false;
                        });
                        // Removed from the stack before its slide-out ends, so the loop below
                        // leaves it to the animation.
                        PopView(obj);
                    }
                    catch (Exception e)
                    {
                        isTransRunning = false;
                        ChickenUtils.LogError("Constants.EVENT_LOG_OUT Exception" + e.ToString());
                    }
                }
                // Walking from the top down lets PopView remove entries without skipping any;
                // every remaining non-MainMenu view snaps off-screen with a zero-length tween and
                // is closed.
                for (int i = viewStack.Count - 1; i >= 0; --i)
                {
                    GameObject preView = viewStack[i];
                    IViewController viewController = preView.GetComponent<IViewController>();
                    if (viewController.viewName != ViewEnum.MainMenu)
                    {
                        preView.transform.DOMoveX(Screen.width * 3 / 2, 0f);
                        preView.SetActive(false);
                        PopView(preView);
                        viewController.OnClosed();
                    }
                }
                break;
            case Constants.EVENT_OPEN_VIEW:
                try
                {
                    // A name not found in views makes FindView return null, the next line throws,
                    // and the catch releases the transition flag.
                    obj = FindView((ViewEnum)v);
                    obj.SetActive(true);
                    obj.GetComponent<IViewController>().OnOpen();
                    // The on-screen centre is Screen.width / 2 and off-screen is one width further
                    // right: with a 1080-pixel screen, 540 and 1620.
                    obj.transform.DOMoveX(Screen.width / 2, 0.45f).SetEase(Ease.InOutBack).OnComplete(() =>
                    {
                        // The view is pushed only after its slide-in, so GetCurrentView here still
                        // returns the previous top, which is told it is hidden.
                        GameObject topView = GetCurrentView();
                        if (topView != null)
                        {
                            topView.GetComponent<IViewController>().OnHiden();
                        }
                        PushView(obj);
                        isTransRunning = false;
                    });

                }
                catch (Exception e)
                {
                    isTransRunning = false;
                    ChickenUtils.LogError("Constants.EVENT_OPEN_VIEW + v: " + obj + " exception" + e.ToString());
                }
                break;
            case Constants.EVENT_CLOSE_VIEW:
                try
                {
                    obj = FindView((ViewEnum)v);
                    // After the slide-out the view is deactivated, closed and popped, and
                    // whichever view is then on top is told it is shown again.
                    obj.transform.DOMoveX(Screen.width * 3 / 2, 0.45f).SetEase(Ease.InOutBack).OnComplete(() =>
                    {
                        obj.SetActive(false);
                        obj.GetComponent<IViewController>().OnClosed();
                        PopView(obj);
                        GetCurrentView().GetComponent<IViewController>().OnShown();
                        isTransRunning = false;
                    });
                }
                catch (Exception e)
                {
                    isTransRunning = false;
                    ChickenUtils.LogError("Constants.EVENT_OPEN_VIEW + v: " + obj + " exception" + e.ToString());
                }
                break;
            default:
                isTransRunning = false;
                break;
        }
    }

    /// <summary>
    /// Linear search over views; the first entry with a matching name wins, and null is returned
    /// when none matches.
    /// </summary>
    public GameObject FindView(ViewEnum name)
    {
        foreach (var viewInfo in views)
        {
            if (viewInfo.name == name)
            {
                return viewInfo.view;
            }
        }
        return null;
    }

    /// <summary>
    /// Shows a yes/no dialog; callback receives true for yes and false for no, once per click.
    /// </summary>
    public void ShowDialog(string content, UnityAction<bool> callback)
    {
        dialogBg.SetActive(true);
        dialog.SetActive(true);
        // Clearing listeners first keeps callbacks from an earlier dialog from firing on this one.
        buttonDialogNo.onClick.RemoveAllListeners();
        buttonDialogYes.onClick.RemoveAllListeners();
        textDialog.text = content;
        // Dims the background to 40% opacity over 0.45 s while the dialog jumps into place.
        dialogBg.GetComponent<Image>().DOFade(0.4f, 0.45f);
        // Button listeners are attached only after the jump ends, so clicks during the 0.45 s
        // entrance do nothing.
        dialog.transform.DOLocalJump(Vector3.zero, 0.45f,3,0.45f).OnComplete(() =>
        {
            buttonDialogNo.onClick.AddListener(() =>
            {
                dialogBg.GetComponent<Image>().DOFade(0, 0.45f).OnComplete(()=> 
                {
                    dialogBg.SetActive(false);
                });
                // The dialog hides immediately, while the background fades out and is deactivated
                // after its fade.
                dialog.SetActive(false);
                callback(false);
            });
            buttonDialogYes.onClick.AddListener(() =>
            {
                dialogBg.GetComponent<Image>().DOFade(0, 0.45f).OnComplete(() =>
                {
                    dialogBg.SetActive(false);
                });
                dialog.SetActive(false);
                callback(true);
            });
        });
    }
    public void SendMsg(string msg, object v)
    {
        OnRecieveMessage(msg, v);
    }
    /// <summary>
    /// Returns false only when the reply's code is the number -6009: it then toasts, logs out from
    /// the current view and deletes the stored user_ident key. Every other reply, including one
    /// without a code, shows a generic failure toast and returns true.
    /// </summary>
    public bool checkLogin(string msg)
    {
        JSONObject json = new JSONObject(msg);
        if (json != null)
        {
            JSONObject codeInfo = json.GetField("code");
            if (codeInfo != null)
            {
                if (codeInfo.IsNumber && codeInfo.i==-6009)
                {
                    toastManager.CreatToast("session过期,请重新登录");
                    // The current view's name is passed so EVENT_LOG_OUT slides that view out and
                    // clears the rest down to MainMenu.
                    SendMsg(Constants.EVENT_LOG_OUT, GetCurrentView().GetComponent<IViewController>().viewName);
                    PlayerPrefs.DeleteKey("user_ident");
                    return false;
                }
            }
            toastManager.CreatToast("获取信息失败");
        }
        else
        {
            toastManager.CreatToast("获取信息失败");
        }
        return true;
    }
    private void PushView(GameObject gameObject)
    {
        viewStack.Add(gameObject);
    }

    /// <summary>
    /// Removes the first occurrence by reference, from any position; returns false when absent.
    /// </summary>
    private bool PopView(GameObject gameObject)
    {
        return viewStack.Remove(gameObject);
    }

    private GameObject GetCurrentView()
    {
        if (viewStack.Count == 0)
        {
            return null;
        }
        else
        {
            return viewStack[viewStack.Count - 1];
        }
    }
    /// <summary>
    /// For a reply whose numeric code is not 200 and whose message is a non-empty string, shows
    /// that message as an alert ad; anything else is ignored.
    /// </summary>
    public static void showErrorAd(string error)
    {
        JSONObject json = new JSONObject(error);
        if (json != null)
        {
            JSONObject rescode = json.GetField("code");
            if (rescode != null)
            {
                if (rescode.IsNumber && (int)rescode.n != 200)
                {
                    JSONObject rescontent = json.GetField("message");
                    if (rescontent != null)
                    {
                        if (rescontent.IsString && !string.IsNullOrEmpty(rescontent.str))
                        {
                            Ads.Instance.LoadAlertAd("nothing", rescontent.str);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Toasts the message of a reply with code 200 and a non-empty string message; other replies
    /// show nothing.
    /// </summary>
    public static void showSucToast(string error)
    {
        JSONObject json = new JSONObject(error);
        if (json != null)
        {
            JSONObject rescode = json.GetField("code");
            if (rescode != null)
            {
                if (rescode.IsNumber && (int)rescode.n == 200)
                {
                    JSONObject rescontent = json.GetField("message");
                    if (rescontent != null)
                    {
                        if (rescontent.IsString && !string.IsNullOrEmpty(rescontent.str))
                        {
                            Instance.toastManager.CreatToast(rescontent.str);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Counterpart of showSucToast: toasts the message only when the numeric code is not 200.
    /// </summary>
    public static void showErrorToast(string error)
    {
        JSONObject json = new JSONObject(error);
        if (json != null)
        {
            JSONObject rescode = json.GetField("code");
            if (rescode != null)
            {
                if (rescode.IsNumber && (int)rescode.n != 200)
                {
                    JSONObject rescontent = json.GetField("message");
                    if (rescontent != null)
                    {
                        if (rescontent.IsString && !string.IsNullOrEmpty(rescontent.str))
                        {
                            Instance.toastManager.CreatToast(rescontent.str);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// For a code-200 reply with a non-empty message, shows an alert ad; when the message holds a
    /// positive amount with a unit, that amount is passed along as changeColor.
    /// </summary>
    public static void showSucAd(string suc)
    {
        JSONObject json = new JSONObject(suc);
        if (json != null)
        {
            JSONObject rescode = json.GetField("code");
            if (rescode != null)
            {
                if (rescode.IsNumber && (int)rescode.n == 200)
                {
                    JSONObject rescontent = json.GetField("message");
                    if (rescontent != null)
                    {
                        if (rescontent.IsString && !string.IsNullOrEmpty(rescontent.str))
                        {
                            Dictionary<string, string> extradic = new Dictionary<string, string>();
                            string changeChickenNumber = getGreenString(rescontent.str);
                            if (!string.IsNullOrEmpty(changeChickenNumber))
                            {
                                extradic.Add("from", "nothing");
                                extradic.Add("changeColor", changeChickenNumber);
                            }
                            if (extradic.Count > 0)
                            {
                                Ads.Instance.LoadAlertAd(rescontent.str, extradic);
                            }
                            else
                            {
                                Ads.Instance.LoadAlertAd("nothing", rescontent.str);
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Returns null for null or empty input. Otherwise it returns the first number in source plus
    /// its unit (g, 个 or 枚), or "" when there is no unit or the value is not a number above zero. For
    /// example, "获得12.5g" gives "12.5g" and "共5次" gives "".
    /// </summary>
    public static string getGreenString(string source)
    {
        if (string.IsNullOrEmpty(source))
        {
            return null;
        }
        string changeChickenNumber = "";
        string resultUnit = "";
        // Scans for the first character between '0' and '9', then extends it with digits, '.' and
        // '*'; any other character ends the scan, and g, 个 or 枚 ends it while setting the unit.
        for (int i = 0; i < source.Length; i++)
        {
            string temp = source.Substring(i, 1);
            if (temp.ToCharArray().Length == 1)
            {
                long firstCharInfo = Convert.ToInt64(temp.ToCharArray()[0]);
                if (firstCharInfo >= '0' && firstCharInfo <= '9')
                {
                    changeChickenNumber += temp;
                    for (int j = i + 1; j < source.Length; j++)
                    {
                        string afterResult = source.Substring(j, 1);
                        if (afterResult.ToCharArray().Length == 1)
                        {
                            long result = Convert.ToInt64(afterResult.ToCharArray()[0]);
                            if ((result < '0' || result > '9') && !afterResult.Equals(".") && !afterResult.Equals("*") && !afterResult.Equals("g") && !afterResult.Equals("个") && !afterResult.Equals("枚"))
                            {
                                break;
                            }
                            else if (afterResult.Equals("g") || afterResult.Equals("个") || afterResult.Equals("枚"))
                            {
                                resultUnit = afterResult;
                                break;
                            }
                            else
                            {
                                changeChickenNumber += afterResult;
                            }
                        }
                        else
                        {
                            if (j + 1 < source.Length && (source.Substring(j + 1, 1).Equals("g") || source.Substring(j + 1, 1).Equals("个") || source.Substring(j + 1, 1).Equals("枚")))
                            {
                                resultUnit = source.Substring(j + 1, 1);
                            }
                            break;
                        }
                    }
                    // Only the first run of digits is examined, even when it has no unit.
                    break;
                }
            }
        }
        // Invariant culture makes '.' the decimal point on every device. Example: "2*3g" collects
        // "2*3", which does not parse, and "0个" parses to 0, so both return "".
        if (!string.IsNullOrEmpty(changeChickenNumber) && !string.IsNullOrEmpty(resultUnit) && float.TryParse(changeChickenNumber, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float amount) && amount > 0)
        {
            changeChickenNumber = changeChickenNumber + resultUnit;
        }
        else
        {
            changeChickenNumber = "";
        }
        return changeChickenNumber;
    }
}
