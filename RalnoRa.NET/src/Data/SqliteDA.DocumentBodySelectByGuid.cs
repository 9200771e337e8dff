/*
 * Reads one document body row, chosen by its Guid from a SQLite table the caller names, and turns
 * it into a DocumentBodyBE. DocumentBodySelect builds a fixed column list and puts the table name
 * into the SQL. It then fetches a single DataRow through GetDataRow and copies each column into
 * the entity, mostly by formatting the cell as text and parsing it back as an int, decimal,
 * DateTime or Guid. A null column becomes 0, an empty string, a fixed default date or
 * OfferMethod.None, or, for some fields, keeps whatever the new entity already holds. Any failure
 * is written to the log and rethrown, and a second method forwards a two-argument call to a
 * three-argument GetAllTableDocuments overload with false as the last argument.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public partial class SqliteDA : ISqlDA
    {

        /// <summary>
        /// Returns null when GetDataRow yields no row for the Guid, and otherwise an entity filled
        /// from that row. The table argument goes into the SQL text as it is, so it must name a
        /// table that has every listed column. Otherwise the query fails, and the error is logged
        /// and rethrown to the caller.
        /// </summary>
        public DocumentBodyBE DocumentBodySelect(Guid documentBodyGuid, string table)
        {
            DocumentBodyBE documentBodyBE;
            // Holds the single row returned by GetDataRow; null means no row matched the Guid.
            DataRow row;
            // Five columns are wrapped in ifnull, so SQLite never returns null for them: SortKey,
            // HoldingTaxValue, TotalHoldingTaxes and Commission come back as 0, and CurrencyId
            // comes back as 1. The Guid is appended with Guid.ToString(), which gives the
            // 36-character hyphenated lowercase form, so a row is found only if its Guid text
            // compares equal to that form. The <<TABLE>> marker stays in place here and is
            // replaced inside the try block below.
            string sql = @"Select
        Id, Session, Shift, SaleZoneAreaObjectId, SerieId, Number, SessionDate, CreationUserId,CreationDate, CloseUserId, CloseDate
    , SortNumber, SortLevel, EntityKeyId, ItemKeyId, ItemGroupId, ItemDescription, ItemType, Quantity, RetailPrice
    , TaxId, TaxValue, Discount, DiscountValue, TotalIncome, TotalTaxes, TotalDiscounts, HeaderDiscountAmount, Total, PaymentType
    , Deleted, DeletedDate, OrderNumber, Terminal, NumDocCX, Bar, DocumentTypeId, IdShop, ReasonsCancellation, Observation, IsOffer, ifnull(SortKey,0) as SortKey
    , ifnull(HoldingTaxValue,0) as HoldingTaxValue, ifnull(TotalHoldingTaxes,0) as TotalHoldingTaxes, ifnull(CurrencyId, 1) as CurrencyId, CurrencyRate
    , PaymentDivisionDiscount, ServiceTaxValue, ServiceTaxUserId 
    , DocumentGuid, Guid, ParentGuid, NetPrice, OriginWarehouse, DestinationWarehouse, DiscountPercent1, DiscountPercent2, DiscountPercent3, TotalNetAmount, TotalTaxAmount, TotalAmount, TaxPointDate 
    , ifnull(Commission,0) as Commission 
    , StockFlow, StockBehavior, LastCostPrice, AverageCostPrice, TaxAmount, SecondTaxAmount, SecondTaxId, SecondTaxValue, Measure1, Measure2, Measure3 
    From <<TABLE>> WHERE Guid='" + documentBodyGuid.ToString() + "';";

            try
            {
                // The marker is replaced inside the try, so a failure here also goes through the
                // logging catch block. String.Replace with a null table removes the marker
                // entirely, leaving "From  WHERE" with no table, and the query then fails.
                sql = sql.Replace("<<TABLE>>", table);

                // The finished SQL is handed to GetDataRow, and only a null result is treated as
                // "not found" by the branch below.
                row = GetDataRow(sql);
                if (row != null)
                {
                    // When its column is null, a property that has no else branch below keeps
                    // whatever value a new DocumentBodyBE starts with.
                    documentBodyBE = new DocumentBodyBE();
                    // Id has no fallback, so a null Id leaves the entity's initial value in place.
                    if (!row.IsNull("Id"))
                    {
                        // Integer columns are read by turning the cell into text and parsing that
                        // text with Convert.ToInt32. Text such as "12" becomes 12, but text such
                        // as "12.5" throws FormatException and ends in the catch block.
                        documentBodyBE.Id = Convert.ToInt32(row["Id"].ToString());
                    }
                    // From here most integer fields are set to 0 when their column is null, so a
                    // caller cannot tell a stored 0 from a missing value.
                    if (!row.IsNull("Session"))
                    {
                        documentBodyBE.Session = Convert.ToInt32(row["Session"].ToString());
                    }
                    else
                    {
                        documentBodyBE.Session = 0;
                    }
                    if (!row.IsNull("Shift"))
                    {
                        documentBodyBE.Shift = Convert.ToInt32(row["Shift"].ToString());
                    }
                    else
                    {
                        documentBodyBE.Shift = 0;
                    }
                    if (!row.IsNull("Terminal"))
                    {
                        documentBodyBE.Terminal = Convert.ToInt32(row["Terminal"].ToString());
                    }
                    else
                    {
                        documentBodyBE.Terminal = 0;
                    }
                    if (!row.IsNull("NumDocCX"))
                    {
                        documentBodyBE.NumDocCX = Convert.ToInt32(row["NumDocCX"].ToString());
                    }
                    else
                    {
                        documentBodyBE.NumDocCX = 0;
                    }
                    if (!row.IsNull("SaleZoneAreaObjectId"))
                    {
                        documentBodyBE.SaleZoneAreaObjectId = Convert.ToInt32(row["SaleZoneAreaObjectId"].ToString());
                    }
                    else
                    {
                        documentBodyBE.SaleZoneAreaObjectId = 0;
                    }
                    if (!row.IsNull("SerieId"))
                    {
                        documentBodyBE.SerieId = Convert.ToInt32(row["SerieId"].ToString());
                    }
                    else
                    {
                        documentBodyBE.SerieId = 0;
                    }
                    if (!row.IsNull("Number"))
                    {
                        documentBodyBE.Number = Convert.ToInt32(row["Number"].ToString());
                    }
                    else
                    {
                        documentBodyBE.Number = 0;
                    }
                    if (!row.IsNull("OrderNumber"))
                    {
                        documentBodyBE.OrderNumber = Convert.ToInt32(row["OrderNumber"].ToString());
                    }
                    else
                    {
                        documentBodyBE.OrderNumber = 0;
                    }
                    // Date columns are parsed from their text with Convert.ToDateTime, which
                    // follows the current culture. SessionDate, CreationDate, CloseDate and
                    // DeletedDate all fall back to the same fixed default date rather than
                    // DateTime.MinValue, and callers comparing against "no date" must use that
                    // value.
                    if (!row.IsNull("SessionDate"))
                    {
                        documentBodyBE.SessionDate = Convert.ToDateTime(row["SessionDate"].ToString());
                    }
                    else
                    {
                        documentBodyBE.SessionDate = new DateTime(1900, 1, 1);
                    }
                    if (!row.IsNull("CreationUserId"))
                    {
                        documentBodyBE.CreationUserId = Convert.ToInt32(row["CreationUserId"].ToString());
                    }
                    else
                    {
                        documentBodyBE.CreationUserId = 0;
                    }
                    if (!row.IsNull("CreationDate"))
                    {
                        documentBodyBE.CreationDate = Convert.ToDateTime(row["CreationDate"].ToString());
                    }
                    else
                    {
                        documentBodyBE.CreationDate = new DateTime(1900, 1, 1);
                    }
                    if (!row.IsNull("CloseUserId"))
                    {
                        documentBodyBE.CloseUserId = Convert.ToInt32(row["CloseUserId"].ToString());
                    }
                    else
                    {
                        documentBodyBE.CloseUserId = 0;
                    }
                    // The column is named CloseDate, but its value goes to the entity's ClosedDate
                    // property.
                    if (!row.IsNull("CloseDate"))
                    {
                        documentBodyBE.ClosedDate = Convert.ToDateTime(row["CloseDate"].ToString());
                    }
                    else
                    {
                        documentBodyBE.ClosedDate = new DateTime(1900, 1, 1);
                    }
                    if (!row.IsNull("SortNumber"))
                    {
                        documentBodyBE.SortNumber = Convert.ToInt32(row["SortNumber"].ToString());
                    }
                    else
                    {
                        documentBodyBE.SortNumber = 0;
                    }
                    if (!row.IsNull("SortLevel"))
                    {
                        documentBodyBE.SortLevel = Convert.ToInt32(row["SortLevel"].ToString());
                    }
                    else
                    {
                        documentBodyBE.SortLevel = 0;
                    }
                    // Text columns are copied with ToString and fall back to the empty string, so
                    // callers never see null in EntityKeyId, ItemKeyId, ItemDescription, Discount
                    // or Observation.
                    if (!row.IsNull("EntityKeyId"))
                    {
                        documentBodyBE.EntityKeyId = row["EntityKeyId"].ToString();
                    }
                    else
                    {
                        documentBodyBE.EntityKeyId = "";
                    }
                    if (!row.IsNull("ItemKeyId"))
                    {
                        documentBodyBE.ItemKeyId = row["ItemKeyId"].ToString();
                    }
                    else
                    {
                        documentBodyBE.ItemKeyId = "";
                    }
                    if (!row.IsNull("ItemGroupId"))
                    {
                        documentBodyBE.ItemGroupId = Convert.ToInt32(row["ItemGroupId"].ToString());
                    }
                    else
                    {
                        documentBodyBE.ItemGroupId = 0;
                    }
                    if (!row.IsNull("ItemDescription"))
                    {
                        documentBodyBE.ItemDescription = row["ItemDescription"].ToString();
                    }
                    else
                    {
                        documentBodyBE.ItemDescription = "";
                    }
                    if (!row.IsNull("ItemType"))
                    {
                        documentBodyBE.ItemType = Convert.ToInt32(row["ItemType"].ToString());
                    }
                    else
                    {
                        documentBodyBE.ItemType = 0;
                    }
                    // Decimal columns go through StringUtils.StringToDecimal on the cell's text,
                    // and each field from Quantity through Total is set to 0 when its column is
                    // null.
                    if (!row.IsNull("Quantity"))
                    {
                        documentBodyBE.Quantity = StringUtils.StringToDecimal(row["Quantity"].ToString());
                    }
                    else
                    {
                        documentBodyBE.Quantity = 0;
                    }
                    if (!row.IsNull("RetailPrice"))
                    {
                        documentBodyBE.RetailPrice = StringUtils.StringToDecimal(row["RetailPrice"].ToString());
                    }
                    else
                    {
                        documentBodyBE.RetailPrice = 0;
                    }
                    if (!row.IsNull("TaxId"))
                    {
                        documentBodyBE.TaxId = Convert.ToInt32(row["TaxId"].ToString());
                    }
                    else
                    {
                        documentBodyBE.TaxId = 0;
                    }
                    if (!row.IsNull("TaxValue"))
                    {
                        documentBodyBE.TaxValue = StringUtils.StringToDecimal(row["TaxValue"].ToString());
                    }
                    else
                    {
                        documentBodyBE.TaxValue = 0;
                    }
                    // Discount is kept as text exactly as stored, while the numeric DiscountValue
                    // just below is parsed as a decimal.
                    if (!row.IsNull("Discount"))
                    {
                        documentBodyBE.Discount = row["Discount"].ToString();
                    }
                    else
                    {
                        documentBodyBE.Discount = "";
                    }
                    if (!row.IsNull("DiscountValue"))
                    {
                        documentBodyBE.DiscountValue = StringUtils.StringToDecimal(row["DiscountValue"].ToString());
                    }
                    else
                    {
                        documentBodyBE.DiscountValue = 0;
                    }
                    if (!row.IsNull("TotalIncome"))
                    {
                        documentBodyBE.TotalIncome = StringUtils.StringToDecimal(row["TotalIncome"].ToString());
                    }
                    else
                    {
                        documentBodyBE.TotalIncome = 0;
                    }
                    if (!row.IsNull("TotalTaxes"))
                    {
                        documentBodyBE.TotalTaxes = StringUtils.StringToDecimal(row["TotalTaxes"].ToString());
                    }
                    else
                    {
                        documentBodyBE.TotalTaxes = 0;
                    }
                    if (!row.IsNull("TotalDiscounts"))
                    {
                        documentBodyBE.TotalDiscounts = StringUtils.StringToDecimal(row["TotalDiscounts"].ToString());
                    }
                    else
                    {
                        documentBodyBE.TotalDiscounts = 0;
                    }
                    if (!row.IsNull("HeaderDiscountAmount"))
                    {
                        documentBodyBE.HeaderDiscountAmount = StringUtils.StringToDecimal(row["HeaderDiscountAmount"].ToString());
                    }
                    else
                    {
                        documentBodyBE.HeaderDiscountAmount = 0;
                    }
                    if (!row.IsNull("Total"))
                    {
                        documentBodyBE.Total = StringUtils.StringToDecimal(row["Total"].ToString());
                    }
                    else
                    {
                        documentBodyBE.Total = 0;
                    }
                    if (!row.IsNull("PaymentType"))
                    {
                        documentBodyBE.PaymentType = Convert.ToInt32(row["PaymentType"].ToString());
                    }
                    else
                    {
                        documentBodyBE.PaymentType = 0;
                    }
                    // Deleted is converted by DbUtil.GetBoolean from the raw cell value rather
                    // than from its text. It has no fallback, so a null column leaves the entity's
                    // initial value.
                    if (!row.IsNull("Deleted"))
                    {
                        documentBodyBE.Deleted = DbUtil.GetBoolean(row["Deleted"]);
                    }
                    if (!row.IsNull("DeletedDate"))
                    {
                        documentBodyBE.DeletedDate = Convert.ToDateTime(row["DeletedDate"].ToString());
                    }
                    else
                    {
                        documentBodyBE.DeletedDate = new DateTime(1900, 1, 1);
                    }
                    if (!row.IsNull("Bar"))
                    {
                        documentBodyBE.Bar = Convert.ToInt32(row["Bar"].ToString());
                    }
                    else
                    {
                        documentBodyBE.Bar = 0;
                    }
                    if (!row.IsNull("DocumentTypeId"))
                    {
                        documentBodyBE.DocumentTypeId = Convert.ToInt32(row["DocumentTypeId"].ToString());
                    }
                    else
                    {
                        documentBodyBE.DocumentTypeId = 0;
                    }
                    if (!row.IsNull("IdShop"))
                    {
                        documentBodyBE.IdShop = Convert.ToInt32(row["IdShop"].ToString());
                    }
                    else
                    {
                        documentBodyBE.IdShop = 0;
                    }
                    if (!row.IsNull("ReasonsCancellation"))
                    {
                        documentBodyBE.ReasonsCancellation = Convert.ToInt32(row["ReasonsCancellation"].ToString());
                    }
                    else
                    {
                        documentBodyBE.ReasonsCancellation = 0;
                    }
                    if (!row.IsNull("Observation"))
                    {
                        documentBodyBE.Observation = row["Observation"].ToString();
                    }
                    else
                    {
                        documentBodyBE.Observation = "";
                    }
                    // IsOffer is matched on its text: "2" maps to OfferMethod.Automatic, "1" maps
                    // to OfferMethod.Manual, and anything else, for example "0" or "3", maps to
                    // OfferMethod.None. A null column also gives None.
                    if (!row.IsNull("IsOffer"))
                    {
                        string s = row["IsOffer"].ToString();
                        if (s == "2")
                        {
                            documentBodyBE.IsOffer = OfferMethod.Automatic;
                        }
                        else if (s == "1")
                        {
                            documentBodyBE.IsOffer = OfferMethod.Manual;
                        }
                        else
                        {
                            documentBodyBE.IsOffer = OfferMethod.None;
                        }
                    }
                    else
                    {
                        documentBodyBE.IsOffer = OfferMethod.None;
                    }
                    // SortKey is selected through ifnull(SortKey,0), so this check always passes
                    // and a missing value arrives as 0.
                    if (!row.IsNull("SortKey"))
                    {
                        documentBodyBE.SortKey = Convert.ToInt32(row["SortKey"].ToString());
                    }
                    // HoldingTaxValue is also selected through ifnull(...,0), so this branch runs
                    // for every row and a null column is read as 0.
                    if (!row.IsNull("HoldingTaxValue"))
                    {
                        documentBodyBE.HoldingTaxValue = StringUtils.StringToDecimal(row["HoldingTaxValue"].ToString());
                    }
                    else
                    {
                        documentBodyBE.HoldingTaxValue = documentBodyBE.HoldingTaxValue;
                    }
                    // TotalHoldingTaxes comes through ifnull as well, so a null column is read as
                    // 0 and this check always passes.
                    if (!row.IsNull("TotalHoldingTaxes"))
                    {
                        documentBodyBE.TotalHoldingTaxes = StringUtils.StringToDecimal(row["TotalHoldingTaxes"].ToString());
                    }
                    // CurrencyId is selected as ifnull(CurrencyId, 1), so a row with no currency
                    // is read as 1, not 0.
                    if (!row.IsNull("CurrencyId"))
                    {
                        documentBodyBE.CurrencyId = Convert.ToInt32(row["CurrencyId"].ToString());
                    }
                    // From CurrencyRate onward, most fields have no else branch, so a null column
                    // leaves the entity's initial value rather than resetting it.
                    if (!row.IsNull("CurrencyRate"))
                    {
                        documentBodyBE.CurrencyRate = StringUtils.StringToDecimal(row["CurrencyRate"].ToString());
                    }
                    if (!row.IsNull("PaymentDivisionDiscount"))
                    {
                        documentBodyBE.PaymentDivisionDiscount = StringUtils.StringToDecimal(row["PaymentDivisionDiscount"].ToString());
                    }
                    if (!row.IsNull("ServiceTaxValue"))
                    {
                        documentBodyBE.ServiceTaxValue = StringUtils.StringToDecimal(row["ServiceTaxValue"].ToString());
                    }
                    if (!row.IsNull("ServiceTaxUserId"))
                    {
                        documentBodyBE.ServiceTaxUserId = Convert.ToInt32(row["ServiceTaxUserId"].ToString());
                    }
                    // The three Guid columns are checked for both null and empty text because new
                    // Guid("") throws. An empty cell leaves the property at its initial value,
                    // while text that is not a valid Guid still throws FormatException into the
                    // catch block.
                    if (!row.IsNull("DocumentGuid") && !string.IsNullOrEmpty(row["DocumentGuid"].ToString()))
                    {
                        documentBodyBE.DocumentGuid = new Guid(row["DocumentGuid"].ToString());
                    }
                    if (!row.IsNull("Guid") && !string.IsNullOrEmpty(row["Guid"].ToString()))
                    {
                        // Guid is read back from the row itself, so the entity holds the stored
                        // text parsed as a Guid rather than the argument used in the WHERE clause.
                        documentBodyBE.Guid = new Guid(row["Guid"].ToString());
                    }
                    if (!row.IsNull("ParentGuid") && !string.IsNullOrEmpty(row["ParentGuid"].ToString()))
                    {
                        documentBodyBE.ParentGuid = new Guid(row["ParentGuid"].ToString());
                    }
                    // NetPrice, the warehouses and the three discount percentages keep their
                    // initial values when their columns are null.
                    if (!row.IsNull("NetPrice"))
                    {
                        documentBodyBE.NetPrice = StringUtils.StringToDecimal(row["NetPrice"].ToString());
                    }
                    if (!row.IsNull("OriginWarehouse"))
                    {
                        documentBodyBE.OriginWarehouse = Convert.ToInt32(row["OriginWarehouse"].ToString());
                    }
                    if (!row.IsNull("DestinationWarehouse"))
                    {
                        documentBodyBE.DestinationWarehouse = Convert.ToInt32(row["DestinationWarehouse"].ToString());
                    }
                    if (!row.IsNull("DiscountPercent1"))
                    {
                        documentBodyBE.DiscountPercent1 = StringUtils.StringToDecimal(row["DiscountPercent1"].ToString());
                    }
                    if (!row.IsNull("DiscountPercent2"))
                    {
                        documentBodyBE.DiscountPercent2 = StringUtils.StringToDecimal(row["DiscountPercent2"].ToString());
                    }
                    if (!row.IsNull("DiscountPercent3"))
                    {
                        documentBodyBE.DiscountPercent3 = StringUtils.StringToDecimal(row["DiscountPercent3"].ToString());
                    }
                    if (!row.IsNull("TotalNetAmount"))
                    {
                        documentBodyBE.TotalNetAmount = StringUtils.StringToDecimal(row["TotalNetAmount"].ToString());
                    }
                    if (!row.IsNull("TotalTaxAmount"))
                    {
                        documentBodyBE.TotalTaxAmount = StringUtils.StringToDecimal(row["TotalTaxAmount"].ToString());
                    }
                    if (!row.IsNull("TotalAmount"))
                    {
                        documentBodyBE.TotalAmount = StringUtils.StringToDecimal(row["TotalAmount"].ToString());
                    }
                    // TaxPointDate has no fallback, unlike the other date columns. A null column
                    // leaves the entity's initial value instead of the fixed default date.
                    if (!row.IsNull("TaxPointDate"))
                    {
                        documentBodyBE.TaxPointDate = Convert.ToDateTime(row["TaxPointDate"].ToString());
                    }
                    // Commission is selected through ifnull, so a null column is read as 0.
                    if (!row.IsNull("Commission"))
                    {
                        documentBodyBE.Commission = StringUtils.StringToDecimal(row["Commission"].ToString());
                    }
                    // StockFlow and StockBehavior are parsed as integers and keep their initial
                    // values when null.
                    if (!row.IsNull("StockFlow"))
                    {
                        documentBodyBE.StockFlow = Convert.ToInt32(row["StockFlow"].ToString());
                    }
                    if (!row.IsNull("StockBehavior"))
                    {
                        documentBodyBE.StockBehavior = Convert.ToInt32(row["StockBehavior"].ToString());
                    }
                    if (!row.IsNull("LastCostPrice"))
                    {
                        documentBodyBE.LastCostPrice = StringUtils.StringToDecimal(row["LastCostPrice"].ToString());
                    }
                    if (!row.IsNull("AverageCostPrice"))
                    {
                        documentBodyBE.AverageCostPrice = StringUtils.StringToDecimal(row["AverageCostPrice"].ToString());
                    }
                    // TaxAmount, SecondTaxAmount, SecondTaxId and SecondTaxValue are reset to 0
                    // when null, unlike LastCostPrice and AverageCostPrice just above, which keep
                    // their initial values.
                    if (!row.IsNull("TaxAmount"))
                    {
                        documentBodyBE.TaxAmount = StringUtils.StringToDecimal(row["TaxAmount"].ToString());
                    }
                    else
                    {
                        documentBodyBE.TaxAmount = 0;
                    }
                    if (!row.IsNull("SecondTaxAmount"))
                    {
                        documentBodyBE.SecondTaxAmount = StringUtils.StringToDecimal(row["SecondTaxAmount"].ToString());
                    }
                    else
                    {
                        documentBodyBE.SecondTaxAmount = 0;
                    }

                    if (!row.IsNull("SecondTaxId"))
                    {
                        documentBodyBE.SecondTaxId = Convert.ToInt32(row["SecondTaxId"].ToString());
                    }
                    else
                    {
                        documentBodyBE.SecondTaxId = 0;
                    }
                    if (!row.IsNull("SecondTaxValue"))
                    {
                        documentBodyBE.SecondTaxValue = StringUtils.StringToDecimal(row["SecondTaxValue"].ToString());
                    }
                    else
                    {
                        documentBodyBE.SecondTaxValue = 0;
                    }

                    // Measure1, Measure2 and Measure3 have no fallback and keep their initial
                    // values when their columns are null.
                    if (!row.IsNull("Measure1"))
                    {
                        documentBodyBE.Measure1 = StringUtils.StringToDecimal(row["Measure1"].ToString());
                    }

                    if (!row.IsNull("Measure2"))
                    {
                        documentBodyBE.Measure2 = StringUtils.StringToDecimal(row["Measure2"].ToString());
                    }

                    if (!row.IsNull("Measure3"))
                    {
                        documentBodyBE.Measure3 = StringUtils.StringToDecimal(row["Measure3"].ToString());
                    }

                    // The entity is returned only after every column has been read. A single
                    // failed conversion aborts the whole read, and no partly filled object reaches
                    // the caller.
                    return documentBodyBE;
                }

                // Null tells the caller that no row in the named table has this Guid.
                return null;
            }
            catch (Exception ex)
            {
                // The exception is logged here and then thrown again, so callers still see the
                // failure and must handle it themselves.
                Log.Write(ex);
                throw ex;
            }
        }
        /// <summary>
        /// A convenience overload that passes both arguments unchanged and supplies false as the
        /// third argument of the three-argument GetAllTableDocuments.
        /// </summary>
        public List<DocumentBodyBE> GetAllTableDocuments(string dataTable, int table)
        {
            return GetAllTableDocuments(dataTable, table, false);
        }
    }
}
