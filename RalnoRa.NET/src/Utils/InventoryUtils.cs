/*
 * Builds the SQL that lists stock-controlled items of a few item types with their stock movements
 * up to an inventory date, then folds the resulting rows into one InventoryGlobalExistenceData per
 * item key. GetInventoryQuery returns the text with the date and warehouse placeholders left for
 * the caller to bind. After the query runs, FillDataFromDataTable walks the rows in the query's
 * order. The first row for a key fills item, body and stock fields through the three private Fill
 * helpers. Each later row adds its quantities and updates a per-warehouse record of quantity and
 * cost prices, from which the entry's stock values and average cost are recomputed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Utils
{
    public static class InventoryUtils
    {
        /// <summary>
        /// Overload that passes a null warehouse placeholder, so the query covers movements in all
        /// warehouses.
        /// </summary>
        public static string GetInventoryQuery(int itemGroupId, string inventoryDateParamHolder, int itemCategoryId)
        {
            return GetInventoryQuery(null, itemGroupId, inventoryDateParamHolder, itemCategoryId);
        }

        /// <summary>
        /// Builds the query from text fragments: a group filter, an optional warehouse condition,
        /// the date placeholder and a category join. Both ParamHolder strings are spliced into the
        /// SQL verbatim, so they must be parameter names or expressions that the command executing
        /// it binds.
        /// </summary>
        public static string GetInventoryQuery(string warehouseIdParamHolder, int itemGroupId, 
            string inventoryDateParamHolder, int itemCategoryId)
        {
              // With itemGroupId 0 or negative the filter keeps every item with a non-negative
              // group; a positive id such as 7 becomes "Items.GroupId = 7".
              string itemGroupIdWhere = "Items.GroupId >= 0";

            if (itemGroupId > 0)
            {
                itemGroupIdWhere = string.Format("Items.GroupId = {0}", itemGroupId);             
            }            

            string warehouseIdsToFilter = string.Empty;
            // A null or empty placeholder adds no warehouse condition to the stock subquery.
            if (!string.IsNullOrEmpty(warehouseIdParamHolder))
            {
                warehouseIdsToFilter = "AND iso.WarehouseId = " + warehouseIdParamHolder;
            }

            // Items LEFT JOIN the movement subquery, so an item with no movements up to the date
            // still yields one row with NULL stock columns. In the subquery, StockFlow 2 negates
            // every quantity, so adding rows gives net stock. IgnoreCostPrices is true for a
            // StockFlow 2 row whose body has a destination warehouse above 0 that differs from the
            // origin. Row order by body date and then stock flow matters to FillDataFromDataTable,
            // where each later row overwrites LastCostPrice. The <<ITEMCATEGORIES>> marker is
            // replaced below.
            string getAllItemsTotalNewStock = @"SELECT 
                                Items.KeyId AS ItemKeyId,
                                IFNULL(stock.AttributeCode, '') AS AttributeCode,
                                Items.shortname1 AS Shortname,
                                Items.Description AS Description,
                                Items.UnitOfSale AS UnitOfSale,
                                Items.GroupId AS Family,
                                Items.barcode AS Barcode,
                                Items.PurchasePrice AS PurchasePrice,
                                Items.PurchaseNetPrice AS PurchaseNetPrice,
                                Items.RetailPrice1 AS RetailPrice1,
                                Items.RetailPrice2 AS RetailPrice2,
                                Items.RetailPrice3 AS RetailPrice3,
                                Items.RetailPrice4 AS RetailPrice4,
                                Items.RetailPrice5 AS RetailPrice5,
                                Items.NetPrice1 AS NetPrice1,
                                Items.NetPrice2 AS NetPrice2,
                                Items.NetPrice3 AS NetPrice3,
                                Items.NetPrice4 AS NetPrice4,
                                Items.NetPrice5 AS NetPrice5,
                                Items.StockType,
                                stock.WarehouseId,
                                stock.IgnoreCostPrices,
                                stock.BodyId,
                                stock.BodyTaxPointDate,
                                stock.AverageCostPrice,
                                stock.LastCostPrice,
                                stock.QuantityPresent,
                                stock.CustomerOrderQuantity,
                                stock.CustomerConsignmentQuantity,
                                stock.SupplierOrderQuantity,
                                stock.SupplierConsignmentQuantity
                            FROM
                                items AS Items
                                <<ITEMCATEGORIES>>
                                    LEFT JOIN
                                (SELECT 
                                    iso.ItemKeyId,
                                    iso.WarehouseId,
                                    IFNULL(Attribs.StockAttributeCode, '') AS AttributeCode,
                                    db.Id AS BodyId,
                                    db.TaxPointDate AS BodyTaxPointDate,
                                    db.AverageCostPrice,
                                    db.LastCostPrice,
                                    CASE
                                        WHEN
                                            db.DestinationWarehouse > 0
                                                AND db.OriginWarehouse <> db.DestinationWarehouse
                                                AND iso.StockFlow = 2
                                        THEN
                                            TRUE
                                        ELSE FALSE
                                    END AS IgnoreCostPrices,
                                    CASE
                                        WHEN iso.StockFlow = 2 THEN - iso.Quantity
                                        ELSE iso.Quantity
                                    END AS QuantityPresent,
                                    CASE
                                        WHEN iso.StockFlow = 2 THEN - iso.CustomerOrderQuantity
                                        ELSE iso.CustomerOrderQuantity
                                    END AS CustomerOrderQuantity,
                                    CASE
                                        WHEN iso.StockFlow = 2 THEN - iso.CustomerConsignmentQuantity
                                        ELSE iso.CustomerConsignmentQuantity
                                    END AS CustomerConsignmentQuantity,
                                    CASE
                                        WHEN iso.StockFlow = 2 THEN - iso.SupplierOrderQuantity
                                        ELSE iso.SupplierOrderQuantity
                                    END AS SupplierOrderQuantity,
                                    CASE
                                        WHEN iso.StockFlow = 2 THEN - iso.SupplierConsignmentQuantity
                                        ELSE iso.SupplierConsignmentQuantity
                                    END AS SupplierConsignmentQuantity,
                                    iso.StockFlow AS ISOStockFlow
                                FROM
                                    itemstockorders AS iso
                                LEFT JOIN documentsbodys AS db ON iso.detailGuid = db.Guid
                                LEFT JOIN itemattributedetails AS Attribs ON iso.documentGuid = attribs.DocumentGuid
                                    AND iso.detailGuid = attribs.detailGuid
                                WHERE
                                    DATE(iso.TaxPointDate) <= DATE(" + inventoryDateParamHolder + @") " + warehouseIdsToFilter+ @") AS stock ON items.KeyId = stock.ItemKeyId
                            WHERE
                                items.ItemType IN (0 , 1, 2, 11, 18)
                                AND items.StockControl = 1
                                AND " + itemGroupIdWhere + @"
                            ORDER BY stock.BodyTaxPointDate, stock.isoStockFlow;";
            
            // Category 0 removes the marker; any other value, negative included, inner-joins
            // ItemCategoriesReference so only items linked to that category remain.
            if (itemCategoryId == 0)
            {
                getAllItemsTotalNewStock = getAllItemsTotalNewStock.Replace("<<ITEMCATEGORIES>>", string.Empty);
            }
            else
            {
                getAllItemsTotalNewStock = getAllItemsTotalNewStock.Replace("<<ITEMCATEGORIES>>", $"INNER JOIN ItemCategoriesReference ON ItemCategoriesReference.ItemKeyId = Items.KeyId AND ItemCategoriesReference.ItemCategoriesId = {itemCategoryId} ");
            }
            return getAllItemsTotalNewStock;
        }

        /// <summary>
        /// Merges query rows into one entry per ItemUniqueKey, returned in the order keys first
        /// appear. Any exception, including one from a null table, is logged and the entries built
        /// so far are returned, so a failure yields a partial or empty list rather than an error.
        /// </summary>
        public static List<InventoryGlobalExistenceData> FillDataFromDataTable(DataTable dataTable)
        {
            List<InventoryGlobalExistenceData> dataToReturn = new List<InventoryGlobalExistenceData>();
            // Maps each key to the same object held in dataToReturn, so later rows update the
            // returned entry in place.
            Dictionary<string, InventoryGlobalExistenceData> existingItemsInventoryData = new Dictionary<string, InventoryGlobalExistenceData>();
           
            try
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow dr = dataTable.Rows[i];

                    // A fresh object per row; for a repeat key it only carries that row's values
                    // to be added into the stored entry.
                    InventoryGlobalExistenceData data = new InventoryGlobalExistenceData();

                    if (!dr.IsNull("ItemKeyId"))
                    {
                        // Field<string> requires the column to hold a string; another type throws,
                        // and the catch below ends the whole merge.
                        data.ItemKeyId = dr.Field<string>("ItemKeyId");                       
                    }

                    if (!dr.IsNull("attributecode"))
                    {
                        // DataRow lookup falls back to a case-insensitive match, so the lowercase
                        // name finds the query's AttributeCode column.
                        data.AttributeCode = dr["attributecode"].ToString();
                    }

                    // At this point only ItemKeyId and AttributeCode have been read from the row.
                    if (!existingItemsInventoryData.ContainsKey(data.ItemUniqueKey()))
                    {
                        // A first row for an item that has attributes but no attribute code is
                        // dropped; a later row with that key is again treated as a first row,
                        // because nothing was stored for it.
                        if ((data.Item == null)
                            || (!data.Item.AttributeInfo.HasAttributes)
                            || (!string.IsNullOrEmpty(data.AttributeCode)))
                        {
                            FillItemInfo(dr, data);
                            FillBodyInfo(dr, data);
                            FillStockInfo(dr, data);

                            // PCU is quantity times last cost; PCM is quantity times average cost
                            // only for positive quantity, otherwise the average cost is reset to
                            // 0. For example 10 units at average 5 and last 6 give PCM 50 and PCU
                            // 60.
                            data.PCUValueExisting = data.AvailableQuantity * data.LastCostPrice;

                            if (data.AvailableQuantity > 0)
                            {
                                data.PCMValueExisting = data.AvailableQuantity * data.AverageCostPrice;
                            }
                            else
                            {
                                data.AverageCostPrice = 0;
                            }

                            // Starts the per-warehouse record with this row's body, date, quantity
                            // and prices; later rows for the same warehouse accumulate into it.
                            data.InfoAverageAndLastCostPriceByWarehouse.Add(data.WarehouseId,
                                new InfoAverageAndLastCostPrice(data.BodyId, data.TaxPointDate, data.AvailableQuantity, data.AverageCostPrice, data.LastCostPrice));

                            existingItemsInventoryData.Add(data.ItemUniqueKey(), data);

                            dataToReturn.Add(data);
                        }
                    }
                    else 
                    {
                        // Item fields are not read for repeat rows; the stored entry already has
                        // them.
                        FillBodyInfo(dr, data);
                        FillStockInfo(dr, data);

                        InventoryGlobalExistenceData dataToUpdate = existingItemsInventoryData[data.ItemUniqueKey()];
                                                
                        // Quantities arrive already signed by the query, so plain addition nets
                        // incoming and outgoing movements.
                        dataToUpdate.AvailableQuantity += data.AvailableQuantity;
                        dataToUpdate.CustomerConsignmentQuantity += data.CustomerConsignmentQuantity;
                        dataToUpdate.CustomerOrderQuantity += data.CustomerOrderQuantity;
                        dataToUpdate.SupplierConsignmentQuantity += data.SupplierConsignmentQuantity;
                        dataToUpdate.SupplierOrderQuantity += data.SupplierOrderQuantity;

                        // The entry-level last cost comes from whichever row is processed last,
                        // regardless of warehouse or IgnoreCostPrices.
                        dataToUpdate.LastCostPrice = data.LastCostPrice;

                        InfoAverageAndLastCostPrice infoAverageAndLastCostPriceToUpdate;
                        // Warehouse already seen for this key: add the quantity and decide whether
                        // this row is the newest movement there.
                        if (dataToUpdate.InfoAverageAndLastCostPriceByWarehouse.ContainsKey(data.WarehouseId))
                        {   
                            infoAverageAndLastCostPriceToUpdate = dataToUpdate.InfoAverageAndLastCostPriceByWarehouse[data.WarehouseId];
                            infoAverageAndLastCostPriceToUpdate.CurrentQuantity += data.AvailableQuantity;

                            // A row dated before the stored maximum changes only the quantity. A
                            // later date, or the same date with a higher BodyId, takes over BodyId
                            // and, unless IgnoreCostPrices is set, both cost prices;
                            // MaxTaxPointDate then moves to the row date. With stored BodyId 40 on
                            // that date, a row with BodyId 42 replaces the prices and one with 38
                            // does not.
                            if (infoAverageAndLastCostPriceToUpdate.MaxTaxPointDate <= data.TaxPointDate)
                            {
                                if (infoAverageAndLastCostPriceToUpdate.MaxTaxPointDate < data.TaxPointDate
                                        || (infoAverageAndLastCostPriceToUpdate.MaxTaxPointDate == data.TaxPointDate
                                                && infoAverageAndLastCostPriceToUpdate.BodyId < data.BodyId))
                                {
                                    infoAverageAndLastCostPriceToUpdate.BodyId = data.BodyId;
                                    
                                    if (!data.IgnoreCostPrices)
                                    {
                                        infoAverageAndLastCostPriceToUpdate.LastCostPrice = data.LastCostPrice;
                                        infoAverageAndLastCostPriceToUpdate.AverageCostPrice = data.AverageCostPrice;
                                    }
                                }

                                infoAverageAndLastCostPriceToUpdate.MaxTaxPointDate = data.TaxPointDate;
                            }

                            if (data.AvailableQuantity <= 0)
                            {
                                data.AverageCostPrice = 0;
                            }
                        }
                        else
                        {
                            // First row for this warehouse: a non-positive quantity stores an
                            // average cost of 0 in the new record.
                            if (data.AvailableQuantity <= 0)
                            {
                                data.AverageCostPrice = 0;
                            }
                            dataToUpdate.InfoAverageAndLastCostPriceByWarehouse.Add(data.WarehouseId,
                                new InfoAverageAndLastCostPrice(data.BodyId, data.TaxPointDate, data.AvailableQuantity, data.AverageCostPrice, data.LastCostPrice));
                        }

                        // Totals are rebuilt from every warehouse record after each repeat row
                        // instead of being adjusted incrementally.
                        dataToUpdate.PCMValueExisting= 0;
                        dataToUpdate.PCUValueExisting = 0;
                        decimal positiveQuantity = 0;
                                                
                        foreach (InfoAverageAndLastCostPrice infoAverageAndLastCostPrice in dataToUpdate.InfoAverageAndLastCostPriceByWarehouse.Values)
                        { 
                            // The temporary row object holds each warehouse's values before they
                            // are added to the totals.
                            data.PCUValueExisting = infoAverageAndLastCostPrice.CurrentQuantity * infoAverageAndLastCostPrice.LastCostPrice;

                            // Only warehouses with positive stock add to PCM and to the divisor; a
                            // non-positive one has its stored average reset to 0, which stays for
                            // later rows.
                            if (infoAverageAndLastCostPrice.CurrentQuantity > 0)
                            {
                                data.PCMValueExisting = infoAverageAndLastCostPrice.CurrentQuantity * infoAverageAndLastCostPrice.AverageCostPrice;
                                positiveQuantity += infoAverageAndLastCostPrice.CurrentQuantity;
                            }
                            else
                            {
                                data.PCMValueExisting = 0;
                                infoAverageAndLastCostPrice.AverageCostPrice = 0;
                            }

                            dataToUpdate.PCMValueExisting += data.PCMValueExisting;
                            dataToUpdate.PCUValueExisting += data.PCUValueExisting;
                        }
                        // Average cost is total PCM over the positive quantity. Warehouse 1 with
                        // 10 units at average 5 and last 6 and warehouse 2 with 4 units at average
                        // 7 and last 8 give PCM 78, PCU 92 and average 78 / 14, about 5.57.
                        if (dataToUpdate.AvailableQuantity > 0)
                        {
                            dataToUpdate.AverageCostPrice = dataToUpdate.PCMValueExisting / positiveQuantity;
                        }
                        else
                        {
                            dataToUpdate.AverageCostPrice = 0;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }

            return dataToReturn;
        }

        /// <summary>
        /// Copies item columns onto the entry; a NULL column leaves its field unchanged. For an
        /// item with attributes and an attribute code, the prices read here are then replaced by
        /// attribute-specific ones.
        /// </summary>
        private static void FillItemInfo(DataRow dr, InventoryGlobalExistenceData data)
        {
            if (!dr.IsNull("Shortname"))
            {
                data.ItemShortName = dr.Field<string>("Shortname");
            }

            if (!dr.IsNull("Description"))
            {
                data.ItemDescription = dr.Field<string>("Description");
            }

            if (!dr.IsNull("UnitOfSale"))
            {
                data.UnitOfSale = dr.Field<int>("UnitOfSale");
            }

            if (!dr.IsNull("Family"))
            {
                data.FamilyId = dr.Field<int>("Family");

                // A family id with no matching group in GlobalVars.GlobalListItemGroups leaves
                // FamilyDescription unset.
                ItemGroupBE itemGroup = GlobalVars.GlobalListItemGroups.FirstOrDefault(x => x.Id == data.FamilyId);
                if (itemGroup != null)
                {
                    data.FamilyDescription = itemGroup.Description;
                }
            }

            if (!dr.IsNull("StockType"))
            {
                data.StockType = dr.Field<int>("StockType");
            }

            if (!dr.IsNull("Barcode"))
            {
                data.Barcode = dr.Field<string>("Barcode");
            }

            decimal decimalAux;

            // Prices pass through their string form and StringUtils.TryGetDecimal; when parsing
            // fails the field keeps its current value.
            if (!dr.IsNull("PurchasePrice") && StringUtils.TryGetDecimal(dr["PurchasePrice"].ToString(), out decimalAux))
            {
                data.PurchasePrice = decimalAux;
            }

            if (!dr.IsNull("PurchaseNetPrice") && StringUtils.TryGetDecimal(dr["PurchaseNetPrice"].ToString(), out decimalAux))
            {
                data.PurchaseNetPrice = decimalAux;
            }

            if (!dr.IsNull("RetailPrice1") && StringUtils.TryGetDecimal(dr["RetailPrice1"].ToString(), out decimalAux))
            {
                data.RetailPrice1 = decimalAux;
            }

            if (!dr.IsNull("RetailPrice2") && StringUtils.TryGetDecimal(dr["RetailPrice2"].ToString(), out decimalAux))
            {
                data.RetailPrice2 = decimalAux;
            }

            if (!dr.IsNull("RetailPrice3") && StringUtils.TryGetDecimal(dr["RetailPrice3"].ToString(), out decimalAux))
            {
                data.RetailPrice3 = decimalAux;
            }

            if (!dr.IsNull("RetailPrice4") && StringUtils.TryGetDecimal(dr["RetailPrice4"].ToString(), out decimalAux))
            {
                data.RetailPrice4 = decimalAux;
            }

            if (!dr.IsNull("RetailPrice5") && StringUtils.TryGetDecimal(dr["RetailPrice5"].ToString(), out decimalAux))
            {
                data.RetailPrice5 = decimalAux;
            }

            if (!dr.IsNull("NetPrice1") && StringUtils.TryGetDecimal(dr["NetPrice1"].ToString(), out decimalAux))
            {
                data.NetPrice1 = decimalAux;
            }

            if (!dr.IsNull("NetPrice2") && StringUtils.TryGetDecimal(dr["NetPrice2"].ToString(), out decimalAux))
            {
                data.NetPrice2 = decimalAux;
            }

            if (!dr.IsNull("NetPrice3") && StringUtils.TryGetDecimal(dr["NetPrice3"].ToString(), out decimalAux))
            {
                data.NetPrice3 = decimalAux;
            }

            if (!dr.IsNull("NetPrice4") && StringUtils.TryGetDecimal(dr["NetPrice4"].ToString(), out decimalAux))
            {
                data.NetPrice4 = decimalAux;
            }

            if (!dr.IsNull("NetPrice5") && StringUtils.TryGetDecimal(dr["NetPrice5"].ToString(), out decimalAux))
            {
                data.NetPrice5 = decimalAux;
            }

            // Barcode type 4 with attributes builds the barcode from the base barcode and the
            // attributes through the mask manager.
            if (data.Item != null && data.Item.BarcodeType == 4 && data.Attributes != null)
            {
                data.Barcode = GlobalVars.ItemAttributeMaskManager.GetBarcode(data.Barcode, data.Attributes);
            }

            // Overwrites all twelve prices read above from the attribute price info, using only
            // the price-related attribute elements: tier 0 supplies the purchase pair and tiers 1
            // to 5 the net and retail pairs.
            if (data.Item != null && data.Item.AttributeInfo.HasAttributes && !string.IsNullOrEmpty(data.AttributeCode))
            {
                ItemDocAttributeInfo itemDocAttributeInfo = new ItemDocAttributeInfo();

                ItemAttributeInfo itemAttributeInfo = data.Item.AttributeInfo;

                itemDocAttributeInfo.Attributes = data.Attributes;

                List<ItemAttributeElement> attributesDTUPrices = itemDocAttributeInfo.GetElements(itemAttributeInfo.GetPriceAttributes());

                RalnoRa.Entities.CommonStructures.Price price = data.Item.AttributeInfo.AttributePriceInfo.GetPrice(0, attributesDTUPrices);

                data.PurchaseNetPrice = price.NetPrice;
                data.PurchasePrice = price.TaxIncludedPrice;

                price = data.Item.AttributeInfo.AttributePriceInfo.GetPrice(1, attributesDTUPrices);
                data.NetPrice1 = price.NetPrice;
                data.RetailPrice1 = price.TaxIncludedPrice;

                price = data.Item.AttributeInfo.AttributePriceInfo.GetPrice(2, attributesDTUPrices);
                data.NetPrice2 = price.NetPrice;
                data.RetailPrice2 = price.TaxIncludedPrice;

                price = data.Item.AttributeInfo.AttributePriceInfo.GetPrice(3, attributesDTUPrices);
                data.NetPrice3 = price.NetPrice;
                data.RetailPrice3 = price.TaxIncludedPrice;

                price = data.Item.AttributeInfo.AttributePriceInfo.GetPrice(4, attributesDTUPrices);
                data.NetPrice4 = price.NetPrice;
                data.RetailPrice4 = price.TaxIncludedPrice;

                price = data.Item.AttributeInfo.AttributePriceInfo.GetPrice(5, attributesDTUPrices);
                data.NetPrice5 = price.NetPrice;
                data.RetailPrice5 = price.TaxIncludedPrice;
            }
        }

        /// <summary>
        /// Reads body id and tax point date; NULLs, as on an item with no movements, leave both
        /// fields unset.
        /// </summary>
        private static void FillBodyInfo(DataRow dr, InventoryGlobalExistenceData data)
        {
            if (!dr.IsNull("BodyId"))
            {
                data.BodyId = dr.Field<int>("BodyId");
            }

            if (!dr.IsNull("BodyTaxPointDate"))
            {
                data.TaxPointDate = Convert.ToDateTime(dr["BodyTaxPointDate"]);
            }
        }

        /// <summary>
        /// Reads warehouse, signed quantities, cost prices and the IgnoreCostPrices flag; NULL or
        /// unparsable values leave their fields unset.
        /// </summary>
        private static void FillStockInfo(DataRow dr, InventoryGlobalExistenceData data)
        {
            if (!dr.IsNull("WarehouseId"))
            {
                data.WarehouseId = dr.Field<int>("WarehouseId");
            }

            decimal decimalAux;

            if (!dr.IsNull("QuantityPresent") && StringUtils.TryGetDecimal(dr["QuantityPresent"].ToString(), out decimalAux))
            {
                data.AvailableQuantity = decimalAux;
            }
            if (!dr.IsNull("CustomerOrderQuantity") && StringUtils.TryGetDecimal(dr["CustomerOrderQuantity"].ToString(), out decimalAux))
            {
                data.CustomerOrderQuantity = decimalAux;
            }
            if (!dr.IsNull("CustomerConsignmentQuantity") && StringUtils.TryGetDecimal(dr["CustomerConsignmentQuantity"].ToString(), out decimalAux))
            {
                data.CustomerConsignmentQuantity = decimalAux;
            }
            if (!dr.IsNull("SupplierOrderQuantity") && StringUtils.TryGetDecimal(dr["SupplierOrderQuantity"].ToString(), out decimalAux))
            {
                data.SupplierOrderQuantity = decimalAux;
            }
            if (!dr.IsNull("SupplierConsignmentQuantity") && StringUtils.TryGetDecimal(dr["SupplierConsignmentQuantity"].ToString(), out decimalAux))
            {
                data.SupplierConsignmentQuantity = decimalAux;
            }
            if (!dr.IsNull("AverageCostPrice") && StringUtils.TryGetDecimal(dr["AverageCostPrice"].ToString(), out decimalAux))
            {
                data.AverageCostPrice = decimalAux;
            }
            if (!dr.IsNull("LastCostPrice") && StringUtils.TryGetDecimal(dr["LastCostPrice"].ToString(), out decimalAux))
            {
                data.LastCostPrice = decimalAux;
            }
            if (!dr.IsNull("IgnoreCostPrices"))
            {
                // Convert.ToBoolean accepts a boolean or a numeric value, nonzero meaning true.
                data.IgnoreCostPrices = Convert.ToBoolean(dr["IgnoreCostPrices"]);
            }
        }
    }
}
