/*
 * Describes one pending-document row for a report grid, and its attributes supply the localized
 * headers, column widths and cell templates. Several attributes name other properties by string,
 * so renaming a property means updating those strings too. Most values are plain settable
 * properties. TypeHolder is computed from Entity. MBReference is fetched on first read from
 * DocumentGuid when HasMBReference is set, unless the assembly has already assigned it.
 */
using System;
using System.ComponentModel;
using Utils = RalnoRa.Utils;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Data.Providers;
using RalnoRa.Utils.Localization;


namespace RalnoRa.GC.Reports.Model
{
    using Utils = RalnoRa.Utils;
    /// <summary>
    /// One row per pending document, with the open amount split into ageing columns (Unexpired,
    /// Period1 to Period4).
    /// </summary>
    [Utils.ClassTranslation(37222)]
    public class ListingPendingData
    {
        /// <summary>
        /// Backing field for MBReference, filled by the getter's lookup or by the internal setter;
        /// null means nothing has been loaded or assigned yet.
        /// </summary>
        MBReference _mbreference;

        [Utils.DisplayNameLocalized(37218)]
        [Utils.ColumnWidth(120)]
        public DateTime DocumentDate { get; set; }

        [Utils.DisplayNameLocalized(37219)]
        [Utils.ColumnWidth(120)]
        public DateTime DocumentDueDate { get; set; }

        /// <summary>
        /// The link cell builds the document reference from DocumentTypeId, SerieId and DocNumber.
        /// Those properties are flagged Required so they stay available even though they are not
        /// shown.
        /// </summary>
        [Utils.DisplayNameLocalized(35268)]
        [Utils.EntityLinkCellTemplate("DocumentTypeId", Utils.DocTypeField.Serie, "SerieId", "DocNumber")]
        public String DocShotName { get; set; }

        /// <summary>
        /// The link template on DocShotName looks this up by the name "DocumentTypeId", so the name
        /// must stay in step with that string.
        /// </summary>
        [Utils.BrowsableFlags(Utils.BrowsableFlagTypes.Required)]
        public int DocumentTypeId { get; set; }

        [Utils.DisplayNameLocalized(35000)]
        [Utils.ColumnWidth(50)]
        public String DocumentKeyID { get; set; }

        /// <summary>
        /// Also read by name ("SerieId") by the DocShotName link template, besides being shown on
        /// widgets.
        /// </summary>
        [Utils.BrowsableFlags(Utils.BrowsableFlagTypes.ShowOnWidget)]
        [Utils.DisplayNameLocalized(35003)]
        [Utils.ColumnWidth(50)]
        public int SerieId { get; set; }

        /// <summary>
        /// Read by name ("DocNumber") by the DocShotName link template.
        /// </summary>
        [Utils.BrowsableFlags(Utils.BrowsableFlagTypes.Required)]
        public int DocNumber { get; set; }

        /// <summary>
        /// Shown as a link to the UserBE entity, and its sensitive-data template pairs UserBE's
        /// "Id" with this property's own name.
        /// </summary>
        [Utils.DisplayNameLocalized(14080)]
        [Utils.EntityLinkCellTemplate(typeof(UserBE))]
        [Utils.ColumnWidth(80)]
        [Utils.SensitiveDataCellTemplate(typeof(UserBE), "Id", "CreationUserId")]
        public int CreationUserId { get; set; }

		[Utils.DisplayNameLocalized(37220)]
        [Utils.AmountCellTemplate]
        public Decimal DocumentValue { get; set; }

        /// <summary>
        /// This and the next three columns give "Entity" to their sensitive-data templates, which
        /// ties them to the Entity property's name.
        /// </summary>
        [Utils.EntityType(typeof(Entity), "DocEntityKeyId", true)]
        [Utils.EntityLinkCellTemplate(typeof(Entity), null)]
        [Utils.DisplayNameLocalized(35173)]
        [Utils.ColumnCustomSort(Utils.ColumnCustomSort.ColumnCustomSortMode.ContextFilter)]
        [Utils.ColumnWidth(75)]
        [Utils.SensitiveDataCellTemplate(typeof(Entity), "KeyId", "Entity")]
        public String KeyId { get; set; }

        [Utils.DisplayNameLocalized(35174)]
        [Utils.ColumnWidth(300)]
        [Utils.SensitiveDataCellTemplate(typeof(Entity), "Name", "Entity")]
        public String EntityDescription { get; set; }

		[Utils.DisplayNameLocalized(35175)]
        [Utils.ColumnWidth(80)]
        [Utils.SensitiveDataCellTemplate(typeof(Entity), "Vat", "Entity")]
        public String EntityVat { get; set; }

		/// <summary>
		/// Has no setter, so its value can only come from the Entity assigned to the row.
		/// </summary>
		[Utils.DisplayNameLocalized(31911)]
        [Utils.ColumnWidth(120)]
        [Utils.SensitiveDataCellTemplate(typeof(Entity), "TypeHolder", "Entity")]
        public String TypeHolder
        {
            // Reads through Entity, so this throws when Entity is null.
            get { return Entity.TypeHolder; }
        }

		[Utils.DisplayNameLocalized(37221)]
        [Utils.AmountCellTemplate]
        public Decimal DueValue { get; set; }

		[Utils.DisplayNameLocalized(35176)]
		[Utils.ColumnWidth(80)]
        [Utils.AmountCellTemplate]
        public Decimal Unexpired { get; set; }

		[Utils.DisplayNameLocalized(35178)]
		[Utils.ColumnWidth(80)]
        [Utils.AmountCellTemplate]
        public Decimal Period1 { get; set; }

		[Utils.DisplayNameLocalized(35179)]
		[Utils.ColumnWidth(80)]
        [Utils.AmountCellTemplate]
        public Decimal Period2 { get; set; }

		[Utils.DisplayNameLocalized(35180)]
		[Utils.ColumnWidth(80)]
        [Utils.AmountCellTemplate]
        public Decimal Period3 { get; set; }

		[Utils.DisplayNameLocalized(35181)]
        [Utils.AmountCellTemplate]
        public Decimal Period4 { get; set; }

		[Utils.DisplayNameLocalized(35160)]
		[Utils.ColumnWidth(75)]        
        public int Delay { get; set; }

		[Utils.DisplayNameLocalized(35182)]
		[Utils.ColumnWidth(80)]
        [Utils.AmountCellTemplate]
        public Decimal Total { get; set; }

        [Utils.DisplayNameLocalized(45805)]
        [Utils.ColumnWidth(80)]
        [Utils.AmountCellTemplate]
        public Decimal TotalDebt { get; set; }

        /// <summary>
        /// Holds the entity behind KeyId, EntityDescription, EntityVat and TypeHolder. It can be
        /// picked through the column chooser menu.
        /// </summary>
        [Utils.BrowsableFlags(Utils.BrowsableFlagTypes.ContextMenuColumnChooser)]
        [Utils.DisplayNameLocalized(30007)]
        public Entity Entity { get; set; }

        [Utils.DisplayNameLocalized(32071)]
        [Utils.ColumnWidth(85)]
        public String ExtraDocReference { get; set; }

        /// <summary>
        /// Hidden from the grid. It is the key passed to GetForDocument, so it must be set before
        /// MBReference is read on a row whose HasMBReference is true.
        /// </summary>
        [Browsable(false)]
        public Guid DocumentGuid { get; set; }

        /// <summary>
        /// Hidden flag that controls the lookup. When false, the getter returns only what the
        /// internal setter assigned, or null.
        /// </summary>
        [Browsable(false)]
        public Boolean HasMBReference { get; set; }


        /// <summary>
        /// Referência Multibanco do documento
        /// </summary>        
        [Utils.BrowsableFlags(Utils.BrowsableFlagTypes.ShowOnWidget)]
        [Utils.DisplayNameLocalized(40138)]
        public MBReference MBReference
        {
            get
            {
                // Loaded lazily and at most once per row, and only when HasMBReference is set. A
                // null result is not cached, so each later access queries again.
                if (HasMBReference && _mbreference == null)
                {
                    // A new provider is created for each lookup and is not kept on the row.
                    MBReferenceProvider provider = new MBReferenceProvider();
                    _mbreference = provider.GetForDocument(DocumentGuid);
                }
                return _mbreference;
            }
            // Internal so the assembly can preload the reference and skip the lookup.
            internal set
            {
                _mbreference = value;
            }
        }
    }
}
