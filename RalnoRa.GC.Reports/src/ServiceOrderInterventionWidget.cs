/*
 * Lists unconcluded interventions, one InterventionByStatusData per row. The constructor starts
 * _values as an empty list and calls SetupParams, which adds a technician lookup group and a
 * state/type group to ParameterGroups. GetQuery always restricts rows to Deleted=0 and
 * Concluded=0, adds UserId, Status and Type conditions only for non-default choices, and has no
 * date filter. GetValuesFromDataTable maps each returned row through GetInterventionData, which
 * parses the columns and resolves display names from GlobalVars.GlobalListEmployee and
 * GlobalVars.GlobalDictionaryEntities. SetValues stores the resulting list, which Values then
 * returns.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;


namespace RalnoRa.GC.Reports
{
    /// <summary>
    /// Shares the Id, ServiceOrder and UserId link attributes of InterventionWidgetData and adds
    /// display-name fields that GetInterventionData fills from global lookups.
    /// </summary>
    [ClassTranslation(43083)]
    public class InterventionByStatusData
    {
        [Browsable(false)]
        public Guid Guid { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.ExportOnly)]
        [EntityLinkCellTemplate(typeof(Intervention), "Guid")]
        public int Id { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.ExportOnly)]
        [DisplayNameLocalized(37498)]
        [EntityLinkCellTemplate(typeof(ServiceOrder), DocTypeField.String, "ServiceOrderSerie", "ServiceOrderNumber")]
        public string ServiceOrder { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.ExportOnly)]
        [DisplayNameLocalized(37567)]
        public string Type { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.ExportOnly)]
        [DisplayNameLocalized(37499)]
        public string State { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.ExportOnly)]
        [DisplayNameLocalized(37500)]
        public string Description { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.ExportOnly)]
        [DisplayNameLocalized(37501)]
        [EntityType(typeof(UserBE), "UserId", true)]
        [EntityLinkCellTemplate(typeof(UserBE))]
        public int UserId { get; set; }

        /// <summary>
        /// Carries no ExportOnly flag, unlike the Id-type fields; it is filled from the employee
        /// list and left null when UserId is 0 or unknown.
        /// </summary>
        [DisplayNameLocalized(35146)]
        public string UserName { get; set; }

        /// <summary>
        /// This string is looked up in GlobalVars.GlobalDictionaryEntities to fill EntityName.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.ExportOnly)]
        [EntityType(typeof(Entity), "EntityKeyId", true)]
        [EntityLinkCellTemplate(typeof(Entity))]
        [DisplayNameLocalized(30007)]
        public string EntityKeyId { get; set; }

        [DisplayNameLocalized(43084)]
        public string EntityName { get; set; }

        [DisplayNameLocalized(43085)]
        public bool Urgent { get; set; }

        /// <summary>
        /// Hidden; set only when the row's series is not "0", and read by the ServiceOrder link.
        /// </summary>
        [Browsable(false)]
        public int ServiceOrderSerie { get; set; }

        [Browsable(false)]
        public int ServiceOrderNumber { get; set; }
    }

    [ClassTranslation(43083)]
    public class InterventionByStatusReport : ReportBase
    {
        #region Private vars

		private List<InterventionByStatusData> _values;

        #region Parameters

        /// <summary>
        /// Value 0 means any technician, and GetQuery adds the UserId condition only for other
        /// values; Name also reads this parameter's selected entity.
        /// </summary>
        ReportParameterLookup<int, UserBE> _employeeParameter;
        /// <summary>
        /// Both lists use "all" as the no-filter key, which SetupParams sets as their initial
        /// value.
        /// </summary>
        private ReportParameterList<string> _interventionStates;
        private ReportParameterList<string> _interventionTypes;
        private string tmpId;

        #endregion

        #endregion

        #region Constructors

        public InterventionByStatusReport()
        {
            // _values starts empty, so Values is never null before the first SetValues.
            this._values = new List<InterventionByStatusData>();
            this.tmpId = Guid.Empty.ToString();
            this.SetupParams();
        }

        private void SetupParams()
        {
            // The empty catch ends setup quietly: the technician group is added before the state
            // and type lists are loaded, so a failure while reading them leaves only that group
            // and no exception reaches the caller.
            try
            {
                // General
                this._employeeParameter = new ReportParameterLookup<int, UserBE>()
                {
                    Name = "Employee",
                    Caption = Language.Translate(10325),
                    Value = 0,
                    ParamHolder = "@employee",                    
                    Dynamic = false,
                    ShowOnWidget = true
                };

                ReportParameterGroup defaultGroup = new ReportParameterGroup(Language.Translate(10325));
                defaultGroup.Parameters = new List<ReportParameter>(1) { (ReportParameter)this._employeeParameter };

                this.ParameterGroups.Add(defaultGroup);

                // Intervention parameters
                ReportParameterGroup  _interventionParametersGroup = new ReportParameterGroup(Language.Translate(43086));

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
                // Status strings are both key and caption, so the chosen value is compared
                // directly with the Status column.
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
                // Types are keyed by Description, which GetQuery compares with the Type column.
                for (int i = 0; i < types.Count; i++)
                {
                    _interventionTypes.ValueList.Add(new KeyValuePair<string, string>(types[i].Description, types[i].Description));
                }
                this._interventionTypes.Value = "all";

                _interventionParametersGroup.Parameters = new List<ReportParameter>()
                { 
                    (ReportParameter)this._interventionStates,
                   (ReportParameter) this._interventionTypes,
                };

                this.ParameterGroups.Add(_interventionParametersGroup);

            }
            catch { }
        }

        #endregion

		private List<KeyValuePair<string, string>> populateDateInterval()
        {
            List<KeyValuePair<string, string>> _intervalTypes = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("Week", Language.Translate(31459)),
                new KeyValuePair<string, string>("Month", Language.Translate(31594)),
                new KeyValuePair<string, string>("Year", Language.Translate(31592))
            };

            return _intervalTypes;
        }
        #region ReportBase Impl

        public override string Name
        {
            get
            {
                string _caption = Language.Translate(43087);
                // The technician's name is appended only when a value is chosen and the selected
                // entity has a non-empty name, giving the translated title followed by " - " and
                // that name.
                if (this._employeeParameter.ParamValue != String.Empty)
                    if (this._employeeParameter.SelectedEntity != null && this._employeeParameter.SelectedEntity.Name != String.Empty)
                        _caption = _caption + " - " + this._employeeParameter.SelectedEntity.Name;


                return _caption;
            }
        }

        public override System.Collections.IList Values
        {
            get { return this._values; }
        }

        public override Type ValuesType
        {
            get { return typeof(InterventionByStatusData); }
        }

        public override ObservableCollection<Column> Columns
        {
            get 
            {
                // Called without the BrowsableFlagTypes argument that InterventionReport passes.
                return Extensions.GetColumns(typeof(InterventionByStatusData));
            }
        }

        public override ReportQuery GetQuery()
        {
            // With all defaults the clause is just WHERE Deleted=0 AND Concluded=0; choosing
            // technician 12 and one type makes it WHERE Deleted=0 AND Concluded=0 AND
            // UserId=@employee AND Type=@p_types, with the values given only by placeholders.
            ReportQuery query = new ReportQuery()
            {
                Sql = "SELECT * FROM Intervention " + ReportQuery.WHERE_CLAUSE + " ORDER BY OpeningTime;",
                WhereClause = "WHERE Deleted=0 AND Concluded=0",
                DataTableName = "Interventions"
            };

            // Technician
            if (this._employeeParameter.Value != 0)
            {
                query.WhereClause += " AND UserId=" + _employeeParameter.ParamHolder;
            }
          
            if (!String.IsNullOrEmpty(this._interventionStates.Value) && this._interventionStates.Value != "all")
                query.WhereClause += " AND Status=" + _interventionStates.ParamHolder;

            if (!String.IsNullOrEmpty(this._interventionTypes.Value) && this._interventionTypes.Value != "all")
                query.WhereClause += " AND Type=" + _interventionTypes.ParamHolder;

            return query;
        }

        public override IList GetValuesFromDataTable(System.Data.DataTable data)
        {
            var interventions = new List<InterventionByStatusData>();

            // A null table yields an empty list.
            if (data != null)
            {
                foreach (DataRow dr in data.Rows)
                    interventions.Add(this.GetInterventionData(dr));
            }

            return interventions;
        }

        


        #endregion


        public override void SetValues(IList values)
        {
            // Must be a List<InterventionByStatusData> or null, or the cast throws
            // InvalidCastException.
            _values = (List<InterventionByStatusData>)values;
        }
        #region IReportData Members


        /// <summary>
        /// Builds one row object. Each column is read only when it is not DBNull, so missing values
        /// keep the property defaults (0, null or Guid.Empty). Numeric columns go through ToString
        /// and Convert.ToInt32, and Guid goes through Guid.Parse, so text that does not parse
        /// throws FormatException.
        /// </summary>
        private InterventionByStatusData GetInterventionData(DataRow dr)
        {
            var intervention = new InterventionByStatusData();

            if (!dr.IsNull("Id"))
                intervention.Id = Convert.ToInt32(dr["Id"].ToString());

            if (!dr.IsNull("Guid"))
                intervention.Guid = Guid.Parse(dr["Guid"].ToString());

            // Both parts must be non-null, otherwise ServiceOrder stays null rather than empty.
            // Example: series 3 and number 42 give "3/42" with both ints set, while series "0"
            // gives an empty string and leaves the ints at 0.
            if (!dr.IsNull("ServiceOrderNumber") && !dr.IsNull("ServiceOrderSerie"))
            {
                if (dr["ServiceOrderSerie"].ToString() != "0")
                {
                    intervention.ServiceOrderSerie = System.Convert.ToInt32(dr["ServiceOrderSerie"].ToString());
                    intervention.ServiceOrderNumber = System.Convert.ToInt32(dr["ServiceOrderNumber"].ToString());
                    intervention.ServiceOrder = dr["ServiceOrderSerie"].ToString() + "/" + dr["ServiceOrderNumber"].ToString();
                }
                else
                    intervention.ServiceOrder = String.Empty;
            }

            if (!dr.IsNull("Type"))
                intervention.Type = dr["Type"].ToString();

            if (!dr.IsNull("Description"))
                intervention.Description = dr["Description"].ToString();
            
            if (!dr.IsNull("UserId"))
                intervention.UserId = Convert.ToInt32(dr["UserId"].ToString());

            // UserId 0, which is also the result of a null column, skips the lookup; an Id not
            // found in GlobalListEmployee leaves UserName null.
            if (intervention.UserId != 0)
            {
                UserBE _employee = GlobalVars.GlobalListEmployee.FirstOrDefault(x => x.Id == intervention.UserId);
                if (_employee != null)
                    intervention.UserName = _employee.Name;
            }

            if (!dr.IsNull("Status"))
                intervention.State = dr["Status"].ToString();

            if (!dr.IsNull("EntityKeyId"))
                intervention.EntityKeyId = dr["EntityKeyId"].ToString();

            // Blank keys and keys absent from the dictionary leave EntityName null; a present
            // entry is cast to Account, so a stored value of another type throws
            // InvalidCastException.
            if (!String.IsNullOrWhiteSpace(intervention.EntityKeyId) && GlobalVars.GlobalDictionaryEntities.ContainsKey(intervention.EntityKeyId))
            {
                Account _account = (Account)GlobalVars.GlobalDictionaryEntities[intervention.EntityKeyId];
                intervention.EntityName = _account.Name;
            }
            string solution = dr["Solution"].ToString();

            return intervention;
        }

        #endregion
    }
}
