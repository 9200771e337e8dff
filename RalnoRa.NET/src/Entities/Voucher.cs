/*
 * Holds one voucher: the document that issued it (type, series, number and guid), its currency and
 * rate, the total value and the part already spent, and its creation, expiry and usage dates.
 * IsNew and IsNewForDocument are two separate flags, and TypeEntity can carry the full document
 * type configuration beside DocTypeId.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class Voucher
    {
        public DateTime CreationDate { get; set; }
        public int CurrencyId { get; set; }
        public decimal CurrencyRate { get; set; }
        public bool Deleted { get; set; }
        public Guid DocGuid { get; set; }
        public int DocNumber { get; set; }
        public int DocSerieId { get; set; }
        public int DocTypeId { get; set; }
        public DateTime ExpirationDate { get; set; }
        public Guid Guid { get; set; }
        public bool IsNew { get; set; }
        public decimal SpentValue { get; set; }
        public decimal TotalValue { get; set; }
        public XConfigDocumentsTypesBE TypeEntity { get; set; }
        public DateTime UsageDate { get; set; }

        /// <summary>
        /// True while the voucher has not been stored for the document that issues it.
        /// </summary>
        public bool IsNewForDocument { get; set; }
    }
}
