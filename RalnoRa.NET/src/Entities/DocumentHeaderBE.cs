/*
 * Holds the stored header of a document: its keys (Guid, type, series, number), codes such as
 * ATCUD, the signature, entity details, currency, discounts, payment data and totals.
 * FromItemTransaction fills it from a transaction and the local terminal setting, leaving fields
 * it does not touch, such as Session, Shift, IdShop and SyncStamp, at their previous values.
 * EntityIsSupplier looks the document type up in the global list of configured document types to
 * tell whether the entity is a supplier.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class DocumentHeaderBE
    {
        public string ATCUD { get; set; }
        public string ATDocCodeId { get; set; }
        public decimal AdvancementAmount { get; set; }
        public string CarrierDescription { get; set; }
        public int CashRegime { get; set; }
        public int CashierFlow { get; set; }
        public string CheckSum { get; set; }
        public int CheckingAccountFlow { get; set; }
        public string ClientVat { get; set; }
        public DateTime CloseDate { get; set; }
        public int CloseUserId { get; set; }
        public bool Closed { get; set; }
        public DateTime CreationDate { get; set; }
        public int CreationUserId { get; set; }
        public int CurrencyId { get; set; }
        public decimal CurrencyRate { get; set; }
        public bool Deleted { get; set; }
        public string Discount { get; set; }
        public decimal DiscountPercent1 { get; set; }
        public decimal DiscountPercent2 { get; set; }
        public decimal DiscountPercent3 { get; set; }
        public decimal DiscountValue { get; set; }
        public string DocReference { get; set; }
        public bool DocumentCopy { get; set; }
        public string DocumentIdentifier { get; set; }
        public string DocumentKeyId { get; set; }
        public string DocumentSeriesId { get; set; }
        public string DocumentTypeDescriptionHolder { get; set; }
        public int DocumentTypeId { get; set; }
        public DateTime DueDate { get; set; }
        public decimal DueValue { get; set; }
        public string EACCode { get; set; }
        public string EmissionReason { get; set; }
        public string EntityAddress { get; set; }
        public int EntityAddressId { get; set; }
        public string EntityCity { get; set; }
        public string EntityCountry { get; set; }
        public string EntityDescription { get; set; }
        /// <summary>
        /// Purchase documents are issued to a supplier.
        /// </summary>
        public bool EntityIsSupplier()
        {
            // The null-conditional lookup means a null global list, or one with no type of this
            // DocumentTypeId, gives false; FirstOrDefault takes the first match when ids repeat.
            var documentType = GlobalVars.GlobalListXConfigDocumentsTypes?.FirstOrDefault(x => x.Id == this.DocumentTypeId);
            // Only a type whose DocumentType equals EDocumentType.Purchase gives true; every other
            // value gives false.
            return documentType != null && documentType.DocumentType == (int)EDocumentType.Purchase;
        }
        public string EntityKeyId { get; set; }
        public string EntityPostalCode { get; set; }
        public string EntityState { get; set; }
        public string EntityVat { get; set; }
        public ExternalDocumentPrimaryKey ExternalDocumentPrimaryKey { get; set; }
        public string ExtraDocReference { get; set; }
        /// <summary>
        /// Copies the document's values into the header row to be stored.
        /// </summary>
        public void FromItemTransaction(ItemTransactionDocument transaction)
        {
            // The keys come from the transaction, so the header's Guid matches the DocumentGuid of
            // lines filled by DocumentBodyBE.FillFromSalesDocumentDetail from the same
            // transaction, and they share type, series and number.
            this.Guid = transaction.Guid;
            this.DocumentTypeId = transaction.Type;
            this.SerieId = transaction.Series;
            this.Number = transaction.Number;
            // Terminal comes from the local IniFile setting, not from the transaction.
            this.Terminal = IniFile.Terminal;
            this.DocumentKeyId = transaction.DocumentKeyId;
            this.DocumentSeriesId = transaction.DocumentSeriesId;
            this.DocumentIdentifier = transaction.DocumentIdentifier;
            this.InvoiceType = transaction.InvoiceType;
            this.ATCUD = transaction.ATCUD;
            this.CreationDate = transaction.CreateDate;
            this.CloseDate = transaction.CreateDate; // a saved document is closed on its date, which the reports read
            this.Deleted = transaction.Deleted;
            // Total takes the transaction's TotalAmount.
            this.Total = transaction.TotalAmount;
            this.PaidAmount = transaction.PaidAmount;
            this.Points = transaction.Points;
            this.HasTaxIncludedPrices = transaction.HasTaxIncludedPrices;
            this.CashierFlow = transaction.CashierFlow;
            this.CheckingAccountFlow = transaction.CheckingAccountFlow;
            this.EmissionReason = transaction.EmissionReason;
            this.CarrierDescription = transaction.CarrierDescription;
            this.LoadPlaceDate = transaction.LoadPlaceDate;
            this.UnloadPlaceDate = transaction.UnloadPlaceDate;
            // the mirror of SalesDocumentProvider.BuildFromOldEntities: totals, checksum, signature, payments
            this.OsDate = transaction.OsDate;
            this.Closed = transaction.Closed;
            this.CloseUserId = transaction.CloseUserId;
            this.Obs = transaction.Observation;
            this.NumberCopies = transaction.NumbersCopies;
            this.CheckSum = transaction.CheckSum;
            this.ClientVat = transaction.ClientVat;
            this.SignatureHashPT = transaction.SignatureHashPT;
            this.SignatureStampPT = transaction.SignatureStampPT;
            this.SignatureVersionPT = transaction.SignatureVersionPT;
            this.StatusReason = transaction.StatusReason;
            this.ATDocCodeId = transaction.ATDocCodeId;
            this.TotalNetAmount = transaction.TotalNetAmount;
            this.TotalTaxAmount = transaction.TotalTaxAmount;
            this.TotalTaxes = transaction.TotalTaxes;
            this.TotalIncome = transaction.TotalIncome;
            this.TotalServiceTax = transaction.TotalServiceTax;
            this.LineDiscountAmount = transaction.LineDiscountAmount;
            // TotalDiscounts sums header and line discounts: a header discount of 2.50 and line
            // discounts of 1.00 give 3.50, while LineDiscountAmount alone keeps 1.00.
            this.TotalDiscounts = transaction.HeaderDiscountAmount + transaction.LineDiscountAmount;
            // The names cross over: HoldingTaxValue keeps the holding-tax percentage and
            // TotalHoldingTaxes the holding-tax amount.
            this.HoldingTaxValue = transaction.HoldingTaxPercentage;
            this.TotalHoldingTaxes = transaction.HoldingTaxAmount;
            this.QeroDiscountAmount = transaction.QeroDiscountAmount;
            this.RoundValue = transaction.RoundValue;
            // Only the three header discount percentages are copied; the struct's TotalPercentage
            // is not stored on the header.
            this.DiscountPercent1 = transaction.HeaderDiscountPercentage.Percentage1;
            this.DiscountPercent2 = transaction.HeaderDiscountPercentage.Percentage2;
            this.DiscountPercent3 = transaction.HeaderDiscountPercentage.Percentage3;
            // When PaymentMode, PaymentType, SalesMan, Currency or Entity is null, the fields they
            // would fill keep their earlier values, which are defaults on a new header.
            if (transaction.PaymentMode != null)
                this.PaymentModeId = transaction.PaymentMode.Id;
            // A null payment list becomes an empty list, so readers of InvoicePaymentDetailsList
            // after this call need no null check; a non-null list is shared with the transaction,
            // not copied.
            this.InvoicePaymentDetailsList = transaction.PaymentDetails ?? new List<InvoicePaymentDetailsBE>();
            if (transaction.PaymentType != null)
                this.PaymentType = transaction.PaymentType.Id;
            if (transaction.SalesMan != null)
                this.CreationUserId = transaction.SalesMan.Id;
            if (transaction.Currency != null)
            {
                this.CurrencyId = transaction.Currency.Id;
                this.CurrencyRate = transaction.Currency.EuroConvertionRate;
            }
            // All entity fields are taken together from the transaction's entity; EntityAddressId
            // is set separately below, even without an entity.
            if (transaction.Entity != null)
            {
                this.EntityKeyId = transaction.Entity.KeyId;
                this.EntityDescription = transaction.Entity.Name;
                this.EntityVat = transaction.Entity.Vat;
                this.EntityAddress = transaction.Entity.Address;
                this.EntityCity = transaction.Entity.City;
                this.EntityPostalCode = transaction.Entity.PostalCode;
                this.EntityState = transaction.Entity.State;
                this.EntityCountry = transaction.Entity.Country;
            }
            this.DueDate = transaction.DueDate;
            this.DueValue = transaction.DueValue;
            this.EntityAddressId = transaction.EntityAddressId;
            this.ExtraDocReference = transaction.ExtraDocReference;
        }
        public Guid Guid { get; set; }
        public bool HasTaxIncludedPrices { get; set; }
        public decimal HoldingTaxValue { get; set; }
        public int Id { get; set; }
        public int IdShop { get; set; }
        public List<InvoicePaymentDetailsBE> InvoicePaymentDetailsList { get; set; }
        public string InvoiceStatus { get; set; }
        public string InvoiceType { get; set; }
        public decimal LineDiscountAmount { get; set; }
        public DateTime LoadPlaceDate { get; set; }
        public string LoadPlaceDescription { get; set; }
        public int NumDocCX { get; set; }
        public int Number { get; set; }
        public int NumberCopies { get; set; }
        public int NumberPersons { get; set; }
        public string Obs { get; set; }
        /// <summary>
        /// FromItemTransaction does not set OriginalCurrency; it keeps whatever value it held
        /// before.
        /// </summary>
        public DocumentCurrencyBE OriginalCurrency { get; set; }
        public DateTime OsDate { get; set; }
        public decimal PaidAmount { get; set; }
        public decimal PaymentDivisionDiscount { get; set; }
        /// <summary>
        /// FromItemTransaction sets only PaymentModeId, not this entity object.
        /// </summary>
        public PaymentModeBE PaymentModeEntity { get; set; }
        public int PaymentModeId { get; set; }
        public int PaymentType { get; set; }
        public decimal Points { get; set; }
        public int PublicRelationsId { get; set; }
        public decimal QeroDiscountAmount { get; set; }
        public List<DocumentsRelationsBE> RelationDocumentsList { get; set; }
        public decimal RoundValue { get; set; }
        public int SaleZoneAreaObjectId { get; set; }
        public int SerieId { get; set; }
        public int Session { get; set; }
        public int Shift { get; set; }
        public string SignatureHashPT { get; set; }
        public string SignatureStampPT { get; set; }
        public int SignatureVersionPT { get; set; }
        public string SourceBilling { get; set; }
        public string StatusReason { get; set; }
        public string SubTotalReference { get; set; }
        public DateTime SyncStamp { get; set; }
        public int TaxRegionId { get; set; }
        public int Terminal { get; set; }
        public decimal Total { get; set; }
        public int TotalCustomers { get; set; }
        public decimal TotalDiscounts { get; set; }
        public decimal TotalHoldingTaxes { get; set; }
        public decimal TotalIncome { get; set; }
        public decimal TotalNetAmount { get; set; }
        public decimal TotalServiceTax { get; set; }
        public decimal TotalTaxAmount { get; set; }
        public decimal TotalTaxes { get; set; }
        public DateTime UnloadPlaceDate { get; set; }
        public string UnloadPlaceDescription { get; set; }
    }
}
