/*
 * Holds one queued Qero contingency entry for display in a report grid: the document it concerns,
 * the movement type, phone number, creation time, error source and text, lock state and attempt
 * count. The document's type, serie and number are hidden columns and are shown together through
 * DocumentDescription, which builds its text on each read. Attributes set localized headers,
 * widths and cell templates; Browsable(false) keeps the raw identifiers and the request content
 * out of the generated columns.
 */
using System;
using System.ComponentModel;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model
{
    public class QeroContingencyData
    {
        private bool _isLocked;
        private Guid _documentGuid;

        private string _phoneNumber;
        private string _contentRequest;

        private DateTime _creationDate;

        private QeroMovementType _movementType;
        private QeroErrorSource _errorSource;

        private string _errorDescription;

        private int _attempts;


        [DisplayNameLocalized(43030)]
        [ColumnWidth(80)]
        public bool IsLocked
        {
            get { return _isLocked; }
            set { _isLocked = value; }
        }

        /// <summary>
        /// Hidden from the grid but named by DocumentDescription's link template, which reads it to
        /// open the document.
        /// </summary>
        [Browsable(false)]
        public Guid DocumentGuid
        {
            get { return _documentGuid; }
            set { _documentGuid = value; }
        }

        [Browsable(false)]
        public int DocumentTypeId { get; set; }

        [Browsable(false)]
        public int SerieId { get; set; }

        [Browsable(false)]
        public int Number { get; set; }

        /// <summary>
        /// Computed on every read from DocumentTypeId, SerieId and Number, so it has no setter and
        /// follows any change to those three.
        /// </summary>
        [DisplayNameLocalized(10412), ColumnWidth(150), EntityLinkCellTemplate(typeof(ItemTransactionDocument), "DocumentGuid")]
        public string DocumentDescription
        {
            get
            {
                var docIdentifier = new DocumentIdentifier(DocumentTypeId, SerieId, Number);
                return docIdentifier.StringIdentifier;
            }
        }

        [Browsable(false)]
        public string ContentRequest
        {
            get { return _contentRequest; }
            set { _contentRequest = value; }
        }

        /// <summary>
        /// Shown through an enum cell template, so the column displays the enum value instead of a
        /// raw number.
        /// </summary>
        [DisplayNameLocalized(43171)]
        [EnumCellTemplate(typeof(QeroMovementType))]
        [ColumnWidth(120)]
        public QeroMovementType MovementType
        {
            get { return _movementType; }
            set { _movementType = value; }
        }

        [DisplayNameLocalized(43172)]
        [ColumnWidth(100)]
        public string PhoneNumber
        {
            get { return _phoneNumber; }
            set { _phoneNumber = value; }
        }

        /// <summary>
        /// The DateCellTemplate arguments control how the creation time is displayed in the cell.
        /// </summary>
        [DisplayNameLocalized(43173)]
        [DateCellTemplate(true, false)]
        [ColumnWidth(120)]
        public DateTime CreationDate
        {
            get { return _creationDate; }
            set { _creationDate = value; }
        }

        [DisplayNameLocalized(43174)]
        [EnumCellTemplate(typeof(QeroErrorSource))]
        [ColumnWidth(130)]
        public QeroErrorSource ErrorSource
        {
            get { return _errorSource; }
            set { _errorSource = value; }
        }

        [DisplayNameLocalized(43176)]
        [ColumnWidth(400)]
        public string ErrorDescription
        {
            get { return _errorDescription; }
            set { _errorDescription = value; }
        }

        [DisplayNameLocalized(43177)]
        [ColumnWidth(110)]
        public int Attempts
        {
            get { return _attempts; }
            set { _attempts = value; }
        }
    }
}
