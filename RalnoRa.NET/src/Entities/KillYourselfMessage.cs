using System;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Sent to a terminal that answers with the identity of a terminal already on the network (a clone): it must stop.
    /// </summary>
    public class KillYourselfMessage : ServerIdentifierMessage<KillYourselfMessage>
    {
        public static class Grammar
        {
            public const string IDENTIFIER = "KILLYOURSELF";
        }

        protected override string MessageIdentifier { get { return Grammar.IDENTIFIER; } }

        /// <summary>
        /// The terminal that gets it closes the program.
        /// </summary>
        public override void DoWork(object sender)
        {
            Log.Write("KillYourselfMessage: another terminal already runs as terminal " + IniFile.Terminal + "; closing.");
            Environment.Exit(0);
        }
    }
}
