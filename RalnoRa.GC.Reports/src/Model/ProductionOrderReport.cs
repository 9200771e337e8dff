/*
 * Builds a listing of production orders, filtered by production type, production state and a
 * creation date range. The constructor creates four filter parameters in two groups. GetQuery
 * turns the current filter values into a SQL statement and a where clause. Refresh runs that query
 * through the report data provider and maps each returned row into a ProductionOrdersData record,
 * using global in-memory collections to fill in item stock and warehouse names. The list is kept
 * in _values, exposed through Values, and can be replaced with SetValues.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using RalnoRa.Utils;
using RalnoRa.Framework;
using RalnoRa.Entities;
using RalnoRa.Utils.Localization;
using RalnoRa.GC.Reports.Data;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(39770)] //Listado Ordenes Producción
    [ReportDataType(typeof(ProductionOrdersData))]
	public class ProductionOrderReport : ReportBase
	{		
		/// <summary>
		/// The four parameters are kept as fields so that GetQuery can read their current values
		/// after the user changes them.
		/// </summary>
		private ReportParameterList<int> _compositeTypeParam;
		private ReportParameterList<int> _productionOrderStateParam;
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        /// <summary>
        /// The column set is derived from the ProductionOrdersData type once for each report
        /// instance.
        /// </summary>
        private ObservableCollection<Column> _columns = Extensions.GetColumns(typeof(ProductionOrdersData));
		/// <summary>
		/// Starts empty, so Values returns an empty list rather than null before the first
		/// successful Refresh.
		/// </summary>
		private List<ProductionOrdersData> _values = new List<ProductionOrdersData>();
        		
		/// <summary>
		/// Constructor to create the parameters.
		/// </summary>
		public ProductionOrderReport()
		{
			// The parameter fields must exist before GetQuery runs, because GetQuery reads them
			// without null checks.
			CreateParameters();
		}

        /// <summary>
        /// Method for initialize the parameters for the report.
        /// </summary>
		private void CreateParameters()
		{
			// The value -1 means no type filter: GetQuery leaves the CompositeType condition out
			// of the where clause when it sees -1.
			_compositeTypeParam = new ReportParameterList<int>
			{
				Name = "CompositeType",
				Description = Language.Translate(39766),//Tipo Producción
				Caption = Language.Translate(39767),//Tipo Producción:
				CaptionWidth = 100,
				Value = -1,
				Dynamic = false,
				ValueList = new List<KeyValuePair<int, string>>
				{
					new KeyValuePair<int, string>(-1, Language.Translate(39655)),//Todos                          
					new KeyValuePair<int, string>(1, Language.Translate(39751)),//Composición
					new KeyValuePair<int, string>(2, Language.Translate(39752))//Descomposición
				},
				ValueWidth = 180,
                ViewType = ReportParameter.ParameterViewType.ComboBox,
				ParamHolder = "@p_type",
				ShowOnWidget = true
			};

			// As with the type filter, -1 drops the ProductionState condition, while 0, 1 and 2
			// filter on that exact stored state.
			_productionOrderStateParam = new ReportParameterList<int>
			{
				Name = "ProductionOrderState",
				Description = Language.Translate(39768),//Estado Producción
				Caption = Language.Translate(39769),//Estado Producción:
				CaptionWidth = 110,
				Value = -1,
				Dynamic = false,
				ValueList = new List<KeyValuePair<int, string>>
				{
					new KeyValuePair<int, string>(-1, Language.Translate(39655)),//Todos                          
					new KeyValuePair<int, string>(0, Language.Translate(39762)),//No Producido
					new KeyValuePair<int, string>(1, Language.Translate(39763)),//Incompleto
					new KeyValuePair<int, string>(2, Language.Translate(39764))//Completado
				},
				ValueWidth = 180,
                ViewType = ReportParameter.ParameterViewType.ComboBox,
				ParamHolder = "@p_state",
				ShowOnWidget = true
			};

            // Defaulting to DateTime.MinValue means the initial range starts with the earliest
            // possible date, so no older order is excluded.
            _initialDate = new ReportParameter<Date>
            {
                Name = "InitialDate",
                Description = Language.Translate(32989), //"Fecha inicio"
                Caption = Language.Translate(32970),//"Del:",
                Value = (Date)DateTime.MinValue.Date,
                ParamHolder = "@p_initialDate",
                Dynamic = false,
                ShowOnWidget = true
            };

            // Today's date is taken when the report object is constructed, not when it is
            // refreshed, so an instance kept past midnight still ends its default range on its
            // creation day.
            _finalDate = new ReportParameter<Date>
            {
                Name = "FinalDate",
                Description = Language.Translate(32990),//"Fecha final",
                Caption = Language.Translate(32971),//"Al:",
                Value = (Date)DateTime.Now.Date,
                ParamHolder = "@p_finalDate",
                Dynamic = false,
                ShowOnWidget = true
            };

			// The type and state filters form the first group and the two dates the second;
			// Refresh passes ParameterGroups to ExecuteQuery together with the query.
			ParameterGroups.Add(new ReportParameterGroup(Language.Translate(35348)) { Parameters = new List<ReportParameter> { _compositeTypeParam, _productionOrderStateParam } });
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972)) { Parameters = new List<ReportParameter> { _initialDate, _finalDate } });
		}

		public override string Name
		{
			get { return Language.Translate(39770); }//Listado Ordenes Producción
		}
		
		public override IList Values	
		{
			get { return _values; }
		}
		
		public override Type ValuesType 
		{
			get { return typeof(ProductionOrdersData); }
        }

		public override ObservableCollection<Column> Columns
		{
			get  { return _columns; }
		}

        public override string ReportGuid
        {
            // The same fixed identifier is returned for every instance of this report.
            get { return "BBCE57DF-14BA-4055-B434-53DB6ECE61D2"; }
        }

        public override void Refresh()
        {
            try
            {                
                // Runs the query built by GetQuery against the current parameter groups.
                DataTable dataTable = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery(), this.ParameterGroups);

                if (dataTable != null)
                {
                    // When the provider returns null, the previous _values stay in place. The cast
                    // relies on GetValuesFromDataTable returning a List<ProductionOrdersData>.
                    this._values = (List<ProductionOrdersData>)this.GetValuesFromDataTable(dataTable);
                }											

                // The event is raised even when the data table was null. It is not raised if an
                // exception occurred earlier in the try block.
                if (this.ReportRefreshed != null)
                    this.ReportRefreshed(this, new EventArgs());
                
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so callers of Refresh never see the exception
                // and the old values remain.
                Log.Write(ex);
            }
        }

        public override ReportQuery GetQuery()
        {                       
            // Each optional fragment ends in "and", so the date condition always completes the
            // clause. For example, type 2 with state -1 gives " Where CompositeType = @p_type and
            // Date(CreationDate) BETWEEN @p_initialDate and @p_finalDate ".
            string compositeType = _compositeTypeParam.Value == -1 ? string.Empty : "CompositeType = @p_type and ";
            string productionState = _productionOrderStateParam.Value == -1 ? string.Empty : "ProductionState = @p_state and ";            

            // Sql carries the WHERE_CLAUSE marker ahead of the ordering, and the built condition
            // travels separately in WhereClause. Comparing Date(CreationDate) makes both ends
            // whole days, so an order created at 15:30 on the final date is included.
            return new ReportQuery()
            {
                Sql = @"Select * from ProductionOrder " + ReportQuery.WHERE_CLAUSE + " Order by CreationDate;",            
                DataTableName = "ProductionOrder",
                WhereClause = string.Format(" Where " + compositeType + productionState + 
                                " Date(CreationDate) BETWEEN {0} and {1} ",                                 
                                    _initialDate.ParamHolder, _finalDate.ParamHolder)
            };
        }

        /// <summary>
        /// Method to get the values menaged from a DataTable.        
        /// </summary>
        /// <param name="dataTable">Tempral DataTable which will be contains the information returned by the query of the report.</param>
        /// <returns>List of ProductionOrderData with the values getted from the DataTable.</returns>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            // An empty table yields an empty list.
            List<ProductionOrdersData> values = new List<ProductionOrdersData>();

            try
            {
                // If any row fails to map, the loop stops, the error is logged, and the rows
                // mapped so far are returned as a partial list.
                foreach (DataRow dr in dataTable.Rows)
                {
                    ProductionOrdersData order = GetProductioOrderdata(dr);

                    values.Add(order);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }

            return values;
        }
        
        /// <summary>
        ///  Method to get all the information required to fill the ProductionOrder column.
        /// </summary>
        /// <param name="dr">Row from the ReportsQuery.</param>
        /// <returns>ProductionOrder with all the information.</returns>
        private ProductionOrdersData GetProductioOrderdata(DataRow dr)
        {
            try
            {
                // Each column is assigned only when it is not DBNull; a null column leaves the
                // property at its default value.
                ProductionOrdersData order = new ProductionOrdersData();
                
                // REF: Get data of the Order.
                if (!dr.IsNull("Number"))
                    order.Number = Convert.ToInt32(dr["Number"].ToString());

                if (!dr.IsNull("SerieId"))
                    order.SerieId = Convert.ToInt32(dr["SerieId"].ToString());
                
                // OTHER VALUES: #Reference of the product and Product Stock.
                if (!dr.IsNull("ItemKeyId"))
                {                    
                    order.ItemKeyId = dr["ItemKeyId"].ToString();
                    // Stock comes from the global item dictionary; if the key is absent, ItemStock
                    // keeps its default value.
                    if (GlobalVars.GlobalDictionaryItems.ContainsKey(order.ItemKeyId))
                    {                        
                        ItemBE item = GlobalVars.GlobalDictionaryItems[order.ItemKeyId];
                        order.ItemStock = item.CurrentStock;
                    }
                }

                if (!dr.IsNull("Observations"))
                {                                       
                    order.Observations = dr["Observations"].ToString();
                    // Line breaks are flattened so the text fits on one line, for example "a\nb"
                    // becomes "a;b".
                    if(order.Observations.Contains("\n"))
                        order.Observations = order.Observations.Replace("\n", ";");
                }

                if (!dr.IsNull("CreationDate"))
                    order.CreationDate = Convert.ToDateTime(dr["CreationDate"].ToString());

                if (!dr.IsNull("CompositeType"))
                    order.CompositeType = (CompositeType)Convert.ToInt32(dr["CompositeType"].ToString());

                if (!dr.IsNull("ProductionState"))
                    order.ProductionState = (ProductionState)Convert.ToInt32(dr["ProductionState"].ToString());
                
                // REF: Getting data about the Warehouses
                if (!dr.IsNull("MaterialsWarehouseId"))
                {
                    order.MaterialsWarehouseId = Convert.ToInt32(dr["MaterialsWarehouseId"].ToString());
                    // The warehouse description is looked up by id in the global list, and an id
                    // with no match gives an empty string. The same pattern is repeated for the
                    // production and final warehouses.
                    var warehouse = GlobalVars.GlobalListWarehouses.FirstOrDefault(x => x.Id == order.MaterialsWarehouseId);
                    order.MaterialsWarehouse = warehouse != null ? warehouse.Description : string.Empty;
                }

                if (!dr.IsNull("ProductionWarehouseId"))
                {
                    order.ProductionWarehouseId = Convert.ToInt32(dr["ProductionWarehouseId"].ToString());
                    var warehouse = GlobalVars.GlobalListWarehouses.FirstOrDefault(x => x.Id == order.ProductionWarehouseId);
                    order.ProductionWarehouse = warehouse != null ? warehouse.Description : string.Empty;
                }

                if (!dr.IsNull("FinalWarehouseId"))
                {
                    order.FinalWarehouseId = Convert.ToInt32(dr["FinalWarehouseId"].ToString());
                    var warehouse = GlobalVars.GlobalListWarehouses.FirstOrDefault(x => x.Id == order.FinalWarehouseId);
                    order.FinalWarehouse = warehouse != null ? warehouse.Description : string.Empty;
                }
                
                // Unlike the other numeric columns, this one is converted directly rather than
                // through its string form.
                if (!dr.IsNull("ProductionQuantity"))
                    order.ProductionQuantity = Convert.ToInt32(dr["ProductionQuantity"]);

                if (!dr.IsNull("UserId"))
                    order.UserId = Convert.ToInt32(dr["UserId"].ToString());

                if (!dr.IsNull("AttributeCode"))
                    order.AttributeCode = dr["AttributeCode"].ToString();

                if (!dr.IsNull("FinalDate"))                
                    order.FinalDate = Convert.ToDateTime(dr["FinalDate"].ToString());

                if (!dr.IsNull("ProductionDate"))
                    order.ProductionDate = Convert.ToDateTime(dr["ProductionDate"].ToString());

                return order;
            }
            catch (Exception ex)
            {                
                // Rethrows to GetValuesFromDataTable, whose catch logs the error and stops
                // processing the remaining rows.
                throw ex;
            }
        }

        /// <summary>
        /// Method to set the IList of the current report;
        /// </summary>
        /// <param name="values">IList with the data.</param>
        public override void SetValues(IList values)
        {
            // The cast throws if the caller passes any IList other than a
            // List<ProductionOrdersData>.
            this._values = (List<ProductionOrdersData>)values;
        }
    }    
}
