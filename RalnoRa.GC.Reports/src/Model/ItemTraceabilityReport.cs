/*
 * Builds a batch stock movement report. The constructor sets up three parameter groups and fills
 * their option lists from GlobalVars. GetQuery turns the current parameter values into SQL over
 * batch stock orders joined to document lines and batches. Refresh runs that query, converts each
 * row through GetValuesFromDataTable into _values and raises ReportRefreshed. Row conversion also
 * copies the item and the date range into the _dates header, which GetGenericReport pairs with
 * _values for printing. Changing the warehouse parameter re-runs Refresh through its
 * PropertyChanged handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Utils = RalnoRa.Utils;
using RalnoRa.Utils;
using RalnoRa.Framework;
using RalnoRa.Utils.Localization;
using System.Linq;
using System.Data;
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Data;


namespace RalnoRa.GC.Reports.Model
{
    using Utils = RalnoRa.Utils;
    /// <summary>
    /// Relatório de Rastreabilidade do artigo
    /// </summary>
    [Utils.ReportDataType(typeof(ItemTraceabilityData))]
    [Utils.ClassTranslation(39629)]
    [Utils.ParameterEntityType(typeof(ItemBE))]
    public class ItemTraceabilityReport : ReportBase
    {
        /// <summary>
        /// Header data for the printed report. Its item and dates are set only at the end of a
        /// successful GetValuesFromDataTable, so it reflects the parameters of the last conversion
        /// that finished.
        /// </summary>
        HeaderParameters _dates = new HeaderParameters();
        private ObservableCollection<Column> _columns;
        /// <summary>
        /// Starts empty, so Values and GetGenericReport give an empty list before the first
        /// Refresh. Refresh and SetValues replace the list instead of adding to it.
        /// </summary>
        private List<ItemTraceabilityData> _values = new List<ItemTraceabilityData>();
        /// <summary>
        /// The parameter objects are kept as fields because GetQuery reads their Value and
        /// ParamHolder and the header copies the dates. Each one is also registered in
        /// ParameterGroups in the constructor.
        /// </summary>
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        private ReportParameterList<string> _warehouse;
        private ReportParameterList<int> _behaviour;
        private ReportParameterList<int> _batchTypes;
        private ReportParameterLookup<string, ItemBE> _item;
        private ReportParameterLookup<string, Entity> _entity;
        private ReportParameterLookup<string, ItemBatch> _itemBatch;

        public ItemTraceabilityReport()
        {
            // The column layout comes from ItemTraceabilityData, the same type the rows are
            // converted into.
            _columns = typeof(ItemTraceabilityData).GetColumns();

            #region Parameters
            // The default range runs from one month back to today. GetQuery compares only the date
            // part, so both ends count as whole, inclusive days.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>(2)                
                   {
                       (_initialDate = new ReportParameter<Date>
                       {
                           Name = "InitialDate",
                           Description = Language.Translate(32989),
                           Caption = Language.Translate(32970),
                           ParamHolder = "@p_initialDate",
                           Value = Date.Today.AddMonths(-1),
                           Dynamic = false,
                       }),
                       (_finalDate = new ReportParameter<Date>
                       {
                           Name = "EndDate",
                           Description = Language.Translate(32990),
                           Caption = Language.Translate(32971),
                           ParamHolder = "@p_finalDate",
                           Value = Date.Today,
                           Dynamic = false,
                       }),
                   }
            }
            );

            // parametros artigo
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33090))
            {
                Parameters = new List<ReportParameter>(3)
                {
                    (_item = new ReportParameterLookup<string, ItemBE>
                    {
                        Name = "Item",
                        Caption = Language.Translate(33089),
                        Value = "",
                        ParamHolder = "@p_item",
                        Dynamic = false
                    }),
                    (_batchTypes = new ReportParameterList<int>
                    {
                        Name = "BatchTypes",
                        Description = "",
                        Caption = Language.Translate(39519),
                        ParamHolder = "@p_batchType",
                        Value = -1,
                        Dynamic = false,
                        ValueWidth = 120,
                        ViewType = ReportParameter.ParameterViewType.ComboBox
                    }),
                    (_itemBatch = new ReportParameterLookup<string, ItemBatch>
                    {
                        Name = "ItemBatch",
                        Caption = Language.Translate(39615),
                        Value = "",
                        ParamHolder = "@p_itemBatch",
                        Dynamic = false,
                        ShowDescription = false
                    })
                }
            });

			// batch types
            _batchTypes.ValueList.Add(new KeyValuePair<int, string>(-1, ""));
            // The -1 entry added above is the first choice and means no batch type filter. Every
            // batch type held in GlobalVars follows it, with its id as the value.
            foreach (var type in GlobalVars.GlobalBatchTypes.Values)
            {
					_batchTypes.ValueList.Add(new KeyValuePair<int, string>(type.Id, type.Description));
            }
                     

            // Warehouse ids become strings because this list parameter is keyed by string. The
            // "All" key inserted at position 0 is the default, and GetQuery checks for it to drop
            // the warehouse condition.
            var warehouseList = GlobalVars.GlobalListWarehouses.Select(x => new KeyValuePair<String, String>(x.Id.ToString(), x.Description)).ToList();
            warehouseList.Insert(0, new KeyValuePair<String, String>("All", Language.Translate(33072)));

            // parametros de documento
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33085))
            {
                Parameters = new List<ReportParameter>(3)
                {
                    (_warehouse = new ReportParameterList<string>
                    {
                        Name = "Warehouse",
                        Caption = Language.Translate(33084),
                        ValueList = warehouseList,
                        ParamHolder = "@p_warehouse",
                        Value = "All",
                        Dynamic = false,
                    }),
                    (_behaviour = new ReportParameterList<int>
                    {
                        Name = "StockBehaviour",
                        Caption = Language.Translate(38093),
                        ParamHolder = "@p_behavour",
                        Value = -1,
                        Dynamic = false
                    }),
                    (_entity = new ReportParameterLookup<string, Entity>
                    {
                        Name = "Entity",
                        Caption = Language.Translate(33025),
                        Value = "",
                        ParamHolder = "@p_entity",
                        ShowOnWidget = true
                    })
                }
            });

            // metodo chamado quando o armazem é alterado para recalcular o stock
            _warehouse.PropertyChanged += (a, c) => { this.Refresh(); };

            // valores do comparador
            _behaviour.ValueList.Add(new KeyValuePair<int, string>(-1, Language.Translate(33072)));
            // -1 stands for any behaviour and adds no filter. The other entries store the
            // StockBehaviour enum value as an int, which GetQuery matches against
            // db.StockBehavior.
            _behaviour.ValueList.Add(new KeyValuePair<int, string>((int)StockBehaviour.Add, Language.Translate(31988)));
            _behaviour.ValueList.Add(new KeyValuePair<int, string>((int)StockBehaviour.Subtract, Language.Translate(31989)));
            _behaviour.ValueList.Add(new KeyValuePair<int, string>((int)StockBehaviour.Includes, Language.Translate(31990)));
            #endregion
        }

        #region Properties

        public override string Name => Language.Translate(39629);

        public override Type ValuesType => typeof(ItemTraceabilityData);

        public override string ReportGuid => "CB130F64-651F-4C30-8E70-02BAB4231093";

        public override bool HasGenericReport => true;

        public override string ColumnGenerator => "columnGeneratorStyleWithWidth";

        /// <summary>
        /// Exposes the live list, not a copy. After a Refresh, callers must read this again because
        /// _values is then a new list.
        /// </summary>
        public override System.Collections.IList Values => _values;

        public override ObservableCollection<Column> Columns => _columns;
        #endregion
        #region Methods

        public override void Refresh()
        {
            DataTable dataTable;
            // HasParameters picks the ExecuteQuery overload. In the parameter case,
            // ParameterGroups goes along with the query, whose SQL names the parameters by their
            // ParamHolder.
            if (this.HasParameters())
                dataTable = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery(), this.ParameterGroups);
            else
                dataTable = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery());

            // A null table leaves the previous _values in place, yet ReportRefreshed is still
            // raised below. The cast holds because GetValuesFromDataTable returns a
            // List<ItemTraceabilityData>.
            if (dataTable != null)
                _values = (List<ItemTraceabilityData>)this.GetValuesFromDataTable(dataTable);

            if (ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);
        }

        public override ReportQuery GetQuery()
        {            
            ReportQuery query = new ReportQuery();

            // The LEFT JOIN keeps stock orders that have no matching document line and leaves
            // their document columns null. The INNER JOIN drops orders whose batch row is missing.
            // Rows come out by TaxPointDate, with ties ordered by StockFlow.
            query.Sql = @"SELECT 
                            db.DocumentGuid AS DocumentGuid,
                            db.DocumentTypeId AS DocumentTypeId,
                            db.SerieId AS SerieId,
                            db.Number AS Number,
                            ib.ItemKeyId AS ItemKeyId,
                            ib.KeyId AS ItemBatchKeyId,
                            ib.AttributeCode AS AttributeCode,
                            ib.BatchTypeId AS BatchTypeId,
                            ibso.TaxPointDate AS TaxPointDate,
                            ibso.StockFlow AS StockFlow,
                            ibso.Quantity AS Quantity,
                            ibso.CustomerConsignmentQuantity AS CustomerConsignmentQuantity,
                            ibso.SupplierConsignmentQuantity AS SupplierConsignmentQuantity,
                            db.StockBehavior AS StockBehavior,
                            ibso.WarehouseId AS WarehouseId,
                            db.EntityKeyId AS EntityKeyId,
                            db.Terminal AS Terminal
                        FROM
                            itembatchstockorders AS ibso
                                LEFT JOIN
                            DocumentsBodys AS db ON ibso.DocumentGuid = db.DocumentGuid AND ibso.DetailGuid = db.Guid
                                INNER JOIN
                            ItemBatch AS ib ON ibso.BatchGuid = ib.Guid" + ReportQuery.WHERE_CLAUSE + @"
                        ORDER BY ibso.TaxPointDate, ibso.StockFlow";

            // The date range always applies and compares dates without their time. With warehouse
            // "All", the filler 1 = 1 keeps the clause valid for the AND conditions appended
            // later. Example: warehouse "3" ends the clause with "ibso.WarehouseId =
            // @p_warehouse", while "All" ends it with "1 = 1".
            query.WhereClause = " WHERE (DATE(" + _initialDate.ParamHolder + ") <= DATE (ibso.TaxPointDate) AND  DATE(" + _finalDate.ParamHolder + ") >= DATE (ibso.TaxPointDate)) AND " +
 ((_warehouse.Value != "All") ? "ibso.WarehouseId = " + _warehouse.ParamHolder + " " : " 1 = 1");

            query.DataTableName = "ItemTraceabilityReport";
            // retValue refers to the same object as query, so the conditions appended below extend
            // query.WhereClause.
            ReportQuery retValue = query;

            // Each optional filter is appended only when its parameter differs from its empty
            // default. Only the placeholder name goes into the SQL text, never the value itself.
            if (!String.IsNullOrEmpty(_item.Value))
            {
                retValue.WhereClause += $" AND ib.ItemKeyId = {_item.ParamHolder}";
            }

            // Conditions on db columns also remove stock orders that have no document line. Their
            // db columns are null, so the comparison never holds.
            if (_behaviour.Value != -1)
            {
                retValue.WhereClause += $" AND db.StockBehavior = {_behaviour.ParamHolder}";
            }

            // The -1 default, and any other value not above zero, leaves the batch type
            // unfiltered.
            if (_batchTypes.Value > 0)
            {
                retValue.WhereClause += $" AND ib.BatchTypeId = {_batchTypes.ParamHolder}";
            }

            if (!String.IsNullOrEmpty(_itemBatch.Value))
            {
                retValue.WhereClause += $" AND ib.KeyId = {_itemBatch.ParamHolder}";
            }

            if (!String.IsNullOrEmpty(_entity.Value))
            {
                retValue.WhereClause += $" AND db.EntityKeyId = {_entity.ParamHolder}";
            }

            return retValue;
        }

        public override Utils.Printing.GenericReport GetGenericReport()
        {
            // Uses _values and _dates exactly as they stand, so call it after a Refresh if the
            // header must match the rows.
            return new Utils.Printing.GenericReport<HeaderParameters, ItemTraceabilityData>
            {
                Details = this._values,
                Header = this._dates
            };
        }

        public override void SetValues(System.Collections.IList values)
        {
            // The cast throws InvalidCastException for any IList that is not a
            // List<ItemTraceabilityData>. A null argument passes the cast and becomes _values.
            this._values = (List<ItemTraceabilityData>)values;
        }

        /// <summary>
        /// Turns each row into ItemTraceabilityData. Null columns leave the property at its
        /// default. Any exception is written to the console and then rethrown to the caller, so
        /// no partial result is returned.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            List<ItemTraceabilityData> aux = new List<ItemTraceabilityData>();

            try
            {              
                // Reused across rows, but read only right after it is set for the current row, so
                // a lookup from an earlier row is never used.
                WarehouseBE warehouse = null;
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow row = dataTable.Rows[i];
                    ItemTraceabilityData data = new ItemTraceabilityData();

                    // guid documento
                    if (!row.IsNull("DocumentGuid"))
                        data.DocumentGuid = new Guid(row.Field<String>("DocumentGuid"));

                    // document type
                    if (!row.IsNull("DocumentTypeId"))
                        data.DocumentTypeId = row.Field<int>("DocumentTypeId");

                    // series
                    if (!row.IsNull("SerieId"))
                        data.SerieId = row.Field<int>("SerieId");

                    // document number
                    if (!row.IsNull("Number"))
                        data.Number = row.Field<int>("Number");

                    // item id
                    if (!row.IsNull("ItemKeyId"))
                        data.ItemKeyId = row.Field<String>("ItemKeyId");

                    // itembatch serialno
                    if (!row.IsNull("ItemBatchKeyId"))
                        data.BatchKeyId = row.Field<String>("ItemBatchKeyId");

                    // batch type
                    if (!row.IsNull("BatchTypeId"))
                    {
                        // An id missing from GlobalBatchTypes leaves BatchType unset instead of
                        // failing.
                        int batchType = row.Field<int>("BatchTypeId");
                        if (GlobalVars.GlobalBatchTypes.ContainsKey(batchType))
                            data.BatchType = GlobalVars.GlobalBatchTypes[batchType].Description;
                    }

                    // batch attributesHolder
                    if (!row.IsNull("AttributeCode"))
                    {
                        String attributeCode = row.Field<String>("AttributeCode");
                        // An empty code is skipped just like a null one, leaving AttributeHolder
                        // at its default.
                        if (!String.IsNullOrEmpty(attributeCode))
                        {
                            List<ItemAttributeElement> attributes = ItemAttributeElement.FromKey(row.Field<String>("AttributeCode"));

                            List<String> attributeElementList = new List<String>();

                            // Elements whose attribute id is not in GlobalDicItemAttribute, or
                            // whose value id is not among that attribute's Values, are dropped
                            // without error. The text therefore lists only resolved name and value
                            // pairs.
                            foreach (ItemAttributeElement element in attributes)
                            {
                                // caso contenha o attributo
                                if (GlobalVars.GlobalDicItemAttribute.ContainsKey(element.ItemAttributeId))
                                {
                                    // caso contenha o valor
                                    ItemAttribute attribute = GlobalVars.GlobalDicItemAttribute[element.ItemAttributeId];
                                    ItemAttributeValue value = attribute.Values.FirstOrDefault(x => x.Id == element.ItemAttributeValueId);
                                    if (value != null)
                                        attributeElementList.Add(attribute.Name + ": " + value.Value);
                                }
                            }
                            // Example: two resolved elements, attribute Color with value Red and
                            // attribute Size with value L, give "Color: Red; Size: L". If no
                            // element resolves, the result is an empty string.
                            data.AttributeHolder = String.Join("; ", attributeElementList);
                        }
                    }

                    // data stock
                    if (!row.IsNull("TaxPointDate"))
                        data.StockDate = row.Field<DateTime>("TaxPointDate");

                    // stockflow
                    if (!row.IsNull("StockFlow"))
                        data.StockFlow = row.Field<StockFlow>("StockFlow");

                    // qtd disponivel
                    if (!row.IsNull("Quantity"))
                        data.AvailableQuantity = row.Field<decimal>("Quantity");

                    // qtd customer consignment
                    if (!row.IsNull("CustomerConsignmentQuantity"))
                        data.CustomerConsignmentQuantity = row.Field<decimal>("CustomerConsignmentQuantity");

                    // qtd supplier consignment
                    if (!row.IsNull("SupplierConsignmentQuantity"))
                        data.SupplierConsignmentQuantity = row.Field<decimal>("SupplierConsignmentQuantity");

                    // stockbehaviour
                    if (!row.IsNull("StockBehavior"))
                        data.StockBehaviour = (StockBehaviour)row.Field<int>("StockBehavior");

                    // warehouse description
                    if (!row.IsNull("WarehouseId"))
                    {
                        data.WarehouseId = row.Field<int>("WarehouseId");
                        // The description comes from the cached warehouse list. An id not in that
                        // list leaves WarehouseDescription unset.
                        warehouse = GlobalVars.GlobalListWarehouses.FirstOrDefault(x => x.Id == data.WarehouseId);

                        if (warehouse != null)
                            data.WarehouseDescription = warehouse.Description;
                    }

                    // entity
                    if (!row.IsNull("EntityKeyId"))
                    {
                        data.EntityKeyId = row.Field<String>("EntityKeyId");
                        // The dictionary entry is cast to Account to read Name. An entry of any
                        // other type throws, and the catch rethrows it.
                        if (GlobalVars.GlobalDictionaryEntities.ContainsKey(data.EntityKeyId))
                            data.EntityName = ((Account)GlobalVars.GlobalDictionaryEntities[data.EntityKeyId]).Name;
                    }

                    // terminal que emitiu o documento
                    if (!row.IsNull("Terminal"))
                        data.Terminal = row.Field<int>("Terminal");

                    // add data
                    aux.Add(data);
                }
              

                // atribuir valores à parte do cabeçalho do report                
                this._dates.ItemKeyId = this._item.ToString();
                // Together with ItemKeyId just above, which takes the parameter object's ToString
                // rather than its Value, the header is filled only after every row has converted,
                // including when the table has no rows.
                this._dates.InitialDate = this._initialDate.Value;
                this._dates.FinalDate = this._finalDate.Value;
            }
            catch (Exception e)
            {
                // The exception is written out and rethrown unchanged. Refresh then stops before
                // replacing _values or raising ReportRefreshed.
                Console.WriteLine(e);
                throw;
            }

            return aux;
        }
        #endregion
    }
}
