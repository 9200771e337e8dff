/*
 * Builds a report of employee clock-in and clock-out records filtered by date range, time-of-day
 * range and employee id range. The constructor registers three parameter groups and then builds
 * the grid columns from the attributes on EmployeeCheckingData. Refresh copies each parameter's
 * Value into its ParamValue as text, runs the GetQuery SQL through ReportDataProvider, and turns
 * the returned table into rows with GetValuesFromDataTable. It then raises ReportRefreshed.
 * SetValues lets a caller replace the row list directly, bypassing the query.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using RalnoRa.Framework;
using RalnoRa.Utils.Localization;
using RalnoRa.Utils;
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Data;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// One clock-in or clock-out row: the date and time-of-day split from a single datetime column.
    /// </summary>
    [ClassTranslation(31525)]
    public class EmployeeCheckingData
    {
        /// <summary>
        /// Filled from result column 0, which the query produces with DATE(Date), so it carries
        /// only the day of the record.
        /// </summary>
        [DisplayNameLocalized(35183)]
        [ColumnWidth(40)]
        public DateTime Date { get; set; }

        /// <summary>
        /// Filled from result column 1, produced by TIME(Date), so it holds the time of day of the
        /// same record.
        /// </summary>
        [DisplayNameLocalized(35184)]
        [ColumnWidth(40)]
        public TimeSpan Hours { get; set; }

        /// <summary>
        /// Shares its display name with Id, which is hidden from the grid.
        /// </summary>
        [DisplayNameLocalized(35187)]
        [EntityType(typeof(UserBE))]
        [ColumnWidth(70)]
        [SensitiveDataCellTemplate(typeof(UserBE), "Id", "EmployeeId")]
        public int EmployeeId { get; set; }

        /// <summary>
        /// Comes from a LEFT JOIN on Users, so it stays null when no user row matches EmployeeId.
        /// </summary>
        [DisplayNameLocalized(35188)]
        [ColumnWidth(110)]
        [SensitiveDataCellTemplate(typeof(UserBE), "Name", "EmployeeId")]
        public string EmployeeName { get; set; }

        /// <summary>
        /// Holds the translated label rather than the stored code: MovementType 1 shows text 10156,
        /// and any other value, including null, shows text 10157.
        /// </summary>
        [DisplayNameLocalized(35186)]
        public string MovementType { get; set; }

        /// <summary>
        /// The employeechecking row's own Id; it is read into the row but kept out of the grid.
        /// </summary>
        [DisplayNameLocalized(35187)]
        [Browsable(false)]
        public int Id { get; set; }
    }

    [ClassTranslation(31215)]
    [ReportDataType(typeof(EmployeeCheckingData))]
    public class EmployeeCheckingReport : ReportBase
    {
        /// <summary>
        /// Built in the constructor after SetupParams, from the attributes of EmployeeCheckingData,
        /// and never rebuilt.
        /// </summary>
        private ObservableCollection<Column> _columns;
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        private ReportParameter<string> _initialTime;
        private ReportParameter<string> _finalTime;
        private ReportParameterLookup<int, UserBE> _initialUser;
        private ReportParameterLookup<int, UserBE> _finalUser;

		/// <summary>
		/// Starts empty so Values returns a list before the first Refresh; Refresh or SetValues can
		/// later replace it, or set it to null.
		/// </summary>
		private List<EmployeeCheckingData> _values = new List<EmployeeCheckingData>();

        public EmployeeCheckingReport()
        {
            SetupParams();
            _columns = typeof(EmployeeCheckingData).GetColumns();

        }

        private void SetupParams()
        {
            // Together with _finalDate, the default range runs from January 1 to December 31 of
            // the current year.
            _initialDate = new ReportParameter<Date>
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                ParamHolder = "@initialDate",
                CaptionWidth = 75,
                Value = new Date(Date.Today.Year, 1, 1),
                Dynamic = false
            };

            _finalDate = new ReportParameter<Date>
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                ParamHolder = "@finalDate",
                CaptionWidth = 75,
                Value = new DateTime(Date.Today.Year, 12, 31),
                Dynamic = false
            };

            // The mask accepts hours up to 24 so that "24:00" can act as the end of the day.
            _initialTime = new ReportParameter<string>
            {
                Dynamic = false,
                Value = "00:00",
                Name = "InitialTime",
                Caption = Language.Translate(33076),
                CaptionWidth = 75,
                ParamHolder = "@initialTime",
                Mask = "([01]?[0-9]|2[0-4]):[0-5][0-9]",
                Description = Language.Translate(33080)
            };

            _finalTime = new ReportParameter<string>
            {
                Dynamic = false,
                Value = "24:00",
                Name = "FinalTime",
                Caption = Language.Translate(33077),
                CaptionWidth = 75,
                ParamHolder = "@finalTime",
                Description = Language.Translate(33081),
                Mask = "([01]?[0-9]|2[0-4]):[0-5][0-9]"
            };

            // Defaults 0 and 999999999 make the employee range cover all ids unless narrowed.
            _initialUser = new ReportParameterLookup<int, UserBE>
            {
                Name = "InitialUser",
                Caption = Language.Translate(33067),
                Value = 0,
                ParamHolder = "@initialUser",
                Dynamic = false
            };

            // The two user parameters are Lookup parameters over UserBE, and their values are
            // plain ids compared with BETWEEN, so the lower id must not exceed the upper one.
            _finalUser = new ReportParameterLookup<int, UserBE>
            {
                Name = "FinalUser",
                Caption = Language.Translate(33068),
                Value = 999999999,
                ParamHolder = "@finalUser",
                Dynamic = false
            };

            // Each ParamHolder name declared in these groups must match a placeholder in
            // WhereClause, because the whole ParameterGroups list is handed to ExecuteQuery.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>(2) { _initialDate, _finalDate }
            });

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33078))
            {
                Parameters = new List<ReportParameter>(2) { _initialTime, _finalTime }
            });

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33079))
            {
                Parameters = new List<ReportParameter>(2) { _initialUser, _finalUser }
            });
        }

        public override string Name
        {
            // Translated on every read, so the name follows the current language.
            get { return Language.Translate(31215); }
        }

        /// <summary>
        /// Returns the live list rather than a copy, so changes made through it also change the
        /// report's rows.
        /// </summary>
        public override IList Values
        {
            get { return _values; }
        }

        public override void Refresh()
        {
            // Dates are sent as year-month-day text, and the where clause converts them back with
            // DATE().
            _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
            _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");

            // Times pass as the raw text typed, e.g. "08:30", and SQL converts them with TIME().
            _initialTime.ParamValue = _initialTime.Value;
            _finalTime.ParamValue = _finalTime.Value;

            // Ids go to SQL as decimal text; with the defaults they are "0" and "999999999".
            _initialUser.ParamValue = _initialUser.Value.ToString();
            _finalUser.ParamValue = _finalUser.Value.ToString();

            // GetQuery is rebuilt on every refresh, so the movement labels embedded in the SQL
            // follow the language active at that moment.
            DataTable dtData = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
            // On a null table the previous _values stay in place; the as-cast yields null if the
            // result is not a List<EmployeeCheckingData>.
            if (dtData != null)
                _values = GetValuesFromDataTable(dtData) as List<EmployeeCheckingData>;
			
            // Raised after _values has been updated, so handlers that read Values see the new
            // rows.
            if (ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);
        }

        public override Type ValuesType
        {
            get { return typeof(EmployeeCheckingData); }
        }

        /// <summary>
        /// Builds the SQL with ReportQuery.WHERE_CLAUSE as a marker where WhereClause is inserted;
        /// the parameter values themselves are bound through their placeholders, not concatenated.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            var query = new ReportQuery();
            // Movement labels are translated text embedded as SQL literals, so single quotes are
            // doubled; a null translation becomes an empty label.
            query.Sql =
                "SELECT "+
                    "DATE(Date) as Date, "+
                    "TIME(Date) as Hours, "+
                    "EmployeeId, "+
                "(CASE WHEN MovementType = 1 "+
                    "THEN '" + (Language.Translate(10156) ?? "").Replace("'", "''") + "' "+
                    "ELSE '" + (Language.Translate(10157) ?? "").Replace("'", "''") + "' "+
                "END) AS MovementType, "+
                "EmployeeChecking.Id AS Id, "+
                "Usr.Name AS EmployeeName " +
                "FROM employeechecking " +
                "LEFT JOIN Users As Usr "+
                "ON Usr.Id = EmployeeId " + ReportQuery.WHERE_CLAUSE + ";";

            // Date and time are filtered independently, so 08:00–12:00 over a week returns only
            // morning records of every day, not one continuous span.
            query.WhereClause =
                " WHERE (" +
                "DATE( Date ) >= DATE(" + _initialDate.ParamHolder + ")" +
                " AND " + 
                "TIME( Date ) >= TIME(" + _initialTime.ParamHolder + ")" +
                " AND " +
                "DATE( Date ) <= DATE(" + _finalDate.ParamHolder + ")" +
                " AND " +
                "TIME( Date ) <= TIME(" + _finalTime.ParamHolder + ")" +
                " AND " +
                "EmployeeId BETWEEN " + _initialUser.ParamHolder + " AND " + _finalUser.ParamHolder + ")";

            query.DataTableName = "AverageConsumptionByHeadReport";
            return query;
        }

        public override ObservableCollection<Column> Columns
        {
            get { return _columns; }
        }

        /// <summary>
        /// Reads columns by position, so the SELECT order (Date, Hours, EmployeeId, MovementType,
        /// Id, EmployeeName) must be kept; a cast failure stops reading and is passed on to the
        /// caller.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            // Capacity is set to the row count because every row becomes exactly one item.
            var list = new List<EmployeeCheckingData>(dataTable.Rows.Count);
            try
            {
                for (var i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow row = dataTable.Rows[i];
                    var report = new EmployeeCheckingData();

                    // The casts unbox directly, so column 0 must hold a DateTime, column 1 a
                    // TimeSpan and columns 2 and 4 an Int32; a long or string value throws
                    // InvalidCastException instead of being converted.
                    if (!row.IsNull(0))
                        report.Date = (DateTime)row[0];

                    if (!row.IsNull(1))
                        report.Hours = (TimeSpan)row[1];

                    if (!row.IsNull(2))
                        report.EmployeeId = (int)row[2];

                    if (!row.IsNull(3))
                        report.MovementType = (string)row[3];

                    if (!row.IsNull(4))
                        report.Id = (int)row[4];

                    if (!row.IsNull(5))
                        report.EmployeeName = (string)row[5];

                    // Every row is added, even one whose columns were all null; such a row keeps
                    // the defaults DateTime.MinValue, a zero TimeSpan, 0 ids and null strings.
                    list.Add(report);
                }
            }
            catch (Exception)
            {
                throw;
            }

            return list;
        }

        public override void SetValues(IList values)
        {
            // The cast throws unless values is a List<EmployeeCheckingData>; a null argument
            // passes and makes Values return null.
            _values = (List<EmployeeCheckingData>)values;
        }

        public override string ReportGuid => "42D3E561-FDD6-4A6F-A681-E49B46D2E4FB";//o identificador universal deste relatório
    }
}
