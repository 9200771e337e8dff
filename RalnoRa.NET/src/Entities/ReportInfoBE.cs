/*
 * Holds, as plain settable properties with no logic, what describes one generated report: its
 * name, query text, date range, column names, several DataTable results and a list of ReportFrame
 * rows. Callers fill the properties and other code reads them; nothing here validates, copies or
 * links one property to another. ReportFrame is a fixed-width row of 33 string cells that start
 * out empty, so a row built with the default constructor never yields null from an unset cell.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace RalnoRa.Entities
{
    public class ReportInfoBE
    {
        /// <summary>
        /// Reference fields such as the query, name, graph path and column arrays start as null, so
        /// readers must handle an unset value.
        /// </summary>
        private string _reportQuery= null;

        private string _name = null;
        private string _graphPath = null;
        private string[] _columns = null;
        /// <summary>
        /// The two dates are value types and default to DateTime.MinValue when never set; nothing
        /// checks that StartDate is not later than EndDate.
        /// </summary>
        private DateTime _endDate;
        private DateTime _startDate;
        /// <summary>
        /// Documents stays null until a list is assigned; the property hands out the stored list
        /// itself, so changes made through it by one caller are seen by every other holder of this
        /// object.
        /// </summary>
        private List<ReportFrame> _documents;
        /// <summary>
        /// The three tables are independent references; filling DataTable does not fill
        /// ExportdataTable or PrintDataTable, and each must be assigned on its own.
        /// </summary>
        private DataTable _reportDataTable;
        private DataTable _exportDataTable;
        private DataTable _printDataTable;
        /// <summary>
        /// Kept separate from Columns, so the two arrays may differ in length and content; nothing
        /// here keeps them in step.
        /// </summary>
        private string[] _pdfColumnConfiguration = null;
        /// <summary>
        /// Null until assigned; as a Dictionary it throws on a duplicate key passed to Add, while
        /// setting through the indexer keeps the last value written.
        /// </summary>
        private Dictionary<string, string> _reportVars;

        /// <summary>
        /// ReportA4 and PrintDataTableA4 form a second pair stored alongside the main report data,
        /// set and read independently of PrintDataTable.
        /// </summary>
        private ReportBE _reportA4;
        private DataTable _printDataTableA4;
        public List<ReportFrame> Documents { get => _documents; set => _documents = value; }
        public DataTable DataTable { get => _reportDataTable; set => _reportDataTable = value; }
        public DataTable ExportdataTable { get => _exportDataTable; set => _exportDataTable = value; }
        public DataTable PrintDataTable { get => _printDataTable; set => _printDataTable = value; }
        public string Name { get => _name; set => _name = value; }
        public string GraphPath { get => _graphPath; set => _graphPath = value; }
        public string[] Columns { get => _columns; set => _columns = value; }
        public DateTime StartDate { get => _startDate; set => _startDate = value; }
        public DateTime EndDate { get => _endDate; set => _endDate = value; }
        public string[] PDFColumnConfiguration { get => _pdfColumnConfiguration; set => _pdfColumnConfiguration = value; }
        public Dictionary<string, string> ReportVars { get => _reportVars; set => _reportVars = value; }
        public string ReportQuery { get => _reportQuery; set => _reportQuery = value; }
        public ReportBE ReportA4 { get => _reportA4; set => _reportA4 = value; }
        public DataTable PrintDataTableA4 { get => _printDataTableA4; set => _printDataTableA4 = value; }
    }

    /// <summary>
    /// Each cell is a separate property, so a row has room for exactly 33 values; a source wider
    /// than that has no slot for a 34th unless a field, a property and a constructor line are added
    /// together.
    /// </summary>
    public class ReportFrame
    {
        private string _column1;
        private string _column2;
        private string _column3;
        private string _column4;
        private string _column5;
        private string _column6;
        private string _column7;
        private string _column8;
        private string _column9;
        private string _column10;
        private string _column11;
        private string _column12;
        private string _column13;
        private string _column14;
        private string _column15;
        private string _column16;
        private string _column17;
        private string _column18;
        private string _column19;
        private string _column20;
        private string _column21;
        private string _column22;
        private string _column23;
        private string _column24;
        private string _column25;
        private string _column26;
        private string _column27;
        private string _column28;
        private string _column29;
        private string _column30;
        private string _column31;
        private string _column32;
        private string _column33;

        public string Column1 { get => _column1; set => _column1 = value; }
        public string Column2 { get => _column2; set => _column2 = value; }
        public string Column3 { get => _column3; set => _column3 = value; }
        public string Column4 { get => _column4; set => _column4 = value; }
        public string Column5 { get => _column5; set => _column5 = value; }
        public string Column6 { get => _column6; set => _column6 = value; }
        public string Column7 { get => _column7; set => _column7 = value; }
        public string Column8 { get => _column8; set => _column8 = value; }
        public string Column9 { get => _column9; set => _column9 = value; }
        public string Column10 { get => _column10; set => _column10 = value; }
        public string Column11 { get => _column11; set => _column11 = value; }
        public string Column12 { get => _column12; set => _column12 = value; }
        public string Column13 { get => _column13; set => _column13 = value; }
        public string Column14 { get => _column14; set => _column14 = value; }
        public string Column15 { get => _column15; set => _column15 = value; }
        public string Column16 { get => _column16; set => _column16 = value; }
        public string Column17 { get => _column17; set => _column17 = value; }
        public string Column18 { get => _column18; set => _column18 = value; }
        public string Column19 { get => _column19; set => _column19 = value; }
        public string Column20 { get => _column20; set => _column20 = value; }
        public string Column21 { get => _column21; set => _column21 = value; }
        public string Column22 { get => _column22; set => _column22 = value; }
        public string Column23 { get => _column23; set => _column23 = value; }
        public string Column24 { get => _column24; set => _column24 = value; }
        public string Column25 { get => _column25; set => _column25 = value; }
        public string Column26 { get => _column26; set => _column26 = value; }
        public string Column27 { get => _column27; set => _column27 = value; }
        public string Column28 { get => _column28; set => _column28 = value; }
        public string Column29 { get => _column29; set => _column29 = value; }
        public string Column30 { get => _column30; set => _column30 = value; }
        public string Column31 { get => _column31; set => _column31 = value; }
        public string Column32 { get => _column32; set => _column32 = value; }
        public string Column33 { get => _column33; set => _column33 = value; }

        /// <summary>
        /// Sets all 33 cells to the empty string so that reading an untouched cell gives "" rather
        /// than null; a setter can still store null afterwards.
        /// </summary>
        public ReportFrame()
        {
            _column1 = "";
            _column2 = "";
            _column3 = "";
            _column4 = "";
            _column5 = "";
            _column6 = "";
            _column7 = "";
            _column8 = "";
            _column9 = "";
            _column10 = "";
            _column11 = "";
            _column12 = "";
            _column13 = "";
            _column14 = "";
            _column15 = "";
            _column16 = "";
            _column17 = "";
            _column18 = "";
            _column19 = "";
            _column20 = "";
            _column21 = "";
            _column22 = "";
            _column23 = "";
            _column24 = "";
            _column25 = "";
            _column26 = "";
            _column27 = "";
            _column28 = "";
            _column29 = "";
            _column30 = "";
            _column31 = "";
            _column32 = "";
            _column33 = "";
        }

    }
}
