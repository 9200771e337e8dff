/*
 * Describes one table object of a sale zone area as a grid row. Its attributes choose each
 * column's localized caption, hide bookkeeping fields and pick cell templates. Status is stored as
 * a number and shown through StatusHolder.
 */
using RalnoRa.Utils;

namespace RalnoRa.GC.Widgets
{
    public class SaleZoneAreaData
    {
        /// <summary>
        /// The Id cell links to the SaleZoneAreaDetail widget, which reads tmpdocumentstables rows
        /// for one area object id taken from its parameter named Id.
        /// </summary>
        [EntityLinkCellTemplate(typeof(SaleZoneAreaDetail))]
        [DisplayNameLocalized(31638)]
        public int Id { get; set; }
        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        public int SaleZoneAreaId { get; set; }
        [DisplayNameLocalized(31092)]
        public string Description { get; set; }
        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        public int Status { get; set; }
        /// <summary>
        /// Computed on every read by casting Status to BoardStatus; the C# cast itself accepts any
        /// int value.
        /// </summary>
        [DisplayNameLocalized(14544)]
        public string StatusHolder => ((BoardStatus) Status).GetEnumDisplayName();
        [AmountCellTemplate]
        public decimal Total { get; set; }
        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        public string SubTotalReference { get; set; }
        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        public int DefaultSerieId { get; set; }
        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        public int DefaultDocumentTypeId { get; set; }
        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        public bool ServiceTxCanceled { get; set; }
        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        public bool ServiceTxSuspended { get; set; }
        public int Terminal { get; set; }
        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        public decimal Discount { get; set; }
        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        public string InvoiceObs { get; set; }
        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        public System.DateTime SessionDate { get; set; }
        [DisplayNameLocalized(10313)]
        public int NumberPersons { get; set; }
        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        public string CustomerKeyId { get; set; }
        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        public System.DateTime LoginDate { get; set; }
        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        public System.DateTime LogoutDate { get; set; }
        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        public System.DateTime SyncStamp { get; set; }
        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        public bool FreeTable { get; set; }
        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        public int CardSerieId { get; set; }
        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        public bool Inactive { get; set; }
        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        public int InitialUser { get; set; }
        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        public int PublicRelationsId { get; set; }
    }
}
