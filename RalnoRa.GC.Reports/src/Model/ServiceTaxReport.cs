/*
 * Sums, for each closing user and calendar day, the signed service-charge lines and the signed
 * other lines from two document-body tables, within a date and time range. Refresh first turns the
 * two date inputs into text parameter values, including their time parts for the hidden time
 * parameters. It then hands GetQuery's SQL, the parameter groups and the extra time parameters to
 * ReportDataProvider. The returned DataTable is mapped by GetValuesFromDataTable into
 * ServiceTaxReportData items held in _values, which Values exposes and SetValues can replace, and
 * ReportRefreshed fires at the end of each Refresh.
 */
namespace RalnoRa.GC.Reports.Model
{
    #region Usings
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using RalnoRa.GC.Reports.Data;
    using RalnoRa.Utils;
    using RalnoRa.Framework;
    using RalnoRa.Entities;
    using RalnoRa.Utils.Localization;
    #endregion

    /// <summary>
    /// One row per closing user per calendar day.
    /// </summary>
    public class ServiceTaxReportData
    {
        #region Properties

        [DisplayNameLocalized(35145)]
		[ColumnWidth(80)]
		[EntityType(typeof(UserBE), "CloseUserId")]
		public int UserId { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// Text in year-month-day form from the SQL date_format call, while CloseDate below holds
        /// the same day as a DateTime with no time part, from DATE(CloseDate).
        /// </summary>
        public string Date { get; set; }
        public DateTime CloseDate { get; set; }
        /// <summary>
        /// Signed sums from the query. Lines of documents whose CashierFlow is 1 add, lines with
        /// flow 2 subtract, and any other flow or a missing document type adds 0. For example, a
        /// service line of 12.50 on a flow 2 document adds -12.50 to ServiceTax.
        /// </summary>
        public decimal ServiceTax { get; set; }
        public decimal SalesTotal { get; set; }

        #endregion
    }

    [ClassTranslation(31218)]
    [ReportDataType(typeof(ServiceTaxReportData))]
    public class ServiceTaxReport : ReportBase
    {
        /// <summary>
        /// The two date parameters are the only visible inputs. The two time parameters carry just
        /// the time of day of those dates, are recalculated in Refresh, and travel in _extraParams.
        /// </summary>
        ReportParameter<Date> _initialDate;
        ReportParameter<Date> _finalDate;
        ReportParameter<DateTime> _initialTime;
        ReportParameter<DateTime> _finalTime;
        List<ReportParameter> _extraParams;
        /// <summary>
        /// Starts empty so Values returns an empty list before the first Refresh. Refresh and
        /// SetValues replace it rather than adding to it.
        /// </summary>
        List<ServiceTaxReportData> _values = new List<ServiceTaxReportData>();
        ObservableCollection<Column> _columns;

        public ServiceTaxReport()
        {
            // Parameters are built first so the fields read by Refresh and GetQuery are never
            // null. Columns come from the attributes of ServiceTaxReportData.
            this.SetupParams();
            this._columns = Extensions.GetColumns(typeof(ServiceTaxReportData));
        }

        private void SetupParams()
        {
            // The defaults span the current calendar year, January 1 to December 31, both at
            // midnight. Traced through Refresh, both time values become 00:00:00. The start day
            // then counts from its first second, and the midnight rule in the where clause
            // includes all of December 31.
            this._initialDate = new ReportParameter<Date>
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                Value = new DateTime(DateTime.Now.Year, 1, 1),
                ParamHolder = "@initialDate",
                Dynamic = false
            };

            this._finalDate = new ReportParameter<Date>
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                Value = new DateTime(DateTime.Now.Year, 12, 31),
                ParamHolder = "@finalDate",
                Dynamic = false
            };

            // These time parameters are passed as extra parameters, outside the parameter groups,
            // so they do not appear as inputs. Their values are overwritten on every Refresh.
            this._initialTime = new ReportParameter<DateTime>()
            {
                ParamHolder = "@initialTime",
                ParamValue = this._initialDate.Value.ToString("HH:mm:ss"),
                Dynamic = false
            };

            this._finalTime = new ReportParameter<DateTime>
            {
                ParamHolder = "@finalTime",
                ParamValue = this._finalDate.Value.ToString("HH:mm:ss"),
                Dynamic = false
            };

            // Passed as the third argument of ExecuteQuery in Refresh, so the @initialTime and
            // @finalTime placeholders in the where clause get values even though no parameter
            // group shows them.
            this._extraParams = new List<ReportParameter>(2)
            {
                this._initialTime,
                this._finalTime
            };

            // Only the two dates go into the visible group, under a translated caption.
            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>(2)
                {
                    this._initialDate,
                    this._finalDate
                }
            });
        }

        public override string Name
        {
            get
            {
                return Language.Translate(31218);
            }
        }

        public override IList Values
        {
            get
            {
                return this._values;
            }
        }

        public override void Refresh()
        {
            // ParamValue is the text sent for each placeholder. Only the date part is written
            // here, and the typed Value is left unchanged.
            this._initialDate.ParamValue = this._initialDate.Value.ToString("yyyy-MM-dd");
            this._finalDate.ParamValue = this._finalDate.Value.ToString("yyyy-MM-dd");

            // The time part of each date bound is sent separately for the TIME() conditions in the
            // where clause.
            this._initialTime.ParamValue = this._initialDate.Value.ToString("HH:mm:ss");
            this._finalTime.ParamValue = this._finalDate.Value.ToString("HH:mm:ss");

            // The ParamHolder names set in SetupParams are the placeholders written into
            // GetQuery's where clause, so renaming one side alone leaves a placeholder without a
            // value.
            DataTable dataTable = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery(), this.ParameterGroups, this._extraParams);

            // A null table keeps the previous _values, so the report keeps the last result it had.
            if (dataTable != null)
            {
                // The cast holds because GetValuesFromDataTable always builds a
                // List<ServiceTaxReportData>.
                this._values = (List<ServiceTaxReportData>)this.GetValuesFromDataTable(dataTable);
            }

            // Raised whether or not the query returned a table.
            if (this.ReportRefreshed != null)
            {
                this.ReportRefreshed(this, EventArgs.Empty);
            }
        }

        public override Type ValuesType
        {
            get
            {
                return typeof(ServiceTaxReportData);
            }
        }

        public override ReportQuery GetQuery()
        {
            // The SQL places ReportQuery.WHERE_CLAUSE between the joins and GROUP BY, and the
            // conditions are set in WhereClause below using the four ParamHolder names. Rows are
            // ordered only by user, so the order of days within one user is not set by the query.
            ReportQuery query = new ReportQuery();
            // Both posted and manual document bodies are combined with UNION ALL, so both sources
            // are counted. Lines with item key 9003 are summed as service charge and all other
            // lines as sales, with the sign set by CashierFlow.
            query.Sql =
            @"SELECT 
                    View1.CloseUserId AS UserId, 
                    usr.Name As UserName, 
                    date_format(CloseDate,'%Y-%m-%d') AS DATE, 
                    DATE(CloseDate) AS CloseDate, 
                    SUM(CASE 
               		WHEN DocType.CashierFlow = 1 AND ItemKeyId = 9003 THEN
               			( View1.Total )
                    WHEN DocType.CashierFlow = 2 AND ItemKeyId = 9003 THEN
               			( ( -1 ) * ( View1.Total ) )
                    ELSE 0.00
                END ) AS ServiceTax, 
                    SUM(CASE 
               		WHEN DocType.CashierFlow = 1 AND ItemKeyId != 9003 THEN
               			( View1.Total )
                    WHEN DocType.CashierFlow = 2 AND ItemKeyId != 9003 THEN
               			( ( -1 ) * ( View1.Total ) )
                    ELSE 0.00
                END ) AS SalesTotal
            FROM (
                    SELECT 
                        Total,
                        CloseUserId,
                        ItemKeyId,	
                        CloseDate,
                        DocumentTypeId,
                        DiscountValue
                    FROM 
                        DocumentsBodys AS DocBodys
                    UNION ALL
                    SELECT 
                        Total,
                        CloseUserId,
                        ItemKeyId,
                        CloseDate,
                        DocumentTypeId,
                        DiscountValue
                    FROM 
                        DocBodysManual AS DocBodysMan
                )  AS View1
				
                LEFT JOIN XConfigDocumentsTypes AS DocType
                       ON DocType.Id = View1.DocumentTypeId
			  LEFT JOIN Users AS usr
			         ON usr.Id = View1.CloseUserId  " +
            ReportQuery.WHERE_CLAUSE +
            @"GROUP BY 
				View1.CloseUserId, DATE(CloseDate)
			ORDER BY 
				View1.CloseUserId;
			";
            // The time bounds apply only on the boundary days. An end time of midnight (a date-only
            // end value) includes the whole end day.
            query.WhereClause = @"WHERE 
                ( 
           	( DATE( View1.CloseDate ) > DATE(" + this._initialDate.ParamHolder + ") OR ( DATE( View1.CloseDate ) = DATE(" + this._initialDate.ParamHolder + ") AND TIME( View1.CloseDate ) >= TIME(" + this._initialTime.ParamHolder + @") ) ) 
           	AND 
           	( DATE( View1.CloseDate ) < DATE(" + this._finalDate.ParamHolder + ") OR ( DATE( View1.CloseDate ) = DATE(" + this._finalDate.ParamHolder + ") AND ( TIME(" + this._finalTime.ParamHolder + ") = TIME('00:00:00') OR TIME( View1.CloseDate ) <= TIME(" + this._finalTime.ParamHolder + ") ) ) ))";
            query.DataTableName = "ServiceTaxReport";
            return query;
        }

        public override ObservableCollection<Column> Columns
        {
            get
            {
                return this._columns;
            }
        }

        public override IList GetValuesFromDataTable(System.Data.DataTable dataTable)
        {
            List<ServiceTaxReportData> values = new List<ServiceTaxReportData>(dataTable.Rows.Count);

            try
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    // Columns are read by position in SELECT order: user id, user name, date text,
                    // close date, service tax, sales total. A change to the SELECT order or column
                    // types needs the same change here.
                    DataRow row = dataTable.Rows[i];
                    ServiceTaxReportData data = new ServiceTaxReportData();

                    // Direct casts need the exact provider types (int, string, decimal, DateTime).
                    // A mismatch throws, which the empty catch hides, and the list is cut short at
                    // that row.
                    if (!row.IsNull(0)) { data.UserId = (int)row[0]; }
                    // A null column leaves the property at its default. For example, UserName
                    // stays null when the LEFT JOIN finds no user, and amounts stay 0.
                    if (!row.IsNull(1)) { data.UserName = (string)row[1]; }
                    if (!row.IsNull(2)) { data.Date = (string)row[2]; }
                    if (!row.IsNull(3)) { data.CloseDate = (DateTime)row[3]; }
                    if (!row.IsNull(4)) { data.ServiceTax = (decimal)row[4]; }
                    if (!row.IsNull(5)) { data.SalesTotal = (decimal)row[5]; }
                    values.Add(data);
                }
            }
            catch (Exception)
            {
            }

            // Holds every row mapped before any failure.
            return values;
        }

        /// <summary>
        /// Replaces the list directly. Anything other than a List&lt;ServiceTaxReportData&gt;
        /// throws InvalidCastException at the cast.
        /// </summary>
        public override void SetValues(IList values)
        {
            this._values = (List<ServiceTaxReportData>)values;
        }

        /// <summary>
        /// A fixed identifier for this report type, the same for every instance.
        /// </summary>
        public override string ReportGuid
        {
            get
            {
                return "848DEA24-9750-459D-8646-2402E9CC0DDD";
            }
        }
    }
}
