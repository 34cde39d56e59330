// Player stands in for Unity's part: this runs the frames in real time and passes on the commands read from standard input.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

/// <summary>
/// dotnet run --project Player -- [SERVER_URL]. Commands, one a line: tap PATH, type PATH TEXT,
/// back, wait SECONDS, show, quit.
/// </summary>
public class Program
{
    /// <summary>
    /// The reader thread fills this and the frame loop drains it. The concurrent queue lets both
    /// use it without a lock.
    /// </summary>
    static readonly ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
    /// <summary>
    /// The flag is volatile so the loop sees the value the reader thread sets.
    /// </summary>
    static volatile bool endOfInput;
    static readonly Stopwatch clock = Stopwatch.StartNew();
    static double nextFrame;

    public static void Main(string[] args)
    {
        var url = args.Length > 0 ? args[0] : "http://127.0.0.1:8080";
        Network.serverUrl = url;
        ByteDance.Union.AdNative.RewardUrl = url + "/api/ad/reward";
        Engine.PrefsFile = "player.prefs";
        Engine.Reset();
        MainScene.Build();

        // The thread is a background thread, so a ReadLine still blocking does not keep the
        // process alive after Main returns.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Enqueue(line);
            // This is set only after the last line is queued, so the flag plus an empty queue
            // means nothing is left.
            endOfInput = true;
        }) { IsBackground = true }.Start();

        double waitUntil = 0;
        nextFrame = clock.Elapsed.TotalSeconds;
        while (true)
        {
            Frame();
            if (Engine.QuitRequested) { Console.WriteLine("quit"); return; }
            // While waiting, frames keep running but no command is taken.
            if (clock.Elapsed.TotalSeconds < waitUntil) continue;
            if (commands.TryDequeue(out var command))
            {
                if (command.Trim().Length == 0) continue;
                Console.WriteLine("> " + command);
                // The split gives at most three parts, so the TEXT of type keeps its inner spaces:
                // "type a b c" gives "type", "a" and "b c".
                var parts = command.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                var path = parts.Length > 1 ? parts[1] : "";
                switch (parts[0])
                {
                    case "tap":
                        if (!Engine.Tap(path)) Console.WriteLine("cannot tap " + path);
                        break;
                    case "type":
                        if (!Engine.Type(path, parts.Length > 2 ? parts[2] : "")) Console.WriteLine("cannot type " + path);
                        break;
                    case "back":
                        Engine.Press(KeyCode.Escape);
                        break;
                    case "wait":
                        // Invariant culture means "0.5" parses whatever the machine's locale.
                        // Anything that does not parse counts as an unknown command.
                        if (double.TryParse(path, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var seconds))
                            waitUntil = clock.Elapsed.TotalSeconds + seconds;
                        else Console.WriteLine("unknown command");
                        break;
                    case "show":
                        Console.Write(Engine.Show());
                        break;
                    case "quit":
                        return;
                    default:
                        Console.WriteLine("unknown command");
                        break;
                }
            }
            else if (endOfInput && commands.IsEmpty) return;
        }
    }

    /// <summary>One frame, then a sleep to keep the target frame rate (no catching up after a stall).</summary>
    static void Frame()
    {
        var dt = 1f / Application.targetFrameRate;
        Engine.Tick(dt);
        nextFrame += dt;
        var ahead = nextFrame - clock.Elapsed.TotalSeconds;
        // At 60 frames a second, dt is about 0.0167 s. Under one frame late, the next frame runs
        // without sleeping. Further behind, the schedule restarts from now.
        if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
        else if (ahead < -dt) nextFrame = clock.Elapsed.TotalSeconds;
    }
}
