// Runs the cash machine stand-in: mono CashMachine.exe LEVELS [PORT]   (PORT defaults to 8092; 127.0.0.1 only).
// LEVELS lists the recycled denominations in cents with their counts, e.g. 200x10,100x10,50x20,1000x5.
// Each line typed on standard input is the customer putting pieces in for the next charge, e.g. "2000 500".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Stubs.CashMachine
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: mono CashMachine.exe LEVELS [PORT]");
                return 2;
            }

            var levels = new Dictionary<int, int>();
            foreach (var entry in args[0].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = entry.Split('x');
                levels[int.Parse(parts[0])] = int.Parse(parts[1]);
            }

            var machine = new CashMachine(levels, args.Length > 1 ? int.Parse(args[1]) : 8092);
            machine.Answered += (command, reply) => Console.WriteLine("{0} -> {1}", command, reply);
            machine.Start();
            Console.WriteLine("Cash machine stand-in at 127.0.0.1:{0}", machine.Port);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var pieces = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
                machine.Insert(pieces);
            }
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
