/*
 * Holds one row of a report on documents issued through online platforms. Each row combines
 * document-level values such as series, number, dates, users and totals with item-level values
 * such as item, quantity, prices and discounts. There is no logic: every member is an
 * auto-property, and the attributes tell the report grid how to title, size, format, link and hide
 * each column. Several attributes name other properties by string, so those properties are coupled
 * by name.
 */
using System;

using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// Names SalesDocumentDetail as the equivalent type through ExtendableObjectEquivalent; no
    /// property here refers to it.
    /// </summary>
    [ExtendableObjectEquivalent(typeof(SalesDocumentDetail))]
    public class OnlinePlatformIssuedDocumentsDetailsReportData : ItemAttributesHolder
    {

        /// <summary>
        /// Takes a literal string for DisplayNameLocalized where every other column takes a numeric
        /// translation id.
        /// </summary>
        [DisplayNameLocalized("Plataforma")]
        public string Platform
        {
            get;
            set;
        }

        /// <summary>
        /// The link cell reads TypeKeyId and DocumentGuid by name, along with the series field, so
        /// renaming either property breaks the link.
        /// </summary>
        [DisplayNameLocalized(35268)]
        [EntityLinkCellTemplate("TypeKeyId", DocTypeField.SerieId, "DocumentGuid")]
        public string DocShortName
        {
            get;
            set;
        }


        /// <summary>
        /// Links to XConfigDocumentsSeriesBE with a null second argument, unlike DocShortName,
        /// which builds its link from other properties.
        /// </summary>
        [DisplayNameLocalized(35047)]
        [ColumnWidth(50)]
        [EntityLinkCellTemplate(typeof(XConfigDocumentsSeriesBE), null)]
        public int Series
        {
            get;
            set;
        }

        [DisplayNameLocalized(35044)]
        [ColumnWidth(50)]
        public string TypeKeyId
        {
            get;
            set;
        }



        [DisplayNameLocalized(35046)]
        [ColumnWidth(50)]
        public int Number
        {
            get;
            set;
        }

        /// <summary>
        /// DateTime properties are not nullable, so a row without a value keeps DateTime.MinValue.
        /// </summary>
        [DisplayNameLocalized(35056)]
        [ColumnWidth(80)]
        public DateTime CloseDate
        {
            get;
            set;
        }

        /// <summary>
        /// WarehouseId and DestinationWarehouseId both link to WarehouseBE and differ only in the
        /// name given to EntityType.
        /// </summary>
        [EntityType(typeof(WarehouseBE), "OriginWarehouse", true)]
        [EntityLinkCellTemplate(typeof(WarehouseBE))]
        [DisplayNameLocalized(37545)]
        public int WarehouseId { get; set; }


        [EntityType(typeof(WarehouseBE), "DestinationWarehouse", true)]
        [EntityLinkCellTemplate(typeof(WarehouseBE))]
        [DisplayNameLocalized(37546)]
        public int DestinationWarehouseId { get; set; }

        /// <summary>
        /// ItemKeyId and EntityKeyId are string keys, unlike the int ids linked elsewhere in this
        /// class.
        /// </summary>
        [EntityType(typeof(ItemBE), "ItemKeyId", true)]
        [EntityLinkCellTemplate(typeof(ItemBE))]
        [DisplayNameLocalized(35088)]
        [ColumnWidth(80)]
        public string ItemKeyId
        {
            get;
            set;
        }
        [DisplayNameLocalized(35089)]
        [ColumnWidth(150)]
        public string ItemDescription
        {
            get;
            set;
        }
        /// <summary>
        /// Quantity is shown through QuantityCellTemplate rather than a currency template, so it
        /// has no CurrencyId link.
        /// </summary>
        [QuantityCellTemplate]
        [DisplayNameLocalized(35093)]
        [ColumnWidth(60)]
        public decimal Quantity
        {
            get;
            set;
        }

        /// <summary>
        /// Every AmountWithCurrencyFieldCellTemplate names CurrencyId by string, so renaming
        /// CurrencyId breaks the currency shown in all amount columns.
        /// </summary>
        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        [DisplayNameLocalized(35097)]
        [ColumnWidth(80)]
        public decimal NetPrice { get; set; }

        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        [DisplayNameLocalized(35094)]
        [ColumnWidth(80)]
        public decimal RetailPrice
        {
            get;
            set;
        }

        /// <summary>
        /// Percentage columns such as Discount hold plain decimals. The template only formats them,
        /// and no member here computes one from another.
        /// </summary>
        [PercentageCellTemplate]
        [DisplayNameLocalized(35096)]
        [ColumnWidth(60)]
        public decimal Discount
        {
            get;
            set;
        }

        /// <summary>
        /// The three numbered discounts pass null as the second DisplayNameLocalized argument, as
        /// do TypeDescription, PaymentTypeDescription and IsOffer.
        /// </summary>
        [PercentageCellTemplate]
        [DisplayNameLocalized(38895, null)]
        [ColumnWidth(60)]
        public decimal DiscountPercent1
        {
            get;
            set;
        }
        [PercentageCellTemplate]
        [DisplayNameLocalized(38896, null)]
        [ColumnWidth(60)]
        public decimal DiscountPercent2
        {
            get;
            set;
        }
        [PercentageCellTemplate]
        [DisplayNameLocalized(38897, null)]
        [ColumnWidth(60)]
        public decimal DiscountPercent3
        {
            get;
            set;
        }

        [PercentageCellTemplate]
        [DisplayNameLocalized(35095)]
        [ColumnWidth(80)]
        public decimal TaxValue
        {
            get;
            set;
        }


        [DisplayNameLocalized(35090)]
        [EntityLinkCellTemplate(typeof(ItemGroupBE))]
        [ColumnWidth(60)]
        public int ItemGroupId { get; set; }

        [DisplayNameLocalized(35091)]
        public string ItemGroupDescription
        {
            get;
            set;
        }


        /// <summary>
        /// ColumnCustomSort in ByProperty mode is set on EntityKeyId and on no other column.
        /// </summary>
        [EntityType(typeof(Entity), "EntityKeyId", true)]
        [EntityLinkCellTemplate(typeof(Entity))]
        [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.ByProperty)]
        [DisplayNameLocalized(35060)]
        [ColumnWidth(60)]
        public string EntityKeyId
        {
            get;
            set;
        }

        /// <summary>
        /// EntityData holds the whole Entity and is browsable only at the third level.
        /// EntityDescription and EntityVat take their Name and Vat from it through
        /// nameof(EntityData), which stays correct under a rename.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.ThirdLevelBrowsable)]
        [DisplayNameLocalized(32019)]
        public Entity EntityData
        {
            get;
            set;
        }

        [DisplayNameLocalized(35061)]
        [ColumnWidth(120)]
        [SensitiveDataCellTemplate(typeof(Entity), "Name", nameof(EntityData))]
        public string EntityDescription
        {
            get;
            set;
        }

        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        [DisplayNameLocalized(35244)]
        public decimal TotalGrossAmount
        {
            get;
            set;
        }

        [PercentageCellTemplate]
        [DisplayNameLocalized(35067)]
        public decimal DiscountValue
        {
            get;
            set;
        }

        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        [DisplayNameLocalized(35070)]
        public decimal TotalDiscounts
        {
            get;
            set;
        }

        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        [DisplayNameLocalized(35068)]
        public decimal TotalNetAmount
        {
            get;
            set;
        }

        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        [DisplayNameLocalized(35069)]
        public decimal TotalTaxAmount
        {
            get;
            set;
        }

        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        [DisplayNameLocalized(35071)]
        public decimal Total
        {
            get;
            set;
        }

        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        [DisplayNameLocalized(35098)]
        public decimal TotalAmount
        {
            get;
            set;
        }

        [DisplayNameLocalized(35323)]
        [ColumnWidth(100)]
        [EntityLinkCellTemplate(typeof(SalesZone))]
        public int SalesZoneId { get; set; }

        [DisplayNameLocalized(35324)]
        [ColumnWidth(250)]
        public string SalesZoneName { get; set; }


        /// <summary>
        /// CloseUserId and CloseUserName both point SensitiveDataCellTemplate at the CloseUserId
        /// property by string, and CreationUserId and CreationUserName do the same with
        /// CreationUserId. Renaming either id property means changing those strings too.
        /// </summary>
        [DisplayNameLocalized(35057)]
        [EntityLinkCellTemplate(typeof(UserBE))]
        [EntityType(typeof(UserBE), "CloseUserId", true)]
        [SensitiveDataCellTemplate(typeof(UserBE), "Id", "CloseUserId")]
        public int CloseUserId
        {
            get;
            set;
        }


        [DisplayNameLocalized(35058)]
        [SensitiveDataCellTemplate(typeof(UserBE), "Name", "CloseUserId")]
        public string CloseUserName
        {
            get;
            set;
        }

        [DisplayNameLocalized(35048)]
        [EntityLinkCellTemplate(typeof(TerminalBE))]
        public int Terminal
        {
            get;
            set;
        }

        [DisplayNameLocalized(35049)]
        public int Shift
        {
            get;
            set;
        }

        [DisplayNameLocalized(35050)]
        public int Session
        {
            get;
            set;
        }
        [DisplayNameLocalized(35092)]
        public int ItemType
        {

            get;
            set;
        }

        /// <summary>
        /// Unlike CloseUserId, CreationUserId has no EntityType attribute.
        /// </summary>
        [DisplayNameLocalized(35054)]
        [EntityLinkCellTemplate(typeof(UserBE))]
        [SensitiveDataCellTemplate(typeof(UserBE), "Id", "CreationUserId")]
        public int CreationUserId
        {
            get;
            set;
        }

        [DisplayNameLocalized(35055)]
        [SensitiveDataCellTemplate(typeof(UserBE), "Name", "CreationUserId")]
        public string CreationUserName
        {
            get;
            set;
        }


        [DisplayNameLocalized(35045, null)]
        public string TypeDescription
        {
            get;
            set;
        }


        [DisplayNameLocalized(35053)]
        public DateTime CreateDate
        {
            get;
            set;
        }

        [DisplayNameLocalized(35066)]
        [SensitiveDataCellTemplate(typeof(Entity), "Vat", nameof(EntityData))]
        public string EntityVat
        {
            get;
            set;
        }

        [DisplayNameLocalized(35072)]
        [EntityLinkCellTemplate(typeof(PaymentTypeBE))]
        public int PaymentTypeId
        {
            get;
            set;
        }

        [DisplayNameLocalized(35073)]
        public string Observations
        {
            get;
            set;
        }

        [DisplayNameLocalized(35074)]
        public int ShopId
        {
            get;
            set;
        }

        [PercentageCellTemplate]
        [DisplayNameLocalized(35080)]
        public decimal HoldingTaxValue
        {
            get;
            set;
        }

        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        [DisplayNameLocalized(35081)]
        public decimal TotalHoldingTaxes
        {
            get;
            set;
        }

        [DisplayNameLocalized(35082)]
        public decimal DueValue
        {
            get;
            set;
        }

        [DisplayNameLocalized(35083)]
        public decimal PaidAmount
        {
            get;
            set;
        }


        /// <summary>
        /// Deleted and IsOffer are non-nullable bools, so a row that sets neither shows false.
        /// </summary>
        [DisplayNameLocalized(35086)]
        public bool Deleted { get; set; }


        [DisplayNameLocalized(35087)]
        public DateTime SessionDate { get; set; }



        [DisplayNameLocalized(35099, null)]
        public string PaymentTypeDescription { get; set; }


        /// <summary>
        /// DeletedDate stays DateTime.MinValue on rows that set no value.
        /// </summary>
        [DisplayNameLocalized(35101)]
        public DateTime DeletedDate { get; set; }


        [DisplayNameLocalized(35102, null)]
        public bool IsOffer { get; set; }


        /// <summary>
        /// CurrencyId is both a shown column linked to DocumentCurrencyBE and the key every amount
        /// column reads its currency from.
        /// </summary>
        [DisplayNameLocalized(35042)]
        [EntityLinkCellTemplate(typeof(DocumentCurrencyBE))]
        public int CurrencyId { get; set; }


        /// <summary>
        /// DocumentGuid is hidden from the grid by Browsable(false) but is still read by name
        /// through the DocShortName link.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string DocumentGuid
        {
            get;
            set;
        }

        /// <summary>
        /// Guid is hidden like DocumentGuid and kept as a string; no attribute here refers to it.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string Guid
        {
            get;
            set;
        }
    }
}
