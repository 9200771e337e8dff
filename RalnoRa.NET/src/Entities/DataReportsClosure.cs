/*
 * Groups the row types used for closure reporting: payments per terminal and currency, sales per
 * user, item group and item, cancellations, document counters and discounts. All are auto-property
 * carriers. ItemCanceled extends ItemSales, which extends ItemGroupSales, so a cancelled item row
 * also carries group, quantity, total and item fields. CheckingAccountDocument and
 * DocumentCanceled both extend ClosureDocument and share its type key, series and total.
 */
using System;

namespace RalnoRa.Entities
{
    public class Payments
    {
        public int TerminalId { get; set; }
        public string TerminalDesription { get; set; }
        public int PaymentTypeId { get; set; }
        public string PaymentDescription { get; set; }
        public int CurrencyId { get; set; }
        public decimal CurrencyRate { get; set; }
        public string CurrencyDescription { get; set; }
        public decimal SubTotal { get; set; }
        public decimal Total { get; set; }
    }

    public class UserSales
    {
        public int UserId { get; set; }
        public string UserName { get; set; }
        public decimal TotalServiceTax { get; set; }
        public decimal SubTotal { get; set; }
        public decimal Total { get; set; }
    }

    public class ItemGroupSales
    {
        public int GroupId { get; set; }
        public string GroupDescription { get; set; }
        public decimal Quantity { get; set; }
        public decimal Total { get; set; }
    }

    /// <summary>
    /// Inherits GroupId, GroupDescription, Quantity and Total, so one item row also says which
    /// group it belongs to.
    /// </summary>
    public class ItemSales : ItemGroupSales
    {
        public string ItemKeyId { get; set; }
        public int ItemType { get; set; }
        public string ItemDescription { get; set; }
    }

    /// <summary>
    /// Adds who cancelled the item and when on top of every ItemSales and ItemGroupSales field.
    /// </summary>
    public class ItemCanceled : ItemSales
    {
        public int UserId { get; set; }
        public string UserName { get; set; }
        public DateTime CanceledDate { get; set; }
    }

    public class DocumentCountersSales
    {
        public string DocumentTypeKeyId { get; set; }
        public string SeriesDescription { get; set; }
        public string DocumentTypeDescription { get; set; }
        /// <summary>
        /// MinNumber and MaxNumber give the lowest and highest document numbers counted for the
        /// type and series.
        /// </summary>
        public int MinNumber { get; set; }
        public int MaxNumber { get; set; }
    }

    public class ClosureDocument
    {
        public string DocumentTypeKeyId { get; set; }
        public string SeriesDescription { get; set; }
        public int SeriesId { get; set; }
        public string DocumentTypeDescription { get; set; }
        public decimal Total { get; set; }
    }

    /// <summary>
    /// Carries its own CurrencyId and CurrencyRate, separate from the base Total, plus an
    /// InternalNumber alongside Number.
    /// </summary>
    public class CheckingAccountDocument : ClosureDocument
    {
        public string CustomerKeyId { get; set; }
        public string CustomerName { get; set; }
        public DateTime RegisterDate { get; set; }
        public DateTime ExpirationDate { get; set; }
        public int InternalNumber { get; set; }
        public string Type { get; set; }
        public int CurrencyId { get; set; }
        public decimal CurrencyRate { get; set; }
        public int Number { get; set; }
    }

    public class DocumentCanceled : ClosureDocument
    {
        /// <summary>
        /// Built on each read from three parts: DocumentTypeKeyId "FT", SeriesId 2 and Number 15
        /// give "FT 2/15"; a null key adds nothing, giving " 2/15".
        /// </summary>
        public string DocumentIdentifier
        {
            get
            {
                return DocumentTypeKeyId + " " + SeriesId + "/" + Number;
            }
        }

        public int Number { get; set; }
        public DateTime CloseDate { get; set; }
        public int UserId { get; set; }
        public string UserName { get; set; }
    }

    /// <summary>
    /// Keeps OriginalTotal, DiscountAmount and Total as separate values; none of them is computed
    /// from the others here.
    /// </summary>
    public class ItemsDiscounts
    {
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string ItemKeyId { get; set; }
        public string ItemDescription { get; set; }
        public decimal OriginalTotal { get; set; }
        public decimal DiscountAmount { get; set; }
        public decimal Total { get; set; }
    }
}
