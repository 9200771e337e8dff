/*
 * Builds and reads a message that asks the receiver to send back a response, and answers one with
 * licence data. MakeDeliverable sets Identifier to this process's own identity, writes it as
 * base64 JSON under SERVERIDENTIFIER after the CHECKTERMINAL marker, caches that text for
 * ToMessageString, and wraps it in a DeliverableMessage. On receipt, ParseMessage rebuilds a
 * message whose Identifier names the sender, and DoWork replies to that sender with a
 * LicenceResponseMessage.
 */
using System.Text;

namespace RalnoRa.Entities
{
    public class CheckTerminalMessage : INetworkMessage
    {
        /// <summary>
        /// Text built by MakeDeliverable; ToMessageString returns null until MakeDeliverable has
        /// run.
        /// </summary>
        string _messageString;
        public string ToMessageString()
        {
            return _messageString;
        }

        public ServerIdentifier Identifier { get; set; }

        public DeliverableMessage MakeDeliverable()
        {
            DeliverableMessage msg = new DeliverableMessage();

            // Overwritten with the local identity so the receiver can address its reply back here;
            // it must be set before it is serialized below.
            Identifier = RalnoRa.Utils.NetworkSyncUtils.MakeSelfIdentifier(false);
            string serverIdentifierParam = Newtonsoft.Json.JsonConvert.SerializeObject(Identifier);
            // Base64 output has no square brackets, so the value cannot contain the [NP] or [EQ]
            // separators; the result reads "CHECKTERMINAL[NP]SERVERIDENTIFIER[EQ]<base64>".
            serverIdentifierParam = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(serverIdentifierParam));
            StringBuilder toPassMessage = new StringBuilder();
            toPassMessage.Append(Grammar.CHECK_TERMINAL_IDENTIFIER);
            toPassMessage.Append("[NP]");
            toPassMessage.Append("SERVERIDENTIFIER");
            toPassMessage.Append("[EQ]");
            toPassMessage.Append(serverIdentifierParam);

            _messageString = toPassMessage.ToString();

            // AddMessage reads ToMessageString, so _messageString has to be assigned before this
            // call.
            msg.AddMessage(typeof(CheckTerminalMessage), this);

            return msg;
        }

        public static CheckTerminalMessage Parse(string networkMessage)
        {
            // ParseMessage is an instance member, so a throwaway instance is used; the returned
            // object is a different, new instance.
            return new CheckTerminalMessage().ParseMessage(networkMessage) as CheckTerminalMessage;
        }

        public INetworkMessage ParseMessage(string messageToParse)
        {
            CheckTerminalMessage ctMsg = new CheckTerminalMessage();
            string[] vals = RalnoRa.Utils.NetworkMessageUtils.GetMessageParameters(messageToParse);
            string serverIdentifierParam = "";

            // Starts at 1, so the first parameter is never looked at; only keyed parameters after
            // it count.
            for (int i = 1; i < vals.Length; i++)
            {
                string[] keyVal;
                try
                {
                    keyVal = RalnoRa.Utils.NetworkMessageUtils.GetMessageKeyValue(vals[i]);
                }
                catch
                {
                    // A parameter that cannot be split into key and value is skipped instead of
                    // failing the whole parse.
                    continue;
                }

                // Other keys fall through; if SERVERIDENTIFIER appears twice, the later value
                // wins.
                switch (keyVal[0])
                {
                    case "SERVERIDENTIFIER":
                        serverIdentifierParam = keyVal[1];
                        break;
                }
            }

            if (serverIdentifierParam == "")
            {
                // Without a SERVERIDENTIFIER the result is a blank message with Identifier left
                // null.
                return new CheckTerminalMessage();
            }

            // Reverses MakeDeliverable: base64 to UTF-8 JSON to ServerIdentifier; malformed base64
            // throws out of this method, unlike the key parsing above.
            byte[] converter = System.Convert.FromBase64String(serverIdentifierParam);

            serverIdentifierParam = System.Text.Encoding.UTF8.GetString(converter);

            ctMsg.Identifier = Newtonsoft.Json.JsonConvert.DeserializeObject<ServerIdentifier>(serverIdentifierParam);

            return ctMsg;
        }

        public void DoWork(object sender)
        {
            LicenceResponseMessage msg = new LicenceResponseMessage();
            msg.Licence = RalnoRa.Utils.XDLicence.Number;
            msg.TerminalId = RalnoRa.Utils.IniFile.Terminal;
            msg.ProgramLine = (int)RalnoRa.Utils.XDLicence.XDProgramLine;

            // The reply goes only to the peer named by Identifier, so this must run on a message
            // rebuilt by ParseMessage.
            RalnoRa.Utils.DataSync.DefaultClient.SendIndividualMessage(Identifier, msg.MakeDeliverable(), false);
        }

        public static class Grammar
        {
            /// <summary>
            /// Indica que deberiamos devolver una respuesta.
            /// </summary>
            public const string CHECK_TERMINAL_IDENTIFIER = "CHECKTERMINAL";
        }
    }
}
