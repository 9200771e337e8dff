/*
 * Holds one contract record as a plain property bag. Every value lives in a private backing field
 * with a pass-through accessor, and nothing is validated or recomputed on set. Attributes on the
 * class and on each property set list, quicksearch and report visibility, column width and
 * localized caption for each column. The record links to an Entity, an EntityContractGroup and an
 * EntityContractType, and two read-only properties flatten the linked Entity's KeyId and Name into
 * string columns.
 */
using Newtonsoft.Json;
using System;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    /// <summary>
    /// The UniqueKeyId attribute lists Id through nameof, so renaming Id carries over to the
    /// attribute automatically.
    /// </summary>
    [ClassTranslation(37492, 37492)]
    [UniqueKeyId(new string[] { nameof(Id) }, null)]
    public class EntityContract : ExtendableObject
    {
        private int _id;
        private Entity _contractEntity;
        private EntityContractGroup _contractGroup;
        private EntityContractType _contractType;
        private decimal _contractValue;
        private decimal _contractValueRp;
        private decimal _contractCostValue;
        private DateTime _startDate;
        private DateTime _endDate;
        private decimal _totalHours;
        private decimal _availableHours;
        private decimal _usedHours;
        private string _observation;
        private Guid _covenantId;
        private bool _canceled;

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
        [DisplayNameLocalized(4300, null)]
        [ColumnWidth(50)]
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        // Flagged IgnoreInList, unlike ContractEntityKeyId and ContractEntityName below, which
        // carry InLists and expose this object's KeyId and Name as separate string columns.
        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        [DisplayNameLocalized(37485, null)]
        [ColumnWidth(50)]
        public Entity ContractEntity
        {
            get { return _contractEntity; }
            set { _contractEntity = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
        [DisplayNameLocalized(4251, null)]
        [ColumnWidth(120)]
        [JsonIgnore]
        [EntityModelIgnore]
        public string ContractEntityKeyId
        {
            // Reads through _contractEntity with no null check, so ContractEntity must be set
            // before this getter runs or it throws NullReferenceException. JsonIgnore keeps this
            // derived value out of Newtonsoft JSON, so it always reflects the Entity currently
            // assigned.
            get { return _contractEntity.KeyId; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
        [DisplayNameLocalized(4256, null)]
        [ColumnWidth(75)]
        [JsonIgnore]
        [EntityModelIgnore]
        public string ContractEntityName
        {
            // Same rule as ContractEntityKeyId: the getter follows whatever Entity is assigned at
            // read time and throws when none is.
            get { return _contractEntity.Name; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
        [DisplayNameLocalized(37490, null)]
        [ColumnWidth(75)]
        public EntityContractGroup ContractGroup
        {
            get { return _contractGroup; }
            set { _contractGroup = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
        [DisplayNameLocalized(37491, null)]
        [ColumnWidth(75)]
        public EntityContractType ContractType
        {
            get { return _contractType; }
            set { _contractType = value; }
        }

        // ContractValue, ContractValueRP and ContractCostValue are three independent decimals
        // rendered through AmountCellTemplate, and no code here relates one to another.
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
        [DisplayNameLocalized(36929, null)]
        [ColumnWidth(75)]
        [AmountCellTemplate]
        public decimal ContractValue
        {
            get { return _contractValue; }
            set { _contractValue = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
        [DisplayNameLocalized(33905, null)]
        [ColumnWidth(75)]
        [AmountCellTemplate]
        public decimal ContractValueRP
        {
            get { return _contractValueRp; }
            set { _contractValueRp = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
        [DisplayNameLocalized(37534, null)]
        [ColumnWidth(75)]
        [AmountCellTemplate]
        public decimal ContractCostValue
        {
            get { return _contractCostValue; }
            set { _contractCostValue = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
        [DisplayNameLocalized(31842, null)]
        [ColumnWidth(75)]
        public DateTime StartDate
        {
            // StartDate and EndDate are not checked against each other, so an EndDate earlier than
            // StartDate is stored as given, and an unset date stays at DateTime.MinValue.
            get { return _startDate; }
            set { _startDate = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
        [DisplayNameLocalized(31843, null)]
        [ColumnWidth(75)]
        public DateTime EndDate
        {
            get { return _endDate; }
            set { _endDate = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports | BrowsableFlagTypes.IgnoreInList)]
        [DisplayNameLocalized(32897, null)]
        [ColumnWidth(75)]
        public string Observation
        {
            get { return _observation; }
            set { _observation = value; }
        }

        // TotalHours, UsedHours and AvailableHours carry no display attributes and are stored
        // separately, and AvailableHours is not computed from the other two. For example, setting
        // TotalHours to 40 and UsedHours to 12 leaves AvailableHours at its previous value, which
        // is 0 on a new instance.
        public decimal TotalHours
        {
            get { return _totalHours; }
            set { _totalHours = value; }
        }

        public decimal UsedHours
        {
            get { return _usedHours; }
            set { _usedHours = value; }
        }

        public decimal AvailableHours
        {
            get { return _availableHours; }
            set { _availableHours = value; }
        }

        // Carries none of the display attributes that the listed columns have.
        public Guid CovenantId
        {
            get { return _covenantId; }
            set { _covenantId = value; }
        }

        // A plain flag that defaults to false; setting it changes no other field in this class.
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
        [DisplayNameLocalized(12209, null)]
        [ColumnWidth(75)]
        public bool Canceled
        {
            get { return _canceled; }
            set { _canceled = value; }
        }
    }
}
