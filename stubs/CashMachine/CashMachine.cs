// Stand-in for the cash machine's connector (the local program the machine ships with; RalnoRa.NET's PosDevices/Cashlogy.cs
// launches it from CashlogyConfig.ConnectorPath and talks to it over TCP at CashlogyConfig.IP:Port). It listens on
// 127.0.0.1 only and keeps the cash levels it was given: a count of pieces for each denomination in cents that the
// machine recycles (gives as change). A denomination without a level goes to the stacker and is never given back.
// The customer's money for the next charge is put in with Insert (the host's side of the machine). Commands, one per
// write, each answered with one reply:
//   #I#  and  #E#                  -> #0#                     (initialise, exit)
//   #Z#                            -> #0#                     (cancel: every charge and payout is answered at once,
//                                                               so nothing is ever pending)
//   #C#id#1#cents#...#             -> charge: the inserted pieces go into the levels (recycled) or the stacker; the
//                                     change (inserted - cents) is given from the levels, highest denomination first.
//                                     #0#recycled#change#stacked#0# when the whole change was given;
//                                     #WR:LEVEL#recycled#change#stacked#kept# when the levels fell short by `kept`
//                                     cents, which stay in the machine; #WR:CANCEL#0#0#0#0# when less than the amount
//                                     was inserted (the money is handed back, the levels stay as they were)
//   #P#cents#...#                  -> payout from the levels, highest denomination first: #0#cents# when all of it
//                                     was paid, #ER:GENERIC#paid# when the levels held less (what they held is paid)
//   anything else (also #G#, the back office, which has no screen here) -> #ER:ILLEGAL#; a charge or payout without a
//   whole number of cents -> #ER:BAD_DATA#
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs.CashMachine
{
    public class CashMachine : IDisposable
    {
        private readonly SortedDictionary<int, int> _levels;
        private readonly List<int> _inserted = new List<int>();
        private readonly object _lock = new object();
        private readonly TcpListener _listener;
        private readonly List<TcpClient> _clients = new List<TcpClient>();

        public CashMachine(IDictionary<int, int> levels, int port)
        {
            _levels = new SortedDictionary<int, int>(levels);
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port => ((IPEndPoint) _listener.LocalEndpoint).Port;

        /// <summary>Raised with each command and the reply it got.</summary>
        public event Action<string, string> Answered;

        /// <summary>The customer puts these pieces (cents each) into the machine for the next charge.</summary>
        public void Insert(params int[] pieces)
        {
            lock (_lock)
                _inserted.AddRange(pieces);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Stop();
            lock (_lock)
                foreach (var client in _clients)
                    client.Close();
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                lock (_lock)
                    _clients.Add(client);
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            var buffer = new byte[8192];
            try
            {
                var stream = client.GetStream();
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    var command = Encoding.ASCII.GetString(buffer, 0, read);
                    string reply;
                    lock (_lock)
                        reply = Answer(command.Split('#'));
                    var bytes = Encoding.ASCII.GetBytes(reply);
                    stream.Write(bytes, 0, bytes.Length);
                    Answered?.Invoke(command, reply);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                client.Close();
            }
        }

        /// <summary>fields[0] is the empty text before the first '#'.</summary>
        private string Answer(string[] fields)
        {
            var code = fields.Length > 1 ? fields[1] : "";
            switch (code)
            {
                case "I":
                case "E":
                case "Z":
                    return "#0#";
                case "C":
                    return fields.Length > 4 && int.TryParse(fields[4], out var amount) && amount > 0 ? Charge(amount) : "#ER:BAD_DATA#";
                case "P":
                    return fields.Length > 2 && int.TryParse(fields[2], out var payout) && payout > 0 ? Payout(payout) : "#ER:BAD_DATA#";
                default:
                    return "#ER:ILLEGAL#";
            }
        }

        private string Charge(int amount)
        {
            var pieces = _inserted.ToList();
            _inserted.Clear();
            if (pieces.Sum() < amount)
                return "#WR:CANCEL#0#0#0#0#";

            int recycled = 0, stacked = 0;
            foreach (var piece in pieces)
            {
                if (_levels.ContainsKey(piece))
                {
                    _levels[piece]++;
                    recycled += piece;
                }
                else
                {
                    stacked += piece;
                }
            }

            var due = pieces.Sum() - amount;
            var change = Give(due);
            var kept = due - change;
            return $"#{(kept == 0 ? "0" : "WR:LEVEL")}#{recycled}#{change}#{stacked}#{kept}#";
        }

        private string Payout(int amount)
        {
            var paid = Give(amount);
            return paid == amount ? $"#0#{paid}#" : $"#ER:GENERIC#{paid}#";
        }

        /// <summary>Takes up to `cents` out of the levels, highest denomination first; returns what was taken.</summary>
        private int Give(int cents)
        {
            var left = cents;
            foreach (var denomination in _levels.Keys.Reverse().ToList())
            {
                var count = Math.Min(_levels[denomination], left / denomination);
                _levels[denomination] -= count;
                left -= count * denomination;
            }
            return cents - left;
        }
    }
}
