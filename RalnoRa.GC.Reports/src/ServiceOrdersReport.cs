/*
 * Defines a service-order report that builds its filter parameters once, turns them into one SQL
 * query, and folds the flat result rows back into orders with nested equipment and intervention
 * lists; it also defines a plain row type for a widget view of orders. The constructor sets up the
 * columns and calls SetupParams, which keeps each parameter in a field and adds it to the
 * inherited ParameterGroups. Refresh rebuilds the detail descriptors, runs GetQuery through
 * ReportDataProvider with those groups, converts the table with GetValuesFromDataTable and raises
 * ReportRefreshed. GetQuery, the parser and the descriptor builder all read the two show flags, so
 * all three must agree.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils.Localization;
using RalnoRa.GC.Reports.Data;

namespace RalnoRa.GC.Reports
{
    [ClassTranslation(37411)]    // Ordens de Serviço
    [ReportDataType(typeof(ServiceOrderData))]
    public class ServiceOrdersReport : ReportBase
    {
        #region Constructors
        /// <summary>
        /// tmpId has to be assigned before SetupParams runs, because SetupParams uses it as the key
        /// of the first entry in the state list.
        /// </summary>
        public ServiceOrdersReport()
        {
            _values = new List<ServiceOrderData>();
            // The main columns come from ServiceOrderData, which is the same type declared by
            // ReportDataType and returned by ValuesType.
            _columns = Extensions.GetColumns(typeof(ServiceOrderData));
            // There is one column set per detail type, equipment first and interventions second,
            // which is the same order in which BuildDetaildescriptor adds its descriptors.
            _detailcolumns = new List<ObservableCollection<Column>>
            {
                Extensions.GetColumns(typeof(ServiceOrderEquipmentData)),
                Extensions.GetColumns(typeof(ServiceOrderInterventionData))
            };

            // The string form of Guid.Empty marks the "no state filter" choice, so it cannot be
            // confused with a real state KeyId from the provider.
            tmpId = Guid.Empty.ToString();

            SetupParams();
        }

        /// <summary>
        /// Each parameter is kept in a field so that GetQuery and the parser can read its Value
        /// later, and each group is appended to ParameterGroups in the order it is built. If any
        /// step throws, setup stops without an error; groups added before that step remain, and
        /// parameters not yet created stay null.
        /// </summary>
        private void SetupParams()
        {
            try
            {
                // The customer range defaults to empty string through 25 'Z' characters. GetQuery
                // compares against these exact values to decide whether to add the EntityKeyId
                // filter, so a change here must also be made there.
                _initialCustomer = new ReportParameterLookup<string, Entity>
                {
                    Name = "InitialCustomer",
                    Caption = Language.Translate(33019),
                    Value = "",
                    ParamHolder = "@initialCustomer",
                    Dynamic = false,
                    ShowOnWidget = true
                };

                _finalCustomer = new ReportParameterLookup<string, Entity>
                {
                    Name = "FinalCustomer",
                    Caption = Language.Translate(33020),
                    Value = new String('Z', 25),
                    ParamHolder = "@finalCustomer",
                    Dynamic = false,
                    ShowOnWidget = true
                };

                var customerGroup = new ReportParameterGroup(Language.Translate(33021));
                customerGroup.Parameters = new List<ReportParameter>
                {
                    _initialCustomer,
                    _finalCustomer
                };
                ParameterGroups.Add(customerGroup);


                // The user range defaults to 0 through 999999999. GetQuery adds the
                // ResponsibleUserId filter only when either bound differs from these literals, so
                // both places must change together.
                _initialUser = new ReportParameterLookup<int, UserBE>
                {
                    Name = "InitialUser",
                    Caption = Language.Translate(33067),
                    Value = 0,
                    ParamHolder = "@initialUser",
                    Dynamic = false,
                    ShowOnWidget = true
                };

                _finalUser = new ReportParameterLookup<int, UserBE>
                {
                    Name = "FinalUser",
                    Caption = Language.Translate(33068),
                    Value = 999999999,
                    ParamHolder = "@finalUser",
                    Dynamic = false,
                    ShowOnWidget = true
                };

                var userGroup = new ReportParameterGroup(Language.Translate(33069));
                userGroup.Parameters = new List<ReportParameter>
                {
                    _initialUser,
                    _finalUser
                };
                ParameterGroups.Add(userGroup);


                // The sentinel entry keyed by tmpId goes first. This guarantees that stateList[0]
                // exists and is the default even when the provider returns no states.
                var stateList = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(tmpId, Language.Translate(14412)) };
                // Each real state contributes its KeyId as the value, which GetQuery matches
                // against soStatus.KeyId, and its Description as the visible text.
                stateList.AddRange(new SimpleObjectProvider<ServiceOrderState>().GetAll().Select(x => new KeyValuePair<string, string>(x.KeyId, x.Description)));
                _serviceOrderState = new ReportParameterList<string>
                {
                    Name = "State",
                    Caption = Language.Translate(37413),
                    ValueList = stateList,
                    ParamHolder = "@State",
                    Value = stateList[0].Key,
                    Dynamic = false,
                    CaptionWidth = 50,
                    ViewType = ReportParameter.ParameterViewType.ListBox,
                    ValueHeight = 60,
                    ShowOnWidget = true
                };

                var serviceOrderStatesGroup = new ReportParameterGroup(Language.Translate(33045));
                serviceOrderStatesGroup.Parameters = new List<ReportParameter>
                {
                    _serviceOrderState
                };
                ParameterGroups.Add(serviceOrderStatesGroup);


                // The emission range defaults to the month ending today. In the query both bounds
                // pass through date(), so any time part is dropped and both ends are inclusive.
                _initialEmissionDate = new ReportParameter<Date>
                {
                    Name = "InicialEmissionDate",
                    Description = Language.Translate(43088),
                    Caption = Language.Translate(43088) + ":",
                    CaptionWidth = 130,
                    Value = Date.Today.AddMonths(-1),
                    ParamHolder = "@initialEmissionDate",
                    Dynamic = false,
                    ShowOnWidget = true
                };

                _finalEmissionDate = new ReportParameter<Date>
                {
                    Name = "FinalEmissionDate",
                    Description = Language.Translate(43089),
                    Caption = Language.Translate(43089) + ":",
                    CaptionWidth = 130,
                    Value = Date.Today,
                    ParamHolder = "@finalEmissionDate",
                    Dynamic = false,
                    ShowOnWidget = true
                };

                var emissionDateGroup = new ReportParameterGroup(Language.Translate(32972));
                emissionDateGroup.Parameters = new List<ReportParameter>
                {
                    _initialEmissionDate,
                    _finalEmissionDate
                };
                ParameterGroups.Add(emissionDateGroup);


                // The forecast range has the same defaults as the emission range. It is always
                // applied, so orders whose DeliveryForecast falls outside it, or is null, are not
                // returned.
                _initialForseenDate = new ReportParameter<Date>
                {
                    Name = "InicialForseenDate",
                    Description = Language.Translate(43090),
                    Caption = Language.Translate(43090) + ":",
                    Value = Date.Today.AddMonths(-1),
                    ParamHolder = "@initialForseenDate",
                    Dynamic = false,
                    CaptionWidth = 115,
                    ShowOnWidget = true
                };

                _finalForseenDate = new ReportParameter<Date>
                {
                    Name = "FinalForseenDate",
                    Description = Language.Translate(43091),
                    Caption = Language.Translate(43091) + ":",
                    Value = Date.Today,
                    ParamHolder = "@finalForseenDate",
                    Dynamic = false,
                    CaptionWidth = 115,
                    ShowOnWidget = true
                };

                var forseenDateGroup = new ReportParameterGroup(Language.Translate(43092));
                forseenDateGroup.Parameters = new List<ReportParameter>
                {
                    _initialForseenDate,
                    _finalForseenDate
                };
                ParameterGroups.Add(forseenDateGroup);


                // These are three-state parameters: null adds no condition, while true or false
                // adds an equality test on so.Closed or so.Deleted in GetQuery.
                _closed = new ReportParameter<bool?>
                {
                    Name = "Closed",
                    Description = Language.Translate(43093),
                    Caption = Language.Translate(43093) + ":",
                    Value = null,
                    ParamHolder = "@closed",
                    Dynamic = false,
                    CaptionWidth = 55,
                    ShowOnWidget = true
                };

                _deleted = new ReportParameter<bool?>
                {
                    Name = "Deleted",
                    Description = Language.Translate(43094),
                    Caption = Language.Translate(43094) + ":",
                    Value = null,
                    ParamHolder = "@deleted",
                    Dynamic = false,
                    CaptionWidth = 55,
                    ShowOnWidget = true
                };

                var closedAndDeletedGroup = new ReportParameterGroup(Language.Translate(43095));
                closedAndDeletedGroup.Parameters = new List<ReportParameter>
                {
                    _closed,
                    _deleted
                };
                ParameterGroups.Add(closedAndDeletedGroup);


                // These flags control three things together: which extra columns and joins
                // GetQuery emits, which details GetValuesFromDataTable fills, and which detail
                // bands BuildDetaildescriptor creates.
                _showServiceOrderEquipmentData = new ReportParameter<bool>
                {
                    Name = "ShowEquipment",
                    Description = Language.Translate(43096),
                    Caption = Language.Translate(43096) + ":",
                    Value = true,
                    ParamHolder = "@showequipment",
                    Dynamic = false,
                    CaptionWidth = 150,
                    ShowOnWidget = true
                };

                _showServiceOrderInterventionsData = new ReportParameter<bool>
                {
                    Name = "ShowInterventions",
                    Description = Language.Translate(43097),
                    Caption = Language.Translate(43097) + ":",
                    Value = true,
                    ParamHolder = "@showInterventions",
                    Dynamic = false,
                    CaptionWidth = 150,
                    ShowOnWidget = true
                };

                var columnsGroup = new ReportParameterGroup(Language.Translate(43072));
                columnsGroup.Parameters = new List<ReportParameter>
                {
                    _showServiceOrderEquipmentData,
                    _showServiceOrderInterventionsData
                };
                ParameterGroups.Add(columnsGroup);
            }
            catch { }
        }
        #endregion

        #region Properties
        public override string ColumnGenerator
        {
            get { return "columnGeneratorStyleWithWidth"; }
        }

        /// <summary>
        /// Property used to display the info in the layout detail bar of the report
        /// </summary>
        public override ObservableCollection<DetailDescriptor> BindingDetailDescriptor
        {
            get { return _bindingDetailDescriptor; }
            // The setter raises a change notification so that a bound view picks up the new
            // descriptor collection that BuildDetaildescriptor assigns on every Refresh.
            set
            {
                _bindingDetailDescriptor = value;
                RaiseViewModelPropertyChanged("BindingDetailDescriptor");
            }
        }

        /// <summary>
        /// Report Name
        /// </summary>
        public override string Name
        {
            get { return Language.Translate(37411); } // Ordens de Serviço
        }

        /// <summary>
        /// List of entity values to present on the grid;
        /// </summary>
        public override System.Collections.IList Values
        {
            // Refresh and SetValues replace the list object rather than editing it, so a caller
            // that holds an earlier Values reference keeps the old rows.
            get { return _values; }
        }

        /// <summary>
        /// Type of the individual data.
        /// </summary>
        public override System.Type ValuesType
        {
            get { return typeof(ServiceOrderData); }
        }

        /// <summary>
        /// Report display columns
        /// </summary>
        public override ObservableCollection<Column> Columns
        {
            get { return _columns; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// The descriptors are rebuilt before the query runs, so the detail bands match the show
        /// flags used for the same data.
        /// </summary>
        public override void Refresh()
        {
            BuildDetaildescriptor();
            
            // The SQL names the ParamHolder placeholders instead of embedding the values, and the
            // parameter groups are passed alongside it.
            DataTable dt = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
            // If the provider returns null, the previous _values stay in place and the event is
            // still raised. The cast holds because GetValuesFromDataTable returns a
            // List<ServiceOrderData>.
            if (dt != null)
                _values = (List<ServiceOrderData>)GetValuesFromDataTable(dt);

            if (ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);
        }

        public override ReportQuery GetQuery()
        {
            // tmp collects the optional select columns and from collects the optional joins; both
            // stay empty when their flag is off.
            string tmp = "";
            string from = "";
            // The flags here must match the ones GetValuesFromDataTable reads. Reading an
            // Equipment or It column that was never selected throws, and the exception is passed
            // on to the caller.
            if (_showServiceOrderEquipmentData.Value)
            {
                // Each fragment ends with ", " because the soUser columns follow it in the select
                // list, which keeps the list valid whether or not a fragment is present.
                tmp += "so.EquipmentId as EquipmentId, so.EquipmentDescription as EquipmentDescription, so.EquipmentType as EquipmentType, so.EquipmentBrand as EquipmentBrand, so.EquipmentModel as EquipmentModel, so.EquipmentSerialNumber as EquipmentSerialNumber, so.EquipmentImei as EquipmentImei, ";
            }
            if (_showServiceOrderInterventionsData.Value)
            {
                tmp += "it.Guid as itGuid, it.Id as itId, it.Description as ItDescription, it.ServiceOrderSerie as ItServiceOrderSerie, it.ServiceOrderNumber as ItServiceOrderNumber, it.Problem as ItProblem, it.Solution as ItSolution, it.Concluded as ItConcluded, it.OpeningTime as ItOpeningTime, it.ClosureTime as ItClosureTime, itUser.Id as ItUserId, itUser.Name as ItUserName, itEntity.KeyId as ItEntityKeyId, itEntity.Name as ItEntityName, ";
                // This left join produces one row per intervention of an order. An order without
                // interventions still produces one row, with all It columns null, which the parser
                // then has to merge and filter.
                from += "left join intervention as it " +
                                "     on it.ServiceOrderGuid = so.Guid " +
                            "left join users as itUser " +
                                "     on itUser.Id = it.UserId " +
                            "left join entities as itEntity " +
                                "     on itEntity.KeyId = it.EntityKeyId ";

            }
            // The where clause always begins with both date ranges. The optional filters below are
            // appended with " and ..." and rely on that clause already being open.
            ReportQuery query = new ReportQuery
            {
                Sql = "select so.Guid as Guid, so.Designation as Designation, so.Serie as Serie, " +
                      "so.Number as Number, soStatus.Description as Status, so.EntityKeyId as EntityKeyId, " +
                      "so.EntityDescription as EntityName, so.CreationDate as CreationDate, " +
                      "so.DeliveryForecast as DeliveryForecast, so.Closed as Closed, so.Deleted as Deleted, " +
                      tmp +
                      "soUser.Id as UserId, soUser.Name as UserName " +
                        "from serviceorder as so " +
                        "left join users as soUser " +
                            "     on soUser.Id = so.ResponsibleUserId " +
                        "left join serviceorderstates as soStatus " +
                            "     on soStatus.KeyId = so.Status " +
                        from +
                      "where date(so.CreationDate) >= date(" + _initialEmissionDate.ParamHolder + ") and date(so.CreationDate) <= date(" + _finalEmissionDate.ParamHolder + ") " + 
                      "and date(so.DeliveryForecast) >= date(" + _initialForseenDate.ParamHolder + ") and date(so.DeliveryForecast) <= date(" + _finalForseenDate.ParamHolder + ") ",
                DataTableName = "ServiceOrdersReport"
            };

            // With the default range, orders with a null ResponsibleUserId are kept. Changing
            // either bound applies the comparison, and SQL range tests on null exclude those
            // orders.
            if (_initialUser.Value != 0 || _finalUser.Value != 999999999)
                query.Sql += " and so.ResponsibleUserId >= " + _initialUser.ParamHolder + " and so.ResponsibleUserId <= " + _finalUser.ParamHolder + " ";

            // This follows the same rule as the user filter: the EntityKeyId range is applied only
            // when a bound differs from its default, and it compares the key ids as strings.
            if (!String.IsNullOrEmpty(_initialCustomer.Value) || _finalCustomer.Value != new String('Z', 25))
                query.Sql += " and so.EntityKeyId >= " + _initialCustomer.ParamHolder + " and so.EntityKeyId <= " + _finalCustomer.ParamHolder + " ";


            // If the state is any value other than the tmpId sentinel, only orders whose status
            // row has that KeyId are kept.
            if (_serviceOrderState.Value != tmpId)
                query.Sql += " and soStatus.KeyId = " + _serviceOrderState.ParamHolder + " ";

            if (_closed.Value != null)
                query.Sql += " and so.Closed = " + _closed.ParamHolder + " ";

            if (_deleted.Value != null)
                query.Sql += " and so.Deleted = " + _deleted.ParamHolder + " ";

            // The parser merges only consecutive rows that share a Guid. Sorting by Serie and
            // Number keeps each order's joined rows next to each other as long as those two values
            // identify a single order.
            query.Sql += " ORDER BY so.Serie, so.Number;";
            return query;
        }

        public override System.Collections.IList GetValuesFromDataTable(DataTable dataTable)
        {
            // Consecutive rows are folded into one ServiceOrderData per order Guid. Example: rows
            // (A,i1), (A,i2), (B,no intervention) with interventions shown give order A with two
            // interventions and order B with an empty Interventions list.
            List<ServiceOrderData> values = new List<ServiceOrderData>();

            try 
            {
                ServiceOrderData serviceOrder = null;
                var tmpGuid = Guid.Empty;
                HashSet<Guid> tmpGuidList = null;
                foreach (DataRow row in dataTable.Rows)
                {
                    
                    // Rows without an order Guid are skipped completely and do not end the current
                    // group.
                    if (!row.IsNull("Guid"))
                    {
                        var guid = new Guid(row["Guid"].ToString());
                        // A different Guid from the previous row starts a new order; later rows
                        // with the same Guid only add interventions to it.
                        if (guid != tmpGuid)
                        {
                            // tmpGuid is updated in the same expression, so the next row compares
                            // against this order's Guid.
                            serviceOrder = new ServiceOrderData { Guid = (tmpGuid = guid) };
                            if (!row.IsNull("Guid")) serviceOrder.Guid = new Guid(row["Guid"].ToString());
                            if (!row.IsNull("Serie")) serviceOrder.Serie = Convert.ToInt32(row["Serie"]);
                            if (!row.IsNull("Number")) serviceOrder.Number = Convert.ToInt32(row["Number"]);
                            if (!row.IsNull("Designation")) serviceOrder.Designation = row["Designation"].ToString();
                            if (!row.IsNull("UserId")) serviceOrder.UserId = Convert.ToInt32(row["UserId"]);
                            if (!row.IsNull("UserName")) serviceOrder.UserName = row["UserName"].ToString();
                            if (!row.IsNull("EntityKeyId")) serviceOrder.EntityKeyId = row["EntityKeyId"].ToString();
                            if (!row.IsNull("EntityName")) serviceOrder.EntityName = row["EntityName"].ToString();
                            if (!row.IsNull("Status")) serviceOrder.Status = row["Status"].ToString();
                            if (!row.IsNull("CreationDate")) serviceOrder.EmissionDate = Convert.ToDateTime(row["CreationDate"].ToString());
                            if (!row.IsNull("DeliveryForecast")) serviceOrder.ForseenDate = Convert.ToDateTime(row["DeliveryForecast"].ToString());
                            // Convert.ToBoolean applied to a string accepts only "True" or
                            // "False", ignoring case and surrounding spaces; any other text, such
                            // as "1", throws a FormatException.
                            if (!row.IsNull("Closed")) serviceOrder.Closed = Convert.ToBoolean(row["Closed"].ToString());
                            if (!row.IsNull("Deleted")) serviceOrder.Deleted = Convert.ToBoolean(row["Deleted"].ToString());

                            // Equipment columns come from the serviceorder row itself and are
                            // repeated on every joined row, so they are read only from the first
                            // row of each order.
                            if (_showServiceOrderEquipmentData.Value)
                            {
                                var equipmentData = new ServiceOrderEquipmentData();
                                if (!row.IsNull("EquipmentId")) equipmentData.Id = Convert.ToInt32(row["EquipmentId"]);
                                if (!row.IsNull("EquipmentDescription")) equipmentData.Description = row["EquipmentDescription"].ToString();
                                if (!row.IsNull("EquipmentType")) equipmentData.Type = row["EquipmentType"].ToString();
                                if (!row.IsNull("EquipmentBrand")) equipmentData.Make = row["EquipmentBrand"].ToString();
                                if (!row.IsNull("EquipmentModel")) equipmentData.Model = row["EquipmentModel"].ToString();
                                if (!row.IsNull("EquipmentSerialNumber")) equipmentData.SerialNumber = row["EquipmentSerialNumber"].ToString();
                                if (!row.IsNull("EquipmentImei")) equipmentData.IMEI = row["EquipmentImei"].ToString();

                                serviceOrder.Equipment = new List<ServiceOrderEquipmentData> { equipmentData };
                            }

                            // The order is added when it is created; later rows change the same
                            // object, so the list already holds it.
                            values.Add(serviceOrder);

                            // The seen-set is reset for each order and seeded with Guid.Empty. An
                            // intervention read from a row with a null ItGuid keeps the default
                            // Guid.Empty, so the left join's filler row is never added.
                            tmpGuidList = new HashSet<Guid> { Guid.Empty };
                        }
                        if (serviceOrder != null && !Equals(serviceOrder.Guid, Guid.Empty))
                        {
                            if (_showServiceOrderInterventionsData.Value)
                            {
                                var intervention = new ServiceOrderInterventionData();
                                if (!row.IsNull("ItGuid")) intervention.Guid = new Guid(row["ItGuid"].ToString());
                                if (!row.IsNull("ItId")) intervention.Id = Convert.ToInt32(row["ItId"].ToString());
                                if (!row.IsNull("ItDescription")) intervention.Description = row["ItDescription"].ToString();
                                if (!row.IsNull("ItUserId")) intervention.UserId = Convert.ToInt32(row["ItUserId"]);
                                if (!row.IsNull("ItUserName")) intervention.UserName = row["ItUserName"].ToString();
                                if (!row.IsNull("ItEntityKeyId")) intervention.EntityKeyId = row["ItEntityKeyId"].ToString();
                                if (!row.IsNull("ItEntityName")) intervention.EntityName = row["ItEntityName"].ToString();
                                if (!row.IsNull("ItProblem")) intervention.Problem = row["ItProblem"].ToString();
                                if (!row.IsNull("ItSolution")) intervention.Solution = row["ItSolution"].ToString();
                                if (!row.IsNull("ItOpeningTime")) intervention.OpeningTime = Convert.ToDateTime(row["ItOpeningTime"].ToString());
                                if (!row.IsNull("ItClosureTime")) intervention.ClosureTime = Convert.ToDateTime(row["ItClosureTime"].ToString());
                                if (!row.IsNull("ItConcluded")) intervention.Concluded = Convert.ToBoolean(row["ItConcluded"].ToString());

                                // The list is created even when no intervention is added, so with
                                // the flag on every order gets a non-null Interventions list.
                                if (serviceOrder.Interventions == null)
                                    serviceOrder.Interventions = new List<ServiceOrderInterventionData>();

                                // If the same intervention Guid appears again within an order, for
                                // example because other joins repeat rows, it is added only once.
                                if (!tmpGuidList.Contains(intervention.Guid))
                                {
                                    tmpGuidList.Add(intervention.Guid);
                                    serviceOrder.Interventions.Add(intervention);
                                }
                            }
                        }
                    }
                }


            }
            catch { throw; }

            return values;
        }

        public override void SetValues(System.Collections.IList values)
        {
            // The cast throws InvalidCastException unless the caller passes a
            // List<ServiceOrderData>; any other IList is rejected.
            _values = (List<ServiceOrderData>)values;
        }

        #endregion

        #region ReportGuid
        public override string ReportGuid
        {
            get { return "7CE460C3-8C7D-49DD-A57B-E1791ED1239A"; }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Each call builds a new collection instead of clearing the old one, so the property
        /// setter runs and raises its change notification. The names "Equipment" and
        /// "Interventions" match the ServiceOrderData properties that the parser fills.
        /// </summary>
        private void BuildDetaildescriptor()
        {
            var bindingDetailDesc = new ObservableCollection<DetailDescriptor>();
            if (_showServiceOrderEquipmentData.Value)
                bindingDetailDesc.Add(new GridDetailDescriptor("Equipment", typeof(ServiceOrderEquipmentData), Language.Translate(38753), true));
            if (_showServiceOrderInterventionsData.Value)
                bindingDetailDesc.Add(new GridDetailDescriptor("Interventions", typeof(ServiceOrderInterventionData), Language.Translate(43099), true));

            BindingDetailDescriptor = bindingDetailDesc;
        }
        #endregion

        #region Variables
        private List<ServiceOrderData> _values;
        private ObservableCollection<Column> _columns;
        private ObservableCollection<DetailDescriptor> _bindingDetailDescriptor;
        private List<ObservableCollection<Column>> _detailcolumns;
        private ReportParameterLookup<string, Entity> _initialCustomer;
        private ReportParameterLookup<string, Entity> _finalCustomer;
        private ReportParameterLookup<int, UserBE> _initialUser;
        private ReportParameterLookup<int, UserBE> _finalUser;
        private ReportParameterList<string> _serviceOrderState;
        private ReportParameter<Date> _initialEmissionDate;
        private ReportParameter<Date> _finalEmissionDate;
        private ReportParameter<Date> _initialForseenDate;
        private ReportParameter<Date> _finalForseenDate;
        private ReportParameter<bool?> _closed;
        private ReportParameter<bool?> _deleted;
        private ReportParameter<bool> _showServiceOrderEquipmentData;
        private ReportParameter<bool> _showServiceOrderInterventionsData;
        /// <summary>
        /// tmpId holds the key of the sentinel state entry and is compared by value in GetQuery.
        /// </summary>
        private string tmpId;
        #endregion

    }

    /// <summary>
    /// The display and width attributes below describe one grid column per public property.
    /// </summary>
    [ClassTranslation(37411)] // Ordens de Serviço
    public class ServiceOrderWidgetData
    {
        #region Hidden Properties
        [Browsable(false)]
        public Guid Guid { get; set; }
        #endregion

        #region Properties
        /// <summary>
        /// The caption is empty here, and the link attribute resolves the ServiceOrder from the
        /// Serie and Number properties named in it, so those hidden properties must be filled.
        /// </summary>
        [DisplayName("")]
        [ColumnWidth(60)]
        [EntityLinkCellTemplateAttribute(typeof(ServiceOrder), DocTypeField.SerieNumber, "Serie", "Number")]
        public string SerieNumber { get; set; }

        [DisplayNameLocalized(37479)] // Designação
        [ColumnWidth(180)]
        [EntityLinkCellTemplateAttribute(typeof(ServiceOrder), DocTypeField.Description, "Serie", "Number")]
        public string Designation { get; set; }

        [DisplayNameLocalized(37499)] // Estado
        [ColumnWidth(80)]
        public string Status { get; set; }

        [DisplayNameLocalized(37519)] // Cod. User
        [ColumnWidth(70)]
        [EntityType(typeof(UserBE), "UserId", true), EntityLinkCellTemplateAttribute(typeof(UserBE))]
        public int UserId { get; set; }

        [DisplayNameLocalized(37520)] // Nome User
        [ColumnWidth(150)]
        public string UserName { get; set; }

        [DisplayNameLocalized(31253)] // Cod. Cliente
        [ColumnWidth(80)]
        [EntityType(typeof(Entity), "EntityKeyId", true), EntityLinkCellTemplateAttribute(typeof(Entity)), ColumnCustomSort]
        public string EntityKeyId { get; set; }

        [DisplayNameLocalized(37485)] // Nome Cliente
        [ColumnWidth(150)]
        public string EntityName { get; set; }

        [DisplayNameLocalized(37528)] // Emissão
        [ColumnWidth(100)]
        public DateTime EmissionDate { get; set; }

        [DisplayNameLocalized(37529)] // Previsão
        [ColumnWidth(110)]
        public DateTime ForseenDate { get; set; }
        #endregion

        #region Auxiliar
        /// <summary>
        /// These are hidden from the grid and can be set only from within this assembly. They exist
        /// to supply the Serie and Number values that the link attributes on SerieNumber and
        /// Designation name.
        /// </summary>
        [Browsable(false)]
        public int Serie { get; internal set; }

        [Browsable(false)]
        public int Number { get; internal set; }
        #endregion
    }
}
