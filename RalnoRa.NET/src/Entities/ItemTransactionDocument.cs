/*
 * A stock or sales document held in memory: its header (type, series, entity, dates, load and
 * unload places), lines, payments, discounts and totals, fiscal signature values, and the stock
 * snapshot taken when it was read. AppendExtraTableReferences fills the custom values it inherits
 * through Document with one reference id per extra table that documents may use, based on the
 * global extra-table dictionary.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class ItemTransactionDocument : Document
    {
        public string ATCUD { get; set; }

        public string CarrierDescription { get; set; }
        public int CheckingAccountFlow { get; set; }
        public DateTime CreateDate { get; set; }
        public DocumentCurrencyBE Currency { get; set; }
        public bool Deleted { get; set; }
        /// <summary>
        /// An ObservableCollection, so anything bound to it is told when lines are added or
        /// removed.
        /// </summary>
        public ObservableCollection<SalesDocumentDetail> Details { get; set; }
        public string DocumentIdentifier { get; set; }
        public string DocumentKeyId { get; set; }
        public List<DocumentReferenceBE> DocumentReferences { get; set; }
        public string DocumentSeriesId { get; set; }
        public string EmissionReason { get; set; }
        public Entity Entity { get; set; }
        /// <summary>
        /// Null when no Entity is set, rather than throwing.
        /// </summary>
        public string EntityId { get { return Entity != null ? Entity.KeyId : null; } }
        public bool HasIssuedVoucher { get; set; }
        public bool HasTaxIncludedPrices { get; set; }
        public string InvoiceType { get; set; }
        public bool IsNew { get; set; }
        public bool IsSuspended { get; set; }
        public Voucher IssuedVoucher { get; set; }
        public DateTime LastChange { get; set; }
        public Address LoadPlace { get; set; }
        public DateTime LoadPlaceDate { get; set; }
        /// <summary>
        /// The document this one came from; a field, so that its Type, Series and Number are set in
        /// place. Zeros mean no origin.
        /// </summary>
        public DocumentPrimaryKey OriginReference;
        public decimal PaidAmount { get; set; }
        public List<InvoicePaymentDetailsBE> PaymentDetails { get; set; }
        public PaymentTypeBE PaymentType { get; set; }
        public decimal Points { get; set; }
        public UserBE SalesMan { get; set; }
        public XConfigDocumentsSeriesBE SeriesEntity { get; set; }
        public decimal TotalAmount { get; set; }
        public XConfigDocumentsTypesBE TypeEntity { get; set; }
        public Address UnloadPlace { get; set; }
        public DateTime UnloadPlaceDate { get; set; }

        /// <summary>
        /// Gives the object one custom value "ExtraTableReferences.TABLE.Id" (0 when not set yet)
        /// for each extra table that documents may reference.
        /// </summary>
        public void AppendExtraTableReferences()
        {
            // With no global extra-table dictionary loaded nothing is added and no error is
            // raised; a later call, once it is loaded, adds the keys.
            if (GlobalVars.GlobalDictionaryExtraTablesByType == null)
                return;
            // Flattens the tables, grouped by type in the global dictionary, into one sequence and
            // keeps only those with AllowInDocuments.
            foreach (var table in GlobalVars.GlobalDictionaryExtraTablesByType.Values.SelectMany(x => x.Values).Where(x => x.AllowInDocuments))
            {
                // Example: a table named Region gives "ExtraTableReferences.Region.Id". Two tables
                // with the same name under different types give the same key, so only one entry is
                // added.
                var key = "ExtraTableReferences." + table.Name + ".Id";
                // Keys already present keep their value, so calling this again never resets an id
                // already chosen; only missing keys get 0.
                if (!this.CustomValues.ContainsKey(key))
                    this[key] = 0;
            }
        }

        public Account Account { get; set; }
        public Address Address { get; set; }
        public PaymentModeBE PaymentMode { get; set; }
        public SalesDocumentExtraInfo ExtraInfo { get; set; }
        public XConfigRegionBE TaxRegion { get; set; }
        public DateTime DueDate { get; set; }
        public decimal DueValue { get; set; }
        public int EntityAddressId { get; set; }
        public string ExtraDocReference { get; set; }
        public ExternalDocumentPrimaryKey ExternalDocumentPrimaryKey { get; set; }
        public string Observation { get; set; }
        public string StatusReason { get; set; }
        public string ATDocCodeId { get; set; }
        public int SalesManId { get; set; }
        public int CloseUserId { get; set; }
        public int CashierFlow { get; set; }
        public int CashierAccountSessionId { get; set; }
        public int Table { get; set; }
        public int NumbersCopies { get; set; }
        public bool Closed { get; set; }
        public DateTime OsDate { get; set; }
        public string CheckSum { get; set; }
        public string ClientVat { get; set; }
        public string SignatureHashPT { get; set; }
        public string SignatureStampPT { get; set; }
        public int SignatureVersionPT { get; set; }
        public decimal HeaderDiscountAmount { get; set; }
        public DiscountPercentage HeaderDiscountPercentage { get; set; }
        public decimal LineDiscountAmount { get; set; }
        public decimal HoldingTaxPercentage { get; set; }
        public decimal HoldingTaxAmount { get; set; }
        public decimal TotalIncome { get; set; }
        public decimal TotalNetAmount { get; set; }
        public decimal TotalTaxAmount { get; set; }
        public decimal TotalTaxes { get; set; }
        public decimal TotalServiceTax { get; set; }
        public decimal RoundValue { get; set; }
        public decimal QeroDiscountAmount { get; set; }
        public decimal AdvancementNetAmount { get; set; }
        public decimal AdvancementTaxIncludedAmount { get; set; }
        public decimal ShipmentCosts { get; set; }
        public decimal ShipmentNetCosts { get; set; }
        public decimal ValuesAdditions { get; set; }
        public decimal ValueDeductions { get; set; }
        public decimal GrossTotalNetAmount { get; set; }
        public decimal GrossTotalAmount { get; set; }
        public List<TaxValue> Taxes { get; set; }

        /// <summary>
        /// Quantity of each item line (by item stock key) when the document was read, so that a
        /// change can be told from the stock already moved.
        /// </summary>
        public Dictionary<string, decimal> OriginalStock { get; set; }
    }
}
