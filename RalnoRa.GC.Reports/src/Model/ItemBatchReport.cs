/*
 * Lists item batches entered in a date range as grid rows. The constructor builds two parameter
 * groups: a date range, plus item, batch and batch-type filters. GetQuery turns the current
 * parameter values into a WHERE clause over the ItemBatch table, adding a condition only for
 * filters that are set. Refresh runs that query through the report data provider and maps each row
 * both to a display row and to a filled ItemBatch entity; GetValuesFromDataTable does that
 * mapping. The resulting list backs Values, and ReportRefreshed is raised after each refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(39628)]
    public class ItemBatchReportData
    {
        public ItemBatchReportData()
        {
        }

        [DisplayNameLocalized(39597)]
        public string BatchKeyId { get; set; }

        [DisplayNameLocalized(39596)]
        [EntityType(typeof(ItemBE), "ItemKeyId")]
        [EntityLinkCellTemplate(typeof(ItemBE))]
        public string ItemKeyId { get; set; }

        [DisplayNameLocalized(39598)]
        public string AttributeHolder { get; set; }

        [DisplayNameLocalized(39599)]
        public string BatchType { get; set; }

        [DisplayNameLocalized(39600)]
        [ColumnWidth(120)]
        [DateCellTemplate(false)]
        public DateTime? ExpirationDate { get; set; }

        [DisplayNameLocalized(39601)]
        [ColumnWidth(120)]
        [DateCellTemplate(true)]
        public DateTime? ProductionDate { get; set; }

        [DisplayNameLocalized(34310)]
        [ColumnWidth(120)]
        [DateCellTemplate(true)]
        public DateTime SystemEntryDate { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.Contextual)]
        [DisplayNameLocalized(46013)]
        public ItemBatch ItemBatch { get; set; }
    }

    [ReportDataType(typeof(ItemBatchReportData))]
    [ClassTranslation(39628)]
    [ParameterEntityType(typeof(ItemBE))]
    public class ItemBatchReport : ReportBase
    {
        private ObservableCollection<RalnoRa.Framework.Column> _columns;
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        private ReportParameterList<int> _batchTypes;
        private ReportParameterLookup<string, ItemBE> _item;
        private ReportParameterLookup<string, Entities.ItemBatch> _itemBatch;

        /// <summary>
        /// Replaced wholesale by Refresh and SetValues; never modified in place.
        /// </summary>
        List<ItemBatchReportData> _values = new List<ItemBatchReportData>();

        public ItemBatchReport()
        {
            // Grid columns are derived once from the attributes of ItemBatchReportData.
            this._columns = RalnoRa.Utils.Extensions.GetColumns(typeof(ItemBatchReportData));

            this._initialDate = new ReportParameter<Date>()
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                ParamHolder = "@p_initialDate",
                Value = Date.Today.AddMonths(-1),
                Dynamic = false
            };

            this._finalDate = new ReportParameter<Date>()
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                ParamHolder = "@p_finalDate",
                Value = Date.Today,
                Dynamic = false
            };

            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>(2)
                    {
                        this._initialDate,
                        this._finalDate
                    }
            });

            this._item = new ReportParameterLookup<string, ItemBE>()
            {
                Name = "Item",
                Caption = Language.Translate(33089),
                Value = "",
                ParamHolder = "@p_item",
                Dynamic = false,
            };

            this._itemBatch = new ReportParameterLookup<string, Entities.ItemBatch>()
            {
                Name = "ItemBatch",
                Caption = Language.Translate(39631),
                Value = "",
                ParamHolder = "@p_itemBatch",
                Dynamic = false,
                ShowDescription = false
            };

            this._batchTypes = new ReportParameterList<int>()
            {
                Name = "BatchTypes",
                Description = "",
                Caption = Language.Translate(39599),
                ParamHolder = "@p_batchType",
                Value = -1,
                Dynamic = false,
                ValueWidth = 120,
                ViewType = ReportParameter.ParameterViewType.ComboBox
            };
            this._batchTypes.ValueList.Add(new KeyValuePair<int, string>(-1, ""));
            // The combo list is a snapshot of the global batch types at construction; types added
            // later appear only in a new report instance.
            foreach (var batchType in GlobalVars.GlobalBatchTypes.Values)
            {
                this._batchTypes.ValueList.Add(new KeyValuePair<int, string>(batchType.Id, batchType.Description));
            }

            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33090))
            {
                Parameters = new List<ReportParameter>(3)
                    {
                           this._item ,
                           this._itemBatch ,
                           this._batchTypes
                    }
            });
        }

        public override string Name { get { return RalnoRa.Utils.Localization.Language.Translate(39628); } }

        public override Type ValuesType { get { return typeof(ItemBatchReportData); } }

        public override string ReportGuid { get { return "21F91E16-F390-4C8A-A0B7-C56164529568"; } }

        public override bool HasGenericReport { get { return false; } }

        public override string ColumnGenerator { get { return "columnGeneratorStyleWithWidth"; } }

        public override System.Collections.IList Values
        {
            get
            {
                return _values;
            }
        }

        public override System.Collections.ObjectModel.ObservableCollection<RalnoRa.Framework.Column> Columns
        {
            get
            {
                return _columns;
            }
        }

        /// <summary>
        /// The query result replaces the rows; if the provider returns null, the previous rows are
        /// kept. Listeners are notified either way.
        /// </summary>
        public override void Refresh()
        {
            DataTable data = null;
            if (this.HasParameters())
            {
                data = Data.ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), this.ParameterGroups);
            }
            else
            {
                data = Data.ReportDataProvider.GetInstance().ExecuteQuery(GetQuery());
            }

            if (data != null)
            {
                _values = (List<ItemBatchReportData>)this.GetValuesFromDataTable(data);
            }

            //Notify
            if (this.ReportRefreshed != null)
                this.ReportRefreshed(this, EventArgs.Empty);
        }

        public override ReportQuery GetQuery()
        {
            ReportQuery query = new ReportQuery()
            {
                Sql = "SELECT * FROM ItemBatch " + ReportQuery.WHERE_CLAUSE,
                WhereClause = "WHERE (DATE(" + this._initialDate.ParamHolder + ") <= DATE (SystemEntryDate) AND DATE(" + _finalDate.ParamHolder + ") >= DATE (SystemEntryDate)) ",
                DataTableName = "ItemBatchReportData"
            };

            if (!string.IsNullOrEmpty(_item.Value))
            {
                // Values are never concatenated into the SQL; only the parameter placeholder is
                // appended, and a condition is added just when its filter is set.
                query.WhereClause += " AND ItemKeyId = " + _item.ParamHolder;
            }

            if (!string.IsNullOrEmpty(_itemBatch.Value))
            {
                query.WhereClause += " AND KeyId = " + _itemBatch.ParamHolder;
            }

            // Batch type ids of zero or below, including the -1 "any" entry, add no condition.
            if(_batchTypes.Value > 0)
            {
                query.WhereClause += " AND BatchTypeId = " + _batchTypes.ParamHolder;
            }

            return query;
        }

        public override void SetValues(System.Collections.IList values)
        {
            // The cast requires a List<ItemBatchReportData>; any other IList type throws
            // InvalidCastException.
            _values = ((List<ItemBatchReportData>)values);
        }

        /// <summary>
        /// Maps rows to report rows and entities. One bad row stops the loop, and the exception
        /// is passed on to the caller.
        /// </summary>
        public override System.Collections.IList GetValuesFromDataTable(DataTable dataTable)
        {
            List<ItemBatchReportData> data = new List<ItemBatchReportData>();

            // One provider instance is reused to fill every batch entity in the loop.
            var itemBatchProvider = new RalnoRa.Data.Providers.ExtendableObjectDataProvider<ItemBatch>();

            try
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    var row = dataTable.Rows[i];

                    ItemBatch item = new ItemBatch();
                    var rData = new ItemBatchReportData();

                    Guid guidIsValid;

                    // A null Guid column sets Guid.Empty; a non-null but unparsable value leaves
                    // the entity's Guid as constructed.
                    if (!row.IsNull("Guid"))
                    {
                        if (Guid.TryParse(row["Guid"].ToString(), out guidIsValid))
                        {
                            item.Guid = guidIsValid;
                        }
                    }
                    else
                    {
                        item.Guid = Guid.Empty;
                    }

                    // DataRow column lookup is case-insensitive, so "KeyID" matches a KeyId
                    // column.
                    if (!row.IsNull("KeyID"))
                    {
                        item.KeyId = row["KeyID"].ToString();
                        rData.BatchKeyId = item.KeyId;
                    }

                    if (!row.IsNull("ItemKeyId"))
                    {
                        item.ItemKeyId = row["ItemKeyId"].ToString();
                        rData.ItemKeyId = item.ItemKeyId;
                    }

                    if (!row.IsNull("AttributeCode"))
                    {
                        item.AttributeCode = row["AttributeCode"].ToString();
                    }

                    if (!row.IsNull("BatchTypeId"))
                    {
                        // Converted through its string form, so a non-numeric value throws and,
                        // via the catch below, aborts the whole mapping.
                        item.BatchTypeId = Convert.ToInt32(row["BatchTypeId"].ToString());
                    }

                    if (!row.IsNull("ExpirationDate"))
                    {
                        item.ExpirationDate = Convert.ToDateTime(row["ExpirationDate"].ToString());

                        rData.ExpirationDate = item.ExpirationDate;
                    }

                    if (!row.IsNull("ProductionDate"))
                    {
                        item.ProductionDate = Convert.ToDateTime(row["ProductionDate"].ToString());

                        rData.ProductionDate = item.ProductionDate;
                    }

                    if (!row.IsNull("SystemEntryDate"))
                    {
                        item.SystemEntryDate = Convert.ToDateTime(row["SystemEntryDate"].ToString());

                        rData.SystemEntryDate = item.SystemEntryDate;
                    }

                    // A batch type id not found in the global dictionary leaves the row's
                    // BatchType text empty.
                    if (GlobalVars.GlobalBatchTypes.ContainsKey(item.BatchTypeId))
                    {
                        item.BatchType = GlobalVars.GlobalBatchTypes[item.BatchTypeId];
                        rData.BatchType = item.BatchType.Description;
                    }

                    // The code is split into attribute and value id pairs; each pair is shown only
                    // if both the attribute and its value exist globally, e.g. two known pairs
                    // give "Colour: Red; Size: M" and unknown pairs are silently dropped.
                    if (!row.IsNull("AttributeCode"))
                    {
                        string attributeCode = row.Field<string>("AttributeCode");
                        if (!string.IsNullOrEmpty(attributeCode))
                        {
                            //Obter atributo
                            var elements = Entities.ItemAttributeElement.FromKey(attributeCode);

                            List<string> attributeHolder = new List<string>();
                            foreach (var element in elements)
                            {
                                if (GlobalVars.GlobalDicItemAttribute.ContainsKey(element.ItemAttributeId))
                                {
                                    var att = GlobalVars.GlobalDicItemAttribute[element.ItemAttributeId];
                                    var value = att.Values.FirstOrDefault(x => x.Id == element.ItemAttributeValueId);
                                    if (value != null)
                                    {
                                        attributeHolder.Add(att.Name + ": " + value.Value);
                                    }
                                }
                            }

                            rData.AttributeHolder = string.Join("; ", attributeHolder);
                        }
                    }

                    // The entity is filled through the provider only after the row's own columns
                    // are copied, and is then attached to the display row.
                    itemBatchProvider.Fill(ref item);
                    rData.ItemBatch = item;

                    data.Add(rData);
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }

            return data;
        }
    }
}
