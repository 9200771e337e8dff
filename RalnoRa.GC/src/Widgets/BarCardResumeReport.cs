/*
 * Builds a one-day bar-card summary for a dashboard widget. Refresh sends GetQuery's three SQL
 * statements and the parameter groups to the report data provider. GetValuesFromDataSet then turns
 * the three result tables into a single BarCardResumeData record. That record is stored in Values
 * and, as a dictionary, in WidgetValues. The session date parameter created in the constructor
 * sets the query's date filter and, when it differs, first moves the shared session manager to
 * that date.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Widgets
{
    public class BarCardResumeReport : ReportBase, ICloudWidgetDataHolder
    {
        #region Fields

        List<BarCardResumeData> _values;
        /// <summary>
        /// Created once by CreateParameters and also placed in ParameterGroups, so the SessionDate
        /// property and the parameter group read and write the same object.
        /// </summary>
        ReportParameter<Date> _sessionDate;

        #endregion

        #region Attributes
        public DateTime SessionDate
        {
            get
            {
                return _sessionDate.Value;
            }
            set
            {
                _sessionDate.Value = value;
            }
        }
        #endregion

        /// <summary>
        /// Holds at most one dictionary, replaced on each load that returns three tables; stays
        /// empty until the first such load.
        /// </summary>
        List<Dictionary<string, object>> _widgetValues = new List<Dictionary<string, object>>();
        #region Methods

        public BarCardResumeReport()
        {
            CreateParameters();
        }

        private void CreateParameters()
        {
            var defaultGroup = new ReportParameterGroup("SessionDate");
            
            // Defaults to today's date with the time part removed.
            var sessionDate = new ReportParameter<Date>
            {
                Value = DateTime.Now.Date,

            };
            sessionDate.ParamHolder = "@sessiondate";
            sessionDate.Name = "sessiondate";
            sessionDate.Caption = Language.Translate(45300);
            sessionDate.IsVisibleOnWidget = true;
           
            _sessionDate = sessionDate;
            

            defaultGroup.Parameters = new List<ReportParameter>
            {
                _sessionDate
            };

            // Refresh passes this group list to the data provider together with the query.
            ParameterGroups.Add(defaultGroup);
        }

        public override string Name
        {
            get { return Language.Translate(14191); }
        }

        public override System.Collections.IList Values
        {
            get { return _values; }
        }

        public override Type ValuesType
        {
            get { return typeof(BarCardResumeData); }

        }

        public List<Dictionary<string, object>> WidgetValues
        {
            get { return _widgetValues; }
        }

        public override ReportQuery GetQuery()
        {
            // Side effect before building the SQL: if the shared session manager's date differs
            // from the report's date, the session date is switched to the report's date.
            if (DiscoSessionManager.Instance.Config.SessionDate.Date != (DateTime)_sessionDate.Value) DiscoSessionManager.Instance.ChangeSessionDate(_sessionDate.Value);

            ReportQuery query = new ReportQuery();
            // Three statements separated by semicolons produce three result tables in this order:
            // paid cards (count, total), unpaid cards (count, total), and summed item quantity.
            // Each statement is filtered by the date, written into the text as yyyy-MM-dd.
            query.Sql = $"select cardcount, total from  xdview_totalpaid where date(SessionDate) = date('{_sessionDate.Value.ToString("yyyy-MM-dd")}');select cardcount, total from  xdview_totalnotpaid where date(SessionDate) = date('{_sessionDate.Value.ToString("yyyy-MM-dd")}');SELECT sum(Quantity) FROM xdview_carddetails where date(SessionDate) = date('{_sessionDate.Value.ToString("yyyy-MM-dd")}');";

            return query;
        }

        public override void Refresh()
        {
            // A null data set keeps the previous values, but the Values change notification and
            // ReportRefreshed still fire.
            DataSet dataSet = ReportDataProvider.GetInstance().ExecuteMultipleQuery(GetQuery(), ParameterGroups);

            if (dataSet != null)
                SetValues(GetValuesFromDataSet(dataSet));
            
            RaisePropertyChanged("Values");

            if (ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);
        }

        public IList GetValuesFromDataSet(DataSet dataSet)
        {
            // Values are reset before the table count check, so a data set without exactly three
            // tables yields an empty list and leaves WidgetValues as it was.
            _values = new List<BarCardResumeData>();

            if (dataSet.Tables.Count == 3)
            {
                BarCardResumeData record = new BarCardResumeData();


                FillPaidCards(record, dataSet.Tables[0]);
                FillUnpaindCards(record, dataSet.Tables[1]);
                FillCardCount(record, dataSet.Tables[2]);
                // Average is paid total divided by paid count, e.g. 150.00 over 6 cards gives
                // 25.00; a zero paid total gives 0.
                if (record.paid_cards_value != 0)
                    record.card_average = record.paid_cards_value / record.paid_cards;
                else
                    record.card_average = 0;

                _values.Add(record);
                // Each call replaces the entry in WidgetValues with the current summary.
                WidgetValues.Clear();
                WidgetValues.Add(record.ToDictionary());
            }
            return _values;
        }

        /// <summary>
        /// Reads only the first row: column 0 as the count and column 1 as the value. An empty
        /// table, or a value that does not parse, sets that field to 0.
        /// </summary>
        private void FillPaidCards(BarCardResumeData record, DataTable dataTable)
        {
            int paidCards;
            decimal paidCardsValue;

            if (dataTable.Rows.Count > 0)
            {
                if (!int.TryParse(dataTable.Rows[0][0].ToString(), out paidCards)) paidCards = 0;
                if (!decimal.TryParse(dataTable.Rows[0][1].ToString(), out paidCardsValue)) paidCardsValue = 0;
            }
            else
            {
                paidCards = 0;
                paidCardsValue = 0;
            }

            record.paid_cards = paidCards;
            record.paid_cards_value = paidCardsValue;
        }

        /// <summary>
        /// Same rules as FillPaidCards, applied to the unpaid-cards table.
        /// </summary>
        private void FillUnpaindCards(BarCardResumeData record, DataTable dataTable)
        {
            int unpaindCards;
            decimal unpaindCardsValue;

            if (dataTable.Rows.Count > 0)
            {
                if (!int.TryParse(dataTable.Rows[0][0].ToString(), out unpaindCards)) unpaindCards = 0;
                if (!decimal.TryParse(dataTable.Rows[0][1].ToString(), out unpaindCardsValue)) unpaindCardsValue = 0;
            }
            else
            {
                unpaindCards = 0;
                unpaindCardsValue = 0;
            }

            record.unpaid_cards = unpaindCards;
            record.unpaid_cards_value = unpaindCardsValue;
        }

        /// <summary>
        /// Takes the summed quantity from the first row's only column; a missing row or an
        /// unparseable value gives 0.
        /// </summary>
        private void FillCardCount(BarCardResumeData record, DataTable dataTable)
        {

            double totalItems;


            if (dataTable.Rows.Count > 0)
            {
                if (!double.TryParse(dataTable.Rows[0][0].ToString(), out totalItems)) totalItems = 0;

            }
            else
            {
                totalItems = 0;
            }

            record.total_items = totalItems;
        }

        /// <summary>
        /// This report loads through GetValuesFromDataSet instead; the single-table path returns
        /// null.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            return null;
        }

        /// <summary>
        /// Expects a List&lt;BarCardResumeData&gt;; another list type throws InvalidCastException.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<BarCardResumeData>)values;
        }

        #endregion
    }
}
