/*
 * Builds an equipment listing report with optional service-order and intervention details.
 * SetupParams creates the parameters (customer range, equipment type, make, model and two detail
 * toggles) and groups them. GetQuery turns their current values into one SQL statement. Refresh
 * runs that statement and folds the flat result rows into EquipmentData objects through
 * GetValuesFromDataTable. The two toggles are read in three places: the selected columns and
 * joins, the row mapping, and the detail grid descriptors. All three must agree, because the
 * mapper reads columns that only exist when the matching toggle added them to the query.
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
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports
{
    /// <summary>
    /// One row of the interventions detail grid. The attributes give each column its localized
    /// caption and width. Several columns also link to the Intervention, UserBE or Entity records
    /// they refer to.
    /// </summary>
    public class EquipmentInterventionData
    {
        /// <summary>
        /// Hidden from the grid. GetValuesFromDataTable uses it as the key that drops repeated
        /// interventions for the same equipment.
        /// </summary>
        [Browsable(false)]
        public Guid Guid { get; set; }

        [DisplayNameLocalized(37029)]
        [ColumnWidth(60)]
        [EntityLinkCellTemplate(typeof(Intervention), "Guid")]
        public int Id { get; set; }

        [DisplayNameLocalized(37479)]
        [ColumnWidth(180)]
        public string Description { get; set; }

        [DisplayNameLocalized(37526)]
        [ColumnWidth(70)]
        [EntityType(typeof(UserBE), "UserId", true)]
        [EntityLinkCellTemplate(typeof(UserBE))]
        public int UserId { get; set; }

        [DisplayNameLocalized(37527)]
        [ColumnWidth(250)]
        public string UserName { get; set; }

        /// <summary>
        /// Stored as text but sorted as a number, so a key of 10 sorts after 9 rather than after 1.
        /// </summary>
        [DisplayNameLocalized(31253)]
        [ColumnWidth(80)]
        [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.AsNumber)]
        [EntityType(typeof(Entity), "EntityKeyId", true)]
        [EntityLinkCellTemplate(typeof(Entity))]
        public string EntityKeyId { get; set; }

        [DisplayNameLocalized(37485)]
        [ColumnWidth(150)]
        public string EntityName { get; set; }

        [DisplayNameLocalized(37521)]
        [ColumnWidth(150)]
        public string Problem { get; set; }

        [DisplayNameLocalized(37522)]
        [ColumnWidth(150)]
        public string Solution { get; set; }

        [DisplayNameLocalized(37523)]
        [ColumnWidth(80)]
        public DateTime OpeningTime { get; set; }

        [DisplayNameLocalized(37524)]
        [ColumnWidth(80)]
        public DateTime ClosureTime { get; set; }

        [DisplayNameLocalized(37525)]
        [ColumnWidth(50)]
        public bool Concluded { get; set; }
    }
    /// <summary>
    /// A report of equipments filtered by customer key range, type, make and model. Each equipment
    /// can carry lists of its service orders and interventions.
    /// </summary>
    [ClassTranslation(37518)]
    [ReportDataType(typeof(EquipmentData))]
    public class EquipmentsReport : ReportBase
    {
        /// <summary>
        /// Replaced as a whole by Refresh and SetValues, never changed in place. Values hands out
        /// this same list.
        /// </summary>
        private List<EquipmentData> _values;
        private ObservableCollection<Column> _columns;
        private ObservableCollection<DetailDescriptor> _bindingDetailDescriptor;
        /// <summary>
        /// The lower and upper ends of the customer key range. GetQuery compares them against
        /// entity.KeyId.
        /// </summary>
        private ReportParameterLookup<string, Entity> _initialCustomer;
        private ReportParameterLookup<string, Entity> _finalCustomer;
        /// <summary>
        /// Single-choice lists whose first entry means "all". While that entry is selected,
        /// GetQuery adds no filter for that dimension.
        /// </summary>
        private ReportParameterList<string> _equipmentType;
        private ReportParameterList<string> _make;
        private ReportParameterList<string> _model;
        /// <summary>
        /// Toggle that adds the service-order columns and joins. It also drives the mapping and the
        /// detail grid for service orders.
        /// </summary>
        private ReportParameter<bool> _showEquipmentServiceOrderData;
        /// <summary>
        /// Same as the service-order toggle, but for interventions.
        /// </summary>
        private ReportParameter<bool> _showInterventionsData;
        /// <summary>
        /// Shared key of the leading "all" entry in the type, make and model lists.
        /// </summary>
        private string allChoiceId = Guid.Empty.ToString();

        public EquipmentsReport()
        {
            _values = new List<EquipmentData>();
            // Columns come from EquipmentData, the main grid type. The detail types get their
            // columns through BuildDetaildescriptor.
            _columns = Extensions.GetColumns(typeof(EquipmentData));
            // Must run here, because GetQuery, Refresh and GetValuesFromDataTable dereference the
            // parameter fields without null checks.
            SetupParams();
        }

        /// <summary>
        /// The failure of any lookup here (for example a provider GetAll) is passed on to the caller
        /// rather than leaving a report whose later parameters stay null.
        /// </summary>
        private void SetupParams()
        {
            try
            {
                // The default lower bound "0" and the upper bound below form the initial customer
                // range before the user edits it.
                _initialCustomer = new ReportParameterLookup<string, Entity>()
                {
                    Name = "InitialCustomer",
                    Caption = Language.Translate(33019),
                    Value = "0",
                    ParamHolder = "@initialCustomer",
                    Dynamic = false
                };

                _finalCustomer = new ReportParameterLookup<string, Entity>()
                {
                    Name = "FinalCustomer",
                    Caption = Language.Translate(33020),
                    Value = GlobalVars.GlobalXConfigBE.SortConfiguration.SortCustomerKeyIdAsNumber ? "999999999" : "ZZZZZZZZZ",
                    ParamHolder = "@finalCustomer",
                    Dynamic = false
                };

                var paramGroup1 = new ReportParameterGroup("Cliente") { Parameters = new List<ReportParameter>()
                { _initialCustomer, _finalCustomer } };

                // Groups are added in the order they are built: customer, type, make and model,
                // then the detail toggles.
                ParameterGroups.Add(paramGroup1);

                List<KeyValuePair<string, string>> typeValueList = new List<KeyValuePair<string, string>>() { new KeyValuePair<string, string>(allChoiceId, "Todos") };
                // Provider rows follow the "all" entry. For example, with two types the list has
                // three entries and index 0 is still "all".
                typeValueList.AddRange(new SimpleObjectProvider<EquipmentType>().GetAll().Select(x => new KeyValuePair<string, string>(x.KeyId, x.Description)));

                _equipmentType = new ReportParameterList<string>()
                {
                    Name = "EquipmentType",
                    Caption = Language.Translate(43064) + ":",
                    CaptionWidth = 130,
                    ValueList = typeValueList,
                    Value = typeValueList[0].Key,
                    ParamHolder = "@equipmentType",
                    Dynamic = false,
                    ViewType = ReportParameter.ParameterViewType.ListBox,
                    ValueHeight = 60
                };

                var paramGroup2 = new ReportParameterGroup(Language.Translate(43064)) { Parameters = new List<ReportParameter>()
                { _equipmentType } };

                ParameterGroups.Add(paramGroup2);

                List<KeyValuePair<string, string>> equipmentBrandValueList = new List<KeyValuePair<string, string>>() { new KeyValuePair<string, string>(allChoiceId, "Todas") };
                equipmentBrandValueList.AddRange(new SimpleObjectProvider<EquipmentBrand>().GetAll().Select(x => new KeyValuePair<string, string>(x.KeyId, x.Description)));

                _make = new ReportParameterList<string>()
                {
                    Name = "Make",
                    Caption = Language.Translate(43066),
                    CaptionWidth = 50,
                    ValueList = equipmentBrandValueList,
                    Value = equipmentBrandValueList[0].Key,
                    ParamHolder = "@make",
                    Dynamic = false
                };

                List<KeyValuePair<string, string>> equipmentModelValueList = new List<KeyValuePair<string, string>>() { new KeyValuePair<string, string>(allChoiceId, "Todos") };
                // The model list is filled independently of the chosen make. Any make/model pair
                // can be selected, and both filters then apply together.
                equipmentModelValueList.AddRange(new SimpleObjectProvider<EquipmentModel>().GetAll().Select(x => new KeyValuePair<string, string>(x.KeyId, x.Description)));
                _model = new ReportParameterList<string>()
                {
                    Name = "Model",
                    Caption = Language.Translate(43067),
                    CaptionWidth = 50,
                    ValueList = equipmentModelValueList,
                    Value = equipmentModelValueList[0].Key,
                    ParamHolder = "@model",
                    Dynamic = false
                };

                var paramGroup3 = new ReportParameterGroup(Language.Translate(43068))
                {
                    Parameters = new List<ReportParameter>() { _make, _model }
                };
                ParameterGroups.Add(paramGroup3);

                _showEquipmentServiceOrderData = new ReportParameter<bool>()
                {
                    Name = "ShowEquipmentServiceOrderData",
                    Description = Language.Translate(43070),
                    Caption = Language.Translate(43070) + ":",
                    Value = true,
                    ParamHolder = "@showEquipmentServiceOrderData",
                    Dynamic = false,
                    CaptionWidth = 210,
                };

                _showInterventionsData = new ReportParameter<bool>()
                {
                    Name = "ShowInterventionsData",
                    Description = Language.Translate(43071),
                    Caption = Language.Translate(43071) + ":",
                    Value = true,
                    ParamHolder = "@showServiceInterventionsData",
                    Dynamic = false,
                    CaptionWidth = 210,
                };

                var paramGroup4 = new ReportParameterGroup(Language.Translate(43072))
                {
                    Parameters = new List<ReportParameter>() { _showEquipmentServiceOrderData, _showInterventionsData }
                };
                ParameterGroups.Add(paramGroup4);
            }
            catch { throw; }
        }

        /// <summary>
        /// Names a column generator style defined outside this file.
        /// </summary>
        public override string ColumnGenerator => "columnGeneratorStyleWithWidth";

        public override ObservableCollection<DetailDescriptor> BindingDetailDescriptor
        {
            get => _bindingDetailDescriptor;
            set
            {
                // The change notification lets views bound to the detail descriptors rebuild their
                // detail grids after Refresh.
                _bindingDetailDescriptor = value;
                RaiseViewModelPropertyChanged("BindingDetailDescriptor");
            }
        }

        public override string Name => Language.Translate(43073);

        public override IList Values => _values;
        public override Type ValuesType => typeof(EquipmentData);
        public override ObservableCollection<Column> Columns => _columns;

        /// <summary>
        /// Builds the descriptors first, so the detail grids match the toggle values that the query
        /// is about to use.
        /// </summary>
        public override void Refresh()
        {
            BuildDetaildescriptor();
            var dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
            // When the provider returns null, the previous values are kept. ReportRefreshed is
            // still raised.
            if (dataTable != null)
            {
                _values = (List<EquipmentData>)GetValuesFromDataTable(dataTable);
            }

            ReportRefreshed?.Invoke(this, EventArgs.Empty);
        }

        public override ReportQuery GetQuery()
        {
            // Each optional column fragment ends with ", " so it can sit between the fixed entity
            // columns and the type, brand and model descriptions.
            var sqlColumnsep = "";
            var sqlJoinssep = "";
            if (_showEquipmentServiceOrderData.Value)
            {
                // The aliases here must match the names GetValuesFromDataTable reads, such as
                // SoGuid and SoSerie.
                sqlColumnsep += "so.Guid as SoGuid, so.Designation as SoDesignation, so.Serie as SoSerie, so.Number as SoNumber, so.EntityKeyId as SoEntityKeyId, so.EntityDescription as SoEntityName, soUser.Id as SoUserId, soUser.Name as SoUserName, ";

                // A left join keeps equipments that have no service order. Their rows carry null
                // service-order columns.
                sqlJoinssep += "left join serviceorder as so " +
                               "     on so.EquipmentId = eq.Id " +
                               "left join users as soUser " +
                               "     on soUser.Id = so.UserId ";
            }

            if (_showInterventionsData.Value)
            {
                sqlColumnsep += "it.Guid as itGuid, it.Id as itId, it.Description as ItDescription, it.ServiceOrderSerie as ItServiceOrderSerie, it.ServiceOrderNumber as ItServiceOrderNumber, it.Problem as ItProblem, it.Solution as ItSolution, it.Concluded as ItConcluded, it.OpeningTime as ItOpeningTime, it.ClosureTime as ItClosureTime, itUser.Id as ItUserId, itUser.Name as ItUserName, itEntity.KeyId as ItEntityKeyId, itEntity.Name as ItEntityName, ";

                // Joining interventions next to service orders multiplies rows. An equipment with
                // 2 service orders and 3 interventions returns 2 × 3 = 6 rows, which the mapper
                // folds back into lists of 2 and 3.
                sqlJoinssep += "left join intervention as it " +
                               "     on it.EquipmentId = eq.Id " +
                               "left join users as itUser " +
                               "     on itUser.Id = it.UserId " +
                               "left join entities as itEntity " +
                               "     on itEntity.KeyId = it.EntityKeyId ";
            }

            ReportQuery rq;
            var query = new ReportQuery() { Sql = "select eq.Id as Id, eq.Description as Description, eq.SerialNumber as SerialNumber, eq.IMEI as IMEI, entity.KeyId as EntityKeyId, entity.Name as EntityName, " +
                    sqlColumnsep +
                    "eqt.Description as EquipmentTypeDescription, eqb.Description as EquipmentBrandDescription, eqm.Description as EquipmentModelDescription " +
                    "from equipments as eq " +
                    "left join entities as entity " +
                    "     on entity.KeyId = eq.EntityKeyId " +
                    "left join equipmenttypes as eqt " +
                    "     on eqt.KeyId = eq.TypeKeyId " +
                    "left join equipmentbrands as eqb " +
                    "     on eqb.KeyId = eq.BrandKeyId " +
                    "left join equipmentmodels as eqm " +
                    "     on eqm.KeyId = eq.ModelKeyId " +
                    sqlJoinssep +
                    "WHERE (entity.KeyId >= " + _initialCustomer.ParamHolder + ") " +
                    "AND (entity.KeyId <= " + _finalCustomer.ParamHolder + ") ",
                     DataTableName = "EquipmentsReport"
            };
            // rq and query refer to the same object, so the filters appended below change the
            // returned query.
            rq = query;
            // allChoiceId is the value of the "all" entry that opens each list. While it is selected, no
            // filter is added for that dimension.
            if (_equipmentType.Value != allChoiceId)
            {
                rq.Sql += "AND (eqt.KeyId = " + _equipmentType.ParamHolder + ") ";
            }
            if (_make.Value != allChoiceId)
            {
                rq.Sql += "AND (eqb.KeyId = " + _make.ParamHolder + ") ";
            }
            if (_model.Value != allChoiceId)
            {
                rq.Sql += "AND (eqm.KeyId = " + _model.ParamHolder + ") ";
            }
            // Ordering by eq.Id keeps each equipment's rows together. GetValuesFromDataTable
            // depends on this, because it only starts a new record when the Id changes.
            rq.Sql += "ORDER BY eq.Id;";
            return rq;
        }

        /// <summary>
        /// Folds the ordered rows into one EquipmentData per run of equal Id. Each row's
        /// service-order and intervention columns are added to that equipment's lists, and repeats
        /// are skipped by Guid.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            var eqList = new List<EquipmentData>();

            try
            {
                EquipmentData currentEquipment = null;

                // Starts at 0, so a first row whose Id is 0 creates no record. Later rows with
                // that Id are then ignored.
                int lastEqId = 0;
                EquipmentServiceOrderData eqSo;
                EquipmentInterventionData eqInt;
                // Per-equipment sets of Guids already added. They are recreated for each new
                // equipment, so the same Guid may appear under different equipments.
                HashSet<Guid> addedEqSos = null;
                HashSet<Guid> addedEqInts = null;


                // If any conversion fails, the catch below stops the loop and passes the
                // exception on to the caller.
                foreach (DataRow row in dataTable.Rows)
                {
                    // Rows without an equipment Id are skipped entirely and do not end the current
                    // equipment's run.
                    if (row.IsNull("Id")) continue;
                    var currentId = Convert.ToInt32(row["Id"]);

                    if (currentId != lastEqId)
                    {
                        // The chained assignment records the new Id as the run key in the same
                        // step as creating the record.
                        currentEquipment = new EquipmentData() { Id = lastEqId = currentId };

                        // Equipment-level columns are read only from the first row of each run.
                        // The repeated values in later rows are ignored.
                        if (!row.IsNull("Description")) currentEquipment.Description = row["Description"].ToString();
                        if (!row.IsNull("SerialNumber")) currentEquipment.SerialNumber = row["SerialNumber"].ToString();
                        if (!row.IsNull("IMEI")) currentEquipment.IMEI = row["IMEI"].ToString();
                        if (!row.IsNull("EntityKeyId")) currentEquipment.EntityKeyId = row["EntityKeyId"].ToString();
                        if (!row.IsNull("EntityName")) currentEquipment.EntityName = row["EntityName"].ToString();
                        if (!row.IsNull("EquipmentTypeDescription")) currentEquipment.Type = row["EquipmentTypeDescription"].ToString();
                        if (!row.IsNull("EquipmentBrandDescription")) currentEquipment.Make = row["EquipmentBrandDescription"].ToString();
                        if (!row.IsNull("EquipmentModelDescription")) currentEquipment.Model = row["EquipmentModelDescription"].ToString();
                        

                        eqList.Add(currentEquipment);

                        // Seeding with Guid.Empty blocks the placeholder a left join yields when
                        // there is no child, because a null Guid column leaves Guid at its default
                        // of Guid.Empty.
                        addedEqSos = new HashSet<Guid>() { Guid.Empty };
                        addedEqInts = new HashSet<Guid> { Guid.Empty };
                    }

                    // Equipments with an Id of zero or below get no service-order or intervention
                    // entries.
                    if (currentEquipment != null && currentEquipment.Id > 0)
                    {
                        // Handle ServiceOrders
                        if (_showEquipmentServiceOrderData.Value)
                        {
                            // A new object is built for every row, but only the first one with a
                            // given Guid is kept. Later copies caused by the intervention join are
                            // discarded.
                            eqSo = new EquipmentServiceOrderData();

                            if (!row.IsNull("SoGuid")) eqSo.Guid = new Guid(row["SoGuid"].ToString());
                            if (!row.IsNull("SoSerie")) eqSo.Serie = Convert.ToInt32(row["SoSerie"]);
                            if (!row.IsNull("SoNumber")) eqSo.Number = Convert.ToInt32(row["SoNumber"]);
                            if (!row.IsNull("SoDesignation")) eqSo.Designation = row["SoDesignation"].ToString();
                            if (!row.IsNull("SoUserId")) eqSo.UserId = Convert.ToInt32(row["SoUserId"]);
                            if (!row.IsNull("SoUserName")) eqSo.UserName = row["SoUserName"].ToString();
                            if (!row.IsNull("SoEntityKeyId")) eqSo.EntityKeyId = row["SoEntityKeyId"].ToString();
                            if (!row.IsNull("SoEntityName")) eqSo.EntityName = row["SoEntityName"].ToString();

                            // The list is created even when the equipment has no service orders.
                            // Such an equipment ends up with an empty list rather than null.
                            if (currentEquipment.ServiceOrder == null)
                                currentEquipment.ServiceOrder = new List<EquipmentServiceOrderData>();

                            // Example: rows with service-order Guids A, A, B, B, A, B leave the
                            // list as A, B, in first-seen order.
                            if (!addedEqSos.Contains(eqSo.Guid))
                            {
                                addedEqSos.Add(eqSo.Guid);
                                currentEquipment.ServiceOrder.Add(eqSo);
                            }
                        }

                        // Handle Interventions
                        if (_showInterventionsData.Value)
                        {
                            // Same scheme as for service orders: the intervention columns are read
                            // into a new object, and it is kept only when its Guid is new for this
                            // equipment.
                            eqInt = new EquipmentInterventionData();

                            if (!row.IsNull("ItGuid")) eqInt.Guid = new Guid(row["ItGuid"].ToString());
                            if (!row.IsNull("ItId")) eqInt.Id = Convert.ToInt32(row["ItId"].ToString());
                            if (!row.IsNull("ItDescription")) eqInt.Description = row["ItDescription"].ToString();
                            if (!row.IsNull("ItUserId")) eqInt.UserId = Convert.ToInt32(row["ItUserId"]);
                            if (!row.IsNull("ItUserName")) eqInt.UserName = row["ItUserName"].ToString();
                            if (!row.IsNull("ItEntityKeyId")) eqInt.EntityKeyId = row["ItEntityKeyId"].ToString();
                            if (!row.IsNull("ItEntityName")) eqInt.EntityName = row["ItEntityName"].ToString();
                            if (!row.IsNull("ItProblem")) eqInt.Problem = row["ItProblem"].ToString();
                            if (!row.IsNull("ItSolution")) eqInt.Solution = row["ItSolution"].ToString();
                            if (!row.IsNull("ItOpeningTime")) eqInt.OpeningTime = Convert.ToDateTime(row["ItOpeningTime"].ToString());
                            if (!row.IsNull("ItClosureTime")) eqInt.ClosureTime = Convert.ToDateTime(row["ItClosureTime"].ToString());
                            if (!row.IsNull("ItConcluded")) eqInt.Concluded = Convert.ToBoolean(row["ItConcluded"].ToString());

                            // The list is created before the check, so equipments without
                            // interventions end up with an empty list rather than null.
                            if (currentEquipment.Interventions == null)
                                currentEquipment.Interventions = new List<EquipmentInterventionData>();

                            // Repeats here come from the service-order join. With 2 service
                            // orders, each intervention appears in 2 rows and is added once.
                            if (!addedEqInts.Contains(eqInt.Guid))
                            {
                                addedEqInts.Add(eqInt.Guid);
                                currentEquipment.Interventions.Add(eqInt);
                            }
                        }
                    }
                }
            }
            catch { throw; }

            // When the table has no usable rows, an empty list is returned.
            return eqList;
        }

        public override void SetValues(IList values)
        {
            // The cast requires a List<EquipmentData>. Any other IList throws an
            // InvalidCastException.
            _values = (List<EquipmentData>) values;
        }

        /// <summary>
        /// A fixed identifier for this report type.
        /// </summary>
        public override string ReportGuid => "367DD5A9-D7A4-4722-906F-3A88EDFC616E";

        /// <summary>
        /// Rebuilds the detail grid descriptors from the current toggles. The strings
        /// "ServiceOrder" and "Interventions" must match the EquipmentData list properties filled
        /// by GetValuesFromDataTable.
        /// </summary>
        private void BuildDetaildescriptor()
        {
            ObservableCollection<DetailDescriptor> details = new ObservableCollection<DetailDescriptor>();

            if (_showEquipmentServiceOrderData.Value)
            {
                details.Add(new GridDetailDescriptor("ServiceOrder",
                    typeof(EquipmentServiceOrderData), Language.Translate(43074), true));
            }
            if (_showInterventionsData.Value)
            {
                details.Add(new GridDetailDescriptor("Interventions",
                    typeof(EquipmentInterventionData), Language.Translate(43075), false));
            }
            // Assigning through the property, not the field, raises the change notification, so
            // views replace their detail grids.
            BindingDetailDescriptor = details;
        }
    }
}
