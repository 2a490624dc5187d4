// Stand-in servers, run on their own: dotnet run --project stubs/server -- [--port 8090] [--dir ./data/server]
// Listens on 127.0.0.1 only until Ctrl+C (or the process is ended).
using System;
using System.Threading;

static class Program
{
    static int Main(string[] args)
    {
        int port = 8090;
        string dir = ".";
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--port" && i + 1 < args.Length) port = int.Parse(args[++i]);
            else if (args[i] == "--dir" && i + 1 < args.Length) dir = args[++i];
            else { Console.Error.WriteLine("usage: Server [--port N] [--dir FOLDER]"); return 2; }
        }
        var server = new StubServer();
        server.Start(port, dir);
        Console.WriteLine("[server] stand-in servers on " + server.Url + "/ serving " + server.Dir);
        var done = new ManualResetEventSlim();
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
        AppDomain.CurrentDomain.ProcessExit += (s, e) => done.Set();
        done.Wait();
        server.Stop();
        return 0;
    }
}
