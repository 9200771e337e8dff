/*
 * Holds one bank payment (account, cheque sequence, deferred date, amount, bank, and digital
 * archive links) tied to a document by type, series and number. Also defines PaymentConfigBE, a
 * one-flag payment setting stored as JSON through IConfig. PaymentBankDetail tracks edits by
 * hashing its fields: the constructor stores the hash of the default state, and HasChanges
 * compares a fresh hash against it. Attributes on several properties control list columns,
 * captions and quick search.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using System.Drawing;
using System.IO;
using RalnoRa.Utils;
using Newtonsoft.Json;

namespace RalnoRa.Entities
{
    public class PaymentBankDetail
    {
        /// <summary>
        /// Hash of the field values at construction time. Nothing refreshes it, so any value set
        /// after construction, including by a loader or an object initializer, makes HasChanges
        /// return true.
        /// </summary>
        private int _initialHashCode;
        private Guid _guid;
        private int _type;
        private int _number;
        private int _serieId;
        private int _documentTypeId;
        private int _paymenTypeId;
        private string _paymentMechanism;
        private DateTime _deferredDate;
        private string _accountNumber;
        private string _checkSequenceNumber;
        private decimal _amount;
        private string _observation;
        private Guid _imageGuid;
        private string _bankKeyId;
        private string _bankDescription;
        private int _businessAccountId;

        private Tuple<DigitalArchiveDirectory, List<DigitalArchive>> _digitalArchive;

        public PaymentBankDetail()
        {
            // Taken before _businessAccountId is assigned; this changes nothing, since an int
            // field already starts at 0.
            _initialHashCode = ComputeStateHash();
            _businessAccountId = 0;
        }

        /// <summary>
        /// Folds each field into a running hash that starts at 17 and is multiplied by 31 at each
        /// step; unchecked lets the multiplication wrap on overflow instead of throwing. Example
        /// step: a running value of 527 with _type 2 gives 527 * 31 + 2 = 16339. ImageBitmap and
        /// Picture are not included, so changing them does not count as a change.
        /// </summary>
        private int ComputeStateHash()
        {
            unchecked
            {
                int hash = 17;
                hash = hash * 31 + _guid.GetHashCode();
                hash = hash * 31 + _type;
                hash = hash * 31 + _number;
                hash = hash * 31 + _serieId;
                hash = hash * 31 + _documentTypeId;
                hash = hash * 31 + _paymenTypeId;
                hash = hash * 31 + (_paymentMechanism == null ? 0 : _paymentMechanism.GetHashCode());
                hash = hash * 31 + _deferredDate.GetHashCode();
                hash = hash * 31 + (_accountNumber == null ? 0 : _accountNumber.GetHashCode());
                hash = hash * 31 + (_checkSequenceNumber == null ? 0 : _checkSequenceNumber.GetHashCode());
                hash = hash * 31 + _amount.GetHashCode();
                hash = hash * 31 + (_observation == null ? 0 : _observation.GetHashCode());
                hash = hash * 31 + _imageGuid.GetHashCode();
                hash = hash * 31 + (_bankKeyId == null ? 0 : _bankKeyId.GetHashCode());
                hash = hash * 31 + (_bankDescription == null ? 0 : _bankDescription.GetHashCode());
                hash = hash * 31 + _businessAccountId;
                hash = hash * 31 + EntityBusinessAccountId;
                // Tuple combines the hashes of its two items, and List<T> keeps the default
                // reference-based hash. Replacing the list therefore changes the result, while
                // adding or removing items in the same list does not.
                hash = hash * 31 + (_digitalArchive == null ? 0 : _digitalArchive.GetHashCode());
                return hash;
            }
        }

        /// <summary>
        /// The strings match the DocumentTypeId, SerieId and Number property names, so keep them in
        /// step if those properties are renamed.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [ColumnWidth(100)]
        [DisplayNameLocalized(39963)]
        [EntityLinkCellTemplate("DocumentTypeId", DocTypeField.Id, "SerieId", "Number")]
        public string DocumentIdentifier
        {
            get
            {
                // Rebuilt on every read from the current type, series and number, so it follows
                // later edits to those fields.
                var docId = new DocumentIdentifier(_documentTypeId, _serieId, _number);
                return docId.StringIdentifier;
            }
        }

        public Guid Guid
        {
            get { return _guid; }
            set { _guid = value; }
        }

        public int Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public int Number
        {
            get { return _number; }
            set { _number = value; }
        }

        public int SerieId
        {
            get { return _serieId; }
            set { _serieId = value; }
        }

        public int DocumentTypeId
        {
            get { return _documentTypeId; }
            set { _documentTypeId = value; }
        }

        public int PaymenTypeId
        {
            get { return _paymenTypeId; }
            set { _paymenTypeId = value; }
        }

        public string PaymentMechanism
        {
            get { return _paymentMechanism; }
            set { _paymentMechanism = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(32054)]
        [DateCellTemplate(false, false)]
        [ColumnWidth(100)]
        public DateTime DeferredDate
        {
            get { return _deferredDate; }
            set { _deferredDate = value; }
        }

        public string Observation
        {
            get { return _observation; }
            set { _observation = value; }
        }

        public Guid ImageGuid
        {
            get { return _imageGuid; }
            set { _imageGuid = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(39964)]
        [ColumnWidth(100)]
        public string BankKeyId
        {
            get { return _bankKeyId; }
            set { _bankKeyId = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(31266)]
        [ColumnWidth(150)]
        public string BankDescription
        {
            get { return _bankDescription; }
            set { _bankDescription = value; }
        }
        
        [DisplayNameLocalized(38082)]
        [ColumnWidth(100)]
        public string AccountNumber
        {
            get { return _accountNumber; }
            set { _accountNumber = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(38083)]
        [ColumnWidth(150)]
        public string CheckSequenceNumber
        {
            get { return _checkSequenceNumber; }
            set { _checkSequenceNumber = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(34624)]
        [AmountCellTemplate(true)]
        public decimal Amount
        {
            get { return _amount; }
            set { _amount = value; }
        }

        public System.Drawing.Bitmap ImageBitmap { get; set; }
        public Stream Picture { get; set; }

        public int BusinessAccountId
        {
            get { return _businessAccountId; }
            set { _businessAccountId = value; }
        }

        /// <summary>
        /// An auto-property with no backing field of its own, yet it feeds the change hash like the
        /// fields.
        /// </summary>
        public int EntityBusinessAccountId { get; set; }

        [Browsable(false)]
        public Tuple<DigitalArchiveDirectory, List<DigitalArchive>> DigitalArchive
        {
            get { return _digitalArchive; }
            set { _digitalArchive = value; }
        }

        /// <summary>
        /// Shallow copy: the clone shares ImageBitmap, Picture and the DigitalArchive tuple with
        /// the original. It also inherits the original's _initialHashCode, so its HasChanges still
        /// compares against the original's construction-time state.
        /// </summary>
        public PaymentBankDetail Clone()
        {
            return (PaymentBankDetail)MemberwiseClone();
        }

        /// <summary>
        /// True when the hash of the current field values differs from the value captured in the constructor.
        /// </summary>
        public bool HasChanges()
        {
            // Only values are compared, so setting every field back to its construction-time value
            // makes this false again.
            if (_initialHashCode != ComputeStateHash())
                return true;
            else
                return false;
        }
    }

    /// <summary>
    /// Stored under the fixed Id "PAYMENTCONFIG" with an empty SecondaryId; AccumulateValue is its
    /// only setting.
    /// </summary>
    public class PaymentConfigBE : IConfig
    {
        private bool _accumulateValue;

        public bool AccumulateValue
        {
            get { return _accumulateValue; }
            set { _accumulateValue = value; }
        }

        public string Id
        {
            get { return "PAYMENTCONFIG"; }
        }

        public string SecondaryId
        {
            get { return ""; }
        }

        public PaymentConfigBE(){}

        public PaymentConfigBE (bool accumulateValue)
        {
            AccumulateValue = accumulateValue;
        }
        
        public string Serialize()
        {
            return this == null ? "" : JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Returns false and keeps the current AccumulateValue when parsing throws or yields null.
        /// A JSON object without the key deserializes to false through the parameterless
        /// constructor, and that false is copied in.
        /// </summary>
        public bool Deserialize(string objectString)
        {
            PaymentConfigBE paymentConfig;

            try
            {
               paymentConfig = JsonConvert.DeserializeObject<PaymentConfigBE>(objectString);
            }
            catch (Exception)
            {
                return false;
            }

            if (paymentConfig != null)
            {
                AccumulateValue = paymentConfig.AccumulateValue;
                return true;
            }

            return false;
        }
    }

}
