namespace RalnoRa.Entities
{
    /// <summary>
    /// A terminal that listens for LAN sync on a port other than the default one.
    /// </summary>
    public class SyncListener
    {
        public string IPAddress { get; set; }
        public int Port { get; set; }
        public int Terminal { get; set; }
    }
}
