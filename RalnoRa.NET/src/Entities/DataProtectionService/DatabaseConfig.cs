namespace RalnoRa.Entities.DataProtectionService
{
    public class DatabaseConfig
    {
        /// <summary>
        /// Settings for one database, including its custom GDPR text.
        /// </summary>
        public string DatabaseID { get; set; }
        public string BusinessName { get; set; }
        /// <summary>
        /// Texto de RGPD associado a uma base de dados
        /// </summary>
        public string CustomizedGDPRText { get; set; }

        public DatabaseConfig() { }
    }
}
