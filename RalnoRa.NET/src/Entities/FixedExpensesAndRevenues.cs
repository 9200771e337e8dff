/*
 * Holds one expense or revenue record as private fields behind plain get/set properties, with no
 * validation or derived values. Attributes on the properties choose which ones appear in lists and
 * quick searches, with their localized captions, column widths and cell templates. Change tracking
 * works in two steps: the constructor stores a hash of all fields, and HasChanges later recomputes
 * that hash and compares. Because the hash is taken while every field still has its default value,
 * a record that is filled through setters after construction will normally report changes.
 */
using System;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Recurring or one-off expense or revenue, keyed by Id for unique-key handling.
    /// </summary>
    [UniqueKeyId(new[] { "Id" }, null)]
    [ClassTranslation(35325)]
    public class FixedExpensesAndRevenues : ExtendableObject
    {
        // Hash of the field values taken in the constructor; HasChanges compares against it.
        private int _initialHashCode;

        // Id is the only property named in the class's UniqueKeyId attribute.
        private int _id;
        private int _businessAccountId;
        private string _name;
        private DateTime _creationDate;
        private DateTime _paymentDate;
        private int _entityType;
        // Unlike the other identifiers, which are ints, the entity key is held as a string.
        private string _entityKeyId;
        private int _accountHeadingId;
        private int _accountCategoryId;
        private int _balanceType;
        // Amount is kept as decimal so that money values avoid binary rounding.
        private decimal _amount;        
        private int _currencyId;
        // The rate pairs with CurrencyId. The class itself applies no conversion.
        private decimal _currencyRate;
        private string _docReferences;
        private int _documentTypeId;
        private int _documentSerieId;
        private int _documentNumber;
        private bool _isPending;
        private bool _hasDocument;
        private bool _isPaused;
        
        // The fields from here on describe the recurrence: its type, date range, interval values,
        // and the last and next movement dates.
        private bool _isPeriodic;
        // Nothing in this class advances the movement dates; they change only through their
        // setters.
        private DateTime _lastMovementDate;
        private DateTime _nextMovementDate;
        // The recurrence values are stored as given, with no check that FinalDate follows
        // InitialDate or that the interval values are positive.
        private int _recurrenceType;
        private DateTime _initialDate;
        private DateTime _finalDate;
        private int _dailyValue;
        private int _onEach;

        // The initial hash is computed from defaults: zero for numbers, null for strings,
        // DateTime.MinValue for dates and false for flags.
        public FixedExpensesAndRevenues()
        {
            _initialHashCode = ComputeStateHash();
        }

        // Id is offered in quick searches but is not a list column.
        [BrowsableFlags(BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(14264)]
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists)]
        [DisplayNameLocalized(35302)]
        [ColumnWidth(150)]
        [BusinessAccountCellTemplate]
        public int BusinessAccountId
        {
            get { return _businessAccountId; }
            set { _businessAccountId = value; }
        }

        // Name is the only property here shown both as a list column and in quick searches.
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(827)]
        [ColumnWidth(200)]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists)]
        [DisplayNameLocalized(31456)]
        [AccountHeadingCellTemplate]
        [ColumnWidth(150)]
        public int AccountHeadingId
        {
            get { return _accountHeadingId; }
            set { _accountHeadingId = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists)]
        [DisplayNameLocalized(31457)]
        [AccountCategoryCellTemplate]
        [ColumnWidth(150)]
        public int AccountCategoryId
        {
            get { return _accountCategoryId; }
            set { _accountCategoryId = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists)]
        [DisplayNameLocalized(35216)]
        [DateCellTemplate]
        public DateTime CreationDate
        {
            get { return _creationDate; }
            set { _creationDate = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists)]
        [DisplayNameLocalized(35059)]
        [DateCellTemplate]
        public DateTime PaymentDate
        {
            get { return _paymentDate; }
            set { _paymentDate = value; }
        }

        // The movement dates and the properties below them, up to IsPeriodic, carry no display
        // attributes, unlike the list columns above.
        public DateTime LastMovementDate
        {
            get { return _lastMovementDate; }
            set { _lastMovementDate = value; }
        }

        public DateTime NextMovementDate
        {
            get { return _nextMovementDate; }
            set { _nextMovementDate = value; }
        }

        public int EntityType
        {
            get { return _entityType; }
            set { _entityType = value; }
        }
        
        public string EntityKeyId
        {
            get { return _entityKeyId; }
            set { _entityKeyId = value; }
        }
                
        [BrowsableFlags(BrowsableFlagTypes.InLists)]
        [DisplayNameLocalized(20056)]
        [BalanceTypeCellTemplate]
        [ColumnWidth(150)]
        public int BalanceType
        {
            get { return _balanceType; }
            set { _balanceType = value; }
        }
        
        [BrowsableFlags(BrowsableFlagTypes.InLists)]
        [AmountCellTemplate(IsPrice = true)]
        [DisplayNameLocalized(14467)]
        public decimal Amount
        {
            get { return _amount; }
            set { _amount = value; }
        }

        public int CurrencyId
        {
            get { return _currencyId; }
            set { _currencyId = value; }
        }

        public decimal CurrencyRate
        {
            get { return _currencyRate; }
            set { _currencyRate = value; }
        }

        public string DocReferences
        {
            get { return _docReferences; }
            set { _docReferences = value; }
        }

        public int DocumentTypeId
        {
            get { return _documentTypeId; }
            set { _documentTypeId = value; }
        }

        public int DocumentSerieId
        {
            get { return _documentSerieId; }
            set { _documentSerieId = value; }
        }

        public int DocumentNumber
        {
            get { return _documentNumber; }
            set { _documentNumber = value; }
        }

        public bool IsPending
        {
            get { return _isPending; }
            set { _isPending = value; }
        }

        public bool HasDocument
        {
            get { return _hasDocument; }
            set { _hasDocument = value; }
        }

        // IsPeriodic is the only recurrence setting marked for lists; the remaining schedule
        // fields stay hidden.
        [BrowsableFlags(BrowsableFlagTypes.InLists)]
        [DisplayNameLocalized(31485)]
        [ColumnWidth(100)]
        public bool IsPeriodic
        {
            get { return _isPeriodic; }
            set { _isPeriodic = value; }
        }

        public bool IsPaused
        {
            get { return _isPaused; }
            set { _isPaused = value; }
        }

        public int RecurrenceType
        {
            get { return _recurrenceType; }
            set { _recurrenceType = value; }
        }

        public DateTime InitialDate
        {
            get { return _initialDate; }
            set { _initialDate = value; }
        }

        public DateTime FinalDate
        {
            get { return _finalDate; }
            set { _finalDate = value; }
        }

        public int DailyValue
        {
            get { return _dailyValue; }
            set { _dailyValue = value; }
        }

        public int OnEach
        {
            get { return _onEach; }
            set { _onEach = value; }
        }

        // Shallow copy. Strings are immutable, and every other field is a value type, so the copy
        // shares no mutable state with the original.
        public FixedExpensesAndRevenues Clone()
        {
            // MemberwiseClone also copies _initialHashCode, so a clone compares against the
            // source's construction-time state and not against its state at the moment of cloning.
            // For example, cloning a filled record gives a copy whose HasChanges is already true.
            return (FixedExpensesAndRevenues)this.MemberwiseClone();
        }

        // Reports a change whenever the current hash of the field values differs from the stored initial one.
        public bool HasChanges()
        {
            // For example, a new object gets Amount set to 50m; the recomputed hash then differs
            // from the one stored with Amount at 0m, so this returns true. Setting Amount back to
            // 0m restores the default state and returns false again.
            if (this._initialHashCode != this.ComputeStateHash())
            {
                return true;
            }

            return false;
        }

        private int ComputeStateHash()
        {
            // Every field except _initialHashCode goes into the hash. A new field must be added to
            // this list, or changes to it will never show up in HasChanges.
            return Hash.OfValues(_id, _businessAccountId, _name, _creationDate, _paymentDate, _entityType, _entityKeyId,
                _accountHeadingId, _accountCategoryId, _balanceType, _amount, _currencyId, _currencyRate, _docReferences,
                _documentTypeId, _documentSerieId, _documentNumber, _isPending, _hasDocument, _isPaused, _isPeriodic,
                _lastMovementDate, _nextMovementDate, _recurrenceType, _initialDate, _finalDate, _dailyValue, _onEach);
        }
    }
}
