/*
 * Loads one document body row by its Guid from a table the caller names, and maps every selected
 * column onto a new DocumentBodyBE. The table name is checked against a character pattern and
 * spliced into the SQL text. The Guid is bound as the @p_guid parameter. GetDataRow runs the query
 * and returns a DataRow, or null when nothing matches. Each column is then read through its string
 * form: integers via Convert.ToInt32, dates via Convert.ToDateTime, decimals via
 * StringUtils.StringToDecimal and Guids via the Guid constructor. Any exception is logged through
 * Log.Write and rethrown.
 */
using MySqlConnector;
using System;
using System.Data;
using System.Text.RegularExpressions;

using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public partial class MySqlDA : ISqlDA
    {
        #region DocumentBody

        /// <summary>
        /// Returns the populated entity, or null when no row has the given Guid. The table argument
        /// lets the same mapping serve any table with this column layout, so every selected column
        /// must exist in the named table.
        /// </summary>
        public DocumentBodyBE DocumentBodySelect(Guid documentBodyGuid, string table)
        {
            DocumentBodyBE documentBody;
            DataRow dr;

            // The <<TABLE>> placeholder is replaced before execution, because a table name cannot
            // be bound as a parameter. Several columns are wrapped in ifnull so a NULL never
            // reaches the mapping: SortKey, HoldingTaxValue, TotalHoldingTaxes and Commission
            // arrive as 0, and CurrencyId arrives as 1. Adding a column here also needs a matching
            // read below.
            String sql = "Select         Id, Session, Shift, SaleZoneAreaObjectId, SerieId, Number, SessionDate, CreationUserId," +
                         "CreationDate, CloseUserId, CloseDate    , SortNumber, SortLevel, EntityKeyId, ItemKeyId, ItemGroupId, ItemDescription, ItemType, Quantity, RetailPrice    , TaxId, TaxValue, Discount, DiscountValue, TotalIncome, TotalTaxes, TotalDiscounts, HeaderDiscountAmount, Total, PaymentType    , Deleted, DeletedDate, OrderNumber, Terminal, NumDocCX, Bar, DocumentTypeId, IdShop, ReasonsCancellation, Observation, IsOffer, ifnull(SortKey,0) as SortKey     , ifnull(HoldingTaxValue,0) as HoldingTaxValue, ifnull(TotalHoldingTaxes,0) as TotalHoldingTaxes, ifnull(CurrencyId, 1) as CurrencyId, CurrencyRate    , PaymentDivisionDiscount, ServiceTaxValue, ServiceTaxUserId     , DocumentGuid, Guid, ParentGuid, NetPrice, OriginWarehouse, DestinationWarehouse, DiscountPercent1, DiscountPercent2, DiscountPercent3, TotalNetAmount, TotalTaxAmount, TotalAmount, TaxPointDate     , ifnull(Commission,0) as Commission     , StockFlow, StockBehavior, LastCostPrice, AverageCostPrice,TaxAmount,SecondTaxAmount, SecondTaxId, SecondTaxValue, Measure1, Measure2, Measure3      From <<TABLE>> WHERE Guid=@p_guid;";

            try
            {
                // The table name is spliced into the SQL as text, so only letters, digits,
                // underscores and dots are accepted. For example, "docs.document_body" passes and
                // can address a table in another schema. "document body" or "body;x" fails, as
                // does an empty string, because + needs at least one character.
                if (table == null || !Regex.IsMatch(table, @"^[A-Za-z0-9_\.]+$"))
                {
                    // This exception is raised inside the try, so it is also logged by the catch
                    // before it reaches the caller.
                    throw new ArgumentException("Invalid table name.", "table");
                }

                sql = sql.Replace("<<TABLE>>", table);

                // The Guid travels as a parameter rather than as text, so its format is left to
                // the MySqlConnector driver.
                dr = GetDataRow(sql, new MySqlParameter("@p_guid", documentBodyGuid));

                if (dr != null)
                {
                    documentBody = new DocumentBodyBE();
                    // Id has no else branch, so a NULL Id leaves whatever value the DocumentBodyBE
                    // constructor gave it. The columns that follow reset to 0, "" or a fixed date
                    // when NULL.
                    if (!dr.IsNull("Id")) { documentBody.Id = Convert.ToInt32(dr["Id"].ToString()); }
                    // Integer columns are converted from their string form, so text such as "3.0"
                    // throws FormatException instead of rounding. That exception lands in the
                    // catch below and aborts the whole load.
                    if (!dr.IsNull("Session")) { documentBody.Session = Convert.ToInt32(dr["Session"].ToString()); } else { documentBody.Session = 0; }
                    if (!dr.IsNull("Shift")) { documentBody.Shift = Convert.ToInt32(dr["Shift"].ToString()); } else { documentBody.Shift = 0; }
                    if (!dr.IsNull("Terminal")) { documentBody.Terminal = Convert.ToInt32(dr["Terminal"].ToString()); } else { documentBody.Terminal = 0; }
                    if (!dr.IsNull("NumDocCX")) { documentBody.NumDocCX = Convert.ToInt32(dr["NumDocCX"].ToString()); } else { documentBody.NumDocCX = 0; }
                    if (!dr.IsNull("SaleZoneAreaObjectId")) { documentBody.SaleZoneAreaObjectId = Convert.ToInt32(dr["SaleZoneAreaObjectId"].ToString()); } else { documentBody.SaleZoneAreaObjectId = 0; }
                    if (!dr.IsNull("SerieId")) { documentBody.SerieId = Convert.ToInt32(dr["SerieId"].ToString()); } else { documentBody.SerieId = 0; }
                    if (!dr.IsNull("Number")) { documentBody.Number = Convert.ToInt32(dr["Number"].ToString()); } else { documentBody.Number = 0; }
                    if (!dr.IsNull("OrderNumber")) { documentBody.OrderNumber = Convert.ToInt32(dr["OrderNumber"].ToString()); } else { documentBody.OrderNumber = 0; }
                    // A NULL date becomes 1 January 1900, so callers can test for that sentinel
                    // instead of checking for null. Non-null dates round-trip through ToString and
                    // Convert.ToDateTime, both using the current culture.
                    if (!dr.IsNull("SessionDate")) { documentBody.SessionDate = Convert.ToDateTime(dr["SessionDate"].ToString()); } else { documentBody.SessionDate = new DateTime(1900, 1, 1); }
                    if (!dr.IsNull("CreationUserId")) { documentBody.CreationUserId = Convert.ToInt32(dr["CreationUserId"].ToString()); } else { documentBody.CreationUserId = 0; }
                    if (!dr.IsNull("CreationDate")) { documentBody.CreationDate = Convert.ToDateTime(dr["CreationDate"].ToString()); } else { documentBody.CreationDate = new DateTime(1900, 1, 1); }
                    if (!dr.IsNull("CloseUserId")) { documentBody.CloseUserId = Convert.ToInt32(dr["CloseUserId"].ToString()); } else { documentBody.CloseUserId = 0; }
                    // The CloseDate column is stored in the ClosedDate property, so the names
                    // differ here.
                    if (!dr.IsNull("CloseDate")) { documentBody.ClosedDate = Convert.ToDateTime(dr["CloseDate"].ToString()); } else { documentBody.ClosedDate = new DateTime(1900, 1, 1); }
                    if (!dr.IsNull("SortNumber")) { documentBody.SortNumber = Convert.ToInt32(dr["SortNumber"].ToString()); } else { documentBody.SortNumber = 0; }
                    if (!dr.IsNull("SortLevel")) { documentBody.SortLevel = Convert.ToInt32(dr["SortLevel"].ToString()); } else { documentBody.SortLevel = 0; }
                    // Key and description columns are kept as text, and NULL becomes an empty
                    // string rather than null.
                    if (!dr.IsNull("EntityKeyId")) { documentBody.EntityKeyId = dr["EntityKeyId"].ToString(); } else { documentBody.EntityKeyId = ""; }
                    if (!dr.IsNull("ItemKeyId")) { documentBody.ItemKeyId = dr["ItemKeyId"].ToString(); } else { documentBody.ItemKeyId = ""; }
                    if (!dr.IsNull("ItemGroupId")) { documentBody.ItemGroupId = Convert.ToInt32(dr["ItemGroupId"].ToString()); } else { documentBody.ItemGroupId = 0; }
                    if (!dr.IsNull("ItemDescription")) { documentBody.ItemDescription = dr["ItemDescription"].ToString(); } else { documentBody.ItemDescription = ""; }
                    if (!dr.IsNull("ItemType")) { documentBody.ItemType = Convert.ToInt32(dr["ItemType"].ToString()); } else { documentBody.ItemType = 0; }
                    // Monetary and quantity columns go through StringUtils.StringToDecimal on
                    // their string form. NULL is replaced with zero.
                    if (!dr.IsNull("Quantity")) { documentBody.Quantity = StringUtils.StringToDecimal(dr["Quantity"].ToString()); } else { documentBody.Quantity = new decimal(0.0); }
                    if (!dr.IsNull("RetailPrice")) { documentBody.RetailPrice = StringUtils.StringToDecimal(dr["RetailPrice"].ToString()); } else { documentBody.RetailPrice = new decimal(0.0); }
                    if (!dr.IsNull("TaxId")) { documentBody.TaxId = Convert.ToInt32(dr["TaxId"].ToString()); } else { documentBody.TaxId = 0; }
                    if (!dr.IsNull("TaxValue")) { documentBody.TaxValue = StringUtils.StringToDecimal(dr["TaxValue"].ToString()); } else { documentBody.TaxValue = new decimal(0.0); }
                    // Discount is read as text, unlike DiscountValue on the next line, which is
                    // numeric.
                    if (!dr.IsNull("Discount")) { documentBody.Discount = dr["Discount"].ToString(); } else { documentBody.Discount = ""; }
                    if (!dr.IsNull("DiscountValue")) { documentBody.DiscountValue = StringUtils.StringToDecimal(dr["DiscountValue"].ToString()); } else { documentBody.DiscountValue = new decimal(0.0); }
                    if (!dr.IsNull("TotalIncome")) { documentBody.TotalIncome = StringUtils.StringToDecimal(dr["TotalIncome"].ToString()); } else { documentBody.TotalIncome = new decimal(0.0); }
                    if (!dr.IsNull("TotalTaxes")) { documentBody.TotalTaxes = StringUtils.StringToDecimal(dr["TotalTaxes"].ToString()); } else { documentBody.TotalTaxes = new decimal(0.0); }
                    if (!dr.IsNull("TotalDiscounts")) { documentBody.TotalDiscounts = StringUtils.StringToDecimal(dr["TotalDiscounts"].ToString()); } else { documentBody.TotalDiscounts = new decimal(0.0); }
                    if (!dr.IsNull("HeaderDiscountAmount")) { documentBody.HeaderDiscountAmount = StringUtils.StringToDecimal(dr["HeaderDiscountAmount"].ToString()); } else { documentBody.HeaderDiscountAmount = new decimal(0.0); }
                    if (!dr.IsNull("Total")) { documentBody.Total = StringUtils.StringToDecimal(dr["Total"].ToString()); } else { documentBody.Total = new decimal(0.0); }
                    if (!dr.IsNull("PaymentType")) { documentBody.PaymentType = Convert.ToInt32(dr["PaymentType"].ToString()); } else { documentBody.PaymentType = 0; }
                    // Deleted is handed to DbUtil.GetBoolean as the raw column value, not as a
                    // string. A NULL leaves the property at its default.
                    if (!dr.IsNull("Deleted")) { documentBody.Deleted = DbUtil.GetBoolean(dr["Deleted"]); }
                    if (!dr.IsNull("DeletedDate")) { documentBody.DeletedDate = Convert.ToDateTime(dr["DeletedDate"].ToString()); } else { documentBody.DeletedDate = new DateTime(1900, 1, 1); }
                    if (!dr.IsNull("Bar")) { documentBody.Bar = Convert.ToInt32(dr["Bar"].ToString()); } else { documentBody.Bar = 0; }
                    if (!dr.IsNull("DocumentTypeId")) { documentBody.DocumentTypeId = Convert.ToInt32(dr["DocumentTypeId"].ToString()); } else { documentBody.DocumentTypeId = 0; }
                    if (!dr.IsNull("IdShop")) { documentBody.IdShop = Convert.ToInt32(dr["IdShop"].ToString()); } else { documentBody.IdShop = 0; }
                    if (!dr.IsNull("ReasonsCancellation")) { documentBody.ReasonsCancellation = Convert.ToInt32(dr["ReasonsCancellation"].ToString()); } else { documentBody.ReasonsCancellation = 0; }
                    if (!dr.IsNull("Observation")) { documentBody.Observation = dr["Observation"].ToString(); } else { documentBody.Observation = ""; }
                    // IsOffer is mapped from its string form. "2" gives Automatic and "1" gives
                    // Manual. Anything else, such as "0", and a NULL column both give None.
                    if (!dr.IsNull("IsOffer"))
                    {
                        String value = dr["IsOffer"].ToString();
                        if (value == "2")
                        {
                            documentBody.IsOffer = OfferMethod.Automatic;
                        }
                        else if (value == "1")
                        {
                            documentBody.IsOffer = OfferMethod.Manual;
                        }
                        else
                        {
                            documentBody.IsOffer = OfferMethod.None;
                        }
                    }
                    else
                    {
                        documentBody.IsOffer = OfferMethod.None;
                    }
                    // The query's ifnull turns a NULL SortKey into 0, so a row with no sort key
                    // reads as 0 here.
                    if (!dr.IsNull("SortKey")) { documentBody.SortKey = Convert.ToInt32(dr["SortKey"].ToString()); }

                    #region Retencion

                    // HoldingTaxValue arrives as 0 instead of NULL because of the query's ifnull.
                    // A row without a holding tax therefore parses to 0 through StringToDecimal.
                    if (!dr.IsNull("HoldingTaxValue"))
                    {
                        documentBody.HoldingTaxValue = StringUtils.StringToDecimal(dr["HoldingTaxValue"].ToString());
                    }
                    else
                    {
                        documentBody.HoldingTaxValue = documentBody.HoldingTaxValue; //Cuando es una cotizacion, este valor se calcula antes.
                    }
                    // TotalHoldingTaxes is also wrapped in ifnull, so a NULL total reads as 0.
                    if (!dr.IsNull("TotalHoldingTaxes")) { documentBody.TotalHoldingTaxes = StringUtils.StringToDecimal(dr["TotalHoldingTaxes"].ToString()); }

                    #endregion Retencion

                    // A NULL CurrencyId is delivered as 1 by the query, so rows without a currency
                    // map to currency 1, not 0.
                    if (!dr.IsNull("CurrencyId")) { documentBody.CurrencyId = Convert.ToInt32(dr["CurrencyId"].ToString()); }
                    // From here on, most columns have no else branch, so a NULL keeps the
                    // property's constructor default instead of an explicit 0.
                    if (!dr.IsNull("CurrencyRate")) { documentBody.CurrencyRate = StringUtils.StringToDecimal(dr["CurrencyRate"].ToString()); }
                    if (!dr.IsNull("PaymentDivisionDiscount")) { documentBody.PaymentDivisionDiscount = StringUtils.StringToDecimal(dr["PaymentDivisionDiscount"].ToString()); }
                    if (!dr.IsNull("ServiceTaxValue")) { documentBody.ServiceTaxValue = StringUtils.StringToDecimal(dr["ServiceTaxValue"].ToString()); }
                    if (!dr.IsNull("ServiceTaxUserId")) { documentBody.ServiceTaxUserId = Convert.ToInt32(dr["ServiceTaxUserId"].ToString()); }
                    // A Guid column is parsed only when its string form is non-empty. A NULL or
                    // empty value leaves the property unchanged. Text that is not a valid Guid
                    // format throws FormatException in the Guid constructor.
                    if (!dr.IsNull("DocumentGuid") && !string.IsNullOrEmpty(dr["DocumentGuid"].ToString())) { documentBody.DocumentGuid = new Guid(dr["DocumentGuid"].ToString()); }
                    if (!dr.IsNull("Guid") && !string.IsNullOrEmpty(dr["Guid"].ToString())) { documentBody.Guid = new Guid(dr["Guid"].ToString()); }
                    // ParentGuid points to another body row. When it is absent it keeps its
                    // default value and is not set to an empty Guid.
                    if (!dr.IsNull("ParentGuid") && !string.IsNullOrEmpty(dr["ParentGuid"].ToString())) { documentBody.ParentGuid = new Guid(dr["ParentGuid"].ToString()); }
                    if (!dr.IsNull("NetPrice")) { documentBody.NetPrice = StringUtils.StringToDecimal(dr["NetPrice"].ToString()); }
                    if (!dr.IsNull("OriginWarehouse")) { documentBody.OriginWarehouse = Convert.ToInt32(dr["OriginWarehouse"].ToString()); }
                    if (!dr.IsNull("DestinationWarehouse")) { documentBody.DestinationWarehouse = Convert.ToInt32(dr["DestinationWarehouse"].ToString()); }
                    // The three discount percentages are read independently. This method applies
                    // no rule linking them to DiscountValue or the totals.
                    if (!dr.IsNull("DiscountPercent1")) { documentBody.DiscountPercent1 = StringUtils.StringToDecimal(dr["DiscountPercent1"].ToString()); }
                    if (!dr.IsNull("DiscountPercent2")) { documentBody.DiscountPercent2 = StringUtils.StringToDecimal(dr["DiscountPercent2"].ToString()); }
                    if (!dr.IsNull("DiscountPercent3")) { documentBody.DiscountPercent3 = StringUtils.StringToDecimal(dr["DiscountPercent3"].ToString()); }
                    if (!dr.IsNull("TotalNetAmount")) { documentBody.TotalNetAmount = StringUtils.StringToDecimal(dr["TotalNetAmount"].ToString()); }
                    if (!dr.IsNull("TotalTaxAmount")) { documentBody.TotalTaxAmount = StringUtils.StringToDecimal(dr["TotalTaxAmount"].ToString()); }
                    if (!dr.IsNull("TotalAmount")) { documentBody.TotalAmount = StringUtils.StringToDecimal(dr["TotalAmount"].ToString()); }
                    // TaxPointDate has no sentinel, unlike the earlier dates, so a NULL leaves the
                    // constructor's value in place.
                    if (!dr.IsNull("TaxPointDate")) { documentBody.TaxPointDate = Convert.ToDateTime(dr["TaxPointDate"].ToString()); }
                    if (!dr.IsNull("Commission")) { documentBody.Commission = StringUtils.StringToDecimal(dr["Commission"].ToString()); }
                    // StockFlow and StockBehavior are stored as plain integers. Their meaning is
                    // not interpreted here.
                    if (!dr.IsNull("StockFlow")) { documentBody.StockFlow = Convert.ToInt32(dr["StockFlow"].ToString()); }
                    if (!dr.IsNull("StockBehavior")) { documentBody.StockBehavior = Convert.ToInt32(dr["StockBehavior"].ToString()); }
                    if (!dr.IsNull("LastCostPrice")) { documentBody.LastCostPrice = StringUtils.StringToDecimal(dr["LastCostPrice"].ToString()); }
                    if (!dr.IsNull("AverageCostPrice")) { documentBody.AverageCostPrice = StringUtils.StringToDecimal(dr["AverageCostPrice"].ToString()); }
                    // The second-tax fields are explicitly reset to zero when NULL, so an unused
                    // second tax reads as 0 rather than a leftover default.
                    if (!dr.IsNull("TaxAmount")) { documentBody.TaxAmount = StringUtils.StringToDecimal(dr["TaxAmount"].ToString()); } else { documentBody.TaxAmount = new decimal(0.0); }
                    if (!dr.IsNull("SecondTaxAmount")) { documentBody.SecondTaxAmount = StringUtils.StringToDecimal(dr["SecondTaxAmount"].ToString()); } else { documentBody.SecondTaxAmount = new decimal(0.0); }
                    if (!dr.IsNull("SecondTaxId")) { documentBody.SecondTaxId = Convert.ToInt32(dr["SecondTaxId"].ToString()); } else { documentBody.SecondTaxId = 0; }
                    if (!dr.IsNull("SecondTaxValue")) { documentBody.SecondTaxValue = StringUtils.StringToDecimal(dr["SecondTaxValue"].ToString()); } else { documentBody.SecondTaxValue = new decimal(0.0); }

                    #region Measure

                    // The three measures default to zero when NULL, in the same way as the
                    // quantity columns above.
                    if (!dr.IsNull("Measure1")) { documentBody.Measure1 = StringUtils.StringToDecimal(dr["Measure1"].ToString()); } else { documentBody.Measure1 = new decimal(0.0); }
                    if (!dr.IsNull("Measure2")) { documentBody.Measure2 = StringUtils.StringToDecimal(dr["Measure2"].ToString()); } else { documentBody.Measure2 = new decimal(0.0); }
                    if (!dr.IsNull("Measure3")) { documentBody.Measure3 = StringUtils.StringToDecimal(dr["Measure3"].ToString()); } else { documentBody.Measure3 = new decimal(0.0); }

                    #endregion Measure

                    return documentBody;
                }
                else
                {
                    // A missing row is not an error. Callers must check for null before using the
                    // result.
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Every failure is written to the log before being rethrown, including the
                // table-name check, SQL errors and conversion errors. The exception therefore
                // still reaches the caller after logging.
                Log.Write(ex);
                throw ex;
            }
        }
        #endregion DocumentBody
    }
}
