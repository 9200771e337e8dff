using RalnoRa.Entities;

namespace RalnoRa.Utils
{
    public static partial class IniFile
    {
        /// <summary>
        /// The row of this terminal (IniFile.Terminal) from the Terminals table, set by the start once
        /// the database is open; null before that.
        /// </summary>
        public static TerminalBE TerminalConfiguration { get; set; }
    }
}
