/*
 * Holds one receipt body entry: identifiers and GUIDs, dates, currency, amounts and a list of tax
 * details, plus read-only properties that format or derive values from those fields. The
 * constructor creates an empty tax-detail list and then records a state hash. HasChanges
 * recomputes the hash over every backing field and settable property and compares it with that
 * baseline. Clone makes a shallow copy that shares the list and TaxDetailHolder and keeps the same
 * baseline.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Utils;

    /// <summary>
    /// BackOffice Receipt Body.
    /// </summary>
    public class ReceiptBodyBE
    {
        #region Fields

        private int _initialHashCode;

        private int _id;

        private int _idHeader;

        private int _documentTypeId;

        private int _serieId;

        private int _number;

        private DateTime _creationDate;

        private string _documentTypeDescription;

        private int _currencyId;

        private decimal _currencyRate;

        private DateTime _dueDate;

        private decimal _total;

        private decimal _dueValue;

        private decimal _netAmount;

        private List<ReceiptTaxDetailBE> _receiptTaxDetailList;

        private decimal _toPayValueHolder;

        private bool _signedToPayHolder;

        private decimal _totalIncome;

        private decimal _totalTaxes;

        private decimal _holdingTaxValue;

        private decimal _totalHoldingTaxes;

        private string _entityKeyId;

        private string _entityDescription;

        /// <summary>
        /// Public field with no property wrapper, yet still one of the ComputeStateHash inputs;
        /// Clone copies the reference, not the object.
        /// </summary>
        public ReceiptTaxDetailBE TaxDetailHolder;

        private Guid _documentGuid;

        private Guid _guid;

        private Guid _parentGuid;
        #endregion

        #region Construtor

        public ReceiptBodyBE()
        {
            // Created before the baseline hash, so the hash includes this list and the list is
            // never null on a new instance.
            _receiptTaxDetailList = new List<ReceiptTaxDetailBE>();
            // Baseline for HasChanges, taken after the list exists and while every other field is
            // at its default.
            _initialHashCode = ComputeStateHash();
        }

        #endregion

        #region Properties

        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public int IdHeader
        {
            get
            {
                return _idHeader;
            }
            set
            {
                _idHeader = value;
            }
        }

        public int DocumentTypeId
        {
            get
            {
                return _documentTypeId;
            }
            set
            {
                _documentTypeId = value;
            }
        }

        public int SerieId
        {
            get
            {
                return _serieId;
            }
            set
            {
                _serieId = value;
            }
        }

        public int Number
        {
            get
            {
                return _number;
            }
            set
            {
                _number = value;
            }
        }

        public Guid DocumentGuid
        {
            get
            {
                return _documentGuid;
            }

            set
            {
                _documentGuid = value;
            }
        }

        public Guid InvoiceGuid { get; set; }

        public Guid Guid
        {
            get
            {
                return _guid;
            }
            set
            {
                _guid = value;
            }
        }

        public Guid ParentGuid
        {
            get
            {
                return _parentGuid;
            }
            set
            {
                _parentGuid = value;
            }
        }

        public DateTime CreationDate
        {
            get
            {
                return _creationDate;
            }
            set
            {
                _creationDate = value;
            }
        }

        public string DocumentTypeDescription
        {
            get
            {
                return _documentTypeDescription;
            }
            set
            {
                _documentTypeDescription = value;
            }
        }

        public int CurrencyId
        {
            get
            {
                return _currencyId;
            }
            set
            {
                _currencyId = value;
            }
        }

        public decimal CurrencyRate
        {
            get
            {
                return _currencyRate;
            }
            set
            {
                _currencyRate = value;
            }
        }

        public DateTime DueDate
        {
            get
            {
                return _dueDate;
            }
            set
            {
                _dueDate = value;
            }
        }

        public decimal Total
        {
            get
            {
                return _total;
            }
            set
            {
                _total = value;
            }
        }

        /// <summary>
        /// Auto-property kept apart from Total and DueValue; the class never derives it from them.
        /// </summary>
        public decimal TotalToPay { get; set; }

        public decimal DueValue
        {
            get
            {
                return _dueValue;
            }
            set
            {
                _dueValue = value;
            }
        }

        public decimal NetAmount
        {
            get
            {
                return _netAmount;
            }
            set
            {
                _netAmount = value;
            }
        }

        /// <summary>
        /// Builds number/series/description: Number 12, SerieId 3 and description "Receipt" give
        /// "12/3/Receipt", and a null description leaves "12/3/".
        /// </summary>
        public string Document
        {
            get { return _number.ToString() + "/" + _serieId.ToString() + "/" + _documentTypeDescription; }
        }
        /// <summary>
        /// Puts the short description first and the series before the number: "ABC", SerieId 3 and
        /// Number 12 give "ABC 3/12", the reverse order of Document. A null short description gives
        /// " 3/12".
        /// </summary>
        public string DocumentIdentifier
        {
            get { return DocumentTypeShortDescriptionHolder + " " + _serieId.ToString() + "/" + _number.ToString(); }
        }
        public bool SignedToPayHolder
        {
            get
            {
                return _signedToPayHolder;
            }
            set
            {
                _signedToPayHolder = value;
            }
        }

        /// <summary>
        /// Whole days from creation to due date, truncated toward zero by the int cast: 29 days and
        /// 23 hours gives 29, and a due date before creation gives a negative value.
        /// </summary>
        public int AgeTradingHolder
        {
            get
            {
                return (int)_dueDate.Subtract(_creationDate).TotalDays;
            }
        }

        public string CreationDateString
        {
            get
            {
                // Uses a literal year-month-day pattern, so the order of the parts does not follow
                // the culture.
                return _creationDate.ToString("yyyy-MM-dd");
            }
        }

        public string SoldOut
        {
            get
            {
                // Rounds each amount to two decimals, with halves going away from zero, before
                // subtracting: Total 10.005 becomes 10.01 and DueValue 4.004 becomes 4.00, giving
                // "6.01". The text uses the current culture's decimal separator.
                return (Math.Round(_total, 2, MidpointRounding.AwayFromZero) - Math.Round(_dueValue, 2, MidpointRounding.AwayFromZero)).ToString();
            }
        }
        /// <summary>
        /// Amount to pay on the current Sales collection or payment method
        /// </summary>
        public decimal ToPayValueHolder
        {
            get
            {
                return _toPayValueHolder;
            }
            set
            {
                _toPayValueHolder = value;
            }
        }

        /// <summary>
        /// Reads GlobalVars.GlobalCurrencyList on every access, so the result follows that shared
        /// list rather than anything stored on this object.
        /// </summary>
        public string OriginalCurrencyKeyId
        {
            get
            {
                            // Needs at most one currency with this id in the global list:
                            // SingleOrDefault throws when two match, and a currency not in the
                            // list gives null.
                            return GlobalVars.GlobalCurrencyList.SingleOrDefault(c => c.Id == _currencyId)?.KeyId;
            }
        }

        public string DueDateString
        {
            get
            {
                return _dueDate.ToString("yyyy-MM-dd");
            }
        }

        /// <summary>
        /// The setter accepts null, and ComputeStateHash then receives null in the list's place.
        /// </summary>
        public List<ReceiptTaxDetailBE> ReceiptTaxDetailList
        {
            get
            {
                return _receiptTaxDetailList;
            }
            set
            {
                _receiptTaxDetailList = value;
            }
        }

        public decimal TotalIncome
        {
            get
            {
                return _totalIncome;
            }
            set
            {
                _totalIncome = value;
            }
        }

        public decimal TotalTaxes
        {
            get
            {
                return _totalTaxes;
            }
            set
            {
                _totalTaxes = value;
            }
        }

        public decimal HoldingTaxValue
        {
            get
            {
                return _holdingTaxValue;
            }
            set
            {
                _holdingTaxValue = value;
            }
        }

        public decimal TotalHoldingTaxes
        {
            get
            {
                return _totalHoldingTaxes;
            }
            set
            {
                _totalHoldingTaxes = value;
            }
        }

        public string DocumentTypeShortDescriptionHolder
        {
            get;
            set;
        }

        public string InvoiceTypeHolder
        {
            get;
            set;
        }

        public decimal PaidHoldingTaxesAmount
        {
            get;
            set;
        }

        public string ExtraDocReference
        {
            get;
            set;
        }

        public string DocumentObs
        {
            get;
            set;
        }

        public string EntityKeyId
        {
            get
            {
                return _entityKeyId;
            }

            set
            {
                _entityKeyId = value;
            }
        }

        public string EntityDescription
        {
            get
            {
                return _entityDescription;
            }

            set
            {
                _entityDescription = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// MemberwiseClone copies field values only. The clone shares ReceiptTaxDetailList and
        /// TaxDetailHolder with this object and inherits _initialHashCode, so its HasChanges
        /// compares against this object's starting state.
        /// </summary>
        public ReceiptBodyBE Clone()
        {
            return (ReceiptBodyBE)this.MemberwiseClone();
        }
        /// <summary>
        /// True when the hash recomputed now differs from the constructor's baseline. Nothing in
        /// this class resets the baseline, so once fields change it stays true until they return to
        /// values that give the baseline hash.
        /// </summary>
        public bool HasChanges()
        {
            if (_initialHashCode != ComputeStateHash())
                return true;
            else
                return false;
        }

        private int ComputeStateHash()
        {
            // Feeds every backing field, the auto-properties and the TaxDetailHolder field.
            // Derived read-only properties such as Document or SoldOut are left out because they
            // follow from these fields. The tax-detail list goes in as a single value with no item
            // count next to it, unlike the header's hash.
            return Hash.OfValues(_id, _idHeader, _documentTypeId, _serieId, _number, _creationDate, _documentTypeDescription, _currencyId, _currencyRate, _dueDate, _total, _dueValue, _netAmount, _receiptTaxDetailList, _toPayValueHolder, _signedToPayHolder, _totalIncome, _totalTaxes, _holdingTaxValue, _totalHoldingTaxes, _entityKeyId, _entityDescription, TaxDetailHolder, _documentGuid, _guid, _parentGuid, InvoiceGuid, TotalToPay, DocumentTypeShortDescriptionHolder, InvoiceTypeHolder, PaidHoldingTaxesAmount, ExtraDocReference, DocumentObs);
        }
        #endregion
    }
}
