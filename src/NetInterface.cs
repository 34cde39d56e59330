/*
 * Maps each server call to one path of the server API and sends it through
 * Network.Instance.SendRequest. GET calls pass a null body. POST calls serialize their parameters
 * as a JSON object. Callers receive the raw answer text in success or fail and parse it
 * themselves. The three login calls first pass the answer through SaveLogin, which stores the
 * user's ident and id before the caller's callback sees it.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// One server request a call. Answers are {code, message, content}: HTTP 200 goes to success,
/// a refusal or no connection to fail.
/// </summary>
public class NetInterface
{
    private static void Get(string path, Action<string> success, Action<string> fail)
    {
        // A null body is what marks the request as a GET for SendRequest here.
        Network.Instance.SendRequest(path, null, success, fail);
    }

    private static void Post(string path, Dictionary<string, object> body, Action<string> success, Action<string> fail)
    {
        // A POST without parameters still sends "{}" rather than no body, e.g. feed/action,
        // trench/exchange, bubble/action and share/report.
        Network.Instance.SendRequest(path, JsonSerializer.Serialize(body ?? new Dictionary<string, object>()), success, fail);
    }

    /// <summary>
    /// Login answers carry the user's ident and id; they are stored before success runs.
    /// </summary>
    private static Action<string> SaveLogin(Action<string> success)
    {
        // The returned callback stores first and calls success afterwards, so the caller's handler
        // can already read UserData.Instance.
        return (msg) =>
        {
            JSONObject content = new JSONObject(msg).GetField("content");
            JSONObject ident = content?.GetField("ident");
            JSONObject id = content?.GetField("id");
            // The ident goes both into memory and into the "user_ident" pref, which
            // MainMenuViewController reads on a later open to skip the login. A missing or
            // non-string ident leaves both as they were.
            if (ident != null && ident.IsString)
            {
                UserData.Instance.userIdent = ident.str;
                PlayerPrefs.SetString("user_ident", ident.str);
            }
            // The id is taken only when it is a JSON number. success runs even when neither field
            // was present.
            if (id != null && id.IsNumber)
            {
                UserData.Instance.userId = id.i;
            }
            success(msg);
        };
    }

    public static void SendMobileCode(string mobile, Action<string> success, Action<string> fail)
    {
        Post("/api/sms/send", new Dictionary<string, object> { { "mobile", mobile } }, success, fail);
    }

    public static void SendLogin(string mobile, string code, Action<string> success, Action<string> fail)
    {
        // SMS code login: mobile plus the code sent by SendMobileCode.
        Post("/api/user/login", new Dictionary<string, object> { { "mobile", mobile }, { "code", code } }, SaveLogin(success), fail);
    }

    public static void sendIsUserExsitMobile(string mobile, Action<string> success, Action<string> fail)
    {
        Post("/api/user/existMobile", new Dictionary<string, object> { { "mobile", mobile } }, success, fail);
    }

    public static void sendWechatLogin(string mobile, string code, string token, Action<string> success, Action<string> fail)
    {
        // Besides sendWxLogin, this is the other WeChat login that saves the account; it carries
        // mobile, SMS code and token together.
        Post("/api/user/wechatLogin", new Dictionary<string, object> { { "mobile", mobile }, { "code", code }, { "token", token } }, SaveLogin(success), fail);
    }

    public static void sendWxLogin(string token, Action<string> success, Action<string> fail)
    {
        Post("/api/user/wxLogin", new Dictionary<string, object> { { "token", token } }, SaveLogin(success), fail);
    }

    public static void sendBindWechat(string token, Action<string> success, Action<string> fail)
    {
        // Binding reuses a token like the logins but is not wrapped in SaveLogin, so the stored
        // ident and id are left unchanged.
        Post("/api/user/bindWechat", new Dictionary<string, object> { { "token", token } }, success, fail);
    }

    public static void getUserInfo(Action<string> success, Action<string> fail)
    {
        Get("/api/user/info", success, fail);
    }

    public static void getFeedCheck(Action<string> success, Action<string> fail)
    {
        Get("/api/feed/check", success, fail);
    }

    public static void getFeedAction(Action<string> success, Action<string> fail)
    {
        Post("/api/feed/action", null, success, fail);
    }

    public static void getEggCheck(Action<string> success, Action<string> fail)
    {
        Get("/api/egg/check", success, fail);
    }

    public static void getTrenchCheck(Action<string> success, Action<string> fail)
    {
        Get("/api/trench/check", success, fail);
    }

    public static void getTrenchExchange(Action<string> success, Action<string> fail)
    {
        Post("/api/trench/exchange", null, success, fail);
    }

    public static void getBubbleNum(Action<string> success, Action<string> fail)
    {
        Get("/api/bubble/num", success, fail);
    }

    public static void getBubbleCheck(Action<string> success, Action<string> fail)
    {
        Get("/api/bubble/check", success, fail);
    }

    public static void getBubbleAction(Action<string> success, Action<string> fail)
    {
        Post("/api/bubble/action", null, success, fail);
    }

    public static void getUserTaskList(Action<string> success, Action<string> fail)
    {
        Get("/api/task/list", success, fail);
    }

    public static void getTaskCashingCheck(Action<string> success, Action<string> fail)
    {
        Get("/api/task/check", success, fail);
    }

    public static void getTaskCashingCheckPrize(string type, string taskId, Action<string> success, Action<string> fail)
    {
        // Both values are sent as strings in the JSON body.
        Post("/api/task/prize", new Dictionary<string, object> { { "type", type }, { "taskId", taskId } }, success, fail);
    }

    public static void getUserTaskSignList(Action<string> success, Action<string> fail)
    {
        Get("/api/sign/list", success, fail);
    }

    public static void getCheckInvite(string code, Action<string> success, Action<string> fail)
    {
        // The code travels in the query string and is escaped there, so spaces or symbols stay in
        // one parameter. A null code is sent as an empty value.
        Get("/api/invite/check?code=" + Uri.EscapeDataString(code ?? ""), success, fail);
    }

    public static void getPutInviteMaster(string code, Action<string> success, Action<string> fail)
    {
        Post("/api/invite/master", new Dictionary<string, object> { { "code", code } }, success, fail);
    }

    public static void getNoticeRollList(Action<string> success, Action<string> fail)
    {
        Get("/api/notice/roll", success, fail);
    }

    public static void getNoticePopupNew(Action<string> success, Action<string> fail)
    {
        Get("/api/notice/popup", success, fail);
    }

    public static void getNoticePopupRead(string id, Action<string> success, Action<string> fail)
    {
        // The notice id is sent in the JSON body.
        Post("/api/notice/read", new Dictionary<string, object> { { "id", id } }, success, fail);
    }

    public static void getTaskVersionControl(Action<string> success, Action<string> fail)
    {
        // The answer is the version data that, according to Ads' comments, can show a banner
        // requested earlier.
        Get("/api/version", success, fail);
    }

    public static void getAdCodes(Action<string> success, Action<string> fail)
    {
        Get("/api/ad/codes", success, fail);
    }

    public static void sendShareReport(Action<string> success, Action<string> fail)
    {
        Post("/api/share/report", null, success, fail);
    }
}
