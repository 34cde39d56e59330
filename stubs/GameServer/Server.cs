// Stand-in for the game's server: HTTP routes answered from in-memory state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;

namespace GameServer
{
    public class Server
    {
        public readonly int Port;
        public readonly object Gate = new object();   // the one lock around all state
        public Dictionary<string, string> SmsCodes = new Dictionary<string, string>();
        public Dictionary<string, User> Sessions = new Dictionary<string, User>();
        public List<User> Users = new List<User>();
        public Notice CurrentNotice = new Notice { Id = 1, Title = "系统公告", Content = "小鸡农场开业啦！每天喂小鸡，攒满鸡蛋包邮到家。" };
        public bool VersionFlag = true;
        public string VersionName = "1.0.0";
        public string AdBanner = "945000001", AdReward = "945000002", AdInterstitial = "945000003";
        public static readonly int[] SignAwards = { 10, 10, 20, 20, 30, 30, 1 };

        const string NoFeed = "饲料不足100g，无法喂食", NoTrench = "饲料不足100g，无法兑换蛋槽哦",
            NoEggs = "还没有可以收取的鸡蛋", NoBubble = "没有可领取的气泡";
        static readonly HashSet<string> Open = new HashSet<string> { "/api/sms/send", "/api/user/login",
            "/api/user/existMobile", "/api/user/wechatLogin", "/api/user/wxLogin", "/api/version", "/api/ad/codes", "/api/ad/reward" };
        static readonly JsonSerializerOptions Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly byte[] Avatar = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC");
        static readonly Regex MobileRe = new Regex(@"^1[34578]\d{9}$");

        readonly Dictionary<string, Func<Req, Ok>> routes;
        HttpListener listener;

        public Server(int port) { Port = port; routes = Routes(); }

        public void Start()
        {
            var l = listener = new HttpListener();
            l.Prefixes.Add($"http://127.0.0.1:{Port}/");
            l.Start();
            new Thread(() =>
            {
                while (l.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = l.GetContext(); } catch { break; }
                    ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            var l = listener;
            listener = null;
            try { l?.Stop(); l?.Close(); } catch { }
        }

        // ---- plumbing ----

        class Fail : Exception
        {
            public int Http, Code;
            public Fail(string message, int http = 400, int code = 400) : base(message) { Http = http; Code = code; }
        }

        class Ok { public int Code = 200; public string Message = "成功"; public object Content; }

        class Req
        {
            public HttpListenerContext Ctx; public JsonElement Body; public User User;
            // value from the JSON body or else the query string; numbers come back as text
            public string P(string name) => Str(Body, name) ?? Ctx.Request.QueryString[name];
            public double? Num(string name) =>
                double.TryParse(P(name), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : (double?)null;
        }

        static string Str(JsonElement obj, string name)
        {
            if (obj.ValueKind != JsonValueKind.Object) return null;
            foreach (var p in obj.EnumerateObject())
                if (string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
                    return p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString()
                        : p.Value.ValueKind == JsonValueKind.Null ? null : p.Value.GetRawText();
            return null;
        }

        static JsonElement Parse(string s)
        {
            try
            {
                var e = JsonDocument.Parse(s).RootElement.Clone();
                return e.ValueKind == JsonValueKind.String ? Parse(e.GetString()) : e;
            }
            catch { return default; }
        }

        void Serve(HttpListenerContext ctx)
        {
            int http = 200;
            object reply;
            try
            {
                var path = ctx.Request.Url.AbsolutePath;
                if (path.Length > 1) path = path.TrimEnd('/');
                if (path == "/static/avatar.png") { Write(ctx, 200, "image/png", Avatar); return; }
                string text;
                using (var rd = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) text = rd.ReadToEnd();
                var r = new Req { Ctx = ctx };
                if (!string.IsNullOrWhiteSpace(text)) r.Body = Parse(text);
                Ok ok;
                lock (Gate)
                {
                    if (!routes.TryGetValue(path, out var handler)) throw new Fail("接口不存在", 404, 404);
                    if (!Open.Contains(path))
                    {
                        var ident = ctx.Request.Headers["ident"];
                        if (string.IsNullOrEmpty(ident) || !Sessions.TryGetValue(ident, out r.User))
                            throw new Fail("session过期", 401, -6009);
                    }
                    ok = handler(r);
                }
                reply = new { code = ok.Code, message = ok.Message, content = ok.Content };
            }
            catch (Fail f) { http = f.Http; reply = new { code = f.Code, message = f.Message, content = (object)null }; }
            catch (Exception e) { http = 500; reply = new { code = 500, message = e.Message, content = (object)null }; }
            Write(ctx, http, "application/json; charset=utf-8", JsonSerializer.SerializeToUtf8Bytes(reply, Json));
        }

        static void Write(HttpListenerContext ctx, int status, string type, byte[] data)
        {
            try
            {
                var res = ctx.Response;
                res.StatusCode = status;
                res.ContentType = type;
                res.ContentLength64 = data.Length;
                res.OutputStream.Write(data, 0, data.Length);
                res.Close();
            }
            catch { }
        }

        static Ok Msg(string message) => new Ok { Message = message };
        static Ok Data(object content) => new Ok { Content = content };
        static string Base(Req r) => "http://" + r.Ctx.Request.Url.Authority;
        static string Tail(string mobile) => mobile == null || mobile.Length < 4 ? mobile : mobile.Substring(mobile.Length - 4);
        static string Amount(double d) => d.ToString("0.##", CultureInfo.InvariantCulture);
        static string Prize(int unit, double amount) => unit == 1 ? $"恭喜获得{Amount(amount)}个蛋槽" : $"恭喜获得{Amount(amount)}g饲料";

        // ---- game rules ----

        static string CheckMobile(string m)
        {
            m = m?.Trim();
            if (m == null || !MobileRe.IsMatch(m)) throw new Fail("手机号格式不正确");
            return m;
        }

        string CheckCode(Req r)
        {
            var m = r.P("mobile")?.Trim();
            var code = r.P("code")?.Trim();
            if (m == null || string.IsNullOrEmpty(code) || !SmsCodes.TryGetValue(m, out var sent) || sent != code)
                throw new Fail("验证码错误");
            return m;
        }

        User FindOrCreate(string mobile)
        {
            var u = Users.Find(x => x.Mobile == mobile);
            if (u != null) return u;
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            string code;
            do code = new string(Enumerable.Range(0, 6).Select(_ => chars[Random.Shared.Next(chars.Length)]).ToArray());
            while (Users.Any(x => x.InviteCode == code));
            u = new User { Mobile = mobile, Name = "用户" + Tail(mobile), InviteCode = code,
                Id = Users.Count == 0 ? 10001 : Users.Max(x => x.Id) + 1 };
            Users.Add(u);
            return u;
        }

        Ok Session(User u)
        {
            u.Ident = Guid.NewGuid().ToString("N");
            Sessions[u.Ident] = u;
            return Data(new { ident = u.Ident, id = u.Id });
        }

        static void Bind(User u, string token)
        {
            u.WechatToken = token;
            var t = u.Task(3);
            if (t != null && t.Log == null) t.Log = new TaskLog { Num = 1 };
        }

        static void NeedFodder(User u, string why) { if (u.Fodder < 100) throw new Fail(why); }
        static void NeedBubble(User u) { if (u.Bubbles <= 0) throw new Fail(NoBubble); }
        static bool SignedToday(User u) => u.LastSignDate?.Date == DateTime.Today;

        static void Feed(User u)
        {
            u.Fodder -= 100;
            u.FeedTimes++;
            u.FeedEggs += 100;
            while (u.FeedEggs >= 500) { u.FeedEggs -= 500; u.PendingEggs++; }
            var t = u.Task(8);
            if (t != null) { t.Log ??= new TaskLog(); t.Log.FodderNumberKeep += t.FodderNumber; }
        }

        static void Credit(User u, int unit, double amount)
        {
            if (unit == 1) u.Trench += (int)Math.Round(amount); else u.Fodder += amount;
        }

        static string Claim(User u, GameTask t)
        {
            var amount = t.Type == 2 ? t.Log.FodderNumberKeep : t.FodderNumber;
            Credit(u, t.Unit, amount);
            if (t.Type == 2) t.Log.FodderNumberKeep = 0; else t.Log.Status = true;
            return Prize(t.Unit, amount);
        }

        User Master(Req r)
        {
            var code = (r.P("code") ?? "").Trim().ToUpperInvariant();
            var m = code == "" ? null : Users.Find(x => x.InviteCode == code);
            if (m == null) throw new Fail("邀请码不存在");
            if (m == r.User) throw new Fail("不能填写自己的邀请码");
            if (!string.IsNullOrEmpty(r.User.MasterCode)) throw new Fail("已经填写过邀请码");
            return m;
        }

        static object TaskJson(GameTask t) => new
        {
            name = t.Name, unit = t.Unit, description = t.Description, fodderNumber = t.FodderNumber, type = t.Type,
            isDouble = t.IsDouble, id = t.Id, sumNum = t.SumNum, pathId = t.PathId,
            log = t.Log == null ? null : new { status = t.Log.Status, fodderNumberKeep = t.Log.FodderNumberKeep, num = t.Log.Num }
        };

        object NoticeJson(Req r)
        {
            var n = CurrentNotice;
            if (n == null) return null;
            var d = new Dictionary<string, object>();
            if (n.Id != null) d["id"] = n.Id.Value;
            d["title"] = n.Title;
            d["content"] = n.Content;
            d["activityUrl"] = n.ActivityUrl ?? Base(r) + "/activity";
            return d;
        }

        List<string> Roll(Req r)
        {
            var last = Users.LastOrDefault() ?? r.User;
            var lines = new List<string> { "欢迎来到小鸡农场，喂小鸡领真鸡蛋", "用户" + Tail(last.Mobile) + "刚刚领取了鸡蛋" };
            foreach (var u in Users.Where(x => x.Eggs > 0).TakeLast(3))
                lines.Add($"用户{Tail(u.Mobile)}已累计领取{u.Eggs}个鸡蛋");
            return lines;
        }

        // rewarded video finished: the ad SDK stand-in posts {userId, extra}
        Ok Reward(Req r)
        {
            var id = r.P("userId")?.Trim();
            var u = string.IsNullOrEmpty(id) ? null : Users.Find(x => x.Id.ToString() == id);
            if (u == null) throw new Fail("用户不存在");
            var extra = Parse(r.P("extra") ?? "");
            switch (Str(extra, "reward"))
            {
                case "feed":
                    NeedFodder(u, NoFeed);
                    Feed(u);
                    return Msg("喂食成功");
                case "eggs":
                    var n = Math.Min(u.PendingEggs, u.Trench);
                    if (n <= 0) throw new Fail(NoEggs);
                    u.Eggs += n; u.Trench -= n; u.PendingEggs -= n;
                    return Msg("领取鸡蛋成功");
                case "sign":
                    if (SignedToday(u)) throw new Fail("今天已经签到过了");
                    if (u.SignDays.All(x => x)) Array.Clear(u.SignDays);
                    var day = Array.IndexOf(u.SignDays, false);
                    u.SignDays[day] = true;
                    u.LastSignDate = DateTime.Today;
                    Credit(u, day == 6 ? 1 : 0, SignAwards[day]);
                    return Msg("签到成功");
                case "bubble":
                    u.Fodder += 10;
                    return Msg("已翻倍获得气泡奖励");
                case "task":
                    var t = int.TryParse(Str(extra, "taskId")?.Trim(), out var tid) ? u.Task(tid) : null;
                    if (t == null) throw new Fail("任务不存在");
                    if (t.Type == 5)
                    {
                        t.Log ??= new TaskLog();
                        if (t.Log.Num >= t.SumNum) throw new Fail("任务已完成");
                        t.Log.Num++;
                        Credit(u, t.Unit, t.FodderNumber);
                        if (t.Log.Num >= t.SumNum) t.Log.Status = true;
                        return Msg(Prize(t.Unit, t.FodderNumber));
                    }
                    if (t.Claimable) return Msg(Claim(u, t));
                    if (t.Log == null || !t.Log.Status) throw new Fail("任务未完成");
                    Credit(u, t.Unit, t.FodderNumber);   // doubling an already taken reward
                    return Msg(Prize(t.Unit, t.FodderNumber));
                default:
                    throw new Fail("未知奖励");
            }
        }

        Dictionary<string, Func<Req, Ok>> Routes() => new Dictionary<string, Func<Req, Ok>>
        {
            ["/api/sms/send"] = r =>
            {
                var m = CheckMobile(r.P("mobile"));
                var code = Random.Shared.Next(0, 1000000).ToString("D6");
                SmsCodes[m] = code;
                Console.WriteLine($"SMS {m} {code}");
                Console.Out.Flush();
                return Msg("发送成功");
            },
            ["/api/user/login"] = r =>
            {
                var m = CheckCode(r);
                SmsCodes.Remove(m);
                return Session(FindOrCreate(m));
            },
            ["/api/user/existMobile"] = r =>
            {
                var m = CheckMobile(r.P("mobile"));
                if (Users.Any(u => u.Mobile == m && u.WechatBound)) throw new Fail("该手机号已绑定其他微信");
                return Msg("手机号可以绑定");
            },
            ["/api/user/wechatLogin"] = r =>
            {
                var m = CheckCode(r);
                var token = r.P("token");
                if (string.IsNullOrEmpty(token)) throw new Fail("微信授权无效");
                if (Users.Any(x => x.WechatToken == token && x.Mobile != m)) throw new Fail("该微信已绑定其他账号");
                SmsCodes.Remove(m);
                var u = FindOrCreate(m);
                Bind(u, token);
                return Session(u);
            },
            ["/api/user/wxLogin"] = r =>
            {
                var token = r.P("token");
                var u = string.IsNullOrEmpty(token) ? null : Users.Find(x => x.WechatToken == token);
                if (u == null) throw new Fail("微信未绑定手机号");
                return Session(u);
            },
            ["/api/user/bindWechat"] = r =>
            {
                var token = r.P("token");
                if (string.IsNullOrEmpty(token)) throw new Fail("微信授权无效");
                if (Users.Any(x => x.WechatToken == token && x != r.User)) throw new Fail("该微信已绑定其他账号");
                Bind(r.User, token);
                return Msg("绑定微信成功");
            },
            ["/api/user/info"] = r =>
            {
                var u = r.User;
                return Data(new
                {
                    name = u.Name, userPic = Base(r) + "/static/avatar.png", unionid = u.WechatBound ? "1" : "",
                    id = u.Id, inviteCode = u.InviteCode,
                    feedHome = new { currentSurplusTrench = u.Trench, currentSurplusEggs = u.Eggs,
                        currentSurplusFodder = u.Fodder, currentFeedEggs = u.FeedEggs }
                });
            },
            ["/api/feed/check"] = r => { NeedFodder(r.User, NoFeed); return Msg("可以喂食"); },
            ["/api/feed/action"] = r =>
            {
                NeedFodder(r.User, NoFeed);
                if ((r.User.FeedTimes + 1) % 3 == 0) return new Ok { Code = -5000, Message = "小鸡心情不好，需要看视频" };
                Feed(r.User);
                return Msg("喂食成功");
            },
            ["/api/egg/check"] = r =>
            {
                if (r.User.PendingEggs <= 0) throw new Fail(NoEggs);
                if (r.User.Trench <= 0) throw new Fail("蛋槽不足，无法收取鸡蛋");
                return Msg("可以收取鸡蛋");
            },
            ["/api/trench/check"] = r => { NeedFodder(r.User, NoTrench); return Msg("可以兑换蛋槽"); },
            ["/api/trench/exchange"] = r =>
            {
                NeedFodder(r.User, NoTrench);
                r.User.Fodder -= 100;
                r.User.Trench++;
                return Msg("增加蛋槽成功");
            },
            ["/api/bubble/num"] = r => Data(r.User.Bubbles),
            ["/api/bubble/check"] = r => { NeedBubble(r.User); return Data("恭喜获得10g饲料"); },
            ["/api/bubble/action"] = r =>
            {
                NeedBubble(r.User);
                r.User.Bubbles--;
                r.User.Fodder += 10;
                return Msg("领取气泡成功");
            },
            ["/api/task/list"] = r => Data(new[] { 1, 2 }.Select(g =>
                r.User.Tasks.Where(t => t.Group == g).Select(TaskJson).ToArray()).ToArray()),
            ["/api/task/check"] = r =>
                r.User.Tasks.Any(t => t.Claimable) ? Msg("有可领取的任务奖励") : throw new Fail("没有可领取的任务奖励"),
            ["/api/task/prize"] = r =>
            {
                var t = r.User.Task((int)(r.Num("taskId") ?? -1));
                if (t == null || !t.Claimable) throw new Fail("任务未完成");
                return Msg(Claim(r.User, t));
            },
            ["/api/sign/list"] = r => Data(new
            {
                signList = Enumerable.Range(0, 7).Select(i => new { id = i + 1, unit = i == 6 ? 1 : 0,
                    taskAward = SignAwards[i], isSign = r.User.SignDays[i], parentId = 0, type = 1 }).ToArray(),
                today = SignedToday(r.User)
            }),
            ["/api/invite/check"] = r => { Master(r); return Msg("邀请码有效"); },
            ["/api/invite/master"] = r =>
            {
                var m = Master(r);
                r.User.MasterCode = m.InviteCode;
                var t = r.User.Task(1);
                if (t != null) t.Log = new TaskLog { Num = 1 };
                m.Fodder += 50;
                return Msg("填写邀请码成功，获得50g饲料");
            },
            ["/api/notice/roll"] = r => Data(Roll(r)),
            ["/api/notice/popup"] = r => Data(NoticeJson(r)),
            ["/api/notice/read"] = r =>
            {
                var n = CurrentNotice;
                if (n?.Id == null || r.Num("id") != n.Id) throw new Fail("公告不存在");
                r.User.ReadNotices.Add(n.Id.Value);
                return Msg("公告已读");
            },
            ["/api/version"] = r => Data(new Dictionary<string, object> { [VersionName] = VersionFlag }),
            ["/api/ad/codes"] = r => Data(new { banner = AdBanner, reward = AdReward, interstitial = AdInterstitial }),
            ["/api/share/report"] = r =>
            {
                var t = r.User.Task(6);
                if (t != null) { t.Log ??= new TaskLog(); t.Log.Num = Math.Min(t.Log.Num + 1, t.SumNum); }
                return Msg("分享成功");
            },
            ["/api/ad/reward"] = Reward,
        };
    }
}
