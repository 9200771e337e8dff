/*
 * Reads one document body line from a SQLite table whose name the caller supplies, and maps it
 * into a DocumentBodyBE. The row is found in one of two ways: by its Id, or, when a filter object
 * is given, by five of the filter's fields together. The SQL text is built from several
 * column-list fragments plus a From clause holding a <<WHERE>> marker, and that marker is replaced
 * before GetDataRow runs the query. Each column that is not NULL is then converted from its text
 * form into the matching property. The method returns null when no row comes back, and logs and
 * rethrows any exception.
 */
using System;
using System.Data;
using System.Data.Common;
using Dapper;
using Mono.Data.Sqlite;
using Newtonsoft.Json.Linq;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public partial class SqliteDA : ISqlDA
    {
        #region DocumentBodySelect

        /// <summary>
        /// The query looks up by documentBodyId only when bodyFilter is null; with a filter,
        /// documentBodyId is ignored. dataTable becomes part of the SQL text, so it must name a
        /// table that has every column listed below, or the query fails inside the try block and
        /// the error is logged and rethrown.
        /// </summary>
        public DocumentBodyBE DocumentBodySelect(int documentBodyId, string dataTable, DocumentBodyBE bodyFilter)
        {
            DocumentBodyBE documentBody;
            DataRow      row;
            // The array length must equal the number of @ placeholders in the chosen WHERE clause:
            // one for the Id lookup and five for the filter lookup. Every slot is filled in the
            // branch below before the query runs.
            SqliteParameter[] parameters = (bodyFilter != null ? new SqliteParameter[5] : new SqliteParameter[1]);

            //*********************
            //Build Sentence
            //*********************
            string sentence = @"Select         Id, Session, Shift, SaleZoneAreaObjectId, SerieId, Number, SessionDate, CreationUserId,
                                              CreationDate, CloseUserId, CloseDate    , SortNumber, SortLevel, EntityKeyId, ItemKeyId, ItemGroupId,
                                              ItemDescription, ItemType, Quantity, RetailPrice    , TaxId, TaxValue, Discount, DiscountValue, TotalIncome,
                                              TotalTaxes, TotalDiscounts, HeaderDiscountAmount, Total, PaymentType    , Deleted, DeletedDate, OrderNumber, Terminal,
                                              NumDocCX, Bar, DocumentTypeId, IdShop, ReasonsCancellation, Observation, IsOffer, ifnull(SortKey,0) as SortKey     ,
                                              ifnull(HoldingTaxValue,0) as HoldingTaxValue, ifnull(TotalHoldingTaxes,0) as TotalHoldingTaxes, ifnull(CurrencyId, 1) as CurrencyId,
                                              CurrencyRate    , PaymentDivisionDiscount, ServiceTaxValue, ServiceTaxUserId     ", 
                   sql5 = @", DocumentGuid, Guid, ParentGuid, NetPrice, OriginWarehouse, DestinationWarehouse, DiscountPercent1, DiscountPercent2, DiscountPercent3, TotalNetAmount,
                                              TotalTaxAmount, TotalAmount, TaxPointDate     ";
            // These fragments are appended after the first list, so they extend the same Select.
            // ifnull here and in the first list turns a NULL Commission, SortKey, HoldingTaxValue
            // or TotalHoldingTaxes into 0, and a NULL CurrencyId into 1, before the row reaches
            // the mapping code.
            string sql6 = @"     , ifnull(Commission,0) as Commission     ", 
                   sql7 = @"     , StockFlow, StockBehavior, LastCostPrice, AverageCostPrice, TaxAmount, SecondTaxAmount, SecondTaxId, SecondTaxValue, Measure1, Measure2, Measure3     ";
            // The table name is joined into the text as given, not bound as a parameter. <<WHERE>>
            // is a marker that one of the two branches below must replace; if it were left in, the
            // statement would not be valid SQL.
            string sqlFrom = @"From " + dataTable +
                               @"        <<WHERE>> ;";
            
            // The order matters: the column fragments must all come before the From clause, and
            // the marker is only replaced after this join.
            sentence += sql5 + sql6 + sql7 + sqlFrom;
            try
            {
                if (bodyFilter == null)
                {
                    // Id mode needs a single integer parameter, and the name @p_id must match the
                    // placeholder text exactly.
                    sentence = sentence.Replace("<<WHERE>>", @"    Where Id = @p_id");
                    parameters[0] = new SqliteParameter("@p_id", DbType.Int32);
                    parameters[0].Value = documentBodyId;
                }
                else
                {
                    // Filter mode matches a row only when all five columns are equal to the
                    // filter's values. For example, a filter with ItemKeyId "A1", ItemDescription
                    // "Coffee", RetailPrice 1.50, Discount "0" and SaleZoneAreaObjectId 3 selects
                    // a line with exactly those five values. The leading space keeps the clause
                    // apart from the table name.
                    string where = @" where ItemKeyId = @p_itemKeyId and ItemDescription = @p_itemDescription and RetailPrice = @p_retailPrice and Discount = @p_discount and SaleZoneAreaObjectId = @p_saleZoneAreaObjectId";
                    parameters[0] = new SqliteParameter("@p_itemKeyId", DbType.String);
                    parameters[0].Value = bodyFilter.ItemKeyId;
                    parameters[1] = new SqliteParameter("@p_itemDescription", DbType.String);
                    parameters[1].Value = bodyFilter.ItemDescription;
                    parameters[2] = new SqliteParameter("@p_retailPrice", DbType.Decimal);
                    parameters[2].Value = bodyFilter.RetailPrice;
                    // Discount is bound as a string because the entity keeps Discount as text; the
                    // mapping below fills it with the column's ToString result.
                    parameters[3] = new SqliteParameter("@p_discount", DbType.String);
                    parameters[3].Value = bodyFilter.Discount;
                    parameters[4] = new SqliteParameter("@p_saleZoneAreaObjectId", DbType.Int32);
                    parameters[4].Value = bodyFilter.SaleZoneAreaObjectId;
                    sentence = sentence.Replace("<<WHERE>>", where);
                }
                // GetDataRow receives the finished SQL and the filled parameter array. A null
                // result means nothing matched, and that case falls through to the null return
                // below.
                row = GetDataRow(sentence, parameters);
                if (row != null)
                {
                    // Each property is set only when its column is not DBNull. Properties whose
                    // column is NULL keep whatever value a new DocumentBodyBE starts with, apart
                    // from IdShop and TaxPointDate, which get explicit fallbacks.
                    documentBody = new DocumentBodyBE();
                    if (!row.IsNull("Id"))
                        documentBody.Id = Convert.ToInt32(row["Id"].ToString());
                    if (!row.IsNull("Session"))
                        documentBody.Session = Convert.ToInt32(row["Session"].ToString());
                    if (!row.IsNull("Shift"))
                        documentBody.Shift = Convert.ToInt32(row["Shift"].ToString());
                    if (!row.IsNull("SaleZoneAreaObjectId"))
                        documentBody.SaleZoneAreaObjectId = Convert.ToInt32(row["SaleZoneAreaObjectId"].ToString());
                    if (!row.IsNull("SerieId"))
                        documentBody.SerieId = Convert.ToInt32(row["SerieId"].ToString());
                    if (!row.IsNull("Number"))
                        documentBody.Number = Convert.ToInt32(row["Number"].ToString());
                    if (!row.IsNull("SessionDate"))
                        documentBody.SessionDate = Convert.ToDateTime(row["SessionDate"].ToString());
                    if (!row.IsNull("CreationUserId"))
                        documentBody.CreationUserId = Convert.ToInt32(row["CreationUserId"].ToString());
                    if (!row.IsNull("CloseUserId"))
                        documentBody.CloseUserId = Convert.ToInt32(row["CloseUserId"].ToString());
                    if (!row.IsNull("SortNumber"))
                        documentBody.SortNumber = Convert.ToInt32(row["SortNumber"].ToString());
                    if (!row.IsNull("SortLevel"))
                        documentBody.SortLevel = Convert.ToInt32(row["SortLevel"].ToString());
                    if (!row.IsNull("EntityKeyId"))
                        documentBody.EntityKeyId = row["EntityKeyId"].ToString();
                    if (!row.IsNull("ItemKeyId"))
                        documentBody.ItemKeyId = row["ItemKeyId"].ToString();
                    if (!row.IsNull("ItemGroupId"))
                        documentBody.ItemGroupId = Convert.ToInt32(row["ItemGroupId"].ToString());
                    if (!row.IsNull("ItemDescription"))
                        documentBody.ItemDescription = row["ItemDescription"].ToString();
                    if (!row.IsNull("ItemType"))
                        documentBody.ItemType = Convert.ToInt32(row["ItemType"].ToString());
                    if (!row.IsNull("Quantity"))
                        documentBody.Quantity = StringUtils.StringToDecimal(row["Quantity"].ToString());
                    if (!row.IsNull("RetailPrice"))
                        documentBody.RetailPrice = StringUtils.StringToDecimal(row["RetailPrice"].ToString());
                    if (!row.IsNull("TaxId"))
                        documentBody.TaxId = Convert.ToInt32(row["TaxId"].ToString());
                    if (!row.IsNull("TaxValue"))
                        documentBody.TaxValue = StringUtils.StringToDecimal(row["TaxValue"].ToString());
                    if (!row.IsNull("Discount"))
                        documentBody.Discount = row["Discount"].ToString();
                    if (!row.IsNull("DiscountValue"))
                        documentBody.DiscountValue = StringUtils.StringToDecimal(row["DiscountValue"].ToString());
                    if (!row.IsNull("TotalIncome"))
                        documentBody.TotalIncome = StringUtils.StringToDecimal(row["TotalIncome"].ToString());
                    if (!row.IsNull("TotalTaxes"))
                        documentBody.TotalTaxes = StringUtils.StringToDecimal(row["TotalTaxes"].ToString());
                    if (!row.IsNull("TotalDiscounts"))
                        documentBody.TotalDiscounts = StringUtils.StringToDecimal(row["TotalDiscounts"].ToString());
                    if (!row.IsNull("Total"))
                        documentBody.Total = StringUtils.StringToDecimal(row["Total"].ToString());
                    if (!row.IsNull("PaymentType"))
                        documentBody.PaymentType = Convert.ToInt32(row["PaymentType"].ToString());
                    if (!row.IsNull("Deleted"))
                        documentBody.Deleted = Convert.ToBoolean(row["Deleted"].ToString());
                    if (!row.IsNull("OrderNumber"))
                        documentBody.OrderNumber = Convert.ToInt32(row["OrderNumber"].ToString());
                    if (!row.IsNull("CreationDate"))
                        documentBody.CreationDate = Convert.ToDateTime(row["CreationDate"].ToString());
                    // The CloseDate column is stored in the ClosedDate property.
                    if (!row.IsNull("CloseDate"))
                        documentBody.ClosedDate = Convert.ToDateTime(row["CloseDate"].ToString());
                    if (!row.IsNull("DeletedDate"))
                        documentBody.DeletedDate = Convert.ToDateTime(row["DeletedDate"].ToString());
                    if (!row.IsNull("Terminal"))
                        documentBody.Terminal = Convert.ToInt32(row["Terminal"].ToString());
                    if (!row.IsNull("NumDocCX"))
                        documentBody.NumDocCX = Convert.ToInt32(row["NumDocCX"].ToString());
                    if (!row.IsNull("Bar"))
                        documentBody.Bar = Convert.ToInt32(row["Bar"].ToString());
                    if (!row.IsNull("DocumentTypeId"))
                        documentBody.DocumentTypeId = Convert.ToInt32(row["DocumentTypeId"].ToString());
                    if (!row.IsNull("IdShop"))
                        documentBody.IdShop = Convert.ToInt32(row["IdShop"].ToString());
                    else
                        documentBody.IdShop = 1;
                    if (!row.IsNull("ReasonsCancellation"))
                        documentBody.ReasonsCancellation = Convert.ToInt32(row["ReasonsCancellation"].ToString());
                    if (!row.IsNull("Observation"))
                        documentBody.Observation = row["Observation"].ToString();
                    if (!row.IsNull("IsOffer"))
                    {
                        // IsOffer is compared as text. "2" maps to Automatic, "1" to Manual, and
                        // any other non-null value, such as "0", maps to None. When the column is
                        // NULL, the property keeps its initial value.
                        var ch = row["IsOffer"].ToString();
                        if (ch == "2")
                            documentBody.IsOffer = OfferMethod.Automatic;
                        else if (ch == "1")
                            documentBody.IsOffer = OfferMethod.Manual;
                        else
                            documentBody.IsOffer = OfferMethod.None;
                    }
                    // The query's ifnull already replaces NULL with 0, so this check always passes
                    // and SortKey is always set. The same holds for HoldingTaxValue,
                    // TotalHoldingTaxes and CurrencyId (default 1).
                    if (!row.IsNull("SortKey"))
                        documentBody.SortKey = Convert.ToInt32(row["SortKey"].ToString());
                    if (!row.IsNull("HoldingTaxValue"))
                        documentBody.HoldingTaxValue = StringUtils.StringToDecimal(row["HoldingTaxValue"].ToString());
                    if (!row.IsNull("TotalHoldingTaxes"))
                        documentBody.TotalHoldingTaxes = StringUtils.StringToDecimal(row["TotalHoldingTaxes"].ToString());
                    if (!row.IsNull("currencyId"))
                        documentBody.CurrencyId = Convert.ToInt32(row["CurrencyId"].ToString());
                    if (!row.IsNull("CurrencyRate"))
                        documentBody.CurrencyRate = StringUtils.StringToDecimal(row["CurrencyRate"].ToString());
                    if (!row.IsNull("PaymentDivisionDiscount"))
                        documentBody.PaymentDivisionDiscount = StringUtils.StringToDecimal(row["PaymentDivisionDiscount"].ToString());
                    if (!row.IsNull("ServiceTaxValue"))
                        documentBody.ServiceTaxValue = StringUtils.StringToDecimal(row["ServiceTaxValue"].ToString());
                    if (!row.IsNull("ServiceTaxUserId"))
                        documentBody.ServiceTaxUserId = Convert.ToInt32(row["ServiceTaxUserId"].ToString());

                    // The three Guid columns are parsed only when they are neither NULL nor empty
                    // text. An empty string would make new Guid throw, and this check avoids that;
                    // any other malformed text still throws FormatException.
                    if (!row.IsNull("DocumentGuid") && !string.IsNullOrEmpty(row["DocumentGuid"].ToString()))
                        documentBody.DocumentGuid = new Guid(row["DocumentGuid"].ToString());

                    if (!row.IsNull("Guid") && !string.IsNullOrEmpty(row["Guid"].ToString()))
                        documentBody.Guid = new Guid(row["Guid"].ToString());

                    if (!row.IsNull("ParentGuid") && !string.IsNullOrEmpty(row["ParentGuid"].ToString()))
                        documentBody.ParentGuid = new Guid(row["ParentGuid"].ToString());

                    // The columns from here to TaxPointDate come from the second column fragment
                    // and are mapped the same way as the first list.
                    if (!row.IsNull("NetPrice"))
                        documentBody.NetPrice = StringUtils.StringToDecimal(row["NetPrice"].ToString());

                    if (!row.IsNull("OriginWarehouse"))
                        documentBody.OriginWarehouse = Convert.ToInt32(row["OriginWarehouse"].ToString());

                    if (!row.IsNull("DestinationWarehouse"))
                        documentBody.DestinationWarehouse = Convert.ToInt32(row["DestinationWarehouse"].ToString());

                    if (!row.IsNull("DiscountPercent1"))
                        documentBody.DiscountPercent1 = StringUtils.StringToDecimal(row["DiscountPercent1"].ToString());

                    if (!row.IsNull("DiscountPercent2"))
                        documentBody.DiscountPercent2 = StringUtils.StringToDecimal(row["DiscountPercent2"].ToString());

                    if (!row.IsNull("DiscountPercent3"))
                        documentBody.DiscountPercent3 = StringUtils.StringToDecimal(row["DiscountPercent3"].ToString());

                    if (!row.IsNull("TotalNetAmount"))
                        documentBody.TotalNetAmount = StringUtils.StringToDecimal(row["TotalNetAmount"].ToString());

                    if (!row.IsNull("TotalTaxAmount"))
                        documentBody.TotalTaxAmount = StringUtils.StringToDecimal(row["TotalTaxAmount"].ToString());

                    if (!row.IsNull("TotalAmount"))
                        documentBody.TotalAmount = StringUtils.StringToDecimal(row["TotalAmount"].ToString());

                    // When TaxPointDate is NULL, the entity gets 1900-01-01 instead of DateTime's
                    // default value.
                    if (!row.IsNull("TaxPointDate"))
                        documentBody.TaxPointDate = Convert.ToDateTime(row["TaxPointDate"].ToString());
                    else
                        documentBody.TaxPointDate = new DateTime(1900, 1, 1);

                    // HeaderDiscountAmount comes from the first column list and is mapped here,
                    // after the second list's columns. The order of these blocks does not affect
                    // the result, because each one sets a different property.
                    if (!row.IsNull("HeaderDiscountAmount"))
                        documentBody.HeaderDiscountAmount = StringUtils.StringToDecimal(row["HeaderDiscountAmount"].ToString());

                    // StockFlow through Measure3 come from the last column fragment. The
                    // whole-number columns use Convert.ToInt32; the amounts and measures use the
                    // decimal helper.
                    if (!row.IsNull("StockFlow"))
                        documentBody.StockFlow = Convert.ToInt32(row["StockFlow"].ToString());

                    if (!row.IsNull("StockBehavior"))
                        documentBody.StockBehavior = Convert.ToInt32(row["StockBehavior"].ToString());

                    if (!row.IsNull("LastCostPrice"))
                        documentBody.LastCostPrice = StringUtils.StringToDecimal(row["LastCostPrice"].ToString());

                    if (!row.IsNull("AverageCostPrice"))
                        documentBody.AverageCostPrice = StringUtils.StringToDecimal(row["AverageCostPrice"].ToString());


                    if (!row.IsNull("TaxAmount"))
                        documentBody.TaxAmount = StringUtils.StringToDecimal(row["TaxAmount"].ToString());

                    if (!row.IsNull("SecondTaxAmount"))
                        documentBody.SecondTaxAmount = StringUtils.StringToDecimal(row["SecondTaxAmount"].ToString());

                    if (!row.IsNull("SecondTaxId"))
                        documentBody.SecondTaxId = Convert.ToInt32(row["SecondTaxId"].ToString());

                    if (!row.IsNull("SecondTaxValue"))
                        documentBody.SecondTaxValue = StringUtils.StringToDecimal(row["SecondTaxValue"].ToString());

                    if (!row.IsNull("Measure1"))
                        documentBody.Measure1 = StringUtils.StringToDecimal(row["Measure1"].ToString());

                    if (!row.IsNull("Measure2"))
                        documentBody.Measure2 = StringUtils.StringToDecimal(row["Measure2"].ToString());

                    if (!row.IsNull("Measure3"))
                        documentBody.Measure3 = StringUtils.StringToDecimal(row["Measure3"].ToString());

                    // A row was found, and every non-null column listed in the query has been
                    // copied into the returned entity.
                    return documentBody;
                }
                // Reached only when GetDataRow produced no row: nothing matched the Id, or no line
                // matched all five filter values.
                return null;
            }
            catch (Exception ex)
            {
                // The exception is logged first, then "throw;" passes the same exception on with
                // its original stack trace, so callers still see the failure.
                Log.Write(ex);
                throw;
            }
        }
        #endregion
    }
}
