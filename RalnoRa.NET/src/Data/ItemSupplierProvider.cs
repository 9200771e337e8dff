/*
 * Reads and writes the itemsupplier table, where each row links an item to a supplier with that
 * supplier's item code and the prices, discounts and last purchase document seen for it. Every
 * query goes through the DbUniversal held in _currentDb, and every row read becomes an
 * ItemSupplier through GetFromDataRow. UpdateItemSupplierInfo is the main writer. It takes a
 * purchase document, first clears rows left by an earlier save of that same document, then works
 * through each line: it derives unit prices, may push a new purchase price onto the item or its
 * attribute price, tidies duplicate supplier rows and finally calls Exists and Save. The
 * HasPosteriorPrices checks compare CostPriceDate with the line's tax point date, so a document
 * dated earlier than stored data does not overwrite newer prices.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Entities.CommonStructures;
using RalnoRa.Utils;
using RalnoRa.Data.Providers;
using RalnoRa.Framework;
using RalnoRa.Business;

namespace RalnoRa.Data
{
    /// <summary>
    /// Serves ItemSupplier rows by a single text key and by item, supplier or whole table. Most
    /// public methods log a failure through Log.Write and then rethrow it, so callers still see the
    /// exception.
    /// </summary>
    public class ItemSupplierProvider : IEntityProvider<ItemSupplier>, IEntityProvider<ItemSupplier, string>
    {
        /// <summary>
        /// The database used by every query in the instance; it is set once in a constructor and
        /// never replaced.
        /// </summary>
        DbUniversal _currentDb;

        #region Constructors
        public ItemSupplierProvider()
        {
            // Takes whatever Db.CurrentDatabase is at construction time, so a provider built
            // before the current database changes keeps using the old one.
            this._currentDb = Db.CurrentDatabase;
        }

        public ItemSupplierProvider(DbUniversal context)
        {
            // Lets a caller share its own DbUniversal, for example so that these statements run on
            // the same connection as the caller's other work.
            this._currentDb = context;
        }
        #endregion

        #region Auxiliar Methods
        /// <summary>
        /// Maps one result row to an ItemSupplier. Each column is read only when it is not DBNull,
        /// so a NULL column leaves the entity's default value in place. DataRow.IsNull(string)
        /// throws when the column is missing, so the row must come from a query that returns all of
        /// these columns, as the SELECT * queries here do.
        /// </summary>
        private ItemSupplier GetFromDataRow(DataRow dr)
        {
            ItemSupplier item = new ItemSupplier();
            if (!dr.IsNull("ItemId"))
                item.ItemId = dr["ItemId"].ToString();
            if (!dr.IsNull("SupplierId"))
                item.SupplierId = dr["SupplierId"].ToString();
            if (!dr.IsNull("SupplierItemId"))
                item.SupplierItemId = dr["SupplierItemId"].ToString();
            if (!dr.IsNull("NetPrice"))
                item.NetPrice = dr["NetPrice"].ToString().StringToDecimal();
            if (!dr.IsNull("RetailPrice"))
                item.RetailPrice = dr["RetailPrice"].ToString().StringToDecimal();
            if (!dr.IsNull("CostPriceDate"))
                item.CostPriceDate = Convert.ToDateTime(dr["CostPriceDate"].ToString());
            if (!dr.IsNull("CurrencyKeyId"))
                item.CurrencyKeyId = dr["CurrencyKeyId"].ToString();
            if (!dr.IsNull("CurrencyRate"))
                item.CurrencyRate = dr["CurrencyRate"].ToString().StringToDecimal();
            if (!dr.IsNull("Discount1"))
                item.Discount1 = dr["Discount1"].ToString().StringToDecimal();
            if (!dr.IsNull("Discount2"))
                item.Discount2 = dr["Discount2"].ToString().StringToDecimal();
            if (!dr.IsNull("Discount3"))
                item.Discount3 = dr["Discount3"].ToString().StringToDecimal();
            if (!dr.IsNull("MinOrder"))
                item.MinOrder = dr["MinOrder"].ToString().StringToDecimal();
            if (!dr.IsNull("LastDocSeries"))
                item.LastDocSeries = Convert.ToInt32(dr["LastDocSeries"].ToString());
            if (!dr.IsNull("LastDocType"))
                item.LastDocType = dr["LastDocType"].ToString();
            if (!dr.IsNull("LastDocNumber"))
                item.LastDocNumber = Convert.ToInt32(dr["LastDocNumber"].ToString());
            if (!dr.IsNull("LastQuantity"))
                item.LastQuantity = dr["LastQuantity"].ToString().StringToDecimal();
            if (!dr.IsNull("LastNetAmount"))
                item.LastNetAmount = dr["LastNetAmount"].ToString().StringToDecimal();
            if (!dr.IsNull("UnitOfMeasure"))
                item.UnitOfMeasure = Convert.ToInt32(dr["UnitOfMeasure"].ToString());
            if (!dr.IsNull("ItemAttributes"))
                item.ItemAttributes = ItemAttributeElement.FromKey(dr["ItemAttributes"].ToString());
            return item;
        }

        /// <summary>
        /// Runs a query and maps every returned row. Without parameters it calls the parameterless
        /// GetDataTable overload. A null table gives an empty list, never null.
        /// </summary>
        private List<ItemSupplier> GetFromDataTable(string sqlCommandText, IDbDataParameter[] param = null)
        {
            var list = new List<ItemSupplier>();
            DataTable dt;
            if (param != null)
                dt = this._currentDb.GetDataTable(sqlCommandText, param);
            else
                dt = this._currentDb.GetDataTable(sqlCommandText);
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    ItemSupplier item = GetFromDataRow(dr);
                    list.Add(item);
                }
            }
            return list;
        }
        #endregion

        #region Interface Methods

        /// <summary>
        /// The row whose table Id is the key given as text, or null when there is none.
        /// </summary>
        public ItemSupplier Get(string id)
        {
            try
            {
                // The id is bound as a parameter rather than concatenated into the SQL text.
                IDbDataParameter[] param = { this._currentDb.CreateParameter("@p_id", id) };
                List<ItemSupplier> list = GetFromDataTable("SELECT * FROM itemsupplier WHERE Id = @p_id;", param);

                // Only the first row is returned if several match; an empty result gives null.
                return list.Count > 0 ? list[0] : null;
            }
            catch (Exception e)
            {
                // The whole exception is logged here, while GetAll and the other list methods log
                // only e.Message.
                Log.Write(e);
                throw e;
            }
        }

        /**
         * Retorna a lista de todos os ItemSupplier
         * */
        public List<ItemSupplier> GetAll()
        {
            // The list starts empty, but on failure the method rethrows, so an empty list returned
            // here always means the table had no rows.
            List<ItemSupplier> list = new List<ItemSupplier>();

            try
            {
                string sqlCommandText = "SELECT * FROM itemsupplier";
                list = GetFromDataTable(sqlCommandText);
            }
            catch (Exception e)
            {
                Log.Write(e.Message);
                throw e;
            }
            return list;
        }

        /**
         * Elimina da tabela o registo correspondente a ItemSupplier em causa.
         * */
        public bool Delete(ItemSupplier Entity)
        {
            // Matches on item, supplier and supplier item code only. Every attribute variant
            // sharing those three values is removed together.
            DbParameter[] param = new DbParameter[3];
            string sqlCommandText = "DELETE FROM itemsupplier " +
                "WHERE ItemId = @p_itemId " +
                "AND SupplierId = @p_supplierId " +
                "AND SupplierItemId = @p_supplierItemId;";

            try
            {
                param[0] = this._currentDb.CreateParameter("@p_itemId", Entity.ItemId);
                param[1] = this._currentDb.CreateParameter("@p_supplierId", Entity.SupplierId);
                param[2] = this._currentDb.CreateParameter("@p_supplierItemId", Entity.SupplierItemId);
                this._currentDb.ExecuteCommand(sqlCommandText, param);
                // Returns true whether or not any row matched; failures surface as exceptions,
                // never as false.
                return true;
            }
            catch (Exception e)
            {
                Log.Write(e);
                throw e;
            }
        }

        /// <summary>
        /// Removes every supplier link of one item, across all suppliers and attributes.
        /// </summary>
        public bool DeleteFromItem(string itemKeyId)
        {
            DbParameter[] param = new DbParameter[1];
            string sqlCommandText = "DELETE FROM itemsupplier WHERE ItemId = @p_itemId;";

            try
            {
                param[0] = this._currentDb.CreateParameter("@p_itemId", itemKeyId);
                this._currentDb.ExecuteCommand(sqlCommandText, param);
                return true;
            }
            catch (Exception e)
            {
                Log.Write(e);
                throw e;
            }

        }

        public void DeleteFromSupplier(string SupplierKeyId)
        {
            DbParameter[] param = new DbParameter[] {
                  this._currentDb.CreateParameter("@p_supplierId", SupplierKeyId)
            };
            // Same pattern as DeleteFromItem but keyed on the supplier. It returns nothing, so
            // callers learn of failure only through the rethrown exception.
            string sqlCommandText = "DELETE FROM ItemSupplier WHERE SupplierId = @p_supplierId;";

            try
            {
                _currentDb.ExecuteCommand(sqlCommandText, param);
            }
            catch (Exception e)
            {
                Log.Write(e);
                throw e;
            }

        }

        /// <summary>
        /// Empties the whole table with no filter.
        /// </summary>
        public bool DeleteAll()
        {
            string sqlCommandText = "DELETE FROM ItemSupplier;";
            try
            {
                _currentDb.ExecuteCommand(sqlCommandText);
                return true;
            }
            catch (Exception e)
            {
                Log.Write(e);
                throw e;
            }

        }

        /**
         * Insere ou atualiza na tabela o registo correspondente a ItemSupplier em causa.
         * */
        public bool Save(ItemSupplier Entity, bool isNew)
        {
            // isNew picks between INSERT and UPDATE. The method does not check whether a row
            // already exists, so callers decide this, as UpdateItemSupplierInfo does with Exists.
            // It returns true on success and otherwise throws.
            try
            {
                DbParameter[] param;
                string sqlCommandText;
                if (isNew)
                {
                    param = new DbParameter[19];
                    sqlCommandText = "INSERT INTO itemsupplier (ItemId, SupplierId, SupplierItemId, NetPrice, RetailPrice, CostPriceDate, CurrencyKeyId, CurrencyRate, Discount1, Discount2, Discount3, MinOrder, LastDocSeries, LastDocType, LastDocNumber, LastQuantity, LastNetAmount, UnitOfMeasure, ItemAttributes ) VALUES " +
                        "(@p_itemId, @p_supplierId, @p_supplierItemId, @p_netPrice, @p_retailPrice, @p_costPriceDate, @p_currencyKeyId, @p_currencyRate, @p_discount1, @p_discount2, @p_discount3, @p_minOrder, @p_lastDocSeries, @p_lastDocType, @p_lastDocNumber, @p_lastQuantity, @p_lastNetAmount, @p_unitOfMeasure, @p_itemAttributes )";

                    param[0] = this._currentDb.CreateParameter("@p_itemId", Entity.ItemId);
                    param[1] = this._currentDb.CreateParameter("@p_supplierId", Entity.SupplierId);
                    // On insert, a null SupplierItemId is written as an empty string instead of
                    // NULL. The next lines do the same for LastDocType.
                    param[2] = this._currentDb.CreateParameter("@p_supplierItemId", Entity.SupplierItemId ?? string.Empty);
                    param[3] = this._currentDb.CreateParameter("@p_netPrice", Entity.NetPrice);
                    param[4] = this._currentDb.CreateParameter("@p_retailPrice", Entity.RetailPrice);
                    param[5] = this._currentDb.CreateParameter("@p_costPriceDate", Entity.CostPriceDate);
                    param[6] = this._currentDb.CreateParameter("@p_currencyKeyId", Entity.CurrencyKeyId);
                    param[7] = this._currentDb.CreateParameter("@p_currencyRate", Entity.CurrencyRate);
                    param[8] = this._currentDb.CreateParameter("@p_discount1", Entity.Discount1);
                    param[9] = this._currentDb.CreateParameter("@p_discount2", Entity.Discount2);
                    param[10] = this._currentDb.CreateParameter("@p_discount3", Entity.Discount3);
                    param[11] = this._currentDb.CreateParameter("@p_minOrder", Entity.MinOrder);
                    param[12] = this._currentDb.CreateParameter("@p_lastDocSeries", Entity.LastDocSeries);
                    if (Entity.LastDocType == null)
                        param[13] = this._currentDb.CreateParameter("@p_lastDocType", "");
                    else
                        param[13] = this._currentDb.CreateParameter("@p_lastDocType", Entity.LastDocType);
                    param[14] = this._currentDb.CreateParameter("@p_lastDocNumber", Entity.LastDocNumber);
                    param[15] = this._currentDb.CreateParameter("@p_lastQuantity", Entity.LastQuantity);
                    param[16] = this._currentDb.CreateParameter("@p_lastNetAmount", Entity.LastNetAmount);
                    param[17] = this._currentDb.CreateParameter("@p_unitOfMeasure", Entity.UnitOfMeasure);
                    // The attribute column is filled from AttributeKey, the text form that
                    // GetFromDataRow turns back into elements with FromKey.
                    param[18] = this._currentDb.CreateParameter("@p_itemAttributes", Entity.AttributeKey);

                    this._currentDb.ExecuteCommand(sqlCommandText, param);
                }
                else
                {
                    param = new DbParameter[19];
                    // An empty or null supplier item code keeps the stored one. The row is matched
                    // on item, supplier, supplier item code and attributes, with a null
                    // ItemAttributes treated as ''.
                    sqlCommandText = "UPDATE itemsupplier SET SupplierItemId = if(isnull(@p_supplierItemId) or @p_supplierItemId='',SupplierItemId,@p_supplierItemId) , " +
                        "NetPrice = @p_netPrice, RetailPrice = @p_retailPrice, CostPriceDate = @p_costPriceDate, CurrencyKeyId = @p_currencyKeyId, " +
                        "CurrencyRate = @p_currencyRate, Discount1 = @p_discount1, Discount2 = @p_discount2, Discount3 = @p_discount3, " +
                        "MinOrder = @p_minOrder, LastDocSeries = @p_lastDocSeries, LastDocType = @p_lastDocType, LastDocNumber = @p_lastDocNumber, " +
                        "LastQuantity = @p_lastQuantity, LastNetAmount = @p_lastNetAmount, UnitOfMeasure = @p_unitOfMeasure, ItemAttributes = @p_itemAttributes " +
                        "WHERE ItemId = @p_itemId AND SupplierId = @p_supplierId AND SupplierItemId=@p_supplierItemId AND IFNULL(ItemAttributes, '') = IFNULL(@p_itemAttributes, '')";

                    param[0] = this._currentDb.CreateParameter("@p_itemId", Entity.ItemId);
                    param[1] = this._currentDb.CreateParameter("@p_supplierId", Entity.SupplierId);
                    // Unlike the insert, this branch binds SupplierItemId and LastDocType as they
                    // stand, null included.
                    param[2] = this._currentDb.CreateParameter("@p_supplierItemId", Entity.SupplierItemId);
                    param[3] = this._currentDb.CreateParameter("@p_netPrice", Entity.NetPrice);
                    param[4] = this._currentDb.CreateParameter("@p_retailPrice", Entity.RetailPrice);
                    param[5] = this._currentDb.CreateParameter("@p_costPriceDate", Entity.CostPriceDate);
                    param[6] = this._currentDb.CreateParameter("@p_currencyKeyId", Entity.CurrencyKeyId);
                    param[7] = this._currentDb.CreateParameter("@p_currencyRate", Entity.CurrencyRate);
                    param[8] = this._currentDb.CreateParameter("@p_discount1", Entity.Discount1);
                    param[9] = this._currentDb.CreateParameter("@p_discount2", Entity.Discount2);
                    param[10] = this._currentDb.CreateParameter("@p_discount3", Entity.Discount3);
                    param[11] = this._currentDb.CreateParameter("@p_minOrder", Entity.MinOrder);
                    param[12] = this._currentDb.CreateParameter("@p_lastDocSeries", Entity.LastDocSeries);
                    param[13] = this._currentDb.CreateParameter("@p_lastDocType", Entity.LastDocType);
                    param[14] = this._currentDb.CreateParameter("@p_lastDocNumber", Entity.LastDocNumber);
                    param[15] = this._currentDb.CreateParameter("@p_lastQuantity", Entity.LastQuantity);
                    param[16] = this._currentDb.CreateParameter("@p_lastNetAmount", Entity.LastNetAmount);
                    param[17] = this._currentDb.CreateParameter("@p_unitOfMeasure", Entity.UnitOfMeasure);
                    param[18] = this._currentDb.CreateParameter("@p_itemAttributes", Entity.AttributeKey);

                    // An UPDATE that matches no row still returns true here, since the affected
                    // row count is not inspected.
                    this._currentDb.ExecuteCommand(sqlCommandText, param);
                }
                return true;
            }

            catch (Exception e)
            {
                Log.Write(e);
                throw e;
            }
        }

        /**
         * Retorna uma lista com todos os ItemSupplier relacionados com um Item.
         * */
        public List<ItemSupplier> GetAllFromItem(string itemKeyId)
        {
            // Lists every supplier row for one item, all suppliers and attribute variants
            // included.
            List<ItemSupplier> list = new List<ItemSupplier>();

            try
            {
                string sqlCommandText = "SELECT * FROM itemsupplier WHERE ItemId = @p_itemId";
                DbParameter[] param = new DbParameter[1];
                param[0] = this._currentDb.CreateParameter("@p_itemId", itemKeyId);
                list = GetFromDataTable(sqlCommandText, param);
            }
            catch (Exception e)
            {
                Log.Write(e.Message);
                throw e;
            }
            return list;
        }

        /**
         * Retorna uma lista com todos os ItemSupplier com um KeyId de FornecedorId.
         * */
        public List<ItemSupplier> GetAllFromSupplier(string SupplierKeyId)
        {
            // Lists every item row for one supplier.
            List<ItemSupplier> list = new List<ItemSupplier>();

            try
            {
                string sqlCommandText = "SELECT * FROM itemsupplier WHERE SupplierId = @p_supplierId";
                DbParameter[] param = new DbParameter[1];
                param[0] = this._currentDb.CreateParameter("@p_supplierId", SupplierKeyId);
                list = GetFromDataTable(sqlCommandText, param);
            }
            catch (Exception e)
            {
                Log.Write(e.Message);
                throw e;
            }
            return list;
        }


        /// <summary>
        /// Records each line of a purchase document as the latest supplier data for its item and,
        /// when allowed, moves the item's purchase price to the price paid. updateItemPrices must
        /// be true for existing supplier rows to be overwritten and for item or attribute purchase
        /// prices to change. New supplier rows are inserted whatever its value.
        /// </summary>
        public void UpdateItemSupplierInfo(ItemTransactionDocument document, bool updateItemPrices)
        {
            XConfigTaxesBE xConfigtax = null;
            TaxCodeProvider provTax = new TaxCodeProvider();

            // Set once any line changes a purchase price, and never reset within the call.
            bool updateItemsCostPrice = false;

            // A document being saved again first loses the rows that named it as their last
            // document. Lines removed from the document therefore leave no stale supplier data,
            // and changed lines are rebuilt below.
            if (!document.IsNew)
            {
                // delete all itemSupplier registers from this document
                string sqlCommand = "delete from itemsupplier where LastDocSeries = @p_lastDocSeries and LastDocType = @p_lastDocType and LastDocNumber = @p_lastDocNumber;";
                DbParameter[] param = new DbParameter[3];
                param[0] = this._currentDb.CreateParameter("@p_lastDocSeries", document.Series);
                param[1] = this._currentDb.CreateParameter("@p_lastDocType", document.DocumentKeyId);
                param[2] = this._currentDb.CreateParameter("@p_lastDocNumber", document.Number);
                this._currentDb.ExecuteCommand(sqlCommand, param);
            }

            // Each line is handled fully, including its database writes, before the next one
            // starts. A later line for the same item therefore sees the rows written by earlier
            // lines.
            for (int i = 0; i < document.Details.Count; i++)
            {
                SalesDocumentDetail detail = document.Details[i];

                // Lines whose item is of type OwnWork get no supplier row and never change a
                // purchase price.
                if (detail.Item.ItemType != (int)ItemType.OwnWork)
                {
                    ItemSupplier entity = new ItemSupplier();
                    entity.ItemId = detail.ItemKeyId;

                    if (detail.HasAttributes())
                        entity.ItemAttributes = detail.ItemAttributes;

                    // The document's entity is taken to be the supplier.
                    entity.SupplierId = document.Entity.KeyId;
                    // A line without its own supplier item code uses the item's own id as that
                    // code.
                    entity.SupplierItemId = String.IsNullOrEmpty(detail.SupplierItemKeyId)
                                                ? entity.ItemId
                                                : detail.SupplierItemKeyId;

                    entity.LastDocType = document.TypeEntity.KeyId;
                    entity.LastDocSeries = document.Series;
                    entity.LastDocNumber = document.Number;
                    entity.NetPrice = detail.Price.NetPrice;
                    entity.RetailPrice = detail.Price.TaxIncludedPrice;

                    // Both derived prices start at zero and are always overwritten by one of the
                    // two branches that follow.
                    decimal newNetPrice, newRetailPrice = newNetPrice = 0;

                    // With this flag set, the line's list prices are used as they are, so line
                    // discounts do not lower the cost price.
                    if (FlagSettingsManager.HasFlag(AdvancedFlags.UpdateItemCostPriceWithoutDiscounts))
                    {
                        newNetPrice = entity.NetPrice;
                        newRetailPrice = entity.RetailPrice;
                    }
                    else
                    {
                        // Unit price after discounts, taken from the line totals. Example: a total
                        // net of 90.00 for 4 units gives 22.50 net, and with 20.70 tax it gives
                        // 27.675 before rounding. A zero quantity falls back to the list prices
                        // on the line.
                        newNetPrice = detail.Quantity != 0 ? detail.TotalNetAmount / detail.Quantity : entity.NetPrice;
                        newRetailPrice = detail.Quantity != 0 ? (detail.TotalNetAmount + detail.TotalTaxAmount) / detail.Quantity : entity.RetailPrice;
                    }

                    // Recomputes the tax-included price from the net price and the item's primary
                    // tax rate in the global region, replacing the value just derived. For
                    // example, a net of 22.50 with a factor of 1.23 gives 27.675, rounded away
                    // from zero to 27.68 at two item decimal places. If the lookup or the
                    // calculation throws, the empty catch keeps the earlier value.
                    try
                    {
                        // Obter o IVA aplicado no item:
                        xConfigtax = provTax.GetPrimaryTax(detail.Item.Tax1, GlobalVars.GlobalXConfigBE.RegionId);
                        newRetailPrice = Math.Round(newNetPrice * (1 + (xConfigtax.Tax / 100)), GlobalVars.GlobalCurrency.DecimalItemPlaces, MidpointRounding.AwayFromZero);

                    }
                    catch
                    {
                    }

                    // LastNetAmount keeps the line total, not the unit price, and LastQuantity
                    // keeps the quantity it was spread over.
                    entity.LastQuantity = detail.Quantity;
                    entity.LastNetAmount = detail.TotalNetAmount;

                    entity.CostPriceDate = detail.TaxPointDate;
                    entity.CurrencyKeyId = document.Currency.KeyId;
                    entity.CurrencyRate = document.Currency.EuroConvertionRate;
                    entity.Discount1 = detail.DiscountPercent.Percentage1;
                    entity.Discount2 = detail.DiscountPercent.Percentage2;
                    entity.Discount3 = detail.DiscountPercent.Percentage3;
                    entity.UnitOfMeasure = detail.Item.UnitOfSale;

                    // Stays false for items with FixedCostPrice, so the purchase price of those
                    // items is never touched.
                    bool updatePurchasePrice = false;

                    if (!detail.Item.FixedCostPrice)
                    {
                        // Lines with a zero or negative net total, such as free goods or returns,
                        // never move the purchase price.
                        if (detail.TotalNetAmount > 0)
                        {
                            decimal currentPurchasePrice = detail.Item.PurchasePrice;
                            decimal currentPurchaseNetPrice = detail.Item.PurchaseNetPrice;

                            // Items priced per attribute are compared with the purchase price
                            // stored for this attribute combination. If that combination has no
                            // price yet, the comparison is against zero, so any nonzero new price
                            // counts as a change.
                            if (detail.HasAttributes() && detail.Item.AttributeInfo.AttributePriceInfo != null && detail.Item.AttributeInfo.AttributePriceInfo.HasPriceMode)
                            {
                                var itemAttributePrice = detail.Item.AttributeInfo.AttributePriceInfo.GetItemAttributePrice(detail.AttributesInfo.Attributes);
                                if (itemAttributePrice != null)
                                {
                                    currentPurchasePrice = itemAttributePrice.PurchasePrice.TaxIncludedPrice;
                                    currentPurchaseNetPrice = itemAttributePrice.PurchasePrice.NetPrice;
                                }
                                else
                                {
                                    currentPurchasePrice = 0;
                                    currentPurchaseNetPrice = 0;
                                }
                            }

                            // The comparison uses the same basis as the document's own prices:
                            // tax-included prices when the document has them, net prices
                            // otherwise.
                            if (document.HasTaxIncludedPrices)
                                updatePurchasePrice = (newRetailPrice != currentPurchasePrice);
                            else
                                updatePurchasePrice = (newNetPrice != currentPurchaseNetPrice);
                        }
                        // Even a changed price is dropped when any supplier has a row for this
                        // item with a later CostPriceDate. A document dated earlier than the
                        // newest purchase therefore cannot roll the cost price back.
                        if (updatePurchasePrice)
                            updatePurchasePrice = !HasPosteriorPrices(entity.ItemId, detail.TaxPointDate);
                    }

                    // Both statements match on item, supplier and attributes but not on supplier
                    // item code. A NULL attribute column is compared as an empty string.
                    string sqlCommand = "SELECT Count(ItemId) as num FROM ItemSupplier\r\n                                                  WHERE ItemId = @p_itemId AND \r\n                                                        SupplierId = @p_supplierId AND \r\n                                                        IFNULL(ItemAttributes, '') = @p_itemAttributes;";
                    var sqlUpdate = "UPDATE ItemSupplier \r\n                                                SET SupplierItemId = @p_supplierItemId \r\n                                                WHERE ItemId = @p_itemId AND \r\n                                                      SupplierId = @p_supplierId AND \r\n                                                      IFNULL(ItemAttributes, '') = @p_itemAttributes;";

                    DbParameter[] param = new DbParameter[4];
                    param[0] = this._currentDb.CreateParameter("@p_itemId", entity.ItemId);
                    param[1] = this._currentDb.CreateParameter("@p_supplierId", entity.SupplierId);
                    // An item without attributes is bound as an empty string, so it matches stored
                    // NULL or empty attribute columns through IFNULL.
                    param[2] = this._currentDb.CreateParameter("@p_itemAttributes", String.IsNullOrEmpty(entity.AttributeKey) ? "" : entity.AttributeKey);
                    param[3] = this._currentDb.CreateParameter("@p_supplierItemId", entity.SupplierItemId);

                    // Counts the rows this supplier already has for the item and attributes under
                    // any supplier item code.
                    int rowsAffected = Convert.ToInt32(this._currentDb.ExecuteScalarCommand(sqlCommand, param));

                    // With exactly one row, its code is rewritten to this line's code. The Exists
                    // check below then finds it and updates it instead of inserting a second row.
                    if (rowsAffected == 1)
                    {
                        this._currentDb.ExecuteCommand(sqlUpdate, param);
                    }
                    else if (rowsAffected > 1)
                    {
                        var sqlDeleteCommand = "DELETE FROM ItemSupplier \r\n                                                      WHERE ItemId = @p_itemId AND \r\n                                                            SupplierId = @p_supplierId AND \r\n                                                            IFNULL(ItemAttributes, '') = @p_itemAttributes;";
                        this._currentDb.ExecuteCommand(sqlDeleteCommand, param);
                    }

                    if(updatePurchasePrice && updateItemPrices)
                    {
                        updateItemsCostPrice = true;
                        bool updateItemMainPrices = true;

                        // Attribute-priced items store the new purchase price against the
                        // price-relevant subset of the line's attributes. They update that price
                        // if it exists and insert it otherwise. In both cases the item's main
                        // purchase price in the items table is left alone.
                        if (detail.HasAttributes() && detail.Item.AttributeInfo.AttributePriceInfo != null && detail.Item.AttributeInfo.AttributePriceInfo.HasPriceMode)
                        {
                            var priceAttributes = detail.AttributesInfo.GetElements(detail.Item.AttributeInfo.GetPriceAttributes());
                            var currentAttributePrice = detail.Item.AttributeInfo.AttributePriceInfo.GetItemAttributePrice(priceAttributes);

                            // The provider of item attribute prices
                            ItemAttributePricesProvider itemAttributePricesProvider = new ItemAttributePricesProvider(this._currentDb);

                            if (currentAttributePrice != null)
                            {
                                currentAttributePrice.PurchasePrice = new Price
                                {
                                    NetPrice = newNetPrice,
                                    TaxIncludedPrice = newRetailPrice
                                };
                                itemAttributePricesProvider.UpdatePurchasePrice(currentAttributePrice);

                                updateItemMainPrices = false;
                            }
                            else
                            {
                                // A new attribute price is keyed by the price attributes ordered
                                // by attribute id.
                                currentAttributePrice = new ItemAttributePrices(ItemAttributeElement.KeysCodeOrderByAttributeId(priceAttributes))
                                {
                                    ItemKeyId = entity.ItemId,
                                    PurchasePrice = new Price
                                    {
                                        NetPrice = newNetPrice,
                                        TaxIncludedPrice = newRetailPrice
                                    }
                                };
                                itemAttributePricesProvider.InsertPurchasePrice(currentAttributePrice);

                                updateItemMainPrices = false;
                            }
                        }
                        // Items without attribute pricing get both purchase prices written
                        // straight into the items table.
                        if (updateItemMainPrices)
                        {
                            string sqlPriceCostCommand = "update items set PurchasePrice = @p_price, PurchaseNetPrice = @p_netPrice where keyid = @p_keyid;";
                            DbParameter[] paramPrice = new DbParameter[3];
                            paramPrice[0] = this._currentDb.CreateParameter("@p_price", 0m);
                            paramPrice[1] = this._currentDb.CreateParameter("@p_netPrice", 0m);
                            paramPrice[2] = this._currentDb.CreateParameter("@p_keyid", String.Empty);

                            paramPrice[0].Value = newRetailPrice;
                            paramPrice[1].Value = newNetPrice;
                            paramPrice[2].Value = detail.Item.KeyId;

                            this._currentDb.ExecuteCommand(sqlPriceCostCommand, paramPrice);

                            // The cached copy in GlobalVars.GlobalDictionaryItems is changed to
                            // match the row just written, and an update notice is raised for it.
                            // Items not in that dictionary are only changed in the database.
                            if (GlobalVars.GlobalDictionaryItems.ContainsKey(detail.Item.KeyId))
                            {
                                ItemBE item = GlobalVars.GlobalDictionaryItems[detail.Item.KeyId];
                                item.PurchasePrice = newRetailPrice;
                                item.PurchaseNetPrice = newNetPrice;
                                DataOperationsManager.OnUpdate(item);
                            }
                        }
                    }

                    // This check includes the supplier item code that was possibly just rewritten
                    // above. An existing row is overwritten only when item price updates are
                    // allowed and this supplier has no later-dated row for the item and
                    // attributes. Otherwise the line's data is not recorded.
                    if (Exists(entity.ItemId, entity.SupplierId, entity.SupplierItemId, entity.AttributeKey))
                    {
                        // atualizar somente se não houver documentos posteriores que gerem preços mais atuais
                        if(updateItemPrices && !this.HasPosteriorPricesForSupplier(entity.SupplierId, entity.ItemId, entity.AttributeKey, detail.TaxPointDate))
                            this.Save(entity, false);
                    }
                    else
                    {
                        this.Save(entity, true);
                    }
                }

                // This check sits inside the loop. Once the flag is set, the item list refresh is
                // raised after that line and after every later line of the document.
                if (updateItemsCostPrice)
                {
                    DataOperationsManager.OnRefreshEntityList(typeof(ItemBE));
                }
            }
        }

        /// <summary>
        /// Verifica se houve atualizaçõoes do preco posteriores à data do documento atual
        /// </summary>
        /// <param name="itemKeyId"></param>
        /// <param name="taxPointDate"></param>
        /// <returns>True se foram efetutadas atualizações</returns>
        private bool HasPosteriorPrices(string itemKeyId, DateTime taxPointDate)
        {
            // Counts rows for the item from any supplier. The comparison is strictly later, so
            // rows dated on the same tax point date do not block the update.
            string sqlCommand = "Select count(*) from itemsupplier where ItemId = @p_itemid and CostPriceDate > @p_taxpointdate;";
            DbParameter[] param = new DbParameter[2];
            param[0] = this._currentDb.CreateParameter("@p_itemid", itemKeyId);
            param[1] = this._currentDb.CreateParameter("@p_taxpointdate", taxPointDate);
            return Convert.ToInt32(this._currentDb.ExecuteScalarCommand(sqlCommand, param)) > 0;
        }

        /// <summary>
        /// Verifica se houve atualizaçõoes do preco do fornecedor posteriores à data do documento atual
        /// </summary>
        /// <param name="supplierId"></param>
        /// <param name="itemKeyId"></param>
        /// <param name="attributeKey"></param>
        /// <param name="taxPointDate"></param>
        /// <returns>True se foram efetutadas atualizações</returns>
        private bool HasPosteriorPricesForSupplier(string supplierId, string itemKeyId, string attributeKey, DateTime taxPointDate)
        {
            // Narrows the HasPosteriorPrices check to one supplier and attribute combination. As
            // in the other queries, a null or empty attribute key matches stored NULL or empty
            // values.
            string sqlCommand = "Select count(*) from itemsupplier where SupplierId = @p_supplierId and ItemId = @p_itemid and IFNULL(ItemAttributes, '') = @p_itemAttributes and CostPriceDate > @p_taxpointdate;";
            DbParameter[] param = new DbParameter[4];
            param[0] = this._currentDb.CreateParameter("@p_supplierId", supplierId);
            param[1] = this._currentDb.CreateParameter("@p_itemid", itemKeyId);
            param[2] = this._currentDb.CreateParameter("@p_itemAttributes", String.IsNullOrEmpty(attributeKey) ? "" : attributeKey);
            param[3] = this._currentDb.CreateParameter("@p_taxpointdate", taxPointDate);
            return Convert.ToInt32(this._currentDb.ExecuteScalarCommand(sqlCommand, param)) > 0;
        }

        /**
         * Indica se ja existe um ItemSupplier na tabela    
         * */
        public bool Exists(string itemId, string supplierId, string supplierItemId, string attributeKey)
        {
            // Stays false unless the count query returns a positive value; failures are rethrown,
            // not turned into false.
            bool retorno = false;

            try
            {
                // A null attributeKey or a null stored value is treated as '', so items without
                // attributes match.
                string sqlCommandText = "SELECT COUNT(ItemId) FROM ItemSupplier WHERE ItemId = @p_itemId AND SupplierId = @p_supplierId AND SupplierItemId = @p_supplierItemId AND IFNULL(ItemAttributes, '') = @p_attributeKey";

                DbParameter[] param = new DbParameter[4];
                param[0] = _currentDb.CreateParameter("@p_itemId", itemId);
                param[1] = _currentDb.CreateParameter("@p_supplierId", supplierId);
                param[2] = _currentDb.CreateParameter("@p_supplierItemId", supplierItemId);
                param[3] = _currentDb.CreateParameter("@p_attributeKey", attributeKey ?? string.Empty);

                DataRow row = this._currentDb.GetDataRow(sqlCommandText, param);

                // The count is read from the first column of the returned row, and a NULL there is
                // treated as no match.
                if (!row.IsNull(0) && Convert.ToInt32(row[0]) > 0)
                {
                    retorno = true;
                }
            }
            catch (Exception e)
            {
                Log.Write(e.Message);
                throw e;
            }
            return retorno;
        }

        /// <summary>
        /// Retorna o conjunto de itens que estão disponíveis para os fornecedores indicados
        /// </summary>
        /// <param name="suppliersKeyIds">Chaves dos fornecedores</param>
        public HashSet<string> GetItemsIdsFromSuppliersIds(IEnumerable<string> suppliersKeyIds)
        {
            // A set is returned, so an item sold by several of the given suppliers appears once,
            // and DISTINCT in the query already removes repeats.
            var itemIds = new HashSet<string>();

            try
            {
                var paramNames = new List<string>();
                var param = new List<DbParameter>();
                foreach (string supplierKeyId in suppliersKeyIds)
                {
                    // Each supplier gets a numbered parameter, @p_supplierId0, @p_supplierId1 and
                    // so on. Two suppliers give IN (@p_supplierId0,@p_supplierId1). A null
                    // supplier key is bound as an empty string.
                    string paramName = "@p_supplierId" + paramNames.Count;
                    paramNames.Add(paramName);
                    param.Add(_currentDb.CreateParameter(paramName, supplierKeyId ?? string.Empty));
                }

                // An empty input list gives IN (''), which keeps the SQL valid and matches only
                // rows with an empty SupplierId.
                string sqlCommandText = String.Format("SELECT DISTINCT ItemId FROM itemsupplier WHERE SupplierId in ({0});",
                    paramNames.Count > 0 ? String.Join(",", paramNames) : "''");

                DataTable dt = _currentDb.GetDataTable(sqlCommandText, param.ToArray());

                if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Rows with a NULL ItemId are skipped, so the set never holds null.
                        if (!dr.IsNull("ItemId"))
                            itemIds.Add(dr["ItemId"].ToString());
                    }
                }
             }
            catch (Exception e)
            {
                Log.Write(e.Message);
                throw e;
            }
            return itemIds;

        }

        #endregion
    }

}
