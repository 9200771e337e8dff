/*
 * Defines the row type of a receipts detail report as a plain property bag with no logic.
 * Attributes set each property's localized header by numeric id, its column width and cell
 * template, and mark some with the AddForPreview browsable flag. Properties fall into groups for
 * the source document, the entity, the receipt body (RB_ prefix) and the document header. Several
 * attributes refer to sibling properties by string name: link templates name DocumentTypeId,
 * SerieId and Number (or their RB_ forms), and sensitive-data templates name EntityKeyId as the
 * key for the entity field they show.
 */
using System;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports
{
    /// <summary>
    /// Only auto-properties with attributes; every value is assigned from outside this class.
    /// </summary>
    [ClassTranslation(32211)]
    public class DetailReceiptsReportData
    {
        #region Public Properties

        /// <summary>
        /// The link template names DocumentTypeId, SerieId and Number by string, so renaming any of
        /// those properties must be matched here.
        /// </summary>
        [DisplayNameLocalized(35268)]
        [EntityLinkCellTemplate("DocumentTypeId", DocTypeField.Description, "SerieId", "Number")]
        public String DocShotName { get; set; }

        [DisplayNameLocalized(35047)]
        [ColumnWidth(70)]
        public String SerieHolder { get; set; }

        [DisplayNameLocalized(35044)]
        [ColumnWidth(70)]
        public String DocTypeHolder { get; set; }

        [DisplayNameLocalized(35002)]
        [ColumnWidth(60)]
        public Int32 Number { get; set; }

        [DisplayNameLocalized(35012)]
        [ColumnWidth(80)]
        public DateTime CreationDate { get; set; }

        // ENTITIES
        [EntityLinkCellTemplate(typeof(Entity),null)]
        [EntityType(typeof(Entity), "EntityKeyId", true)]
        [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.EntityCode)]
        [DisplayNameLocalized(35016)]
        [ColumnWidth(70)]
        [SensitiveDataCellTemplate(typeof(Entity), "KeyId", "EntityKeyId")]
        public String EntityKeyId { get; set; }

        /// <summary>
        /// This and the following entity fields pass EntityKeyId to their sensitive-data template
        /// as the property holding the entity key, together with the Entity field to show. They
        /// depend on EntityKeyId and on that string matching the property name.
        /// </summary>
        [DisplayNameLocalized(31911)]
        [ColumnWidth(80)]
        [SensitiveDataCellTemplate(typeof(Entity), "TypeHolder", "EntityKeyId")]
        public String EntityTypeHolder { get; set; }

        [DisplayNameLocalized(35017)]
        [ColumnWidth(150)]
        [SensitiveDataCellTemplate(typeof(Entity), "Name", "EntityKeyId")]
        public String EntityDescription { get; set; }

        // RECEIPTS BODY
        [DisplayNameLocalized(32225)]
        [EntityLinkCellTemplate("RB_DocumentTypeId", DocTypeField.Description, "RB_SerieId", "RB_Number")]
        public String RBDocShotName { get; set; }

        [DisplayNameLocalized(35111)]
        [ColumnWidth(150)]
        public String RB_DocumentTypeDescription { get; set; }

        /// <summary>
        /// RB_DocumentTypeId, RB_SerieId and RB_Number are the properties named by the
        /// RBDocShotName link template. The two ids carry the AddForPreview flag, while RB_Number
        /// has a fixed width.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.AddForPreview)]
        [DisplayNameLocalized(32977)]
        public Int32 RB_DocumentTypeId { get; set; }

        /// <summary>
        /// Uses label id 32218, the same id as EntityVat and SerieId.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.AddForPreview)]
        [DisplayNameLocalized(32218)]
        public Int32 RB_SerieId { get; set; }

        [DisplayNameLocalized(32221)]
        [ColumnWidth(70)]
        public String RB_SerieHolder { get; set; }

        [DisplayNameLocalized(32222)]
        [ColumnWidth(60)]
        public Int32 RB_Number { get; set; }

        [DisplayNameLocalized(40866)]
        [ColumnWidth(120)]
        public String DH_ExtraDocReference { get; set; }

        [DisplayNameLocalized(32223)]
        [ColumnWidth(80)]
        public DateTime RB_CreationDate { get; set; }

        [DisplayNameLocalized(32216)]
        [ColumnWidth(100)]
        public DateTime RB_DueDate { get; set; }

        /// <summary>
        /// RB_Total, RB_DueValue and RB_NetAmount use the amount cell template. RB_TotalIncome,
        /// RB_TotalTaxes and RB_HoldingTaxValue further down carry only a width.
        /// </summary>
        [DisplayNameLocalized(32213)]
        [ColumnWidth(100)]
        [AmountCellTemplate()]
        public Decimal RB_Total { get; set; }

        [DisplayNameLocalized(32214)]
        [ColumnWidth(100)]
        [AmountCellTemplate()]
        public Decimal RB_DueValue { get; set; }

        [DisplayNameLocalized(32215)]
        [ColumnWidth(100)]
        [AmountCellTemplate()]
        public Decimal RB_NetAmount { get; set; }

        /// <summary>
        /// Marked both as an entity key and as a link to UserBE; UserName below is a separate text
        /// value.
        /// </summary>
        [DisplayNameLocalized(35251)]
        [ColumnWidth(60)]
        [EntityType(typeof(UserBE ), "CreationUserId", true)]
        [EntityLinkCellTemplate(typeof(UserBE ), null)]
        public Int32 CreationUserId { get; set; }

        [DisplayNameLocalized(35188)]
        [ColumnWidth(150)]
        public String UserName { get; set; }

        [DisplayNameLocalized(32224)]
        [ColumnWidth(80)]
        public Decimal RB_TotalIncome { get; set; }

        [DisplayNameLocalized(35131)]
        [ColumnWidth(80)]
        public Decimal RB_TotalTaxes { get; set; }

        [DisplayNameLocalized(35207)]
        [ColumnWidth(100)]
        public Decimal RB_HoldingTaxValue { get; set; }

        [DisplayNameLocalized(35208)]
        [ColumnWidth(100)]
        [AmountCellTemplate()]
        public Decimal RB_TotalHoldingTaxes { get; set; }

        // DOCUMENT HEADER
        [EntityLinkCellTemplate(typeof(DocumentCurrencyBE ), null)]
        [DisplayNameLocalized(32219)]
        [EntityType(typeof(DocumentCurrencyBE), "CurrencyId", true)]
        public Int32 CurrencyId { get; set; }

        /// <summary>
        /// CurrencyId above is the DocumentCurrencyBE key, while this is an independent text
        /// column.
        /// </summary>
        [DisplayNameLocalized(32031)]
        [ColumnWidth(80)]
        public String CurrencyKeyHolder { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.AddForPreview)]
        [DisplayNameLocalized(46025)]
        public Decimal CurrencyRate { get; set; }

        /// <summary>
        /// Uses the percentage cell template, unlike the amount template on DiscountValue and
        /// Total.
        /// </summary>
        [DisplayNameLocalized(35245)]
        [ColumnWidth(60)]
        [PercentageCellTemplate()]
        public Decimal DiscountPercentage { get; set; }

        [DisplayNameLocalized(35023)]
        [ColumnWidth(80)]
        [AmountCellTemplate()]
        public Decimal DiscountValue { get; set; }

        [DisplayNameLocalized(35027)]
        [ColumnWidth(80)]
        [AmountCellTemplate()]
        public Decimal Total { get; set; }

        [DisplayNameLocalized(35073)]
        [ColumnWidth(80)]
        public String Obs { get; set; }

        /// <summary>
        /// The only property here with no attributes at all.
        /// </summary>
        public Int32 NumDocCx { get; set; }

        [DisplayNameLocalized(35004)]
        [ColumnWidth(50)]
        public Int32 Terminal { get; set; }

        /// <summary>
        /// From here on, most properties carry the AddForPreview flag and no ColumnWidth; Deleted
        /// is the only one with both.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.AddForPreview)]
        [DisplayNameLocalized(35041)]
        public Int32 NumberCopies { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.AddForPreview)]
        [DisplayNameLocalized(32210)]
        public Decimal OtherValues { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.AddForPreview)]
        [DisplayNameLocalized(46027)]
        public Decimal TotalIncome { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.AddForPreview)]
        [DisplayNameLocalized(32051)]
        public Decimal TotalTaxes { get; set; }

        /// <summary>
        /// Address, postal code, city, state and VAT each name their Entity field and use
        /// EntityKeyId as the key.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.AddForPreview)]
        [DisplayNameLocalized(35018)]
        [SensitiveDataCellTemplate(typeof(Entity), "Address", "EntityKeyId")]
        public String EntityAddress { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.AddForPreview)]
        [DisplayNameLocalized(37276)]
        [SensitiveDataCellTemplate(typeof(Entity), "PostalCode", "EntityKeyId")]
        public String EntityPostalCode { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.AddForPreview)]
        [DisplayNameLocalized(32080)]
        [SensitiveDataCellTemplate(typeof(Entity), "City", "EntityKeyId")]
        public String EntityCity { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.AddForPreview)]
        [DisplayNameLocalized(35021)]
        [SensitiveDataCellTemplate(typeof(Entity), "State", "EntityKeyId")]
        public String EntityState { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.AddForPreview)]
        [DisplayNameLocalized(32218)]
        [SensitiveDataCellTemplate(typeof(Entity), "Vat", "EntityKeyId")]
        public String EntityVat { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.AddForPreview)]
        [DisplayNameLocalized(32220)]
        public String StatusReason { get; set; }

        /// <summary>
        /// SerieId, DocumentTypeId below and Number are the properties named by the DocShotName
        /// link template. SerieId shares label id 32218 with RB_SerieId.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.AddForPreview)]
        [DisplayNameLocalized(32218)]
        public Int32 SerieId { get; set; }

        [DisplayNameLocalized(35043)]
        [ColumnWidth(50)]
        [BrowsableFlags(BrowsableFlagTypes.AddForPreview)]
        public Boolean Deleted { get; set; }

        /// <summary>
        /// Flagged like the rest but without a display name id, unlike ReceiptId.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.AddForPreview)]
        public Int32 RB_Id { get; set; }

        [DisplayNameLocalized(46028)]
        [BrowsableFlags(BrowsableFlagTypes.AddForPreview)]
        public Int32 ReceiptId { get; set; }

        [DisplayNameLocalized(32977)]
        [BrowsableFlags(BrowsableFlagTypes.AddForPreview)]
        public Int32 DocumentTypeId { get; set; }

        [DisplayNameLocalized(35008)]
        [BrowsableFlags(BrowsableFlagTypes.AddForPreview)]
        public DateTime OsDate { get; set; }

        #endregion
    }
}
