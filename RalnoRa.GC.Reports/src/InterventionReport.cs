/*
 * Builds an intervention listing report. The constructor calls SetupParams, which fills three
 * parameter groups and adds them to ParameterGroups: a date range, a technician with an open-only
 * flag, and state and type lists loaded from the database. GetQuery turns the current parameter
 * values into an SQL query over the Intervention table, adding one AND condition per active filter
 * and naming values only through each parameter's ParamHolder. Refresh runs that query through
 * ReportDataProvider together with ParameterGroups, converts the returned rows with
 * GetValuesFromDataTable and stores them in _interventions, which Values exposes. SetValues
 * replaces the same list directly, and ReportRefreshed is raised at the end of Refresh, even when
 * the query returned no table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using RalnoRa.GC.Reports.Model;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Framework;
using RalnoRa.Data;
using RalnoRa.Entities;
using System.Data;
using RalnoRa.Utils.Localization;
using RalnoRa.Utils;
using System.ComponentModel;

namespace RalnoRa.GC.Reports
{
    [ClassTranslation(37541)]
    [ReportDataType(typeof(RalnoRa.Entities.Intervention))]
    public class InterventionReport : ReportBase
    {
        #region Private vars

        /// <summary>
        /// Holds the rows returned by Values. It is not set in the constructor, so Values returns
        /// null until Refresh gets a table or SetValues is called; Refresh leaves it unchanged when
        /// the query returns null.
        /// </summary>
        private List<Intervention> _interventions;

        #region Parameters

        /// <summary>
        /// Technician filter keyed by user Id; key 0 is the "all" entry added in SetupParams, and
        /// it makes GetQuery add no UserId condition.
        /// </summary>
        private ReportParameterList<int> _users;
        /// <summary>
        /// State and type filters share the "all" sentinel key; a value of "all" or an empty string
        /// adds no condition.
        /// </summary>
        private ReportParameterList<string> _interventionStates;
        private ReportParameterList<string> _interventionTypes;
        private ReportParameter<Date> _startDate;
        private ReportParameter<Date> _endDate;
        /// <summary>
        /// Unlike the other parameters it has no ParamHolder: when true, GetQuery appends the
        /// literal condition Concluded=0.
        /// </summary>
        private ReportParameter<bool> _onlyOpened;

        #endregion

        #endregion

        public InterventionReport()
        {
            this.AllowMultipleSelection = true;
            // SetupParams reads the database, GlobalVars.GlobalListEmployee and
            // SystemSettings.CurrentUser here and rethrows any failure, so construction fails with
            // it.
            this.SetupParams();

            this.SelectedItems = new ObservableCollection<object>();
            this.SelectedItems.CollectionChanged += SelectedItems_CollectionChanged;
        }

        private void SelectedItems_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {

        }

        #region ReportBase Impl

        public override ObservableCollection<Column> Columns
        {
            get 
            {
                return Extensions.GetColumns(typeof(Intervention), BrowsableFlagTypes.ExportOnly);
            }
        }

        public override string Name
        {
            get 
            {
                return Language.Translate(43076);
            }
        }

        public override IList Values
        {
            get 
            {
                return this._interventions;
            }
        }

        public override Type ValuesType
        {
            get 
            {
                return typeof(Intervention);
            }
        }

        public override ReportQuery GetQuery()
        {
            // The date limits compare Date(OpeningTime), so both ends are whole days and
            // inclusive: with the defaults (start seven days before today, end today) eight
            // calendar days are covered. WhereClause is kept apart from Sql, which carries the
            // ReportQuery.WHERE_CLAUSE marker.
            ReportQuery query = new ReportQuery()
            {
                Sql = "SELECT * FROM Intervention " + ReportQuery.WHERE_CLAUSE + " ORDER BY OpeningTime;",
                WhereClause = String.Format("WHERE Deleted=0 AND Date(OpeningTime)>={0} AND Date(OpeningTime)<={1}", this._startDate.ParamHolder, this._endDate.ParamHolder),
                DataTableName = "Interventions"
            };

            // Example: user 5 selected, one specific state, types left at "all" and onlyOpened
            // true add AND UserId=@p_user AND Status=@p_states AND Concluded=0 after the date
            // conditions; the chosen values never appear inline, only their placeholders do.
            if (this._users.Value != 0)
                query.WhereClause += " AND UserId=" + _users.ParamHolder;

            if (!String.IsNullOrEmpty(this._interventionStates.Value) && this._interventionStates.Value != "all")
                query.WhereClause += " AND Status=" + _interventionStates.ParamHolder;

            // Type is compared with type descriptions, since SetupParams keys the type list by
            // InterventionType.Description.
            if (!String.IsNullOrEmpty(this._interventionTypes.Value) && this._interventionTypes.Value != "all")
                query.WhereClause += " AND Type=" + _interventionTypes.ParamHolder;

            if(this._onlyOpened.Value)
				query.WhereClause += " AND Concluded=0 ";

            return query;
        }

        public override IList GetValuesFromDataTable(System.Data.DataTable data)
        {
            var interventions = new List<Intervention>();

            // A null table yields an empty list rather than null.
            if (data != null)
            {
                InterventionProvider provider = new InterventionProvider();
                foreach (DataRow dr in data.Rows)
                    interventions.Add(provider.GetIntervention(dr, false, false, true));  // Temos de usar o intervention provider se quisermos o que queremos do refresh
            }

            return interventions;
        }

        public override void Refresh()
        {
            ReportQuery query = GetQuery();
            // ParameterGroups is passed along with the query, which holds only the placeholder
            // names.
            var data = ReportDataProvider.GetInstance().ExecuteQuery(query, this.ParameterGroups);

            // The cast holds because GetValuesFromDataTable always returns a List<Intervention>.
            if (data != null)
                this._interventions = (List<Intervention>)GetValuesFromDataTable(data);
            

            // Raised even when data was null, so listeners may see the previous rows unchanged.
            if (this.ReportRefreshed != null)
                this.ReportRefreshed(this, EventArgs.Empty);
        }

        public override void SetValues(IList values)
        {
            // The argument must be a List<Intervention> or null; any other IList throws
            // InvalidCastException here.
            this._interventions = (List<Intervention>)values;
        }

        public override string ReportGuid
        {
            get
            {
                return "BE27808C-123D-4699-9107-666D255530DE";
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The groups reach ParameterGroups only at the end; an exception anywhere in between
        /// is passed on to the caller rather than leaving a report with no parameters.
        /// </summary>
        private void SetupParams()
        {
            try
            {
                // Group order in ParameterGroups follows creation: this date group first, then
                // technicians, then states and types.
                ReportParameterGroup defaultGroup = new ReportParameterGroup(Language.Translate(32908));

                this._startDate = new ReportParameter<Date>()
                {
                    Name = "startDate",
                    Caption = Language.Translate(10369),
                    Value = Date.Today.AddDays(-7),
                    ParamHolder = "@p_startDate",
                    ShowOnWidget = true,
                };
                this._endDate = new ReportParameter<Date>()
                {
                    Name = "EndDate",
                    Caption = Language.Translate(10370),
                    Value = Date.Today,
                    ParamHolder = "@p_endDate",
                    ShowOnWidget = true,
                };

                defaultGroup.Parameters = new List<ReportParameter>()
                { 
                    (ReportParameter)this._startDate,
                    (ReportParameter)this._endDate,
                };


                ReportParameterGroup technicGroup = new ReportParameterGroup("Técnicos");

                this._users = new ReportParameterList<int>()
                {
                    Name = "user",
                    Caption = Language.Translate(43077),
                    Description = Language.Translate(43077),
                    ParamHolder = "@p_user",
                    ShowOnWidget = true
                };

                // Key 0 must stay first and must not be used by any employee, since GetQuery
                // treats 0 as "no technician filter".
                _users.ValueList.Add(new KeyValuePair<int, string>(0, Language.Translate(14412))); // all

                for (int i = 0; i < GlobalVars.GlobalListEmployee.Count; i++)
                {
                    _users.ValueList.Add(new KeyValuePair<int, string>(GlobalVars.GlobalListEmployee[i].Id, GlobalVars.GlobalListEmployee[i].Name));
                }
                // Defaults to the current user, so the report starts filtered to that user's
                // interventions rather than to "all".
                this._users.Value = SystemSettings.CurrentUser.Id;
                this._onlyOpened = new ReportParameter<bool>()
                {
                    Name = "onlyOpened",
                    Caption = Language.Translate(43078),
                    ShowOnWidget = true
                };
                // Defaults to true, so only unconcluded interventions are listed until the user
                // clears it.
                this._onlyOpened.Value = true;

                technicGroup.Parameters = new List<ReportParameter>()
                { 
                    (ReportParameter)this._users,
                    (ReportParameter)this._onlyOpened,
                };


                              

                ReportParameterGroup stuffsGroup = new ReportParameterGroup(Language.Translate(32988));

                this._interventionStates = new ReportParameterList<string>()
                {
                    Name = "States",
                    Caption = Language.Translate(43079),
                    Description = Language.Translate(43080),
                    ParamHolder = "@p_states",
                    ShowOnWidget = true
                };

                this._interventionStates.Value = "all";
                SimpleObjectProvider<InterventionStatus> statusProvider = new SimpleObjectProvider<InterventionStatus>();
                List<InterventionStatus> status = statusProvider.GetAll();
                _interventionStates.ValueList.Add(new KeyValuePair<string, string>("all", Language.Translate(14412)));
                // Each status string serves as both key and caption, so the selected value is the
                // exact text compared with the Status column.
                for (int i = 0; i < status.Count; i++)
                {
                    _interventionStates.ValueList.Add(new KeyValuePair<string, string>(status[i].Status, status[i].Status));
                }

                this._interventionTypes = new ReportParameterList<string>()
                {
                    Name = "types",
                    Caption = Language.Translate(43081),
                    Description = Language.Translate(43082),
                    ParamHolder = "@p_types",
                    ShowOnWidget = true
                };

                SimpleObjectProvider<InterventionType> typeProvider = new SimpleObjectProvider<InterventionType>();
                List<InterventionType> types = typeProvider.GetAll();

                _interventionTypes.ValueList.Add(new KeyValuePair<string, string>("all", Language.Translate(14412)));
                for (int i = 0; i < types.Count; i++)
                {
                    _interventionTypes.ValueList.Add(new KeyValuePair<string, string>(types[i].Description, types[i].Description));
                }
                this._interventionTypes.Value = "all";

                stuffsGroup.Parameters = new List<ReportParameter>()
                { 
                    (ReportParameter)this._interventionStates,
                   (ReportParameter) this._interventionTypes,
                };

                ParameterGroups.Add(defaultGroup);
                ParameterGroups.Add(technicGroup);
                ParameterGroups.Add(stuffsGroup);

               
            }
            catch { throw; }
        }
        #endregion
    }
}
