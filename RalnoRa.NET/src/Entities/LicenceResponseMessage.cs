namespace RalnoRa.Entities
{
    /// <summary>
    /// The answer to CHECKTERMINAL: the licence number, terminal and program line of the terminal
    /// that answers. The terminal that sent CHECKTERMINAL reads it; nothing is done on arrival.
    /// </summary>
    public class LicenceResponseMessage : NetworkMessageBase
    {
        public static class Grammar
        {
            public const string LICENCE_RESPONSE_IDENTIFIER = "LICENCERESPONSE";
            public const string LICENCE_PARAMETER = "LICENCE";
            public const string TERMINAL_PARAMETER = "TERMINAL";
            public const string PROGRAM_LINE_PARAMETER = "PROGRAMLINE";
        }

        public string Licence { get; set; }
        public int TerminalId { get; set; }
        public int ProgramLine { get; set; }

        public override DeliverableMessage MakeDeliverable()
        {
            return MakeDeliverable(Grammar.LICENCE_RESPONSE_IDENTIFIER, Grammar.LICENCE_PARAMETER, Licence ?? "",
                Grammar.TERMINAL_PARAMETER, TerminalId.ToString(), Grammar.PROGRAM_LINE_PARAMETER, ProgramLine.ToString());
        }

        /// <summary>
        /// Parameters that are missing or not numbers keep their defaults.
        /// </summary>
        public override INetworkMessage ParseMessage(string messageToParse)
        {
            LicenceResponseMessage parsed = new LicenceResponseMessage();
            ReadParameters(messageToParse.Replace("[EOM]", ""), (key, value) =>
            {
                int number;
                switch (key)
                {
                    case Grammar.LICENCE_PARAMETER:
                        parsed.Licence = value;
                        break;
                    case Grammar.TERMINAL_PARAMETER:
                        if (int.TryParse(value, out number))
                            parsed.TerminalId = number;
                        break;
                    case Grammar.PROGRAM_LINE_PARAMETER:
                        if (int.TryParse(value, out number))
                            parsed.ProgramLine = number;
                        break;
                }
            });
            return parsed;
        }
    }
}
