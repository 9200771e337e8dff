/*
 * Builds a filterable report of production order detail lines, each joined to its production order
 * and to the summed stock of the detail's item. The constructor registers the report parameters,
 * and their ParamHolder names are the placeholders GetQuery writes into its SQL. Refresh runs
 * GetQuery through ReportDataProvider, then maps each row through GetValuesFromDataTable,
 * GetProductioOrderDetaildata and GetProductioOrder into _values before raising ReportRefreshed.
 * The _values list is shared by Values, SetValues and the menu button's handler, which passes it
 * to a wizard. ProductionOrderFilter must be set before Refresh to narrow the query to one order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using RalnoRa.Framework;
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.GC.Reports.Utils;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// Report whose displayed name and class translation both come from text id 39785. Base members
    /// it overrides are filled from the fields below.
    /// </summary>
    [ClassTranslation(39785)]
    public class ProductionOrderDetailReport : ReportBase
    {
        #region Fields

        /// <summary>
        /// Column set derived from the ProductionOrderDetailData type, so it matches the rows that
        /// Values returns.
        /// </summary>
        ObservableCollection<Column> _columns = RalnoRa.Utils.Extensions.GetColumns(typeof(ProductionOrderDetailData));
        /// <summary>
        /// Current rows. Refresh and SetValues replace the whole list rather than editing it, so
        /// anyone holding the old list keeps the old rows.
        /// </summary>
        List<ProductionOrderDetailData> _values = new List<ProductionOrderDetailData>();
        ReportParameter<bool> _showWastedItems;
        ReportParameterLookup<string, ItemBE> _itemParam;
        ReportParameter<Date> _initialDate;
        ReportParameter<Date> _finalDate;
        /// <summary>
        /// Both list parameters use -1 as "no filter": GetQuery adds no SQL condition for them when
        /// the value is -1.
        /// </summary>
        ReportParameterList<int> _compositeTypeParam;
        ReportParameterList<int> _productionOrderStateParam;
        /// <summary>
        /// Guid.Empty means no order filter. Any other value limits the query to the order with
        /// that Guid.
        /// </summary>
        Guid _productionOrderFilter = Guid.Empty;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Parameters must exist before GetQuery or Refresh read their values, so they are built
        /// here.
        /// </summary>
        public ProductionOrderDetailReport()
        {
            this.SetupParameters();
        }

        #endregion Constructor

        #region Properties Get/Set

        /// <summary>
        /// Returning true makes GetMenuOptions reachable, which adds the wizard button.
        /// </summary>
        public override bool HasMenuOptions
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// One group with one button. Its click is routed to
        /// ProductionOrdersDetails_To_NEF_WizardManager_Request through the CommandParameter
        /// "NE_Wizard_bt".
        /// </summary>
        public override MenuGroup GetMenuOptions(string viewId)
        {
            MenuGroup mg = new MenuGroup("NE_Wizard", Language.Translate(43241));

            mg.AppendMenuButton(viewId, "NE_Wizard_bt", Language.Translate(43242), new CommandParameter("NE_Wizard_bt"), "16x16/productionorder_NEF_wizard.png", "32x32/productionorder_NEF_wizard.png", ProductionOrdersDetails_To_NEF_WizardManager_Request);
            return mg;
        }

        /// <summary>
        /// Sends the report rows to the wizard registered as
        /// "ProductionOrdersDetails_To_NEF_WizardManager". It stops with a message when there are
        /// no rows, and does nothing when the service lookup returns null.
        /// </summary>
        void ProductionOrdersDetails_To_NEF_WizardManager_Request(CommandParameter obj)
        {
            // Raised first so a listener can push the rows currently shown (for example through
            // SetValues) before the emptiness check reads _values.
            VisibleDataRequest(this, new EventArgs());
            // Checks null as well as empty, because SetValues may store whatever list it is given.
            if (_values == null || _values.Count == 0)
            {
                MessageDispatcher.Show(Language.Translate(43244), Language.Translate(43242));
                return;
            }

            WizardFactory wizardManager = RalnoRa.Framework.Services.WizardFactoryService.GetService("ProductionOrdersDetails_To_NEF_WizardManager");
            if (wizardManager != null)
            {
                List<object> result;
                // The wizard receives the live _values list, not a copy. Its out result is not
                // used here.
                wizardManager.ShowManager(out result, (object)_values);
            }
        }

        /// <summary>
        /// Creates the parameters in four groups: item, date range, type and state, and wasted
        /// items. Each ParamHolder here must match the placeholder text in GetQuery.
        /// </summary>
        private void SetupParameters()
        {
            // An empty Value leaves the item filter out of the WHERE clause. The KeyId of the
            // chosen ItemBE fills @p_item.
            this._itemParam = new ReportParameterLookup<string, ItemBE>()
            {
                Name = "Item",
                Caption = Language.Translate(39606),
                Value = "",
                ParamHolder = "@p_item",
                ParamField = "KeyId",
                Dynamic = false
            };

            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(39607))
            {
                Parameters = new List<ReportParameter>() { _itemParam }
            });

            // DateTime.MinValue as the default start means the range has no practical lower bound
            // until the user changes it.
            this._initialDate = new ReportParameter<Date>()
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                Value = (Date)DateTime.MinValue.Date,
                ParamHolder = "@p_initialDate",
                Dynamic = false
            };
            // Defaults to the date when the report object was built, not when Refresh runs. A
            // report kept open past midnight still ends at the earlier day.
            this._finalDate = new ReportParameter<Date>()
            {
                Name = "FinalDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                Value = (Date)DateTime.Now.Date,
                ParamHolder = "@p_finalDate",
                Dynamic = false
            };
            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>() { _initialDate, _finalDate }
            });

            // The values 1 and 2 are compared against po.CompositeType. -1 selects all types.
            _compositeTypeParam = new ReportParameterList<int>()
            {
                Name = "CompositeType",
                Description = Language.Translate(39766),
                Caption = Language.Translate(39767),
                CaptionWidth = 100,
                Value = -1,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>()
                {
                    new KeyValuePair<int, string>(-1, Language.Translate(39655)),
                    new KeyValuePair<int, string>(1, Language.Translate(39751)),
                    new KeyValuePair<int, string>(2, Language.Translate(39752))
                },
                ValueWidth = 180,
                ViewType = ReportParameter.ParameterViewType.ComboBox,
                ParamHolder = "@p_type",
                ShowOnWidget = true
            };

            // Defaults to state 0, so only orders in that state appear unless the user picks
            // another one or -1 (all).
            _productionOrderStateParam = new ReportParameterList<int>()
            {
                Name = "ProductionOrderState",
                Description = Language.Translate(39768),
                Caption = Language.Translate(39769),
                CaptionWidth = 110,
                Value = 0,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>()
                {
                    new KeyValuePair<int, string>(-1, Language.Translate(39655)),
                    new KeyValuePair<int, string>(0, Language.Translate(39762)),
                    new KeyValuePair<int, string>(1, Language.Translate(39763)),
                    new KeyValuePair<int, string>(2, Language.Translate(39764))
                },
                ValueWidth = 180,
                ViewType = ReportParameter.ParameterViewType.ComboBox,
                ParamHolder = "@p_state",
                ShowOnWidget = true
            };

            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(39776))
            {
                Parameters = new List<ReportParameter>() { _compositeTypeParam, _productionOrderStateParam }
            });

            // true keeps wasted-product lines. false makes GetQuery drop rows where
            // pod.IsWastedProduct is 1.
            this._showWastedItems = new ReportParameter<bool>()
            {
                Name = "ShowWastedItems",
                Description = Language.Translate(39783),
                Caption = Language.Translate(39784),
                Value = true,
                ParamHolder = "@p_showWastedItems",
                Dynamic = false,
                CaptionWidth = 200
            };

            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(35348))
            {
                Parameters = new List<ReportParameter>() { this._showWastedItems }
            });

        }

        public override string Name
        {
            get { return Language.Translate(39785); }
        }


        /// <summary>
        /// Exposes the live list, so callers see whatever the last Refresh or SetValues stored.
        /// </summary>
        public override IList Values
        {
            get { return _values; }
        }


        public override Type ValuesType
        {
            get { return typeof(ProductionOrderDetailData); }
        }


        public override ObservableCollection<Column> Columns
        {
            get { return _columns; }
        }


        /// <summary>
        /// Read by GetQuery on every call. Change it before Refresh for it to take effect.
        /// </summary>
        public Guid ProductionOrderFilter
        {
            get { return _productionOrderFilter; }
            set { _productionOrderFilter = value; }
        }

        #endregion Properties Get/Set

        #region Methods

        /// <summary>
        /// Runs the query and replaces _values, then notifies listeners. Any exception is logged
        /// and swallowed, so a failed query leaves the previous rows and raises no ReportRefreshed.
        /// </summary>
        public override void Refresh()
        {
            try
            {
                // ParameterGroups is passed with the query so the provider can bind each
                // ParamHolder to its parameter's value.
                DataTable dataTable = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery(), this.ParameterGroups);

                // A null table keeps the previous _values, but the refresh event still fires.
                if (dataTable != null)
                {
                    // The cast holds because GetValuesFromDataTable always builds a
                    // List<ProductionOrderDetailData>.
                    _values = (List<ProductionOrderDetailData>)this.GetValuesFromDataTable(dataTable);
                }

                if (ReportRefreshed != null)
                {
                    ReportRefreshed(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }


        public override ReportQuery GetQuery()
        {
            string type = _compositeTypeParam.Value == -1 ? string.Empty : " and CompositeType = @p_type ";
            string state = _productionOrderStateParam.Value == -1 ? string.Empty : " and ProductionState = @p_state ";
            string showWastedItems = _showWastedItems.Value ? string.Empty : " and pod.IsWastedProduct <> 1";
            // Filters on the production order's item (po.ItemKeyId), not on the detail line's
            // item.
            string itemFilter = _itemParam.Value != string.Empty ? " and po.ItemKeyId = " + _itemParam.ParamHolder + " " : string.Empty;
            // The order Guid is written into the SQL text as a quoted literal, not bound through a
            // parameter.
            string productionOrderFilter = ProductionOrderFilter == Guid.Empty ? " " : " and po.Guid = '" + ProductionOrderFilter.ToString() + "' ";

            // The Sql text holds ReportQuery.WHERE_CLAUSE just before "group by", and the filter
            // text is kept apart in WhereClause. Grouping by pod.Guid gives one row per detail
            // line. The stock sums add every ItemStock row with the same item and attribute code,
            // and a null detail attribute is matched as ''. Because of the left joins, a detail
            // line with no stock rows still appears, with null sums. po.ItemKeyId is aliased
            // ProductionItem because pod.ItemKeyId already takes the ItemKeyId name.
            ReportQuery query = new ReportQuery()
            {
                Sql = @"
                        Select 
                            pod.*,
                            po.ItemKeyId as ProductionItem,
                            sum(stock.AvailableQuantity) as ActualStock,
                            sum(stock.MinimumQuantity) as MinimumStock,
                            sum(stock.RestockQuantity) as RestockStock,
                            po.Guid,
                            po.SerieId,
                            po.Number,  
                            pod.ItemKeyId, 
                            po.Observations, 
                            po.CreationDate, 
                            po.CompositeType, 
                            po.ProductionState, 
                            po.MaterialsWarehouseId, 
                            po.ProductionWarehouseId, 
                            po.FinalWarehouseId, 
                            po.ProductionQuantity, 
                            po.UserId, 
                            po.AttributeCode, 
                            po.FinalDate, 
                            po.ProductionDate, 
                            po.IsDeleted, 
                            po.ProductionDeviation

                        from 
                            ProductionOrderDetail as pod 
                        left join
                            productionorder as po on po.Guid = pod.ProductionOrderGuid
                        left join
                            ItemStock as stock on stock.ItemKeyId = pod.ItemKeyId AND stock.AttributeCode = if(pod.AttributeCode is null, '', pod.AttributeCode)

                        " + ReportQuery.WHERE_CLAUSE + @" group by pod.Guid order by po.SerieId, po.Number ;",

                DataTableName = "ProductionOrderDetail",

                WhereClause = @"
                                where true " + itemFilter + productionOrderFilter + string.Format("and  Date(po.CreationDate) BETWEEN {0} and {1}",
                    _initialDate.ParamHolder, _finalDate.ParamHolder
                    ) + type + state + showWastedItems
            };

            return query;
        }


        /// <summary>
        /// Builds one object per row, in row order. If one row throws, the loop stops, the error is
        /// logged and the rows mapped so far are returned.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            List<ProductionOrderDetailData> result = new List<ProductionOrderDetailData>();
            try
            {
                foreach (DataRow dr in dataTable.Rows)
                {
                    ProductionOrderDetailData pod = GetProductioOrderDetaildata(dr);

                    result.Add(pod);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }

            return result;
        }

        /// <summary>
        /// Maps one row. The ProductionOrder is built first because its state feeds
        /// ProductionOrderState and the stock difference below. Errors are rethrown to
        /// GetValuesFromDataTable. A null column leaves that property at its default.
        /// </summary>
        ProductionOrderDetailData GetProductioOrderDetaildata(DataRow dr)
        {
            try
            {
                ProductionOrderDetailData productionOrderDetailData = new ProductionOrderDetailData();

                if (!dr.IsNull("Guid"))
                {
                    productionOrderDetailData.Guid = Guid.Parse(dr["Guid"].ToString());
                }

                if (!dr.IsNull("ProductionOrderGuid"))
                {
                    productionOrderDetailData.ProductionOrderGuid = Guid.Parse(dr["ProductionOrderGuid"].ToString());
                }

                productionOrderDetailData.ProductionOrder = GetProductioOrder(dr);
                // State and type are copied from the order, so they take the enum defaults when
                // those columns are null.
                productionOrderDetailData.ProductionOrderState = productionOrderDetailData.ProductionOrder.ProductionState;
                productionOrderDetailData.ProductionOrderType = productionOrderDetailData.ProductionOrder.CompositeType;
                // Warehouse ids are resolved to descriptions from the global warehouse list. An id
                // with no match, or a default id, gives an empty string.
                WarehouseBE warehouse = RalnoRa.Utils.GlobalVars.GlobalListWarehouses.FirstOrDefault(x => x.Id == productionOrderDetailData.ProductionOrder.FinalWarehouseId);
                productionOrderDetailData.FinalWarehouse = warehouse != null && warehouse != null ? warehouse.Description : string.Empty;

                warehouse = RalnoRa.Utils.GlobalVars.GlobalListWarehouses.FirstOrDefault(x => x.Id == productionOrderDetailData.ProductionOrder.ProductionWarehouseId);
                productionOrderDetailData.ProductionWarehouse = warehouse != null && warehouse != null ? warehouse.Description : string.Empty;

                warehouse = RalnoRa.Utils.GlobalVars.GlobalListWarehouses.FirstOrDefault(x => x.Id == productionOrderDetailData.ProductionOrder.MaterialsWarehouseId);
                productionOrderDetailData.MaterialsWarehouse = warehouse != null && warehouse != null ? warehouse.Description : string.Empty;

                if (!dr.IsNull("ItemKeyId"))
                {
                    productionOrderDetailData.ItemKeyId = dr["ItemKeyId"].ToString();
                }

                if (!dr.IsNull("Quantity"))
                {
                    productionOrderDetailData.Quantity = Convert.ToDecimal(dr["Quantity"].ToString());
                }

                if (!dr.IsNull("DetailState"))
                {
                    productionOrderDetailData.DetailState = (DetailStateType)Convert.ToInt32(dr["DetailState"].ToString());
                }

                if (!dr.IsNull("StockFlow"))
                {
                    productionOrderDetailData.StockFlow = (StockFlow)Convert.ToInt32(dr["StockFlow"].ToString());
                }

                if (!dr.IsNull("StockBehaviour"))
                {
                    productionOrderDetailData.StockBehaviour = (StockBehaviour)Convert.ToInt32(dr["StockBehaviour"].ToString());
                }

                if (!dr.IsNull("IsWastedProduct"))
                {
                    productionOrderDetailData.IsWastedProduct = Convert.ToBoolean(dr["IsWastedProduct"].ToString());
                }

                if (!dr.IsNull("AttributeCode"))
                {
                    productionOrderDetailData.AttributeCode = dr["AttributeCode"].ToString();
                }

                if (!dr.IsNull("ItemUnitPrice"))
                {
                    productionOrderDetailData.ItemUnitPrice = Convert.ToDecimal(dr["ItemUnitPrice"].ToString());
                }

                // DiferencialStock depends on StockFlow and ProductionOrderState, so this block
                // must stay after both are set. It is set only when the ActualStock sum is not
                // null.
                if (!dr.IsNull("ActualStock"))
                {
                    productionOrderDetailData.ActualStock = Convert.ToDecimal(dr["ActualStock"].ToString());
                    // In production and closed states the line's total quantity is removed for
                    // inputs and added back for outputs. Example: ActualStock 50 and
                    // TotalDetailQuantity 8 give 42 for Input and 58 for Output. For any other
                    // StockFlow value in these states, DiferencialStock is left unset.
                    if (productionOrderDetailData.ProductionOrderState == ProductionState.InProduction)
                    {
                        if (productionOrderDetailData.StockFlow == StockFlow.Input)
                        {
                            productionOrderDetailData.DiferencialStock = productionOrderDetailData.ActualStock - productionOrderDetailData.TotalDetailQuantity;
                        }
                        else if (productionOrderDetailData.StockFlow == StockFlow.Output)
                        {
                            productionOrderDetailData.DiferencialStock = productionOrderDetailData.ActualStock + productionOrderDetailData.TotalDetailQuantity;
                        }
                    }
                    else if (productionOrderDetailData.ProductionOrderState == ProductionState.Closed)
                    {
                        if (productionOrderDetailData.StockFlow == StockFlow.Input)
                        {
                            productionOrderDetailData.DiferencialStock = productionOrderDetailData.ActualStock - productionOrderDetailData.TotalDetailQuantity;
                        }
                        else if (productionOrderDetailData.StockFlow == StockFlow.Output)
                        {
                            productionOrderDetailData.DiferencialStock = productionOrderDetailData.ActualStock + productionOrderDetailData.TotalDetailQuantity;
                        }
                    }
                    else
                    {
                        // In any other order state the stock is reported unchanged.
                        productionOrderDetailData.DiferencialStock = productionOrderDetailData.ActualStock;
                    }
                }

                if (!dr.IsNull("MinimumStock"))
                {
                    productionOrderDetailData.MinimumStock = Convert.ToDecimal(dr["MinimumStock"].ToString());
                }

                if (!dr.IsNull("RestockStock"))
                {
                    productionOrderDetailData.RestockStock = Convert.ToDecimal(dr["RestockStock"].ToString());
                }

                return productionOrderDetailData;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Builds the order part of a joined row. Its Guid comes from the detail's
        /// ProductionOrderGuid column, and its item comes from the ProductionItem alias. Errors
        /// propagate to GetProductioOrderDetaildata.
        /// </summary>
        ProductionOrder GetProductioOrder(DataRow dr)
        {
            try
            {
                ProductionOrder productionOrder = new ProductionOrder();

                if (!dr.IsNull("ProductionOrderGuid"))
                {
                    productionOrder.Guid = Guid.Parse(dr["ProductionOrderGuid"].ToString());
                }

                if (!dr.IsNull("Number"))
                {
                    productionOrder.Number = Convert.ToInt32(dr["Number"].ToString());
                }

                if (!dr.IsNull("SerieId"))
                {
                    productionOrder.SerieId = Convert.ToInt32(dr["SerieId"].ToString());
                }

                if (!dr.IsNull("ProductionItem"))
                {
                    productionOrder.ItemKeyId = dr["ProductionItem"].ToString();
                }

                if (!dr.IsNull("Observations"))
                {
                    productionOrder.Observations = dr["Observations"].ToString();
                }

                if (!dr.IsNull("CreationDate"))
                {
                    productionOrder.CreationDate = Convert.ToDateTime(dr["CreationDate"].ToString());
                }

                if (!dr.IsNull("CompositeType"))
                {
                    productionOrder.CompositeType = (CompositeType)Convert.ToInt32(dr["CompositeType"].ToString());
                }

                if (!dr.IsNull("ProductionState"))
                {
                    productionOrder.ProductionState = (ProductionState)Convert.ToInt32(dr["ProductionState"].ToString());
                }

                if (!dr.IsNull("MaterialsWarehouseId"))
                {
                    productionOrder.MaterialsWarehouseId = Convert.ToInt32(dr["MaterialsWarehouseId"].ToString());
                }

                if (!dr.IsNull("ProductionWarehouseId"))
                {
                    productionOrder.ProductionWarehouseId = Convert.ToInt32(dr["ProductionWarehouseId"].ToString());
                }

                if (!dr.IsNull("FinalWarehouseId"))
                {
                    productionOrder.FinalWarehouseId = Convert.ToInt32(dr["FinalWarehouseId"].ToString());
                }

                if (!dr.IsNull("ProductionQuantity"))
                {
                    productionOrder.ProductionQuantity = Convert.ToDecimal(dr["ProductionQuantity"].ToString());
                }

                if (!dr.IsNull("ProductionDeviation"))
                {
                    productionOrder.ProductionDeviation = Convert.ToDecimal(dr["ProductionDeviation"].ToString());
                }

                if (!dr.IsNull("UserId"))
                {
                    productionOrder.UserId = Convert.ToInt32(dr["UserId"].ToString());
                }

                if (!dr.IsNull("AttributeCode"))
                {
                    // The row's AttributeCode fills the order's AttributeKey.
                    productionOrder.AttributeKey = dr["AttributeCode"].ToString();
                }

                if (!dr.IsNull("FinalDate"))
                {
                    productionOrder.FinalDate = Convert.ToDateTime(dr["FinalDate"].ToString());
                }

                if (!dr.IsNull("ProductionDate"))
                {
                    productionOrder.ProductionDate = Convert.ToDateTime(dr["ProductionDate"].ToString());
                }

                if (!dr.IsNull("IsDeleted"))
                {
                    productionOrder.IsDeleted = Convert.ToBoolean(dr["IsDeleted"].ToString());
                }

                return productionOrder;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Replaces the rows with the caller's list. Anything other than a
        /// List&lt;ProductionOrderDetailData&gt; throws InvalidCastException, and null is stored as
        /// is.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<ProductionOrderDetailData>)values;
        }


        #endregion Methods
    }
}
