namespace RalnoRa.Entities
{
    /// <summary>
    /// Clase donde se guarda el token de reconexion
    /// </summary>
    public class SmartReconnect
    {
        public SmartReconnect() { }

        /// <summary>
        /// Token stays null until set; no format or expiry is checked here.
        /// </summary>
        public string Token { get; set; }
    }
}
