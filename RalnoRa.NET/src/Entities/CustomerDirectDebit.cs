/*
 * Holds one customer's direct debit mandate record: identifiers, description, signature date,
 * linked entity, business account and bank account keys, a status and two flags. Each property
 * passes straight through to its private field. The attributes carry display metadata such as
 * localized label ids, default visibility, column width, sort mode and which entity type a key
 * points to. Only the constructor gives values that differ from type defaults.
 */
using System;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    public class CustomerDirectDebit
    {
        #region priv vars

        private string _endToEndId;
        private string _description;
        private string _mandateId;
        private string _extraReference;
        private DateTime _dateOfSignature;
        private string _entityKeyId;
        private int _businessAccountId;
        private int _entityBankAccountId;
        private DirectDebitStatus _status;
        private bool _frstStatus;
        private bool _isNew;

        #endregion

        #region ctor

        public CustomerDirectDebit()
        {
            // Each new instance gets a fresh GUID in "N" format (32 hex digits, no hyphens) as its
            // end-to-end identifier, which the setter can still overwrite.
            _endToEndId = Guid.NewGuid().ToString("N");
            // New mandates start as Inactive, while every other field keeps its type default, so
            // _frstStatus and _isNew are false until set.
            _status = DirectDebitStatus.Inactive;
        }

        #endregion

        #region public properties

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        [DisplayNameLocalized(38405)]
        public string EndToEndId
        {
            get { return _endToEndId; }
            set { _endToEndId = value; }
        }

        [DisplayNameLocalized(38406)]
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        [DisplayNameLocalized(38407)]
        public string MandateId
        {
            get { return _mandateId; }
            set { _mandateId = value; }
        }


        [DisplayNameLocalized(38844)]
        public string ExtraReference
        {
            get { return _extraReference; }
            set { _extraReference = value; }
        }

        /// <summary>
        /// The constructor does not set DateOfSignature, so an unsigned record holds
        /// default(DateTime).
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        [DisplayNameLocalized(38408)]
        public DateTime DateOfSignature
        {
            get { return _dateOfSignature; }
            set { _dateOfSignature = value; }
        }
        /// <summary>
        /// EntityKeyId is a string key, while the business and bank account links below are ints,
        /// and all three use the string-number custom sort mode.
        /// </summary>
        [EntityType(typeof(Entity), "EntityKeyId", true)]
        [EntityLinkCellTemplate(typeof(Entity), null)]
        [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.StringNumber)]
        [DisplayNameLocalized(31912)]
        [ColumnWidth(75)]
        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        public string EntityKeyId
        {
            get { return _entityKeyId; }
            set { _entityKeyId = value; }
        }

        [EntityType(typeof(BusinessAccount), "BusinessAccountId", true)]
        [EntityLinkCellTemplate(typeof(BusinessAccount), null)]
        [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.StringNumber)]
        [DisplayNameLocalized(31337)]
        public int BusinessAccountId
        {
            get { return _businessAccountId; }
            set { _businessAccountId = value; }
        }

        [EntityType(typeof(BankAccount), "EntityBankAccountId", true)]
        [EntityLinkCellTemplate(typeof(BankAccount), null)]
        [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.StringNumber)]
        [DisplayNameLocalized(38409)]
        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        public int EntityBankAccountId
        {
            get { return _entityBankAccountId; }
            set { _entityBankAccountId = value; }
        }

        [EnumCellTemplate(typeof(Utils.DirectDebitStatus), false, false)]
        [DisplayNameLocalized(38410)]
        public DirectDebitStatus Status
        {
            get { return _status; }
            set { _status = value; }
        }

        [DisplayNameLocalized(38412)]
        public bool FrstStatus
        {
            get { return _frstStatus; }
            set { _frstStatus = value; }
        }

        /// <summary>
        /// IsNew is hidden by default and is never set here, so callers must mark new records
        /// themselves.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        public bool IsNew
        {
            get { return _isNew; }
            set { _isNew = value; }
        }

        #endregion
    }
}
