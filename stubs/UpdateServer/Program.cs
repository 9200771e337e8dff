// Runs the update server stand-in: mono UpdateServer.exe ROOT [PORT]   (PORT defaults to 5082; 127.0.0.1 only)
using System;
using System.Threading;

namespace Stubs.UpdateServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: mono UpdateServer.exe ROOT [PORT]");
                return 2;
            }

            var server = new UpdateServer(args[0], args.Length > 1 ? int.Parse(args[1]) : 5082);
            server.Start();
            Console.WriteLine("Update server stand-in at {0}, serving {1}", server.BaseUrl, args[0]);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
