/*
 * Groups bank receipts into one numbered remittance with its bank, date, total, SEPA sequence type
 * and local instrument code. Each instance gets a fresh Guid and two empty receipt lists when it
 * is constructed. Setting Type looks up the matching document-type configuration in a global list.
 * DocumentIdentifier then builds the displayed code from that configuration's KeyId, the series
 * and the number. Total, Deleted and Exported are plain stored values and are not derived from the
 * receipts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    [ClassTranslation(36347)]
    public class BankRemittance
    {
        #region Variables

        private Guid _guid;
        private bool _isNew;
        private XConfigDocumentsTypesBE _typeEntity;
        private List<BankReceipt> _listBankReceipt;
        /// <summary>
        /// Kept as a second list, separate from ListBankReceipt. This class never copies one into
        /// the other, so whatever this list should hold must be placed there by the caller.
        /// </summary>
        private List<BankReceipt> _originalListBankReceipt;

        private int _bankId;
        private int _number;
        private int _serie;
        private int _type;
        private DateTime _date;
        private decimal _total;
        private string _observations;
        private bool _deleted;
        private bool _exported;
        private BankAccount _bankAccount;
        private int _numCopies;

        // ## SEPA
        /// <summary>
        /// Trasfer type.
        /// </summary>
        private SepaSequenceType _sequenceType;
        /// <summary>
        /// Local Instrument Code.
        /// </summary>
        private LocalInstrumentCode _localInstrumentCode;

        #endregion Variables

        #region Construtores

        public BankRemittance()
        {
            // Every instance starts with a new random Guid, and assigning Guid replaces it. IsNew
            // is not set here, so it starts false.
            _guid = Guid.NewGuid();
            _listBankReceipt = new List<BankReceipt>();
            _originalListBankReceipt = new List<BankReceipt>();
        }

        #endregion Construtores

        #region Propertyes

        /// <summary>
        /// Guid, IsNew and OriginalListBankReceipt are hidden from property grids through
        /// Browsable(false). The other properties use BrowsableFlags to choose whether they appear
        /// in lists and quick searches.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public Guid Guid
        {
            get { return _guid; }
            set { _guid = value; }
        }

        [System.ComponentModel.Browsable(false)]
        public bool IsNew
        {
            get { return _isNew; }
            set { _isNew = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public List<BankReceipt> ListBankReceipt
        {
            get { return _listBankReceipt; }
            set { _listBankReceipt = value; }
        }

        [System.ComponentModel.Browsable(false)]
        public List<BankReceipt> OriginalListBankReceipt
        {
            get { return _originalListBankReceipt; }
            set { _originalListBankReceipt = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public virtual XConfigDocumentsTypesBE TypeEntity
        {
            get { return _typeEntity; }
            set { _typeEntity = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [ColumnWidth(150)]
        [DisplayNameLocalized(36348)]
        public string DocumentIdentifier
        {
            get 
            {
                // Reads TypeEntity.KeyId, so TypeEntity must already be resolved, normally by
                // setting Type to an id that exists in the global list. Example: KeyId "RB", Serie
                // 2 and Number 15 give "RB 2/15".
                return TypeEntity.KeyId + " " + Serie.ToString() + "/" + Number.ToString();
            }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [ColumnWidth(100)]
        [DisplayNameLocalized(36349)]
        public int BankId
        {
            get { return _bankId; }
            // BankId is a plain int kept apart from the BankAccount object, and setting one does
            // not change the other.
            set { _bankId = value; }
        }

        // ## - Id of the emitter`s bank account
        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public BankAccount BankAccount
        {
            get { return _bankAccount; }
            set { _bankAccount = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public int Number
        {
            get { return _number; }
            set { _number = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public int Serie
        {
            get { return _serie; }
            set { _serie = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public int Type
        {
            get { return _type; }
            set
            {
                _type = value;
                // FirstOrDefault leaves TypeEntity null when no configuration has this id; if
                // several configurations share the id, the first in list order wins. Setting
                // TypeEntity directly does not update Type, so the two can disagree.
                _typeEntity = GlobalVars.GlobalListXConfigDocumentsTypes.FirstOrDefault(x => x.Id == _type);
            }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [ColumnWidth(130)]
        [DisplayNameLocalized(36350)]
        public DateTime Date
        {
            get { return _date; }
            set { _date = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [ColumnWidth(150)]
        [DisplayNameLocalized(36351)]
        public decimal Total
        {
            get { return _total; }
            set { _total = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public string Observations
        {
            get { return _observations; }
            set { _observations = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [ColumnWidth(90)]
        [DisplayNameLocalized(36352)]
        public bool Deleted
        {
            get { return _deleted; }
            set { _deleted = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [ColumnWidth(90)]
        [DisplayNameLocalized(36353)]
        public bool Exported
        {
            get { return _exported; }
            set { _exported = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public int NumCopies
        {
            get { return _numCopies; }
            set { _numCopies = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public SepaSequenceType SequenceType
        {
            // SequenceType and LocalInstrumentCode are only stored here, and each holds its enum's
            // zero value until it is set.
            get { return _sequenceType; }
            set { _sequenceType = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public LocalInstrumentCode LocalInstrumentCode
        {
            get { return _localInstrumentCode; }
            set { _localInstrumentCode = value; }
        }

        #endregion Propertyes
    }
}
