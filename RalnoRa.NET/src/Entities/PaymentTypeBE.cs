/*
 * Describes a payment type: id, description, flags, mechanism text, group, linked account,
 * currency and cashier ids, sort order, image name and a set of Br-prefixed ids and description.
 * Attributes control which properties appear in lists and quick searches. The Holder properties
 * turn bool flags into translated text for display, and GenerateMBReference is derived from two
 * stored flags. Currency looks up the linked currency through a data provider on each call.
 */
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using System;
using System.ComponentModel;

namespace RalnoRa.Entities
{
    [UniqueKeyId(new string[] { "Id" })]
    [ClassTranslation(31505)]
    [DataSyncProvider(typeof(RalnoRa.DataSync.Syncers.PaymentTypeSynchronizer))]
    public class PaymentTypeBE : ExtendableObject
    {
        private int _id;
        private string _description;
        private bool _requiresExchange;
        private bool _sendToCheckingAccount;
        private DateTime _syncStamp;
        private string _paymentMechanism;
        private int _group;
        private int _businessAccountId;
        private bool _visibleDelivery;
        private int _currencyId;
        private int _sortOrder;
        private int _cashierAccountId;
        private string _imageName;
        private bool _issueDirectDebit;
        private bool _inactive;
        private bool _generateMBReference;
        private int _brPaymentTypeId;
        private int _brPaymentTypeProviderId;
        private string _brPaymentTypeDescription;

        public PaymentTypeBE()
        {

            // SyncStamp starts at the local time the object is built.
            _syncStamp = DateTime.Now;
            // PaymentMechanism is stored as text; a new instance starts with the name of the NA
            // enum member.
            _paymentMechanism = RalnoRa.Utils.PaymentMechanism.NA.ToString();
            _currencyId = 0;
            _businessAccountId = 0;
        }

        // Chains to the parameterless constructor first, so its defaults are in place before the
        // three given values are applied.
        public PaymentTypeBE(int id, string description, bool requiresExchange) : this()
        {
            Id = id;
            Description = description;
            RequiresExchange = requiresExchange;
        }

        [Browsable(true)]
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(31556)]
        [ColumnWidth(60)]
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        [Browsable(true)]
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(31557)]
        [ColumnWidth(180)]
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        [Browsable(false)]
        public bool RequiresExchange
        {
            get { return _requiresExchange; }
            set { _requiresExchange = value; }
        }

        [Browsable(true)]
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(31558)]
        public string RequiresExchangeHolder
        {
            // Returns one of two translated strings, chosen by RequiresExchange. The empty setter
            // discards any assigned value, so the shown text always follows the flag.
            get
            {
                if (_requiresExchange)
                    return Language.Translate(22);
                return Language.Translate(23);
            }
            set { }
        }

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        [DisplayNameLocalized(31559)]
        public bool SendToCheckingAccount
        {
            get { return _sendToCheckingAccount; }
            set { _sendToCheckingAccount = value; }
        }

        [Browsable(true)]
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(31559)]
        public string SendToCheckingAccountHolder
        {
            // Same pattern as RequiresExchangeHolder, driven by SendToCheckingAccount. It uses the
            // same display-name key as SendToCheckingAccount, so both share a header text.
            get
            {
                if (_sendToCheckingAccount)
                    return Language.Translate(22);
                return Language.Translate(23);
            }
            set { }
        }

        [Browsable(false)]
        public DateTime SyncStamp
        {
            get { return _syncStamp; }
            set { _syncStamp = value; }
        }

        [Browsable(true)]
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(31560)]
        public string PaymentMechanism
        {
            get { return _paymentMechanism; }
            set { _paymentMechanism = value; }
        }

        [Browsable(true)]
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(31561)]
        [ColumnWidth(80)]
        public int Group
        {
            get { return _group; }
            set { _group = value; }
        }

        [Browsable(false)]
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(34117)]
        [BusinessAccountCellTemplate]
        public int BusinessAccountId
        {
            get { return _businessAccountId; }
            set { _businessAccountId = value; }
        }

        [Browsable(false)]
        public bool VisibleDelivery
        {
            get { return _visibleDelivery; }
            set { _visibleDelivery = value; }
        }

        [Browsable(false)]
        public int CurrencyId
        {
            get { return _currencyId; }
            set { _currencyId = value; }
        }

        [Browsable(false)]
        public int SortOrder
        {
            get { return _sortOrder; }
            set { _sortOrder = value; }
        }

        [Browsable(false)]
        public int CashierAccountId
        {
            get { return _cashierAccountId; }
            set { _cashierAccountId = value; }
        }

        [Browsable(false)]
        public string ImageName
        {
            get { return _imageName; }
            set { _imageName = value; }
        }

        [Browsable(false)]
        public bool IssueDirectDebit
        {
            get { return _issueDirectDebit; }
            set { _issueDirectDebit = value; }
        }

        [Browsable(true)]
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(38783)]
        [ColumnWidth(80)]
        public bool Inactive
        {
            get { return _inactive; }
            set { _inactive = value; }
        }

        // The getter returns true only when both the stored flag and SendToCheckingAccount are
        // true, while the setter stores the raw flag. Example: setting it to true while
        // SendToCheckingAccount is false reads false; switching SendToCheckingAccount on then
        // reads true without setting this again.
        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible )]
        [DisplayNameLocalized(40066)]
        [ColumnWidth(80)]
        public bool GenerateMBReference
        {
            get { return _generateMBReference && _sendToCheckingAccount; }
            set { _generateMBReference = value; }
        }

        [Browsable(false)]
        public int BrPaymentTypeId
        {
            get { return _brPaymentTypeId; }
            set { _brPaymentTypeId = value; }
        }

        [Browsable(false)]
        public int BrPaymentTypeProviderId
        {
            get { return _brPaymentTypeProviderId; }
            set { _brPaymentTypeProviderId = value; }
        }

        [Browsable(false)]
        public string BrPaymentTypeDescription
        {
            get { return _brPaymentTypeDescription; }
            set { _brPaymentTypeDescription = value; }
        }

        // MemberwiseClone copies fields one by one. Every field declared here is a value type or a
        // string, so edits to the copy do not reach the original; fields of the ExtendableObject
        // base are copied the same way, with any references shared.
        public PaymentTypeBE Clone()
        {
            return (PaymentTypeBE)this.MemberwiseClone();
        }

        // The text is the id and the description separated by a space, so id 3 with description
        // Cash gives "3 Cash".
        public override string ToString()
        {
            return string.Format("{0} {1}", _id, _description);
        }

        /// <summary>
        /// The currency the payment type is paid in, read from the current database.
        /// </summary>
        public DocumentCurrencyBE Currency()
        {
            // A new provider is created and queried on every call, so nothing is cached here. The
            // lookup uses CurrencyId, which a new instance sets to 0.
            return new RalnoRa.Data.CurrencyProvider().Get(this.CurrencyId);
        }
    }
}
