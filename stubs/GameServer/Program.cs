// Stand-in for the game's server: entry point, `dotnet run --project stubs/GameServer -- PORT`.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 && int.TryParse(args[0], out var p) ? p : 8080;
            var server = new Server(port);
            server.Start();
            Console.WriteLine($"GameServer listening on http://127.0.0.1:{port}");
            Console.Out.Flush();
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
