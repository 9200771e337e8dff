/*
 * Reads document line rows from a SQLite table whose name the caller passes in, and turns each row
 * into a DocumentBodyBE. GetAllDocumentBody returns the matching rows for all boards or for one
 * board, and adds attributes, a batch and serial numbers taken from global dictionaries.
 * GetItemDocument returns only the first row for one board and item key, and it does not add those
 * extras. GetItemSortkey looks up the SortKey of the line that matches a board, user, bar, item,
 * price and discount. All three catch exceptions, log them through Log.Write, and return null, or
 * 0 for the sort key.
 */
using System;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;
using Mono.Data.Sqlite;
using NLog;

namespace RalnoRa.Data
{
    public partial class SqliteDA : ISqlDA
    {
        /// <summary>
        /// Builds one query from the table name, the optional criteria and the board number, then
        /// maps every returned row in id order. Passing boardNumber 0 turns off the
        /// SaleZoneAreaObjectId filter. The method returns an empty list when GetDataTable gives
        /// back null, and returns null when any step throws. A caller therefore has to tell "no
        /// rows" (empty list) apart from "failed" (null).
        /// </summary>
        public List<DocumentBodyBE> GetAllDocumentBody(string dataTable, int boardNumber, DocumentSelectionCriteria criteria = null)
        {
            try
            {
                // A null criteria gives an empty string, so no criteria clause is added. The board
                // branch below adds " and " after a non-empty result, so it treats whatever
                // GetBodysConditions returns as an existing where clause that can be extended.
                string conditions = criteria == null ? "" :GetBodysConditions(criteria);

                DataTable dataTableItems;

                // Example with table T and no criteria: board 0 gives "select * from T order by
                // id;", and board 5 gives "select * from T where  SaleZoneAreaObjectId = 5 order
                // by id;". With criteria, the board test is added after the criteria text, joined
                // by " and ".
                if(boardNumber == 0)
                {
                    dataTableItems = Db.CurrentDatabase.GetDataTable("select * from " + dataTable + conditions + " order by id;");
                }
                else
                {
                    dataTableItems = Db.CurrentDatabase.GetDataTable("select * from " + dataTable + (string.IsNullOrEmpty(conditions) ? " where " : conditions + " and ") + " SaleZoneAreaObjectId = " + boardNumber.ToString() + " order by id;");
                }
                


                // The list is created before the null check on the data table, so both return
                // paths below hand back a list object.
                List<DocumentBodyBE> list = new List<DocumentBodyBE>();
                if (dataTableItems != null)
                {
                    int i = 0;
                    // Rows are visited in the order the query returned them, which is by id. The
                    // list keeps that same order.
                    for (i = 0; i <= (dataTableItems.Rows.Count - 1); i++)
                    {
                        DocumentBodyBE documentBodyBE = new DocumentBodyBE();
                        DataRow row = dataTableItems.Rows[i];
                        // Id is the only column read without an IsNull check. If this conversion
                        // or any later one throws, the whole method ends in the catch and returns
                        // null; the bad row is not skipped.
                        documentBodyBE.Id = Convert.ToInt32(row["Id"]);
                        // Every column follows the same pattern. A null column leaves the property
                        // at whatever the entity sets by default. A non-null value is turned into
                        // text with ToString and then converted, so a value stored as the text
                        // "12" reads the same as the number 12.
                        if (!(row.IsNull("Session")))
                        {
                            documentBodyBE.Session = Convert.ToInt32(row["Session"].ToString());
                        }

                        if (!(row.IsNull("Shift")))
                        {
                            documentBodyBE.Shift = Convert.ToInt32(row["Shift"].ToString());
                        }

                        if (!(row.IsNull("SaleZoneAreaObjectId")))
                        {
                            documentBodyBE.SaleZoneAreaObjectId = Convert.ToInt32(row["SaleZoneAreaObjectId"].ToString());
                        }

                        if (!(row.IsNull("SerieId")))
                        {
                            documentBodyBE.SerieId = Convert.ToInt32(row["SerieId"].ToString());
                        }

                        if (!(row.IsNull("Number")))
                        {
                            documentBodyBE.Number = Convert.ToInt32(row["Number"].ToString());
                        }

                        if (!(row.IsNull("SessionDate")))
                        {
                            documentBodyBE.SessionDate = Convert.ToDateTime(row["SessionDate"].ToString());
                        }

                        if (!(row.IsNull("CreationUserId")))
                        {
                            documentBodyBE.CreationUserId = Convert.ToInt32(row["CreationUserId"].ToString());
                        }

                        if (!(row.IsNull("CloseUserId")))
                        {
                            documentBodyBE.CloseUserId = Convert.ToInt32(row["CloseUserId"].ToString());
                        }

                        if (!(row.IsNull("SortNumber")))
                        {
                            documentBodyBE.SortNumber = Convert.ToInt32(row["SortNumber"].ToString());
                        }

                        if (!(row.IsNull("SortLevel")))
                        {
                            documentBodyBE.SortLevel = Convert.ToInt32(row["SortLevel"].ToString());
                        }

                        if (!(row.IsNull("EntityKeyId")))
                        {
                            // String columns are copied as their text with no conversion; the same
                            // holds for ItemKeyId, ItemDescription, Discount and Observation
                            // below.
                            documentBodyBE.EntityKeyId = row["EntityKeyId"].ToString();
                        }

                        if (!(row.IsNull("ItemKeyId")))
                        {
                            documentBodyBE.ItemKeyId = row["ItemKeyId"].ToString();
                        }

                        if (!(row.IsNull("ItemGroupId")))
                        {
                            // ItemKeyId above is kept as text, but ItemGroupId is parsed as an
                            // integer. Text that is not numeric makes Convert.ToInt32 throw a
                            // FormatException.
                            documentBodyBE.ItemGroupId = Convert.ToInt32(row["ItemGroupId"].ToString());
                        }

                        if (!(row.IsNull("ItemDescription")))
                        {
                            documentBodyBE.ItemDescription = row["ItemDescription"].ToString();
                        }

                        if (!(row.IsNull("ItemType")))
                        {
                            documentBodyBE.ItemType = Convert.ToInt32(row["ItemType"].ToString());
                        }

                        if (!(row.IsNull("Quantity")))
                        {
                            // Decimal columns all go through StringUtils.StringToDecimal rather
                            // than Convert, so how they parse is set by that helper and not by the
                            // culture rules of Convert.
                            documentBodyBE.Quantity = RalnoRa.Utils.StringUtils.StringToDecimal(row["Quantity"].ToString());
                        }

                        if (!(row.IsNull("RetailPrice")))
                        {
                            documentBodyBE.RetailPrice = RalnoRa.Utils.StringUtils.StringToDecimal(row["RetailPrice"].ToString());
                        }

                        if (!(row.IsNull("TaxId")))
                        {
                            documentBodyBE.TaxId = Convert.ToInt32(row["TaxId"].ToString());
                        }

                        if (!(row.IsNull("TaxValue")))
                        {
                            documentBodyBE.TaxValue = RalnoRa.Utils.StringUtils.StringToDecimal(row["TaxValue"].ToString());
                        }

                        if (!(row.IsNull("Discount")))
                        {
                            // Discount stays a string, while DiscountValue below is parsed as a
                            // decimal. The two are kept in separate properties.
                            documentBodyBE.Discount = row["Discount"].ToString();
                        }

                        if (!(row.IsNull("DiscountValue")))
                        {
                            documentBodyBE.DiscountValue = RalnoRa.Utils.StringUtils.StringToDecimal(row["DiscountValue"].ToString());
                        }

                        if (!(row.IsNull("TotalIncome")))
                        {
                            documentBodyBE.TotalIncome = RalnoRa.Utils.StringUtils.StringToDecimal(row["TotalIncome"].ToString());
                        }

                        if (!(row.IsNull("TotalTaxes")))
                        {
                            documentBodyBE.TotalTaxes = RalnoRa.Utils.StringUtils.StringToDecimal(row["TotalTaxes"].ToString());
                        }

                        if (!(row.IsNull("TotalDiscounts")))
                        {
                            documentBodyBE.TotalDiscounts = RalnoRa.Utils.StringUtils.StringToDecimal(row["TotalDiscounts"].ToString());
                        }

                        if (!(row.IsNull("Total")))
                        {
                            documentBodyBE.Total = RalnoRa.Utils.StringUtils.StringToDecimal(row["Total"].ToString());
                        }

                        if (!(row.IsNull("PaymentType")))
                        {
                            documentBodyBE.PaymentType = Convert.ToInt32(row["PaymentType"].ToString());
                        }

                        if (!(row.IsNull("Deleted")))
                        {
                            // Convert.ToBoolean on a string accepts only "True" or "False", in any
                            // letter case. Any other text, such as "1", throws a FormatException,
                            // and that leads to the null result through the catch.
                            documentBodyBE.Deleted = Convert.ToBoolean(row["Deleted"].ToString());
                        }

                        if (!(row.IsNull("OrderNumber")))
                        {
                            documentBodyBE.OrderNumber = Convert.ToInt32(row["OrderNumber"].ToString());
                        }

                        if (!(row.IsNull("CreationDate")))
                        {
                            documentBodyBE.CreationDate = Convert.ToDateTime(row["CreationDate"].ToString());
                        }

                        // The CloseDate column fills the property named ClosedDate; the two names
                        // differ.
                        if (!(row.IsNull("CloseDate")))
                        {
                            documentBodyBE.ClosedDate = Convert.ToDateTime(row["CloseDate"].ToString());
                        }

                        // Date columns are parsed from their text with Convert.ToDateTime, which
                        // uses the current culture.
                        if (!(row.IsNull("DeletedDate")))
                        {
                            documentBodyBE.DeletedDate = Convert.ToDateTime(row["DeletedDate"].ToString());
                        }

                        if (!(row.IsNull("Terminal")))
                        {
                            documentBodyBE.Terminal = Convert.ToInt32(row["Terminal"].ToString());
                        }

                        if (!(row.IsNull("NumDocCX")))
                        {
                            documentBodyBE.NumDocCX = Convert.ToInt32(row["NumDocCX"].ToString());
                        }

                        if (!(row.IsNull("Bar")))
                        {
                            documentBodyBE.Bar = Convert.ToInt32(row["Bar"].ToString());
                        }

                        if (!(row.IsNull("DocumentTypeId")))
                        {
                            documentBodyBE.DocumentTypeId = Convert.ToInt32(row["DocumentTypeId"].ToString());
                        }

                        if (!(row.IsNull("IdShop")))
                        {
                            documentBodyBE.IdShop = Convert.ToInt32(row["IdShop"].ToString());
                        }

                        if (!(row.IsNull("ReasonsCancellation")))
                        {
                            documentBodyBE.ReasonsCancellation = Convert.ToInt32(row["ReasonsCancellation"].ToString());
                        }

                        if (!(row.IsNull("Observation")))
                        {
                            documentBodyBE.Observation = row["Observation"].ToString();
                        }

                        // IsOffer is mapped from its text: "2" becomes Automatic, "1" becomes
                        // Manual, and any other non-null value, such as "0", becomes None. A null
                        // column leaves the property unset.
                        if (!(row.IsNull("IsOffer")))
                        {
                            string strOffer = row["IsOffer"].ToString();

                            if (strOffer == "2")
                            {
                                documentBodyBE.IsOffer = RalnoRa.Utils.OfferMethod.Automatic;
                            }
                            else if (strOffer == "1")
                            {
                                documentBodyBE.IsOffer = RalnoRa.Utils.OfferMethod.Manual;
                            }
                            else
                            {
                                documentBodyBE.IsOffer = RalnoRa.Utils.OfferMethod.None;
                            }

                        }

                        if (!(row.IsNull("SortKey")))
                        {
                            documentBodyBE.SortKey = Convert.ToInt32(row["SortKey"].ToString());
                        }

                        if (!(row.IsNull("HoldingTaxValue")))
                        {
                            documentBodyBE.HoldingTaxValue = RalnoRa.Utils.StringUtils.StringToDecimal(row["HoldingTaxValue"].ToString());
                        }

                        if (!(row.IsNull("TotalHoldingTaxes")))
                        {
                            documentBodyBE.TotalHoldingTaxes = RalnoRa.Utils.StringUtils.StringToDecimal(row["TotalHoldingTaxes"].ToString());
                        }

                        if (!(row.IsNull("CurrencyId")))
                        {
                            documentBodyBE.CurrencyId = Convert.ToInt32(row["CurrencyId"].ToString());
                        }

                        if (!(row.IsNull("CurrencyRate")))
                        {
                            documentBodyBE.CurrencyRate = RalnoRa.Utils.StringUtils.StringToDecimal(row["CurrencyRate"].ToString());
                        }

                        if (!(row.IsNull("PaymentDivisionDiscount")))
                        {
                            documentBodyBE.PaymentDivisionDiscount = RalnoRa.Utils.StringUtils.StringToDecimal(row["PaymentDivisionDiscount"].ToString());
                        }

                        if (!(row.IsNull("ServiceTaxValue")))
                        {
                            documentBodyBE.ServiceTaxValue = RalnoRa.Utils.StringUtils.StringToDecimal(row["ServiceTaxValue"].ToString());
                        }

                        if (!(row.IsNull("ServiceTaxUserId")))
                        {
                            documentBodyBE.ServiceTaxUserId = Convert.ToInt32(row["ServiceTaxUserId"].ToString());
                        }

                        // The Guid columns skip an empty string as well as a null, because new
                        // Guid cannot parse an empty string. Text that is present but malformed
                        // still throws a FormatException.
                        if (!(row.IsNull("DocumentGuid")) && !string.IsNullOrEmpty(row["DocumentGuid"].ToString()))
                        {
                            documentBodyBE.DocumentGuid = new Guid(row["DocumentGuid"].ToString());
                        }

                        if (!(row.IsNull("Guid")) && !string.IsNullOrEmpty(row["Guid"].ToString()))
                        {
                            // The Guid set here is the key used below for the attribute, batch and
                            // serial-number lookups.
                            documentBodyBE.Guid = new Guid(row["Guid"].ToString());
                        }

                        if (!(row.IsNull("ParentGuid")) && !string.IsNullOrEmpty(row["ParentGuid"].ToString()))
                        {
                            documentBodyBE.ParentGuid = new Guid(row["ParentGuid"].ToString());
                        }

                        if (!(row.IsNull("NetPrice")))
                        {
                            documentBodyBE.NetPrice = RalnoRa.Utils.StringUtils.StringToDecimal(row["NetPrice"].ToString());
                        }

                        if (!(row.IsNull("OriginWarehouse")))
                        {
                            documentBodyBE.OriginWarehouse = Convert.ToInt32(row["OriginWarehouse"].ToString());
                        }

                        if (!(row.IsNull("DestinationWarehouse")))
                        {
                            documentBodyBE.DestinationWarehouse = Convert.ToInt32(row["DestinationWarehouse"].ToString());
                        }

                        if (!(row.IsNull("DiscountPercent1")))
                        {
                            documentBodyBE.DiscountPercent1 = RalnoRa.Utils.StringUtils.StringToDecimal(row["DiscountPercent1"].ToString());
                        }

                        if (!(row.IsNull("DiscountPercent2")))
                        {
                            documentBodyBE.DiscountPercent2 = RalnoRa.Utils.StringUtils.StringToDecimal(row["DiscountPercent2"].ToString());
                        }

                        if (!(row.IsNull("DiscountPercent3")))
                        {
                            documentBodyBE.DiscountPercent3 = RalnoRa.Utils.StringUtils.StringToDecimal(row["DiscountPercent3"].ToString());
                        }

                        if (!(row.IsNull("TotalNetAmount")))
                        {
                            documentBodyBE.TotalNetAmount = RalnoRa.Utils.StringUtils.StringToDecimal(row["TotalNetAmount"].ToString());
                        }

                        if (!(row.IsNull("TotalTaxAmount")))
                        {
                            documentBodyBE.TotalTaxAmount = RalnoRa.Utils.StringUtils.StringToDecimal(row["TotalTaxAmount"].ToString());
                        }

                        if (!(row.IsNull("TotalAmount")))
                        {
                            documentBodyBE.TotalAmount = RalnoRa.Utils.StringUtils.StringToDecimal(row["TotalAmount"].ToString());
                        }

                        // TaxPointDate is the only column with an explicit fallback. A null value
                        // gets the fixed date built in the else branch instead of being left
                        // unset.
                        if (!(row.IsNull("TaxPointDate")))
                        {
                            documentBodyBE.TaxPointDate = Convert.ToDateTime(row["TaxPointDate"].ToString());
                        }
                        else
                        {
                            documentBodyBE.TaxPointDate = new DateTime(1900, 1, 1);
                        }

                        if (!(row.IsNull("HeaderDiscountAmount")))
                        {
                            documentBodyBE.HeaderDiscountAmount = RalnoRa.Utils.StringUtils.StringToDecimal(row["HeaderDiscountAmount"].ToString());
                        }

                        if (!(row.IsNull("StockFlow")))
                        {
                            documentBodyBE.StockFlow = Convert.ToInt32(row["StockFlow"].ToString());
                        }

                        if (!(row.IsNull("StockBehavior")))
                        {
                            documentBodyBE.StockBehavior = Convert.ToInt32(row["StockBehavior"].ToString());
                        }

                        if (!(row.IsNull("LastCostPrice")))
                        {
                            documentBodyBE.LastCostPrice = RalnoRa.Utils.StringUtils.StringToDecimal(row["LastCostPrice"].ToString());
                        }

                        if (!(row.IsNull("AverageCostPrice")))
                        {
                            documentBodyBE.AverageCostPrice = RalnoRa.Utils.StringUtils.StringToDecimal(row["AverageCostPrice"].ToString());
                        }

                        if (!(row.IsNull("TaxAmount")))
                        {
                            documentBodyBE.TaxAmount = RalnoRa.Utils.StringUtils.StringToDecimal(row["TaxAmount"].ToString());
                        }

                        if (!(row.IsNull("SecondTaxAmount")))
                        {
                            documentBodyBE.SecondTaxAmount = RalnoRa.Utils.StringUtils.StringToDecimal(row["SecondTaxAmount"].ToString());
                        }

                        if (!(row.IsNull("SecondTaxId")))
                        {
                            documentBodyBE.SecondTaxId = Convert.ToInt32(row["SecondTaxId"].ToString());
                        }

                        if (!(row.IsNull("SecondTaxValue")))
                        {
                            documentBodyBE.SecondTaxValue = RalnoRa.Utils.StringUtils.StringToDecimal(row["SecondTaxValue"].ToString());
                        }

                        if (!(row.IsNull("Measure1")))
                        {
                            documentBodyBE.Measure1 = RalnoRa.Utils.StringUtils.StringToDecimal(row["Measure1"].ToString());
                        }

                        if (!(row.IsNull("Measure2")))
                        {
                            documentBodyBE.Measure2 = RalnoRa.Utils.StringUtils.StringToDecimal(row["Measure2"].ToString());
                        }

                        if (!(row.IsNull("Measure3")))
                        {
                            documentBodyBE.Measure3 = RalnoRa.Utils.StringUtils.StringToDecimal(row["Measure3"].ToString());
                        }

                        // Attributes are loaded only when the item key is found in
                        // GlobalVars.GlobalDictionaryItems and that item reports HasAttributes.
                        // For any other item, AttributesInfo is not touched.
                        ItemBE tmpBE = null;
                        if (GlobalVars.GlobalDictionaryItems.TryGetValue(documentBodyBE.ItemKeyId, out tmpBE) && tmpBE.AttributeInfo.HasAttributes)
                        {
                            // Attribute rows are fetched by the line's Guid. AttributesInfo is
                            // created only when this result is non-null and non-empty; otherwise
                            // it is left as the entity holds it.
                            List<ItemAttributeElement> res = new SalesDocumentProvider().GetDetailAttributes(documentBodyBE.Guid);
                            if (res != null && res.Count > 0)
                            {
                                documentBodyBE.AttributesInfo = new ItemDocAttributeInfo();
                                documentBodyBE.AttributesInfo.Attributes = new SalesDocumentProvider().GetDetailAttributes(documentBodyBE.Guid);
                            }
                        }

                        //Check if the document has a defined  batch
                        ItemBatch batchId = null;
                        // The batch is looked up in the global dictionary by the line's Guid.
                        // ItemBatch is set only when an entry exists.
                        if (GlobalVars.GlobalDictionaryItemBatchs.TryGetValue(documentBodyBE.Guid, out batchId))
                        {
                            documentBodyBE.ItemBatch = batchId;
                        }

                        //Check if the document has any Serial number
                        List<ItemSerialNumber> serialNumbers = null;
                        // Serial numbers use the same Guid key. The list object from the
                        // dictionary is assigned as it is to ListItemSerialNumber.
                        if (GlobalVars.GlobalDictionaryItemSerialNumbers.TryGetValue(documentBodyBE.Guid, out serialNumbers))
                        {
                            documentBodyBE.ListItemSerialNumber = serialNumbers;
                        }

                        // A row is added only after every column and lookup for it has succeeded.
                        // An exception part-way through a row discards the whole result.
                        list.Add(documentBodyBE);

                    }
                    // Returns the filled list, which may be empty when the query matched no rows.
                    return list;
                }
                else
                {
                    // GetDataTable returned null, so the empty list is returned instead of null.
                    return list;
                }
            }
            catch (Exception ex)
            {
                // Any exception from the query, a conversion or a lookup is logged. The caller
                // then gets null rather than a partial list.
                Log.Write(ex);
                return null;

            }

        }

        /// <summary>
        /// Returns the lowest-id line for board number "table" whose ItemKeyId equals itemKeyId,
        /// mapped column by column like GetAllDocumentBody. It also reads Commission, and it skips
        /// the attribute, batch and serial-number lookups. The result is null when there is no
        /// match, when the data table is null, or when an exception occurs.
        /// </summary>
        public DocumentBodyBE GetItemDocument(string dataTable, int table, string itemKeyId)
        {
            try
            {
                // A null itemKeyId is treated as an empty string, and each single quote is doubled
                // inside the quoted literal. For example, board 3 and key O'B give "where
                // SaleZoneAreaObjectId=3 and ItemKeyId = 'O''B' order by id".
                DataTable dataTableItems = Db.CurrentDatabase.GetDataTable("select * from " + dataTable + " where SaleZoneAreaObjectId=" + table.ToString() + " and ItemKeyId = '" + (itemKeyId ?? "").Replace("'", "''") + "' order by id");

                // This checks Rows.Count, so an empty result also returns null, while
                // GetAllDocumentBody returns an empty list in that case.
                if (dataTableItems != null && dataTableItems.Rows.Count > 0)
                {

                    DocumentBodyBE documentBodyBE = new DocumentBodyBE();
                    // Only the first row is used. Because of the order by id, that is the line
                    // with the lowest id; any other matching lines are ignored.
                    DataRow row = dataTableItems.Rows[0];
                    // Id is again read without a null check. A failed conversion here or below
                    // returns null through the catch.
                    documentBodyBE.Id = Convert.ToInt32(row["Id"]);
                    if (!(row.IsNull("Session")))
                    {
                        documentBodyBE.Session = Convert.ToInt32(row["Session"].ToString());
                    }

                    if (!(row.IsNull("Shift")))
                    {
                        documentBodyBE.Shift = Convert.ToInt32(row["Shift"].ToString());
                    }

                    if (!(row.IsNull("SaleZoneAreaObjectId")))
                    {
                        documentBodyBE.SaleZoneAreaObjectId = Convert.ToInt32(row["SaleZoneAreaObjectId"].ToString());
                    }

                    // DocumentTypeId is read early here, but the order of these blocks does not
                    // matter: each one sets an independent property.
                    if (!(row.IsNull("DocumentTypeId")))
                    {
                        documentBodyBE.DocumentTypeId = Convert.ToInt32(row["DocumentTypeId"].ToString());
                    }

                    if (!(row.IsNull("SerieId")))
                    {
                        documentBodyBE.SerieId = Convert.ToInt32(row["SerieId"].ToString());
                    }

                    if (!(row.IsNull("Number")))
                    {
                        documentBodyBE.Number = Convert.ToInt32(row["Number"].ToString());
                    }

                    if (!(row.IsNull("SessionDate")))
                    {
                        documentBodyBE.SessionDate = Convert.ToDateTime(row["SessionDate"].ToString());
                    }

                    if (!(row.IsNull("CreationUserId")))
                    {
                        documentBodyBE.CreationUserId = Convert.ToInt32(row["CreationUserId"].ToString());
                    }

                    if (!(row.IsNull("CloseUserId")))
                    {
                        documentBodyBE.CloseUserId = Convert.ToInt32(row["CloseUserId"].ToString());
                    }

                    if (!(row.IsNull("SortNumber")))
                    {
                        documentBodyBE.SortNumber = Convert.ToInt32(row["SortNumber"].ToString());
                    }

                    if (!(row.IsNull("SortLevel")))
                    {
                        documentBodyBE.SortLevel = Convert.ToInt32(row["SortLevel"].ToString());
                    }

                    if (!(row.IsNull("EntityKeyId")))
                    {
                        documentBodyBE.EntityKeyId = row["EntityKeyId"].ToString();
                    }

                    if (!(row.IsNull("ItemKeyId")))
                    {
                        documentBodyBE.ItemKeyId = row["ItemKeyId"].ToString();
                    }

                    if (!(row.IsNull("ItemGroupId")))
                    {
                        documentBodyBE.ItemGroupId = Convert.ToInt32(row["ItemGroupId"].ToString());
                    }

                    if (!(row.IsNull("ItemDescription")))
                    {
                        documentBodyBE.ItemDescription = row["ItemDescription"].ToString();
                    }

                    if (!(row.IsNull("ItemType")))
                    {
                        documentBodyBE.ItemType = Convert.ToInt32(row["ItemType"].ToString());
                    }

                    if (!(row.IsNull("Quantity")))
                    {
                        documentBodyBE.Quantity = RalnoRa.Utils.StringUtils.StringToDecimal(row["Quantity"].ToString());
                    }

                    if (!(row.IsNull("RetailPrice")))
                    {
                        documentBodyBE.RetailPrice = RalnoRa.Utils.StringUtils.StringToDecimal(row["RetailPrice"].ToString());
                    }

                    if (!(row.IsNull("TaxId")))
                    {
                        documentBodyBE.TaxId = Convert.ToInt32(row["TaxId"].ToString());
                    }

                    if (!(row.IsNull("TaxValue")))
                    {
                        documentBodyBE.TaxValue = RalnoRa.Utils.StringUtils.StringToDecimal(row["TaxValue"].ToString());
                    }

                    if (!(row.IsNull("Discount")))
                    {
                        documentBodyBE.Discount = row["Discount"].ToString();
                    }

                    if (!(row.IsNull("DiscountValue")))
                    {
                        documentBodyBE.DiscountValue = RalnoRa.Utils.StringUtils.StringToDecimal(row["DiscountValue"].ToString());
                    }

                    if (!(row.IsNull("TotalIncome")))
                    {
                        documentBodyBE.TotalIncome = RalnoRa.Utils.StringUtils.StringToDecimal(row["TotalIncome"].ToString());
                    }

                    if (!(row.IsNull("TotalTaxes")))
                    {
                        documentBodyBE.TotalTaxes = RalnoRa.Utils.StringUtils.StringToDecimal(row["TotalTaxes"].ToString());
                    }

                    if (!(row.IsNull("TotalDiscounts")))
                    {
                        documentBodyBE.TotalDiscounts = RalnoRa.Utils.StringUtils.StringToDecimal(row["TotalDiscounts"].ToString());
                    }

                    if (!(row.IsNull("Total")))
                    {
                        documentBodyBE.Total = RalnoRa.Utils.StringUtils.StringToDecimal(row["Total"].ToString());
                    }

                    if (!(row.IsNull("PaymentType")))
                    {
                        documentBodyBE.PaymentType = Convert.ToInt32(row["PaymentType"].ToString());
                    }

                    if (!(row.IsNull("Deleted")))
                    {
                        // Same rule as in GetAllDocumentBody: only "True" or "False" text
                        // converts, and anything else throws into the catch.
                        documentBodyBE.Deleted = Convert.ToBoolean(row["Deleted"].ToString());
                    }

                    if (!(row.IsNull("OrderNumber")))
                    {
                        documentBodyBE.OrderNumber = Convert.ToInt32(row["OrderNumber"].ToString());
                    }

                    if (!(row.IsNull("CreationDate")))
                    {
                        documentBodyBE.CreationDate = Convert.ToDateTime(row["CreationDate"].ToString());
                    }

                    if (!(row.IsNull("CloseDate")))
                    {
                        documentBodyBE.ClosedDate = Convert.ToDateTime(row["CloseDate"].ToString());
                    }

                    if (!(row.IsNull("DeletedDate")))
                    {
                        documentBodyBE.DeletedDate = Convert.ToDateTime(row["DeletedDate"].ToString());
                    }

                    if (!(row.IsNull("Terminal")))
                    {
                        documentBodyBE.Terminal = Convert.ToInt32(row["Terminal"].ToString());
                    }

                    if (!(row.IsNull("NumDocCX")))
                    {
                        documentBodyBE.NumDocCX = Convert.ToInt32(row["NumDocCX"].ToString());
                    }

                    if (!(row.IsNull("Bar")))
                    {
                        documentBodyBE.Bar = Convert.ToInt32(row["Bar"].ToString());
                    }

                    if (!(row.IsNull("IdShop")))
                    {
                        documentBodyBE.IdShop = Convert.ToInt32(row["IdShop"].ToString());
                    }

                    if (!(row.IsNull("ReasonsCancellation")))
                    {
                        documentBodyBE.ReasonsCancellation = Convert.ToInt32(row["ReasonsCancellation"].ToString());
                    }

                    if (!(row.IsNull("Observation")))
                    {
                        documentBodyBE.Observation = row["Observation"].ToString();
                    }

                    // Same IsOffer mapping: "2" gives Automatic, "1" gives Manual, and any other
                    // non-null text gives None.
                    if (!(row.IsNull("IsOffer")))
                    {
                        string strOffer = row["IsOffer"].ToString();

                        if (strOffer == "2")
                        {
                            documentBodyBE.IsOffer = RalnoRa.Utils.OfferMethod.Automatic;
                        }
                        else if (strOffer == "1")
                        {
                            documentBodyBE.IsOffer = RalnoRa.Utils.OfferMethod.Manual;
                        }
                        else
                        {
                            documentBodyBE.IsOffer = RalnoRa.Utils.OfferMethod.None;
                        }

                    }

                    if (!(row.IsNull("SortKey")))
                    {
                        documentBodyBE.SortKey = Convert.ToInt32(row["SortKey"].ToString());
                    }

                    if (!(row.IsNull("HoldingTaxValue")))
                    {
                        documentBodyBE.HoldingTaxValue = RalnoRa.Utils.StringUtils.StringToDecimal(row["HoldingTaxValue"].ToString());
                    }

                    if (!(row.IsNull("TotalHoldingTaxes")))
                    {
                        documentBodyBE.TotalHoldingTaxes = RalnoRa.Utils.StringUtils.StringToDecimal(row["TotalHoldingTaxes"].ToString());
                    }

                    if (!(row.IsNull("CurrencyId")))
                    {
                        documentBodyBE.CurrencyId = Convert.ToInt32(row["CurrencyId"].ToString());
                    }

                    if (!(row.IsNull("CurrencyRate")))
                    {
                        documentBodyBE.CurrencyRate = RalnoRa.Utils.StringUtils.StringToDecimal(row["CurrencyRate"].ToString());
                    }

                    if (!(row.IsNull("PaymentDivisionDiscount")))
                    {
                        documentBodyBE.PaymentDivisionDiscount = RalnoRa.Utils.StringUtils.StringToDecimal(row["PaymentDivisionDiscount"].ToString());
                    }

                    if (!(row.IsNull("ServiceTaxValue")))
                    {
                        documentBodyBE.ServiceTaxValue = RalnoRa.Utils.StringUtils.StringToDecimal(row["ServiceTaxValue"].ToString());
                    }

                    if (!(row.IsNull("ServiceTaxUserId")))
                    {
                        documentBodyBE.ServiceTaxUserId = Convert.ToInt32(row["ServiceTaxUserId"].ToString());
                    }

                    // Empty strings are skipped before new Guid, which would throw on them.
                    if (!(row.IsNull("DocumentGuid")) && !string.IsNullOrEmpty(row["DocumentGuid"].ToString()))
                    {
                        documentBodyBE.DocumentGuid = new Guid(row["DocumentGuid"].ToString());
                    }

                    if (!(row.IsNull("Guid")) && !string.IsNullOrEmpty(row["Guid"].ToString()))
                    {
                        documentBodyBE.Guid = new Guid(row["Guid"].ToString());
                    }

                    if (!(row.IsNull("ParentGuid")) && !string.IsNullOrEmpty(row["ParentGuid"].ToString()))
                    {
                        documentBodyBE.ParentGuid = new Guid(row["ParentGuid"].ToString());
                    }

                    if (!(row.IsNull("NetPrice")))
                    {
                        documentBodyBE.NetPrice = RalnoRa.Utils.StringUtils.StringToDecimal(row["NetPrice"].ToString());
                    }

                    if (!(row.IsNull("OriginWarehouse")))
                    {
                        documentBodyBE.OriginWarehouse = Convert.ToInt32(row["OriginWarehouse"].ToString());
                    }

                    if (!(row.IsNull("DestinationWarehouse")))
                    {
                        documentBodyBE.DestinationWarehouse = Convert.ToInt32(row["DestinationWarehouse"].ToString());
                    }

                    if (!(row.IsNull("DiscountPercent1")))
                    {
                        documentBodyBE.DiscountPercent1 = RalnoRa.Utils.StringUtils.StringToDecimal(row["DiscountPercent1"].ToString());
                    }

                    if (!(row.IsNull("DiscountPercent2")))
                    {
                        documentBodyBE.DiscountPercent2 = RalnoRa.Utils.StringUtils.StringToDecimal(row["DiscountPercent2"].ToString());
                    }

                    if (!(row.IsNull("DiscountPercent3")))
                    {
                        documentBodyBE.DiscountPercent3 = RalnoRa.Utils.StringUtils.StringToDecimal(row["DiscountPercent3"].ToString());
                    }

                    if (!(row.IsNull("TotalNetAmount")))
                    {
                        documentBodyBE.TotalNetAmount = RalnoRa.Utils.StringUtils.StringToDecimal(row["TotalNetAmount"].ToString());
                    }

                    if (!(row.IsNull("TotalTaxAmount")))
                    {
                        documentBodyBE.TotalTaxAmount = RalnoRa.Utils.StringUtils.StringToDecimal(row["TotalTaxAmount"].ToString());
                    }

                    if (!(row.IsNull("TotalAmount")))
                    {
                        documentBodyBE.TotalAmount = RalnoRa.Utils.StringUtils.StringToDecimal(row["TotalAmount"].ToString());
                    }

                    // When TaxPointDate is null, it gets the same fixed fallback date used in
                    // GetAllDocumentBody.
                    if (!(row.IsNull("TaxPointDate")))
                    {
                        documentBodyBE.TaxPointDate = Convert.ToDateTime(row["TaxPointDate"].ToString());
                    }
                    else
                    {
                        documentBodyBE.TaxPointDate = new DateTime(1900, 1, 1);
                    }

                    if (!(row.IsNull("HeaderDiscountAmount")))
                    {
                        documentBodyBE.HeaderDiscountAmount = RalnoRa.Utils.StringUtils.StringToDecimal(row["HeaderDiscountAmount"].ToString());
                    }

                    // Commission is read only in this method; GetAllDocumentBody leaves that
                    // property unset.
                    if (!(row.IsNull("Commission")))
                    {
                        documentBodyBE.Commission = RalnoRa.Utils.StringUtils.StringToDecimal(row["Commission"].ToString());
                    }

                    if (!(row.IsNull("StockFlow")))
                    {
                        documentBodyBE.StockFlow = Convert.ToInt32(row["StockFlow"].ToString());
                    }

                    if (!(row.IsNull("StockBehavior")))
                    {
                        documentBodyBE.StockBehavior = Convert.ToInt32(row["StockBehavior"].ToString());
                    }

                    if (!(row.IsNull("LastCostPrice")))
                    {
                        documentBodyBE.LastCostPrice = RalnoRa.Utils.StringUtils.StringToDecimal(row["LastCostPrice"].ToString());
                    }

                    if (!(row.IsNull("AverageCostPrice")))
                    {
                        documentBodyBE.AverageCostPrice = RalnoRa.Utils.StringUtils.StringToDecimal(row["AverageCostPrice"].ToString());
                    }

                    if (!(row.IsNull("TaxAmount")))
                    {
                        documentBodyBE.TaxAmount = RalnoRa.Utils.StringUtils.StringToDecimal(row["TaxAmount"].ToString());
                    }

                    if (!(row.IsNull("SecondTaxAmount")))
                    {
                        documentBodyBE.SecondTaxAmount = RalnoRa.Utils.StringUtils.StringToDecimal(row["SecondTaxAmount"].ToString());
                    }

                    if (!(row.IsNull("SecondTaxId")))
                    {
                        documentBodyBE.SecondTaxId = Convert.ToInt32(row["SecondTaxId"].ToString());
                    }

                    if (!(row.IsNull("SecondTaxValue")))
                    {
                        documentBodyBE.SecondTaxValue = RalnoRa.Utils.StringUtils.StringToDecimal(row["SecondTaxValue"].ToString());
                    }

                    if (!(row.IsNull("Measure1")))
                    {
                        documentBodyBE.Measure1 = RalnoRa.Utils.StringUtils.StringToDecimal(row["Measure1"].ToString());
                    }

                    if (!(row.IsNull("Measure2")))
                    {
                        documentBodyBE.Measure2 = RalnoRa.Utils.StringUtils.StringToDecimal(row["Measure2"].ToString());
                    }

                    if (!(row.IsNull("Measure3")))
                    {
                        documentBodyBE.Measure3 = RalnoRa.Utils.StringUtils.StringToDecimal(row["Measure3"].ToString());
                    }

                    // The entity comes back without AttributesInfo, ItemBatch or
                    // ListItemSerialNumber being filled in from the global dictionaries.
                    return documentBodyBE;
                }
                else
                {
                    // Also reached when GetDataTable returns null.
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, and the caller gets null, just as when nothing matched.
                Log.Write(ex);
                return null;

            }
        }

        /// <summary>
        /// Looks up the SortKey of the line in tableName that matches all six values: board,
        /// creating user, bar, item key, retail price and discount. It returns 0 when no row
        /// matches, when the stored SortKey is null, or when the query fails. discount must not be
        /// null: Trim runs before the try block, so a null would throw straight to the caller.
        /// </summary>
        public int GetItemSortkey(int tableNumber, int userId
                    , int bar, string itemKeyId
                    , decimal retailPrice, string discount
                    , string tableName)
        {
            //tratar o desconto vazio
            if (discount.Trim() == "")
            {
                // A blank or whitespace-only discount, such as "  ", is sent as "0". That is the
                // same value the query puts in place of a null Discount column through ifnull.
                discount = "0";
            }

            // Six parameters, one for each @p_ placeholder in the query text. Their names must
            // match the placeholders exactly.
            SqliteParameter[] myParams = new SqliteParameter[6];
            myParams[0] = new SqliteParameter("@p_tableNumber", DbType.Int32); myParams[0].Value = tableNumber;
            myParams[1] = new SqliteParameter("@p_userId", DbType.Int32); myParams[1].Value = userId;
            myParams[2] = new SqliteParameter("@p_bar", DbType.Int32); myParams[2].Value = bar;
            myParams[3] = new SqliteParameter("@p_itemKeyId", DbType.String); myParams[3].Value = itemKeyId;
            myParams[4] = new SqliteParameter("@p_retailPrice", DbType.Decimal); myParams[4].Value = retailPrice;
            myParams[5] = new SqliteParameter("@p_discount", DbType.String); myParams[5].Value = discount;


            // The table name cannot be bound as a SQL parameter, so the text uses a <<TABLE>>
            // marker that is replaced below. Every other value is passed as a parameter.
            string cmdText = @"
				select
					ifnull(SortKey,0) as SortKey
					from <<TABLE>>
					where
						SaleZoneAreaObjectId = @p_tableNumber and 
						CreationUserId = @p_userId and
						bar = @p_bar and
						ItemKeyId = @p_itemKeyId and
						RetailPrice = @p_retailPrice and
						ifnull(Discount,0) = @p_discount;";

            // tableName is substituted into the query as given, before the command runs.
            cmdText = cmdText.Replace("<<TABLE>>", tableName);

            // The default of 0 is what the caller receives on no match and on any failure.
            int res = 0;

            try
            {
                // The first column of the returned row is the SortKey alias, which ifnull already
                // turns into 0 when the stored value is null.
                var tmp = GetDataRow(cmdText, myParams);

                // A null row means no line matched, and res stays 0.
                if (tmp != null)
                {
                    // The value is converted through its text, so a stored SortKey of 7 comes back
                    // as 7.
                    res = Convert.ToInt32(tmp[0].ToString());
                }
            }
            catch(Exception ex)
            {
                // The exception is logged and swallowed. The caller then sees 0, the same as for
                // no match.
                Log.Write(ex);
            }

            // Both the found value and the 0 fallback leave the method through this single return.
            return res;
        }
    }
}
