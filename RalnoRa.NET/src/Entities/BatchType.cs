/*
 * Describes a kind of stock batch: whether its batches carry expiry and production dates, the
 * minimum days to expiry, the movement type, the movement suggestion and the expiry option. The
 * attributes on each property tell list and quick-search views whether to show it, with which
 * localized caption and column width, and for enums which cell template to use.
 */
using RalnoRa.DataSync.Syncers;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    /// <summary>
    /// ClassTranslation supplies the class caption, and DataSyncProvider names
    /// BatchTypeSynchronizer as its sync handler.
    /// </summary>
    [ClassTranslation(39519)]
    [DataSyncProvider(typeof(BatchTypeSynchronizer))]
    public class BatchType
    {

        #region Variables

        private int _id;
        private string _description;
        private bool _hasExpirationDate;
        private bool _hasProductionDate;
        /// <summary>
        /// No range is enforced here: the value starts at 0, and negative numbers are stored as
        /// given.
        /// </summary>
        private int _minimumExpirationDays;
        /// <summary>
        /// A new type defaults to Entry movements with the FIFO suggestion, while ExpirationOption
        /// starts at its enum's zero value.
        /// </summary>
        private ItemMovementType _movementType = ItemMovementType.Entry;
        private BatchMovementSuggestion _movementSuggestion = BatchMovementSuggestion.FIFO;
        private BatchExpirationOption _expirationOption;

        /// <summary>
        /// Starts false. Unlike the other properties, it carries no caption or column width.
        /// </summary>
        private bool _useAutoFill;

        #endregion Variables


        #region Properties

        /// <summary>
        /// Id has no generated value and stays 0 until it is assigned.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [ColumnWidth(50)]
        [DisplayNameLocalized(39543)]
        public int Id
        {
            get { return this._id; }
            set { this._id = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [ColumnWidth(100)]
        [DisplayNameLocalized(39520)]
        public string Description
        {
            get { return this._description; }
            set { this._description = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [ColumnWidth(100)]
        [DisplayNameLocalized(39521)]
        public bool HasExpirationDate
        {
            // HasExpirationDate and HasProductionDate are independent flags. Nothing here ties
            // MinimumExpirationDays or ExpirationOption to HasExpirationDate being true.
            get { return this._hasExpirationDate; }
            set { this._hasExpirationDate = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [ColumnWidth(100)]
        [DisplayNameLocalized(39522)]
        public bool HasProductionDate
        {
            get { return this._hasProductionDate; }
            set { this._hasProductionDate = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [ColumnWidth(120)]
        [DisplayNameLocalized(39523)]
        public int MinimumExpirationDays
        {
            get { return this._minimumExpirationDays; }
            set { this._minimumExpirationDays = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [ColumnWidth(100)]
        [DisplayNameLocalized(39524)]
        [EnumCellTemplate(typeof(ItemMovementType), false, false)]
        public ItemMovementType MovementType
        {
            get { return this._movementType; }
            set { this._movementType = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [ColumnWidth(100)]
        [DisplayNameLocalized(39525)]
        [EnumCellTemplate(typeof(BatchMovementSuggestion), false, false)]
        public BatchMovementSuggestion MovementSuggestion
        {
            // The getter and setter only pass the value through, and no check ties the suggestion
            // to MovementType.
            get
            {
                return _movementSuggestion;
            }
            set
            {
                _movementSuggestion = value;
            }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [ColumnWidth(100)]
        [DisplayNameLocalized(40245)]
        [EnumCellTemplate(typeof(BatchExpirationOption), false, false)]
        public BatchExpirationOption ExpirationOption
        {
            get { return this._expirationOption; }
            set { this._expirationOption = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisibleInObject)]
        public bool UseAutoFill
        {
            get { return this._useAutoFill; }
            set { this._useAutoFill = value; }
        }
        #endregion Properties
    }
}
