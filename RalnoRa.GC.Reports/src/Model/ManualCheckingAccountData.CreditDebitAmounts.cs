/*
 * Row model for the manual checking-account report, in which attributes set localized captions,
 * column widths, visibility and cell templates. Several templates name sibling properties by
 * string (CurrencyId, DocAcronym, Entity), so those names must stay in step. EntityType,
 * CreditAmount and DebitAmount are read-only values derived from Entity and TypeEntity. Those two
 * properties must therefore be set for the derived values to be nonzero.
 */
using System;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// Every stored property is a plain settable property with no checks on its input; only the
    /// three derived properties compute anything.
    /// </summary>
    [ClassTranslation(38010)]
    public class ManualCheckingAccountData
    {
        /// <summary>
        /// Gets the primary key of the underlying database row
        /// </summary>
        [DisplayNameLocalized(35213)]
        public int Id { get; set; }
        /// <summary>
        /// Gets the document creation date
        /// </summary>
        [DisplayNameLocalized(35216)]
        [ColumnWidth(80)]
        public DateTime RegisterDate { get; set; }
        /// <summary>
        /// Gets the document due date, if available
        /// </summary>
        [DisplayNameLocalized(35217)]
        [ColumnWidth(80)]
        public DateTime ExpirationDate { get; set; }
        /// <summary>
        /// Gets the document type (i.e., invoice, credit note, etc.).
        /// </summary>
        [DisplayNameLocalized(35268)]
        [EntityLinkCellTemplate("DocAcronym", DocTypeField.XConfigDocumentTypesId, "SerieId", "DocNumber")]
        public string DocTypeHolder { get; set; }
        /// <summary>
        /// Hidden from column configuration, like the reference and derived properties further
        /// down.
        /// </summary>
        [DisplayNameLocalized(35220)]
        [BrowsableFlags(BrowsableFlagTypes.InvisibleInColumnConfiguration)]
        public int InternalNumber { get; set; }
        /// <summary>
        /// Document Number
        /// </summary>
        [DisplayNameLocalized(32071)]
        public string DocReference { get; set; }
        /// <summary>
        /// Gets the description of the document type
        /// </summary>
        [DisplayNameLocalized(35221)]
        [ColumnWidth(150)]
        public string Description { get; set; }
        /// <summary>
        /// Gets the sales document price
        /// </summary>
        [DisplayNameLocalized(35227)]
        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        public decimal MovementDebt { get; set; }

        [DisplayNameLocalized(37792)]
        [ColumnWidth(150)]
        public string PayMode { get; set; }
        /// <summary>
        /// Gets the sales document price
        /// </summary>
        [DisplayNameLocalized(35228)]
        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        public decimal MovementCredit { get; set; }
        /// <summary>
        /// Named by string in DocTypeHolder's link template, so renaming this property breaks that
        /// link.
        /// </summary>
        [DisplayNameLocalized(35269)]
        [ColumnWidth(50)]
        public string DocAcronym { get; set; }
        /// <summary>
        /// Gets the sales document series
        /// </summary>
        [DisplayNameLocalized(35218)]
        [ColumnWidth(50)]
        [EntityLinkCellTemplate(typeof(XConfigDocumentsSeriesBE))]
        public int SerieId { get; set; }
        /// <summary>
        /// Gets the sales document number
        /// </summary>
        [DisplayNameLocalized(35219)]
        [ColumnWidth(70)]
        public int DocNumber { get; set; }
        /// <summary>
        /// Shown in the currency given by CurrencyId, like the other amount columns.
        /// </summary>
        [DisplayNameLocalized(35270)]
        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        public decimal DueValue { get; set;  }
        /// <summary>
        /// Gets the currency rate for the transaction
        /// </summary>
        [DisplayNameLocalized(35242)]
        public decimal CurrencyRate { get; set;  }
        /// <summary>
        /// Gets the document synchronization stamp
        /// </summary>
        [DisplayNameLocalized(35272)]
        public DateTime SyncStamp { get; set; }
        /// <summary>
        /// Links to the customer entity and is marked for custom column sorting.
        /// </summary>
        [DisplayNameLocalized(31913)]
        [EntityType(typeof(Entity), "CustomerKeyId", true)]
        [EntityLinkCellTemplate(typeof(Entity))]
        [ColumnCustomSort]
        public string EntityKeyId { get; set; }
        /// <summary>
        /// Drawn through the sensitive-data template, which reads Name from the Entity property.
        /// </summary>
        [DisplayNameLocalized(31914)]
        [SensitiveDataCellTemplate(typeof(Entity), "Name", "Entity")]
        public string EntityDescription { get; set; }
        [DisplayNameLocalized(35222)]
        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        public decimal Total { get; set; }
        [DisplayNameLocalized(35239)]
        public string Type { get; set; }
        /// <summary>
        /// Referenced by name from every amount template in this class.
        /// </summary>
        [DisplayNameLocalized(35240)]
        [EntityLinkCellTemplate(typeof(DocumentCurrencyBE))]
        public int CurrencyId { get; set; }
        [DisplayNameLocalized(35241)]
        [EntityLinkCellTemplate(typeof(XConfigDocumentsTypesBE))]
        public int DocumentTypeId { get; set; }
        /// <summary>
        /// Gets the RalnoRa Document FK
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.InvisibleInColumnConfiguration)]
        public int DocumentId { get; set; }
        /// <summary>
        /// Source for EntityType and for the sensitive-data templates; it may be null.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.InvisibleInColumnConfiguration)]
        public Entity Entity { get; set; }        
        
        /// <summary>
        /// Returns the entity's type, or 0 when Entity is null, so a row with no entity reads as
        /// type 0.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.InvisibleInColumnConfiguration)]
        [SensitiveDataCellTemplate(typeof(Entity), "TypeHolder", "Entity")]
        public int EntityType
        { 
            get 
            {
                if (Entity != null)
                {
                    return Entity.EntityType;
                }
                return 0;
            }
            
        }

        /// <summary>
        /// Document type configuration, which whoever fills the row must set for CreditAmount and
        /// DebitAmount to be nonzero.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public XConfigDocumentsTypesBE TypeEntity { get; set; }

        /// <summary>
        /// Returns Total when the document type's flow is 1 and zero otherwise; for example, Total
        /// 50 with flow 1 gives CreditAmount 50 and DebitAmount 0.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.InvisibleInColumnConfiguration)]
        public decimal CreditAmount
        {
            get
            {
                if(TypeEntity != null)
                {
                    if (TypeEntity.CheckingAccountFlow == 1)
                        return Total;
                    else
                        return decimal.Zero;
                }
                return decimal.Zero;
            }
        }

        /// <summary>
        /// Mirror of CreditAmount for flow 2; with flow 0 or no TypeEntity, both amounts are zero.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.InvisibleInColumnConfiguration)]
        public decimal DebitAmount
        {
            get
            {
                if (TypeEntity != null)
                {
                    if (TypeEntity.CheckingAccountFlow == 2)
                        return Total;
                    else
                        return decimal.Zero;
                }
                return decimal.Zero;
            }
        }
    }
}
