/*
 * Defines a report that lists customer contracts, plus two plain row classes for equipment and
 * equipment service orders. The constructor builds the parameter groups; GetQuery rebuilds the SQL
 * and its WHERE clause from the current parameter values, and Refresh runs that query with the
 * parameter groups through ReportDataProvider. GetValuesFromDataTable then turns each result row
 * into an EntityContractData, with the contract type as a one-item detail list for the detail
 * grid. The parameter fields are shared state: GetQuery reads every one of them, so SetupParams
 * must have run, which the constructor ensures. ServiceTypeChanged ties the periodicity filter to
 * the service type filter whenever the service type value changes.
 */
using System.Data;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.Entities;
using RalnoRa.Data.Providers;
using RalnoRa.GC.Reports.Data;
using System;
using System.Linq;

namespace RalnoRa.GC.Reports
{
    /// <summary>
    /// The translation id is the same one Name returns, and the data type named here is the row
    /// type that ValuesType and GetValuesFromDataTable use.
    /// </summary>
    [ClassTranslation(37515)]
    [ReportDataType(typeof(EntityContractData))]
    public class EntityContractsReport : ReportBase
    {
        #region Private Attributes

        /// <summary>
        /// Holds the rows shown by the report; Refresh and SetValues replace the whole list rather
        /// than editing it, and it starts empty so Values returns an empty list before the first
        /// refresh.
        /// </summary>
        private List<EntityContractData> _values = new List<EntityContractData>();

        /// <summary>
        /// Set once in the constructor; the BindingDetailDescriptor setter replaces it and raises a
        /// view-model change notification.
        /// </summary>
        private ObservableCollection<DetailDescriptor> _bindingDetailDescriptor;
        /// <summary>
        /// Grid columns are generated from the attributes on EntityContractData; the detail grid
        /// uses those of EntityContractTypeData.
        /// </summary>
        private ObservableCollection<Column> _columns = Extensions.GetColumns(typeof(EntityContractData));

        /// <summary>
        /// Holds a single column set, matching the single detail descriptor built in the
        /// constructor.
        /// </summary>
        private List<ObservableCollection<Column>> _detailcolumns = new List<ObservableCollection<Column>>()
        {
            Extensions.GetColumns(typeof(EntityContractTypeData))
        };

        /// <summary>
        /// Customer bounds are string keys, compared against ec.entityKeyId in GetQuery as a text
        /// range.
        /// </summary>
        private ReportParameterLookup<string, Entity> _initialCustomer;
        private ReportParameterLookup<string, Entity> _finalCustomer;

        /// <summary>
        /// Group and type bounds hold ids picked from provider lists; in GetQuery a value of 0
        /// leaves that bound out of the WHERE clause.
        /// </summary>
        private ReportParameterList<int> _initialContractGroup;
        private ReportParameterList<int> _finalContractGroup;
        private ReportParameterList<int> _initialContractType;
        private ReportParameterList<int> _finalContractType;
        /// <summary>
        /// Value bounds are always part of the WHERE clause, unlike the group and type bounds.
        /// </summary>
        private ReportParameter<decimal> _initialContractValue;
        private ReportParameter<decimal> _finalContractValue;

        /// <summary>
        /// Both hold -1 for "all", or the integer value of an enum member for an exact match.
        /// </summary>
        private ReportParameter<int> _contractServiceType;
        private ReportParameter<int> _contractPeriodicityType;

        /// <summary>
        /// Three-state flags: null means no filter, true or false filter on that exact value.
        /// </summary>
        private ReportParameter<bool?> _renewable;
        private ReportParameter<bool?> _canceled;

        #endregion

        #region Constructor
        /// <summary>
        /// The detail descriptor is built before SetupParams so the report is fully set up once
        /// construction ends.
        /// </summary>
        public EntityContractsReport()
        {
            // The descriptor name matches the EntityContractType list property that
            // GetValuesFromDataTable fills, which is how each contract gets its type as a detail
            // row.
            _bindingDetailDescriptor = new ObservableCollection<DetailDescriptor>()
             {
                 new GridDetailDescriptor("EntityContractType", typeof(EntityContractTypeData), Language.Translate(37491), true)
             };

            // Runs the group and type providers' GetAll, so constructing the report already reads
            // contract groups and types.
            SetupParams();
        }
        #endregion

        #region private methods

        /// <summary>
        /// Builds the parameter groups in display order; any exception is passed on to the caller
        /// rather than leaving the rest of the parameters unset.
        /// </summary>
        private void SetupParams()
        {
            try
            {
                // Customers
                _initialCustomer = new ReportParameterLookup<string, Entity>()
                {
                    Name = "InitialCustomer",
                    Caption = Language.Translate(33019),
                    Value = "0",
                    ParamHolder = "@initialCustomer",
                    Dynamic = false
                };
                // The upper key follows the customer sort setting: "999999999" when keys are
                // sorted as numbers, "ZZZZZZZZZ" otherwise, serving as the top of the default
                // range in that ordering.
                _finalCustomer = new ReportParameterLookup<string, Entity>()
                {
                    Name = "FinalCustomer",
                    Caption = Language.Translate(33020),
                    Value = GlobalVars.GlobalXConfigBE.SortConfiguration.SortCustomerKeyIdAsNumber ? "999999999" : "ZZZZZZZZZ",
                    ParamHolder = "@finalCustomer",
                    Dynamic = false
                };
                // The group list is what Refresh passes to ExecuteQuery together with the query,
                // so every parameter that GetQuery names by its ParamHolder must be in some group.
                ReportParameterGroup entityParams = new ReportParameterGroup(Language.Translate(4235));
                entityParams.Parameters = new List<ReportParameter>()
                {
                    _initialCustomer,_finalCustomer
                };
                ParameterGroups.Add(entityParams);

                // --> Contract Group & Type
                List<KeyValuePair<int, string>> lstContractGroups = new EntityContractGroupProvider().GetAll().Select(x => new KeyValuePair<int, string>(x.Id, x.Id.ToString() + " - " + x.Description)).ToList();
                // With no groups in the database both bounds stay 0, which GetQuery treats as no
                // group filter.
                int idFirstContractGroup = 0, idLastContractGroup = 0;
                if (lstContractGroups.Count > 0)
                {
                    // First and last entries are taken as the default range, which assumes the
                    // provider returns groups ordered by id; otherwise the default range would
                    // skip some groups.
                    idFirstContractGroup = lstContractGroups[0].Key;
                    // With a single group both default bounds get the same id, so the default
                    // range is exactly that group.
                    idLastContractGroup = lstContractGroups[lstContractGroups.Count - 1].Key;
                }

                // Both bounds share the same list instance, so they offer identical choices.
                _initialContractGroup = new ReportParameterList<int>()
                {
                    Name = "InitialContractGroup",
                    Caption = Language.Translate(43046),
                    CaptionWidth = 150,
                    ValueList = lstContractGroups,
                    Value = idFirstContractGroup,
                    ParamHolder = "@initialContractGroup",
                    Dynamic = false
                };
                _finalContractGroup = new ReportParameterList<int>()
                {
                    Name = "FinalContractGroup",
                    Caption = Language.Translate(43048),
                    CaptionWidth = 150,
                    ValueList = lstContractGroups,
                    Value = idLastContractGroup,
                    ParamHolder = "@finalContractGroup",
                    Dynamic = false
                };
                ReportParameterGroup contractGroupParams = new ReportParameterGroup(Language.Translate(37490));
                contractGroupParams.Parameters = new List<ReportParameter>()
                {
                    _initialContractGroup,_finalContractGroup
                };
                ParameterGroups.Add(contractGroupParams);

                // Built the same way as the group list, keyed by type id with "id - description"
                // text.
                List<KeyValuePair<int, string>> lstContractTypes = new EntityContractTypeProvider().GetAll().Select(x => new KeyValuePair<int, string>(x.Id, x.Id.ToString() + " - " + x.Description)).ToList();
                int idFirstContractType = 0, idLastContractType = 0;
                if (lstContractTypes.Count > 0)
                {
                    // Same default range rule as for contract groups: first and last ids, or 0
                    // when the list is empty.
                    idFirstContractType = lstContractTypes[0].Key;
                    // With one type, both bounds default to that type's id.
                    idLastContractType = lstContractTypes[lstContractTypes.Count - 1].Key;
                }
                _initialContractType = new ReportParameterList<int>()
                {
                    Name = "InitialContractType",
                    Caption = Language.Translate(43049),
                    CaptionWidth = 140,
                    ValueList = lstContractTypes,
                    Value = idFirstContractType,
                    ParamHolder = "@initialContractType",
                    Dynamic = false
                };
                _finalContractType = new ReportParameterList<int>()
                {
                    Name = "FinalContractType",
                    Caption = Language.Translate(43050),
                    CaptionWidth = 140,
                    ValueList = lstContractTypes,
                    Value = idLastContractType,
                    ParamHolder = "@finalContractType",
                    Dynamic = false
                };
                ReportParameterGroup contractTypeParams = new ReportParameterGroup(Language.Translate(37491));
                contractTypeParams.Parameters = new List<ReportParameter>()
                {
                    _initialContractType,_finalContractType
                };
                ParameterGroups.Add(contractTypeParams);

                // The mask takes its decimal places from the global currency; for 2 places it
                // becomes "#,###,###,###,##0.00".
                string mask = String.Format("#,###,###,###,##0.{0}", new string('0', GlobalVars.GlobalCurrency.DecimalPlaces));
                // A lower default of 0 means contracts with a negative value fall outside an
                // unfiltered run.
                _initialContractValue = new ReportParameter<decimal>()
                {
                    Name = "InitialContractValue",
                    Caption = Language.Translate(43051),
                    CaptionWidth = 140,
                    Value = 0,
                    ValueWidth = 120,
                    Mask = mask,
                    ParamHolder = "@initialContractValue",
                    Dynamic = false
                };
                // The upper default is 9999999999.99, so a contract above that value is not
                // returned unless the bound is raised.
                _finalContractValue = new ReportParameter<decimal>()
                {
                    Name = "FinalContractValue",
                    Caption = Language.Translate(43052),
                    CaptionWidth = 140,
                    ValueWidth = 120,
                    Value = 9999999999.99m,
                    Mask = mask,
                    ParamHolder = "@finalContractValue",
                    Dynamic = false
                };
                ReportParameterGroup contractValueParams = new ReportParameterGroup(Language.Translate(43057));
                contractValueParams.Parameters = new List<ReportParameter>()
                {
                    _initialContractValue,_finalContractValue
                };
                ParameterGroups.Add(contractValueParams);

                // -1 heads the list as the "all" choice, so enum members must not use -1.
                List<KeyValuePair<int, string>> lstContractServiceTypes = new List<KeyValuePair<int, string>>() 
                {
                    new KeyValuePair<int, string>(-1, Language.Translate(14412)),
                };
                // Each member is later cast to int for the list key, which GetQuery compares with
                // ect.ContractType.
                List<ContractServiceType> lstConstractServiceTypes = Enum.GetValues(typeof(ContractServiceType))
                                        .Cast<ContractServiceType>().ToList();
                if (lstConstractServiceTypes != null && lstConstractServiceTypes.Count > 0)
                {
                    foreach (ContractServiceType structStru in lstConstractServiceTypes)
                    {
                        try
                        {
                            // The display name comes from EnumDisplayNameAttribute; a member
                            // without it throws on the [0] index and is silently left out of the
                            // list.
                            string structTypeName = ((EnumDisplayNameAttribute)typeof(ContractServiceType)
                                    .GetMember(structStru.ToString())[0]
                                    .GetCustomAttributes(typeof(EnumDisplayNameAttribute), false)[0]).DisplayName;
                            // The key is the member's numeric value and the text its display name.
                            lstContractServiceTypes.Add(new KeyValuePair<int, string>((int)structStru, structTypeName));
                        }
                        catch { }
                    }
                }
                // Created as a list parameter although the field is typed ReportParameter<int>;
                // through the field only Value, ParamHolder and PropertyChanged are used.
                _contractServiceType = new ReportParameterList<int>()
                {
                    Name = "ContractServiceType",
                    Caption = Language.Translate(43053),
                    CaptionWidth = 130,
                    ValueList = lstContractServiceTypes,
                    Value = -1,
                    ParamHolder = "@contractServiceType",
                    Dynamic = false
                };
                // Subscribed after creation so that the initial -1 value does not disable the
                // periodicity list.
                _contractServiceType.PropertyChanged += ServiceTypeChanged;

                // Built like the service type list; the keys are SimplePeriodicityType values
                // compared with ect.periodicity in GetQuery.
                List<KeyValuePair<int, string>> lstContractPeriodicityTypes = new List<KeyValuePair<int, string>>()
                {
                    new KeyValuePair<int, string>(-1, Language.Translate(14412))
                };
                List<SimplePeriodicityType> lstConstractPeriodicityTypes = Enum.GetValues(typeof(SimplePeriodicityType))
                                        .Cast<SimplePeriodicityType>().ToList();
                if (lstConstractPeriodicityTypes != null && lstConstractPeriodicityTypes.Count > 0)
                {
                    foreach (SimplePeriodicityType structStru in lstConstractPeriodicityTypes)
                    {
                        try
                        {
                            string structTypeName = ((EnumDisplayNameAttribute)typeof(SimplePeriodicityType)
                                    .GetMember(structStru.ToString())[0]
                                    .GetCustomAttributes(typeof(EnumDisplayNameAttribute), false)[0]).DisplayName;
                            lstContractPeriodicityTypes.Add(new KeyValuePair<int, string>((int)structStru, structTypeName));
                        }
                        catch { }
                    }
                }
                // No change handler is attached here; only the service type parameter drives the
                // periodicity parameter's enabled state.
                _contractPeriodicityType = new ReportParameterList<int>()
                {
                    Name = "ContractPeriodicityType",
                    Caption = Language.Translate(43054),
                    CaptionWidth = 130,
                    ValueList = lstContractPeriodicityTypes,
                    Value = -1,
                    ParamHolder = "@contractPeriodicityType",
                    Dynamic = false
                };


                // Service type and periodicity share one group because ServiceTypeChanged makes
                // them act as one choice.
                ReportParameterGroup tipologyParams = new ReportParameterGroup(Language.Translate(43055));
                tipologyParams.Parameters = new List<ReportParameter>()
                {
                    _contractServiceType, _contractPeriodicityType
                };
                ParameterGroups.Add(tipologyParams);


                // Caption is the Description text with a colon appended; the null default leaves
                // the renewable filter out of the query.
                _renewable = new ReportParameter<bool?>()
                {
                    Name = "Renewable",
                    Description = Language.Translate(43058),
                    Caption = Language.Translate(43058) + ":",
                    Value = null,
                    ParamHolder = "@renewable",
                    Dynamic = false,
                    CaptionWidth = 70
                };
                // Same pattern as Renewable, filtering on ec.Canceled rather than the type's flag.
                _canceled = new ReportParameter<bool?>()
                {
                    Name = "Canceled",
                    Description = Language.Translate(43059),
                    Caption = Language.Translate(43059) + ":",
                    Value = null,
                    ParamHolder = "@canceled",
                    Dynamic = false,
                    CaptionWidth = 70
                };

                // Added last, so the flag filters come after the typology group.
                ReportParameterGroup flagsParams = new ReportParameterGroup(Language.Translate(43060));
                flagsParams.Parameters = new List<ReportParameter>()
                {
                    _renewable, _canceled
                };
                ParameterGroups.Add(flagsParams);
            }
            catch { throw; }
        }

        #endregion


        #region Public (ViewModel) Properties

        /// <summary>
        /// Returns a fixed key that names the column generator style used for this report's grid.
        /// </summary>
        public override string ColumnGenerator
        {
            get { return "columnGeneratorStyleWithWidth"; }
        }

        /// <summary>
        /// The setter raises RaiseViewModelPropertyChanged so that views bound to the detail
        /// descriptors pick up the new collection.
        /// </summary>
        public override ObservableCollection<DetailDescriptor> BindingDetailDescriptor
        {
            get
            {
                return _bindingDetailDescriptor;
            }
            set
            {
                _bindingDetailDescriptor = value;
                RaiseViewModelPropertyChanged("BindingDetailDescriptor");
            }
        }

        #endregion

        #region Public (ReportBase override) Properties

        /// <summary>
        /// Translated on every read, so the name follows the current language.
        /// </summary>
        public override string Name
        {
            get { return Language.Translate(37515); }
        }

        /// <summary>
        /// Returns the current list instance; after Refresh assigns a new list, a reference taken
        /// earlier no longer reflects the report's rows.
        /// </summary>
        public override IList Values
        {
            get { return _values; }
        }

        /// <summary>
        /// Matches the ReportDataType attribute on the class and the element type of _values.
        /// </summary>
        public override Type ValuesType
        {
            get { return typeof(EntityContractData); }
        }

        /// <summary>
        /// Created once when the field is initialized and not rebuilt afterwards.
        /// </summary>
        public override ObservableCollection<Column> Columns
        {
            get { return _columns; }
        }

        #endregion

        #region Public (ReportBase override) Methods

        /// <summary>
        /// The query is executed with every parameter group, and the values are replaced only when
        /// a table comes back; on null the previous rows stay in place but listeners are still
        /// notified.
        /// </summary>
        public override void Refresh()
        {
            // GetQuery runs on every refresh, so the WHERE clause always reflects the parameter
            // values at that moment.
            DataTable dt = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
            // The cast holds because GetValuesFromDataTable always builds a
            // List<EntityContractData>.
            if (dt != null)
                this._values = (List<EntityContractData>)GetValuesFromDataTable(dt);

            // Raised only when a handler is attached; an exception from the query or the mapping
            // skips this notification.
            if (ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);
        }

        public override ReportQuery GetQuery()
        {
            // A new query object is built on every call, so clauses from an earlier call never
            // carry over.
            ReportQuery query = new ReportQuery();

            // The joins to intervention and documentsreferences can yield several rows per
            // contract, so the GROUP BY collapses them back to one row per contract; any column
            // added to the SELECT list must also be added to the GROUP BY.
            query.Sql = @"SELECT 
                            ec.id AS Id,
                            ec.contractValue AS ContractValue,
                            ec.ContractValueRP AS ContractValueRP,
                            ec.ContractCostValue AS ContractCostValue,
                            entity.KeyId AS EntityKeyId,
                            entity.Name AS EntityName,
                            ecg.description AS ContractGroupDescription,
                            ect.id AS ContractTypeId,
                            ect.description AS ContractTypeDescription,
                            ect.renewable AS ContractTypeRenewable,
                            ect.periodicity AS ContractTypePeriodicity,
                            ect.ContractType AS ContractServiceType,
                            ec.observation AS Observation,
                            ec.Canceled AS Canceled,
                            ec.TotalHours AS TotalHours,
                            ec.UsedHours AS UsedHours,
                            ec.AvailableHours AS AvailableHours,
                            ec.startdate AS StartDate,
                            ec.endDate AS EndDate
                        FROM
                            entitycontract AS ec
                                LEFT JOIN
                            entities AS entity ON entity.KeyId = ec.entityKeyId
                                LEFT JOIN
                            entitycontractgroup AS ecg ON ecg.id = ec.contractGroupId
                                LEFT JOIN
                            entitycontracttype AS ect ON ect.id = ec.contractTypeId
		                        LEFT JOIN
	                        intervention as it on ec.id = it.EntityContractId
		                        LEFT JOIN
	                        documentsreferences as refs on it.guid=refs.originbodyguid and refs.RelationType=9 " + ReportQuery.WHERE_CLAUSE +
                                 @"Group By
	                        ec.id,
                            ec.contractValue,
                            ec.ContractValueRP,
                            ec.ContractCostValue,
                            entity.KeyId,
                            entity.Name,
                            ecg.description,
                            ect.id,
                            ect.description,
                            ect.renewable,
                            ect.periodicity,
                            ect.ContractType,
                            ec.observation,
                            ec.Canceled,
                            ec.TotalHours,
                            ec.UsedHours,
                            ec.AvailableHours,
                            ec.startdate,
                            ec.endDate";

            // Sql carries the ReportQuery.WHERE_CLAUSE token after the last join and before Group
            // By; the WhereClause built below starts with WHERE and ends with a space so it fits
            // at that point.
            query.DataTableName = "EntityContractsReport";

            // ContractValue here is the select alias, not ec.contractValue; the customer and value
            // bounds are always applied, so their defaults must span every row for an unfiltered
            // run.
            query.WhereClause = "WHERE (ec.entityKeyId >= " + _initialCustomer.ParamHolder + ") AND (ec.entityKeyId <= " + _finalCustomer.ParamHolder + ") AND (ContractValue >= " + _initialContractValue.ParamHolder + ") AND (ContractValue <= " + _finalContractValue.ParamHolder + ") ";

            // A value of 0 disables a bound, which is also what the list defaults to when no
            // groups or types exist; a real id of 0 could therefore never be used as a bound.
            if (_initialContractGroup.Value != 0)
                query.WhereClause += "AND (ecg.id >= " + _initialContractGroup.ParamHolder + ") ";
            // Each bound is tested separately; for example initial group 0 and final group 5 adds
            // only "ecg.id <= @finalContractGroup", while 2 and 5 adds both comparisons.
            if (_finalContractGroup.Value != 0)
                query.WhereClause += "AND (ecg.id <= " + _finalContractGroup.ParamHolder + ") ";
            // Type bounds follow the same rule, filtering on ect.id.
            if (_initialContractType.Value != 0)
                query.WhereClause += "AND (ect.id >= " + _initialContractType.ParamHolder + ") ";
            if (_finalContractType.Value != 0)
                query.WhereClause += "AND (ect.id <= " + _finalContractType.ParamHolder + ") ";

            // -1 is the "all" entry added ahead of the enum values, so only real enum values add
            // the equality filter.
            if (_contractServiceType.Value > -1)
                query.WhereClause += "AND (ect.ContractType = " + _contractServiceType.ParamHolder + ") ";
            // For example a periodicity value of 2 adds "ect.periodicity =
            // @contractPeriodicityType", while -1 adds nothing.
            if (_contractPeriodicityType.Value > -1)
                query.WhereClause += "AND (ect.periodicity = " + _contractPeriodicityType.ParamHolder + ") ";
            // Null means either state; true or false add an exact match on the flag.
            if (_renewable.Value != null)
                query.WhereClause += "AND (ect.renewable = " + _renewable.ParamHolder + ") ";
            // The canceled flag is read from the contract itself, whereas renewable comes from the
            // contract type.
            if (_canceled.Value != null)
                query.WhereClause += "AND (ec.Canceled = " + _canceled.ParamHolder + ") ";

            // The terminator is appended after the WHERE marker and GROUP BY are already part of
            // Sql, so it ends the whole statement.
            query.Sql += ";";

            // The caller passes this query and its placeholders to the data provider together with
            // the parameter groups.
            return query;
        }

        /// <summary>
        /// Columns are read by their select aliases, and each null column leaves the property at
        /// its default.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            // The list is sized to the row count, since each row yields exactly one contract.
            List<EntityContractData> lstResult = new List<EntityContractData>(dataTable.Rows.Count);
            try
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow dr = dataTable.Rows[i];
                    EntityContractData entityContract = new EntityContractData();

                    // Stays null until the row shows a contract type id; the type-level fields
                    // below check it before writing.
                    EntityContractTypeData contractType = null;

                    // Id is converted with Convert.ToInt32, so any numeric column type the
                    // provider returns is accepted.
                    if (!dr.IsNull("Id"))
                        entityContract.Id = Convert.ToInt32(dr["Id"]);

                    // Kept as text, matching the string customer bounds used in the WHERE clause.
                    if (!dr.IsNull("EntityKeyId"))
                        entityContract.EntityKeyId = dr["EntityKeyId"].ToString();

                    if (!dr.IsNull("EntityName"))
                        entityContract.EntityName = dr["EntityName"].ToString();

                    // Money columns use Convert.ToDecimal, so they keep their decimal places.
                    if (!dr.IsNull("ContractCostValue"))
                        entityContract.ContractCostValue = Convert.ToDecimal(dr["ContractCostValue"]);

                    if (!dr.IsNull("ContractValue"))
                        entityContract.ContractValue = Convert.ToDecimal(dr["ContractValue"]);
                    if (!dr.IsNull("ContractValueRP"))
                        entityContract.ContractValueRP = Convert.ToDecimal(dr["ContractValueRP"]);

                    if (!dr.IsNull("ContractGroupDescription"))
                        entityContract.ContractGroupDescription = dr["ContractGroupDescription"].ToString();

                    // The contract type detail row exists only when the contract has a type id,
                    // and it is a single-item list because the detail grid binds to a collection.
                    if (!dr.IsNull("ContractTypeId"))
                    {
                        contractType = new EntityContractTypeData() { Id = Convert.ToInt32(dr["ContractTypeId"]) };
                        entityContract.EntityContractType = new List<EntityContractTypeData>() { contractType };
                    }

                    if (!dr.IsNull("ContractTypeDescription"))
                    {
                        entityContract.ContractTypeDescription = dr["ContractTypeDescription"].ToString();
                        // The type-level fields are copied onto the detail only when it exists;
                        // without a type id they are read but dropped.
                        if (contractType!=null) contractType.Description = entityContract.ContractTypeDescription;
                    }
                    // The renewable flag is stored only on the detail row, not on the contract
                    // itself.
                    if (!dr.IsNull("ContractTypeRenewable"))
                    {
                        if (contractType != null) contractType.Renewable = Convert.ToBoolean(dr["ContractTypeRenewable"]);
                    }
                    
                    if (!dr.IsNull("ContractTypePeriodicity"))
                    {
                        // The integer is cast straight to SimplePeriodicityType, so the stored
                        // number must match a member value for a named result.
                        if (contractType != null) contractType.Periodicity = (SimplePeriodicityType)Convert.ToInt32(dr["ContractTypePeriodicity"]);
                    }
                    if (!dr.IsNull("ContractServiceType"))
                    {
                        // Same direct cast, into ContractServiceType, for the type's service kind.
                        if (contractType != null) contractType.ContractServiceType = (ContractServiceType)Convert.ToInt32(dr["ContractServiceType"]);
                    }

                    // Missing start or end dates leave the properties at their default values.
                    if (!dr.IsNull("StartDate"))
                        entityContract.StartDate =  Convert.ToDateTime(dr["StartDate"]);
                    if (!dr.IsNull("EndDate"))
                        entityContract.EndDate = Convert.ToDateTime(dr["EndDate"]);

                    if (!dr.IsNull("Observation"))
                        entityContract.Observation = dr["Observation"].ToString();
                    // Canceled and the hour columns go through ToString before conversion, so
                    // their text form has to parse as bool or decimal.
                    if (!dr.IsNull("Canceled"))
                        entityContract.Canceled = Convert.ToBoolean(dr["Canceled"].ToString());
                    if (!dr.IsNull("TotalHours"))
                        entityContract.TotalHours = Convert.ToDecimal(dr["TotalHours"].ToString());
                    if (!dr.IsNull("UsedHours"))
                        entityContract.UsedHours = Convert.ToDecimal(dr["UsedHours"].ToString());
                    if (!dr.IsNull("AvailableHours"))
                        entityContract.AvailableHours = Convert.ToDecimal(dr["AvailableHours"].ToString());
                    // Rows are added in the order the table returned them; no sorting happens
                    // here.
                    lstResult.Add(entityContract);
                }
            }
            catch (Exception)
            {
                // A conversion failure in any row ends the whole mapping with no partial list, so
                // Refresh leaves the previous values in place.
                throw;
            }
            return lstResult;
        }

        public override void SetValues(IList values)
        {
            // The cast requires the caller to pass a List of EntityContractData; any other IList
            // throws InvalidCastException.
            this._values = (List<EntityContractData>)values;
        }

        public override string ReportGuid
        {
            // Fixed identifier of this report; changing it would detach anything saved against the
            // report.
            get { return "D3B0946B-409F-477C-855D-A05BC517B186"; }
        }

        #endregion

        #region UI Events

        /// <summary>
        /// Choosing a specific service type clears and locks the periodicity filter to "all", so
        /// the two filters are never combined; choosing "all" unlocks it again.
        /// </summary>
        private void ServiceTypeChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any value other than -1 counts as a specific service type, which lines up with the
            // "> -1" test in GetQuery for real enum values.
            if (_contractServiceType.Value != -1) 
            {
                // The value is reset before disabling, so no periodicity filter stays in effect
                // while the control is locked.
                _contractPeriodicityType.Value = -1;
                _contractPeriodicityType.IsEnabled = false;
            }
            else
                _contractPeriodicityType.IsEnabled = true;
        }
        #endregion
    }

    /// <summary>
    /// A plain row class with no logic; its attributes give each property a localized header id and
    /// a column width, and some add entity links or custom sorting.
    /// </summary>
    [ClassTranslation(37518)]
    public class EquipmentData
    {
        #region Constructor
        public EquipmentData() { }
        #endregion

        #region Public Properties

        /// <summary>
        /// The Id cell links to the Equipment entity.
        /// </summary>
        [DisplayNameLocalized(37478), ColumnWidth(50), EntityLinkCellTemplate(typeof(Equipment), null)]
        public int Id { get; set; }

        [DisplayNameLocalized(37479), ColumnWidth(180)]
        public string Description { get; set; }

        /// <summary>
        /// The customer key sorts as a string and links to its Entity.
        /// </summary>
        [DisplayNameLocalized(31253), ColumnWidth(80), EntityType(typeof(Entity), "EntityKeyId", true), ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.String), EntityLinkCellTemplate(typeof(Entity), null)]
        public string EntityKeyId { get; set; }

        [DisplayNameLocalized(37485), ColumnWidth(200)]
        public string EntityName { get; set; }

        [DisplayNameLocalized(37480), ColumnWidth(120)]
        public string Type { get; set; }

        [DisplayNameLocalized(37481), ColumnWidth(120)]
        public string Make { get; set; }

        [DisplayNameLocalized(37482), ColumnWidth(120)]
        public string Model { get; set; }

        [DisplayNameLocalized(37483), ColumnWidth(120)]
        public string SerialNumber { get; set; }

        [DisplayNameLocalized(37484), ColumnWidth(140)]
        public string IMEI { get; set; }
		
        /// <summary>
        /// The service order and intervention child lists carry no column attributes and stay null
        /// until a caller assigns them.
        /// </summary>
        public List<EquipmentServiceOrderData> ServiceOrder { get; set; }

        public List<EquipmentInterventionData> Interventions { get; set; }

        #endregion
    }

    /// <summary>
    /// A plain row class for the service orders of an equipment item, using the same attribute
    /// pattern as EquipmentData.
    /// </summary>
    public class EquipmentServiceOrderData
    {
        #region Constructor
        public EquipmentServiceOrderData() { }
        #endregion

        #region Public Properties

        /// <summary>
        /// Marked not browsable, unlike every other property here, so code that honours
        /// BrowsableAttribute keeps the Guid out of view.
        /// </summary>
        [Browsable(false)]
        public Guid Guid { get; set; }

        [DisplayNameLocalized(33987), ColumnWidth(60)]
        public int Serie { get; set; }

        [DisplayNameLocalized(33988), ColumnWidth(60)]
        public int Number { get; set; }

        /// <summary>
        /// The designation cell links to the ServiceOrder document identified by its document type,
        /// Serie and Number.
        /// </summary>
        [DisplayNameLocalized(37479), ColumnWidth(180), EntityLinkCellTemplate(typeof(ServiceOrder), DocTypeField.DocType, "Serie", "Number")]
        public string Designation { get; set; }

        /// <summary>
        /// The user id cell links to UserBE and is shown next to the user name.
        /// </summary>
        [DisplayNameLocalized(37519), ColumnWidth(70), EntityType(typeof(UserBE), "UserId", true), EntityLinkCellTemplate(typeof(UserBE), null)]
        public int UserId { get; set; }

        [DisplayNameLocalized(37520), ColumnWidth(150)]
        public string UserName { get; set; }

        /// <summary>
        /// Same customer key column setup as EquipmentData, sorted as a string and linked to its
        /// Entity.
        /// </summary>
        [DisplayNameLocalized(31253), ColumnWidth(80), EntityType(typeof(Entity), "EntityKeyId", true), ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.String), EntityLinkCellTemplate(typeof(Entity), null)]
        public string EntityKeyId { get; set; }

        [DisplayNameLocalized(37485), ColumnWidth(150)]
        public string EntityName { get; set; }

        #endregion
    }
}
