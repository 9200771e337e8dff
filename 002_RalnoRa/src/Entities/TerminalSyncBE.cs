namespace RalnoRa.Entities
{
    using System;

    /// <summary>
    /// A flag left for a terminal in TerminalSync (TerminalId, Flag), e.g. "update_config" to have
    /// it reload its settings.
    /// </summary>
    public class TerminalSyncBE
    {
        public int Id { get; set; }
        public int Terminal { get; set; }
        public string Flag { get; set; }
        public DateTime SyncStamp { get; set; }
    }
}
