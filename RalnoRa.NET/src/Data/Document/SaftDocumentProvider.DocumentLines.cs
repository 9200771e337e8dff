/*
 * Reads the line rows of one document, picked by document type, series and number, from a table
 * named by the caller, and turns each row into a DocumentBodyBE. The table name must pass a
 * character pattern before it is joined into the SQL text. The three integer filters are joined in
 * through ToString. A column that comes back null is skipped, so that property keeps whatever the
 * DocumentBodyBE constructor gave it. A rejected table name, a null result table or any exception
 * all give null, while a document with no lines gives an empty list, so callers must treat null as
 * failure rather than "no lines".
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data.Document
{
    public partial class SaftDocumentProvider
    {
        /// <summary>
        /// The whole name must be one or more letters, digits, underscores, dots or backticks, so a
        /// dotted or backtick-quoted name like `db`.`lines` matches. A name holding a space, quote,
        /// semicolon, comma or parenthesis does not match.
        /// </summary>
        private static readonly Regex TableNamePattern = new Regex(@"^[A-Za-z0-9_.`]+$");

        /// <summary>
        /// Returns the lines in SortNumber order, with Id breaking ties between equal SortNumbers.
        /// The database call goes through _currentDb, which this partial class shares with its
        /// other parts. The dataTable argument is placed into the FROM clause as text, so it must
        /// name a real table or view with every column listed below.
        /// </summary>
        public System.Collections.Generic.List<DocumentBodyBE> GetAllHeaderDocumentBodyForSAFT(int documentType, int serieId, int Number, string dataTable)
        {
            try
            {
                // The null test comes first because Regex.IsMatch throws on a null input. This
                // early return is not logged, unlike failures that reach the catch block.
                if (dataTable == null || !TableNamePattern.IsMatch(dataTable))
                {
                    return null;
                }

                // Five money columns have 0.000000 added inside the query, so their values come
                // back as the result of that expression and not the raw column. Because Discount
                // is later kept as text, its string form follows that expression. ifnull makes
                // SortKey, HoldingTaxValue and TotalHoldingTaxes default to 0 and CurrencyId to 1,
                // so their null checks below never skip. For type 3, series 7 and number 120, the
                // filter reads "WHERE Number = 120 and DocumentTypeId = 3 and SerieId = 7".
                string sqlSelect = "Select DB.Id, DB.Session, DB.Shift, DB.SaleZoneAreaObjectId, DB.DocumentTypeId, DB.SerieId, DB.Number, DB.SessionDate, DB.CreationUserId, DB.CreationDate, DB.CloseUserId, DB.CloseDate, DB.SortNumber, DB.SortLevel, DB.EntityKeyId, DB.ItemKeyId, DB.ItemGroupId,DB.ItemDescription, DB.ItemType, DB.Quantity, (DB.RetailPrice + 0.000000) as RetailPrice, DB.TaxId, DB.TaxValue, (DB.Discount + 0.000000) as Discount, DB.DiscountValue, (DB.TotalIncome + 0.000000) as TotalIncome, (DB.TotalTaxes + 0.000000) as TotalTaxes, (DB.TotalDiscounts + 0.000000) as TotalDiscounts, DB.Total, DB.PaymentType, DB.Deleted, DB.DeletedDate, DB.OrderNumber, DB.Terminal, DB.NumDocCX, DB.Bar, DB.IdShop, " +
                    "DB.ReasonsCancellation, DB.Observation, DB.IsOffer, ifnull(DB.SortKey,0) as SortKey, ifnull(DB.HoldingTaxValue,0) as HoldingTaxValue, ifnull(TotalHoldingTaxes,0) as TotalHoldingTaxes, " +
                    "ifnull(DB.CurrencyId, 1) as CurrencyId, DB.CurrencyRate as CurrencyRate, DB.PaymentDivisionDiscount as PaymentDivisionDiscount, DB.ServiceTaxValue as ServiceTaxValue, DB.ServiceTaxUserId as ServiceTaxUserId, " +
                    "DB.DocumentGuid as DocumentGuid, DB.Guid as Guid, DB.ParentGuid as ParentGuid, DB.NetPrice as NetPrice, DB.OriginWarehouse as OriginWarehouse, DB.DestinationWarehouse as DestinationWarehouse, " +
                    "DB.DiscountPercent1 as DiscountPercent1, DB.DiscountPercent2 as DiscountPercent2, DB.DiscountPercent3 as DiscountPercent3, DB.TotalNetAmount as TotalNetAmount, DB.TotalTaxAmount as TotalTaxAmount, " +
                    "DB.TotalAmount as TotalAmount, DB.TaxPointDate as TaxPointDate, DB.HeaderDiscountAmount as HeaderDiscountAmount, DB.Commission as Commission, DB.StockFlow as StockFlow, DB.StockBehavior as StockBehavior, " +
                    "DB.LastCostPrice as LastCostPrice, DB.AverageCostPrice as AverageCostPrice, DB.VolumeCount as VolumeCount " +
                    "From " + dataTable + " as DB WHERE Number = " + Number.ToString() + " and DocumentTypeId = " + documentType.ToString() + " and SerieId = " + serieId.ToString() +
                    " ORDER by SortNumber, Id;";

                // A null table here leads to the null return after the loop, not to an empty list.
                DataTable tab = _currentDb.GetDataTable(sqlSelect);

                System.Collections.Generic.List<DocumentBodyBE> documentList = new  System.Collections.Generic.List<DocumentBodyBE>();

                if (tab != null)
                {
                    // Rows are read in the order the ORDER BY clause gave, and the list keeps that
                    // order.
                    for (int i = 0; i < tab.Rows.Count; i++)
                    {
                        DocumentBodyBE body = new DocumentBodyBE();
                        DataRow row = tab.Rows[i];
                        // Id is read with no null check. A null Id makes Convert.ToInt32 throw on
                        // DBNull, and the catch block then turns the whole call into null, not
                        // just that line.
                        body.Id = Convert.ToInt32(row["Id"]);

                        if (!row.IsNull("Session"))
                        {
                            // Integer columns are read through their text form, so a value whose
                            // text is not a whole number, such as "3.5", throws FormatException
                            // and ends the whole call with null.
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
                            // Dates are turned to text and parsed back, and both steps use the
                            // current culture.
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
                            // EntityKeyId is kept as text, not converted, so it may hold
                            // non-numeric keys.
                            body.EntityKeyId = (row["EntityKeyId"].ToString());
                        }

                        if (!row.IsNull("ItemKeyId"))
                        {
                            // ItemKeyId is also copied as text.
                            body.ItemKeyId = (row["ItemKeyId"].ToString());
                        }

                        if (!row.IsNull("ItemGroupId"))
                        {
                            body.ItemGroupId = Convert.ToInt32(row["ItemGroupId"].ToString());
                        }

                        if (!row.IsNull("ItemDescription"))
                        {
                            body.ItemDescription = (row["ItemDescription"].ToString());
                        }

                         if (!row.IsNull("ItemType"))
                        {
                            body.ItemType = Convert.ToInt32(row["ItemType"].ToString());
                        }

                        if (!row.IsNull("Quantity"))
                        {
                            // Decimal columns are read as text and passed to the StringToDecimal
                            // extension from RalnoRa.Utils; how that text is parsed is up to that
                            // extension.
                            body.Quantity = row["Quantity"].ToString().StringToDecimal();
                        }

                        if (!row.IsNull("RetailPrice"))
                        {
                            // RetailPrice arrives through the query's added 0.000000 expression,
                            // not the raw column.
                            body.RetailPrice = row["RetailPrice"].ToString().StringToDecimal();
                        }

                        if (!row.IsNull("TaxId"))
                        {
                            body.TaxId = Convert.ToInt32(row["TaxId"].ToString());
                        }

                        if (!row.IsNull("TaxValue"))
                        {
                            body.TaxValue = row["TaxValue"].ToString().StringToDecimal();
                        }

                        if (!row.IsNull("Discount"))
                        {
                            // Discount is the one money column kept as a string, so its text form
                            // is whatever the query expression produced for it.
                            body.Discount = (row["Discount"].ToString());
                        }

                        if (!row.IsNull("DiscountValue"))
                        {
                            // DiscountValue is read straight from the column, with no added
                            // expression in the query.
                            body.DiscountValue = row["DiscountValue"].ToString().StringToDecimal();
                        }

                        if (!row.IsNull("TotalIncome"))
                        {
                            // TotalIncome, TotalTaxes and TotalDiscounts come from the query's
                            // added 0.000000 expressions.
                            body.TotalIncome = row["TotalIncome"].ToString().StringToDecimal();
                        }

                        if (!row.IsNull("TotalTaxes"))
                        {
                            body.TotalTaxes = row["TotalTaxes"].ToString().StringToDecimal();
                        }

                        if (!row.IsNull("TotalDiscounts"))
                        {
                            body.TotalDiscounts = row["TotalDiscounts"].ToString().StringToDecimal();
                        }

                        if (!row.IsNull("Total"))
                        {
                            // Total is taken from the raw column and is not checked against the
                            // other totals.
                            body.Total = row["Total"].ToString().StringToDecimal();
                        }

                        if (!row.IsNull("PaymentType"))
                        {
                            body.PaymentType = Convert.ToInt32(row["PaymentType"].ToString());
                        }

                        if (!row.IsNull("Deleted"))
                        {
                            // Deleted skips the text step and goes to DbUtil.GetBoolean along with
                            // the database type of _currentDb, so how the stored value becomes a
                            // bool depends on that helper and the backend type.
                            body.Deleted = DbUtil.GetBoolean(_currentDb.DbType, row["Deleted"]);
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
                            // The column is CloseDate but the property is ClosedDate, so renaming
                            // either side needs both edited.
                            body.ClosedDate = Convert.ToDateTime(row["CloseDate"].ToString());
                        }

                        if (!row.IsNull("DeletedDate"))
                        {
                            // DeletedDate is copied whether or not Deleted is true.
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
                            // ReasonsCancellation is stored as an integer code, so text in that
                            // column would throw and end the call with null.
                            body.ReasonsCancellation = Convert.ToInt32(row["ReasonsCancellation"].ToString());
                        }

                        if (!row.IsNull("Observation"))
                        {
                            // Observation is copied as free text with no trimming.
                            body.Observation = row["Observation"].ToString();
                        }

                        if (!row.IsNull("IsOffer"))
                        {
                            string iOffer = row["IsOffer"].ToString();
                            // Only the exact strings "2" and "1" pick Automatic and Manual. Any
                            // other non-null text, such as "0", "True" or " 1", gives None. A null
                            // column leaves IsOffer at its constructor value instead.
                            if (iOffer == "2")
                            {
                                body.IsOffer = OfferMethod.Automatic;
                            }
                            else if (iOffer == "1")
                            {
                                body.IsOffer = OfferMethod.Manual;
                            }
                            else
                            {
                                body.IsOffer = OfferMethod.None;
                            }
                        }
                        // The query's ifnull already turned a null SortKey into 0, so this branch
                        // always runs.
                        if (!row.IsNull("SortKey"))
                        {
                            body.SortKey = Convert.ToInt32(row["SortKey"].ToString());
                        }

                        if (!row.IsNull("HoldingTaxValue"))
                        {
                            // HoldingTaxValue and TotalHoldingTaxes also come back as 0 when null,
                            // through ifnull in the query.
                            body.HoldingTaxValue = row["HoldingTaxValue"].ToString().StringToDecimal();
                        }

                        if (!row.IsNull("TotalHoldingTaxes"))
                        {
                            body.TotalHoldingTaxes = row["TotalHoldingTaxes"].ToString().StringToDecimal();
                        }

                        if (!row.IsNull("CurrencyId"))
                        {
                            // A null CurrencyId comes back as 1 because of the query's ifnull, so
                            // lines with no currency read as currency 1.
                            body.CurrencyId = Convert.ToInt32(row["CurrencyId"].ToString());
                        }

                        if (!row.IsNull("CurrencyRate"))
                        {
                            // CurrencyRate has no ifnull, so a null rate leaves the property
                            // untouched.
                            body.CurrencyRate = row["CurrencyRate"].ToString().StringToDecimal();
                        }

                        if (!row.IsNull("PaymentDivisionDiscount"))
                        {
                            body.PaymentDivisionDiscount = row["PaymentDivisionDiscount"].ToString().StringToDecimal();
                        }

                        if (!row.IsNull("ServiceTaxValue"))
                        {
                            body.ServiceTaxValue = row["ServiceTaxValue"].ToString().StringToDecimal();
                        }

                        if (!row.IsNull("ServiceTaxUserId"))
                        {
                            body.ServiceTaxUserId = Convert.ToInt32(row["ServiceTaxUserId"].ToString());
                        }

                        if (!row.IsNull("DocumentGuid"))
                        {
                            // Guid columns need two checks: a null cell is skipped by IsNull, and
                            // an empty string is skipped here. Any other text that is not a valid
                            // GUID makes the Guid constructor throw, which ends the whole call
                            // with null.
                            if (!String.IsNullOrEmpty(row["DocumentGuid"].ToString()))
                            {
                                body.DocumentGuid = new Guid(row["DocumentGuid"].ToString());
                            }
                        }
                        if (!row.IsNull("Guid"))
                        {
                            if (!String.IsNullOrEmpty(row["Guid"].ToString()))
                            {
                                // Guid and ParentGuid follow the same two-step check.
                                body.Guid = new Guid(row["Guid"].ToString());
                            }
                        }
                        if (!row.IsNull("ParentGuid"))
                        {
                            if (!String.IsNullOrEmpty(row["ParentGuid"].ToString()))
                            {
                                // ParentGuid is only copied, not looked up, so a line whose parent
                                // is missing from this result still keeps the reference.
                                body.ParentGuid = new Guid(row["ParentGuid"].ToString());
                            }
                        }

                        if (!row.IsNull("NetPrice"))
                        {
                            // NetPrice is taken as stored and not worked out again from
                            // RetailPrice or the discounts.
                            body.NetPrice = row["NetPrice"].ToString().StringToDecimal();
                        }

                        if (!row.IsNull("OriginWarehouse"))
                        {
                            // OriginWarehouse and DestinationWarehouse are integer ids and throw
                            // on non-numeric text like the other integer columns.
                            body.OriginWarehouse = Convert.ToInt32(row["OriginWarehouse"].ToString());
                        }

                        if (!row.IsNull("DestinationWarehouse"))
                        {
                            body.DestinationWarehouse = Convert.ToInt32(row["DestinationWarehouse"].ToString());
                        }

                        if (!row.IsNull("DiscountPercent1"))
                        {
                            // The three discount percentages are copied separately, and nothing
                            // here combines them.
                            body.DiscountPercent1 = row["DiscountPercent1"].ToString().StringToDecimal();
                        }

                        if (!row.IsNull("DiscountPercent2"))
                        {
                            body.DiscountPercent2 = row["DiscountPercent2"].ToString().StringToDecimal();
                        }

                        if (!row.IsNull("DiscountPercent3"))
                        {
                            body.DiscountPercent3 = row["DiscountPercent3"].ToString().StringToDecimal();
                        }

                        if (!row.IsNull("TotalNetAmount"))
                        {
                            // TotalNetAmount, TotalTaxAmount and TotalAmount are separate columns
                            // from TotalIncome, TotalTaxes and Total, and both sets are filled as
                            // stored.
                            body.TotalNetAmount = row["TotalNetAmount"].ToString().StringToDecimal();
                        }

                        if (!row.IsNull("TotalTaxAmount"))
                        {
                            body.TotalTaxAmount = row["TotalTaxAmount"].ToString().StringToDecimal();
                        }

                        if (!row.IsNull("TotalAmount"))
                        {
                            body.TotalAmount = row["TotalAmount"].ToString().StringToDecimal();
                        }

                        if (!row.IsNull("TaxPointDate"))
                        {
                            // TaxPointDate goes through the same culture-dependent text round trip
                            // as the other dates.
                            body.TaxPointDate = Convert.ToDateTime(row["TaxPointDate"].ToString());
                        }

                        if (!row.IsNull("HeaderDiscountAmount"))
                        {
                            body.HeaderDiscountAmount = row["HeaderDiscountAmount"].ToString().StringToDecimal();
                        }

                        if (!row.IsNull("Commission"))
                        {
                            body.Commission = row["Commission"].ToString().StringToDecimal();
                        }

                        if (!row.IsNull("StockFlow"))
                        {
                            // StockFlow and StockBehavior are copied as raw integers with no check
                            // of their range.
                            body.StockFlow = Convert.ToInt32(row["StockFlow"].ToString());
                        }

                        if (!row.IsNull("StockBehavior"))
                        {
                            body.StockBehavior = Convert.ToInt32(row["StockBehavior"].ToString());
                        }

                        if (!row.IsNull("LastCostPrice"))
                        {
                            // The cost-price columns are read only when present, so a null cost
                            // leaves the entity's default in place.
                            body.LastCostPrice = row["LastCostPrice"].ToString().StringToDecimal();
                        }

                        if (!row.IsNull("AverageCostPrice"))
                        {
                            body.AverageCostPrice = row["AverageCostPrice"].ToString().StringToDecimal();
                        }

                        if (!row.IsNull("VolumeCount"))
                        {
                            // VolumeCount is read as a decimal, so fractional counts are kept.
                            body.VolumeCount = row["VolumeCount"].ToString().StringToDecimal();
                        }

                        // A body is added only after all its columns map without error. The first
                        // failing row throws, so the caller never gets a partial list.
                        documentList.Add(body);
                    }

                    // Zero matching rows give an empty list here, not null.
                    return documentList;
                }

                // This point is reached only when GetDataTable returned null.
                return null;
            }
            catch (Exception ex)
            {
                // Any mapping or query error is logged and then hidden behind a null return, so
                // the exception does not reach the caller.
                Log.Write(ex);
                return null;
            }
        }
    }
}
