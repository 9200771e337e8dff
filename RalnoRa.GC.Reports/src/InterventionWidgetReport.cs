/*
 * Builds a widget report that lists interventions opened within a chosen period. The list can be
 * narrowed by employee, status, type and whether the intervention is still open. SetupParams
 * creates the parameter objects and their groups once. GetQuery then reads their current values to
 * build the SQL. Refresh passes that query, together with ParameterGroups, to ReportDataProvider
 * and maps each returned row into an InterventionWidgetData stored in _values. Values, Columns and
 * ValuesType expose that list and its row type, and ReportRefreshed is raised after each query run
 * that does not throw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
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
    [RalnoRa.Utils.ClassTranslation(38033)]
    public class InterventionWidgetReport : ReportBase
    {
        /// <summary>
        /// Rows from the last Refresh or SetValues call; it starts empty and is always replaced as
        /// a whole, never appended to.
        /// </summary>
        private List<InterventionWidgetData> _values;

        /// <summary>
        /// Parameter fields are built once in SetupParams, then read by GetQuery and Name on every
        /// call, so each call sees the user's current selection.
        /// </summary>
        private ReportParameterLookup<int, UserBE> _employeeParameter;
        private ReportParameterList<string> _interventionStates;
        private ReportParameterList<string> _interventionTypes;
        private ReportParameter<int> _dateValue;
        private ReportParameterList<string> _dateDimension;
        private ReportParameter<bool> _onlyOpened;

        string tmpId;

        public InterventionWidgetReport()
        {
            _values = new List<InterventionWidgetData>();

            this.tmpId = new Guid().ToString();

            SetupParams();
        }

        /// <summary>
        /// Registers the groups in this order: employee, open-only check, status and type, date
        /// period. That is the order in which ParameterGroups holds them.
        /// </summary>
        private void SetupParams()
        {
            try
            {
                this._employeeParameter = new ReportParameterLookup<int, UserBE>()
                {
                    Name = "Employee",
                    Caption = Language.Translate(10325),
                    Value = 0,
                    ParamHolder = "@employee",
                    Dynamic = false,
                    ShowOnWidget = true,
                };
                var employeeGroup = new ReportParameterGroup(Language.Translate(10325));

                employeeGroup.Parameters = new List<ReportParameter> { this._employeeParameter };

                this.ParameterGroups.Add(employeeGroup);


                var interventionsGroup = new ReportParameterGroup(Language.Translate(43086));

                this._interventionStates = new ReportParameterList<string>
                {
                    Name = "States",
                    Caption = Language.Translate(43079),
                    Description = Language.Translate(43080),
                    ParamHolder = "@p_states",
                    ShowOnWidget = true
                };

                // "all" acts as a sentinel key: while it is selected, GetQuery adds no Status
                // condition.
                this._interventionStates.Value = "all";    // DEFAULT SELECTION

                SimpleObjectProvider<InterventionStatus> statusProvider = new SimpleObjectProvider<InterventionStatus>();
                var stateOptions = statusProvider.GetAll();

                this._interventionStates.ValueList.Add(new KeyValuePair<string, string>("all", Language.Translate(14412)));    // ALL
                for (int i = 0; i < stateOptions.Count; i++)
                {
                    // Each status uses its Status text as both key and label, so the selected key
                    // is the text compared with the Status column.
                    this._interventionStates.ValueList.Add(new KeyValuePair<string, string>(stateOptions[i].Status, stateOptions[i].Status));
                }

                // ===================================================================================
                // Setup INTERVENTION TYPE OPTIONS
                this._interventionTypes = new ReportParameterList<string>
                {
                    Name = "types",
                    Caption = Language.Translate(43081),
                    Description = Language.Translate(43082),
                    ParamHolder = "@p_types",
                    ShowOnWidget = true,
                };

                SimpleObjectProvider<InterventionType> typeProvider = new SimpleObjectProvider<InterventionType>();
                var typeOptions = typeProvider.GetAll();

                // Same "all" sentinel as for states; GetQuery skips the Type condition while it is
                // selected.
                this._interventionTypes.ValueList.Add(new KeyValuePair<string, string>("all", Language.Translate(14412)));  

                for (int i = 0; i < typeOptions.Count; i++)
                {
                    // Types are keyed by their Description text, so the Type column is matched
                    // against that description.
                    this._interventionTypes.ValueList.Add(new KeyValuePair<string, string>(typeOptions[i].Description, typeOptions[i].Description));
                }

                this._interventionTypes.Value = "all";    // DEFAULT SELECTION

                interventionsGroup.Parameters = new List<ReportParameter> { this._interventionStates, this._interventionTypes };

                // ===================================================================================
                // SETUP INTERVENTION CHECKS
                this._onlyOpened = new ReportParameter<bool>
                {
                    Name = "onlyOpened",
                    Caption = Language.Translate(43078),
                    ShowOnWidget = true
                };

                // Defaults to true, so only rows with Concluded=0 appear until the user clears the
                // check.
                this._onlyOpened.Value = true;

                var onlyOpenedGroup = new ReportParameterGroup(Language.Translate(43077));
                onlyOpenedGroup.Parameters = new List<ReportParameter> { this._onlyOpened };

                this.ParameterGroups.Add(onlyOpenedGroup);


                // FINALIZE INTERVENTION PARAMETERS
                // ===================================================================================
                

                this.ParameterGroups.Add(interventionsGroup);
                // Number of period units to look back, used with _dateDimension; the defaults 1
                // and "Month" cover the last month up to today.
                this._dateValue = new ReportParameter<int>
                {
                    Name = "DateIntervalCount",
                    Description = Language.Translate(32972),
                    Caption = Language.Translate(32972),
                    CaptionWidth = 100,
                    Value = 1,
                    ParamHolder = "@nDate",
                    Dynamic = false,
                    ShowOnWidget = true
                };

                // The default "Month" and each key from populateDateInterval must match a case in
                // generateDatesInterval, or the range collapses to today alone.
                this._dateDimension = new ReportParameterList<string>
                {
                    Name = "DateInterval",
                    Description = Language.Translate(32972),
                    Caption = Language.Translate(32972),
                    CaptionWidth = 0,
                    Value = "Month",
                    Dynamic = false,
                    ValueWidth = 60,
                    ValueList = this.populateDateInterval(),
                    ViewType = ReportParameter.ParameterViewType.ComboBox,
                    ShowOnWidget = true
                };

                var dateGroup = new ReportParameterGroup(Language.Translate(32972))
                {
                    Parameters = new List<ReportParameter>() { this._dateValue, this._dateDimension }
                };

                this.ParameterGroups.Add(dateGroup);
            }
            catch (Exception)
            {
            }
        }

        private List<KeyValuePair<string, string>> populateDateInterval()
        {
            // Keys are the literal strings the switch in generateDatesInterval tests; only the
            // labels are translated.
            return new List<KeyValuePair<string, string>>() 
            {
                new KeyValuePair<string, string>("Week", Language.Translate(31459)),
                new KeyValuePair<string, string>("Month", Language.Translate(31594)),
                new KeyValuePair<string, string>("Year", Language.Translate(31592)),
            };
        }

        public override string Name
        {
            get
            {
                // The translated title is extended with " - " and the employee's name only when a
                // value is set and the selected entity has a non-empty name.
                string name = Language.Translate(43087);

                if (this._employeeParameter.ParamValue != string.Empty &&
                    this._employeeParameter.SelectedEntity != null &&
                    this._employeeParameter.SelectedEntity.Name != string.Empty)
                {
                    name += " - " + this._employeeParameter.SelectedEntity.Name;
                }

                return name;
            }
        }

        public override IList Values
        {
            get
            {
                return _values;
            }
        }
        public override Type ValuesType
        {
            get
            {
                return typeof(InterventionWidgetData);
            }
        }

        public override ObservableCollection<Column> Columns
        {
            get
            {
                return typeof(InterventionWidgetData).GetColumns();
            }
        }

        /// <summary>
        /// The From and To dates are written into the SQL as yyyy-MM-dd text, while the other
        /// filters are added as placeholder names. For example, count 2 with "Week" gives a range
        /// from 14 days before today up to today, inclusive, compared on the date part of
        /// OpeningTime.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            var toFromDate = generateDatesInterval(this._dateValue.ParamValue, this._dateDimension.ParamValue);
            string from = toFromDate[0].ToString("yyyy-MM-dd");
            string to = toFromDate[1].ToString("yyyy-MM-dd");

            ReportQuery query = new ReportQuery()
            {
                Sql = "SELECT * FROM Intervention " + ReportQuery.WHERE_CLAUSE + " ORDER BY OpeningTime;",
                WhereClause = "WHERE Deleted=0 AND Date(OpeningTime)>= DATE('" + from + "') AND Date(OpeningTime)<= DATE('" + to + "') ",
                DataTableName = "Interventions",
            };

            // An employee value of 0 means no employee is chosen, so no UserId condition is added;
            // otherwise only the placeholder name goes into the SQL, and Refresh passes its value
            // along with ParameterGroups.
            if (this._employeeParameter.Value != 0)
            {
                query.WhereClause += " AND UserId=" + this._employeeParameter.ParamHolder;
            }

            if (!string.IsNullOrEmpty(this._interventionStates.Value) && this._interventionStates.Value != "all")
            {
                query.WhereClause += " AND Status=" + this._interventionStates.ParamHolder;
            }

            if (!string.IsNullOrEmpty(this._interventionTypes.Value) && this._interventionTypes.Value != "all")
            {
                query.WhereClause += " AND Type=" + this._interventionTypes.ParamHolder;
            }

            if(this._onlyOpened.Value)
            {
                // Applied on top of any status filter, so both conditions must hold.
                query.WhereClause += " AND Concluded=0 ";
            }

            return query;
        }

        public override string ReportGuid
        {
            get
            {
                return "779F9827-1C47-4160-AB6A-3FFC8F58622B";
            }
        }

        /// <summary>
        /// Returns a two-item list: the start first, then the end, which is today at midnight.
        /// Convert.ToInt32 throws on non-numeric text; when called from Refresh, that exception is
        /// caught and logged.
        /// </summary>
        private List<DateTime> generateDatesInterval(string value, string dimension)
        {
            DateTime dtFinal = DateTime.Today;
            DateTime dtInitial;
            switch (dimension)
            {
                case "Week":
                    dtInitial = dtFinal.AddDays(-(7 * Convert.ToInt32(value)));
                    break;
                case "Month":
                    // AddMonths clamps the day to the target month's last day when the month is
                    // shorter.
                    dtInitial = dtFinal.AddMonths(-Convert.ToInt32(value));
                    break;
                case "Year":
                    dtInitial = dtFinal.AddYears(-Convert.ToInt32(value));
                    break;
                default:
                    // An unrecognised dimension makes start and end both today.
                    dtInitial = DateTime.Today;
                    break;
            }

            return new List<DateTime>
            {
                dtInitial, dtFinal
            };
        }

        public override IList GetValuesFromDataTable(DataTable data)
        {
            // A null table gives an empty list rather than null; otherwise there is one item per
            // row, in the ORDER BY OpeningTime order.
            List<InterventionWidgetData> values = new List<InterventionWidgetData>();

            if (data != null)
            {
                DataRow dr;
                for (int i = 0; i < data.Rows.Count; i++)
                {
                    dr = data.Rows[i];
                    values.Add(GetInterventionData(dr));
                }
            }

            return values;
        }

        /// <summary>
        /// If the query throws, the exception is logged, the previous _values stay, and
        /// ReportRefreshed is not raised. A null table also keeps the previous values, but the
        /// event is still raised.
        /// </summary>
        public override void Refresh()
        {
            try
            {
                DataTable dt = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), this.ParameterGroups);
                if (dt != null)
                {
                    // The cast holds because GetValuesFromDataTable always builds a
                    // List<InterventionWidgetData>.
                    this._values = (List<InterventionWidgetData>)GetValuesFromDataTable(dt);
                }

                if (this.ReportRefreshed != null)
                {
                    this.ReportRefreshed(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        public override void SetValues(IList values)
        {
            // The argument must be a List<InterventionWidgetData>, or the cast throws
            // InvalidCastException; the list is stored by reference.
            this._values = (List<InterventionWidgetData>)values;
        }

        private InterventionWidgetData GetInterventionData(DataRow dr)
        {
            // A null column leaves the property at its default, except Problem and Solution, which
            // become empty strings.
            InterventionWidgetData data = new InterventionWidgetData();


            if (!dr.IsNull("Id")) { data.Id = Convert.ToInt32(dr["Id"].ToString()); }
            if (!dr.IsNull("Guid")) { data.Guid = Guid.Parse(dr["Guid"].ToString()); }
            // Both columns must be non-null. A serie of "0" yields an empty ServiceOrder and
            // leaves the numbers unset; serie 3 with number 42 yields "3/42".
            if (!dr.IsNull("ServiceOrderNumber") && !dr.IsNull("ServiceOrderSerie"))
            {
                if (dr["ServiceOrderSerie"].ToString() != "0")
                {
                    data.ServiceOrderSerie = Convert.ToInt32(dr["ServiceOrderSerie"].ToString());
                    data.ServiceOrderNumber = Convert.ToInt32(dr["ServiceOrderNumber"].ToString());
                    data.ServiceOrder = dr["ServiceOrderSerie"].ToString() + "/" + dr["ServiceOrderNumber"].ToString();
                }
                else
                {
                    data.ServiceOrder = string.Empty;
                }

            }
            if (!dr.IsNull("Type")) { data.Type = dr["Type"].ToString(); }
            if (!dr.IsNull("Description")) { data.Description = dr["Description"].ToString(); }
            if (!dr.IsNull("UserId")) { data.UserId = Convert.ToInt32(dr["UserId"].ToString()); }
            if (!dr.IsNull("ClosureTime")) { data.ClosureTime = Convert.ToDateTime(dr["ClosureTime"].ToString()); }
            if (!dr.IsNull("Problem")) { data.Problem = dr["Problem"].ToString(); } else { data.Problem = string.Empty; }
            if (!dr.IsNull("Solution")) { data.Solution = dr["Solution"].ToString(); } else { data.Solution = string.Empty; }
            // DiscountTime fills SpentHours and CommuteTime fills Kms, both parsed from their text
            // form by StringUtils.StringToDecimal.
            if (!dr.IsNull("DiscountTime"))
            {
                data.SpentHours = RalnoRa.Utils.StringUtils.StringToDecimal(dr["DiscountTime"].ToString());
            }
            if (!dr.IsNull("CommuteTime"))
            {
                data.Kms = RalnoRa.Utils.StringUtils.StringToDecimal(dr["CommuteTime"].ToString());
            }
            // The raw value is converted by DbUtil.GetBoolean, which also receives the current
            // database's type.
            if (!dr.IsNull("Concluded")) { data.Concluded = DbUtil.GetBoolean(Db.CurrentDatabase.DbType, dr["Concluded"]); }
            if (!dr.IsNull("Status")) { data.State = dr["Status"].ToString(); }
            if (!dr.IsNull("Problem")) { data.Problem = dr["Problem"].ToString(); }
            if (!dr.IsNull("Solution")) { data.Solution = dr["Solution"].ToString(); }

            return data;
        }


        public override List<Layout> GetLayouts()
        {
            // Layouts are looked up for the Intervention entity type, not for
            // InterventionWidgetData.
            return new LayoutProvider().GetAll(typeof(Intervention), true, true, true);
        }
    }
}
