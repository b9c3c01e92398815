// Stand-in for the game's server: the console program (typed commands on standard input).
using System;
using System.Globalization;
using System.Threading;

namespace GameServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 3194;
            using var server = new GameServer();
            server.Start(port);
            Console.WriteLine("type help for commands");
            string line;
            while ((line = Console.ReadLine()) != null)
                if (!server.Command(line)) return 0;
            // No more input (started in the background): keep serving until the process is stopped.
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
