/*
 * Represents one movement line of a customer current-account listing and turns its raw values into
 * display strings: amounts in N2 with zero shown as blank, dates and times split into separate
 * columns, and the currency symbol and key looked up by id. The constructor does three things in
 * order: it stamps SyncStamp with the current local time, creates an empty CurrencyList, and then
 * takes a hash of every settable value. Callers then fill the properties, the read-only *String
 * and *Holder getters derive their text from the backing values on each read, and HasChanges
 * recomputes the hash to tell whether anything differs from that first snapshot.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Row of a customer current-account listing: one movement with its debit/credit amounts,
    /// running balances and report totals, plus display strings for grids.
    /// </summary>
    public class CheckingAccountCustomersBE
    {
        /// <summary>
        /// Licence holder fields are initialised to empty strings, so they are never null on a new
        /// instance.
        /// </summary>
        public string LicenseCompanyName = "";
        public string LicenseAdress = "";
        public string LicensePostalCode = "";
        public string LicenseCity = "";
        public string LicenseCountry = "";
        public string LicenseVat = "";

        /// <summary>
        /// Snapshot of ComputeStateHash taken once, at the end of the constructor; HasChanges
        /// compares against it, and nothing here ever refreshes it.
        /// </summary>
        private int _initialHashCode;

        public CheckingAccountCustomersBE()
        {
            // SyncStamp is one of the hashed values, so assigning it any other value later makes
            // HasChanges report a change.
            _syncStamp = DateTime.Now;
            // Starting with an empty list lets OriginalCurrency and the two OriginalCurrency*
            // properties run on a new instance, falling back to a new DocumentCurrencyBE until
            // matching currencies are added.
            CurrencyList = new List<DocumentCurrencyBE>();
            // Captured after the constructor has set SyncStamp and CurrencyList, so HasChanges
            // compares against this state.
            _initialHashCode = ComputeStateHash();
        }

        private int _id;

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

        private string _customerKeyId;

        public string CustomerKeyId
        {
            get
            {
                return _customerKeyId;
            }
            set
            {
                _customerKeyId = value;
            }
        }

        private string _customerName;

        public string CustomerName
        {
            get
            {
                return _customerName;
            }
            set
            {
                _customerName = value;
            }
        }

        private DateTime _registerDate;

        public DateTime RegisterDate
        {
            get
            {
                return _registerDate;
            }
            set
            {
                _registerDate = value;
            }
        }

        private DateTime _expirationDate;

        public DateTime ExpirationDate
        {
            get
            {
                return _expirationDate;
            }
            set
            {
                _expirationDate = value;
            }
        }

        private int _serieId;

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

        private int _docNumber;

        public int DocNumber
        {
            get
            {
                return _docNumber;
            }
            set
            {
                _docNumber = value;
            }
        }

        private int _internalNumber;

        public int InternalNumber
        {
            get
            {
                return _internalNumber;
            }
            set
            {
                _internalNumber = value;
            }
        }

        private string _description;

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }

        private decimal _total;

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
        /// Formatted with "N2" (group separators, two decimals, current culture); zero gives an
        /// empty string so blank cells show instead of 0.00. Example: 1234.5 gives "1,234.50" under
        /// an en-US culture.
        /// </summary>
        public string MovementDebtString
        {
            get
            {
                if (MovementDebt != 0.0M)
                    return MovementDebt.ToString("N2");
                else
                    return "";
            }
        }

        /// <summary>
        /// A negative amount is non-zero, so it still shows, for example -5 gives "-5.00" under an
        /// en-US culture; only exactly zero is blanked.
        /// </summary>
        public string MovementCreditString
        {
            get
            {
                if (MovementCredit != 0.0M)
                    return MovementCredit.ToString("N2");
                else
                    return "";
            }
        }

        /// <summary>
        /// The same zero-as-blank rule applies to every *String property here, including the Total*
        /// ones.
        /// </summary>
        public string BalanceDebtString
        {
            get
            {
                if (BalanceDebt != 0.0M)
                    return BalanceDebt.ToString("N2");
                else
                    return "";
            }
        }

        /// <summary>
        /// Debit and credit balances are separate properties, so a row can show a value in one
        /// column and leave the other blank.
        /// </summary>
        public string BalanceCreditString
        {
            get
            {
                if (BalanceCredit != 0.0M)
                    return BalanceCredit.ToString("N2");
                else
                    return "";
            }
        }

        public decimal MovementDebt
        {
            get;
            set;
        }

        public decimal MovementCredit { get; set; }

        public decimal BalanceDebt { get; set; }

        public decimal BalanceCredit { get; set; }

        /// <summary>
        /// The report totals are plain settable values; nothing in this class derives them from the
        /// per-row amounts.
        /// </summary>
        public decimal TotalMovementDebt { get; set; }
        public decimal TotalMovementCredit { get; set; }
        public decimal TotalBalanceDebt { get; set; }
        public decimal TotalBalanceCredit { get; set; }


        public string TotalMovementDebtString
        {
            get
            {
                if (TotalMovementDebt != 0.0M)
                    return TotalMovementDebt.ToString("N2");
                else
                    return "";
            }
        }

        public string TotalMovementCreditString
        {
            get
            {
                if (TotalMovementCredit != 0.0M)
                    return TotalMovementCredit.ToString("N2");
                else
                    return "";
            }
        }

        public string TotalBalanceDebtString
        {
            get
            {
                if (TotalBalanceDebt != 0.0M)
                    return TotalBalanceDebt.ToString("N2");
                else
                    return "";
            }
        }

        public string TotalBalanceCreditString
        {
            get
            {
                if (TotalBalanceCredit != 0.0M)
                    return TotalBalanceCredit.ToString("N2");
                else
                    return "";
            }
        }


        private string _type;

        public string Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        private int _currencyId;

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

        private int _documentTypeId;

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


        private decimal _currencyRate;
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

        /// <summary>
        /// A default DateTime (year 1, midnight) counts as "not set" and gives an empty string.
        /// </summary>
        public String RegisterDateHolder
        {
            get
            {
                // A date set to DateTime.MinValue equals new DateTime() and is also shown as
                // blank.
                if (_registerDate == new DateTime())
                    return "";
                else
                    return _registerDate.Date.ToString("yyyy-MM-dd");
            }

        }

        /// <summary>
        /// Takes the second space-separated part of the culture's default ToString. Under a culture
        /// that writes "dd/MM/yyyy HH:mm:ss" this is the time part; the result depends on the
        /// current culture's date pattern.
        /// </summary>
        public String RegisterHourHolder
        {
            get
            {
                if (_registerDate == new DateTime())
                    return "";
                else
                    return _registerDate.ToString().Split(' ')[1];
            }
        }

        public String ExpirationDateHolder
        {
            get
            {
                // Same not-set rule and format as RegisterDateHolder, applied to the expiration
                // date.
                if (_expirationDate == new DateTime())
                    return "";
                else
                    return _expirationDate.Date.ToString("yyyy-MM-dd");
            }
        }

        public String ExpirationHourHolder
        {
            get
            {
                // Same culture-dependent time extraction as RegisterHourHolder, with a default
                // date giving an empty string.
                if (_expirationDate == new DateTime())
                    return "";
                else
                    return _expirationDate.ToString().Split(' ')[1];
            }
        }


        /// <summary>
        /// OriginalCurrency searches this list by Id. The list is also one of the hashed values, so
        /// replacing it can change the HasChanges result.
        /// </summary>
        public List<DocumentCurrencyBE> CurrencyList { get; set; }

        /// <summary>
        /// Linear search of CurrencyList by CurrencyId; the first match wins. With no match, a new
        /// empty DocumentCurrencyBE is returned instead of null, so Symbol and KeyId can be read
        /// without a null check. CurrencyList must not be null.
        /// </summary>
        public DocumentCurrencyBE OriginalCurrency
        {
            get
            {
                // Worked case: with CurrencyId 3 and entries whose Ids are 1 and 3, the loop
                // returns the second entry; with CurrencyId 7, no entry matches and a new
                // DocumentCurrencyBE is returned.
                for (int i = 0; i < CurrencyList.Count; i++)
                    if (_currencyId == CurrencyList[i].Id)
                        return CurrencyList[i];

                return new DocumentCurrencyBE();
            }
        }

        public string OriginalCurrencySymbol
        {
            get
            {
                // Each read repeats the linear search, so reading both Symbol and KeyId scans the
                // list twice.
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

        /// <summary>
        /// Unlike the *String properties, zero is shown here as "0.00", with no group separator.
        /// </summary>
        public string TotalHolder
        {
            get
            {
                // Under a custom "0.00" format, the current culture still supplies the decimal
                // separator. Example: 1234.5 gives "1234.50" under en-US, while zero gives "0.00"
                // rather than a blank.
                return _total.ToString("0.00");
            }
        }

        /// <summary>
        /// DiscountValue has no display string here, but it is part of the change hash.
        /// </summary>
        public decimal DiscountValue
        {
            get;
            set;
        }


        private string _itemkeyId;

        public string ItemKeyId
        {
            get
            {
                return _itemkeyId;
            }
            set
            {
                _itemkeyId = value;
            }
        }

        private decimal _quantity;

        public decimal Quantity
        {
            get
            {
                return _quantity;
            }
            set
            {
                _quantity = value;
            }
        }

        private decimal _retailPrice;

        public decimal RetailPrice
        {
            get
            {
                return _retailPrice;
            }
            set
            {
                _retailPrice = value;
            }
        }

        private int _terminalId;

        public int TerminalId
        {
            get
            {
                return _terminalId;
            }
            set
            {
                _terminalId = value;
            }
        }

        private int _userId;

        public int UserId
        {
            get
            {
                return _userId;
            }
            set
            {
                _userId = value;
            }
        }

        private DateTime _syncStamp;
        public DateTime SyncStamp
        {
            get
            {
                return _syncStamp;
            }
            set
            {
                _syncStamp = value;
            }
        }

        private Utils.AccountMovementType _movementType;
        /// <summary>
        /// The value is stored as given and is included in the change hash; nothing in this class
        /// derives other values from it.
        /// </summary>
        public Utils.AccountMovementType MovementType
        {
            get
            {
                return _movementType;
            }
            set
            {
                _movementType = value;
            }
        }

        /// <summary>
        /// Shallow copy: the clone shares the same CurrencyList instance and _initialHashCode as
        /// the source.
        /// </summary>
        public CheckingAccountCustomersBE Clone()
        {
            // Because the clone copies _initialHashCode, its HasChanges compares against the
            // source's constructor-time state rather than the state at the moment of cloning.
            return (CheckingAccountCustomersBE)this.MemberwiseClone();
        }

        /// <summary>
        /// Compares a hash of the field values with the one taken in the constructor.
        /// </summary>
        public bool HasChanges()
        {
            // The result is derived from hash equality. Setting a value and then restoring it
            // gives false, and two different states that happen to hash alike would also give
            // false.
            if (_initialHashCode != ComputeStateHash())
                return true;
            else
                return false;
        }

        /// <summary>
        /// The hash covers every settable value, whether in a backing field or an auto-property,
        /// but not the read-only display properties, which derive from those values. A new settable
        /// property must be added to this call, or HasChanges will not see edits to it.
        /// </summary>
        private int ComputeStateHash()
        {
            return Hash.OfValues(LicenseCompanyName, LicenseAdress, LicensePostalCode, LicenseCity, LicenseCountry,
                LicenseVat, _id, _customerKeyId, _customerName, _registerDate, _expirationDate, _serieId,
                _docNumber, _internalNumber, _description, _total, _type, _currencyId, _documentTypeId,
                _currencyRate, _itemkeyId, _quantity, _retailPrice, _terminalId, _userId, _syncStamp,
                _movementType, MovementDebt, MovementCredit, BalanceDebt, BalanceCredit, TotalMovementDebt,
                TotalMovementCredit, TotalBalanceDebt, TotalBalanceCredit, CurrencyList, DiscountValue);
        }

    }
}
