using System.Collections.Generic;

namespace RalnoRa.Entities.DataProtectionService
{
    /// <summary>
    /// One SMS survey batch together with its sending credentials.
    /// </summary>
    public class SMSBatch
    {
        /// <summary>
        /// Código Único do Lote
        /// </summary>
        public string BatchID { get; set; }

        /// <summary>
        /// BD a que pertence este lote
        /// </summary>
        public string DatabaseID { get; set; }

        /// <summary>
        /// Nome do Remetente em Alfa
        /// </summary>
        public string AlfaSender { get; set; }

        /// <summary>
        /// Licença utilizada para ligação XDSMS
        /// </summary>
        public string AccountLicense { get; set; }

        /// <summary>
        /// API Key utilizada para ligação ao XDSMS
        /// </summary>
        public string APIKey { get; set; }

        /// <summary>
        /// The list is not initialized, so it stays null until it is assigned.
        /// </summary>
        public List<SMSInfo> RecipientList { get; set; }
    }
}
