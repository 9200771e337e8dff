/*
 * Reads document body rows from SQLite and maps each row into a DocumentBodyBE, returning them as
 * a list. One method looks bodies up by number, document type and series in a table the caller
 * names, and joins tax and item-unit tables to fill extra holder text. The other method finds the
 * bodies that Documentsreferences points to as destinations of a given document guid. Both methods
 * build SQL by string concatenation, run it through Db.CurrentDatabase.GetDataTable and copy the
 * columns field by field, skipping NULLs. Any exception is logged and becomes a null result, so
 * callers must handle null as well as an empty list.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// All the database query going through this class will be related to Sqlite database only, so
    /// You don't need to check whether database is Sqlite or not, because it is sure it is Sqlite 
    /// database only.
    /// </summary>
    public partial class SqliteDA : ISqlDA
    {
        #region "Document Bodys"
        /// <summary>
        /// Get all the document bodys
        /// </summary>
        /// <param name="documentType"></param>
        /// <param name="serieId"></param>
        /// <param name="Number"></param>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        public List<DocumentBodyBE> GetAllDocumentBodyOf(int documentType, int serieId, int Number, string dataTable)
        {
            // Everything, including the per-row conversions, runs inside this try. One unparsable
            // value in any row, such as a bad date or guid text, discards every row already
            // mapped, and the caller gets null.
            try
            {
                // The table name is pasted unquoted into the FROM clause, so it may contain only
                // letters, digits, underscores and dots. For example, "DocumentsBodys" passes,
                // while a name with a space or semicolon fails. A null or empty name also fails.
                if (string.IsNullOrEmpty(dataTable) || !Regex.IsMatch(dataTable, @"^[A-Za-z0-9_\.]+$"))
                {
                    // A rejected table name gives null, the same result as a query or mapping
                    // failure, not an empty list.
                    return null;
                }

                // LEFT JOINs keep body rows that have no matching tax, item or unit. Adding
                // 0.000000 makes SQLite return the five money columns as REAL even when they are
                // stored as integers. ifnull makes SortKey, HoldingTaxValue and TotalHoldingTaxes
                // come back as 0, CurrencyId as 1, and both unit texts as '' instead of NULL. The
                // three filter values are ints, so their ToString text is only digits and an
                // optional minus sign. ORDER by DB.Id returns the list in ascending Id order.
                string sql = "Select DB.Id, DB.Session, DB.Shift, DB.SaleZoneAreaObjectId, DB.DocumentTypeId, " +
                "DB.SerieId, DB.Number, DB.SessionDate, DB.CreationUserId, DB.CreationDate, DB.CloseUserId, DB.CloseDate, " +
                "DB.SortNumber, DB.SortLevel, DB.EntityKeyId, DB.ItemKeyId, DB.ItemGroupId," +
                "DB.ItemDescription, DB.ItemType, DB.Quantity, (DB.RetailPrice + 0.000000) as RetailPrice, DB.TaxId, DB.TaxValue, (DB.Discount + 0.000000) as Discount, DB.DiscountValue, " +
                "(DB.TotalIncome + 0.000000) as TotalIncome, (DB.TotalTaxes + 0.000000) as TotalTaxes, (DB.TotalDiscounts + 0.000000) as TotalDiscounts, DB.Total, DB.PaymentType, " +
                "DB.Deleted, DB.DeletedDate, DB.OrderNumber, DB.Terminal, DB.NumDocCX, DB.Bar, DB.IdShop, DB.ReasonsCancellation, DB.Observation, DB.IsOffer, " +
                "ifnull(DB.SortKey,0) as SortKey, ifnull(DB.HoldingTaxValue,0) as HoldingTaxValue, ifnull(TotalHoldingTaxes,0) as TotalHoldingTaxes, ifnull(DB.CurrencyId, 1) as CurrencyId, DB.CurrencyRate, " +
                "XT.DocumentDescription as TaxDocDescriptionHolder, ifnull(XConfigItemsUnits.Description,'') as ItemUnitDescription," +
                " ifnull(XConfigItemsUnits.ShortName,'') as ItemUnit, DB.PaymentDivisionDiscount as PaymentDivisionDiscount, DB.ServiceTaxValue as ServiceTaxValue, " +
                "DB.ServiceTaxUserId as ServiceTaxUserId, DB.DocumentGuid as DocumentGuid, DB.Guid as Guid, DB.ParentGuid as ParentGuid, " +
                "DB.NetPrice as NetPrice, DB.OriginWarehouse as OriginWarehouse, DB.DestinationWarehouse as DestinationWarehouse, DB.DiscountPercent1 as DiscountPercent1, DB.DiscountPercent2 as DiscountPercent2, DB.DiscountPercent3 as DiscountPercent3, DB.TotalNetAmount as TotalNetAmount, DB.TotalTaxAmount as TotalTaxAmount, " +
                "DB.TotalAmount as TotalAmount, DB.TaxPointDate as TaxPointDate, DB.HeaderDiscountAmount as HeaderDiscountAmount, DB.Commission, " +
                "DB.StockFlow as StockFlow, DB.StockBehavior as StockBehavior, DB.LastCostPrice as LastCostPrice, DB.AverageCostPrice as AverageCostPrice, " +
                "DB.TaxAmount, DB.SecondTaxAmount , DB.SecondTaxId, DB.SecondTaxValue, DB.Measure1, DB.Measure2, DB.Measure3 From " + dataTable + " as DB LEFT JOIN xconfigtaxes AS XT ON DB.TaxId = XT.Id " +
                "LEFT JOIN Items on DB.ItemKeyId = Items.KeyId " +
                "LEFT JOIN XConfigItemsUnits on Items.UnitOfSale = XConfigItemsUnits.Id " +
                "WHERE DB.Number = " + Number.ToString() + " and DB.DocumentTypeId = " + documentType.ToString() + " and DB.SerieId = " + serieId.ToString()
                + " ORDER by DB.Id;";
                // A null DataTable is handled below and turns into a null return. A table with
                // zero rows gives an empty list.
                DataTable dtbl = Db.CurrentDatabase.GetDataTable(sql);
                
                // The list is created before the null check but is only returned when a table came
                // back.
                List<DocumentBodyBE> documentBodies = new List<DocumentBodyBE>();
                // This check makes the result three-way: null when no table came back, an empty
                // list when there were no rows, and a filled list otherwise.
                if (dtbl != null)
                {
                    // Rows are mapped in table order, which here is the Id order set by the query.
                    for (int i = 0; i < dtbl.Rows.Count; i++)
                    {
                        // A fresh entity is made per row. Any property whose column is NULL keeps
                        // whatever default DocumentBodyBE gives it.
                        DocumentBodyBE body = new DocumentBodyBE();
                        DataRow r = dtbl.Rows[i];
                        // Id is the only column read without a NULL check, and it is converted
                        // from the raw value, not from text. Convert.ToInt32 throws on DBNull, or
                        // on a value outside int range, so such a row ends the whole call in the
                        // catch.
                        body.Id = Convert.ToInt32(r["Id"]);
                        // Integer columns follow one pattern: skip NULL, then parse the value's
                        // text with Convert.ToInt32. Text such as "3" parses, but "3.0" from a
                        // REAL value throws a FormatException and sends the call to the catch.
                        if (r.IsNull("Session") == false)
                        {
                            body.Session = Convert.ToInt32(r["Session"].ToString());
                        }
                        if (r.IsNull("Shift") == false)
                        {
                            body.Shift = Convert.ToInt32(r["Shift"].ToString());
                        }
                        if (r.IsNull("SaleZoneAreaObjectId") == false)
                        {
                            body.SaleZoneAreaObjectId = Convert.ToInt32(r["SaleZoneAreaObjectId"].ToString());
                        }
                        if (r.IsNull("DocumentTypeId") == false)
                        {
                            body.DocumentTypeId = Convert.ToInt32(r["DocumentTypeId"].ToString());
                        }
                        if (r.IsNull("SerieId") == false)
                        {
                            body.SerieId = Convert.ToInt32(r["SerieId"].ToString());
                        }
                        if (r.IsNull("Number") == false)
                        {
                            body.Number = Convert.ToInt32(r["Number"].ToString());
                        }
                        if (r.IsNull("SessionDate") == false)
                        {
                            // Date columns are turned to text and parsed back with
                            // Convert.ToDateTime, which uses the current culture. The text must
                            // therefore be in a form that culture can read.
                            body.SessionDate = Convert.ToDateTime(r["SessionDate"].ToString());
                        }
                        if (r.IsNull("CreationUserId") == false)
                        {
                            body.CreationUserId = Convert.ToInt32(r["CreationUserId"].ToString());
                        }
                        if (r.IsNull("CloseUserId") == false)
                        {
                            body.CloseUserId = Convert.ToInt32(r["CloseUserId"].ToString());
                        }
                        if (r.IsNull("SortNumber") == false)
                        {
                            body.SortNumber = Convert.ToInt32(r["SortNumber"].ToString());
                        }
                        if (r.IsNull("SortLevel") == false)
                        {
                            body.SortLevel = Convert.ToInt32(r["SortLevel"].ToString());
                        }
                        if (r.IsNull("EntityKeyId") == false)
                        {
                            // EntityKeyId and ItemKeyId are kept as strings, unlike the numeric
                            // ids around them. ItemKeyId is also the join key to Items.KeyId in
                            // the query.
                            body.EntityKeyId = r["EntityKeyId"].ToString();
                        }
                        if (r.IsNull("ItemKeyId") == false)
                        {
                            body.ItemKeyId = r["ItemKeyId"].ToString();
                        }
                        if (r.IsNull("ItemGroupId") == false)
                        {
                            body.ItemGroupId = Convert.ToInt32(r["ItemGroupId"].ToString());
                        }
                        if (r.IsNull("ItemDescription") == false)
                        {
                            body.ItemDescription = r["ItemDescription"].ToString();

                        }
                        if (r.IsNull("ItemType") == false)
                        {
                            body.ItemType = Convert.ToInt32(r["ItemType"].ToString());
                        }
                        if (r.IsNull("Quantity") == false)
                        {
                            // Decimal columns go through their text form into
                            // StringUtils.StringToDecimal rather than through Convert, so the
                            // parsing rules are whatever that helper applies.
                            body.Quantity = StringUtils.StringToDecimal(r["Quantity"].ToString());
                        }
                        if (r.IsNull("RetailPrice") == false)
                        {
                            body.RetailPrice = StringUtils.StringToDecimal(r["RetailPrice"].ToString());
                        }
                        if (r.IsNull("TaxId") == false)
                        {
                            body.TaxId = Convert.ToInt32(r["TaxId"].ToString());
                        }
                        if (r.IsNull("TaxValue") == false)
                        {
                            body.TaxValue = StringUtils.StringToDecimal(r["TaxValue"].ToString());
                        }
                        if (r.IsNull("Discount") == false)
                        {
                            // Discount is stored on the entity as text, not as a number. Because
                            // the query adds 0.000000, the text is that of a REAL value.
                            // DiscountValue just below is parsed to decimal.
                            body.Discount = r["Discount"].ToString();
                        }
                        if (r.IsNull("DiscountValue") == false)
                        {
                            body.DiscountValue = StringUtils.StringToDecimal(r["DiscountValue"].ToString());
                        }
                        if (r.IsNull("TotalIncome") == false)
                        {
                            body.TotalIncome = StringUtils.StringToDecimal(r["TotalIncome"].ToString());
                        }
                        if (r.IsNull("TotalTaxes") == false)
                        {
                            body.TotalTaxes = StringUtils.StringToDecimal(r["TotalTaxes"].ToString());
                        }
                        if (r.IsNull("TotalDiscounts") == false)
                        {
                            body.TotalDiscounts = StringUtils.StringToDecimal(r["TotalDiscounts"].ToString());
                        }
                        if (r.IsNull("Total") == false)
                        {
                            body.Total = StringUtils.StringToDecimal(r["Total"].ToString());
                        }
                        if (r.IsNull("PaymentType") == false)
                        {
                            body.PaymentType = Convert.ToInt32(r["PaymentType"].ToString());
                        }
                        if (r.IsNull("Deleted") == false)
                        {
                            // Convert.ToBoolean on a string accepts only "True" or "False",
                            // ignoring case and surrounding spaces. A stored 1 or 0 gives the text
                            // "1" or "0", which throws a FormatException and makes the whole call
                            // return null. The destination lookup reads this column through
                            // DbUtil.GetBoolean on the raw value instead.
                            body.Deleted = Convert.ToBoolean(r["Deleted"].ToString());
                        }
                        if (r.IsNull("OrderNumber") == false)
                        {
                            body.OrderNumber = Convert.ToInt32(r["OrderNumber"].ToString());
                        }
                        if (r.IsNull("CreationDate") == false)
                        {
                            body.CreationDate = Convert.ToDateTime(r["CreationDate"].ToString());
                        }
                        if (r.IsNull("CloseDate") == false)
                        {
                            // The CloseDate column fills the property named ClosedDate.
                            body.ClosedDate = Convert.ToDateTime(r["CloseDate"].ToString());
                        }
                        if (r.IsNull("DeletedDate") == false)
                        {
                            body.DeletedDate = Convert.ToDateTime(r["DeletedDate"].ToString());
                        }
                        if (r.IsNull("Terminal") == false)
                        {
                            body.Terminal = Convert.ToInt32(r["Terminal"].ToString());
                        }
                        if (r.IsNull("NumDocCX") == false)
                        {
                            body.NumDocCX = Convert.ToInt32(r["NumDocCX"].ToString());
                        }
                        if (r.IsNull("Bar") == false)
                        {
                            body.Bar = Convert.ToInt32(r["Bar"].ToString());
                        }
                        if (r.IsNull("IdShop") == false)
                        {
                            body.IdShop = Convert.ToInt32(r["IdShop"].ToString());
                        }
                        if (r.IsNull("ReasonsCancellation") == false)
                        {
                            body.ReasonsCancellation = Convert.ToInt32(r["ReasonsCancellation"].ToString());
                        }
                        if (r.IsNull("Observation") == false)
                        {
                            body.Observation = r["Observation"].ToString();
                        }
                        
                        // IsOffer is matched on its text. "2" maps to Automatic, "1" to Manual,
                        // and any other non-NULL text, for example "0", maps to None. A NULL
                        // leaves the entity's default untouched.
                        if (r.IsNull("IsOffer") == false)
                        {
                            string isOffer = r["IsOffer"].ToString();
                            if (isOffer == "2")
                            {
                                body.IsOffer = OfferMethod.Automatic;
                            }
                            else if (isOffer == "1")
                            {
                                body.IsOffer = OfferMethod.Manual;
                            }
                            else
                            {
                                body.IsOffer = OfferMethod.None;
                            }
                        }
                        
                        // The query wraps SortKey in ifnull(…,0), so this column is never NULL
                        // here and SortKey is always assigned, with 0 when the row had no value.
                        if (r.IsNull("SortKey") == false)
                        {
                            body.SortKey = Convert.ToInt32(r["SortKey"].ToString());
                        }
                        if (r.IsNull("HoldingTaxValue") == false)
                        {
                            body.HoldingTaxValue = StringUtils.StringToDecimal(r["HoldingTaxValue"].ToString());
                        }
                        if (r.IsNull("TotalHoldingTaxes") == false)
                        {
                            body.TotalHoldingTaxes = StringUtils.StringToDecimal(r["TotalHoldingTaxes"].ToString());
                        }
                        // Because of ifnull(DB.CurrencyId, 1) in the query, a body with no
                        // currency comes back with CurrencyId 1 rather than the entity default.
                        if (r.IsNull("CurrencyId") == false)
                        {
                            body.CurrencyId = Convert.ToInt32(r["CurrencyId"].ToString());
                        }
                        if (r.IsNull("CurrencyRate") == false)
                        {
                            body.CurrencyRate = StringUtils.StringToDecimal(r["CurrencyRate"].ToString());
                        }
                       
                        // This text comes from the LEFT JOIN on xconfigtaxes. It is NULL, and so
                        // skipped, when the body's TaxId has no matching tax row.
                        if (r.IsNull("TaxDocDescriptionHolder") == false)
                        {
                            body.TaxDocDescriptionHolder = r["TaxDocDescriptionHolder"].ToString();
                        }
                       
                        // Both unit texts are wrapped in ifnull(…,''), so when the item or its
                        // unit of sale has no match, the holders get an empty string rather than
                        // staying unset.
                        if (r.IsNull("ItemUnitDescription") == false)
                        {
                            body.ItemUnitDescriptionHolder = r["ItemUnitDescription"].ToString();
                        }
                        if (r.IsNull("ItemUnit") == false)
                        {
                            body.ItemUnitHolder = r["ItemUnit"].ToString();
                        }
                        if (r.IsNull("PaymentDivisionDiscount") == false)
                        {
                            body.PaymentDivisionDiscount = StringUtils.StringToDecimal(r["PaymentDivisionDiscount"].ToString());
                        }
                        if (r.IsNull("ServiceTaxValue") == false)
                        {
                            body.ServiceTaxValue = StringUtils.StringToDecimal(r["ServiceTaxValue"].ToString());
                        }

                        if (r.IsNull("ServiceTaxUserId") == false)
                        {
                            body.ServiceTaxUserId = Convert.ToInt32(r["ServiceTaxUserId"].ToString());
                        }

                        // Guid columns are skipped when NULL or empty text. Any other text must be
                        // in a form the Guid constructor accepts, or a FormatException sends the
                        // whole call to the catch.
                        if (r.IsNull("DocumentGuid")==false && !string.IsNullOrEmpty(r["DocumentGuid"].ToString()))
                        { body.DocumentGuid = new Guid(r["DocumentGuid"].ToString()); }

                        if (r.IsNull("Guid") == false && !string.IsNullOrEmpty(r["Guid"].ToString()))
                        { body.Guid = new Guid(r["Guid"].ToString()); }

                        // ParentGuid follows the same rule. An empty string leaves the entity's
                        // default rather than producing Guid.Empty from text.
                        if (r.IsNull("ParentGuid") == false && !string.IsNullOrEmpty(r["ParentGuid"].ToString()))
                        { body.ParentGuid = new Guid(r["ParentGuid"].ToString()); }

                        if (r.IsNull("NetPrice") == false)
                        {
                            body.NetPrice = StringUtils.StringToDecimal(r["NetPrice"].ToString());
                        }
                        if (r.IsNull("OriginWarehouse") == false)
                        {
                            body.OriginWarehouse = Convert.ToInt32(r["OriginWarehouse"].ToString());
                        }
                        if (r.IsNull("DestinationWarehouse") == false)
                        {
                            body.DestinationWarehouse = Convert.ToInt32(r["DestinationWarehouse"].ToString());
                        }
                        if (r.IsNull("DiscountPercent1") == false)
                        {
                            body.DiscountPercent1 = StringUtils.StringToDecimal(r["DiscountPercent1"].ToString());
                        }
                        if (r.IsNull("DiscountPercent2") == false)
                        {
                            body.DiscountPercent2 = StringUtils.StringToDecimal(r["DiscountPercent2"].ToString());
                        }
                        if (r.IsNull("DiscountPercent3") == false)
                        {
                            body.DiscountPercent3 = StringUtils.StringToDecimal(r["DiscountPercent3"].ToString());
                        }

                        if (r.IsNull("TotalNetAmount") == false)
                        {
                            body.TotalNetAmount = StringUtils.StringToDecimal(r["TotalNetAmount"].ToString());
                        }

                        if (r.IsNull("TotalTaxAmount") == false)
                        {
                            body.TotalTaxAmount = StringUtils.StringToDecimal(r["TotalTaxAmount"].ToString());
                        }

                        if (r.IsNull("TotalAmount") == false)
                        {
                            body.TotalAmount = StringUtils.StringToDecimal(r["TotalAmount"].ToString());
                        }

                        // In this method only, a NULL TaxPointDate is replaced by 1 January 1900,
                        // so every body returned here has a tax point date set.
                        if (r.IsNull("TaxPointDate") == false)
                        {
                            body.TaxPointDate = Convert.ToDateTime(r["TaxPointDate"].ToString());
                        }
                        else
                        {
                            body.TaxPointDate = new DateTime(1900, 1, 1);
                        }
                        if (r.IsNull("HeaderDiscountAmount") == false)
                        {
                            body.HeaderDiscountAmount = StringUtils.StringToDecimal(r["HeaderDiscountAmount"].ToString());
                        }

                        if (r.IsNull("StockFlow") == false)
                        {
                            body.StockFlow = Convert.ToInt32(r["StockFlow"].ToString());
                        }
                        if (r.IsNull("StockBehavior") == false)
                        {
                            body.StockBehavior = Convert.ToInt32(r["StockBehavior"].ToString());
                        }
                        if (r.IsNull("LastCostPrice") == false)
                        {
                            body.LastCostPrice = StringUtils.StringToDecimal(r["LastCostPrice"].ToString());
                        }
                        if (r.IsNull("AverageCostPrice") == false)
                        {
                            body.AverageCostPrice = StringUtils.StringToDecimal(r["AverageCostPrice"].ToString());
                        }
                        if (r.IsNull("TaxAmount") == false)
                        {
                            body.TaxAmount = StringUtils.StringToDecimal(r["TaxAmount"].ToString());
                        }

                        if (r.IsNull("SecondTaxAmount") == false)
                        {
                            body.SecondTaxAmount = StringUtils.StringToDecimal(r["SecondTaxAmount"].ToString());
                        }

                        if (r.IsNull("SecondTaxId") == false)
                        {
                            body.SecondTaxId = Convert.ToInt32(r["SecondTaxId"].ToString());
                        }

                        if (r.IsNull("SecondTaxValue") == false)
                        {
                            body.SecondTaxValue = StringUtils.StringToDecimal(r["SecondTaxValue"].ToString());
                        }

                        if (r.IsNull("Measure1") == false)
                        {
                            body.Measure1 = StringUtils.StringToDecimal(r["Measure1"].ToString());
                        }
                        if (r.IsNull("Measure2") == false)
                        {
                            body.Measure2 = StringUtils.StringToDecimal(r["Measure2"].ToString());
                        }
                        if (r.IsNull("Measure3") == false)
                        {
                            body.Measure3 = StringUtils.StringToDecimal(r["Measure3"].ToString());
                        }
                        // A body is added only after all its columns have mapped. A conversion
                        // failure part-way through a row ends the call, not just that row.
                        documentBodies.Add(body);
                    }
                    // The list is returned even when it is empty, which happens when no body
                    // matches the number, type and series.
                    return documentBodies;
                }
                // Reached only when GetDataTable gave null, so that case shows up to the caller as
                // null, the same as an error.
                return null;
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed. The caller sees null, which it cannot
                // tell apart from a rejected table name or a null DataTable.
                Log.Write(ex);
                return null;
            }
        }
        /// <summary>
        /// Get all the document bodys referenced as destination bodys of a given document
        /// </summary>
        /// <param name="destinationDocumentGuid"></param>
        /// <returns></returns>
        public List<DocumentBodyBE> GetAllDocumentBodyFromDestination(Guid destinationDocumentGuid)
        {
            // As in the lookup by number, any conversion error in any row ends the whole call in
            // the catch, and the caller gets null.
            try
            {
                // The INNER JOIN matches on both the document guid and the body guid, so only body
                // rows named as a destination in a reference row are returned. A body matched by
                // several such reference rows appears once per match. The guid is written in
                // Guid.ToString's default form, 36 lowercase hex digits and hyphens, and compared
                // as text. The query sets no ORDER BY. DB.* brings no joined holder columns and
                // applies no ifnull defaults.
                string sql = "SELECT DB.* FROM DocumentsBodys " +
                                "AS DB INNER JOIN Documentsreferences " +
                                "AS DR ON DB.DocumentGuid=DR.DestinationDocumentGuid " +
                                "AND DB.Guid=DR.DestinationBodyGuid " +
                                "WHERE DR.DestinationDocumentGuid='" + destinationDocumentGuid.ToString() + "';";
                // Unlike the lookup by number, a null DataTable here leads to an empty list rather
                // than null.
                DataTable dtbl = Db.CurrentDatabase.GetDataTable(sql);

                // This list is returned both when the table is null and when it has no rows. Only
                // an exception gives null.
                List<DocumentBodyBE> documentBodies = new List<DocumentBodyBE>();
                if (dtbl != null)
                {
                    for (int i = 0; i < dtbl.Rows.Count; i++)
                    {
                        DocumentBodyBE body = new DocumentBodyBE();
                        DataRow r = dtbl.Rows[i];
                        // Id is converted from the raw value without a NULL check. A NULL or
                        // out-of-range Id throws and the whole call returns null.
                        body.Id = Convert.ToInt32(r["Id"]);
                        if (r.IsNull("Session") == false)
                        {
                            body.Session = Convert.ToInt32(r["Session"].ToString());
                        }
                        if (r.IsNull("Shift") == false)
                        {
                            body.Shift = Convert.ToInt32(r["Shift"].ToString());
                        }
                        if (r.IsNull("SaleZoneAreaObjectId") == false)
                        {
                            body.SaleZoneAreaObjectId = Convert.ToInt32(r["SaleZoneAreaObjectId"].ToString());
                        }
                        if (r.IsNull("DocumentTypeId") == false)
                        {
                            body.DocumentTypeId = Convert.ToInt32(r["DocumentTypeId"].ToString());
                        }
                        if (r.IsNull("SerieId") == false)
                        {
                            body.SerieId = Convert.ToInt32(r["SerieId"].ToString());
                        }
                        if (r.IsNull("Number") == false)
                        {
                            body.Number = Convert.ToInt32(r["Number"].ToString());
                        }
                        if (r.IsNull("SessionDate") == false)
                        {
                            body.SessionDate = Convert.ToDateTime(r["SessionDate"].ToString());
                        }
                        if (r.IsNull("CreationUserId") == false)
                        {
                            body.CreationUserId = Convert.ToInt32(r["CreationUserId"].ToString());
                        }
                        if (r.IsNull("CloseUserId") == false)
                        {
                            body.CloseUserId = Convert.ToInt32(r["CloseUserId"].ToString());
                        }
                        if (r.IsNull("SortNumber") == false)
                        {
                            body.SortNumber = Convert.ToInt32(r["SortNumber"].ToString());
                        }
                        if (r.IsNull("SortLevel") == false)
                        {
                            body.SortLevel = Convert.ToInt32(r["SortLevel"].ToString());
                        }
                        if (r.IsNull("EntityKeyId") == false)
                        {
                            body.EntityKeyId = r["EntityKeyId"].ToString();
                        }
                        if (r.IsNull("ItemKeyId") == false)
                        {
                            body.ItemKeyId = r["ItemKeyId"].ToString();
                        }
                        if (r.IsNull("ItemGroupId") == false)
                        {
                            body.ItemGroupId = Convert.ToInt32(r["ItemGroupId"].ToString());
                        }
                        if (r.IsNull("ItemDescription") == false)
                        {
                            body.ItemDescription = r["ItemDescription"].ToString();

                        }
                        if (r.IsNull("ItemType") == false)
                        {
                            body.ItemType = Convert.ToInt32(r["ItemType"].ToString());
                        }
                        if (r.IsNull("Quantity") == false)
                        {
                            body.Quantity = StringUtils.StringToDecimal(r["Quantity"].ToString());
                        }
                        if (r.IsNull("RetailPrice") == false)
                        {
                            body.RetailPrice = StringUtils.StringToDecimal(r["RetailPrice"].ToString());
                        }
                        if (r.IsNull("TaxId") == false)
                        {
                            body.TaxId = Convert.ToInt32(r["TaxId"].ToString());
                        }
                        if (r.IsNull("TaxValue") == false)
                        {
                            body.TaxValue = StringUtils.StringToDecimal(r["TaxValue"].ToString());
                        }
                        // Discount is kept as text. Because DB.* applies no + 0.000000 here, the
                        // text is whatever form the stored value has, which may differ from the
                        // text the lookup by number produces.
                        if (r.IsNull("Discount") == false)
                        {
                            body.Discount = r["Discount"].ToString();
                        }
                        if (r.IsNull("DiscountValue") == false)
                        {
                            body.DiscountValue = StringUtils.StringToDecimal(r["DiscountValue"].ToString());
                        }
                        if (r.IsNull("TotalIncome") == false)
                        {
                            body.TotalIncome = StringUtils.StringToDecimal(r["TotalIncome"].ToString());
                        }
                        if (r.IsNull("TotalTaxes") == false)
                        {
                            body.TotalTaxes = StringUtils.StringToDecimal(r["TotalTaxes"].ToString());
                        }
                        if (r.IsNull("TotalDiscounts") == false)
                        {
                            body.TotalDiscounts = StringUtils.StringToDecimal(r["TotalDiscounts"].ToString());
                        }
                        if (r.IsNull("Total") == false)
                        {
                            body.Total = StringUtils.StringToDecimal(r["Total"].ToString());
                        }
                        if (r.IsNull("PaymentType") == false)
                        {
                            body.PaymentType = Convert.ToInt32(r["PaymentType"].ToString());
                        }
                        if (r.IsNull("Deleted") == false)
                        {
                            // Deleted is read through DbUtil.GetBoolean on the raw column value,
                            // not through Convert.ToBoolean on its text as in the lookup by
                            // number.
                            body.Deleted = DbUtil.GetBoolean(r["Deleted"]);
                        }
                        if (r.IsNull("OrderNumber") == false)
                        {
                            body.OrderNumber = Convert.ToInt32(r["OrderNumber"].ToString());
                        }
                        if (r.IsNull("CreationDate") == false)
                        {
                            body.CreationDate = Convert.ToDateTime(r["CreationDate"].ToString());
                        }
                        if (r.IsNull("CloseDate") == false)
                        {
                            body.ClosedDate = Convert.ToDateTime(r["CloseDate"].ToString());
                        }
                        if (r.IsNull("DeletedDate") == false)
                        {
                            body.DeletedDate = Convert.ToDateTime(r["DeletedDate"].ToString());
                        }
                        if (r.IsNull("Terminal") == false)
                        {
                            body.Terminal = Convert.ToInt32(r["Terminal"].ToString());
                        }
                        if (r.IsNull("NumDocCX") == false)
                        {
                            body.NumDocCX = Convert.ToInt32(r["NumDocCX"].ToString());
                        }
                        if (r.IsNull("Bar") == false)
                        {
                            body.Bar = Convert.ToInt32(r["Bar"].ToString());
                        }
                        if (r.IsNull("IdShop") == false)
                        {
                            body.IdShop = Convert.ToInt32(r["IdShop"].ToString());
                        }
                        if (r.IsNull("ReasonsCancellation") == false)
                        {
                            body.ReasonsCancellation = Convert.ToInt32(r["ReasonsCancellation"].ToString());
                        }
                        if (r.IsNull("Observation") == false)
                        {
                            body.Observation = r["Observation"].ToString();
                        }
                        // Same mapping as the lookup by number: "2" to Automatic, "1" to Manual,
                        // any other non-NULL text to None, and NULL leaves the default.
                        if (r.IsNull("IsOffer") == false)
                        {
                            string isOffer = r["IsOffer"].ToString();
                            if (isOffer == "2")
                            {
                                body.IsOffer = OfferMethod.Automatic;
                            }
                            else if (isOffer == "1")
                            {
                                body.IsOffer = OfferMethod.Manual;
                            }
                            else
                            {
                                body.IsOffer = OfferMethod.None;
                            }
                        }
                        // With no ifnull in this query, a NULL SortKey leaves the entity default
                        // rather than becoming 0.
                        if (r.IsNull("SortKey") == false)
                        {
                            body.SortKey = Convert.ToInt32(r["SortKey"].ToString());
                        }
                        if (r.IsNull("HoldingTaxValue") == false)
                        {
                            body.HoldingTaxValue = StringUtils.StringToDecimal(r["HoldingTaxValue"].ToString());
                        }
                        if (r.IsNull("TotalHoldingTaxes") == false)
                        {
                            body.TotalHoldingTaxes = StringUtils.StringToDecimal(r["TotalHoldingTaxes"].ToString());
                        }
                        // With no ifnull(…, 1) in this query, a NULL CurrencyId keeps the entity
                        // default instead of 1, so the two methods can give different currency ids
                        // for the same row.
                        if (r.IsNull("CurrencyId") == false)
                        {
                            body.CurrencyId = Convert.ToInt32(r["CurrencyId"].ToString());
                        }
                        if (r.IsNull("CurrencyRate") == false)
                        {
                            body.CurrencyRate = StringUtils.StringToDecimal(r["CurrencyRate"].ToString());
                        }

                        // TaxDocDescriptionHolder and the two item-unit holders are not filled
                        // here, because DB.* returns only body columns. Bodies from this method
                        // have those holders unset.
                        if (r.IsNull("PaymentDivisionDiscount") == false)
                        {
                            body.PaymentDivisionDiscount = StringUtils.StringToDecimal(r["PaymentDivisionDiscount"].ToString());
                        }
                        if (r.IsNull("ServiceTaxValue") == false)
                        {
                            body.ServiceTaxValue = StringUtils.StringToDecimal(r["ServiceTaxValue"].ToString());
                        }

                        if (r.IsNull("ServiceTaxUserId") == false)
                        {
                            body.ServiceTaxUserId = Convert.ToInt32(r["ServiceTaxUserId"].ToString());
                        }

                        // Guid columns are parsed only when non-NULL and non-empty. Malformed text
                        // throws and makes the whole call return null.
                        if (r.IsNull("DocumentGuid") == false && !string.IsNullOrEmpty(r["DocumentGuid"].ToString()))
                        { body.DocumentGuid = new Guid(r["DocumentGuid"].ToString()); }

                        if (r.IsNull("Guid") == false && !string.IsNullOrEmpty(r["Guid"].ToString()))
                        { body.Guid = new Guid(r["Guid"].ToString()); }

                        if(r.IsNull("ParentGuid")==false && !string.IsNullOrEmpty(r["ParentGuid"].ToString()))
                            { body.ParentGuid = new Guid(r["ParentGuid"].ToString()); }

                        if (r.IsNull("NetPrice") == false)
                        {
                            body.NetPrice = StringUtils.StringToDecimal(r["NetPrice"].ToString());
                        }
                        if (r.IsNull("OriginWarehouse") == false)
                        {
                            body.OriginWarehouse = Convert.ToInt32(r["OriginWarehouse"].ToString());
                        }
                        if (r.IsNull("DestinationWarehouse") == false)
                        {
                            body.DestinationWarehouse = Convert.ToInt32(r["DestinationWarehouse"].ToString());
                        }
                        if (r.IsNull("DiscountPercent1") == false)
                        {
                            body.DiscountPercent1 = StringUtils.StringToDecimal(r["DiscountPercent1"].ToString());
                        }
                        if (r.IsNull("DiscountPercent2") == false)
                        {
                            body.DiscountPercent2 = StringUtils.StringToDecimal(r["DiscountPercent2"].ToString());
                        }
                        if (r.IsNull("DiscountPercent3") == false)
                        {
                            body.DiscountPercent3 = StringUtils.StringToDecimal(r["DiscountPercent3"].ToString());
                        }

                        if (r.IsNull("TotalNetAmount") == false)
                        {
                            body.TotalNetAmount = StringUtils.StringToDecimal(r["TotalNetAmount"].ToString());
                        }

                        if (r.IsNull("TotalTaxAmount") == false)
                        {
                            body.TotalTaxAmount = StringUtils.StringToDecimal(r["TotalTaxAmount"].ToString());
                        }

                        if (r.IsNull("TotalAmount") == false)
                        {
                            body.TotalAmount = StringUtils.StringToDecimal(r["TotalAmount"].ToString());
                        }

                        // Unlike the lookup by number, there is no fallback date here. A NULL
                        // TaxPointDate leaves the entity's default.
                        if (r.IsNull("TaxPointDate") == false)
                        {
                            body.TaxPointDate = Convert.ToDateTime(r["TaxPointDate"].ToString());
                        }
                        if (r.IsNull("HeaderDiscountAmount") == false)
                        {
                            body.HeaderDiscountAmount = StringUtils.StringToDecimal(r["HeaderDiscountAmount"].ToString());
                        }
                        if (r.IsNull("StockFlow") == false)
                        {
                            body.StockFlow = Convert.ToInt32(r["StockFlow"].ToString());
                        }
                        if (r.IsNull("StockBehavior") == false)
                        {
                            body.StockBehavior = Convert.ToInt32(r["StockBehavior"].ToString());
                        }
                        if (r.IsNull("LastCostPrice") == false)
                        {
                            body.LastCostPrice = StringUtils.StringToDecimal(r["LastCostPrice"].ToString());
                        }
                        if (r.IsNull("AverageCostPrice") == false)
                        {
                            body.AverageCostPrice = StringUtils.StringToDecimal(r["AverageCostPrice"].ToString());
                        }
                        if (r.IsNull("TaxAmount") == false)
                        {
                            body.TaxAmount = StringUtils.StringToDecimal(r["TaxAmount"].ToString());
                        }

                        if (r.IsNull("SecondTaxAmount") == false)
                        {
                            body.SecondTaxAmount = StringUtils.StringToDecimal(r["SecondTaxAmount"].ToString());
                        }

                        if (r.IsNull("SecondTaxId") == false)
                        {
                            body.SecondTaxId = Convert.ToInt32(r["SecondTaxId"].ToString());
                        }

                        if (r.IsNull("SecondTaxValue") == false)
                        {
                            body.SecondTaxValue = StringUtils.StringToDecimal(r["SecondTaxValue"].ToString());
                        }

                        if (r.IsNull("Measure1") == false)
                        {
                            body.Measure1 = StringUtils.StringToDecimal(r["Measure1"].ToString());
                        }
                        if (r.IsNull("Measure2") == false)
                        {
                            body.Measure2 = StringUtils.StringToDecimal(r["Measure2"].ToString());
                        }
                        if (r.IsNull("Measure3") == false)
                        {
                            body.Measure3 = StringUtils.StringToDecimal(r["Measure3"].ToString());
                        }
                        // Each row adds one entity, so a body matched by more than one reference
                        // row is added more than once.
                        documentBodies.Add(body);
                    }
                    // The filled list, or an empty one when no reference row matched.
                    return documentBodies;
                }
                // Reached when GetDataTable gave null. Here that case gives an empty list, so only
                // an exception yields null from this method.
                return documentBodies;
            }
            catch (Exception ex)
            {
                // The exception is logged and null is returned. A caller that assumes a non-null
                // list from this method, because of the empty-list paths above, still has to
                // handle this case.
                Log.Write(ex);
                return null;
            }
        }
        #endregion
    }
}
