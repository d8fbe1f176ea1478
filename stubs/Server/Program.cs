// Stand-in for the API server and the game server: starts both on the ports given and runs until killed.
using System;
using System.Threading;

class Program
{
    static void Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: dotnet run --project stubs/Server -- <apiPort> <gamePort> [redirectMap]");
            Environment.Exit(1);
        }
        var server = new StandInServer(int.Parse(args[0]), int.Parse(args[1]), args.Length > 2 ? args[2] : "", Console.Out);
        server.Start();
        Console.WriteLine("API server on http://127.0.0.1:" + server.ApiPort + ", game server on 127.0.0.1:" + server.GamePort);
        Thread.Sleep(Timeout.Infinite);
    }
}
