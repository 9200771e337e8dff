/*
 * Holds the configuration of one document type and answers questions about it from a few of its
 * values. InvoiceType, the fiscal code such as FT or NC, drives the fiscal checks, while
 * DocumentType and StockFlow are compared with the EDocumentType and StockFlow enums to decide
 * cost-price changes. The methods only read properties, so they reflect whatever was loaded last.
 * A null InvoiceType makes every InvoiceType check return false.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class XConfigDocumentsTypesBE
    {
        public ExtraInfoRequestType BatchesRequest { get; set; }
        /// <summary>
        /// Only purchase documents that bring stock in may update an item's cost price.
        /// </summary>
        public bool CanChangeCostPrice()
        {
            // Both conditions must hold, so a purchase whose StockFlow is any value other than
            // ingoing gives false.
            return this.DocumentType == (int)EDocumentType.Purchase && this.StockFlow == (int)Entities.StockFlow.ingoing;
        }
        public int CashierFlow { get; set; }
        public bool CertificationPT { get; set; }
        public int CheckingAccountFlow { get; set; }
        public int DefaultEntityType { get; set; }
        public string Description { get; set; }
        public int DocumentOrder { get; set; }
        public int DocumentType { get; set; }
        public int EntityType { get; set; }
        public bool ExtraTableRequired { get; set; }
        public bool ForceAskBatches { get; set; }
        public decimal FullInfoLimit { get; set; }
        public bool GlobalDocument { get; set; }
        public string HtmlLayout { get; set; }
        public int Id { get; set; }
        public bool Inactive { get; set; }
        public int Instances { get; set; }
        public string InvoiceType { get; set; }
        /// <summary>
        /// Needs both the CertificationPT flag and a non-empty InvoiceType, so a certified type
        /// whose InvoiceType is null or "" gives false.
        /// </summary>
        public bool IsATCUDDocument()
        {
            return this.CertificationPT && !string.IsNullOrEmpty(this.InvoiceType);
        }
        public bool IsAdvancement { get; set; }
        /// <summary>
        /// Invoices and sales of the SAF-T set; credit and debit notes count only when asked for.
        /// </summary>
        public bool IsFiscalSaleDocument(bool includeRectifying)
        {
            // Codes are compared exactly and case-sensitively, so "ft" or a code with spaces falls
            // to default and gives false. For example, NC gives false when includeRectifying is
            // false and true when it is true.
            switch (this.InvoiceType)
            {
                case "FT":
                case "FS":
                case "FR":
                case "VD":
                    return true;
                case "NC":
                case "ND":
                    return includeRectifying;
                default:
                    return false;
            }
        }
        /// <summary>
        /// These are the two codes that IsFiscalSaleDocument counts only when includeRectifying is
        /// true.
        /// </summary>
        public bool IsRectifyingFiscalDocument()
        {
            return this.InvoiceType == "NC" || this.InvoiceType == "ND";
        }
        /// <summary>
        /// An invoice of the SAF-T set: invoice, simplified invoice or invoice-receipt.
        /// </summary>
        public bool IsInvoice()
        {
            return this.InvoiceType == "FT" || this.InvoiceType == "FS" || this.InvoiceType == "FR";
        }
        /// <summary>
        /// A movement-of-goods document (GR, GT, GA, GC, GD), which carries load and unload places.
        /// </summary>
        public bool HasUnloadPlace()
        {
            // The null check comes first, so Contains never receives null from this property; an
            // empty string still reaches the list lookup.
            return this.InvoiceType != null && DocumentNature.GetMovementOfGoodsNatures().Contains(this.InvoiceType);
        }
        public bool IsTaxIncluded { get; set; }
        public bool IsValued { get; set; }
        public bool KeepPDF { get; set; }
        public string KeyId { get; set; }
        public decimal LimitValue { get; set; }
        public bool MandatoryExtraReference { get; set; }
        public int MoveSetting { get; set; }
        public decimal NifLimit { get; set; }
        public bool PrintSortByItemgroup { get; set; }
        public int PrintSystemType { get; set; }
        public int ReplacementDocumentTypeId { get; set; }
        public string ReportLayout { get; set; }
        public bool SendEmail { get; set; }
        public ExtraInfoRequestType SerialNumbersRequest { get; set; }
        public bool ShowCostChanges { get; set; }
        public int StockBehaviour { get; set; }
        public int StockFlow { get; set; }
        public int VoucherDeductibleAfter { get; set; }
        public int VoucherExpirationDays { get; set; }
    }
}
