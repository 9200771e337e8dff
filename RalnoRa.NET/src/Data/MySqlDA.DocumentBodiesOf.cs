/*
 * Loads the line rows of a single document from a caller-named table and turns each row into a
 * DocumentBodyBE. GetAllDocumentBodyOf builds a MySQL SELECT that joins the lines to tax, item
 * group, item and unit tables, runs it through Db.CurrentDatabase.GetDataTable, and maps every
 * column itself. FillBodiesListFrom maps an already loaded DataTable the same way but reads fewer
 * columns. Neither method keeps state between calls, and each returns a new list. A NULL column
 * leaves the matching property at whatever DocumentBodyBE starts with. The two methods differ on
 * failure: the first logs the error and returns null, while the second lets exceptions reach its
 * caller.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Entities;
using RalnoRa.Utils;
using RalnoRa.Exceptions;
using System.Data;

namespace RalnoRa.Data
{
    public partial class MySqlDA : ISqlDA
    {
        #region Documents 

        #region Document Body

        /// <summary>
        /// Getting all document bodys
        /// </summary>
        public List<DocumentBodyBE> GetAllDocumentBodyOf(int documentType, int serieId, int Number, string dataTable)
        {
            // Every failure inside this block is caught below, logged and turned into a null
            // return. That covers query errors and bad conversions, such as unparsable text in a
            // column or a malformed Guid, so one bad row discards the whole result.
            try
            {
                // A document is identified by its Number, DocumentTypeId and SerieId together, and
                // all three must match. The three ints are written into the statement as decimal
                // text. dataTable becomes the FROM table as given, so it must name a table that
                // has every DB column listed here. The LEFT JOINs keep a line even when its TaxId,
                // ItemKeyId or unit has no match; the joined columns then come back NULL or take
                // the ifnull fallback. Rows are ordered by DB.Id, and the list keeps that order.
                string sStatement = "Select " +
                                        "DB.Id, " +
"DB.Session, " +
             "DB.Shift, " +
"DB.SaleZoneAreaObjectId, " +
"DB.DocumentTypeId, " +
"DB.SerieId, " +
"DB.Number, " +
"DB.SessionDate, " +
    "DB.CreationUserId, " +
    "DB.CreationDate, " +
 "DB.CloseUserId, " +
 "DB.CloseDate, " +
 "DB.SortNumber, " +
 "DB.SortLevel, " +
 "DB.EntityKeyId, " +
"DB.ItemKeyId, " +
"DB.ItemGroupId," +
"DB.ItemDescription, " +
"DB.ItemType, " +
"DB.Quantity, " +
    "(DB.RetailPrice + 0.000000) as RetailPrice, " +
 "DB.TaxId, " +
 "DB.TaxValue, " +
 "DB.Discount as Discount, " +
 "DB.DiscountValue, " +
    "(DB.TotalIncome + 0.000000) as TotalIncome, " +
    "(DB.TotalTaxes + 0.000000) as TotalTaxes, " +
    "(DB.TotalDiscounts + 0.000000) as TotalDiscounts, " +
    "(DB.HeaderDiscountAmount + 0.000000) as HeaderDiscountAmount, " +
"DB.Total, " +
"DB.PaymentType, " +
"DB.Deleted, " +
    "DB.DeletedDate, " +
 "DB.OrderNumber, " +
 "DB.Terminal, " +
 "DB.NumDocCX, " +
"DB.Bar, " +
"DB.IdShop, " +
"DB.ReasonsCancellation, " +
    "DB.Observation, " +
"DB.IsOffer, " +
"ifnull(DB.SortKey,0) as SortKey, " +
"ifnull(HoldingTaxValue,0) as HoldingTaxValue, " +
"ifnull(TotalHoldingTaxes,0) as TotalHoldingTaxes, " +
"ifnull(DB.CurrencyId, 1) as CurrencyId, " +
"DB.CurrencyRate, " +
"XT.DocumentDescription as TaxDocDescriptionHolder,   " +
 "ifnull(XConfigItemsUnits.Description,'') as ItemUnitDescription, " +
 "ifnull(XConfigItemsUnits.ShortName,'') as ItemUnit, " +
"DB.PaymentDivisionDiscount, " +
"DB.ServiceTaxValue, " +
"DB.ServiceTaxUserId, " +
"DB.DocumentGuid, " +
"DB.Guid, " +
"DB.ParentGuid, " +
"DB.NetPrice, " +
"DB.OriginWarehouse, " +
"DB.DestinationWarehouse, " +
"DB.DiscountPercent1, " +
"DB.DiscountPercent2, " +
"DB.DiscountPercent3, " +
"DB.TotalNetAmount, " +
"DB.TotalTaxAmount, " +
"DB.TotalAmount, " +
"DB.TaxPointDate, " +
"DB.Commission, " +
"DB.StockFlow, " +
"DB.StockBehavior, " +
"DB.LastCostPrice, " +
"DB.AverageCostPrice, " +
"DB.TaxAmount, " +
"DB.SecondTaxAmount, " +
"DB.SecondTaxId, " +
"DB.SecondTaxValue, " +
"DB.Measure1, " +
"DB.Measure2, " +
"DB.Measure3 " +
                        "From " + dataTable + " as DB " +
                            "LEFT JOIN xconfigtaxes AS XT ON DB.TaxId = XT.Id " +
                            "LEFT JOIN ItemsGroups ON DB.ItemGroupId = ItemsGroups.Id " +
                            "LEFT JOIN Items ON DB.ItemKeyId = Items.KeyId " +
                            "LEFT JOIN XConfigItemsUnits ON Items.UnitOfSale = XConfigItemsUnits.Id" +
                            " WHERE " +
                                "DB.Number = " + Number + " and " +
                                "DB.DocumentTypeId = " + documentType + " and " +
                                "DB.SerieId = " + serieId +
                            " ORDER BY DB.Id; ";

                // GetDataTable runs the statement. A null result is handled below by returning
                // null rather than an empty list.
                DataTable dt = Db.CurrentDatabase.GetDataTable(sStatement);
                // A query that matches no lines still produces a non-null table with zero rows. In
                // that case this empty list is returned, so callers can tell "no lines" (an empty
                // list) apart from "no table or error" (null).
                List<DocumentBodyBE> bodies = new List<DocumentBodyBE>();

                if (dt != null)
                {
                    // Each row becomes one new DocumentBodyBE, so list entries never share an
                    // instance.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DocumentBodyBE body = new DocumentBodyBE();
                        DataRow row = dt.Rows[i];

                        // Id is converted without a NULL check, so every row must carry an Id. A
                        // DBNull here throws, and the catch then returns null for the whole call.
                        body.Id = Convert.ToInt32(row["Id"]);

                        // The integer columns are converted through their text with
                        // Convert.ToInt32(string). A value such as "12" parses, but text like
                        // "1.5" throws FormatException and ends the call in the catch.
                        if (!row.IsNull("Session"))
                        {
                            body.Session = Convert.ToInt32(row["Session"].ToString());
                        }
                        if (!row.IsNull("Shift"))
                        {
                            body.Shift = Convert.ToInt32(row["Shift"].ToString());
                        }
                        if (!row.IsNull("SaleZoneAreaObjectId"))
                        {
                            body.SaleZoneAreaObjectId = Convert.ToInt32(row["SaleZoneAreaObjectId"].ToString());
                        }
                        if (!row.IsNull("DocumentTypeId"))
                        {
                            body.DocumentTypeId = Convert.ToInt32(row["DocumentTypeId"].ToString());
                        }
                        if (!row.IsNull("SerieId"))
                        {
                            body.SerieId = Convert.ToInt32(row["SerieId"].ToString());
                        }
                        if (!row.IsNull("Number"))
                        {
                            body.Number = Convert.ToInt32(row["Number"].ToString());
                        }
                        // Dates are turned into text and parsed back with Convert.ToDateTime, so
                        // the text form must be readable under the current culture.
                        if (!row.IsNull("SessionDate"))
                        {
                            body.SessionDate = Convert.ToDateTime(row["SessionDate"].ToString());
                        }
                        if (!row.IsNull("CreationUserId"))
                        {
                            body.CreationUserId = Convert.ToInt32(row["CreationUserId"].ToString());
                        }
                        if (!row.IsNull("CloseUserId"))
                        {
                            body.CloseUserId = Convert.ToInt32(row["CloseUserId"].ToString());
                        }
                        if (!row.IsNull("SortNumber"))
                        {
                            body.SortNumber = Convert.ToInt32(row["SortNumber"].ToString());
                        }
                        if (!row.IsNull("SortLevel"))
                        {
                            body.SortLevel = Convert.ToInt32(row["SortLevel"].ToString());
                        }
                        // The key columns EntityKeyId and ItemKeyId are kept as strings, not
                        // numbers. ItemKeyId is also the join key to Items.KeyId in the query.
                        if (!row.IsNull("EntityKeyId"))
                        {
                            body.EntityKeyId = row["EntityKeyId"].ToString();
                        }
                        if (!row.IsNull("ItemKeyId"))
                        {
                            body.ItemKeyId = row["ItemKeyId"].ToString();
                        }
                        if (!row.IsNull("ItemGroupId"))
                        {
                            body.ItemGroupId = Convert.ToInt32(row["ItemGroupId"].ToString());
                        }
                        if (!row.IsNull("ItemDescription"))
                        {
                            body.ItemDescription = row["ItemDescription"].ToString();
                        }
                        if (!row.IsNull("ItemType"))
                        {
                            body.ItemType = Convert.ToInt32(row["ItemType"].ToString());
                        }
                        // Decimal amounts are read from their text by StringUtils.StringToDecimal
                        // rather than by a direct cast. How that text is parsed therefore depends
                        // on that helper.
                        if (!row.IsNull("Quantity"))
                        {
                            body.Quantity = RalnoRa.Utils.StringUtils.StringToDecimal(row["Quantity"].ToString());
                        }
                        // RetailPrice is the "+ 0.000000" expression from the query. For a DECIMAL
                        // column, MySQL gives the sum the larger of the two scales, so a value
                        // stored as 2.5 reaches the parser with at least six decimals, as
                        // 2.500000.
                        if (!row.IsNull("RetailPrice"))
                        {
                            body.RetailPrice = RalnoRa.Utils.StringUtils.StringToDecimal(row["RetailPrice"].ToString());
                        }
                        if (!row.IsNull("TaxId"))
                        {
                            body.TaxId = Convert.ToInt32(row["TaxId"].ToString());
                        }
                        if (!row.IsNull("TaxValue"))
                        {
                            body.TaxValue = RalnoRa.Utils.StringUtils.StringToDecimal(row["TaxValue"].ToString());
                        }
                        // Discount is taken as raw text, while DiscountValue just below is parsed
                        // as a decimal amount.
                        if (!row.IsNull("Discount"))
                        {
                            body.Discount = row["Discount"].ToString();
                        }
                        if (!row.IsNull("DiscountValue"))
                        {
                            body.DiscountValue = RalnoRa.Utils.StringUtils.StringToDecimal(row["DiscountValue"].ToString());
                        }
                        if (!row.IsNull("TotalIncome"))
                        {
                            body.TotalIncome = RalnoRa.Utils.StringUtils.StringToDecimal(row["TotalIncome"].ToString());
                        }
                        if (!row.IsNull("TotalTaxes"))
                        {
                            body.TotalTaxes = RalnoRa.Utils.StringUtils.StringToDecimal(row["TotalTaxes"].ToString());
                        }
                        if (!row.IsNull("TotalDiscounts"))
                        {
                            body.TotalDiscounts = RalnoRa.Utils.StringUtils.StringToDecimal(row["TotalDiscounts"].ToString());
                        }
                        if (!row.IsNull("HeaderDiscountAmount"))
                        {
                            body.HeaderDiscountAmount = RalnoRa.Utils.StringUtils.StringToDecimal(row["HeaderDiscountAmount"].ToString());
                        }
                        if (!row.IsNull("Total"))
                        {
                            body.Total = RalnoRa.Utils.StringUtils.StringToDecimal(row["Total"].ToString());
                        }
                        if (!row.IsNull("PaymentType"))
                        {
                            body.PaymentType = Convert.ToInt32(row["PaymentType"].ToString());
                        }
                        // Deleted is converted by DbUtil.GetBoolean from the raw value instead of
                        // from its text.
                        if (!row.IsNull("Deleted"))
                        {
                            body.Deleted = DbUtil.GetBoolean(row["Deleted"]);
                        }
                        if (!row.IsNull("OrderNumber"))
                        {
                            body.OrderNumber = Convert.ToInt32(row["OrderNumber"].ToString());
                        }
                        if (!row.IsNull("CreationDate"))
                        {
                            body.CreationDate = Convert.ToDateTime(row["CreationDate"].ToString());
                        }
                        // The CloseDate column fills the property named ClosedDate.
                        if (!row.IsNull("CloseDate"))
                        {
                            body.ClosedDate = Convert.ToDateTime(row["CloseDate"].ToString());
                        }
                        if (!row.IsNull("DeletedDate"))
                        {
                            body.DeletedDate = Convert.ToDateTime(row["DeletedDate"].ToString());
                        }
                        if (!row.IsNull("Terminal"))
                        {
                            body.Terminal = Convert.ToInt32(row["Terminal"].ToString());
                        }
                        if (!row.IsNull("NumDocCX"))
                        {
                            body.NumDocCX = Convert.ToInt32(row["NumDocCX"].ToString());
                        }
                        if (!row.IsNull("Bar"))
                        {
                            body.Bar = Convert.ToInt32(row["Bar"].ToString());
                        }
                        if (!row.IsNull("IdShop"))
                        {
                            body.IdShop = Convert.ToInt32(row["IdShop"].ToString());
                        }
                        if (!row.IsNull("ReasonsCancellation"))
                        {
                            body.ReasonsCancellation = Convert.ToInt32(row["ReasonsCancellation"].ToString());
                        }
                        if (!row.IsNull("Observation"))
                        {
                            body.Observation = row["Observation"].ToString();
                        }

                        // IsOffer is matched on its text. "2" maps to Automatic, "1" to Manual,
                        // and any other non-NULL text, for example "0", maps to None. A NULL value
                        // leaves the property untouched.
                        if (!row.IsNull("IsOffer"))
                        {
                            string val = row["IsOffer"].ToString();
                            if (val == "2") { body.IsOffer = OfferMethod.Automatic; }
                            else if (val == "1") { body.IsOffer = OfferMethod.Manual; }
                            else { body.IsOffer = OfferMethod.None; }
                        }

                        // The query wraps SortKey in ifnull(...,0), so this check always passes
                        // here. A line stored with NULL gets SortKey 0.
                        if (!row.IsNull("SortKey"))
                        {
                            body.SortKey = Convert.ToInt32(row["SortKey"].ToString());
                        }

                        // HoldingTaxValue and TotalHoldingTaxes are also wrapped in ifnull(...,0)
                        // by the query. A NULL stored amount therefore arrives as 0, not as a
                        // skipped column.
                        if (!row.IsNull("HoldingTaxValue"))
                        {
                            body.HoldingTaxValue = RalnoRa.Utils.StringUtils.StringToDecimal(row["HoldingTaxValue"].ToString());
                        }

                        if (!row.IsNull("TotalHoldingTaxes"))
                        {
                            body.TotalHoldingTaxes = RalnoRa.Utils.StringUtils.StringToDecimal(row["TotalHoldingTaxes"].ToString());
                        }

                        // Because of ifnull(DB.CurrencyId, 1) in the query, a line without a
                        // currency is read as CurrencyId 1. CurrencyRate has no such fallback and
                        // is only set when present.
                        if (!row.IsNull("CurrencyId"))
                        {
                            body.CurrencyId = Convert.ToInt32(row["CurrencyId"].ToString());
                        }
                        if (!row.IsNull("CurrencyRate"))
                        {
                            body.CurrencyRate = RalnoRa.Utils.StringUtils.StringToDecimal(row["CurrencyRate"].ToString());
                        }

                        // This description comes from the xconfigtaxes join. It is NULL, and so
                        // left unset, when the line's TaxId matches no tax row.
                        if (!row.IsNull("TaxDocDescriptionHolder"))
                        {
                            body.TaxDocDescriptionHolder = row["TaxDocDescriptionHolder"].ToString();
                        }                       
                        // Both unit columns are wrapped in ifnull(...,''), so they are never NULL.
                        // An item with no Items match or no unit gets empty strings rather than
                        // leaving the holders unset.
                        if (!row.IsNull("ItemUnitDescription"))
                        {
                            body.ItemUnitDescriptionHolder = row["ItemUnitDescription"].ToString();
                        }
                        if (!row.IsNull("ItemUnit"))
                        {
                            body.ItemUnitHolder = row["ItemUnit"].ToString();
                        }

                        if (!row.IsNull("PaymentDivisionDiscount"))
                        {
                            body.PaymentDivisionDiscount = RalnoRa.Utils.StringUtils.StringToDecimal(row["PaymentDivisionDiscount"].ToString());
                        }
                        if (!row.IsNull("ServiceTaxValue"))
                        {
                            body.ServiceTaxValue = RalnoRa.Utils.StringUtils.StringToDecimal(row["ServiceTaxValue"].ToString());
                        }
                        if (!row.IsNull("ServiceTaxUserId"))
                        {
                            body.ServiceTaxUserId = Convert.ToInt32(row["ServiceTaxUserId"].ToString());
                        }
                        // A Guid is set only when the column is non-NULL and its text is
                        // non-empty, so an empty string leaves the property at its default. Any
                        // other text must parse as a Guid, or new Guid throws and the catch
                        // returns null.
                        if (!row.IsNull("DocumentGuid") && !string.IsNullOrEmpty(row["DocumentGuid"].ToString()))
                        {
                            body.DocumentGuid = new Guid(row["DocumentGuid"].ToString());
                        }
                        if (!row.IsNull("Guid") && !string.IsNullOrEmpty(row["Guid"].ToString()))
                        {
                            body.Guid = new Guid(row["Guid"].ToString());
                        }
                        if (!row.IsNull("ParentGuid") && !string.IsNullOrEmpty(row["ParentGuid"].ToString()))
                        {
                            body.ParentGuid = new Guid(row["ParentGuid"].ToString());
                        }
                        if (!row.IsNull("NetPrice"))
                        {
                            body.NetPrice = RalnoRa.Utils.StringUtils.StringToDecimal(row["NetPrice"].ToString());
                        }
                        if (!row.IsNull("OriginWarehouse"))
                        {
                            body.OriginWarehouse = Convert.ToInt32(row["OriginWarehouse"].ToString());
                        }
                        if (!row.IsNull("DestinationWarehouse"))
                        {
                            body.DestinationWarehouse = Convert.ToInt32(row["DestinationWarehouse"].ToString());
                        }
                        if (!row.IsNull("DiscountPercent1"))
                        {
                            body.DiscountPercent1 = RalnoRa.Utils.StringUtils.StringToDecimal(row["DiscountPercent1"].ToString());
                        }
                        if (!row.IsNull("DiscountPercent2"))
                        {
                            body.DiscountPercent2 = RalnoRa.Utils.StringUtils.StringToDecimal(row["DiscountPercent2"].ToString());
                        }
                        if (!row.IsNull("DiscountPercent3"))
                        {
                            body.DiscountPercent3 = RalnoRa.Utils.StringUtils.StringToDecimal(row["DiscountPercent3"].ToString());
                        }
                        if (!row.IsNull("TotalNetAmount"))
                        {
                            body.TotalNetAmount = RalnoRa.Utils.StringUtils.StringToDecimal(row["TotalNetAmount"].ToString());
                        }
                        if (!row.IsNull("TotalTaxAmount"))
                        {
                            body.TotalTaxAmount = RalnoRa.Utils.StringUtils.StringToDecimal(row["TotalTaxAmount"].ToString());
                        }
                        if (!row.IsNull("TotalAmount"))
                        {
                            body.TotalAmount = RalnoRa.Utils.StringUtils.StringToDecimal(row["TotalAmount"].ToString());
                        }
                        // TaxPointDate follows the same text round trip as the other dates.
                        if (!row.IsNull("TaxPointDate"))
                        {
                            body.TaxPointDate = Convert.ToDateTime(row["TaxPointDate"].ToString());
                        }
                        if (!row.IsNull("Commission"))
                        {
                            body.Commission = RalnoRa.Utils.StringUtils.StringToDecimal(row["Commission"].ToString());
                        }
                        if (!row.IsNull("StockFlow"))
                        {
                            body.StockFlow = Convert.ToInt32(row["StockFlow"].ToString());
                        }
                        if (!row.IsNull("StockBehavior"))
                        {
                            body.StockBehavior = Convert.ToInt32(row["StockBehavior"].ToString());
                        }
                        if (!row.IsNull("LastCostPrice"))
                        {
                            body.LastCostPrice = RalnoRa.Utils.StringUtils.StringToDecimal(row["LastCostPrice"].ToString());
                        }
                        if (!row.IsNull("AverageCostPrice"))
                        {
                            body.AverageCostPrice = RalnoRa.Utils.StringUtils.StringToDecimal(row["AverageCostPrice"].ToString());
                        }
                        if (!row.IsNull("TaxAmount"))
                        {
                            body.TaxAmount = RalnoRa.Utils.StringUtils.StringToDecimal(row["TaxAmount"].ToString());
                        }
                        if (!row.IsNull("SecondTaxAmount"))
                        {
                            body.SecondTaxAmount= RalnoRa.Utils.StringUtils.StringToDecimal(row["SecondTaxAmount"].ToString());
                        }
                        if (!row.IsNull("SecondTaxId"))
                        {
                            body.SecondTaxId = Convert.ToInt32(row["SecondTaxId"].ToString());
                        }
                        if (!row.IsNull("SecondTaxValue"))
                        {
                            body.SecondTaxValue= RalnoRa.Utils.StringUtils.StringToDecimal(row["SecondTaxValue"].ToString());
                        }
                        // Measure1 to Measure3 are the last columns read. They appear in the
                        // SELECT list without a trailing comma before FROM, so a new column added
                        // after them needs its own separator.
                        if (!row.IsNull("Measure1"))
                        {
                            body.Measure1 = RalnoRa.Utils.StringUtils.StringToDecimal(row["Measure1"].ToString());
                        }
                        if (!row.IsNull("Measure2"))
                        {
                            body.Measure2 = RalnoRa.Utils.StringUtils.StringToDecimal(row["Measure2"].ToString());
                        }
                        if (!row.IsNull("Measure3"))
                        {
                            body.Measure3 = RalnoRa.Utils.StringUtils.StringToDecimal(row["Measure3"].ToString());
                        }

                        // The body is added only after every column has been mapped. An exception
                        // part way through means no partial body is added.
                        bodies.Add(body);
                    }

                    return bodies;
                }

                // This is reached only when GetDataTable returned null, which callers see the same
                // way as a caught error.
                return null;
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed. Callers get null and must check for it
                // before using the list.
                Log.Write(e);
                return null;
            }
        }

        /// <summary>
        /// Maps rows that some query has already loaded, and returns an empty list for a null
        /// table. Unlike GetAllDocumentBodyOf, it has no try/catch, so a failed conversion or a
        /// missing column throws to the caller. It also never reads HeaderDiscountAmount,
        /// Commission, TaxDocDescriptionHolder, ItemUnitDescriptionHolder or ItemUnitHolder; those
        /// properties keep their defaults on the bodies it returns.
        /// </summary>
        private List<DocumentBodyBE> FillBodiesListFrom(DataTable dt)
        {
            // Created before the null check, so a null table yields this empty list rather than
            // null.
            List<DocumentBodyBE> bodies = new List<DocumentBodyBE>();

            if (dt != null)
            {
                // These two variables are declared once and reassigned each pass. A fresh
                // DocumentBodyBE is still created per row, so the list entries are distinct
                // objects.
                DocumentBodyBE body = null;
                DataRow row = null;

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    body = new DocumentBodyBE();
                    row = dt.Rows[i];

                    // As in GetAllDocumentBodyOf, Id must be non-NULL. Both this indexer and
                    // IsNull need the named column to exist, so the table must contain every
                    // column read below or an ArgumentException is thrown.
                    body.Id = Convert.ToInt32(row["Id"]);

                    // Integer columns are parsed from their text, so any non-integer text throws
                    // FormatException straight out of this method.
                    if (!row.IsNull("Session"))
                    {
                        body.Session = Convert.ToInt32(row["Session"].ToString());
                    }
                    if (!row.IsNull("Shift"))
                    {
                        body.Shift = Convert.ToInt32(row["Shift"].ToString());
                    }
                    if (!row.IsNull("SaleZoneAreaObjectId"))
                    {
                        body.SaleZoneAreaObjectId = Convert.ToInt32(row["SaleZoneAreaObjectId"].ToString());
                    }
                    if (!row.IsNull("DocumentTypeId"))
                    {
                        body.DocumentTypeId = Convert.ToInt32(row["DocumentTypeId"].ToString());
                    }
                    if (!row.IsNull("SerieId"))
                    {
                        body.SerieId = Convert.ToInt32(row["SerieId"].ToString());
                    }
                    if (!row.IsNull("Number"))
                    {
                        body.Number = Convert.ToInt32(row["Number"].ToString());
                    }
                    if (!row.IsNull("SessionDate"))
                    {
                        // Dates are read through their text with Convert.ToDateTime, so their
                        // string form must be parsable under the current culture.
                        body.SessionDate = Convert.ToDateTime(row["SessionDate"].ToString());
                    }
                    if (!row.IsNull("CreationUserId"))
                    {
                        body.CreationUserId = Convert.ToInt32(row["CreationUserId"].ToString());
                    }
                    if (!row.IsNull("CloseUserId"))
                    {
                        body.CloseUserId = Convert.ToInt32(row["CloseUserId"].ToString());
                    }
                    if (!row.IsNull("SortNumber"))
                    {
                        body.SortNumber = Convert.ToInt32(row["SortNumber"].ToString());
                    }
                    if (!row.IsNull("SortLevel"))
                    {
                        body.SortLevel = Convert.ToInt32(row["SortLevel"].ToString());
                    }
                    if (!row.IsNull("EntityKeyId"))
                    {
                        body.EntityKeyId = row["EntityKeyId"].ToString();
                    }
                    if (!row.IsNull("ItemKeyId"))
                    {
                        body.ItemKeyId = row["ItemKeyId"].ToString();
                    }
                    if (!row.IsNull("ItemGroupId"))
                    {
                        body.ItemGroupId = Convert.ToInt32(row["ItemGroupId"].ToString());
                    }
                    if (!row.IsNull("ItemDescription"))
                    {
                        body.ItemDescription = row["ItemDescription"].ToString();
                    }
                    if (!row.IsNull("ItemType"))
                    {
                        body.ItemType = Convert.ToInt32(row["ItemType"].ToString());
                    }
                    if (!row.IsNull("Quantity"))
                    {
                        // Decimals come from the value's text via StringUtils.StringToDecimal, as
                        // in the query-based method.
                        body.Quantity = RalnoRa.Utils.StringUtils.StringToDecimal(row["Quantity"].ToString());
                    }
                    if (!row.IsNull("RetailPrice"))
                    {
                        body.RetailPrice = RalnoRa.Utils.StringUtils.StringToDecimal(row["RetailPrice"].ToString());
                    }
                    if (!row.IsNull("TaxId"))
                    {
                        body.TaxId = Convert.ToInt32(row["TaxId"].ToString());
                    }
                    if (!row.IsNull("TaxValue"))
                    {
                        body.TaxValue = RalnoRa.Utils.StringUtils.StringToDecimal(row["TaxValue"].ToString());
                    }
                    if (!row.IsNull("Discount"))
                    {
                        body.Discount = row["Discount"].ToString();
                    }
                    if (!row.IsNull("DiscountValue"))
                    {
                        body.DiscountValue = RalnoRa.Utils.StringUtils.StringToDecimal(row["DiscountValue"].ToString());
                    }
                    if (!row.IsNull("TotalIncome"))
                    {
                        body.TotalIncome = RalnoRa.Utils.StringUtils.StringToDecimal(row["TotalIncome"].ToString());
                    }
                    if (!row.IsNull("TotalTaxes"))
                    {
                        body.TotalTaxes = RalnoRa.Utils.StringUtils.StringToDecimal(row["TotalTaxes"].ToString());
                    }
                    if (!row.IsNull("TotalDiscounts"))
                    {
                        body.TotalDiscounts = RalnoRa.Utils.StringUtils.StringToDecimal(row["TotalDiscounts"].ToString());
                    }
                    // HeaderDiscountAmount is not read between TotalDiscounts and Total here, so
                    // it stays unset on these bodies.
                    if (!row.IsNull("Total"))
                    {
                        body.Total = RalnoRa.Utils.StringUtils.StringToDecimal(row["Total"].ToString());
                    }
                    if (!row.IsNull("PaymentType"))
                    {
                        body.PaymentType = Convert.ToInt32(row["PaymentType"].ToString());
                    }
                    if (!row.IsNull("Deleted"))
                    {
                        body.Deleted = DbUtil.GetBoolean(row["Deleted"]);
                    }
                    if (!row.IsNull("OrderNumber"))
                    {
                        body.OrderNumber = Convert.ToInt32(row["OrderNumber"].ToString());
                    }
                    if (!row.IsNull("CreationDate"))
                    {
                        body.CreationDate = Convert.ToDateTime(row["CreationDate"].ToString());
                    }
                    if (!row.IsNull("CloseDate"))
                    {
                        // The CloseDate column maps to ClosedDate, as in the other method.
                        body.ClosedDate = Convert.ToDateTime(row["CloseDate"].ToString());
                    }
                    if (!row.IsNull("DeletedDate"))
                    {
                        body.DeletedDate = Convert.ToDateTime(row["DeletedDate"].ToString());
                    }
                    if (!row.IsNull("Terminal"))
                    {
                        body.Terminal = Convert.ToInt32(row["Terminal"].ToString());
                    }
                    if (!row.IsNull("NumDocCX"))
                    {
                        body.NumDocCX = Convert.ToInt32(row["NumDocCX"].ToString());
                    }
                    if (!row.IsNull("Bar"))
                    {
                        body.Bar = Convert.ToInt32(row["Bar"].ToString());
                    }
                    if (!row.IsNull("IdShop"))
                    {
                        body.IdShop = Convert.ToInt32(row["IdShop"].ToString());
                    }
                    if (!row.IsNull("ReasonsCancellation"))
                    {
                        body.ReasonsCancellation = Convert.ToInt32(row["ReasonsCancellation"].ToString());
                    }
                    if (!row.IsNull("Observation"))
                    {
                        body.Observation = row["Observation"].ToString();
                    }

                    // Same mapping as before: "2" is Automatic, "1" is Manual, and any other
                    // non-NULL text is None.
                    if (!row.IsNull("IsOffer"))
                    {
                        string val = row["IsOffer"].ToString();
                        if (val == "2") { body.IsOffer = OfferMethod.Automatic; }
                        else if (val == "1") { body.IsOffer = OfferMethod.Manual; }
                        else { body.IsOffer = OfferMethod.None; }
                    }

                    // SortKey may really be NULL here unless the caller's query applied ifnull.
                    // NULL leaves the property untouched instead of setting 0.
                    if (!row.IsNull("SortKey"))
                    {
                        body.SortKey = Convert.ToInt32(row["SortKey"].ToString());
                    }

                    if (!row.IsNull("HoldingTaxValue"))
                    {
                        body.HoldingTaxValue = RalnoRa.Utils.StringUtils.StringToDecimal(row["HoldingTaxValue"].ToString());
                    }

                    if (!row.IsNull("TotalHoldingTaxes"))
                    {
                        body.TotalHoldingTaxes = RalnoRa.Utils.StringUtils.StringToDecimal(row["TotalHoldingTaxes"].ToString());
                    }

                    // No currency fallback is applied here. A NULL CurrencyId leaves the property
                    // at its default unless the source query substituted a value.
                    if (!row.IsNull("CurrencyId"))
                    {
                        body.CurrencyId = Convert.ToInt32(row["CurrencyId"].ToString());
                    }
                    if (!row.IsNull("CurrencyRate"))
                    {
                        body.CurrencyRate = RalnoRa.Utils.StringUtils.StringToDecimal(row["CurrencyRate"].ToString());
                    }

                    // The tax document description and item unit holders are skipped at this
                    // point, so these bodies never carry them.
                    if (!row.IsNull("PaymentDivisionDiscount"))
                    {
                        body.PaymentDivisionDiscount = RalnoRa.Utils.StringUtils.StringToDecimal(row["PaymentDivisionDiscount"].ToString());
                    }
                    if (!row.IsNull("ServiceTaxValue"))
                    {
                        body.ServiceTaxValue = RalnoRa.Utils.StringUtils.StringToDecimal(row["ServiceTaxValue"].ToString());
                    }
                    if (!row.IsNull("ServiceTaxUserId"))
                    {
                        body.ServiceTaxUserId = Convert.ToInt32(row["ServiceTaxUserId"].ToString());
                    }
                    // A Guid needs non-NULL, non-empty text. Malformed text makes new Guid throw,
                    // and that exception leaves this method uncaught.
                    if (!row.IsNull("DocumentGuid") && !string.IsNullOrEmpty(row["DocumentGuid"].ToString()))
                    {
                        body.DocumentGuid = new Guid(row["DocumentGuid"].ToString());
                    }
                    if (!row.IsNull("Guid") && !string.IsNullOrEmpty(row["Guid"].ToString()))
                    {
                        body.Guid = new Guid(row["Guid"].ToString());
                    }
                    if (!row.IsNull("ParentGuid") && !string.IsNullOrEmpty(row["ParentGuid"].ToString()))
                    {
                        body.ParentGuid = new Guid(row["ParentGuid"].ToString());
                    }
                    if (!row.IsNull("NetPrice"))
                    {
                        body.NetPrice = RalnoRa.Utils.StringUtils.StringToDecimal(row["NetPrice"].ToString());
                    }
                    if (!row.IsNull("OriginWarehouse"))
                    {
                        body.OriginWarehouse = Convert.ToInt32(row["OriginWarehouse"].ToString());
                    }
                    if (!row.IsNull("DestinationWarehouse"))
                    {
                        body.DestinationWarehouse = Convert.ToInt32(row["DestinationWarehouse"].ToString());
                    }
                    if (!row.IsNull("DiscountPercent1"))
                    {
                        body.DiscountPercent1 = RalnoRa.Utils.StringUtils.StringToDecimal(row["DiscountPercent1"].ToString());
                    }
                    if (!row.IsNull("DiscountPercent2"))
                    {
                        body.DiscountPercent2 = RalnoRa.Utils.StringUtils.StringToDecimal(row["DiscountPercent2"].ToString());
                    }
                    if (!row.IsNull("DiscountPercent3"))
                    {
                        body.DiscountPercent3 = RalnoRa.Utils.StringUtils.StringToDecimal(row["DiscountPercent3"].ToString());
                    }
                    if (!row.IsNull("TotalNetAmount"))
                    {
                        body.TotalNetAmount = RalnoRa.Utils.StringUtils.StringToDecimal(row["TotalNetAmount"].ToString());
                    }
                    if (!row.IsNull("TotalTaxAmount"))
                    {
                        body.TotalTaxAmount = RalnoRa.Utils.StringUtils.StringToDecimal(row["TotalTaxAmount"].ToString());
                    }
                    if (!row.IsNull("TotalAmount"))
                    {
                        body.TotalAmount = RalnoRa.Utils.StringUtils.StringToDecimal(row["TotalAmount"].ToString());
                    }
                    // After TaxPointDate the mapping goes straight to StockFlow, without the
                    // Commission column that the query-based method reads.
                    if (!row.IsNull("TaxPointDate"))
                    {
                        body.TaxPointDate = Convert.ToDateTime(row["TaxPointDate"].ToString());
                    }
                    if (!row.IsNull("StockFlow"))
                    {
                        body.StockFlow = Convert.ToInt32(row["StockFlow"].ToString());
                    }
                    if (!row.IsNull("StockBehavior"))
                    {
                        body.StockBehavior = Convert.ToInt32(row["StockBehavior"].ToString());
                    }
                    if (!row.IsNull("LastCostPrice"))
                    {
                        body.LastCostPrice = RalnoRa.Utils.StringUtils.StringToDecimal(row["LastCostPrice"].ToString());
                    }
                    if (!row.IsNull("AverageCostPrice"))
                    {
                        body.AverageCostPrice = RalnoRa.Utils.StringUtils.StringToDecimal(row["AverageCostPrice"].ToString());
                    }
                    if (!row.IsNull("TaxAmount"))
                    {
                        body.TaxAmount = RalnoRa.Utils.StringUtils.StringToDecimal(row["TaxAmount"].ToString());
                    }
                    if (!row.IsNull("SecondTaxAmount"))
                    {
                        body.SecondTaxAmount = RalnoRa.Utils.StringUtils.StringToDecimal(row["SecondTaxAmount"].ToString());
                    }
                    if (!row.IsNull("SecondTaxId"))
                    {
                        body.SecondTaxId = Convert.ToInt32(row["SecondTaxId"].ToString());
                    }
                    if (!row.IsNull("SecondTaxValue"))
                    {
                        body.SecondTaxValue = RalnoRa.Utils.StringUtils.StringToDecimal(row["SecondTaxValue"].ToString());
                    }
                    // The measures are the last columns mapped. Each must still exist in the table
                    // even when its value is NULL.
                    if (!row.IsNull("Measure1"))
                    {
                        body.Measure1 = RalnoRa.Utils.StringUtils.StringToDecimal(row["Measure1"].ToString());
                    }
                    if (!row.IsNull("Measure2"))
                    {
                        body.Measure2 = RalnoRa.Utils.StringUtils.StringToDecimal(row["Measure2"].ToString());
                    }
                    if (!row.IsNull("Measure3"))
                    {
                        body.Measure3 = RalnoRa.Utils.StringUtils.StringToDecimal(row["Measure3"].ToString());
                    }

                    // A row is appended only after all its columns mapped without error.
                    bodies.Add(body);
                }
            }
            // Returns the list in the table's row order. It is empty both for a null table and for
            // a table with zero rows.
            return bodies;
        }
        #endregion
       
        #endregion

    }
}
