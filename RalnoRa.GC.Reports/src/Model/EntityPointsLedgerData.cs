/*
 * Describes one row of the entity points ledger report: the document, points, running balance,
 * flow direction and entity, each with its localized caption and column width. The attributes
 * choose how each cell is drawn and linked.
 */
using System;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Data;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(36873)]
    public class EntityPointsLedgerData
    {
        /// <summary>
        /// The link template reads the DocumentTypeId, SerieId and Number properties by name, so
        /// renaming those properties breaks the link.
        /// </summary>
        [DisplayNameLocalized(35268)]
		[EntityLinkCellTemplate("DocumentTypeId", DocTypeField.Id, "SerieId", "Number")]
        public string DocShotName { get; set; }

        [DisplayNameLocalized(35047)]
        [ColumnWidth(80)]
        public string SerieHolder { get; set; }

        [DisplayNameLocalized(35044)]
        [ColumnWidth(70)]
        public string DocTypeHolder { get; set; }

        [DisplayNameLocalized(35002)]
        [ColumnWidth(60)]
        public int Number { get; set; }

        [DisplayNameLocalized(36874)]
        [ColumnWidth(120)]
        public decimal Points { get; set; }

        [DisplayNameLocalized(36875)]
        [ColumnWidth(120)]
        public decimal Balance { get; set; }

        /// <summary>
        /// Shown through the enum cell template, not as the raw CheckingAccountType value.
        /// </summary>
        [DisplayNameLocalized(36876)]
        [ColumnWidth(80)]
        [EnumCellTemplate(typeof(CheckingAccountType))]
        public CheckingAccountType CheckingAccountFlow { get; set; }

        [DisplayNameLocalized(35012)]
        [ColumnWidth(80)]
        public DateTime CreationDate { get; set; }

        /// <summary>
        /// Sorted with the diacritic custom sort mode and linked to the Entity type.
        /// </summary>
        [DisplayNameLocalized(35016)]
        [ColumnWidth(120)]
        [EntityType(typeof(Entity))]
        [EntityLinkCellTemplate(typeof(Entity))]
        [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.Diacritic)]
        public string EntityKeyId { get; set; }

        /// <summary>
        /// The sensitive-data template takes TypeHolder from the property named "Entity", the
        /// Entity property at the end of this class.
        /// </summary>
        [DisplayNameLocalized(31911)]
        [ColumnWidth(80)]
        [SensitiveDataCellTemplate(typeof(Entity), "TypeHolder", "Entity")]
        public string EntityTypeHolder { get; set; }

        [DisplayNameLocalized(35017)]
        [ColumnWidth(150)]
        [SensitiveDataCellTemplate(typeof(Entity), "Name", "Entity")]
        public string EntityDescription { get; set; }

        /// <summary>
        /// The properties from here on carry only the Options browsable flag and no caption or
        /// width; they supply the ids, Guid and Entity object that the templates above read.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.Options)]
        public int SerieId { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.Options)]
        public int DocumentTypeId { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.Options)]
        public Guid DocGuid { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.Options)]
        public Entity Entity { get; set; }

    }
}
