/*
 * Describes one row of a sales-document report as a bag of settable properties with no behaviour
 * of its own. Each property carries a localized display-name id, and most also carry a column
 * width and cell-template attributes that tie a column to another type or to a sibling property by
 * name. Several attributes name properties of this class in strings ("TypeKeyId", "Guid",
 * "EntityKeyId", "CloseUserId", "CreationUserId"), so renaming one of those properties means
 * updating those strings too. Value-type columns keep their defaults until set: decimals 0, bools
 * false, DateTime its minimum value.
 */
using System;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// The class-level attribute carries its own numeric id, separate from the per-property
    /// DisplayNameLocalized ids below.
    /// </summary>
    [ClassTranslation(37321)]
    public class XDFreeIssuedSalesData
    {
        /// <summary>
        /// The link template is keyed by the strings "TypeKeyId" and "Guid", both properties
        /// further down, plus a DocTypeField member. Unlike most columns, it has no ColumnWidth.
        /// </summary>
        [DisplayNameLocalized(35268)]
        [EntityLinkCellTemplate("TypeKeyId", DocTypeField.Code, "Guid")]
        public string DocShotName { get; set; }

        /// <summary>
        /// Series and the other int link columns (PaymentTypeId, SalesZoneId, Terminal,
        /// PaymentModeId) hold only ids, with the linked type given in the attribute. Readable
        /// text, where a row has it, sits in a separate string property such as SalesZoneName or
        /// PaymentTypeDescription.
        /// </summary>
        [DisplayNameLocalized(35003)]
        [ColumnWidth(50)]
        [EntityLinkCellTemplate(typeof(XConfigDocumentsSeriesBE))]
        public int Series { get; set; }

        [DisplayNameLocalized(35000)]
        [ColumnWidth(50)]
        public string TypeKeyId { get; set; }

        [DisplayNameLocalized(35002)]
        [ColumnWidth(50)]
        public int Number { get; set; }

        /// <summary>
        /// CloseDate and the other DateTime columns are non-nullable, so a row that is never given
        /// a date carries DateTime.MinValue rather than an empty value.
        /// </summary>
        [DisplayNameLocalized(35012)]
        [ColumnWidth(80)]
        public DateTime CloseDate { get; set; }

        /// <summary>
        /// The sensitive-data template names the Entity member "Name" and the sibling property
        /// "EntityKeyId". The address, state, postal code, city and VAT columns below follow the
        /// same pattern with their own member names, and all of them share EntityKeyId.
        /// </summary>
        [DisplayNameLocalized(35017)]
        [ColumnWidth(150)]
        [SensitiveDataCellTemplate(typeof(Entity), "Name", "EntityKeyId")]
        public string EntityDescription { get; set; }

        /// <summary>
        /// The entity columns point to this key. It also names itself in both EntityType and
        /// SensitiveDataCellTemplate, and it asks for custom sorting in FirstField mode.
        /// </summary>
        [EntityType(typeof(Entity), "EntityKeyId", true)]
        [EntityLinkCellTemplate(typeof(Entity), null)]
        [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.FirstField)]
        [DisplayNameLocalized(35016)]
        [ColumnWidth(70)]
        [SensitiveDataCellTemplate(typeof(Entity), "KeyId", "EntityKeyId")]
        public string EntityKeyId { get; set; }

        [DisplayNameLocalized(35015)]
        [ColumnWidth(80)]
        public DateTime DueDate { get; set; }

        /// <summary>
        /// Total and the Total* amounts after it are separate decimals. Nothing here derives one
        /// from another, so each holds whatever value it is given.
        /// </summary>
        [DisplayNameLocalized(35027)]
        [ColumnWidth(80)]
        [AmountCellTemplate]
        public decimal Total { get; set; }

        [DisplayNameLocalized(35244)]
        [ColumnWidth(80)]
        [AmountCellTemplate]
        public decimal TotalGrossAmount { get; set; }

        [DisplayNameLocalized(35024)]
        [ColumnWidth(80)]
        [AmountCellTemplate]
        public decimal TotalNetAmount { get; set; }

        [DisplayNameLocalized(35025)]
        [ColumnWidth(80)]
        [AmountCellTemplate]
        public decimal TotalTaxAmount { get; set; }

        [DisplayNameLocalized(35026)]
        [ColumnWidth(80)]
        [AmountCellTemplate]
        public decimal TotalDiscounts { get; set; }

        [DisplayNameLocalized(35039)]
        [ColumnWidth(80)]
        [AmountCellTemplate]
        public decimal PaidAmount { get; set; }

        [DisplayNameLocalized(35038)]
        [ColumnWidth(80)]
        [AmountCellTemplate]
        public decimal DueValue { get; set; }

        /// <summary>
        /// Deleted and HasTaxIncludedPrices are plain bools, so a row that never sets them reads
        /// false.
        /// </summary>
        [DisplayNameLocalized(35043)]
        [ColumnWidth(50)]
        public bool Deleted { get; set; }

        [DisplayNameLocalized(35252)]
        [ColumnWidth(50)]
        public bool HasTaxIncludedPrices { get; set; }

        [DisplayNameLocalized(35023)]
        [ColumnWidth(80)]
        [AmountCellTemplate]
        public decimal DiscountValue { get; set; }

        /// <summary>
        /// The three discount percentages use the percentage template, while DiscountValue and
        /// LineDiscountAmount use the amount template. DiscountPercent3 gets width 80, where the
        /// other two get 60.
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
        [AmountCellTemplate]
        public decimal LineDiscountAmount { get; set; }

        [DisplayNameLocalized(35249)]
        [ColumnWidth(60)]
        [AmountCellTemplate]
        public decimal RoundValue { get; set; }

        [DisplayNameLocalized(35037)]
        [ColumnWidth(80)]
        [AmountCellTemplate]
        public decimal TotalHoldingTaxes { get; set; }

        /// <summary>
        /// HoldingTaxValue is shown with the percentage template, unlike TotalHoldingTaxes above,
        /// which uses the amount template.
        /// </summary>
        [DisplayNameLocalized(35036)]
        [ColumnWidth(80)]
        [PercentageCellTemplate]
        public decimal HoldingTaxValue { get; set; }

        [DisplayNameLocalized(35018)]
        [ColumnWidth(200)]
        [SensitiveDataCellTemplate(typeof(Entity), "Address", "EntityKeyId")]
        public string EntityAddress { get; set; }

        [DisplayNameLocalized(35021)]
        [ColumnWidth(150)]
        [SensitiveDataCellTemplate(typeof(Entity), "State", "EntityKeyId")]
        public string EntityState { get; set; }

        [DisplayNameLocalized(35019)]
        [ColumnWidth(80)]
        [SensitiveDataCellTemplate(typeof(Entity), "PostalCode", "EntityKeyId")]
        public string EntityPostalCode { get; set; }

        [DisplayNameLocalized(35020)]
        [ColumnWidth(150)]
        [SensitiveDataCellTemplate(typeof(Entity), "City", "EntityKeyId")]
        public string EntityCity { get; set; }

        [DisplayNameLocalized(35022)]
        [SensitiveDataCellTemplate(typeof(Entity), "Vat", "EntityKeyId")]
        public string EntityVat { get; set; }

        /// <summary>
        /// CloseUserId and CloseUserName form a pair: both sensitive-data templates key on
        /// "CloseUserId", one reading the UserBE member "Id" and the other "Name".
        /// </summary>
        [DisplayNameLocalized(35251)]
        [ColumnWidth(60)]
        [EntityLinkCellTemplate(typeof(UserBE))]
        [EntityType(typeof(UserBE), "CloseUserId", true)]
        [SensitiveDataCellTemplate(typeof(UserBE), "Id", "CloseUserId")]
        public int CloseUserId { get; set; }

        [DisplayNameLocalized(35250)]
        [ColumnWidth(150)]
        [SensitiveDataCellTemplate(typeof(UserBE), "Name", "CloseUserId")]
        public string CloseUserName { get; set; }

        [DisplayNameLocalized(35028)]
        [ColumnWidth(60)]
        [EntityLinkCellTemplate(typeof(PaymentTypeBE))]
        public int PaymentTypeId { get; set; }

        [DisplayNameLocalized(35323)]
        [ColumnWidth(100)]
        [EntityLinkCellTemplate(typeof(SalesZone))]
        public int SalesZoneId { get; set; }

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

        [DisplayNameLocalized(35031)]
        [ColumnWidth(80)]
        public DateTime LoadPlaceDate { get; set; }

        [DisplayNameLocalized(35033)]
        [ColumnWidth(80)]
        public DateTime UnloadPlaceDate { get; set; }

        [DisplayNameLocalized(35034)]
        [ColumnWidth(200)]
        public string UnloadPlaceDescription { get; set; }

        [DisplayNameLocalized(35029)]
        [ColumnWidth(500)]
        public string Observations { get; set; }

        [DisplayNameLocalized(35004)]
        [ColumnWidth(60)]
        [EntityLinkCellTemplate(typeof(TerminalBE), null)]
        public int Terminal { get; set; }

        [DisplayNameLocalized(35005)]
        [ColumnWidth(60)]
        public int Shift { get; set; }

        [DisplayNameLocalized(35006)]
        [ColumnWidth(60)]
        public int Session { get; set; }

        [DisplayNameLocalized(35008)]
        [ColumnWidth(80)]
        public DateTime OsDate { get; set; }

        [DisplayNameLocalized(35001)]
        public string TypeDescription { get; set; }

        [DisplayNameLocalized(35009)]
        [ColumnWidth(80)]
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// This follows the same Id/Name pairing as the close user, keyed on "CreationUserId".
        /// Unlike CloseUserId, this id has no EntityType attribute.
        /// </summary>
        [DisplayNameLocalized(35010)]
        [ColumnWidth(60)]
        [EntityLinkCellTemplate(typeof(UserBE), null)]
        [SensitiveDataCellTemplate(typeof(UserBE), "Id", "CreationUserId")]
        public int CreationUserId { get; set; }

        [DisplayNameLocalized(35011)]
        [ColumnWidth(200)]
        [SensitiveDataCellTemplate(typeof(UserBE), "Name", "CreationUserId")]
        public string CreationUserName { get; set; }

        [DisplayNameLocalized(35030)]
        [ColumnWidth(60)]
        public int ShopId { get; set; }

        [DisplayNameLocalized(35040)]
        [ColumnWidth(60)]
        [EntityLinkCellTemplate(typeof(PaymentModeBE), null)]
        public int PaymentModeId { get; set; }

        [DisplayNameLocalized(35041)]
        [ColumnWidth(60)]
        public int NumberCopies { get; set; }

        /// <summary>
        /// CurrencyId is the only column with CurrencyNameCellTemplate. Like several columns near
        /// the end, it sets no ColumnWidth.
        /// </summary>
        [DisplayNameLocalized(35042)]
        [CurrencyNameCellTemplate]
        public int CurrencyId { get; set; }

        [DisplayNameLocalized(35254)]
        public string ATDocCodeID { get; set; }

        [DisplayNameLocalized(35344)]
        public string ExtraDocReference { get; set; }

        /// <summary>
        /// Guid is the only property with BrowsableFlags, set to the Debug flag. It is also one of
        /// the names the DocShotName link template refers to.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.Debug)]
        public System.Guid Guid { get; set; }
    }
}
