// Runs the SMS gateway stand-in: mono SmsGateway.exe ACCOUNTS [PORT]   (PORT defaults to 5084; 127.0.0.1 only).
// ACCOUNTS holds one line each: "account;LICENCE NUMBER;VAT;CREDITS", "package;VOLUME;UNIT PRICE" or "entity;NUMBER".
using System;
using System.Globalization;
using System.IO;
using System.Threading;

namespace Stubs.SmsGateway
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: mono SmsGateway.exe ACCOUNTS [PORT]");
                return 2;
            }

            var gateway = new SmsGateway(args.Length > 1 ? int.Parse(args[1]) : 5084);
            foreach (string line in File.ReadAllLines(args[0]))
            {
                string[] f = line.Split(';');
                if (f[0] == "account" && f.Length == 4)
                    gateway.AddAccount(f[1], f[2], int.Parse(f[3]));
                else if (f[0] == "package" && f.Length == 3)
                    gateway.AddPackage(int.Parse(f[1]), decimal.Parse(f[2], CultureInfo.InvariantCulture));
                else if (f[0] == "entity" && f.Length == 2)
                    gateway.Entity = f[1];
            }
            gateway.Start();
            Console.WriteLine("SMS gateway stand-in at {0}", gateway.BaseUrl);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
