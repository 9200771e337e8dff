/*
 * Reads the line rows of a document from a SQLite table whose name the caller passes in, and turns
 * each row into a DocumentBodyBE. The table is joined with item groups, items and unit-of-sale
 * settings. Before the query runs, three placeholders in a SQL template are filled in: an optional
 * sale-zone filter, an optional filter that drops complement lines, and a sort order picked from
 * the terminal configuration. The rows come back through Db.CurrentDatabase.GetDataTable and are
 * copied field by field. Only non-null columns are assigned, and each value is converted from its
 * text form. A rejected table name and any exception both produce null, so callers must tell null
 * (failure) apart from an empty list (no rows).
 */
using System;
using System.Collections.Generic;
using RalnoRa.Data;

using RalnoRa.Entities;
using System.Data;

using System.Linq;
using System.Globalization;
using RalnoRa.Utils;
using RalnoRa;

namespace RalnoRa.Data
{
    public partial class SqliteDA : ISqlDA
    {


        /// <summary>
        /// Return all rows from a table binded to provided document on MenuDevice.
        /// </summary>
        /// <param name="dataTable">Table data reference.</param>
        /// <param name="table">Table id, when 0 will take all tables list.</param>
        /// <param name="withoutComplements">When true, complement lines are left out.</param>
        /// <returns>Datatable with all rows from table, null if error occurs.</returns>
		public List<DocumentBodyBE> GetAllTableDocuments(string dataTable, int table, bool withoutComplements)
        {
            // Validation, query building and mapping all share this one try block. A single value
            // in any row that fails to convert throws and discards the whole result, so callers
            // never receive a partial list.
            try
            {
                // The table name cannot be passed as a SQL parameter because it is spliced
                // directly into the FROM clause. This check limits it to letters, digits, '_' and
                // '.'. For example, "main.DocLines_2" passes, while "Doc Lines" (space) and
                // "Docs;x" are rejected. char.IsLetterOrDigit also accepts non-ASCII Unicode
                // letters.
                if (string.IsNullOrEmpty(dataTable) || !dataTable.All(ch => char.IsLetterOrDigit(ch) || ch == '_' || ch == '.'))
                {
                    // A rejected name returns the same null as a runtime error, and nothing is
                    // logged for it.
                    return null;
                }

                // All three placeholders (<<SALEZONEAREAOBJECT>>, <<COMPLEMENTS>>, <<SORTMODE>>)
                // must be replaced before execution, or the SQL is invalid. WHERE 1=1 lets each
                // optional filter start with AND whether or not it is present. The LEFT JOINs keep
                // lines that have no matching group, item or unit. The ifnull calls give defaults:
                // SortKey 0, CurrencyId 1, and empty strings for the unit texts. PrintItemOrder
                // passes positive or null group orders through and maps 0 or negative values to
                // 999999999. For example, 5 stays 5, 0 becomes 999999999, and a line with no group
                // gives NULL.
                string query = @"SELECT tmpDocTable.Id,
        tmpDocTable.Session,
        tmpDocTable.Shift,
        tmpDocTable.SaleZoneAreaObjectId, " +
@"

		tmpDocTable.DocumentTypeId,
        tmpDocTable.SerieId,
        tmpDocTable.Terminal,
        tmpDocTable.NumDocCX,
        tmpDocTable.Number,
        tmpDocTable.OrderNumber,
        tmpDocTable.SessionDate,
        tmpDocTable.CreationUserId,
        tmpDocTable.CreationDate,
        tmpDocTable.CloseUserId,
        tmpDocTable.CloseDate,
        tmpDocTable.SortNumber,
        tmpDocTable.SortLevel,
        tmpDocTable.EntityKeyId,
        tmpDocTable.ItemKeyId,
        tmpDocTable.ItemGroupId,
        tmpDocTable.ItemDescription,
        tmpDocTable.ItemType,
        tmpDocTable.Quantity,
        tmpDocTable.RetailPrice,
        tmpDocTable.TaxId,
        tmpDocTable.TaxValue,
        tmpDocTable.Discount,
        tmpDocTable.DiscountValue,
        tmpDocTable.TotalIncome,
        tmpDocTable.TotalTaxes,
        tmpDocTable.TotalDiscounts,
        tmpDocTable.Total,
        tmpDocTable.PaymentType,
        tmpDocTable.Deleted,
        tmpDocTable.DeletedDate,
        tmpDocTable.Bar, " +
@"
		tmpDocTable.IdShop, " +
@"
		tmpDocTable.ReasonsCancellation, " +
@"
		tmpDocTable.Observation,
        tmpDocTable.IsOffer, " +
@"
		case when IGroups.DocumentsPrintingOrder > 0 or  IGroups.DocumentsPrintingOrder is null " +
@"
				then  IGroups.DocumentsPrintingOrder " +
@"
				else 999999999 end AS PrintItemOrder,
        ifnull(tmpDocTable.SortKey,0) as SortKey,
        tmpDocTable.HoldingTaxValue,
        tmpDocTable.TotalHoldingTaxes,
        ifnull(tmpDocTable.CurrencyId, 1) as CurrencyId,
        tmpDocTable.CurrencyRate,
        ifnull(XConfigItemsUnits.Description,'') as ItemUnitDescription,
        ifnull(XConfigItemsUnits.ShortName,'') as ItemUnit,
       tmpDocTable.PaymentDivisionDiscount as PaymentDivisionDiscount,
        tmpDocTable.ServiceTaxValue as ServiceTaxValue,
        tmpDocTable.ServiceTaxUserId as ServiceTaxUserId,

        tmpDocTable.DocumentGuid as DocumentGuid,
        tmpDocTable.Guid as Guid,
        tmpDocTable.ParentGuid as ParentGuid,
        tmpDocTable.NetPrice as NetPrice,
        tmpDocTable.OriginWarehouse as OriginWarehouse,
        tmpDocTable.DestinationWarehouse as DestinationWarehouse,
        tmpDocTable.DiscountPercent1 as DiscountPercent1,
        tmpDocTable.DiscountPercent2 as DiscountPercent2,
        tmpDocTable.DiscountPercent3 as DiscountPercent3,
        tmpDocTable.TotalNetAmount as TotalNetAmount,
        tmpDocTable.TotalTaxAmount as TotalTaxAmount,
        tmpDocTable.TotalAmount as TotalAmount,
        tmpDocTable.TaxPointDate as TaxPointDate,
        tmpDocTable.HeaderDiscountAmount as HeaderDiscountAmount,
        tmpDocTable.Commission as Commission,
        tmpDocTable.StockFlow as StockFlow,
        tmpDocTable.StockBehavior as StockBehavior,
        tmpDocTable.LastCostPrice as LastCostPrice,
        tmpDocTable.AverageCostPrice as AverageCostPrice,

        tmpDocTable.TaxAmount,
        tmpDocTable.SecondTaxAmount,
        tmpDocTable.SecondTaxId,
        tmpDocTable.SecondTaxValue,
        tmpDocTable.Measure1,
        tmpDocTable.Measure2,
        tmpDocTable.Measure3
  " +
@"
  FROM " + dataTable + @" AS tmpDocTable
        LEFT JOIN ItemsGroups AS IGroups
               ON tmpDocTable.ItemGroupId = IGroups.Id
        LEFT JOIN Items on
               tmpDocTable.ItemKeyId = Items.KeyId
        LEFT JOIN XConfigItemsUnits on
               Items.UnitOfSale = XConfigItemsUnits.Id " +
@"
        WHERE 1=1 <<SALEZONEAREAOBJECT>>
        <<COMPLEMENTS>>
    
        ORDER BY <<SORTMODE>>;
            ";
                // Only a positive id narrows the result to one sale zone area object. Both 0 and
                // negative ids return every row in the table.
                if (table > 0)
                {
                    // The id is an int, so concatenating it produces only digits, with an optional
                    // leading minus that this branch never reaches.
                    query = query.Replace("<<SALEZONEAREAOBJECT>>", " AND SaleZoneAreaObjectId = " + table.ToString());
                }
                else
                {
                    // Removing the placeholder leaves just "WHERE 1=1", which matches every row.
                    query = query.Replace("<<SALEZONEAREAOBJECT>>", "");
                }

                // ItemType 3 marks the complement lines removed here. In SQL, NULL <> 3 is not
                // true, so rows whose ItemType is NULL are also excluded when withoutComplements
                // is set.
                query = query.Replace("<<COMPLEMENTS>>", withoutComplements ? "AND tmpDocTable.ItemType <> 3" : "");


                // A DocumentSortMode of 0 selects the structured ordering below. Any other value
                // orders plainly by Id.
                if (Utils.IniFile.TerminalConfiguration.DocumentSortMode == 0)
                {
                    // Rows sort first by the absolute SortLevel, then by a key that exists only
                    // for levels above 1 or below 0. In that key, ItemType 4 or 8 gets 0 and other
                    // types get their Id. Next comes the group's OrdersPrintingOrder (a missing
                    // group counts as 999998), then the description. At level 2, a type-4 row with
                    // Id 10 has key (2,0) and comes before a type-1 row with Id 7, which has key
                    // (2,7). Levels 1 and -1 share Abs 1, but level 1 gets a NULL key, which
                    // SQLite sorts first, so level 1 rows come before level -1 rows.
                    query = query.Replace("<<SORTMODE>>", @" Abs(tmpDocTable.SortLevel),
                            CASE WHEN (tmpDocTable.SortLevel > 1 OR tmpDocTable.SortLevel < 0) THEN
                                 CASE WHEN (tmpDocTable.ItemType = 4 OR tmpDocTable.ItemType = 8) THEN 0 ELSE tmpDocTable.Id END END,
                            ifnull(IGroups.OrdersPrintingOrder,999998),
                            tmpDocTable.ItemDescription");
                }
                else
                {
                    // The leading and trailing spaces keep the ORDER BY clause well formed after
                    // the replacement.
                    query = query.Replace("<<SORTMODE>>", " tmpDocTable.Id ");
                }

                // The DataTable columns carry the SELECT aliases, which are the names the loop
                // below reads.
                DataTable dt = Db.CurrentDatabase.GetDataTable(query);
                DataRow row;


                // The list starts empty, so a query that returns no rows yields an empty list
                // rather than null.
                List<DocumentBodyBE> body = new List<DocumentBodyBE>();
                // Each column is assigned only when it is not DBNull, so a null column leaves the
                // entity's default value in place.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DocumentBodyBE docBE = new DocumentBodyBE();
                    row = dt.Rows[i];
                    if (!row.IsNull("Id"))
                    {
                        // Integer columns are converted to text and parsed back with
                        // Convert.ToInt32, which uses the current culture. Text such as "1.5" or
                        // "abc" throws FormatException and ends in the catch block.
                        docBE.Id = Convert.ToInt32(row["Id"].ToString());
                    }
                    if (!row.IsNull("Session"))
                    {
                        docBE.Session = Convert.ToInt32(row["Session"].ToString());
                    }
                    if (!row.IsNull("Shift"))
                    {
                        docBE.Shift = Convert.ToInt32(row["Shift"].ToString());
                    }
                    if (!row.IsNull("SaleZoneAreaObjectId"))
                    {
                        docBE.SaleZoneAreaObjectId = Convert.ToInt32(row["SaleZoneAreaObjectId"].ToString());
                    }
                    if (!row.IsNull("DocumentTypeId"))
                    {
                        docBE.DocumentTypeId = Convert.ToInt32(row["DocumentTypeId"].ToString());
                    }
                    if (!row.IsNull("SerieId"))
                    {
                        docBE.SerieId = Convert.ToInt32(row["SerieId"].ToString());
                    }
                    if (!row.IsNull("Number"))
                    {
                        docBE.Number = Convert.ToInt32(row["Number"].ToString());
                    }
                    if (!row.IsNull("SessionDate"))
                    {
                        // Date columns are also converted to text and then parsed by
                        // Convert.ToDateTime using the current culture's date rules. Stored text
                        // in a form that culture cannot read throws.
                        docBE.SessionDate = Convert.ToDateTime(row["SessionDate"].ToString());
                    }
                    if (!row.IsNull("CreationUserId"))
                    {
                        docBE.CreationUserId = Convert.ToInt32(row["CreationUserId"].ToString());
                    }
                    if (!row.IsNull("CloseUserId"))
                    {
                        docBE.CloseUserId = Convert.ToInt32(row["CloseUserId"].ToString());
                    }
                    if (!row.IsNull("SortNumber"))
                    {
                        docBE.SortNumber = Convert.ToInt32(row["SortNumber"].ToString());
                    }
                    if (!row.IsNull("SortLevel"))
                    {
                        docBE.SortLevel = Convert.ToInt32(row["SortLevel"].ToString());
                    }
                    if (!row.IsNull("EntityKeyId"))
                    {
                        // EntityKeyId is kept as text with no conversion. ItemKeyId and
                        // ItemDescription below are handled the same way.
                        docBE.EntityKeyId = (row["EntityKeyId"].ToString());
                    }
                    if (!row.IsNull("ItemKeyId"))
                    {
                        docBE.ItemKeyId = (row["ItemKeyId"].ToString());
                    }
                    if (!row.IsNull("ItemGroupId"))
                    {
                        docBE.ItemGroupId = Convert.ToInt32(row["ItemGroupId"].ToString());
                    }
                    if (!row.IsNull("ItemDescription"))
                    {
                        docBE.ItemDescription = (row["ItemDescription"].ToString());
                    }
                    if (!row.IsNull("ItemType"))
                    {
                        docBE.ItemType = Convert.ToInt32(row["ItemType"].ToString());
                    }
                    if (!row.IsNull("Quantity"))
                    {
                        // Decimal columns go through StringUtils.StringToDecimal rather than
                        // Convert, so their parsing rules are the rules of that helper.
                        docBE.Quantity = StringUtils.StringToDecimal(row["Quantity"].ToString());
                    }
                    if (!row.IsNull("RetailPrice"))
                    {
                        docBE.RetailPrice = StringUtils.StringToDecimal(row["RetailPrice"].ToString());
                    }
                    if (!row.IsNull("TaxId"))
                    {
                        docBE.TaxId = Convert.ToInt32(row["TaxId"].ToString());
                    }
                    if (!row.IsNull("TaxValue"))
                    {
                        docBE.TaxValue = StringUtils.StringToDecimal(row["TaxValue"].ToString());
                    }
                    if (!row.IsNull("Discount"))
                    {
                        // Discount is kept as raw text, while DiscountValue just below is parsed
                        // as a decimal.
                        docBE.Discount = (row["Discount"].ToString());
                    }
                    if (!row.IsNull("DiscountValue"))
                    {
                        docBE.DiscountValue = StringUtils.StringToDecimal(row["DiscountValue"].ToString());
                    }
                    if (!row.IsNull("TotalIncome"))
                    {
                        docBE.TotalIncome = StringUtils.StringToDecimal(row["TotalIncome"].ToString());
                    }
                    if (!row.IsNull("TotalTaxes"))
                    {
                        docBE.TotalTaxes = StringUtils.StringToDecimal(row["TotalTaxes"].ToString());
                    }
                    if (!row.IsNull("TotalDiscounts"))
                    {
                        docBE.TotalDiscounts = StringUtils.StringToDecimal(row["TotalDiscounts"].ToString());
                    }
                    if (!row.IsNull("Total"))
                    {
                        docBE.Total = StringUtils.StringToDecimal(row["Total"].ToString());
                    }
                    if (!row.IsNull("PaymentType"))
                    {
                        docBE.PaymentType = Convert.ToInt32(row["PaymentType"].ToString());
                    }
                    if (!row.IsNull("Deleted"))
                    {
                        // Convert.ToBoolean on a string accepts only "True" or "False"
                        // (case-insensitive, surrounding spaces allowed). Any other text, such as
                        // "1", throws and ends in the catch block.
                        docBE.Deleted = Convert.ToBoolean(row["Deleted"].ToString());
                    }
                    if (!row.IsNull("OrderNumber"))
                    {
                        docBE.OrderNumber = Convert.ToInt32(row["OrderNumber"].ToString());
                    }
                    if (!row.IsNull("CreationDate"))
                    {
                        docBE.CreationDate = Convert.ToDateTime(row["CreationDate"].ToString());
                    }
                    if (!row.IsNull("CloseDate"))
                    {
                        // The CloseDate column is stored in the ClosedDate property.
                        docBE.ClosedDate = Convert.ToDateTime(row["CloseDate"].ToString());
                    }
                    if (!row.IsNull("DeletedDate"))
                    {
                        docBE.DeletedDate = Convert.ToDateTime(row["DeletedDate"].ToString());
                    }
                    if (!row.IsNull("Terminal"))
                    {
                        docBE.Terminal = Convert.ToInt32(row["Terminal"].ToString());
                    }
                    if (!row.IsNull("NumDocCX"))
                    {
                        docBE.NumDocCX = Convert.ToInt32(row["NumDocCX"].ToString());
                    }
                    if (!row.IsNull("Bar"))
                    {
                        docBE.Bar = Convert.ToInt32(row["Bar"].ToString());
                    }
                    if (!row.IsNull("IdShop"))
                    {
                        docBE.IdShop = Convert.ToInt32(row["IdShop"].ToString());
                    }
                    if (!row.IsNull("ReasonsCancellation"))
                    {
                        docBE.ReasonsCancellation = Convert.ToInt32(row["ReasonsCancellation"].ToString());
                    }
                    if (!row.IsNull("Observation"))
                    {
                        docBE.Observation = Convert.ToString(row["Observation"].ToString());
                    }

                    // IsOffer is matched as exact text. "2" becomes Automatic, "1" becomes Manual,
                    // and any other value, such as "0", "3" or " 1", becomes None. A NULL column
                    // leaves the default value.
                    if (!row.IsNull("IsOffer"))
                    {
                        string aux = row["IsOffer"].ToString();
                        if (aux == "2")
                        {
                            docBE.IsOffer = OfferMethod.Automatic;
                        }
                        else if (aux == "1")
                        {
                            docBE.IsOffer = OfferMethod.Manual;
                        }
                        else
                        {
                            docBE.IsOffer = OfferMethod.None;
                        }
                    }

                    // The query wraps SortKey in ifnull(...,0), so this branch always runs, and a
                    // stored NULL arrives as 0.
                    if (!row.IsNull("SortKey"))
                    {
                        docBE.SortKey = Convert.ToInt32(row["SortKey"].ToString());
                    }

                    if (!row.IsNull("HoldingTaxValue"))
                    {
                        docBE.HoldingTaxValue = StringUtils.StringToDecimal(row["HoldingTaxValue"].ToString());
                    }

                    if (!row.IsNull("TotalHoldingTaxes"))
                    {
                        docBE.TotalHoldingTaxes = StringUtils.StringToDecimal(row["TotalHoldingTaxes"].ToString());
                    }

                    // The query's ifnull turns a NULL CurrencyId into 1, so this value is always
                    // set.
                    if (!row.IsNull("CurrencyId"))
                    {
                        docBE.CurrencyId = Convert.ToInt32(row["CurrencyId"].ToString());
                    }

                    if (!row.IsNull("CurrencyRate"))
                    {
                        docBE.CurrencyRate = StringUtils.StringToDecimal(row["CurrencyRate"].ToString());
                    }

                    // Both unit columns come through ifnull(...,''). They are therefore always
                    // assigned, and they are empty strings when the line has no matching item or
                    // unit. They are written to the ...Holder properties.
                    if (!row.IsNull("ItemUnitDescription"))
                    {
                        docBE.ItemUnitDescriptionHolder = row["ItemUnitDescription"].ToString();
                    }

                    if (!row.IsNull("ItemUnit"))
                    {
                        docBE.ItemUnitHolder = row["ItemUnit"].ToString();
                    }

                    if (!row.IsNull("PaymentDivisionDiscount"))
                    {
                        docBE.PaymentDivisionDiscount = StringUtils.StringToDecimal(row["PaymentDivisionDiscount"].ToString());
                    }

                    if (!row.IsNull("ServiceTaxValue"))
                    {
                        docBE.ServiceTaxValue = StringUtils.StringToDecimal(row["ServiceTaxValue"].ToString());
                    }

                    if (!row.IsNull("ServiceTaxUserId"))
                    {
                        docBE.ServiceTaxUserId = Convert.ToInt32(row["ServiceTaxUserId"].ToString());
                    }

                    // Both DBNull and empty text skip the assignment. Non-empty text that is not a
                    // valid GUID makes new Guid throw, which discards the whole result. The Guid
                    // and ParentGuid columns below follow the same rule.
                    if (!row.IsNull("DocumentGuid") && !string.IsNullOrEmpty(row["DocumentGuid"].ToString()))
                    {
                        docBE.DocumentGuid = new Guid(row["DocumentGuid"].ToString());
                    }

                    if (!row.IsNull("Guid") && !string.IsNullOrEmpty(row["Guid"].ToString()))
                    {
                        docBE.Guid = new Guid(row["Guid"].ToString());
                    }

                    if (!row.IsNull("ParentGuid") && !string.IsNullOrEmpty(row["ParentGuid"].ToString()))
                    {
                        docBE.ParentGuid = new Guid(row["ParentGuid"].ToString());
                    }

                    if (!row.IsNull("NetPrice"))
                    {
                        docBE.NetPrice = StringUtils.StringToDecimal(row["NetPrice"].ToString());
                    }

                    if (!row.IsNull("OriginWarehouse"))
                    {
                        docBE.OriginWarehouse = Convert.ToInt32(row["OriginWarehouse"].ToString());
                    }

                    if (!row.IsNull("DestinationWarehouse"))
                    {
                        docBE.DestinationWarehouse = Convert.ToInt32(row["DestinationWarehouse"].ToString());
                    }

                    if (!row.IsNull("DiscountPercent1"))
                    {
                        docBE.DiscountPercent1 = StringUtils.StringToDecimal(row["DiscountPercent1"].ToString());
                    }

                    if (!row.IsNull("DiscountPercent2"))
                    {
                        docBE.DiscountPercent2 = StringUtils.StringToDecimal(row["DiscountPercent2"].ToString());
                    }

                    if (!row.IsNull("DiscountPercent3"))
                    {
                        docBE.DiscountPercent3 = StringUtils.StringToDecimal(row["DiscountPercent3"].ToString());
                    }

                    if (!row.IsNull("TotalNetAmount"))
                    {
                        docBE.TotalNetAmount = StringUtils.StringToDecimal(row["TotalNetAmount"].ToString());
                    }

                    if (!row.IsNull("TotalTaxAmount"))
                    {
                        docBE.TotalTaxAmount = StringUtils.StringToDecimal(row["TotalTaxAmount"].ToString());
                    }

                    if (!row.IsNull("TotalAmount"))
                    {
                        docBE.TotalAmount = StringUtils.StringToDecimal(row["TotalAmount"].ToString());
                    }

                    // TaxPointDate is the only field with an explicit fallback. A NULL column is
                    // set to 1 January 1900 instead of being left at the default.
                    if (!row.IsNull("TaxPointDate"))
                    {
                        docBE.TaxPointDate = Convert.ToDateTime(row["TaxPointDate"].ToString());
                    }
                    else
                    {
                        // Callers that test for a missing tax point date see 1900-01-01 here, not
                        // DateTime.MinValue.
                        docBE.TaxPointDate = new DateTime(1900, 1, 1);
                    }

                    if (!row.IsNull("HeaderDiscountAmount"))
                    {
                        docBE.HeaderDiscountAmount = StringUtils.StringToDecimal(row["HeaderDiscountAmount"].ToString());
                    }

                    if (!row.IsNull("Commission"))
                    {
                        docBE.Commission = StringUtils.StringToDecimal(row["Commission"].ToString());
                    }

                    if (!row.IsNull("StockFlow"))
                    {
                        docBE.StockFlow = Convert.ToInt32(row["StockFlow"].ToString());
                    }

                    if (!row.IsNull("StockBehavior"))
                    {
                        docBE.StockBehavior = Convert.ToInt32(row["StockBehavior"].ToString());
                    }

                    if (!row.IsNull("LastCostPrice"))
                    {
                        docBE.LastCostPrice = StringUtils.StringToDecimal(row["LastCostPrice"].ToString());
                    }

                    if (!row.IsNull("AverageCostPrice"))
                    {
                        docBE.AverageCostPrice = StringUtils.StringToDecimal(row["AverageCostPrice"].ToString());
                    }

                    if (!row.IsNull("TaxAmount"))
                    {
                        docBE.TaxAmount = StringUtils.StringToDecimal(row["TaxAmount"].ToString());
                    }

                    if (!row.IsNull("SecondTaxAmount"))
                    {
                        docBE.SecondTaxAmount = StringUtils.StringToDecimal(row["SecondTaxAmount"].ToString());
                    }

                    if (!row.IsNull("SecondTaxId"))
                    {
                        docBE.SecondTaxId = Convert.ToInt32(row["SecondTaxId"].ToString());
                    }

                    if (!row.IsNull("SecondTaxValue"))
                    {
                        docBE.SecondTaxValue = StringUtils.StringToDecimal(row["SecondTaxValue"].ToString());
                    }

                    // The three Measure columns are mapped as decimals in the same way as the
                    // other numeric fields.
                    if (!row.IsNull("Measure1"))
                    {
                        docBE.Measure1 = StringUtils.StringToDecimal(row["Measure1"].ToString());
                    }

                    if (!row.IsNull("Measure2"))
                    {
                        docBE.Measure2 = StringUtils.StringToDecimal(row["Measure2"].ToString());
                    }

                    if (!row.IsNull("Measure3"))
                    {
                        docBE.Measure3 = StringUtils.StringToDecimal(row["Measure3"].ToString());
                    }
                    // Every returned row is added, including one whose columns were all NULL and
                    // so holds only default values.
                    body.Add(docBE);

                }
                // The list keeps the order set by the ORDER BY clause built above.
                return body;
            }
            catch (Exception ex)
            {
                // The exception is logged before the null return, which is what separates a
                // runtime failure from a rejected table name, since that rejection is not logged.
                Log.Write(ex);
                // Callers receive null here, just as they do for a rejected table name.
                return null;
            }
        }

    }
}
