// Stand-in for the support servers that RalnoRa.NET's Utils/SupportUtilities.cs sends a support bundle to: the FTP server
// (files.example:21 in the code) that Upload stores the zip on, and the mail server (mail.example:25) that SendEmail
// hands the ticket to. It listens on 127.0.0.1 only; point the application settings SupportFtpServer at
// 127.0.0.1:<port> and SupportSmtpServer/SupportSmtpPort at 127.0.0.1 and <port + 2>. Both refuse a sign-in other than
// a user and password pair the stand-in was given (AddAccount). What arrives is written to its folder:
//   FTP  (port; passive data connections on port + 1): USER, PASS (530 unless they match), OPTS, PWD, TYPE, PASV,
//        STOR <path> (the file lands in the folder under its last path segment), QUIT; others get 502.
//   SMTP (port + 2): EHLO (offers AUTH LOGIN), AUTH LOGIN (535 unless they match), MAIL, RCPT, DATA (each message lands
//        in the folder as mail-<n>.eml, as received, after a sign-in only), QUIT; others get 502.
// Run: mono SupportServer.exe FOLDER PORT USER PASSWORD [USER PASSWORD ...]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs.SupportServer
{
    public class SupportServer : IDisposable
    {
        private readonly string _folder;
        private readonly HashSet<Tuple<string, string>> _accounts = new HashSet<Tuple<string, string>>();
        private readonly TcpListener _ftp, _data, _smtp;
        private int _mails;

        public SupportServer(string folder, int port)
        {
            _folder = folder;
            Directory.CreateDirectory(folder);
            _ftp = new TcpListener(IPAddress.Loopback, port);
            _data = new TcpListener(IPAddress.Loopback, port + 1);
            _smtp = new TcpListener(IPAddress.Loopback, port + 2);
            foreach (var listener in new[] { _ftp, _data, _smtp })
                listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        }

        public static int Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.Error.WriteLine("usage: mono SupportServer.exe FOLDER PORT USER PASSWORD [USER PASSWORD ...]");
                return 2;
            }
            int port = int.Parse(args[1]);
            var server = new SupportServer(args[0], port);
            for (int i = 2; i + 1 < args.Length; i += 2)
                server.AddAccount(args[i], args[i + 1]);
            server.Start();
            Console.WriteLine("Support stand-in: FTP 127.0.0.1:{0}, SMTP 127.0.0.1:{1}, files in {2}", port, port + 2, args[0]);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        public void AddAccount(string user, string password) => _accounts.Add(Tuple.Create(user, password));

        public void Start()
        {
            _ftp.Start();
            _data.Start();
            _smtp.Start();
            new Thread(() => Accept(_ftp, Ftp)) { IsBackground = true }.Start();
            new Thread(() => Accept(_smtp, Smtp)) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _ftp.Stop();
            _data.Stop();
            _smtp.Stop();
        }

        private static void Accept(TcpListener listener, Action<StreamReader, StreamWriter> session)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    using (client)
                    using (var stream = client.GetStream())
                    {
                        var reader = new StreamReader(stream, new UTF8Encoding(false));
                        var writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true };
                        try
                        {
                            session(reader, writer);
                        }
                        catch (IOException)
                        {
                        }
                    }
                });
            }
        }

        private static void Split(string line, out string verb, out string arg)
        {
            int space = line.IndexOf(' ');
            verb = (space < 0 ? line : line.Substring(0, space)).ToUpperInvariant();
            arg = space < 0 ? "" : line.Substring(space + 1);
        }

        private void Ftp(StreamReader reader, StreamWriter writer)
        {
            string user = null;
            bool signedIn = false;
            int dataPort = ((IPEndPoint)_data.LocalEndpoint).Port;
            writer.WriteLine("220 support FTP stand-in");
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                Split(line, out string verb, out string arg);
                if (verb == "USER") { user = arg; writer.WriteLine("331 password please"); continue; }
                if (verb == "PASS")
                {
                    signedIn = _accounts.Contains(Tuple.Create(user, arg));
                    writer.WriteLine(signedIn ? "230 signed in" : "530 sign-in refused");
                    continue;
                }
                if (verb == "QUIT") { writer.WriteLine("221 bye"); return; }
                if (!signedIn) { writer.WriteLine("530 sign in first"); continue; }
                switch (verb)
                {
                    case "OPTS": writer.WriteLine("200 ok"); break;
                    case "PWD": writer.WriteLine("257 \"/\" is the folder"); break;
                    // TYPE is answered but ignored, so STOR saves the bytes exactly as sent. Under
                    // RFC 959, a server converts an ASCII-type transfer to its own line endings.
                    case "TYPE": writer.WriteLine("200 type " + arg); break;
                    // RFC 959 has the server start listening on a data port when it receives PASV.
                    // This stub's data listener is open from Start on, and every PASV names that
                    // same port, split into high and low bytes (5001 gives 19,137).
                    case "PASV": writer.WriteLine("227 Entering Passive Mode (127,0,0,1," + dataPort / 256 + "," + dataPort % 256 + ")"); break;
                    case "STOR":
                        string name = Path.GetFileName(arg.Replace('\\', '/').TrimEnd('/'));
                        if (name.Length == 0) { writer.WriteLine("553 no file name"); break; }
                        writer.WriteLine("150 send " + name);
                        string path = Path.Combine(_folder, name);
                        using (var data = _data.AcceptTcpClient())
                        using (var file = File.Create(path))
                            data.GetStream().CopyTo(file);
                        writer.WriteLine("226 stored " + new FileInfo(path).Length + " bytes");
                        break;
                    default: writer.WriteLine("502 not served"); break;
                }
            }
        }

        private void Smtp(StreamReader reader, StreamWriter writer)
        {
            bool signedIn = false;
            writer.WriteLine("220 support SMTP stand-in");
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                Split(line, out string verb, out string arg);
                switch (verb)
                {
                    case "EHLO":
                        writer.WriteLine("250-support SMTP stand-in");
                        writer.WriteLine("250 AUTH LOGIN");
                        break;
                    case "AUTH":
                        string[] parts = arg.Split(' ');
                        if (parts[0].ToUpperInvariant() != "LOGIN") { writer.WriteLine("504 LOGIN only"); break; }
                        string user;
                        if (parts.Length > 1) user = Decode(parts[1]);
                        else { writer.WriteLine("334 VXNlcm5hbWU6"); user = Decode(reader.ReadLine()); }
                        writer.WriteLine("334 UGFzc3dvcmQ6");
                        string password = Decode(reader.ReadLine());
                        signedIn = _accounts.Contains(Tuple.Create(user, password));
                        writer.WriteLine(signedIn ? "235 signed in" : "535 sign-in refused");
                        break;
                    // MAIL and RCPT get their reply without their addresses being read or kept, so
                    // only the DATA text is saved. An SMTP server under RFC 5321 delivers the
                    // message using the envelope sender and recipients these commands give.
                    case "MAIL": case "RCPT": writer.WriteLine(signedIn ? "250 ok" : "530 sign in first"); break;
                    case "DATA":
                        if (!signedIn) { writer.WriteLine("530 sign in first"); break; }
                        writer.WriteLine("354 end with <CRLF>.<CRLF>");
                        var message = new StringBuilder();
                        while ((line = reader.ReadLine()) != null && line != ".")
                            message.Append(line.StartsWith(".") ? line.Substring(1) : line).Append("\r\n");
                        File.WriteAllText(Path.Combine(_folder, "mail-" + Interlocked.Increment(ref _mails) + ".eml"), message.ToString());
                        writer.WriteLine("250 queued");
                        break;
                    case "QUIT": writer.WriteLine("221 bye"); return;
                    default: writer.WriteLine("502 not served"); break;
                }
            }
        }

        private static string Decode(string base64)
        {
            try
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(base64 ?? ""));
            }
            catch (FormatException)
            {
                return "";
            }
        }
    }
}
