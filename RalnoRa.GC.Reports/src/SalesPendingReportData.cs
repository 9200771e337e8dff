/*
 * Holds one row of a pending sales documents report. Attributes on each property set its localized
 * heading, column width, visibility flags and cell template, and some templates refer to other
 * properties by name.
 */
using System;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports
{
    [ClassTranslation(38341)]
    public class SalesPendingReportData
    {
        [DisplayNameLocalized(35213)]
        [BrowsableFlags(BrowsableFlagTypes.Extended)]
        public int Id { get; set; }

        /// <summary>
        /// The link template finds the document's type, series and number through the property
        /// names DocumentTypeId, SerieId and DocNumber, so renaming any of them breaks the link.
        /// </summary>
        [DisplayNameLocalized(35268)]
        [ColumnWidth(120)]
        [EntityLinkCellTemplate("DocumentTypeId", DocTypeField.DocType, "SerieId", "DocNumber")]
        public string DocTypeHolder { get; set; }

        [DisplayNameLocalized(35003)]
        [ColumnWidth(80)]
        [EntityLinkCellTemplate(typeof(Entities.XConfigDocumentsSeriesBE))]
        public int SerieId { get; set; }

        [DisplayNameLocalized(35002)]
        [ColumnWidth(80)]
        public int DocNumber { get; set; }

        [DisplayNameLocalized(35000)]
        [ColumnWidth(80)]
        public string TypeKeyId { get; set; }

        [DisplayNameLocalized(35009)]
        [ColumnWidth(120)]
        public DateTime CreationDate { get; set; }

        /// <summary>
        /// The entity link, its lookup and the sensitive-data template all key on this value and on
        /// Entities.Entity.
        /// </summary>
        [DisplayNameLocalized(31913)]
        [EntityType(typeof(Entities.Entity), "EntityKeyId", true)]
        [EntityLinkCellTemplate(typeof(Entities.Entity))]
        [ColumnWidth(120)]
        [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.None)]
        [SensitiveDataCellTemplate(typeof(Entities.Entity), "KeyId", "Entity")]
        public string EntityKeyId { get; set; }

        [DisplayNameLocalized(31914)]
        [ColumnWidth(150)]
        [SensitiveDataCellTemplate(typeof(Entities.Entity), "Name", "Entity")]
        public string EntityDescription { get; set; }

        /// <summary>
        /// The amount template takes its currency from the property named CurrencyId.
        /// </summary>
        [DisplayNameLocalized(35222)]
        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        [ColumnWidth(120)]
        public decimal Total { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.Extended)]
        public int DocumentTypeId { get; set; }
        [BrowsableFlags(BrowsableFlagTypes.Extended)]
        public Entities.Entity Entity { get; set; }

        /// <summary>
        /// Gives 0 while Entity is unset, otherwise the entity's own EntityType.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.Extended)]
        public int EntityType
        {
            get
            {
                return (Entity == null) ? 0 : Entity.EntityType;
            }
        }
        [DisplayNameLocalized(35042)]
        [CurrencyNameCellTemplate]
        [BrowsableFlags(BrowsableFlagTypes.Extended)]
        public int CurrencyId { get; set;}
        [BrowsableFlags(BrowsableFlagTypes.Extended)]
        public Entities.XConfigDocumentsTypesBE TypeEntity { get; set; }
        [BrowsableFlags(BrowsableFlagTypes.Extended)]
        public Guid Guid { get; set; }
        /// <summary>
        /// Marks a document as closed.
        /// </summary>
        [DisplayNameLocalized(30156)]
        public bool Closed { get; set; }

        [DisplayNameLocalized(32071)]
        public string ExtraDocReference { get; set;}
    }
}
