namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class ItemTransactionDocument : ExtendableObject
    {
        public string ATCUD { get; set; }

        public string CarrierDescription { get; set; }
        public int CheckingAccountFlow { get; set; }
        public DateTime CreateDate { get; set; }
        public DocumentCurrencyBE Currency { get; set; }
        public bool Deleted { get; set; }
        public List<SalesDocumentDetail> Details { get; set; }
        public string DocumentIdentifier { get; set; }
        public string DocumentKeyId { get; set; }
        public List<DocumentReferenceBE> DocumentReferences { get; set; }
        public string DocumentSeriesId { get; set; }
        public string EmissionReason { get; set; }
        public Entity Entity { get; set; }
        public string EntityId { get; set; }
        public Guid Guid { get; set; }
        public bool HasIssuedVoucher { get; set; }
        public bool HasTaxIncludedPrices { get; set; }
        public string InvoiceType { get; set; }
        public bool IsNew { get; set; }
        public bool IsSuspended { get; set; }
        public Voucher IssuedVoucher { get; set; }
        public DateTime LastChange { get; set; }
        public Address LoadPlace { get; set; }
        public DateTime LoadPlaceDate { get; set; }
        public int Number { get; set; }
        public DocumentPrimaryKey? OriginReference { get; set; }
        public decimal PaidAmount { get; set; }
        public List<InvoicePaymentDetailsBE> PaymentDetails { get; set; }
        public PaymentTypeBE PaymentType { get; set; }
        public int Points { get; set; }
        public UserBE SalesMan { get; set; }
        public int Series { get; set; }
        public XConfigDocumentsSeriesBE SeriesEntity { get; set; }
        public decimal TotalAmount { get; set; }
        public int Type { get; set; }
        public XConfigDocumentsTypesBE TypeEntity { get; set; }
        public Address UnloadPlace { get; set; }
        public DateTime UnloadPlaceDate { get; set; }

        /// <summary>
        /// Gives the object one custom value "ExtraTableReferences.TABLE.Id" (0 when not set yet)
        /// for each extra table that documents may reference.
        /// </summary>
        public void AppendExtraTableReferences()
        {
            if (GlobalVars.GlobalDictionaryExtraTablesByType == null)
                return;
            foreach (var table in GlobalVars.GlobalDictionaryExtraTablesByType.Values.SelectMany(x => x.Values).Where(x => x.AllowInDocuments))
            {
                var key = "ExtraTableReferences." + table.Name + ".Id";
                if (!this.CustomValues.ContainsKey(key))
                    this[key] = 0;
            }
        }
    }
}
