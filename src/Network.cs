/*
 * Hosts the client's HTTP traffic and WeChat flows on one lazily created MonoBehaviour. Requests
 * and image downloads run as coroutines on it, so their callbacks fire on Unity's main thread once
 * the response arrives. Each SendRequest call targets serverUrl plus a path and carries the user's
 * ident from UserData when one is set. The static WeChat helpers call WXApi, store the token in
 * UserData and branch to NetInterface calls whose results open MainSceneController views or show
 * toasts.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using WeChat;

public class Network : MonoBehaviour
{
    public static string serverUrl = "http://127.0.0.1:8080";
    private static Network instance;
    public static Network Instance
    {
        get
        {
            // Unity's overloaded null test also treats a destroyed Network as missing, so the next
            // access creates a fresh GameObject.
            if (!instance)
            {
                instance = new GameObject("Network").AddComponent<Network>();
            }
            return instance;
        }
    }

    /// <summary>
    /// GET when body is null, else a JSON POST; the user's ident goes in a header.
    /// </summary>
    public void SendRequest(string path, string body, Action<string> success, Action<string> fail)
    {
        // The coroutine lives on this component, so destroying the Network GameObject stops
        // pending requests, and their callbacks never run.
        StartCoroutine(RequestLoop(path, body, success, fail));
    }

    private IEnumerator RequestLoop(string path, string body, Action<string> success, Action<string> fail)
    {
        // UnityWebRequest.Get already supplies a download buffer, but the POST branch must add one
        // itself, or reading downloadHandler.text below would throw on a null handler.
        UnityWebRequest request = body == null ? UnityWebRequest.Get(serverUrl + path) : new UnityWebRequest(serverUrl + path, "POST")
        {
            uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(body)),
            downloadHandler = new DownloadHandlerBuffer()
        };
        request.SetRequestHeader("Content-Type", "application/json");
        if (!string.IsNullOrEmpty(UserData.Instance.userIdent))
        {
            request.SetRequestHeader("ident", UserData.Instance.userIdent);
        }
        yield return request.SendWebRequest();
        string text = request.downloadHandler.text;
        ChickenUtils.LogInfo(path + " " + request.responseCode + " " + text);
        // HTTP error statuses such as 400 or 401 give a ProtocolError result, so they reach fail
        // with the server's body text. request.error is used only when no body came back, as on a
        // connection failure.
        if (request.result == UnityWebRequest.Result.Success)
        {
            success(text);
        }
        else
        {
            fail(string.IsNullOrEmpty(text) ? request.error : text);
        }
    }

    public void geImageFromNet(Image image, string url)
    {
        StartCoroutine(ImageLoop(image, url));
    }

    private IEnumerator ImageLoop(Image image, string url)
    {
        UnityWebRequest request = UnityWebRequestTexture.GetTexture(url);
        yield return request.SendWebRequest();
        Texture2D texture = request.result == UnityWebRequest.Result.Success ? DownloadHandlerTexture.GetContent(request) : null;
        // On a failed download the image keeps its current sprite; the only trace is a log line
        // with the URL and error.
        if (texture == null)
        {
            ChickenUtils.LogError("geImageFromNet error:" + url + " " + request.error);
            yield break;
        }
        image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// WeChat authorization. Logged in: the account is bound to it. Otherwise the token signs in
    /// when it is bound already, else the phone number is bound to it on the Login page.
    /// </summary>
    public static void wxAuth()
    {
        WXApi.Auth((token) =>
        {
            UserData.Instance.userWXToken = token;
            if (UserData.Instance.logged)
            {
                NetInterface.sendBindWechat(token, (suc) =>
                {
                    MainSceneController.showSucToast(suc);
                    Ads.Instance.homeViewController.OnShown();
                }, MainSceneController.showErrorToast);
                return;
            }
            NetInterface.sendWxLogin(token, (suc) =>
            {
                MainSceneController.Instance.SendMsg(Constants.EVENT_OPEN_VIEW, MainSceneController.ViewEnum.Home);
                Tracking.Instance.login("" + UserData.Instance.userId);
                UserData.Instance.logged = true;
            }, (fail) =>
            {
                // When no account is bound to the token, the Login page is switched to the phone
                // check before it opens, so the number can then be bound to this token.
                LoginViewController.loginType = "wechat";
                MainSceneController.Instance.FindView(MainSceneController.ViewEnum.Login).GetComponent<LoginViewController>().Interface = "/api/user/existMobile";
                MainSceneController.Instance.SendMsg(Constants.EVENT_OPEN_VIEW, MainSceneController.ViewEnum.Login);
            });
        });
    }

    /// <summary>
    /// Shares to WeChat, reports the share and hands the answer to the home screen.
    /// </summary>
    public static void wxShare()
    {
        WXApi.Share("喂小萌鸡，领真鸡蛋", serverUrl + "/share?code=" + UserData.Instance.userInviteCode, (done) =>
        {
            if (done)
            {
                // The same handler takes both the success text and the error, so the home screen
                // gets the report's answer either way; a share that is not done sends no report.
                NetInterface.sendShareReport(Ads.Instance.homeViewController.onWechatShareResponse, Ads.Instance.homeViewController.onWechatShareResponse);
            }
        });
    }
}
