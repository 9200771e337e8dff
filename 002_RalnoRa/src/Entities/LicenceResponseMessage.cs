using System;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    /// <summary>
    /// The answer to CHECKTERMINAL: the licence number, terminal and program line of the terminal
    /// that answers.
    /// </summary>
    public class LicenceResponseMessage : INetworkMessage
    {
        public static class Grammar
        {
            public const string LICENCE_RESPONSE_IDENTIFIER = "LICENCERESPONSE";
            public const string LICENCE_PARAMETER = "LICENCE";
            public const string TERMINAL_PARAMETER = "TERMINAL";
            public const string PROGRAM_LINE_PARAMETER = "PROGRAMLINE";
        }

        private string _messageString;

        public string Licence { get; set; }
        public int TerminalId { get; set; }
        public int ProgramLine { get; set; }

        public string ToMessageString()
        {
            return _messageString;
        }

        public static LicenceResponseMessage Parse(string networkMessage)
        {
            return new LicenceResponseMessage().ParseMessage(networkMessage) as LicenceResponseMessage;
        }

        public DeliverableMessage MakeDeliverable()
        {
            DeliverableMessage msg = new DeliverableMessage();
            NetworkMessageBuilder mb = new NetworkMessageBuilder();
            mb.IdentifyMessage(Grammar.LICENCE_RESPONSE_IDENTIFIER);
            mb.AddMessageParameter(Grammar.LICENCE_PARAMETER, Licence ?? "");
            mb.AddMessageParameter(Grammar.TERMINAL_PARAMETER, TerminalId);
            mb.AddMessageParameter(Grammar.PROGRAM_LINE_PARAMETER, ProgramLine);
            _messageString = mb.ToString();
            msg.AddMessage(typeof(LicenceResponseMessage), this);
            return msg;
        }

        /// <summary>
        /// Parameters that are missing or not numbers keep their defaults.
        /// </summary>
        public INetworkMessage ParseMessage(string messageToParse)
        {
            LicenceResponseMessage parsed = new LicenceResponseMessage();
            string[] parameters = NetworkMessageUtils.GetMessageParameters(messageToParse.Replace("[EOM]", ""));
            for (int i = 0; i < parameters.Length; i++)
            {
                string[] keyValue;
                try
                {
                    keyValue = NetworkMessageUtils.GetMessageKeyValue(parameters[i]);
                }
                catch
                {
                    continue;
                }
                if (keyValue.Length < 2)
                    continue;

                int number;
                switch (keyValue[0])
                {
                    case Grammar.LICENCE_PARAMETER:
                        parsed.Licence = keyValue[1];
                        break;
                    case Grammar.TERMINAL_PARAMETER:
                        if (int.TryParse(keyValue[1], out number))
                            parsed.TerminalId = number;
                        break;
                    case Grammar.PROGRAM_LINE_PARAMETER:
                        if (int.TryParse(keyValue[1], out number))
                            parsed.ProgramLine = number;
                        break;
                }
            }
            return parsed;
        }

        /// <summary>
        /// The terminal that sent CHECKTERMINAL reads the answer; nothing is done on arrival.
        /// </summary>
        public void DoWork(object sender)
        {
        }
    }
}
