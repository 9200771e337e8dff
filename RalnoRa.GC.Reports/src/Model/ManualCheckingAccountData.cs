/*
 * Holds one customer checking-account movement as a report row: its identity, dates, amounts,
 * document details and the customer it belongs to. Class-level and property attributes give
 * localized headers and column widths, and properties marked Browsable(false) are left out of the
 * generated columns. ManualCheckingAccountReport fills most properties from query rows, then sets
 * MovementDebt or MovementCredit from Total according to Type, and builds DocTypeHolder from the
 * document type, serie and number.
 */
using System;
using System.ComponentModel;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(38010)]
    public class ManualCheckingAccountData
    {
        bool _isTransfer;

        string _type;
        string _docStatus;
        string _payMode;
        string _docAcronym;
        string _docReference;
        string _description;

        decimal _total;
        decimal _dueValue;
        decimal _movementDebt;
        decimal _movementCredit;
        decimal _currencyRate;

        DateTime _syncStamp;
        DateTime _registerDate;
        DateTime _expirationDate;

        int _id;
        int _currencyId;
        int _documentId;
        int _serieId;
        int _docNumber;
        int _internalNumber;
        int _documentTypeId;

        string _docTypeHolder;
        XConfigDocumentsTypesBE _entityType;

        [DisplayNameLocalized(10942)]
        [ColumnWidth(60)]
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// RebuildExtractList acts on "C" and "D" only; any other value leaves both movement
        /// columns at zero and adds nothing to the aging totals, but the row is still listed. A
        /// null Type on a row inside the date range makes the Equals call throw.
        /// </summary>
        [DisplayNameLocalized(32770)]
        [ColumnWidth(10)]
        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }

        /// <summary>
        /// Compared with the report's start and end dates: rows after the end are dropped, and rows
        /// before the start count in the summary but are not listed.
        /// </summary>
        [DisplayNameLocalized(32970)]
        [ColumnWidth(10)]
        public DateTime RegisterDate
        {
            get { return _registerDate; }
            set { _registerDate = value; }
        }

        /// <summary>
        /// The number of whole days from this date to today picks the aging bucket, so a date in
        /// the future gives a negative count.
        /// </summary>
        [DisplayNameLocalized(32994)]
        [ColumnWidth(10)]
        public DateTime ExpirationDate
        {
            get { return _expirationDate; }
            set { _expirationDate = value; }
        }

        [DisplayNameLocalized(10198)]
        [ColumnWidth(10)]
        public int SerieId
        {
            get { return _serieId; }
            set { _serieId = value; }
        }

        [DisplayNameLocalized(10200)]
        [ColumnWidth(10)]
        public int DocNumber
        {
            get { return _docNumber; }
            set { _docNumber = value; }
        }

        [DisplayNameLocalized(33006)]
        [ColumnWidth(10)]
        public int InternalNumber
        {
            get { return _internalNumber; }
            set { _internalNumber = value; }
        }

        [Browsable(false)]
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        /// Set only for Type "D" rows, from Total rounded to 4 places, so for other rows it keeps
        /// its default of zero.
        /// </summary>
        [DisplayNameLocalized(33010)]
        [ColumnWidth(20)]
        public decimal MovementDebt
        {
            get { return _movementDebt; }
            set { _movementDebt = value; }
        }

        /// <summary>
        /// Set only for Type "C" rows, from Total rounded to 4 places; for example 12.34565 becomes
        /// 12.3457.
        /// </summary>
        [DisplayNameLocalized(33011)]
        [ColumnWidth(20)]
        public decimal MovementCredit
        {
            get { return _movementCredit; }
            set { _movementCredit = value; }
        }

        /// <summary>
        /// Only positive values are aged into the summary; zero or negative amounts still appear in
        /// the list but add nothing.
        /// </summary>
        [DisplayNameLocalized(33012)]
        [ColumnWidth(20)]
        public decimal DueValue
        {
            get { return _dueValue; }
            set { _dueValue = value; }
        }

        [DisplayNameLocalized(10184)]
        [DataType(typeof(decimal))]
        [ColumnWidth(20)]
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
        /// Also the key used to look up Entity in the global entity dictionary.
        /// </summary>
        [DisplayNameLocalized(32975)]
        [ColumnWidth(20)]
        public string EntityKeyId { get; set; }      

        [DisplayNameLocalized(32976)]
        [ColumnWidth(60)]
        public string EntityDescription { get; set; }

        [DisplayNameLocalized(10240)]
        [ColumnWidth(4)]
        public int DocumentTypeId
        {
            get { return _documentTypeId; }
            set { _documentTypeId = value; }
        }

        [DisplayNameLocalized(10250)]
        [ColumnWidth(10)]
        public string DocAcronym
        {
            get { return _docAcronym; }
            set { _docAcronym = value; }
        }

        [DisplayNameLocalized(10184)]
        [ColumnWidth(10)]
        public decimal CurrencyRate
        {
            get { return _currencyRate; }
            set { _currencyRate = value; }
        }

        [DisplayNameLocalized(10332)]
        [ColumnWidth(10)]
        public string DocStatus
        {
            get { return _docStatus; }
            set { _docStatus = value; }
        }
        
        [DisplayNameLocalized(10260)]
        [ColumnWidth(10)]
        public string PayMode
        {
            get { return _payMode; }
            set { _payMode = value; }
        }

        [DisplayNameLocalized(10226)]
        [ColumnWidth(10)]
        public DateTime SyncStamp
        {
            get { return _syncStamp; }
            set { _syncStamp = value; }
        }

        [DisplayNameLocalized(10300)]
        [ColumnWidth(10)]
        public string CurrencyDescription { get; set; }

        /// <summary>
        /// Holds the text of a DocumentIdentifier built from DocumentTypeId, SerieId and DocNumber,
        /// so it is empty until the rows have gone through RebuildExtractList.
        /// </summary>
        [DisplayNameLocalized(10309)]
        [EntityLinkCellTemplate(typeof(ItemTransactionDocument), "DocumentGuid")]
        [ColumnWidth(70)]
        public string DocTypeHolder
        {
            get { return _docTypeHolder; }
            set { _docTypeHolder = value; }
        }

        [DisplayNameLocalized(10970)]
        [ColumnWidth(70)]
        public string DocReference
        {
            get { return _docReference; }
            set { _docReference = value; }
        }

        /// <summary>
        /// The first configured document type whose Id equals DocumentTypeId; it stays null when
        /// none matches.
        /// </summary>
        [Browsable(false)]
        public XConfigDocumentsTypesBE TypeEntity
        {
            get { return _entityType; }
            set { _entityType = value; }
        }

        [Browsable(false)]
        public int CurrencyId
        {
            get { return _currencyId; }
            set { _currencyId = value; }
        }

        /// <summary>
        /// Filled from the same "Id" column as Id, so both properties hold the same number.
        /// </summary>
        [Browsable(false)]
        public int DocumentId
        {
            get { return _documentId; }
            set { _documentId = value; }
        }

        [Browsable(false)]
        public bool IsTransfer
        {
            get { return _isTransfer; }
            set { _isTransfer = value; }
        }

        /// <summary>
        /// Set only when EntityKeyId is found in the global entity dictionary, otherwise it stays
        /// null.
        /// </summary>
        public Entity Entity { get; set; }
    }
}
