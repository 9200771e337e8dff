/*
 * Builds a report of batch stock per warehouse, one row per ItemBatchStock record joined to its
 * ItemBatch. The constructor sets up the columns and three parameter groups: general options, item
 * and batch filters, and warehouse. Refresh runs the SQL from GetQuery, turns each row into an
 * ItemBatchStockData through GetBatch inside GetValuesFromDataTable, stores the list in _values
 * and raises ReportRefreshed. Leaving the item lookup reloads the batch lookup's choices, and any
 * warehouse parameter change reruns Refresh at once. Batch custom fields are attached to the rows
 * only when the extra-fields option is on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.GC.Reports.Reports;
using RalnoRa.GC.Reports.Utils;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.Utils.Printing;

namespace RalnoRa.GC.Reports.Reports
{
    [ReportDataType(typeof(ItemBatchStockData))]
    [ParameterEntityType(typeof(ItemBE))]
	public class BatchStockMapReportNew : ReportBase
	{
		#region Columns

		private ObservableCollection<Column> _columns;

		#endregion

		#region Parameters
		/// <summary>
		/// Header for the generic report; GetValuesFromDataTable sets only its ItemKeyId, from the
		/// item parameter.
		/// </summary>
		private HeaderParameters _dates = new HeaderParameters();
		private ReportParameter<bool> _excludeZero;
		private ReportParameterList<string> _warehouse;
		private ReportParameterList<int> _batchTypes;
		ReportParameter<bool> _includeExtraFields;
        private ReportParameterLookup<string, ItemBE> _item;
		private ReportParameterLookup<string, ItemBatch> _itemBatch;
		#endregion
		#region Values

		/// <summary>
		/// Replaced as a whole by Refresh or SetValues, never edited in place, so a GenericReport
		/// built earlier keeps the list it was handed.
		/// </summary>
		List<ItemBatchStockData> _values = new List<ItemBatchStockData>();
		#endregion
		#region Providers
		/// <summary>
		/// Used only to fill the batch lookup after the item lookup loses focus.
		/// </summary>
		ItemBatchProvider _batchProvider = new ItemBatchProvider(false);
		#endregion
		public BatchStockMapReportNew()
        {
			#region Columns
			_columns = typeof(ItemBatchStockData).GetColumns();
			// Adds columns for ItemBatch custom fields; they show values only when
			// GetValuesFromDataTable copies CustomValues, which needs _includeExtraFields on.
			typeof(ItemBatch).AppendExtendableObjectColumns(_columns);

			#endregion

			#region Parameters

			#region General

			_excludeZero = new ReportParameter<bool>
			{
				Caption = Language.Translate(40606),
				Value = false,
				CaptionWidth = 220
			};

			List<ReportParameter> generalParameters = new List<ReportParameter>
				{
					_excludeZero
				};


			_includeExtraFields = new ReportParameter<bool>
			{
				Name = "IncludeExtraFields",
				Caption = Language.Translate(39133), //extra fields
				Value = false
			};

			// The extra-fields option is only offered when extra tables exist for ItemBatch;
			// otherwise it stays false and no custom values are loaded.
			if (GlobalVars.GlobalDictionaryExtraTablesByType.ContainsKey(typeof(ItemBatch).Name))
				generalParameters.Add(_includeExtraFields);

			ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
			{
				Parameters = generalParameters
			});


			#endregion

			#region Item

			_item = new ReportParameterLookup<string, ItemBE> { Name = "Item", Caption = Language.Translate(33089), Value = "", ParamHolder = "@p_item", Dynamic = false };

			_item.LostFocusCommand += item_LostFocusCommand;

			_itemBatch = new ReportParameterLookup<string, ItemBatch>
				{
					Name = "ItemBatch",
					Caption = Language.Translate(39615),
					Value = "",
					ParamHolder = "@p_itemBatch",
					Dynamic = false,
					ShowDescription = false
				};


			_batchTypes = new ReportParameterList<int>
			{
				Name = "BatchTypes",
				Description = "",
				Caption = Language.Translate(39519),
				ParamHolder = "@p_batchType",
				Value = -1,
				Dynamic = false,
				ValueWidth = 120,
				ViewType = ReportParameter.ParameterViewType.ComboBox
			};

			// The -1 entry with empty text means no batch-type filter; GetQuery filters only on
			// values above zero.
			_batchTypes.ValueList.Add(new KeyValuePair<int, string>(-1, ""));
			foreach (BatchType batchType in GlobalVars.GlobalBatchTypes.Values)
			{
				_batchTypes.ValueList.Add(new KeyValuePair<int, string>(batchType.Id, batchType.Description));
			}

			ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33090))
			{
				Parameters = new List<ReportParameter>(3)
				{
					_item,
					_batchTypes,
					_itemBatch
				}
			});


			#endregion

			#region Others

            List<KeyValuePair<string, string>> warehousesDataSource = GlobalVars.GlobalListWarehouses.Select(x => new KeyValuePair<string, string>(x.Id.ToString(), x.Description)).ToList();
            // "All" is the key GetQuery compares against to skip the warehouse filter, so it must
            // stay at that exact text.
            warehousesDataSource.Insert(0, new KeyValuePair<string, string>("All", Language.Translate(33072)));

            _warehouse = new ReportParameterList<string>
			{
				Name = "Warehouse",
                Caption = Language.Translate(33084),
				ValueList = warehousesDataSource,
				ParamHolder = "@p_warehouse",
				Value = "All",
				Dynamic = false
			};

			// Any property change on this parameter triggers a full requery, not just a change of
			// Value.
			_warehouse.PropertyChanged += (a, c) => Refresh();

			ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33085))
			{
				Parameters = new List<ReportParameter>(1) { _warehouse }
			});

			#endregion

			#endregion

		}

		/// <summary>
		/// Loads the batch choices only for a value that is a known item key; an empty or unknown
		/// item sets the batch list to null. The batch parameter's current Value is left as it is.
		/// </summary>
		void item_LostFocusCommand(object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty(_item.Value) && GlobalVars.GlobalDictionaryItems.ContainsKey(_item.Value))
			{
				_itemBatch.ValueList = _batchProvider.GetAll(_item.Value, "");
			}
			else
				_itemBatch.ValueList = null;
		}

		public override string Name
		{
			get { return Language.Translate(43109); }
		}

		public override IList Values
		{
			get { return _values; }
		}

		public override Type ValuesType
		{
			get
			{
                return typeof(ItemBatchStockData);
			}
		}

		public override ObservableCollection<Column> Columns
		{
			get { return _columns; }
		}

		public override string ReportGuid
		{
			get { return "BBCE57DF-14BA-4055-B434-53DB6ECE61D1"; }
		}


		public override bool HasGenericReport
		{
			get
			{
				return true;
			}
		}

		public override GenericReport GetGenericReport()
		{
            return new GenericReport<HeaderParameters, ItemBatchStockData>()
			{
				Details = this._values,
				Header = _dates
			};
		}

		public override string ColumnGenerator
		{
			get
			{
				return "columnGeneratorStyleWithWidth";
			}
		}

		public override void Refresh()
		{

            // When parameters exist, the parameter groups go along with the query, so the
            // ParamHolder names written into the WHERE clause, such as @p_item, come with their
            // parameters.
            DataTable dataTable = HasParameters() ? ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups) : ReportDataProvider.GetInstance().ExecuteQuery(GetQuery());

			// A null table keeps the previous _values, yet ReportRefreshed is still raised below.
			if (dataTable != null)
			{
				_values = (List<ItemBatchStockData>)GetValuesFromDataTable(dataTable);
			}

			if (ReportRefreshed != null)
				ReportRefreshed(this, EventArgs.Empty);
		}

		public override ReportQuery GetQuery()
		{
			ReportQuery query = new ReportQuery
			{
				Sql = @"SELECT ib.Guid AS Guid,
                                       ibs.WarehouseId AS WarehouseId,
                                       ibs.AvailableQuantity AS AvailableQuantity,
                                       ib.ItemKeyId AS ItemKeyId,
                                       ib.KeyId AS ItemBatchKeyId,
                                       ib.AttributeCode AS AttributeCode,
                                       Date(ib.ExpirationDate) AS ExpirationDate,
                                       Date(ib.ProductionDate) AS ProductionDate,
                                       ibs.FirstEntryDate AS FirstEntryDate,
                                       ibs.LastEntryDate AS LastEntryDate,
                                       ibs.LastExitDate AS LastExitDate
                                FROM ItemBatchStock as ibs 
                                LEFT JOIN ItemBatch as ib on ibs.Guid = ib.guid
                                <<WHERE>>
                                ORDER BY ib.SystemEntryDate;",
				DataTableName = "BatchStockMapReport"
			};

			// Starting from "1 = 1" lets every filter below be appended with AND. With item "A1",
			// warehouse "All" and exclude-zero on, the clause becomes "WHERE 1 = 1  AND
			// IB.ItemKeyId = @p_item AND ibs.AvailableQuantity <> 0 ".
			string where = "WHERE 1 = 1 ";

			if (!string.IsNullOrEmpty(_item.Value))
			{
                where += " AND IB.ItemKeyId = " + _item.ParamHolder;
			}

            if (_batchTypes.Value > 0)
			{
				where += " AND IB.BatchTypeId = " + _batchTypes.ParamHolder;
			}

			if (!string.IsNullOrEmpty(_itemBatch.Value))
			{
				where += " AND IB.KeyId = " + _itemBatch.ParamHolder;
			}

			// The warehouse filter is skipped only for the exact "All" key; every other value is
			// matched through @p_warehouse.
			if (_warehouse.Value != "All")
			{
				where += " AND ibs.WarehouseId = " + _warehouse.ParamHolder;
			}

			if (_excludeZero.Value)
			{
				where += " AND ibs.AvailableQuantity <> 0 ";
			}

			// The marker must be in the SQL text exactly once, or the filters would be missing or
			// repeated.
			query.Sql = query.Sql.Replace("<<WHERE>>", where);

			return query;
		}

		public override IList GetValuesFromDataTable(DataTable dataTable)
		{
			var batches = new List<ItemBatchStockData>();
			// Holds one ItemBatch per distinct batch Guid, so a batch stocked in several
			// warehouses gets its custom fields loaded once. Rows with a null Guid keep the
			// default Guid and share one key.
			var realBatches = new Dictionary<string, ItemBatch>();
			try
			{
				if (dataTable != null)
				{
					for (int i = 0; i < dataTable.Rows.Count; i++)
					{
						DataRow dr = dataTable.Rows[i];
						var itemBatch = GetBatch(dr);
						batches.Add(itemBatch);
						if (!realBatches.ContainsKey(itemBatch.BatchGuid.ToString()))
						{
							// Only Guid, ItemKeyId and KeyId are copied, which is what FillAll is
							// given to work from.
							realBatches.Add(itemBatch.BatchGuid.ToString(), new ItemBatch { Guid = itemBatch.BatchGuid, ItemKeyId = itemBatch.ItemKeyId, KeyId = itemBatch.BatchKeyId });
						}
					}

				    if (_includeExtraFields.Value)
				    {
				        ExtendableObjectDataProvider<ItemBatch> extendablesDataProvider = new ExtendableObjectDataProvider<ItemBatch>();
				        // FillAll fills CustomValues on the dictionary's ItemBatch objects; the
				        // loop below then gives every row of the same batch that same CustomValues
				        // reference.
				        extendablesDataProvider.FillAll(realBatches);

				        foreach (ItemBatchStock batch in batches)
				        {
				            string key = batch.BatchGuid.ToString();
				            if (realBatches.ContainsKey(key))
				                batch.CustomValues = realBatches[key].CustomValues;
				        }
				    }

				    // Taken from the parameter's Value.
				    _dates.ItemKeyId = _item.Value;

			    }
			}
			catch (Exception exception)
			{
				// Any exception is written to the console and swallowed; the rows built before the
				// failure are still returned, and _dates may not be updated.
				Console.WriteLine(exception);
			}

			return batches;
		}

		public override void SetValues(IList values)
		{
			// Throws InvalidCastException unless the list is a List<ItemBatchStockData>.
			_values = (List<ItemBatchStockData>)values;
		}

		/// <summary>
		/// Each column is read only when not DBNull, so null columns leave the property at its
		/// default. Values go through ToString before conversion, so dates and numbers are parsed
		/// from text in the current culture.
		/// </summary>
		ItemBatchStockData GetBatch(DataRow dr)
		{
            ItemBatchStockData itemBatchStock = new ItemBatchStockData();
            
            if (!dr.IsNull("Guid"))
            {
                itemBatchStock.BatchGuid = new Guid(dr["Guid"].ToString());
            }
            
            if (!dr.IsNull("WarehouseId"))
            {
                itemBatchStock.WarehouseId = Convert.ToInt16(dr["WarehouseId"].ToString());
            }

            // A null WarehouseId leaves 0 here, so this matches a warehouse with Id 0 if one
            // exists; with no match the description stays unset.
            WarehouseBE warehouse = GlobalVars.GlobalListWarehouses.FirstOrDefault(x => x.Id == itemBatchStock.WarehouseId);

            if (warehouse != null)
            {
                itemBatchStock.WarehouseDescription = warehouse.Description;
            }

            if (!dr.IsNull("AvailableQuantity"))
            {
                itemBatchStock.AvailableQuantity = dr["AvailableQuantity"].ToString().StringToDecimal();
            }
            
            if (!dr.IsNull("ItemKeyId"))
			{
                itemBatchStock.ItemKeyId = dr["ItemKeyId"].ToString();
			}

            if (!dr.IsNull("ItemBatchKeyId"))
            {
                itemBatchStock.BatchKeyId = dr["ItemBatchKeyId"].ToString();
            }

            if (!dr.IsNull("AttributeCode"))
			{
                itemBatchStock.AttributeCode = dr["AttributeCode"].ToString();
			}

            if (!dr.IsNull("ExpirationDate"))
			{
                itemBatchStock.ExpirationDate = Convert.ToDateTime(dr["ExpirationDate"].ToString());
			}

            if (!dr.IsNull("ProductionDate"))
			{
                itemBatchStock.ProductionDate = Convert.ToDateTime(dr["ProductionDate"].ToString());
			}

            if (!dr.IsNull("FirstEntryDate"))
            {
                itemBatchStock.FirstEntryDate = Convert.ToDateTime(dr["FirstEntryDate"].ToString());
            }

            if (!dr.IsNull("LastEntryDate"))
            {
                itemBatchStock.LastEntryDate = Convert.ToDateTime(dr["LastEntryDate"].ToString());
            }

            if (!dr.IsNull("LastExitDate"))
            {
                itemBatchStock.LastExitDate = Convert.ToDateTime(dr["LastExitDate"].ToString());
            }

            // Item and group fields are filled only when the row's item key is in the global item
            // dictionary; an item without a group gets a null GroupDescription through the ?.
            // operator.
            if (GlobalVars.GlobalDictionaryItems.ContainsKey(itemBatchStock.ItemKeyId))
            {
                itemBatchStock.Item = GlobalVars.GlobalDictionaryItems[itemBatchStock.ItemKeyId];
                itemBatchStock.GroupId = itemBatchStock.Item.GroupId;
                itemBatchStock.GroupDescription = itemBatchStock.Item.ItemGroup?.Description;
            }

			return itemBatchStock;
		}
	}
}
