/*
 * Reads item stock figures from the database in two ways: as the stored ItemStock rows, or by
 * summing itemstockorders movements, where StockFlow 1 adds a quantity, 2 subtracts it and any
 * other value counts as zero. Most lookups filter by item, warehouse and tax point date. When
 * attributes are given, they also filter by an attribute code matched through
 * itemattributedetails, and the attribute overloads fall back to the plain ones when the list is
 * null or empty. Cost prices come from the latest matching documentsBodys line, and manual prices
 * from ManualItemPriceChanges. Every query and parameter goes through the one _currentDb chosen by
 * the constructor, and results come back as ItemStock objects or dictionaries keyed by
 * GetUniqueKey(false).
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public partial class ItemStockProvider
    {
        /// <summary>
        /// Database context behind every parameter and query in this class; a constructor sets it
        /// once and nothing here reassigns it.
        /// </summary>
        DbUniversal _currentDb;

        #region Construtors
        /// <summary>
        /// Captures the reference Db.CurrentDatabase holds at construction time; if that property
        /// later points elsewhere, an existing instance keeps using the old context.
        /// </summary>
        public ItemStockProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        /// <summary>
        /// No null check is made here, so a null context only shows up as a NullReferenceException
        /// when the first query method builds a parameter.
        /// </summary>
        public ItemStockProvider(DbUniversal context)
        {
            _currentDb = context;
        }
        #endregion

        #region Functions
        /// <summary>
        /// string.Empty binds to the internal string overload, so this reads the stored ItemStock
        /// row whose AttributeCode is empty rather than summing movements.
        /// </summary>
        public ItemStock Get(string keyId, int warehouseId)
        {
            return Get(keyId, warehouseId, string.Empty);
        }

        /// <summary>
        /// Builds the attribute-filtered movement sum and fills param to match, so the caller must
        /// send exactly this list with the returned SQL. Each quantity column is a signed sum; for
        /// example, rows with flow 1 of 10 and flow 2 of 3 give 7. Rows belonging to documentGuid
        /// are left out. The GROUP BY on a single fixed item key yields at most one row, and no row
        /// when nothing matches.
        /// </summary>
        private string GetAttributesStockQuery(string keyId, int warehouseId, DateTime taxPointDate,
            List<ItemAttributeElement> attributes, Guid documentGuid, out List<DbParameter> param)
        {
            param = new List<DbParameter>();
            param.Add(_currentDb.CreateParameter("@p_itemKeyId", keyId));
            param.Add(_currentDb.CreateParameter("@p_warehouseId", warehouseId));
            param.Add(_currentDb.CreateParameter("@p_docguid", documentGuid));
            param.Add(_currentDb.CreateParameter("@p_attributeCode", ItemAttributeElement.GetKey(attributes)));            
            // The {0} placeholder is filled by string.Format below, so this SQL must contain no
            // other braces or Format throws a FormatException.
            string query = @"
                    SELECT 
                        SUM(CASE
                            WHEN iso.stockflow = 1 THEN iso.quantity
                            WHEN iso.stockflow = 2 THEN - iso.quantity
                            ELSE 0
                        END) AS quantity,
                        SUM(CASE
                            WHEN iso.stockflow = 1 THEN iso.customerorderquantity
                            WHEN iso.stockflow = 2 THEN - iso.customerorderquantity
                            ELSE 0
                        END) AS customerorderquantity,
                        SUM(CASE
                            WHEN iso.stockflow = 1 THEN iso.customerconsignmentquantity
                            WHEN iso.stockflow = 2 THEN - iso.customerconsignmentquantity
                            ELSE 0
                        END) AS customerconsignmentquantity,
                        SUM(CASE
                            WHEN iso.stockflow = 1 THEN iso.supplierorderquantity
                            WHEN iso.stockflow = 2 THEN - iso.supplierorderquantity
                            ELSE 0
                        END) AS supplierorderquantity,
                        SUM(CASE
                            WHEN iso.stockflow = 1 THEN iso.supplierconsignmentquantity
                            WHEN iso.stockflow = 2 THEN - iso.supplierconsignmentquantity
                            ELSE 0
                        END) AS supplierconsignmentquantity
                    FROM
                        itemstockorders AS iso 
                            INNER JOIN 
                        itemattributedetails as iad on iso.documentGuid = iad.DocumentGuid and iso.detailGuid = iad.detailguid
                    WHERE
                        iso.itemkeyid = @p_itemKeyId AND
                        iso.warehouseid = @p_warehouseId AND
                        iad.StockAttributeCode = @p_attributeCode AND
                        iso.documentGuid != @p_docguid
                        {0}
                    GROUP BY iso.Itemkeyid;";
            // Empty by default, which string.Format turns into no extra condition at all.
            string auxTaxPointQueryConstraint = string.Empty;
            // A tax point date whose day equals DateTime.MinValue's day means no date limit, so
            // neither the parameter nor the condition is added. Any other date is an inclusive
            // limit (<=).
            if(!taxPointDate.Date.Equals(DateTime.MinValue.Date))
            {
                param.Add(_currentDb.CreateParameter("@p_taxPointDate", taxPointDate));
                auxTaxPointQueryConstraint = " AND iso.TaxPointDate <= @p_taxPointDate";
            }
            // Only the fixed constraint text is spliced into the SQL; every value still travels as
            // a parameter.
            return string.Format(query, auxTaxPointQueryConstraint);
        }

        /// <summary>
        /// Turns the attribute list into its key with ItemAttributeElement.GetKey and reads the
        /// stored row for that code.
        /// </summary>
        public ItemStock Get(string keyId, int warehouseId, List<ItemAttributeElement> attributes)
        {
            return Get(keyId, warehouseId, ItemAttributeElement.GetKey(attributes));
        }

        /// <summary>
        /// Returns a default ItemStock, never null, when no stored row matches. A null
        /// attributeCode is sent as the empty code, so it matches rows stored without attributes.
        /// </summary>
        internal ItemStock Get(string keyId, int warehouseId, string attributeCode)
        {
            DbParameter[] param = new DbParameter[3];
            ItemStock stock = new ItemStock();
            param[0] = _currentDb.CreateParameter("@p_itemKeyId", keyId);
            param[1] = _currentDb.CreateParameter("@p_warehouseId", warehouseId);
            param[2] = _currentDb.CreateParameter("@p_attributeCode", attributeCode ?? string.Empty);

            string query = "SELECT * FROM ItemStock WHERE ItemKeyId=@p_itemKeyId AND WarehouseId=@p_warehouseId AND AttributeCode=@p_attributeCode;";
            DataRow dr = _currentDb.GetDataRow(query, param);
            if (dr != null)
            {
                stock = GetFromDataRow(dr, false);
            }
            return stock;
        }

        /// <summary>
        /// Stock as of taxPointDate for one attribute combination, excluding the movements and cost
        /// lines of documentGuid. With a null or empty list it delegates to the date-only overload,
        /// which ignores documentGuid and uses a strict &lt; cutoff.
        /// </summary>
        public ItemStock Get(string keyId, int warehouseId, DateTime taxPointDate,
            List<ItemAttributeElement> attributes, Guid documentGuid)
        {
            if (attributes == null || attributes.Count == 0)
            {
                return Get(keyId, warehouseId, taxPointDate);
            }

            List<DbParameter> parameters;
            string query = GetAttributesStockQuery(keyId, warehouseId, taxPointDate, attributes, documentGuid, out parameters);
            DataRow Dr = _currentDb.GetDataRow(query, parameters.ToArray());
            
            // Key, warehouse and attributes are set before the row check, so even with no matching
            // movements the caller gets an identified stock with default quantities.
            ItemStock Stock = new ItemStock();
            Stock.ItemKeyId = keyId;
            Stock.WarehouseId = warehouseId;
            Stock.Attributes = attributes;
            if (Dr != null)
            {
                // Columns are read by position in SELECT order: quantity, customer order, customer
                // consignment, supplier order, supplier consignment. A NULL sum leaves the
                // property at its default.
                if (!Dr.IsNull(0))
                {
                    Stock.AvailableQuantity = StringUtils.StringToDecimal(Dr[0].ToString());
                }
                if (!Dr.IsNull(1))
                {
                    Stock.CustomerOrderQuantity = StringUtils.StringToDecimal(Dr[1].ToString());
                }
                if (!Dr.IsNull(2))
                {
                    Stock.CustomerConsignmentQuantity = StringUtils.StringToDecimal(Dr[2].ToString());
                }
                if (!Dr.IsNull(3))
                {
                    Stock.SupplierOrderQuantity = StringUtils.StringToDecimal(Dr[3].ToString());
                }
                if(!Dr.IsNull(4))
                {
                    Stock.SupplierConsignmentQuantity = StringUtils.StringToDecimal(Dr[4].ToString());
                }
                // Cost prices are looked up only when the movement query returned a row, so an
                // item with no matching movements keeps default prices.
                Tuple<decimal, decimal> priceTuple = GetAverageLastCostPrice(keyId, warehouseId, taxPointDate, attributes, documentGuid);
                Stock.AverageCostPrice = priceTuple.Item1;
                Stock.LastCostPrice = priceTuple.Item2;
            }
            return Stock;
        }

        /// <summary>
        /// Returns a tuple of (average cost, last cost) from the most recent documentsBodys line
        /// for the item. That line must have moved stock out of or into the warehouse, match
        /// iad.AttributeCode, and not belong to documentGuid. Lines sharing the newest TaxPointDate
        /// are decided by the highest Id. Either value stays 0 when no row matches or its column is
        /// NULL.
        /// </summary>
        private Tuple<decimal, decimal> GetAverageLastCostPrice(string keyId, int warehouseId, DateTime taxPointDate,
            List<ItemAttributeElement> attributes, Guid documentGuid)
        {
            decimal averageCost = 0;
            decimal lastCost = 0;
            string sql = @"SELECT 
                            db.AverageCostPrice,
                            db.LastCostPrice
                        FROM 
                            documentsBodys AS db
                                INNER JOIN
                            itemattributedetails as iad on db.documentGuid = iad.DocumentGuid and db.Guid = iad.detailguid
                        WHERE
                            db.ItemKeyId = @p_itemKeyId AND 
                            (@p_noDateLimit = 1 OR DATE(db.TaxPointDate) <= DATE(@p_taxPointDate)) AND
                            (db.OriginWarehouse = @p_warehouseId OR db.DestinationWarehouse = @p_warehouseId) AND
                            db.StockFlow <> 0 AND
                            db.DocumentGuid != @p_docguid AND
                            (@p_noDateLimit = 1 OR db.TaxPointDate <= @p_taxPointDate) AND
                            iad.AttributeCode = @p_attributeCode
                        ORDER BY db.TaxPointDate DESC, db.Id DESC LIMIT 1;";
            // The tax point date is always sent, even when @p_noDateLimit switches the date
            // conditions off in the SQL.
            DbParameter[] param = new DbParameter[]
            {
                _currentDb.CreateParameter("@p_itemKeyId", keyId),
                _currentDb.CreateParameter("@p_warehouseId", warehouseId),
                _currentDb.CreateParameter("@p_docguid", documentGuid),
                _currentDb.CreateParameter("@p_taxPointDate", taxPointDate),
                _currentDb.CreateParameter("@p_noDateLimit", taxPointDate.Date.Equals(DateTime.MinValue.Date) ? 1 : 0),
                _currentDb.CreateParameter("@p_attributeCode", ItemAttributeElement.GetKey(attributes))
            };

            // At most one row comes back because of LIMIT 1.
            DataRow row = _currentDb.GetDataRow(sql, param);
            if (row != null)
            {
                if (!row.IsNull(0))
                {
                    averageCost = StringUtils.StringToDecimal(row[0].ToString());
                }
                if (!row.IsNull(1))
                {
                    lastCost = StringUtils.StringToDecimal(row[1].ToString());
                }
            }

            // Item1 holds the average cost and Item2 the last cost; Get reads them in that order.
            return new Tuple<decimal, decimal>(averageCost, lastCost);
        }

        /// <summary>
        /// Stock strictly before TaxPointDate with every attribute code added together, plus the
        /// cost prices of the last documentsBodys line before that date. Only the fields listed at
        /// the end are set on a fresh ItemStock.
        /// </summary>
        public ItemStock Get(string ItemKeyId, int WarehouseId, DateTime TaxPointDate)
        {
            ItemStock Stock = new ItemStock();

            DbParameter[] param = new DbParameter[3];
            param[0] = _currentDb.CreateParameter("@p_itemKeyId", ItemKeyId);
            param[1] = _currentDb.CreateParameter("@p_warehouseId", WarehouseId);
            param[2] = _currentDb.CreateParameter("@p_taxPointDate", TaxPointDate);
            // The derived table holds at most one row because of LIMIT 1, so the left join
            // attaches the same prices to each movement without multiplying the sums. Since the
            // query aggregates without GROUP BY, it returns one row even with no movements, with
            // NULL sums and prices.
            string query =
                @"SELECT 
                               SUM(CASE
                                   WHEN iso.StockFlow = 1 THEN iso.Quantity
                                   WHEN iso.stockFlow = 2 THEN - iso.Quantity
                                   ELSE 0.00
                               END),
                               db.AverageCostPrice,
                               db.LastCostPrice,
                               SUM(CASE
                                   WHEN iso.StockFlow = 1 THEN iso.customerorderquantity
                                   WHEN iso.StockFlow = 2 THEN - iso.customerorderquantity
                                   ELSE 0
                               END) AS customerorderquantity,
                               SUM(CASE
                                   WHEN iso.StockFlow = 1 THEN iso.customerconsignmentquantity
                                   WHEN iso.StockFlow = 2 THEN - iso.customerconsignmentquantity
                                   ELSE 0
                               END) AS customerconsignmentquantity,
                               SUM(CASE
                                   WHEN iso.StockFlow = 1 THEN iso.supplierorderquantity
                                   WHEN iso.StockFlow = 2 THEN - iso.supplierorderquantity
                                   ELSE 0
                               END) AS supplierorderquantity,
                               SUM(CASE
                                   WHEN iso.StockFlow = 1 THEN iso.supplierconsignmentquantity
                                   WHEN iso.StockFlow = 2 THEN - iso.supplierconsignmentquantity
                                   ELSE 0
                               END) AS supplierconsignmentquantity
                           FROM
                               itemstockorders as iso 
                               Left join
                               (SELECT 
                                       AverageCostPrice, LastCostPrice, ItemKeyId, OriginWarehouse, DestinationWarehouse
                                   FROM
                                       documentsBodys
                                   WHERE
                                       ItemKeyId = @p_itemKeyId AND 
                                       TaxPointDate < @p_taxPointDate AND
                                       (OriginWarehouse = @p_warehouseId OR DestinationWarehouse = @p_warehouseId) AND
                                       StockFlow <> 0
                                   ORDER BY TaxPointDate DESC , Id DESC
                                   LIMIT 1) as db on iso.ItemKeyId = db.ItemKeyId AND (db.OriginWarehouse = iso.WarehouseId
                                           OR db.DestinationWarehouse = iso.WarehouseId)
                           WHERE
                               iso.ItemKeyId = @p_itemKeyId AND
                               iso.WarehouseId = @p_warehouseId AND
                               iso.TaxPointDate < @p_taxPointDate;";
            // One row is expected from the aggregate query; a null result leaves every figure at
            // zero.
            DataRow Dr = _currentDb.GetDataRow(query, param);

            // Each figure starts at zero so that a NULL column or missing row yields 0 in the
            // returned stock.
            decimal availableQuantity = 0, averageCostPrice = 0, lastCostPrice = 0, customerOrderQuantity = 0, customerConsignmentQuantity = 0, 
                supplierOrderQuantity = 0, supplierConsignmentQuantity = 0;
            if (Dr != null)
            {
                // Columns are read by position: 0 quantity, 1 average cost, 2 last cost, and 3 to
                // 6 the customer and supplier order and consignment sums in SELECT order.
                if (!Dr.IsNull(0))
                {
                    availableQuantity = StringUtils.StringToDecimal(Dr[0].ToString());
                }
                if (!Dr.IsNull(1))
                {
                    averageCostPrice = StringUtils.StringToDecimal(Dr[1].ToString());
                }
                if (!Dr.IsNull(2))
                {
                    lastCostPrice = StringUtils.StringToDecimal(Dr[2].ToString());
                }
                if (!Dr.IsNull(3))
                {
                    customerOrderQuantity = StringUtils.StringToDecimal(Dr[3].ToString());
                }
                if (!Dr.IsNull(4))
                {
                    customerConsignmentQuantity = StringUtils.StringToDecimal(Dr[4].ToString());
                }
                if (!Dr.IsNull(5))
                {
                    supplierOrderQuantity = StringUtils.StringToDecimal(Dr[5].ToString());
                }
                if(!Dr.IsNull(6))
                {
                    supplierConsignmentQuantity = StringUtils.StringToDecimal(Dr[6].ToString());
                }
            }
            Stock.ItemKeyId = ItemKeyId;
            Stock.WarehouseId = WarehouseId;
            Stock.AvailableQuantity = availableQuantity;
            Stock.AverageCostPrice = averageCostPrice;
            Stock.LastCostPrice = lastCostPrice;
            Stock.CustomerOrderQuantity = customerOrderQuantity;
            Stock.CustomerConsignmentQuantity = customerConsignmentQuantity;
            Stock.SupplierOrderQuantity = supplierOrderQuantity;
            Stock.SupplierConsignmentQuantity = supplierConsignmentQuantity;
            return Stock;
        }

        /// <summary>
        /// Net movement strictly between the two dates, with both ends excluded, over every
        /// attribute code. For example, flow 1 of 5, flow 2 of 2 and flow 0 of 7 inside the range
        /// give 3. Only ItemKeyId, WarehouseId and AvailableQuantity are filled.
        /// </summary>
        public ItemStock Get(string ItemKeyId, int WarehouseId, DateTime InitialTaxPointDate, DateTime FinalTaxPointDate)
        {
            ItemStock Stock = new ItemStock();

            DbParameter[] param = new DbParameter[4];
            param[0] = _currentDb.CreateParameter("@p_itemKeyId", ItemKeyId);
            param[1] = _currentDb.CreateParameter("@p_warehouseId", WarehouseId);
            param[2] = _currentDb.CreateParameter("@p_initialtaxPointDate", InitialTaxPointDate);
            param[3] = _currentDb.CreateParameter("@p_finaltaxPointDate", FinalTaxPointDate);
            string query =
                @"Select 
                            sum(case
                                when StockFlow = 1 then Quantity
                                when stockFlow = 2 then - Quantity
                                else 0.00
                            end)
                        from
                            itemstockorders
                        where
                            ItemKeyId = @p_itemKeyId
                            and WarehouseId = @p_warehouseId
                            and TaxPointDate > @p_initialtaxPointDate
                            and TaxPointDate < @p_finaltaxPointDate";
            // SUM over no rows is NULL and arrives as DBNull; a null return is treated the same
            // way, and both become 0.
            object retVal = _currentDb.ExecuteScalarCommand(query, param);
            decimal availableQuantity = 0;
            if (retVal is DBNull)
            {
                availableQuantity = 0;
            }
            else if (retVal == null)
            {
                availableQuantity = 0;
            }
            else
            {
                // This branch passes the scalar object itself, not its ToString, to
                // StringToDecimal.
                availableQuantity = StringUtils.StringToDecimal(retVal);
            }
            Stock.ItemKeyId = ItemKeyId;
            Stock.WarehouseId = WarehouseId;
            Stock.AvailableQuantity = availableQuantity;
            return Stock;
        }

        /// <summary>
        /// Same range sum as the four-argument overload, but limited to movements whose
        /// itemattributedetails.StockAttributeCode matches the key of the list. A null or empty
        /// list falls back to the unfiltered range overload.
        /// </summary>
        public ItemStock Get(string ItemKeyId, int WarehouseId, DateTime InitialTaxPointDate, DateTime FinalTaxPointDate, List<ItemAttributeElement> attributes)
        {
            if (attributes == null || attributes.Count == 0)
            {
                return Get(ItemKeyId, WarehouseId, InitialTaxPointDate, FinalTaxPointDate);
            }
            // Computed after the empty check, so GetKey is only called with a non-empty list here.
            string attributeCode = ItemAttributeElement.GetKey(attributes);
            ItemStock Stock = new ItemStock();
            
            DbParameter[] param = new DbParameter[]
            {
                _currentDb.CreateParameter("@p_itemKeyId", ItemKeyId),
                _currentDb.CreateParameter("@p_warehouseId", WarehouseId),
                _currentDb.CreateParameter("@p_initialtaxPointDate", InitialTaxPointDate),
                _currentDb.CreateParameter("@p_finaltaxPointDate", FinalTaxPointDate),
                _currentDb.CreateParameter("@p_attributeCode", attributeCode)
            };

            string query =
                @"Select 
                            sum(case
                                when StockFlow = 1 then iso.Quantity
                                when stockFlow = 2 then -iso.Quantity
                                else 0.00
                            end)
                        from
                            itemstockorders as iso
                                inner join
                            itemattributedetails as iad on iso.documentguid = iad.documentGuid and iso.detailguid = iad.detailguid
                        where
                            iso.ItemKeyId = @p_itemKeyId
                            and iad.StockAttributeCode = @p_attributeCode
                            and iso.WarehouseId = @p_warehouseId
                            and iso.TaxPointDate > @p_initialtaxPointDate
                            and iso.TaxPointDate < @p_finaltaxPointDate";
            // An empty or NULL sum leads to 0 below, exactly as in the unfiltered range overload.
            object retVal = _currentDb.ExecuteScalarCommand(query, param);
            decimal availableQuantity = 0;
            if (retVal is DBNull)
            {
                availableQuantity = 0;
            }
            else if (retVal == null)
            {
                availableQuantity = 0;
            }
            else
            {
                availableQuantity = StringUtils.StringToDecimal(retVal);
            }
            Stock.ItemKeyId = ItemKeyId;
            Stock.WarehouseId = WarehouseId;
            Stock.AvailableQuantity = availableQuantity;
            return Stock;
        }

        /// <summary>
        /// Returns the latest PurchaseNetPrice among manual changes with PriceLine 0 for the item
        /// and attribute code, with ChangeDate strictly inside the range at both ends. Returns 0
        /// when nothing matches or the price is NULL. A null or empty attributeCode is sent as the
        /// empty code.
        /// </summary>
        public decimal GetManualCostPrice(string itemKeyId, string attributeCode, DateTime initialDate, DateTime finalDate)
        {
            decimal cost = 0;

            string query = @"SELECT 
                               PurchaseNetPrice
                           FROM
                               ManualItemPriceChanges
                           WHERE
                               ItemKeyid = @p_itemKeyId AND
                               PriceLine = 0 AND
                               AttributeCode = @p_attributeCode AND
                               ChangeDate > @p_initialDate AND ChangeDate < @p_finalDate
                               ORDER BY ChangeDate DESC LIMIT 1;";

            DbParameter[] param = new DbParameter[]
            {
                _currentDb.CreateParameter("@p_itemKeyId", itemKeyId),
                _currentDb.CreateParameter("@p_attributeCode", string.IsNullOrEmpty(attributeCode) ? "" : attributeCode),
                _currentDb.CreateParameter("@p_initialDate", initialDate),
                _currentDb.CreateParameter("@p_finalDate", finalDate)
            };
            DataRow dr = _currentDb.GetDataRow(query, param);
            if (dr != null)
            {
                if (!dr.IsNull(0))
                {
                    cost = StringUtils.StringToDecimal(dr[0].ToString());
                }
            }
            return cost;
        }

        /// <summary>
        /// Reads every stored row from _tableName. Any exception is written to the log and an empty
        /// list is returned, so callers see a failure the same way as an empty table.
        /// </summary>
        public List<ItemStock> GetAll()
        {
            List<ItemStock> allStock = new List<ItemStock>();
            try
            {
                string query = "SELECT * FROM " + _tableName;
                allStock = GetFromDataTable(query, false);
            }
            catch (Exception ex)
            {
                Log.Write(ex.Message);
            }
            return allStock;
        }

        /// <summary>
        /// Stored stock of one warehouse, keyed by GetUniqueKey(false) and compared
        /// case-insensitively. Dictionary.Add throws ArgumentException when two rows give keys that
        /// are equal ignoring case.
        /// </summary>
        public Dictionary<string, ItemStock> GetAllForWarehouse(int WarehouseId)
        {
            Dictionary<string, ItemStock> retDict = new Dictionary<string, ItemStock>(StringComparer.InvariantCultureIgnoreCase);
            // The table and column names are concatenated into the SQL; only the warehouse id is a
            // parameter.
            string query = "SELECT * FROM " + _tableName + " WHERE " + c_WarehouseId + "=@p_warehouseId;";
            DbParameter[] parameters = new DbParameter[1];
            ItemStock itemStock = null;
            parameters[0] = _currentDb.CreateParameter("@p_warehouseId", WarehouseId);

            DataTable dt = _currentDb.GetDataTable(query, parameters);
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    itemStock = GetFromDataRow(dr, false);
                    retDict.Add(itemStock.GetUniqueKey(false), itemStock);
                }
            }
            return retDict;
        }

        /// <summary>
        /// Net movement strictly before TaxPointDate in one warehouse, per item and attribute code.
        /// Only ItemKeyId, WarehouseId, AttributeCode and AvailableQuantity are filled; cost prices
        /// and order quantities keep their defaults.
        /// </summary>
        public Dictionary<string, ItemStock> GetAllForWarehouse(int WarehouseId, DateTime TaxPointDate)
        {
            Dictionary<string, ItemStock> retDict = new Dictionary<string, ItemStock>(StringComparer.InvariantCultureIgnoreCase);
            ItemStock itemStock = null;
            
            DbParameter[] parameters = new DbParameter[2];
            parameters[0] = _currentDb.CreateParameter("@p_warehouseId", WarehouseId);
            parameters[1] = _currentDb.CreateParameter("@p_taxPointDate", TaxPointDate);
            string query;
            // When GlobalVars.GlobalDicItemAttribute holds no attributes, movements are summed per
            // item only, with an empty attribute code on every row.
            if (GlobalVars.GlobalDicItemAttribute.Count == 0)
            {
                query = @"Select
                            ItemKeyId,
                            '' as AttributeCode, 
                            sum(case
                                when StockFlow = 1 then Quantity
                                when StockFlow = 2 then - Quantity
                                else 0.00
                            end)
                        from
                            itemstockorders
                        where
                            WarehouseId = @p_warehouseId
                            and TaxPointDate < @p_taxPointDate
                        Group By ItemKeyId";
            }
            else
            {
                // Builds the attribute code per document line as '{attributeId,valueId}' pairs
                // sorted by attribute id and joined by ';', for example '{1,3};{2,5}'. Grouping is
                // per line, so one item and code can span several rows, which the loop merges.
                // Movements with no mapping rows fall into one NULL group per item, and their NULL
                // code reads as an empty string via DBNull.ToString.
                query = @"Select
	                    iso.ItemKeyId, 
                        group_concat('{', attribs.Attributeid, ',', attribs.attributevalueid,'}' order by attribs.Attributeid separator ';') as attributecode,
	                    sum(case
		                    when StockFlow = 1 then iso.Quantity
		                    when StockFlow = 2 then - iso.Quantity
		                    else 0.00
	                    end)
                    from
	                    itemstockorders as iso
                        left join detailitemattributesmapping as attribs on iso.documentguid=attribs.documentguid and iso.detailguid=attribs.detailguid
                    where
	                    iso.WarehouseId = @p_warehouseId
                        and iso.TaxPointDate < @p_taxPointDate
                    Group By iso.ItemKeyId, attribs.documentguid, attribs.detailguid";
            }
            // This SQL is not passed through string.Format, so the literal braces in group_concat
            // are sent to the database as they are.
            DataTable dt = _currentDb.GetDataTable(query, parameters);
            if (dt != null)
            {
                string key = null;
                foreach (DataRow dr in dt.Rows)
                {
                    //query: iso.ItemKeyId, attribs.AttributeCode, 
                    itemStock = new ItemStock();
                    itemStock.ItemKeyId = dr[0].ToString();
                    itemStock.WarehouseId = WarehouseId;
                    itemStock.AttributeCode = dr[1].ToString();
                    // The sum is taken per document line, so when several lines share a key, the
                    // rows are added together.
                    itemStock.AvailableQuantity = StringUtils.StringToDecimal(dr[2]);
                    // Worked case: two lines of one item both coded '{1,3}', one with +4 and one
                    // with -1, return two rows. If GetUniqueKey gives them the same key, the
                    // stored entry ends at 3.
                    key = itemStock.GetUniqueKey(false);
                    // A key already present gets this row's quantity added instead of throwing.
                    if (!retDict.ContainsKey(key))
                    {
                        retDict.Add(key, itemStock);
                    }
                    else
                    {
                        retDict[key].AvailableQuantity += itemStock.AvailableQuantity;
                    }
                }
            }
            return retDict;
        }
        
        /// <summary>
        /// Returns stock for the items on documentGuid as a map from GetUniqueKey(false) to a map
        /// from warehouse id to stock. With OnTaxPointDate, the stored ItemStock rows are read but
        /// AvailableQuantity is replaced by the net movement before each line's tax point date in
        /// its origin warehouse. Without it, the stored rows are returned as they are.
        /// </summary>
        public Dictionary<string, Dictionary<int, ItemStock>> GetAllForDocument(Guid documentGuid, bool OnTaxPointDate)
        {
            Dictionary<string, Dictionary<int, ItemStock>> retDict = new Dictionary<string, Dictionary<int, ItemStock>>(StringComparer.InvariantCultureIgnoreCase);
            string query;


            if (OnTaxPointDate)
            {
                // The inner query sums earlier movements per item, warehouse and attribute code in
                // each origin warehouse used on the document; DISTINCT stops identical repeated
                // document lines from counting a movement twice. IFNULL matches a NULL attribute
                // code to the stored empty code. Items with no earlier movement, or with no stored
                // ItemStock row, yield no row and are absent from the result.
                query = @"SELECT 
                            ItemStock.*, iso.QuantityOnDate
                        FROM
                            (SELECT 
                                itemstockorders.ItemKeyId,
                                itemstockorders.WarehouseId,
                                attribs.Attributecode,
                                SUM(CASE
                                    WHEN itemstockorders.StockFlow = 1 THEN itemstockorders.Quantity
                                    WHEN itemstockorders.stockFlow = 2 THEN - itemstockorders.Quantity
                                    ELSE 0.00
                                END) AS QuantityOnDate
                            FROM
                                itemstockorders
                            LEFT JOIN itemattributedetails AS attribs ON itemstockorders.Documentguid = attribs.Documentguid
                                AND itemstockorders.Detailguid = attribs.Detailguid
                            INNER JOIN (SELECT DISTINCT
                                ItemKeyId, TaxPointDate, OriginWarehouse, DocumentGuid
                            FROM
                                DocumentsBodys
                            WHERE
                                DocumentGuid = @p_guid) AS DocumentsBodys ON itemstockorders.ItemKeyId = DocumentsBodys.ItemKeyId
                                AND itemstockorders.WarehouseId = DocumentsBodys.OriginWarehouse
                            WHERE
                                itemstockorders.TaxPointDate < documentsbodys.TaxPointdate AND DocumentsBodys.DocumentGuid = @p_guid
                            GROUP BY ItemKeyId, itemstockorders.WarehouseId, Attributecode) AS iso
                                INNER JOIN
                            ItemStock ON iso.ItemKeyId = ItemStock.ItemKeyId
                                AND iso.WarehouseId = ItemStock.WarehouseId
                                AND IFNULL(iso.AttributeCode, '') = ItemStock.AttributeCode
                        GROUP BY iso.ItemKeyId, iso.WarehouseId, iso.AttributeCode;";
            }
            else
            {
                // Returns every stored row of each item on the document, across all warehouses and
                // attribute codes, provided the item exists in Items. The join to DocumentsBodys
                // repeats a row once per matching document line, and the loop below keeps only the
                // first.
                query = @"SELECT 
                            ItemStock.* 
                        FROM 
                            ItemStock 
                        INNER JOIN 
                            Items ON ItemStock.ItemKeyId=Items.KeyId
                        INNER JOIN 
                            DocumentsBodys ON ItemStock.ItemKeyId=DocumentsBodys.ItemKeyId
                        WHERE 
                            DocumentsBodys.DocumentGuid=@p_guid;";
            }


            DbParameter[] parameters = new DbParameter[1];
            ItemStock itemStock = null;
            // Both query variants use the same single @p_guid parameter, so one array serves
            // either branch.
            parameters[0] = _currentDb.CreateParameter("@p_guid", documentGuid);

            DataTable dt = _currentDb.GetDataTable(query, parameters);
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // GetFromDataRow reads the ItemStock columns, which both query variants select
                    // first.
                    itemStock = GetFromDataRow(dr, false);
                    if (OnTaxPointDate)
                    {
                        // Read by column name because the alias follows the ItemStock columns, and
                        // it overrides the stored quantity with the dated sum.
                        itemStock.AvailableQuantity = StringUtils.StringToDecimal(dr["QuantityOnDate"]);
                    }
                    // Rows for the same item and attribute code but different warehouses share
                    // this key and land in one inner map.
                    string key = itemStock.GetUniqueKey(false);
                    // The first row for a key creates its warehouse map. A later row for an
                    // existing key and warehouse is dropped, which absorbs the duplicates the
                    // joins produce.
                    if (!retDict.ContainsKey(key))
                    {
                        Dictionary<int, ItemStock> itemStockByWarehouse = new Dictionary<int, ItemStock>();
                        itemStockByWarehouse.Add(itemStock.WarehouseId, itemStock);
                        retDict.Add(key, itemStockByWarehouse);
                    }
                    else
                    {
                        Dictionary<int, ItemStock> itemStockByWarehouse = retDict[key];
                        if (!itemStockByWarehouse.ContainsKey(itemStock.WarehouseId))
                        {
                            itemStockByWarehouse.Add(itemStock.WarehouseId, itemStock);
                        }
                    }
                }
            }
            return retDict;
        }

        #endregion
    }
}
