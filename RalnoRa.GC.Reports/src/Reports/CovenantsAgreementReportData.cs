/*
 * Describes one row of the covenant agreements report. Attributes on each property set its
 * localized caption, column order, width and cell template, and decide whether it shows as a
 * column at all. ExtendableObjectEquivalent ties the row to CovenantsAgreement for
 * extendable-object handling. CustomerCovenantAgreementId and Customer are computed on each read
 * from CovenantGuid and EntityKeyId.
 */
using System;
using System.ComponentModel;
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Utils;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Reports
{
    [ClassTranslation(32482)]
    [ExtendableObjectEquivalent(typeof(CovenantsAgreement))]
    public class CovenantsAgreementReportData : ExtendableObject
    {

        /// <summary>
        /// Hidden from the grid; CustomerCovenantAgreementId shows it in text form.
        /// </summary>
        [Browsable(false)]
        public Guid CovenantGuid { get; set; }

        /// <summary>
        /// Read-only and rebuilt from CovenantGuid on every read, so it always matches the current
        /// Guid.
        /// </summary>
        [Browsable(false)]
        public string CustomerCovenantAgreementId
        {
            get
            {
                return CovenantGuid.ToString();
            }
        }

        /// <summary>
        /// Visible indexes run from 0 for this column to 18 for ExtraReference with no gaps;
        /// Customer and Total carry none.
        /// </summary>
        [DisplayNameLocalized(32482)]
        [ColumnVisibleIndex(0)]
        [ColumnWidth(150)]
        public string CovenantName { get; set; }

        /// <summary>
        /// The key for the entity link and sorting, and for the sensitive-data templates of
        /// EntityName and EntityTypes, which name "EntityKeyId" as their key property. Customer
        /// also looks it up.
        /// </summary>
        [EntityType(typeof(Entity), "EntityKeyId", true)]
        [EntityLinkCellTemplate(typeof(Entity))]
        [ColumnCustomSort(RalnoRa.Utils.ColumnCustomSort.ColumnCustomSortMode.FKExpression)]
        [DisplayNameLocalized(31912)]
        [ColumnVisibleIndex(1)]
        [ColumnWidth(75)]
        [SensitiveDataCellTemplate(typeof(Entity), "KeyId", "EntityKeyId")]
        public string EntityKeyId { get; set; }

        [DisplayNameLocalized(31254)]
        [ColumnVisibleIndex(2)]
        [ColumnWidth(200)]
        [SensitiveDataCellTemplate(typeof(Entity), "Name", "EntityKeyId")]
        public string EntityName { get; set; }

        [DisplayNameLocalized(32153)]
        [ColumnVisibleIndex(3)]
        [ColumnWidth(180)]
        [SensitiveDataCellTemplate(typeof(Entity), "EntityType", "EntityKeyId")]
        public string EntityTypes { get; set; }

        /// <summary>
        /// The four dates are non-nullable, so one never set holds DateTime.MinValue.
        /// </summary>
        [DisplayNameLocalized(31842)]
        [ColumnVisibleIndex(4)]
        [ColumnWidth(100)]
        public DateTime InitialDate { get; set; }

        [DisplayNameLocalized(31843)]
        [ColumnVisibleIndex(5)]
        [ColumnWidth(100)]
        public DateTime FinalDate { get; set; }

        [DisplayNameLocalized(32505)] //LastProcessDate
        [ColumnVisibleIndex(6)]
        [ColumnWidth(100)]
        public DateTime LastProcessDate { get; set; }

        [DisplayNameLocalized(31844)]
        [ColumnVisibleIndex(7)]
        [ColumnWidth(100)]
        public DateTime NextDate { get; set; }

        [DisplayNameLocalized(38845)]
        [ColumnVisibleIndex(8)]
        [ColumnWidth(60)]
        public bool Inactive { get; set; }

        [DisplayNameLocalized(37452)] // Global
        [ColumnVisibleIndex(9)]
        [ColumnWidth(50)]
        [BrowsableFlags(BrowsableFlagTypes.Modify)]
        public bool IsGlobal { get; set; }

        /// <summary>
        /// Stored as an int but shown through the PeriodicityType enum template, so its values must
        /// match that enum's members.
        /// </summary>
        [DisplayNameLocalized(31840)]
        [ColumnVisibleIndex(10)]
        [ColumnWidth(120)]
        [EnumCellTemplate(typeof(PeriodicityType), false, true)]
        [BrowsableFlags(BrowsableFlagTypes.Modify)]
        public int PeriodicityType { get; set; }

        /// <summary>
        /// Hidden int that sits next to the text PeriodicityValue shown in column 11; nothing here
        /// keeps the two in step.
        /// </summary>
        [Browsable(false)]
        public int PeriodicityValueINT { get; set; }

        [DisplayNameLocalized(32503)]
        [ColumnVisibleIndex(11)]
        [ColumnWidth(150)]
        [BrowsableFlags(BrowsableFlagTypes.Modify)]
        public string PeriodicityValue { get; set; }

        /// <summary>
        /// Stored as a plain int and shown through the named "cell_documentsTypes" template;
        /// PaymentMode works the same way with "cell_paymentModes".
        /// </summary>
        [DisplayNameLocalized(31839)] //DocumentType
        [ColumnVisibleIndex(12)]
        [ColumnWidth(100)]
        [BrowsableFlags(BrowsableFlagTypes.Modify)]
        [CustomCellTemplate("cell_documentsTypes", false)]
        public int DocumentType { get; set; }

        [DisplayNameLocalized(31838)] //DocumentSerie
        [ColumnVisibleIndex(13)]
        [ColumnWidth(100)]
        [BrowsableFlags(BrowsableFlagTypes.Modify)]
        public int DocumentSerie { get; set; }

        [DisplayNameLocalized(33731)]
        [ColumnVisibleIndex(14)]
        [ColumnWidth(100)]
        [BrowsableFlags(BrowsableFlagTypes.Modify)]
        [CustomCellTemplate("cell_paymentModes", false)]
        public int PaymentMode { get; set; }

        /// <summary>
        /// Typed as the enum itself, unlike PeriodicityType, so no int-to-enum mapping is needed.
        /// </summary>
        [DisplayNameLocalized(20319)]
        [ColumnVisibleIndex(15)]
        [ColumnWidth(100)]
        [BrowsableFlags(BrowsableFlagTypes.Modify)]
        [EnumCellTemplate(typeof(CovenantAgreementPrices), false, false)]
        public CovenantAgreementPrices PriceType { get; set; }

        [DisplayNameLocalized(33316)]
        [ColumnVisibleIndex(16)]
        [ColumnWidth(50)]
        [BrowsableFlags(BrowsableFlagTypes.Modify)]
        public bool WithTax { get; set; }

        [DisplayNameLocalized(38151)]
        [ColumnVisibleIndex(17)]
        [ColumnWidth(50)]
        [BrowsableFlags(BrowsableFlagTypes.Modify)]
        public bool IgnoreCustomerDiscount { get; set; }

        [DisplayNameLocalized(33977)]
        [ColumnVisibleIndex(18)]
        [ColumnWidth(100)]
        [BrowsableFlags(BrowsableFlagTypes.Modify)]
        public string ExtraReference { get; set; }

        /// <summary>
        /// Gives the matching Entity from the global dictionary, or null when the key is not there;
        /// it has no setter and is looked up again on every read.
        /// </summary>
        [DisplayNameLocalized(30152)]
        [BrowsableFlags(BrowsableFlagTypes.Modify)]
        public Entity Customer { get { return GlobalVars.GlobalDictionaryEntities.ContainsKey(EntityKeyId) ? GlobalVars.GlobalDictionaryEntities[EntityKeyId] : null; } }

        /// <summary>
        /// Shown with the amount template and no fixed column index.
        /// </summary>
        [DisplayNameLocalized(10202)]
        [AmountCellTemplate]
        public decimal Total { get; set; }

    }

}
