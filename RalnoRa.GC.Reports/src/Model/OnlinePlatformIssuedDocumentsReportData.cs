/*
 * Holds one row of a report on issued documents: the document's series and number, dates, totals
 * and discounts, customer, users, transport and terminal data. It has no logic of its own, only
 * auto-properties and the attributes read elsewhere. Several attributes name another property of
 * this class by string, so those properties must be filled in and kept in step with the properties
 * that point at them. Value-type properties left unset keep their defaults (0, false,
 * DateTime.MinValue), and string properties stay null.
 */
using System;
using System.ComponentModel;
using System.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// No constructor is declared, so EntityData and every string property are null until a caller
    /// assigns them.
    /// </summary>
    public class OnlinePlatformIssuedDocumentsReportData : ExtendableObject
    {
        [DisplayNameLocalized(43236)]
        public string Platform { get; set; }

        /// <summary>
        /// Browsable(false) from System.ComponentModel hides this property from consumers that
        /// honour that attribute. The value still travels with the row. It is separate from the
        /// DocumentType property further down.
        /// </summary>
        [Browsable(false)]
        public Int32 DocumentTypeId { get; set; }


        /// <summary>
        /// The template names "TypeKeyId" and "Guid" as strings, and both match properties of this
        /// class. The compiler does not check these strings, so renaming either property breaks the
        /// link without a build error.
        /// </summary>
        [DisplayNameLocalized(35268)]
        [EntityLinkCellTemplate("TypeKeyId", DocTypeField.Guid, "Guid")]
        public string DocShotName { get; set; }

        /// <summary>
        /// Series is an Int32 but is linked to the XConfigDocumentsSeriesBE type, so the value has
        /// to be an id of that type rather than a display text.
        /// </summary>
        [DisplayNameLocalized(35003)]
        [ColumnWidth(50)]
        [EntityLinkCellTemplateAttribute(typeof(XConfigDocumentsSeriesBE))]
        public Int32 Series { get; set; }
        [DisplayNameLocalized(35000)]
        [ColumnWidth(50)]
        public string TypeKeyId { get; set; }
        [DisplayNameLocalized(35002)]
        [ColumnWidth(50)]
        public Int32 Number { get; set; }
        [DisplayNameLocalized(35012)]
        [ColumnWidth(80)]
        public System.DateTime CloseDate { get; set; }
        /// <summary>
        /// The template names "Name" and "EntityKeyId", and the second matches the property below.
        /// The description column therefore depends on EntityKeyId being set on the same row.
        /// </summary>
        [DisplayNameLocalized(35017)]
        [ColumnWidth(150)]
        [SensitiveDataCellTemplate(typeof(Entity), "Name", "EntityKeyId")]
        public string EntityDescription { get; set; }
        /// <summary>
        /// The key is held as a string. The custom sort attribute is given
        /// ColumnCustomSort.ColumnCustomSortMode.String.
        /// </summary>
        [DisplayNameLocalized(35016)]
        [ColumnWidth(70)]
        [EntityLinkCellTemplate(typeof(Entity))]
        [EntityType(typeof(Entity), "EntityKeyId", true)]
        [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.String)]
        public string EntityKeyId { get; set; }
        /// <summary>
        /// Unlike the scalar columns, this holds a whole Entity object and is flagged Internal.
        /// </summary>
        [DisplayNameLocalized(32019)]
        [BrowsableFlags(BrowsableFlagTypes.Internal)]
        public Entity EntityData { get; set; }
        [DisplayNameLocalized(35015)]
        [ColumnWidth(80)]
        public System.DateTime DueDate { get; set; }
        /// <summary>
        /// Each amount column from here on passes "CurrencyId" to its template, so every amount in
        /// a row is tied to that row's single CurrencyId value.
        /// </summary>
        [DisplayNameLocalized(35027)]
        [ColumnWidth(80)]
        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        public decimal Total { get; set; }
        [DisplayNameLocalized(35244)]
        [ColumnWidth(80)]
        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        public decimal TotalGrossAmount { get; set; }
        [DisplayNameLocalized(35024)]
        [ColumnWidth(80)]
        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        public decimal TotalNetAmount { get; set; }
        [DisplayNameLocalized(35025)]
        [ColumnWidth(80)]
        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        public decimal TotalTaxAmount { get; set; }
        [DisplayNameLocalized(35026)]
        [ColumnWidth(80)]
        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        public decimal TotalDiscounts { get; set; }
        [DisplayNameLocalized(35039)]
        [ColumnWidth(80)]
        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        public decimal PaidAmount { get; set; }
        [DisplayNameLocalized(35038)]
        [ColumnWidth(80)]
        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        public decimal DueValue { get; set; }
        [DisplayNameLocalized(35043)]
        [ColumnWidth(50)]
        public bool Deleted { get; set; }
        [DisplayNameLocalized(35252)]
        [ColumnWidth(50)]
        public bool HasTaxIncludedPrices { get; set; }

        [DisplayNameLocalized(35023)]
        [ColumnWidth(80)]
        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        public decimal DiscountValue { get; set; }
        /// <summary>
        /// The three discount percentages use PercentageCellTemplate rather than the currency
        /// template, so they are not tied to CurrencyId.
        /// </summary>
        [DisplayNameLocalized(35245)]
        [ColumnWidth(60)]
        [PercentageCellTemplate]
        public decimal DiscountPercent1 { get; set; }
        [DisplayNameLocalized(35246)]
        [ColumnWidth(60)]
        [PercentageCellTemplate]
        public decimal DiscountPercent2 { get; set; }
        [DisplayNameLocalized(35247)]
        [ColumnWidth(80)]
        [PercentageCellTemplate]
        public decimal DiscountPercent3 { get; set; }
        [DisplayNameLocalized(35248)]
        [ColumnWidth(80)]
        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        public decimal LineDiscountAmount { get; set; }
        [DisplayNameLocalized(35249)]
        [ColumnWidth(60)]
        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        public decimal RoundValue { get; set; }
        [DisplayNameLocalized(35037)]
        [ColumnWidth(80)]
        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        public decimal TotalHoldingTaxes { get; set; }
        /// <summary>
        /// Despite its name, this uses PercentageCellTemplate like the discount percentages, not
        /// the currency template that TotalHoldingTaxes uses.
        /// </summary>
        [DisplayNameLocalized(35036)]
        [ColumnWidth(80)]
        [PercentageCellTemplate]
        public decimal HoldingTaxValue { get; set; }
        [DisplayNameLocalized(35018)]
        [ColumnWidth(200)]
        public string EntityAddress { get; set; }
        [DisplayNameLocalized(35021)]
        [ColumnWidth(150)]
        public string EntityState { get; set; }
        [DisplayNameLocalized(35019)]
        [ColumnWidth(80)]
        public string EntityPostalCode { get; set; }
        [DisplayNameLocalized(35020)]
        [ColumnWidth(150)]
        public string EntityCity { get; set; }
        [DisplayNameLocalized(35022)]
        public string EntityVat { get; set; }
        /// <summary>
        /// CloseUserId carries three attributes that refer to UserBE, and two of them name
        /// "CloseUserId" itself. CloseUserName below points back to this property by the same
        /// string.
        /// </summary>
        [DisplayNameLocalized(35010)]
        [ColumnWidth(60)]
        [SensitiveDataCellTemplate(typeof(UserBE), "Id", "CloseUserId")]
        [EntityLinkCellTemplateAttribute(typeof(UserBE))]
        [EntityType(typeof(UserBE), "CloseUserId", true)]
        public Int32 CloseUserId { get; set; }

        /// <summary>
        /// The template takes "Name" from UserBE through the string "CloseUserId", so this column
        /// relies on CloseUserId being filled.
        /// </summary>
        [DisplayNameLocalized(35011)]
        [ColumnWidth(150)]
        [SensitiveDataCellTemplate(typeof(UserBE), "Name", "CloseUserId")]
        public string CloseUserName { get; set; }
        [DisplayNameLocalized(35028)]
        [ColumnWidth(60)]
        [EntityLinkCellTemplateAttribute(typeof(PaymentTypeBE))]
        public Int32 PaymentTypeId { get; set; }

        [DisplayNameLocalized(35323)]
        [ColumnWidth(100)]
        [EntityLinkCellTemplateAttribute(typeof(SalesZone))]
        public Int32 SalesZoneId { get; set; }
        [DisplayNameLocalized(35324)]
        [ColumnWidth(250)]
        public string SalesZoneName { get; set; }

        [DisplayNameLocalized(35253)]
        [ColumnWidth(150)]
        public string PaymentTypeDescription { get; set; }
        [DisplayNameLocalized(35035)]
        public string CarrierDescription { get; set; }
        [DisplayNameLocalized(35032)]
        [ColumnWidth(200)]
        public string LoadPlaceDescription { get; set; }
        /// <summary>
        /// LoadPlaceDate, UnloadPlaceDate and OsDate use DateCellTemplate(true, false). CloseDate,
        /// DueDate and CreateDate have no date template.
        /// </summary>
        [DisplayNameLocalized(35031)]
        [ColumnWidth(80)]
        [DateCellTemplate(true, false)]
        public System.DateTime LoadPlaceDate { get; set; }
        [DisplayNameLocalized(35033)]
        [ColumnWidth(80)]
        [DateCellTemplate(true, false)]
        public System.DateTime UnloadPlaceDate { get; set; }
        [DisplayNameLocalized(35034)]
        [ColumnWidth(200)]
        public string UnloadPlaceDescription { get; set; }
        [DisplayNameLocalized(35029)]
        [ColumnWidth(500)]
        public string Observations { get; set; }
        [DisplayNameLocalized(35004)]
        [ColumnWidth(60)]
        [EntityLinkCellTemplateAttribute(typeof(TerminalBE))]
        public Int32 Terminal { get; set; }
        [DisplayNameLocalized(35005)]
        [ColumnWidth(60)]
        public Int32 Shift { get; set; }
        [DisplayNameLocalized(35006)]
        [ColumnWidth(60)]
        public Int32 Session { get; set; }
        [DisplayNameLocalized(35008)]
        [ColumnWidth(80)]
        [DateCellTemplate(true, false)]
        public System.DateTime OsDate { get; set; }
        [DisplayNameLocalized(35001)]
        public string TypeDescription { get; set; }
        
        [DisplayNameLocalized(35009)]
        [ColumnWidth(80)]
        public System.DateTime CreateDate { get; set; }
        /// <summary>
        /// Like CloseUserId, this has the sensitive-data and link templates, but unlike CloseUserId
        /// it has no EntityType attribute.
        /// </summary>
        [DisplayNameLocalized(35251)]
        [ColumnWidth(60)]
        [SensitiveDataCellTemplate(typeof(UserBE), "Id", "CreationUserId")]
        [EntityLinkCellTemplateAttribute(typeof(UserBE))]
        public Int32 CreationUserId { get; set; }

        /// <summary>
        /// The template refers to "CreationUserId" by string, so renaming that property requires
        /// changing this one too.
        /// </summary>
        [DisplayNameLocalized(35250)]
        [ColumnWidth(200)]
        [SensitiveDataCellTemplate(typeof(UserBE), "Name", "CreationUserId")]
        public string CreationUserName { get; set; }
        [DisplayNameLocalized(35030)]
        [ColumnWidth(60)]
        public Int32 ShopId { get; set; }
        [DisplayNameLocalized(35040)]
        [ColumnWidth(60)]
        [EntityLinkCellTemplateAttribute(typeof(PaymentModeBE))]
        public Int32 PaymentModeId { get; set; }
        [DisplayNameLocalized(35041)]
        [ColumnWidth(60)]
        public Int32 NumberCopies { get; set; }
        /// <summary>
        /// Every AmountWithCurrencyFieldCellTemplate in the class names this property by the string
        /// "CurrencyId". Renaming it means updating each of those strings.
        /// </summary>
        [DisplayNameLocalized(35042)]
        [CurrencyNameCellTemplate]
        public Int32 CurrencyId { get; set; }

        [DisplayNameLocalized(35254)]
        public string ATDocCodeID { get; set; }

        [DisplayNameLocalized(35344)]
        public string ExtraDocReference { get; set; }

        /// <summary>
        /// Although Browsable(false) hides it, the DocShotName template refers to "Guid" by name,
        /// so this value still has to be filled in.
        /// </summary>
        [Browsable(false)]
        public String Guid { get; set; }

        #region Entidades Internas, campos invisiveis

        /// <summary>
        /// CashierFlow and DocumentType carry only the Csv flag and no localized caption.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.Csv)]
        public Int32 CashierFlow { get; set; }
        [BrowsableFlags(BrowsableFlagTypes.Csv)]
        public Int32 DocumentType { get; set; }
        /// <summary>
        /// EmissionReason and ExtraDataStatus are flagged Internal yet have localized captions,
        /// unlike the two Csv-only properties above.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.Internal)]
        [DisplayNameLocalized(14069)]
        public string EmissionReason { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.Internal)]
        [DisplayNameLocalized(37353)]
        public string ExtraDataStatus { get; set; }
        #endregion
    }
}
