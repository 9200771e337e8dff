// Stand-in for the cloud dashboard server (the real one is not available).
//
// It plays the server side of RalnoRa.NET's CloudRequestManagerBase and CloudWebSocketRequestManager on
// 127.0.0.1 only:
//   POST /api/account/login      JSON {account, password}; answers a session cookie (or 401)
//   GET  /api/sync/connect       WebSocket upgrade, for a holder of that cookie (409 while the
//                                account already has a connection open)
//   POST /api/sync/table         a CloudMessage of kind TableSync holding a CloudSyncTable, for a
//                                holder of that cookie; prints the table and answers TableSyncResult
//                                (same session id, data true)
// Over the WebSocket it speaks the program's MessagePack messages (CloudMessage, contractless,
// members keyed by name): it sends RequestEntity for the dashboards and for widgets with
// parameters, and prints what comes back (SendEntity or SyncError).
//
// Usage: mono CloudDashboardStandIn.exe [--port 5080] [--account A --password P]
//                                        [--widget ID [--param name=value ...]]... [--exit]
// Without --widget it asks for every widget of the first dashboard it gets. Then it reads
// commands from standard input: "dashboards", "widget ID [name=value ...]", "quit".
// --exit quits after the first round instead.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using MessagePack;
using MessagePack.Resolvers;
using Newtonsoft.Json.Linq;

namespace Stubs.CloudDashboard
{
    // Same numbers as RalnoRa.Entities.CloudMessageKind / CloudEntityKind.
    public enum CloudMessageKind { None, SyncStarted, SyncEnded, SyncError, RequestSync, TableSync, TableSyncResult, EntitiesSync, EntitiesSyncResult, RequestEntity, SendEntity, AlreadyConnected, ValidateEntity }
    public enum CloudEntityKind { None, Item, ItemGroup, Entity, PriceTable, Dashboard, Widget, User }

    public class CloudMessage
    {
        public CloudMessageKind MessageKind { get; set; }
        public Guid SessionId { get; set; }
        public byte[] Data { get; set; }
    }

    public class DashboardWidget
    {
        public string Id { get; set; }
        public string WidgetTypeName { get; set; }
    }

    public class CloudDashboard
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public List<DashboardWidget> Widgets { get; set; }
    }

    // Same members as RalnoRa.CloudSync.CloudSyncTable.
    public class CloudSyncTable
    {
        public string TypeName { get; set; }
        public bool Delete { get; set; }
        public List<string> Columns { get; set; }
        public List<List<object>> Values { get; set; }
        public List<CloudSyncTable> RelatedData { get; set; }
    }

    class WidgetRequest
    {
        public string Id;
        public Dictionary<string, string> Parameters = new Dictionary<string, string>();
    }

    static class Program
    {
        const string WebSocketGuid = "258EAFA5-E914-47DA-95CA-C5AB0DC85B11";
        static readonly MessagePackSerializerOptions Options = ContractlessStandardResolver.Options;
        static readonly Dictionary<string, string> Sessions = new Dictionary<string, string>(); // cookie -> account
        static readonly HashSet<string> Connected = new HashSet<string>();
        static readonly object Lock = new object();

        static string _account, _password;
        static bool _exit;
        static readonly List<WidgetRequest> Widgets = new List<WidgetRequest>();

        static int Main(string[] args)
        {
            int port = 5080;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[++i]); break;
                    case "--account": _account = args[++i]; break;
                    case "--password": _password = args[++i]; break;
                    case "--widget": Widgets.Add(new WidgetRequest { Id = args[++i] }); break;
                    case "--param":
                        var kv = args[++i].Split(new[] { '=' }, 2);
                        Widgets.Last().Parameters[kv[0]] = kv.Length > 1 ? kv[1] : "";
                        break;
                    case "--exit": _exit = true; break;
                    default: Console.Error.WriteLine("unknown argument " + args[i]); return 2;
                }
            }

            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine($"cloud stand-in listening on http://127.0.0.1:{port}/");
            while (true)
            {
                var client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        static void Serve(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                try
                {
                    var (method, path, headers) = ReadHead(stream);
                    // A body is read only by its Content-Length. Unlike an HTTP/1.1 server, a
                    // chunked request body without that header counts as empty and is neither
                    // decoded nor read.
                    var body = new byte[headers.TryGetValue("content-length", out var len) ? int.Parse(len) : 0];
                    for (int read = 0; read < body.Length;)
                        read += stream.Read(body, read, body.Length - read);

                    if (method == "POST" && path == "/api/account/login")
                        Login(stream, Encoding.UTF8.GetString(body));
                    else if (method == "GET" && path == "/api/sync/connect")
                        Connect(stream, headers);
                    else if (method == "POST" && path == "/api/sync/table")
                        Table(stream, headers, body);
                    else
                        Answer(stream, "404 Not Found");
                }
                catch (Exception ex)
                {
                    Console.WriteLine("connection ended: " + ex.Message);
                }
            }
        }

        static void Login(Stream stream, string body)
        {
            var json = JObject.Parse(body);
            var account = (string)json["account"];
            var password = (string)json["password"];
            bool ok = !string.IsNullOrEmpty(account) &&
                (_account == null || (account == _account && password == _password));
            Console.WriteLine($"login {account}: {(ok ? "accepted" : "refused")}");
            if (!ok)
            {
                Answer(stream, "401 Unauthorized");
                return;
            }
            var cookie = Guid.NewGuid().ToString("N");
            lock (Lock) Sessions[cookie] = account;
            Answer(stream, "200 OK", $"Set-Cookie: session={cookie}; Path=/; Max-Age=3600\r\n");
        }

        static string SessionAccount(Dictionary<string, string> headers)
        {
            string account = null;
            if (headers.TryGetValue("cookie", out var cookies))
            {
                foreach (var c in cookies.Split(';').Select(x => x.Trim()).Where(x => x.StartsWith("session=")))
                    lock (Lock) if (Sessions.TryGetValue(c.Substring(8), out account)) break;
            }
            return account;
        }

        static void Table(Stream stream, Dictionary<string, string> headers, byte[] body)
        {
            var account = SessionAccount(headers);
            if (account == null)
            {
                Answer(stream, "401 Unauthorized");
                return;
            }
            var request = MessagePackSerializer.Deserialize<CloudMessage>(body, Options);
            if (request.MessageKind != CloudMessageKind.TableSync)
            {
                Answer(stream, "400 Bad Request");
                return;
            }
            PrintTable(account, MessagePackSerializer.Deserialize<CloudSyncTable>(request.Data, Options), "");
            var answer = MessagePackSerializer.Serialize(new CloudMessage
            {
                MessageKind = CloudMessageKind.TableSyncResult,
                SessionId = request.SessionId,
                Data = MessagePackSerializer.Serialize(true, Options)
            }, Options);
            var head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/x-msgpack\r\n" +
                $"Content-Length: {answer.Length}\r\nConnection: close\r\n\r\n");
            stream.Write(head, 0, head.Length);
            stream.Write(answer, 0, answer.Length);
        }

        static void PrintTable(string account, CloudSyncTable table, string indent)
        {
            Console.WriteLine($"{indent}table {table.TypeName} from {account}: {(table.Delete ? "delete " : "")}{table.Values?.Count ?? 0} rows [{string.Join(", ", table.Columns ?? new List<string>())}]");
            foreach (var row in table.Values ?? new List<List<object>>())
                Console.WriteLine($"{indent}  {string.Join(" | ", row.Select(v => v?.ToString() ?? "null"))}");
            foreach (var related in table.RelatedData ?? new List<CloudSyncTable>())
                PrintTable(account, related, indent + "  ");
        }

        static void Connect(Stream stream, Dictionary<string, string> headers)
        {
            string account = SessionAccount(headers);
            // Only the session cookie and Sec-WebSocket-Key are checked. RFC 6455 also has a
            // server check the Upgrade, Connection and Sec-WebSocket-Version headers, and none of
            // these is read here.
            if (account == null || !headers.TryGetValue("sec-websocket-key", out var key))
            {
                Answer(stream, "401 Unauthorized");
                return;
            }
            lock (Lock)
            {
                if (!Connected.Add(account))
                {
                    Answer(stream, "409 Conflict");
                    return;
                }
            }
            try
            {
                string accept;
                using (var sha1 = SHA1.Create())
                    accept = Convert.ToBase64String(sha1.ComputeHash(Encoding.ASCII.GetBytes(key.Trim() + WebSocketGuid)));
                var head = "HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\n" +
                           $"Sec-WebSocket-Accept: {accept}\r\n\r\n";
                var bytes = Encoding.ASCII.GetBytes(head);
                stream.Write(bytes, 0, bytes.Length);
                Console.WriteLine($"WebSocket connected: {account}");
                new Session(stream).Run();
                Console.WriteLine($"WebSocket closed: {account}");
            }
            finally
            {
                lock (Lock) Connected.Remove(account);
            }
        }

        /// <summary>
        /// One open WebSocket: a reader thread prints what the program sends; the requests run on
        /// this thread.
        /// </summary>
        class Session
        {
            readonly Stream _stream;
            readonly object _writeLock = new object();
            readonly Dictionary<Guid, AutoResetEvent> _waiting = new Dictionary<Guid, AutoResetEvent>();
            readonly Dictionary<Guid, CloudMessage> _answers = new Dictionary<Guid, CloudMessage>();
            volatile bool _open = true;

            public Session(Stream stream) { _stream = stream; }

            public void Run()
            {
                var reader = new Thread(ReadLoop) { IsBackground = true };
                reader.Start();

                var dashboards = RequestDashboards();
                var widgets = Widgets.Count > 0 ? Widgets :
                    (dashboards?.FirstOrDefault()?.Widgets ?? new List<DashboardWidget>())
                        .Select(w => new WidgetRequest { Id = w.Id }).ToList();
                foreach (var w in widgets)
                    RequestWidget(w);

                if (!_exit)
                {
                    string line;
                    while (_open && (line = Console.ReadLine()) != null)
                    {
                        var parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        if (parts.Length == 0) continue;
                        if (parts[0] == "quit") break;
                        if (parts[0] == "dashboards") RequestDashboards();
                        else if (parts[0] == "widget" && parts.Length > 1)
                        {
                            var w = new WidgetRequest { Id = parts[1] };
                            foreach (var kv in parts.Skip(2).Select(p => p.Split(new[] { '=' }, 2)))
                                w.Parameters[kv[0]] = kv.Length > 1 ? kv[1] : "";
                            RequestWidget(w);
                        }
                        else Console.WriteLine("commands: dashboards | widget ID [name=value ...] | quit");
                    }
                    while (_open && Console.In.Peek() < 0 && !_exit) Thread.Sleep(500);
                }
                if (_open) SendFrame(0x8, new byte[] { 0x03, 0xE8 });
                if (_exit) Environment.Exit(0);
            }

            List<CloudDashboard> RequestDashboards()
            {
                Console.WriteLine("> dashboards");
                var answer = Request(MessagePackSerializer.Serialize((CloudEntityKind.Dashboard, new byte[0]), Options));
                if (answer == null) return null;
                Print(answer);
                if (answer.MessageKind != CloudMessageKind.SendEntity) return null;
                return MessagePackSerializer.Deserialize<(CloudEntityKind, List<CloudDashboard>)>(answer.Data, Options).Item2;
            }

            void RequestWidget(WidgetRequest w)
            {
                Console.WriteLine($"> widget {w.Id} {string.Join(" ", w.Parameters.Select(p => p.Key + "=" + p.Value))}");
                var request = MessagePackSerializer.Serialize((w.Id, w.Parameters), Options);
                var answer = Request(MessagePackSerializer.Serialize((CloudEntityKind.Widget, request), Options));
                if (answer != null) Print(answer);
            }

            static void Print(CloudMessage answer)
            {
                if (answer.MessageKind == CloudMessageKind.SendEntity)
                {
                    var entity = MessagePackSerializer.Deserialize<(CloudEntityKind, object)>(answer.Data, Options);
                    if (entity.Item1 == CloudEntityKind.Widget)
                        Console.WriteLine(JToken.Parse((string)entity.Item2).ToString());
                    else
                        Console.WriteLine(JToken.Parse(MessagePackSerializer.ConvertToJson(answer.Data, Options)).ToString());
                }
                else if (answer.MessageKind == CloudMessageKind.SyncError)
                    Console.WriteLine("error: " + MessagePackSerializer.Deserialize<string>(answer.Data, Options));
                else
                    Console.WriteLine($"{answer.MessageKind}: {MessagePackSerializer.ConvertToJson(answer.Data ?? new byte[0], Options)}");
            }

            CloudMessage Request(byte[] data)
            {
                var message = new CloudMessage { MessageKind = CloudMessageKind.RequestEntity, SessionId = Guid.NewGuid(), Data = data };
                var done = new AutoResetEvent(false);
                lock (_waiting) _waiting[message.SessionId] = done;
                SendFrame(0x2, MessagePackSerializer.Serialize(message, Options));
                if (!done.WaitOne(TimeSpan.FromSeconds(60)))
                {
                    Console.WriteLine("no answer within 60 s");
                    return null;
                }
                lock (_waiting) return _answers[message.SessionId];
            }

            void ReadLoop()
            {
                var message = new MemoryStream();
                try
                {
                    while (_open)
                    {
                        var (fin, opcode, payload) = ReadFrame();
                        if (opcode == 0x8) { _open = false; SendFrame(0x8, payload); break; }
                        if (opcode == 0x9) { SendFrame(0xA, payload); continue; }
                        if (opcode == 0xA) continue;
                        message.Write(payload, 0, payload.Length);
                        if (!fin) continue;
                        var received = MessagePackSerializer.Deserialize<CloudMessage>(message.ToArray(), Options);
                        message = new MemoryStream();
                        lock (_waiting)
                        {
                            if (_waiting.TryGetValue(received.SessionId, out var done))
                            {
                                _waiting.Remove(received.SessionId);
                                _answers[received.SessionId] = received;
                                done.Set();
                                continue;
                            }
                        }
                        Console.Write("unrequested message: ");
                        Print(received);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("read ended: " + ex.Message);
                }
                _open = false;
            }

            (bool fin, int opcode, byte[] payload) ReadFrame()
            {
                var head = ReadExactly(_stream, 2);
                bool fin = (head[0] & 0x80) != 0;
                int opcode = head[0] & 0x0F;
                // Unmasked frames from the client are accepted as well. RFC 6455 instead has a
                // server close the connection when a client frame is not masked.
                bool masked = (head[1] & 0x80) != 0;
                long length = head[1] & 0x7F;
                if (length == 126) { var b = ReadExactly(_stream, 2); length = (b[0] << 8) | b[1]; }
                else if (length == 127) { var b = ReadExactly(_stream, 8); length = 0; foreach (var x in b) length = (length << 8) | x; }
                var mask = masked ? ReadExactly(_stream, 4) : null;
                var payload = ReadExactly(_stream, (int)length);
                if (masked)
                    for (int i = 0; i < payload.Length; i++) payload[i] ^= mask[i % 4];
                return (fin, opcode, payload);
            }

            void SendFrame(int opcode, byte[] payload)
            {
                var frame = new MemoryStream();
                frame.WriteByte((byte)(0x80 | opcode));
                if (payload.Length < 126) frame.WriteByte((byte)payload.Length);
                else if (payload.Length <= ushort.MaxValue) { frame.WriteByte(126); frame.WriteByte((byte)(payload.Length >> 8)); frame.WriteByte((byte)payload.Length); }
                else { frame.WriteByte(127); for (int i = 7; i >= 0; i--) frame.WriteByte((byte)((long)payload.Length >> (8 * i))); }
                frame.Write(payload, 0, payload.Length);
                lock (_writeLock)
                {
                    try { frame.WriteTo(_stream); _stream.Flush(); }
                    catch (Exception) { _open = false; }
                }
            }
        }

        static (string method, string path, Dictionary<string, string> headers) ReadHead(Stream stream)
        {
            var lines = new List<string>();
            var line = new StringBuilder();
            while (true)
            {
                int b = stream.ReadByte();
                if (b < 0) throw new EndOfStreamException();
                if (b == '\n')
                {
                    var text = line.ToString().TrimEnd('\r');
                    line.Clear();
                    if (text.Length == 0) break;
                    lines.Add(text);
                }
                else line.Append((char)b);
            }
            var first = lines[0].Split(' ');
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var h in lines.Skip(1))
            {
                int colon = h.IndexOf(':');
                if (colon > 0) headers[h.Substring(0, colon).Trim().ToLowerInvariant()] = h.Substring(colon + 1).Trim();
            }
            return (first[0], first[1].Split('?')[0], headers);
        }

        static void Answer(Stream stream, string status, string extraHeaders = "")
        {
            var bytes = Encoding.ASCII.GetBytes($"HTTP/1.1 {status}\r\n{extraHeaders}Content-Length: 0\r\nConnection: close\r\n\r\n");
            stream.Write(bytes, 0, bytes.Length);
        }

        static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (int read = 0; read < count;)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0) throw new EndOfStreamException();
                read += n;
            }
            return buffer;
        }
    }
}
