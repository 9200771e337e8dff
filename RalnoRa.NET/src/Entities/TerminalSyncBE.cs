namespace RalnoRa.Entities
{
    /// <summary>
    /// A flag left in TerminalSync for one terminal (for example "update_config"), telling it to
    /// reload something another terminal changed.
    /// </summary>
    public class TerminalSyncBE
    {
        private int _id;
        private int _terminal;
        private string _flag;

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// The terminal the flag is meant for (column TerminalId).
        /// </summary>
        public int Terminal
        {
            get { return _terminal; }
            set { _terminal = value; }
        }

        public string Flag
        {
            get { return _flag; }
            set { _flag = value; }
        }
    }
}
