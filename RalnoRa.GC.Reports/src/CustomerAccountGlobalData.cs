/*
 * Declares the row type for a customer account report, plus a small class holding header values.
 * Each row property carries attributes: a localized caption id and, on some, a column width, an
 * amount or link cell template, a custom sort, or browsing flags. These attributes declare how the
 * column is presented. Several attributes refer to sibling properties through nameof, so renaming
 * a property changes what those attributes point at.
 */
using System;
using RalnoRa.Utils;
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Framework;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports
{
	/// <summary>
	/// The class caption is a translation id, following the same pattern the report classes use for
	/// their names.
	/// </summary>
	[ClassTranslation(32234)]
    public class CustomerAccountGlobalData
    {
		[DisplayNameLocalized(35213)]
		public int Id { get; set; }
		[DisplayNameLocalized(35216), ColumnWidth(80)]
		public DateTime RegisterDate { get; set; }
		[DisplayNameLocalized(35217), ColumnWidth(80)]
		public DateTime ExpirationDate { get; set; }
		/// <summary>
		/// The link template for the document short name is tied to DocAcronym on this class. It
		/// also refers to SerieId and DocNumber by name on the Document entity.
		/// </summary>
		[DisplayNameLocalized(35268), EntityLinkCellTemplate(nameof(DocAcronym), DocTypeField.DocumentType, nameof(RalnoRa.Entities.Document.SerieId), nameof(RalnoRa.Entities.Document.DocNumber))]
		public string DocShortName { get; set; }
		/// <summary>
		/// Marked with BrowsableFlags ExcludeAll, as DocumentId is below, while still carrying a
		/// caption.
		/// </summary>
		[DisplayNameLocalized(35220), BrowsableFlags(BrowsableFlagTypes.ExcludeAll)]
		public int InternalNumber { get; set; }
		[DisplayNameLocalized(32071)]
		public string DocReference { get; set; }
		[DisplayNameLocalized(35221), ColumnWidth(150)]
		public string Description { get; set; }
		[DisplayNameLocalized(35227), AmountCellTemplate]
		public decimal MovementDebt { get; set; }
		[DisplayNameLocalized(35228), AmountCellTemplate]
		public decimal MovementCredit { get; set; }
		[DisplayNameLocalized(35229), AmountCellTemplate]
		public decimal BalanceDebt { get; set; }
		[DisplayNameLocalized(35230), AmountCellTemplate]
		public decimal BalanceCredit { get; set; }
		[DisplayNameLocalized(40760), AmountCellTemplate]
		public decimal EntityBalanceDebt { get; set; }
		[DisplayNameLocalized(40761), AmountCellTemplate]
		public decimal EntityBalanceCredit { get; set; }
		[DisplayNameLocalized(35269), ColumnWidth(50)]
		public string DocAcronym { get; set; }
		[DisplayNameLocalized(35218), ColumnWidth(50), EntityLinkCellTemplate(typeof(XConfigDocumentsSeriesBE), null)]
		public int SerieId { get; set; }
		[DisplayNameLocalized(35219), ColumnWidth(70)]
		public int DocNumber { get; set; }
		[DisplayNameLocalized(35270), AmountCellTemplate]
		public decimal DueValue { get; set; }
		[DisplayNameLocalized(35242)]
		public decimal CurrencyRate { get; set; }
		[DisplayNameLocalized(35271), EntityLinkCellTemplate(typeof(UserBE), null)]
		public int CloseUserId { get; set; }
		/// <summary>
		/// The customer key links to an Entity through CustomerKeyId itself and sorts numerically
		/// even though it is a string. Its sensitive-data template also keys on CustomerKeyId, as
		/// CustomerName's does.
		/// </summary>
		[DisplayNameLocalized(31913), EntityType(typeof(Entity), nameof(CustomerKeyId), true), EntityLinkCellTemplate(typeof(Entity), null), ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.Numeric), SensitiveDataCellTemplate(typeof(Entity), nameof(Entity.KeyId), nameof(CustomerKeyId))]
		public string CustomerKeyId { get; set; }
		[DisplayNameLocalized(31914), ColumnWidth(250), SensitiveDataCellTemplate(typeof(Entity), nameof(Entity.Name), nameof(CustomerKeyId))]
		public string CustomerName { get; set; }
		[DisplayNameLocalized(32233), ColumnWidth(200)]
		public string CustomerTypesHolder { get; set; }
		[DisplayNameLocalized(35222), AmountCellTemplate]
		public decimal Total { get; set; }
		[DisplayNameLocalized(35239)]
		public string Type { get; set; }
		[DisplayNameLocalized(35240), EntityLinkCellTemplate(typeof(DocumentCurrencyBE), null)]
		public int CurrencyId { get; set; }
		[BrowsableFlags(BrowsableFlagTypes.ExcludeAll)]
		public int DocumentId { get; set; }
		[DisplayNameLocalized(35241), EntityLinkCellTemplate(typeof(XConfigDocumentsTypesBE), null)]
		public int DocumentTypeId { get; set; }
		/// <summary>
		/// Holds the full Entity object alongside the flat customer fields. It is flagged
		/// ExcludeSearch rather than ExcludeAll.
		/// </summary>
		[BrowsableFlags(BrowsableFlagTypes.ExcludeSearch)]
		[DisplayNameLocalized(30007)]
		public Entity Entity { get; set; }
	}

	/// <summary>
	/// Groups an initial date, a final date and a balance. Nothing in this file sets or reads these
	/// values.
	/// </summary>
	public class CustomerAccountGlobalReportHeaderParameters
    {
        public Date InitialDate { get; set; }

        public Date FinalDate { get; set; }

        public decimal Balance { get; set; }
    }
}
