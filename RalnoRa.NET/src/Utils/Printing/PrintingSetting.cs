/*
 * Holds the options for one print or export request: mode, printer and layout names, copy count,
 * export format, label offset, issue number and the checked instance ids. Every member is a plain
 * get/set property with no validation. Print mode and the dialog, export and print flags have
 * non-default starting values.
 */
using System.Collections.Generic;

namespace RalnoRa.Utils.Printing
{
    public class PrintingSetting
    {
        private PrintingType _printerType;
        private string _layoutName;
        private string _printerName;
        /// <summary>
        /// Starts at zero. No minimum or maximum is enforced here.
        /// </summary>
        private int _copyNumber;
        private ExportFormats _exportFormat;
        private int _labelOffset;

        /// <summary>
        /// A new setting prints by default, shows the print dialog, and allows both export and
        /// print until these are changed.
        /// </summary>
        private PrintingMode _printMode = PrintingMode.Print;
        private bool _showPrintDialog = true;
        private bool _allowExport = true;
        private bool _allowPrint = true;

        public PrintingMode PrintMode
        {
            get
            {
                return _printMode;
            }
            set
            {
                _printMode = value;
            }
        }

        public PrintingType PrinterType
        {
            get
            {
                return _printerType;
            }
            set
            {
                _printerType = value;
            }
        }

        public string LayoutName
        {
            get
            {
                return _layoutName;
            }
            set
            {
                _layoutName = value;
            }
        }

        public string PrinterName
        {
            get
            {
                return _printerName;
            }
            set
            {
                _printerName = value;
            }
        }

        public int CopyNumber
        {
            get
            {
                return _copyNumber;
            }
            set
            {
                _copyNumber = value;
            }
        }

        public bool ShowPrintDialog
        {
            get
            {
                return _showPrintDialog;
            }
            set
            {
                _showPrintDialog = value;
            }
        }

        /// <summary>
        /// Stays null until assigned; nothing here creates the list.
        /// </summary>
        public List<int> ChekedInstancesList { get; set; }

        public bool AllowExport
        {
            get
            {
                return _allowExport;
            }
            set
            {
                _allowExport = value;
            }
        }

        public bool AllowPrint
        {
            get
            {
                return _allowPrint;
            }
            set
            {
                _allowPrint = value;
            }
        }

        public ExportFormats ExportFormat
        {
            get
            {
                return _exportFormat;
            }
            set
            {
                _exportFormat = value;
            }
        }

        /// <summary>
        /// Starts at zero and accepts any value, including negative ones.
        /// </summary>
        public int LabelOffset
        {
            get
            {
                return _labelOffset;
            }
            set
            {
                _labelOffset = value;
            }
        }

        public int IssueNumber
        {
            get;
            set;
        }

    }
}
