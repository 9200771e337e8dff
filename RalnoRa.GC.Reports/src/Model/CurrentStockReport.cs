/*
 * Builds the current stock report: one row per stock-controlled item and attribute code, with
 * summed quantities, a rounded unit cost and an inventory value. SetupParams creates the tax,
 * warehouse and item group parameters that GetQuery later reads to fill the SQL price column and
 * WHERE clause. Refresh runs that query, turns the table into CurrentStockData rows in
 * GetValuesFromDataTable, then raises ReportRefreshed. During conversion, SetCostForAttributeInfo
 * drops rows or recomputes their cost for items that have attributes.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using RalnoRa.Utils;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils.Localization;
using RalnoRa.GC.Reports.Data;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// The same translation number is used again by Name, so the class caption and the report name
    /// stay the same text.
    /// </summary>
    [ClassTranslation(31207)]
    [ReportDataType(typeof(CurrentStockData))]
    public class CurrentStockReport : ReportBase
    {
        ObservableCollection<Column> _columns;
        ReportParameter<bool> _withTaxes;
        ReportParameterList<int> _warehouse;
        ReportParameterList<int> _itemGroup;

        /// <summary>
        /// Starts as an empty list, so Values is never null before the first Refresh or SetValues.
        /// </summary>
        List<CurrentStockData> _values = new List<CurrentStockData>();

        public CurrentStockReport()
        {
            // Must run before GetQuery is called, because GetQuery reads the values of _withTaxes,
            // _warehouse and _itemGroup.
            SetupParams();

            _columns = Extensions.GetColumns(typeof(CurrentStockData));
        }

        public override string ColumnGenerator
        {
            get { return "columnGeneratorStyleWithWidth"; }
        }

        private void SetupParams()
        {
            _withTaxes = new ReportParameter<bool>()
            {
                Name = "WithTaxes",
                Description = Language.Translate(33016),
                Caption = Language.Translate(33017),
                Value = false,
                ParamHolder = "@withTaxes",
                Dynamic = false
            };
            // The choices come from the global warehouse list; GetQuery treats the value -1 as no
            // warehouse filter.
            _warehouse = CreateListParameter<int>("Warehouse", 33084, "@p_warehouse",
                new List<KeyValuePair<int, string>>(GlobalVars.GlobalListWarehouses.Select(x => new KeyValuePair<int, string>(x.Id, x.Description))),
                -1, 33072, false);
            // Same pattern as the warehouse parameter, built from the global item group list, with
            // -1 meaning every group.
            _itemGroup = CreateListParameter<int>("ItemGroup", 39377, "@p_itemgroup",
                new List<KeyValuePair<int, string>>(GlobalVars.GlobalListItemGroups.Select(x => new KeyValuePair<int, string>(x.Id, x.Description))),
                    -1, 33072, true);
            // All three parameters go in one group, and that group is what the data provider gets
            // with the query in Refresh.
            ReportParameterGroup group = new ReportParameterGroup(Language.Translate(33018))
            {
                Parameters = new List<ReportParameter>()
            };
            group.Parameters.Add(_withTaxes);
            group.Parameters.Add(_warehouse);
            group.Parameters.Add(_itemGroup);
            ParameterGroups.Add(group);
        }

        override public string Name
        {
            get
            {
                return Language.Translate(31207);
            }
        }

        public override IList Values
        {
            get
            {
                return _values;
            }
        }

        public override void Refresh()
        {
            try
            {
                DataTable dataTable;
                if (HasParameters())
                {
                    // With parameters, ParameterGroups is passed along so the provider can bind
                    // the placeholder names such as @p_warehouse used in the WHERE clause.
                    dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
                }
                else
                {
                    dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery());
                }

                // A null table leaves the previous _values in place, and the event below is still
                // raised.
                if (dataTable != null)
                    _values = (List<CurrentStockData>)GetValuesFromDataTable(dataTable);

                // Runs only if nothing above threw; any exception is logged and swallowed, so
                // listeners get no event and the old values remain.
                if (ReportRefreshed != null)
                    ReportRefreshed(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        public override Type ValuesType
        {
            get
            {
                return typeof(CurrentStockData);
            }
        }

        public override ReportQuery GetQuery()
        {
            // The SELECT order is a contract: GetValuesFromDataTable reads columns by index 0 to
            // 15, so the unaliased SUM(Its.MinimumQuantity) is still read as column 9. Restore is
            // the shortfall below the restock level; with available 3 and restock 10 it is 7, and
            // with available 12 it is 0. Cost rounds the price column; with 2 places, 1.234
            // becomes 1.23, and a stock of 10 gives Inventory 12.30.
            ReportQuery query = new ReportQuery
            {
                Sql = @"SELECT 
                            It.KeyId AS KeyId, 
                            It.Description AS Description,  
                            It.GroupId AS GroupId,  
                            IFNULL( IG.Description,'' ) AS GroupDescription,  
                            SUM(IFNULL( ItS.AvailableQuantity, 0)) AS CurrentStock, 
                            CASE WHEN SUM(IFNULL(ItS.AvailableQuantity, 0)) < SUM(ifnull(ItS.RestockQuantity, 0)) then SUM(IFNULL(ItS.RestockQuantity,0)) - SUM(IFNULL(ItS.AvailableQuantity, 0))  ELSE 0 END AS Restore,
                            ROUND({1}, {0}) AS Cost, 
                            SUM(IFNULL(ItS.AvailableQuantity, 0)) * ROUND( {1}, {0} ) AS Inventory,
                            its.AttributeCode,
                            SUM(Its.MinimumQuantity),
                            SUM(IFNULL( ItS.CustomerOrderQuantity, 0)) AS CustomerOrderQuantity, 
                            SUM(IFNULL( ItS.CustomerConsignmentQuantity, 0)) AS CustomerConsignmentQuantity, 
                            SUM(IFNULL( ItS.SupplierOrderQuantity, 0)) AS SupplierOrderQuantity, 
                            SUM(IFNULL( ItS.SupplierConsignmentQuantity, 0)) AS SupplierConsignmentQuantity,
                            Max(IFNULL( ItS.LastCostPrice, 0)) AS LastCostPrice,
                            Max(IFNULL( ItS.AverageCostPrice, 0)) AS AverageCostPrice
                        FROM 
                            items as It  
                        LEFT JOIN 
                            itemstock as ItS ON ItS.ItemKeyId = It.KeyId 
                        LEFT JOIN 
                            ItemsGroups AS IG ON IG.Id = it.GroupId  
                        LEFT JOIN 
                            XConfigTaxes AS Tx ON Tx.Id = It.Tax1 " + ReportQuery.WHERE_CLAUSE +
                        @"GROUP BY 
                            It.KeyId,
                            its.AttributeCode,
                            It.Description,
                            It.GroupId,
                            IG.Description,
                            It.WarningStock,
                            It.PurchasePrice,
                            Tx.Tax",

                WhereClause = " WHERE (it.StockControl = 1) AND " +
                              (_warehouse.Value != -1 ? "ItS.WarehouseId = " + _warehouse.ParamHolder + " AND " : "ItS.WarehouseId >= 0 AND ") +
                              (_itemGroup.Value != -1 ? "IG.Id = " + _itemGroup.ParamHolder + " " : "(IG.Id >= 0 OR IG.Id IS NULL) "),

                DataTableName = nameof(CurrentStockReport),
            };

            // Fills {0} with the currency's item decimal places and {1} with the price column, so
            // Cost and Inventory switch together between gross and net price.
            if (_withTaxes.Value)
            {
                query.Sql = string.Format(query.Sql, GlobalVars.GlobalCurrency.DecimalItemPlaces, "It.PurchasePrice");
            }
            else
            {
                query.Sql = string.Format(query.Sql, GlobalVars.GlobalCurrency.DecimalItemPlaces, "It.PurchaseNetPrice");
            }

            return query;
        }

        public override ObservableCollection<Column> Columns
        {
            get
            {
                return _columns;
            }
        }

        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            // An exception in any row ends the loop and is passed on to the caller, so the rows
            // converted so far are never returned as if they were complete.
            var values = new List<CurrentStockData>(dataTable.Rows.Count);

            try
            {
                // Rows are converted in table order, and each column is checked for DBNull first,
                // so a null cell leaves the property at its default.
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    var dataRow = dataTable.Rows[i];
                    CurrentStockData data = new CurrentStockData();
                    if (!dataRow.IsNull(0))
                        data.KeyId = (string)dataRow[0];
                    if (!dataRow.IsNull(1))
                        data.Description = (string)dataRow[1];
                    if (!dataRow.IsNull(2))
                        data.GroupId = (int)dataRow[2];
                    if (!dataRow.IsNull(3))
                        data.GroupDescription = (string)dataRow[3];
                    // Unboxing with (decimal) works only if the provider returns System.Decimal; a
                    // cell holding another numeric type throws InvalidCastException and ends the
                    // whole conversion.
                    if (!dataRow.IsNull(4))
                        data.CurrentStock = (decimal)dataRow[4];
                    if (!dataRow.IsNull(5))
                        data.Restore = (decimal)dataRow[5];
                    if (!dataRow.IsNull(6))
                        data.Cost = (decimal)dataRow[6];
                    if (!dataRow.IsNull(7))
                        data.Inventory = (decimal)dataRow[7];
                    // The attribute code is read through ToString, so any column type is accepted
                    // here, unlike the casts used for the other columns.
                    if (!dataRow.IsNull(8))
                        data.AttributeCode = dataRow[8].ToString();
                    if (!dataRow.IsNull(9))
                        data.Minimum = (decimal)dataRow[9];
                    if (!dataRow.IsNull(10))
                        data.CustomerOrderQuantity = (decimal)dataRow[10];
                    if (!dataRow.IsNull(11))
                        data.CustomerConsignmentQuantity = (decimal)dataRow[11];
                    if (!dataRow.IsNull(12))
                        data.SupplierOrderQuantity = (decimal)dataRow[12];
                    if (!dataRow.IsNull(13))
                        data.SupplierConsignmentQuantity = (decimal)dataRow[13];
                    if (!dataRow.IsNull(14))
                        data.LastCostPrice = (decimal)dataRow[14];
                    if (!dataRow.IsNull(15))
                        data.AverageCostPrice = (decimal)dataRow[15];

                    // A true result drops the row. All other rows are added, some of them with a
                    // cost just recomputed.
                    if (!SetCostForAttributeInfo(data))
                        values.Add(data);
                }
            }
            catch (Exception)
            { throw; }

            return values;
        }

        /// <summary>
        /// Returns true only for an item with attributes whose row has no attribute code. Otherwise
        /// it may overwrite Cost and Inventory and returns false.
        /// </summary>
        private bool SetCostForAttributeInfo(CurrentStockData data)
        {
            //calucular o custo para o artigo com grelha
            if (data.Item != null && data.Item.AttributeInfo.HasAttributes)
            {
                if (string.IsNullOrEmpty(data.AttributeCode))
                    return true;

                // With one warehouse selected, the cost comes from that row's LastCostPrice, which
                // the query takes as the MAX over the grouped stock rows.
                if (_warehouse.Value != -1) // se tem armazem selecionado
                {
                    data.Cost = _withTaxes.Value ? GetTaxIncludedPrice(data.LastCostPrice, data.Item.TaxRate) : data.LastCostPrice;
                    data.Inventory = data.CurrentStock * data.Cost;
                }
                else if (data.Item.AttributeInfo.AttributePriceInfo.PriceMode != ItemAttributePriceMode.None)
                {
                    var price = data.Item.AttributeInfo.AttributePriceInfo.GetPrice(0, ItemAttributeElement.FromKey(data.AttributeCode));
                    data.Cost = _withTaxes.Value ? price.TaxIncludedPrice : price.NetPrice;
                    data.Inventory = data.CurrentStock * data.Cost;
                }
            }
            return false;
        }

        /// <summary>
        /// A rate of zero or less returns the net price unchanged. Otherwise the gross price is
        /// rounded to the currency's item places with ties away from zero; a net price of 10 at a
        /// rate of 23 gives 12.30.
        /// </summary>
        private decimal GetTaxIncludedPrice(decimal netPrice, decimal itemTaxRate)
        {
            decimal result = netPrice;

            if (itemTaxRate > 0)
                result = Math.Round(netPrice * (1 + itemTaxRate / 100), GlobalVars.GlobalCurrency.DecimalItemPlaces, MidpointRounding.AwayFromZero);

            return result;
        }

        public override void SetValues(IList values)
        {
            // The cast throws InvalidCastException unless the list passed in is a
            // List<CurrentStockData>.
            _values = (List<CurrentStockData>)values;
        }

        public override string ReportGuid => "4C283F81-1AFC-4404-87B7-8B00A1E61C5B";
    }
}
