namespace RalnoRa.Entities
{
    /// <summary>
    /// How a mobile device names itself in LAN messages: its address and the token it was
    /// authorised with.
    /// </summary>
    public class MobileServerIdentifier
    {
        public string IP { get; set; }
        public int Port { get; set; }
        public string Token { get; set; }

        /// <summary>
        /// The terminal identifier used to send messages back to the device.
        /// </summary>
        public static ServerIdentifier ToIdentifier(MobileServerIdentifier identifier)
        {
            if (identifier == null)
                return null;
            return new ServerIdentifier
            {
                IP = identifier.IP,
                Port = identifier.Port,
                DeviceType = "Mobile"
            };
        }
    }
}
