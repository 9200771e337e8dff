/*
 * Builds a widget report of service orders created within a period that ends at a hidden session
 * date and reaches back a chosen number of weeks, months or years. The constructor registers
 * parameter groups for the responsible employee, the order state, the period, whether closed and
 * deleted orders are included, and the session date. GetQuery turns the current parameter values
 * into SQL, with the dates inlined as literals and the employee and state left as placeholders.
 * Refresh runs that query through ReportDataProvider together with ParameterGroups, maps the
 * resulting DataTable into ServiceOrderWidgetData rows, stores them in _values and raises
 * ReportRefreshed. SetValues replaces the stored rows directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.Utils.Printing;

namespace RalnoRa.GC.Reports
{
    [ClassTranslation(37411)]
    public class ServiceOrderWidgetReport : ReportBase
    {

        /// <summary>
        /// Order state choice. Its first entry uses tmpId as the key, and while that entry is
        /// selected the query gets no state filter.
        /// </summary>
        private ReportParameterList<string> _serviceOrderState;
        /// <summary>
        /// How many period units to reach back from the session date. It is read as a string
        /// through ParamValue and converted in generateDatesInterval.
        /// </summary>
        private ReportParameter<int> _dateValue;
        /// <summary>
        /// Period unit. Its keys come from populateDateInterval and must match the cases in
        /// generateDatesInterval. It has no ParamHolder, so it only shapes the inlined dates.
        /// </summary>
        private ReportParameterList<string> _dateDimension;
        /// <summary>
        /// Responsible user. A Value of 0 (the default) adds no employee filter, and the selected
        /// entity's name is appended to Name.
        /// </summary>
        private ReportParameterLookup<int, UserBE> _employeeParameter;
        /// <summary>
        /// When false, GetQuery excludes closed orders. The default, true, adds no condition.
        /// </summary>
        private ReportParameter<bool> _closed;
        /// <summary>
        /// When false, GetQuery excludes deleted orders. The default, true, adds no condition.
        /// </summary>
        private ReportParameter<bool> _deleted;
        /// <summary>
        /// Rows shown by the report. Refresh and SetValues replace the whole list rather than
        /// adding to it.
        /// </summary>
        private List<ServiceOrderWidgetData> _values = new List<ServiceOrderWidgetData>();
        /// <summary>
        /// End of the date range. It defaults to the date the report was constructed and sits in an
        /// invisible group.
        /// </summary>
        private ReportParameter<Date> _sessionDate;

        /// <summary>
        /// Key of the all-states option. GetQuery compares the selected state with it to decide
        /// whether to filter.
        /// </summary>
        private string tmpId = "all";
        

        public ServiceOrderWidgetReport()
        {
            SetupParams();
        }

        /// <summary>
        /// Creates each parameter and adds its group to ParameterGroups in display order. Any
        /// exception is swallowed, so a failure leaves the parameters after it unassigned and their
        /// groups not added.
        /// </summary>
        private void SetupParams()
        {
            try
            {
                #region empolyee
                _employeeParameter = new ReportParameterLookup<int, UserBE>()
                {
                    Name = "Employee",
                    Caption = Language.Translate(37520),
                    Value = 0,
                    ParamHolder = "@employee",
                    Dynamic = false,
                    ShowOnWidget = true
                };

                var paramGroup = new ReportParameterGroup(Language.Translate(12116))
                {
                    Parameters = new List<ReportParameter>(1) { _employeeParameter }
                };
                ParameterGroups.Add(paramGroup);
                #endregion

                #region service order state

                // The all-states entry goes first, so state[0].Key below makes it the default.
                var state = new List<KeyValuePair<string, string>>() {
                    new KeyValuePair<string,string>(this.tmpId, Language.Translate(14412)),
                };
                // Appends every stored state by KeyId. These keys are what the @State placeholder
                // is matched against through serviceorderstates.KeyId.
                state.AddRange(new SimpleObjectProvider<ServiceOrderState>().GetAll().Select(x => new KeyValuePair<string, string>(x.KeyId, x.Description)));

                _serviceOrderState = new ReportParameterList<string>()
                {
                    Name = "State",
                    Caption = Language.Translate(37413),
                    ValueList = state,
                    ParamHolder = "@State",
                    Value = state[0].Key,
                    Dynamic = false,
                    CaptionWidth = 50,
                    ViewType = ReportParameter.ParameterViewType.ComboBox,
                    ValueHeight = 60,
                    ShowOnWidget = true
                };

                var paramGroup2 = new ReportParameterGroup(Language.Translate(33045))
                {
                    Parameters = new List<ReportParameter>() { _serviceOrderState }
                };

                ParameterGroups.Add(paramGroup2);
                #endregion

                #region interval

                // The default of 1, together with the Month default of _dateDimension, gives a
                // one-month range ending at the session date.
                _dateValue = new ReportParameter<int>()
                {
                    Name = "DateIntervalCount",
                    Description = Language.Translate(32972),// Intervalo horário
                    Caption = Language.Translate(32972), //"Intervalo horário",
                    CaptionWidth = 100,
                    Value = 1,
                    ParamHolder = "@nDate",
                    Dynamic = false,
                    ShowOnWidget = true
                };

                _dateDimension = new ReportParameterList<string>()
                {
                    Name = "DateInterval",
                    Description = Language.Translate(32972),// Intervalo horário
                    Caption = Language.Translate(32972), //"Intervalo horário",
                    CaptionWidth = 0,
                    Value = "Month",
                    Dynamic = false,
                    ValueWidth = 60,
                    ValueList = populateDateInterval(),
                    ViewType = ReportParameter.ParameterViewType.ComboBox,
                    ShowOnWidget = true
                };

                this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
                {
                    Parameters = new List<ReportParameter>(1) { _dateValue, _dateDimension }
                });

                #endregion

                #region closeddeleted

                _closed = new ReportParameter<bool>()
                {
                    Name = "Closed",
                    Description = Language.Translate(43100),
                    Caption = Language.Translate(43100) + ":",
                    Value = true,
                    ParamHolder = "@closed",
                    Dynamic = false,
                    CaptionWidth = 55,
                    ShowOnWidget = true
                };

                _deleted = new ReportParameter<bool>()
                {
                    Name = "Deleted",
                    Description = Language.Translate(43101),
                    Caption = Language.Translate(43101) + ":",
                    Value = true,
                    ParamHolder = "@deleted",
                    Dynamic = false,
                    CaptionWidth = 55,
                    ShowOnWidget = true
                };

                var paramGroup3 = new ReportParameterGroup(Language.Translate(43095))
                {
                    Parameters =
                        new List<ReportParameter>
                        { 
                            _closed,
                            _deleted
                        }
                };
                ParameterGroups.Add(paramGroup3);

                #endregion

                #region settings

                // The value is taken when the report is constructed, so a long-lived instance
                // keeps that end date unless the parameter is changed.
                _sessionDate = new ReportParameter<Date>()
                {
                    Value = DateTime.Now.Date,
                    ParamHolder = "@sessiondate",
                    Caption = Language.Translate(45300),
                    IsVisibleOnWidget = false,
                    Name = "sessiondate",
                };

                var paramGroup99 = new ReportParameterGroup()
                {
                    IsVisible = false,
                    Parameters = new List<ReportParameter>() { _sessionDate }
                };
                ParameterGroups.Add(paramGroup99);

                #endregion



            }
            catch (Exception)
            {
                //Simple exception
            }

        }

        /// <summary>
        /// Keys are the dimension names that generateDatesInterval switches on; captions are
        /// translated. Renaming a key would send it to the default case there.
        /// </summary>
        private List<KeyValuePair<string, string>> populateDateInterval()
        {
            return new List<KeyValuePair<string, string>>() {
                new KeyValuePair<string, string>("Week", Language.Translate(31459)),
                new KeyValuePair<string, string>("Month", Language.Translate(31594)),
                new KeyValuePair<string, string>("Year", Language.Translate(31592))
            };
        }

        public override string Name
        {
            get
            {
                // Translated title. It is followed by " - " and the employee's name when a user
                // entity with a non-empty name is selected.
                string name = Language.Translate(37411);

                if (_employeeParameter.ParamValue != string.Empty && _employeeParameter.SelectedEntity != null && _employeeParameter.SelectedEntity.Name != string.Empty)
                {
                    name += " - " + _employeeParameter.SelectedEntity.Name;
                }
                  
                return name;
            }
        }

        public override IList Values
        {
            get { return _values; }
        }

        public override Type ValuesType
        {
            get { return typeof(ServiceOrderWidgetData); }
        }

        /// <summary>
        /// Builds the column set from ServiceOrderWidgetData on each access.
        /// </summary>
        public override ObservableCollection<Column> Columns
        {
            get { return RalnoRa.Utils.Extensions.GetColumns(typeof(ServiceOrderWidgetData)); }
        }

        /// <summary>
        /// Rebuilds the SQL from the current parameter values on every call. Filters are appended
        /// as AND clauses after the date range, and the ORDER BY comes last.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            var dates = generateDatesInterval(_dateValue.ParamValue, _dateDimension.ParamValue);
            // Both ends are formatted as yyyy-MM-dd and compared with DATE(so.CreationDate), so
            // the range includes whole days at both ends.
            string from = dates[0].ToString("yyyy-MM-dd");
            string to = dates[1].ToString("yyyy-MM-dd");

            var employees = "";
            var state = "";

            // SELECT
            ReportQuery query = new ReportQuery()
            {
                Sql = $@"select so.Guid as Guid, so.Designation as Designation, so.Serie as Serie, so.Number as Number, soStatus.Description as Status, so.EntityKeyId as EntityKeyId, so.EntityDescription as EntityName, so.CreationDate as CreationDate, so.DeliveryForecast as DeliveryForecast, so.Closed as Closed, so.Deleted as Deleted, {employees}soUser.Id as UserId, soUser.Name as UserName from serviceorder as so left join users as soUser      on soUser.Id = so.ResponsibleUserId left join serviceorderstates as soStatus      on soStatus.KeyId = so.Status {state}WHERE  (DATE(so.CreationDate) >= DATE('{from}')) AND (DATE(so.CreationDate) <= DATE('{to}')) ",
                DataTableName = "ServiceOrdersReport"
            };
            
            // WHERE / FILTERING
            if (_employeeParameter.Value != default)
            {
                // Both the order's responsible user and the joined user row must equal the
                // employee placeholder.
                query.Sql += $"AND ( so.ResponsibleUserId = {_employeeParameter.ParamHolder} AND soUser.Id = {_employeeParameter.ParamHolder}) ";
            }

            // Filters by state only when something other than the all-states key is selected.
            if (_serviceOrderState.Value != this.tmpId)
            {
                query.Sql += $"AND (soStatus.KeyId = {_serviceOrderState.ParamHolder}) ";

            }
            // Unticking Closed or Deleted excludes those orders. Ticking them adds nothing, so
            // open and closed orders alike are returned.
            if (!_closed.Value)
            {
                query.Sql += $"AND !so.Closed ";
            }
            if (!_deleted.Value)
            {
                query.Sql += $"AND !so.Deleted ";
            }

            // ORDER BY
            query.Sql += $"ORDER BY so.Serie, so.Number;";

            return query;
        }

        /// <summary>
        /// Returns [from, to], where to is the session date and from steps back value units of
        /// dimension. For example, "3" with "Week" gives from = to minus 21 days, and "2" with
        /// "Month" gives two calendar months earlier through AddMonths. An unknown dimension sets
        /// from to today's date, and a non-numeric value makes Convert.ToInt32 throw
        /// FormatException.
        /// </summary>
        private List<DateTime> generateDatesInterval(string value, string dimension)
        {
            DateTime to = this._sessionDate.Value.DateTimeValue;
            DateTime from;

            switch (dimension)
            {
                case "Week":
                    from = to.AddDays(-7 * Convert.ToInt32(value));
                    break;

                case "Month":
                    from = to.AddMonths(-Convert.ToInt32(value));
                    break;

                case "Year":
                    from = to.AddYears(-Convert.ToInt32(value));
                    break;

                default:
                    from = DateTime.Today;
                    break;
            }

            return new List<DateTime>() { from, to };
        }

        /// <summary>
        /// Maps rows in query order. A row starts a new entry only when its Guid differs from the
        /// previous mapped row, so consecutive rows for the same order collapse into one. Rows
        /// without a Guid are skipped, and a null column leaves its property at the default.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            List<ServiceOrderWidgetData> _data = new List<ServiceOrderWidgetData>();

            try
            {
                ServiceOrderWidgetData map = null;
                Guid _guid = Guid.Empty;

                if (dataTable != null)
                {
                    foreach (DataRow row in dataTable.Rows)
                    {
                        //guid
                        if (!row.IsNull("Guid"))
                        {
                            Guid theguid = new Guid(row["Guid"].ToString());
                            if (theguid != _guid)
                            {
                                map = new ServiceOrderWidgetData() { Guid = _guid = theguid };
                                if (!row.IsNull("Guid"))
                                    map.Guid = new Guid(row["Guid"].ToString());
                                if (!row.IsNull("Serie") && !row.IsNull("Number")) {
                                    map.Serie = Convert.ToInt32(row["Serie"]);
                                    map.Number = Convert.ToInt32(row["Number"]);
                                    // For example, Serie 2 and Number 15 give "2/15". These fields
                                    // are set only when both columns are non-null.
                                    map.SerieNumber = Convert.ToInt32(row["Serie"]).ToString()+"/"+ Convert.ToInt32(row["Number"]).ToString();
                                }

                                if (!row.IsNull("Designation"))
                                    map.Designation = row["Designation"].ToString();
                                if (!row.IsNull("UserId"))
                                    map.UserId = Convert.ToInt32(row["UserId"]);
                                if (!row.IsNull("UserName"))
                                    map.UserName = row["UserName"].ToString();                               
                                if (!row.IsNull("EntityKeyId"))
                                    map.EntityKeyId = row["EntityKeyId"].ToString();
                                if (!row.IsNull("EntityName"))
                                    map.EntityName = row["EntityName"].ToString();
                                if (!row.IsNull("Status"))
                                    map.Status = row["Status"].ToString();
                                // CreationDate and DeliveryForecast go through their string form
                                // into EmissionDate and ForseenDate.
                                if (!row.IsNull("CreationDate"))
                                    map.EmissionDate = Convert.ToDateTime(row["CreationDate"].ToString());
                                if (!row.IsNull("DeliveryForecast"))
                                    map.ForseenDate = Convert.ToDateTime(row["DeliveryForecast"].ToString());
                                    
                                _data.Add(map);
                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }

            // Any exception ends the mapping early and is passed on to the caller.
            return _data;
        }

        /// <summary>
        /// A null result keeps the previous _values, but ReportRefreshed is raised either way. The
        /// cast holds because GetValuesFromDataTable returns a List&lt;ServiceOrderWidgetData&gt;.
        /// </summary>
        public override void Refresh()
        {
            var resData = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery(), this.ParameterGroups);

            if (resData != null)
            {
                this._values = (List<ServiceOrderWidgetData>) this.GetValuesFromDataTable(resData);
            }

            this.ReportRefreshed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Callers must pass a List&lt;ServiceOrderWidgetData&gt;; any other IList makes the cast
        /// throw InvalidCastException.
        /// </summary>
        public override void SetValues(IList values)
        {
            this._values = (List<ServiceOrderWidgetData>) values;
        }
    }

}
