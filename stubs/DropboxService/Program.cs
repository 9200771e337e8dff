// Runs the Dropbox API stand-in: mono DropboxService.exe FOLDER ACCESS_TOKEN [PORT]   (PORT defaults to 47450;
// 127.0.0.1 only). The account's files are kept under FOLDER; only ACCESS_TOKEN is answered.
using System;
using System.Threading;

namespace Stubs.DropboxService
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: mono DropboxService.exe FOLDER ACCESS_TOKEN [PORT]");
                return 2;
            }

            var service = new DropboxService(args[0], args[1], args.Length > 2 ? int.Parse(args[2]) : 47450);
            service.Start();
            Console.WriteLine("Dropbox API stand-in at {0}", service.BaseUrl);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
