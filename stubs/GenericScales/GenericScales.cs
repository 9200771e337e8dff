// Stand-in for the generic scales helper process (RalnoRa.GenericScales) that runs each generic scale's driver and
// answers RalnoRa.NET's Scales/XDGenericScalesPipe over the named pipe "XDGenericScalesService" (under Mono a Unix socket in
// the temp folder: nothing goes over the network). One connection carries one line each way:
//   {ScaleExternalSettings as JSON}, ExecutionType 2 (ReadWeight)
//        -> {"Success":true,"ResponseData":"<weight>"} for a scale it was given, else {"Success":false,"ErrorList":[...]}
//   QUIT -> no reply; the process ends.
// The scales and the weights on them are its state, given on the command line as SCALEGUID=WEIGHT.
// Prints "listening" once the pipe is open. RalnoRa.NET looks for the helper by its process name, which Mono gives as the
// name of the runtime's executable, so run it through a copy of the runtime named RalnoRa.GenericScales:
//   cp "$(readlink -f "$(command -v mono)")" /tmp/RalnoRa.GenericScales
//   /tmp/RalnoRa.GenericScales bin/Debug/net48/RalnoRa.GenericScales.exe 6f9619ff-8b86-d011-b42d-00cf4fc964ff=01.2340
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.GenericScales
{
    public static class Program
    {
        public const string PipeName = "XDGenericScalesService";
        private const int ReadWeight = 2;

        public static int Main(string[] args)
        {
            var weights = new Dictionary<Guid, string>();
            foreach (string arg in args)
            {
                string[] pair = arg.Split(new[] { '=' }, 2);
                weights[Guid.Parse(pair[0])] = pair[1];
            }

            // The next instance is opened before the current one closes, so the pipe stays open between
            // requests and a caller that comes meanwhile waits in line instead of being reset.
            var server = new NamedPipeServerStream(PipeName, PipeDirection.InOut, 2);
            Console.WriteLine("listening");
            Console.Out.Flush();
            while (true)
            {
                server.WaitForConnection();
                var next = new NamedPipeServerStream(PipeName, PipeDirection.InOut, 2);
                using (server)
                {
                    var reader = new StreamReader(server);
                    var writer = new StreamWriter(server) { AutoFlush = true };
                    string line = reader.ReadLine();
                    if (line == "QUIT")
                    {
                        next.Dispose();
                        return 0;
                    }
                    if (line != null)
                    {
                        writer.WriteLine(Answer(line, weights));
                    }
                }
                server = next;
            }
        }

        private static string Answer(string line, Dictionary<Guid, string> weights)
        {
            JObject request;
            try
            {
                request = JObject.Parse(line);
            }
            catch (JsonException ex)
            {
                return Fail("not a request: " + ex.Message);
            }
            Guid scale = request.Value<string>("ScaleGuid") is string guid ? Guid.Parse(guid) : Guid.Empty;
            if (request.Value<int?>("ExecutionType") != ReadWeight)
            {
                return Fail("execution type " + request["ExecutionType"] + " is not served");
            }
            if (!weights.TryGetValue(scale, out string weight))
            {
                return Fail("no scale " + scale + " (driver " + request.Value<string>("DriverId") + ")");
            }
            return JsonConvert.SerializeObject(new { Success = true, ResponseData = weight });
        }

        private static string Fail(string error)
        {
            return JsonConvert.SerializeObject(new { Success = false, ErrorList = new[] { error } });
        }
    }
}
