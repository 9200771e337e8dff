/*
 * Builds a sales report that totals quantity and amount for each hour of the day and each online
 * channel tag. The constructor loads the channel choices from the database and registers three
 * filter parameters. GetQuery turns the chosen channel into a SQL filter. Refresh runs that query
 * through ReportDataProvider with the parameter groups and maps each returned row to
 * OnlinePlatformSalesByTimeReportData through GetValuesFromDataTable. Values then exposes the
 * mapped list, and SetValues can replace it from outside.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// One grid row holds an hour bucket, a channel tag and the signed sums for that pair; the
    /// attributes set each column's localized header, cell template and width.
    /// </summary>
    public class OnlinePlatformSalesByTimeReportData : ItemAttributesHolder
    {
        /// <summary>
        /// Holds the hour label built in SQL, such as "14:00", not a full date.
        /// </summary>
        [DisplayNameLocalized("DateFormat")]
        public string DateFormat { get; set; }

        [DisplayNameLocalized("Channel")]
        public string Platform { get; set; }

        [QuantityCellTemplate]
        [DisplayNameLocalized("Quantity")]
        [ColumnWidth(60)]
        public decimal Quantity { get; set; }

        /// <summary>
        /// The cell template is given the field name CurrencyId to find the currency for the
        /// amount.
        /// </summary>
        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        [DisplayNameLocalized("lbl_Total")]
        public decimal TotalAmount { get; set; }
    }

    [ClassTranslation("PlatformSales")]
    [ReportDataType(typeof(OnlinePlatformSalesByTimeReportData))]
    public class OnlinePlatformSalesByTimeReport : ReportBase
    {
        #region Members

        /// <summary>
        /// Built once in the constructor from the row type's attributes and returned unchanged by
        /// Columns.
        /// </summary>
        private ObservableCollection<Column> _columns = null;
        private ReportParameterList<string> _platform = null;
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        /// <summary>
        /// Starts empty so Values is not null before the first Refresh; the whole list is replaced
        /// by each successful query or SetValues call.
        /// </summary>
        private List<OnlinePlatformSalesByTimeReportData> _values = new List<OnlinePlatformSalesByTimeReportData>();

        #endregion

        #region Constructor

        public OnlinePlatformSalesByTimeReport()
        {
            // Parameters are set up first, and that step queries the current database, so
            // constructing the report needs a working database connection.
            SetupParams();
            _columns = typeof(OnlinePlatformSalesByTimeReportData).GetColumns();
        }

        private void SetupParams()
        {
            // The key "(All)" acts as a sentinel: GetQuery compares the selected value with this
            // exact string, so the key here and the string there must stay identical.
            _platform = new ReportParameterList<string>()
            {
                Name = "Platform",
                Description = Language.Translate("ChannelDescription"),
                Caption = Language.Translate("Channel"),
                ParamHolder = "@platform",
                Value = "(All)",
                Dynamic = false
            };

            _platform.ValueList.Add(new KeyValuePair<string, string>("(All)", Language.Translate("All")));

            // Each distinct tag stored on document references of relation type 19 becomes a
            // channel choice, with the tag used as both key and label; null, empty and whitespace
            // tags are skipped.
            foreach (DataRow dr in Db.CurrentDatabase.GetDataTable("SELECT DISTINCT Tag from DocumentsReferences WHERE RelationType = 19;").Rows)
            {
                var value = !dr.IsNullOrNotExists("Tag") ? dr["Tag"].ToString() : null;
                if (!string.IsNullOrWhiteSpace(value))
                {
                    _platform.ValueList.Add(new KeyValuePair<string, string>(value, value));
                }
            }

            // The defaults give a window from one month before today up to today.
            _initialDate = new ReportParameter<Date>()
            {
                Name = "InitialDate",
                Description = Language.Translate("DateSalesReportDescription1"),
                Caption = Language.Translate("DateSalesReportCaption1"),
                ParamHolder = "@p_initialDate",
                Value = Date.Today.AddMonths(-1),
                Dynamic = false
            };

            _finalDate = new ReportParameter<Date>()
            {
                Name = "EndDate",
                Description = Language.Translate("DateSalesReportDescription2"),
                Caption = Language.Translate("DateSalesReportCaption2"),
                ParamHolder = "@p_finalDate",
                Value = Date.Today,
                Dynamic = false
            };

            // The ParamHolder names set above must match the placeholders in the SQL from
            // GetQuery, because the query is executed with these groups.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate("FiltersForTheInformation")) { Parameters = new List<ReportParameter>(2) { _platform, _initialDate, _finalDate } });
        }
        
        #endregion

        #region GridActionReport methods and props

        public override string ColumnGenerator => "columnGeneratorStyleWithWidth";
        
        public override string Name
        {
            get { return Language.Translate("PlatformSales"); }
        }

        public override IList Values
        {
            get { return _values; }
        }

        public override Type ValuesType
        {
            get { return typeof(OnlinePlatformSalesByTimeReportData); }
        }

        public override ObservableCollection<Column> Columns
        {
            get { return _columns; }
        }

        /// <summary>
        /// Runs the query, rebuilds the rows, then raises ReportRefreshed. A null table keeps the
        /// previous rows but still raises the event; an exception is logged and swallowed, and the
        /// event is not raised.
        /// </summary>
        public override void Refresh()
        {
            try
            {
                DataTable data = GC.Reports.Data.ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
                if (data != null)
                {
                    // The cast holds because GetValuesFromDataTable builds a List of this row
                    // type.
                    _values = (List<OnlinePlatformSalesByTimeReportData>)GetValuesFromDataTable(data);
                }

                ReportRefreshed?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// The start bound is midnight of the initial date, while the end bound compares dates
        /// only, so a sale at 23:59 on the final date is still counted.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // With "(All)" the filter only requires a tag, so sales lines with no matching
            // reference row from the LEFT JOIN are dropped; any other choice matches that one tag
            // exactly.
            string filter = "docRef.Tag IS NOT NULL";

            if (_platform.Value != "(All)")
            {
                filter = "docRef.Tag = @platform";
            }

            // Rows are grouped by the hour of CloseDate and by tag. DATE_FORMAT with %H gives the
            // two-digit hour, so 14:37 becomes "14:00". Lines whose document type has CashierFlow
            // 2 are subtracted, so an hour with 5 units on other lines and 2 on CashierFlow 2
            // lines reports 3. Only document types with DocumentType 0 are included.
            return new ReportQuery
            {
                Sql = @"SELECT
                            CONCAT(DATE_FORMAT(DocBody.CloseDate,'%H'),':','00') AS DateFormat,
                            docRef.Tag as Platform,
                            SUM(CASE WHEN docType.CashierFlow = 2 THEN -round(DocBody.Quantity, 3) ELSE round(DocBody.Quantity, 3) END) as Quantity,
                            SUM(CASE WHEN docType.CashierFlow = 2 THEN -DocBody.TotalAmount ELSE DocBody.TotalAmount END) as TotalAmount
                        FROM DocumentsBodys as DocBody
                        INNER JOIN XConfigDocumentsTypes as docType 
                                ON docType.Id = DocBody.DocumentTypeId
                        LEFT JOIN DocumentsReferences AS docRef
                                ON docRef.DestinationBodyGuid = DocBody.Guid AND docRef.RelationType = 19
                        " + ReportQuery.WHERE_CLAUSE + @"
                        GROUP BY DateFormat, Platform;",
                WhereClause = "WHERE " + filter +  @"
                                    AND DocBody.CloseDate >= DATE(@p_initialDate) and date(DocBody.CloseDate) <= date(@p_finalDate)
                                    AND docType.DocumentType = 0 ",
                DataTableName = "DetailSalesReport"
            };
        }

        #region Data
        /// <summary>
        /// Maps each row by column name. A null or missing column leaves its property at the
        /// default, null text or zero, and a null table gives an empty list rather than null.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            var values = new List<OnlinePlatformSalesByTimeReportData>();

            if (data == null)
            {
                return values;
            }

            foreach (DataRow dr in data.Rows)
            {
                var details = new OnlinePlatformSalesByTimeReportData();

                if (!dr.IsNullOrNotExists("DateFormat"))
                {
                    details.DateFormat = dr["DateFormat"].ToString();
                }

                if (!dr.IsNullOrNotExists("Platform"))
                {
                    details.Platform = dr["Platform"].ToString();
                }

                if (!dr.IsNullOrNotExists("Quantity"))
                {
                    // Convert.ToDecimal accepts whichever numeric type the database returns for
                    // the SUM.
                    details.Quantity = Convert.ToDecimal(dr["Quantity"]);
                }

                if (!dr.IsNullOrNotExists("TotalAmount"))
                {
                    details.TotalAmount = Convert.ToDecimal(dr["TotalAmount"]);
                }

                values.Add(details);
            }

            return values;
        }

        /// <summary>
        /// The argument must be a List of OnlinePlatformSalesByTimeReportData, or the cast throws.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<OnlinePlatformSalesByTimeReportData>)values;
        }
        #endregion

        #endregion
    }
}
