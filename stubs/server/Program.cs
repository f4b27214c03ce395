// Stand-in for the game's web servers and the licence server: entry point.
// Usage: Server [--port N] [--data DIR]
using System;
using System.IO;
using System.Threading;

static class Program
{
    static int Main(string[] args)
    {
        int port = 8642;
        string data = Path.Combine(AppContext.BaseDirectory, "data");
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--port") port = int.Parse(args[i + 1]);
            else if (args[i] == "--data") data = args[i + 1];
            else { Console.Error.WriteLine("usage: Server [--port N] [--data DIR]"); return 2; }
        }
        if (args.Length % 2 != 0) { Console.Error.WriteLine("usage: Server [--port N] [--data DIR]"); return 2; }
        using var server = new GameServer(port, data);
        Console.WriteLine("listening on " + server.Url + "/");
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }
}
