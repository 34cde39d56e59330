// Stand-in for the game's server: in-memory records (users, their tasks, the notice).
using System;
using System.Collections.Generic;

namespace GameServer
{
    public class TaskLog
    {
        public bool Status;              // reward taken
        public double FodderNumberKeep;  // feed grams waiting (type 2)
        public int Num;                  // progress
    }

    public class GameTask
    {
        public int Id, Group, Type, Unit, IsDouble, SumNum, PathId;
        public string Name, Description;
        public double FodderNumber;
        public TaskLog Log;              // null = not started

        // type 1: started and not taken; type 2: grams waiting; type 4: done and not taken; type 5: never
        public bool Claimable => Log != null && (Type == 1 ? !Log.Status
            : Type == 2 ? Log.FodderNumberKeep > 0
            : Type == 4 && Log.Num == SumNum && !Log.Status);
    }

    public class User
    {
        public string Mobile, Ident, InviteCode, WechatToken, MasterCode, Name;
        public long Id;
        public double Fodder = 500;
        public int Trench = 3, Eggs, FeedEggs, PendingEggs, Bubbles = 2, FeedTimes;
        public List<GameTask> Tasks = DefaultTasks();
        public bool[] SignDays = new bool[7];
        public DateTime? LastSignDate;
        public HashSet<long> ReadNotices = new HashSet<long>();

        public bool WechatBound => !string.IsNullOrEmpty(WechatToken);
        public GameTask Task(int id) => Tasks.Find(t => t.Id == id);

        static GameTask T(int group, int id, string name, string desc, int type, int unit,
            double fodder, int isDouble, int sumNum, TaskLog log) => new GameTask
        {
            Group = group, Id = id, Name = name, Description = desc, Type = type, Unit = unit,
            FodderNumber = fodder, IsDouble = isDouble, SumNum = sumNum, PathId = id, Log = log
        };

        public static List<GameTask> DefaultTasks() => new List<GameTask>
        {
            T(1, 1, "填写邀请码", "填写好友的邀请码", 1, 0, 50, 0, 1, null),
            T(1, 2, "兑换码兑换", "关注公众号获取兑换码", 1, 0, 20, 0, 1, null),
            T(1, 3, "绑定微信", "绑定微信账号", 1, 0, 30, 1, 1, null),
            T(1, 4, "登录账号", "首次登录奖励", 1, 0, 20, 2, 1, new TaskLog { Num = 1 }),
            T(1, 9, "完善收货地址", "填写收货地址", 1, 1, 1, 0, 1, null),
            T(2, 5, "分享给好友", "分享页面给好友", 1, 0, 10, 0, 1, null),
            T(2, 6, "微信转发", "转发到微信群", 4, 0, 25, 1, 1, new TaskLog()),
            T(2, 7, "观看视频", "观看视频领饲料", 5, 0, 25, 0, 5, new TaskLog()),
            T(2, 8, "喂鸡", "喂鸡领饲料", 2, 0, 10, 0, 1, new TaskLog()),
        };
    }

    public class Notice
    {
        public long? Id;                 // null: the popup carries no "id"
        public string Title, Content, ActivityUrl;  // ActivityUrl null: built from the request host
    }
}
