/*
 * Models a receipt header: numbering, dates, entity name and address, currency, totals, discount,
 * and two child lists of body lines and payment details, plus lookups into shared global lists for
 * currency and document-type settings. The constructor creates both lists and an empty series id
 * before taking a state hash. HasChanges compares a fresh hash, which also takes in each list's
 * item count, with that baseline. ATCUD builds a document code from the licence, client country,
 * document type, creation date and a configuration flag, and Clone makes a shallow copy that
 * shares both lists.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;

    using RalnoRa.License;
    using RalnoRa.Utils;

    /// <summary>
    /// BackOffice Receipt Header.
    /// </summary>
    public class ReceiptHeaderBE
    {
        #region Fields
        /// <summary>
        /// Baseline for HasChanges, set once in the constructor and copied unchanged by Clone.
        /// </summary>
        private int _initialHashCode;
        private int _id;
        private int _documentTypeId;
        private int _serieId;
        private int _number;
        private DateTime _osDate;
        private DateTime _creationDate;
        private int _creationUserId;
        private string _entityKeyId;
        private string _entityDescription;
        private int _entityAddressId;
        private string _entityAddress;
        private string _entityPostalCode;
        private string _entityCity;
        private string _entityState;
        private string _entityVat;
        private int _currencyId;
        private decimal _currencyRate;
        private decimal _total;
        private string _obs;
        private decimal _discountPercentage;
        private decimal _discountValue;
        private List<ReceiptBodyBE> _receiptBodyList;
        private List<ReceiptPaymentDetailBE> _receiptPaymentDetailList;
        private bool _deleted;
        private int _terminal;
        private int _numdoccx;
        private decimal _otherValues;
        private bool _discountOnNetAmount;
        private decimal _totalIncome;
        private decimal _totalTaxes;
        private string _statusReason;
        /// <summary>
        /// Backing field of DocumentSeriesId, not of ATCUD; ATCUD computes its value and stores
        /// nothing here.
        /// </summary>
        private String _atcud;
        private string _clientVat;
        private string _checkSum;
        private int _shift;
        private Guid _guid;
        #endregion

        #region Construtor
        public ReceiptHeaderBE()
        {
            // Both lists exist before the hash is taken, so a new header has no null list unless a
            // setter later assigns null.
            _receiptBodyList = new List<ReceiptBodyBE>();
            _receiptPaymentDetailList = new List<ReceiptPaymentDetailBE>();
            // An empty series id, which ATCUD treats like a blank one.
            _atcud = string.Empty;
            // Records the starting hash for HasChanges after the other fields are set.
            _initialHashCode = ComputeStateHash();
        }
        #endregion

        #region Properties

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

        public DateTime OsDate
        {
            get
            {
                return _osDate;
            }
            set
            {
                _osDate = value;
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

        public int CreationUserId
        {
            get
            {
                return _creationUserId;
            }
            set
            {
                _creationUserId = value;
            }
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

        public int EntityAddressId
        {
            get
            {
                return _entityAddressId;
            }
            set
            {
                _entityAddressId = value;
            }
        }

        public string EntityAddress
        {
            get
            {
                return _entityAddress;
            }
            set
            {
                _entityAddress = value;
            }
        }

        public string EntityPostalCode
        {
            get
            {
                return _entityPostalCode;
            }
            set
            {
                _entityPostalCode = value;
            }
        }

        public string EntityCity
        {
            get
            {
                return _entityCity;
            }
            set
            {
                _entityCity = value;
            }
        }

        public string EntityState
        {
            get
            {
                return _entityState;
            }
            set
            {
                _entityState = value;
            }
        }

        public string EntityVat
        {
            get
            {
                return _entityVat;
            }
            set
            {
                _entityVat = value;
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

        public string Obs
        {
            get
            {
                return _obs;
            }
            set
            {
                _obs = value;
            }
        }

        public decimal DiscountPercentage
        {
            get
            {
                return _discountPercentage;
            }
            set
            {
                _discountPercentage = value;
            }
        }

        public decimal DiscountValue
        {
            get
            {
                return _discountValue;
            }
            set
            {
                _discountValue = value;
            }
        }

        /// <summary>
        /// A null assigned here is passed to the hash as null with a count of 0, and a different
        /// list object changes the reference that is hashed.
        /// </summary>
        public List<ReceiptBodyBE> ReceiptBodyList
        {
            get
            {
                return _receiptBodyList;
            }
            set
            {
                _receiptBodyList = value;
            }
        }

        public bool Deleted
        {
            get
            {
                return _deleted;
            }
            set
            {
                _deleted = value;
            }
        }

        public decimal OtherValues
        {
            get
            {
                return _otherValues;
            }
            set
            {
                _otherValues = value;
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

        public string StatusReason
        {
            get
            {
                return _statusReason;
            }
            set
            {
                _statusReason = value;
            }
        }
        public string PaymentTypeHolder
        {
            get;
            set;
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
        /// <summary>
        /// It's used on invoice XML file
        /// </summary>
        public string SourcePaymentHolder
        {
            get;
            set;
        }
        /// <summary>
        /// Scans GlobalVars.GlobalCurrencyList and returns the first entry whose Id equals
        /// CurrencyId, so duplicate ids do not throw here, unlike the SingleOrDefault lookup in
        /// ReceiptBodyBE. With no match it returns a new DocumentCurrencyBE, so the Symbol and
        /// KeyId reads below get that object instead of failing on null.
        /// </summary>
        public DocumentCurrencyBE OriginalCurrency
        {
            get
            {
                for (int i = 0; i < GlobalVars.GlobalCurrencyList.Count; i++)
                {
                    if (_currencyId == GlobalVars.GlobalCurrencyList[i].Id)
                    {
                        return GlobalVars.GlobalCurrencyList[i];
                    }
                }
                // A fresh object on each call; changes made to it are lost on the next read.
                return new DocumentCurrencyBE();
            }
        }
        /// <summary>
        /// Return the Symbol of the Currency
        /// </summary>
        public string OriginalCurrencySymbol
        {
            // Calls OriginalCurrency, so each read repeats the list scan.
            get
            {
                return OriginalCurrency.Symbol;
            }
        }

        public string OriginalCurrencyKeyId
        {
            get
            {
                return OriginalCurrency.KeyId;
            }
        }

        public int Terminal
        {
            get
            {
                return _terminal;
            }
            set
            {
                _terminal = value;
            }
        }

        public int NumDocCx
        {
            get
            {
                return _numdoccx;
            }
            set
            {
                _numdoccx = value;
            }
        }

        public int NumberCopies
        {
            get;
            set;
        }

        /// <summary>
        /// Settable text here, whereas ReceiptBodyBE builds its DocumentIdentifier from its fields.
        /// </summary>
        public string DocumentIdentifier
        {
            get;
            set;
        }

        /// <summary>
        /// Gives three kinds of result. It returns an empty string when the licence check matches,
        /// null when the country, document type or date condition fails, and "series-number"
        /// otherwise.
        /// </summary>
        public string ATCUD
        {
            get
            {
                // This licence check runs before any lookup, and its empty string differs from the
                // null returned by the later cases that do not match.
                if (XDLicence.BusinessModel== XDBusinessModels.SoftwareHouse2018 && 
                   XDLicence.XDActiveProtectionDate < Constant.ATCUD_AP_DATE)
                    return string.Empty;

                string atcud = null;

                // First document-type config whose Id equals DocumentTypeId; it is null when none
                // matches, which the condition below handles.
                XConfigDocumentsTypesBE xConfigDocumentsTypes = GlobalVars.GlobalListXConfigDocumentsTypes.FirstOrDefault(x => x.Id == DocumentTypeId);

                // Requires the client country to be Portugal and the document type's InvoiceType
                // to be exactly "RE"; the string comparison is case-sensitive.
                if (XDLicence.ClientCountryCode == (int)CountryCode.Portugal &&
                    xConfigDocumentsTypes != null &&
                    (xConfigDocumentsTypes.InvoiceType == "RE"))
                {
                    // Either a creation date on or after Constant.ATCUD_DATE or the PrintQRCode
                    // setting is enough. The configuration is read only after the country and type
                    // tests pass.
                    if (CreationDate >= Constant.ATCUD_DATE ||
                        GlobalVars.GlobalXConfigBE.OtherConfigurations.PrintQRCode)
                    {
                        // A null, empty or whitespace series id becomes "0"; otherwise the id is
                        // used as stored.
                        atcud = string.IsNullOrWhiteSpace(DocumentSeriesId) ? "0" : DocumentSeriesId;
                        // Joins series and number with a hyphen: series "AB12" and Number 57 give
                        // "AB12-57", and a blank series gives "0-57".
                        atcud = string.Format("{0}-{1}", atcud, this.Number);
                    }
                }

                return atcud;
            }
        }

        public List<ReceiptPaymentDetailBE> ReceiptPaymentDetailList
        {
            get
            {
                return _receiptPaymentDetailList;
            }
            set
            {
                _receiptPaymentDetailList = value;
            }
        }

        public string ClientVat
        {
            get
            {
                return _clientVat;
            }
            set
            {
                _clientVat = value;
            }
        }

        public string CheckSum
        {
            get
            {
                return _checkSum;
            }
            set
            {
                _checkSum = value;
            }
        }

        public int Shift
        {
            get
            {
                return _shift;
            }
            set
            {
                _shift = value;
            }
        }

        public bool DiscountOnNetAmount
        {
            get
            {
                return _discountOnNetAmount;
            }
            set
            {
                _discountOnNetAmount = value;
            }
        }

        /// <summary>
        /// Browsable(false) hides this from property grids. It reads and writes _atcud, the value
        /// ATCUD uses as its series part.
        /// </summary>
        [Browsable(false)]
        public string DocumentSeriesId
        {
            get
            {
                return _atcud;
            }
            set
            {
                _atcud = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shallow copy: both lists and their items are shared, and _initialHashCode is copied, so
        /// editing a body line through the clone also edits it in this header.
        /// </summary>
        public ReceiptHeaderBE Clone()
        {
            return (ReceiptHeaderBE)this.MemberwiseClone();
        }

        /// <summary>
        /// Compares the current hash with the constructor's baseline; it turns false again only
        /// when the inputs give back that baseline hash.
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
            // Boxes each value into one array for Hash.OfValues. Derived properties such as
            // OriginalCurrency and ATCUD are left out because they come from fields and global
            // state. The two counts sit next to the list references, so adding or removing an item
            // in the same list object changes an input even though the reference does not; a null
            // list counts as 0.
            object[] values =
            {
                _id, _documentTypeId, _serieId, _number, _osDate, _creationDate, _creationUserId,
                _entityKeyId, _entityDescription, _entityAddressId, _entityAddress, _entityPostalCode,
                _entityCity, _entityState, _entityVat, _currencyId, _currencyRate, _total, _obs,
                _discountPercentage, _discountValue, _receiptBodyList, _receiptPaymentDetailList,
                _receiptBodyList == null ? 0 : _receiptBodyList.Count,
                _receiptPaymentDetailList == null ? 0 : _receiptPaymentDetailList.Count,
                _deleted, _terminal, _numdoccx, _otherValues, _discountOnNetAmount, _totalIncome,
                _totalTaxes, _statusReason, _atcud, _clientVat, _checkSum, _shift, _guid,
                PaymentTypeHolder, DocumentTypeShortDescriptionHolder, InvoiceTypeHolder,
                SourcePaymentHolder, NumberCopies, DocumentIdentifier
            };
            // The result is used only by the constructor and HasChanges, never stored elsewhere or
            // exposed.
            return Hash.OfValues(values);
        }
        #endregion
    }
}
