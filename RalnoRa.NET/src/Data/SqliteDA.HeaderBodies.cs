/*
 * Reads the lines of one document from a table the caller names and maps each row onto a
 * DocumentBodyBE, and builds a WHERE clause that selects line rows by ranges of document criteria.
 * GetAllHeaderDocumentBody builds a single SELECT, runs it through
 * Db.CurrentDatabase.GetDataTable, then copies the row into the entity column by column, skipping
 * null columns so the entity keeps its own defaults. GetBodysConditions turns each filled field of
 * a DocumentSelectionCriteria into one condition and joins them with AND, using
 * QuoteEntityKeyLiteral to quote entity keys. The two methods share no state, and neither depends
 * on the other being called first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public partial class SqliteDA : ISqlDA
    {

        /// <summary>
        /// Returns the lines of the document identified by type, series and number, in line order.
        /// It returns an empty list when no row matches, null when the query yields no table, and
        /// null when any step throws. Because dataTable is placed straight into the FROM clause,
        /// the table it names must have every column selected below.
        /// </summary>
        public List<RalnoRa.Entities.DocumentBodyBE> GetAllHeaderDocumentBody(int documentType, int serieId, int Number, string dataTable)
        {
            // A single catch covers both the query and the mapping of every row, so one bad value
            // in any row discards all rows already mapped and the caller gets null.
            try
            {
                // Some numeric columns are rounded to six places or have 0.000000 added, which
                // makes the database return them as real numbers rather than integers. SortKey,
                // HoldingTaxValue and TotalHoldingTaxes default to 0 and CurrencyId defaults to 1
                // through ifnull, so those four are never null in the result. Ordering by
                // SortNumber with Id as the tie-breaker keeps lines that share a SortNumber in a
                // fixed order.
                string sql = "Select DB.Id, " +
                             "   DB.Session, " +
                             "   DB.Shift, " +
                             "   DB.SaleZoneAreaObjectId, " +
                             "   DB.DocumentTypeId, " +
                             "   DB.SerieId, " +
                             "   DB.Number, " +
                             "   DB.SessionDate, " +
                             "   DB.CreationUserId, " +
                             "   DB.CreationDate, " +
                             "   DB.CloseUserId, " +
                             "   DB.CloseDate, " +
                             "   DB.SortNumber, " +
                             "   DB.SortLevel, " +
                             "   DB.EntityKeyId, " +
                             "   DB.ItemKeyId, " +
                             "   DB.ItemGroupId," +
                             "   DB.ItemDescription, " +
                             "   DB.ItemType, " +
                             "   round(DB.Quantity, 6) as Quantity, " +
                             "   (DB.RetailPrice + 0.000000) as RetailPrice, " +
                             "   DB.TaxId, " +
                             "   DB.TaxValue, " +
                             "   (DB.Discount + 0.000000) as Discount, " +
                             "   DB.DiscountValue, " +
                             "   (round(DB.TotalIncome, 6) + 0.000000) as TotalIncome, " +
                             "   (round(DB.TotalTaxes,6) + 0.000000) as TotalTaxes, " +
                             "   (DB.TotalDiscounts + 0.000000) as TotalDiscounts, " +
                             "   round(DB.Total,6) as Total, " +
                             "   DB.PaymentType, " +
                             "   DB.Deleted, " +
                             "   DB.DeletedDate, " +
                             "   DB.OrderNumber, " +
                             "   DB.Terminal, " +

                             "   DB.NumDocCX, " +
                             "   DB.Bar, " +
                             "   DB.IdShop, " +

                             "   DB.ReasonsCancellation, " +
                             "   DB.Observation, " +
                             "   DB.IsOffer, " +
                             "   ifnull(DB.SortKey,0) as SortKey, " +
                             "   ifnull(DB.HoldingTaxValue,0) as HoldingTaxValue, " +
                             "   ifnull(DB.TotalHoldingTaxes,0) as TotalHoldingTaxes, " +
                             "   ifnull(DB.CurrencyId, 1) as CurrencyId, " +

                             "   DB.CurrencyRate as CurrencyRate, " +
                             "   DB.PaymentDivisionDiscount as PaymentDivisionDiscount, " +
                             "   DB.ServiceTaxValue as ServiceTaxValue, " +
                             "   DB.ServiceTaxUserId as ServiceTaxUserId, " +
                             "   DB.DocumentGuid as DocumentGuid, " +
                             "   DB.Guid as Guid, " +
                             "   DB.ParentGuid as ParentGuid, " +
                             "   DB.NetPrice as NetPrice, " +
                             "   DB.OriginWarehouse as OriginWarehouse, " +
                             "   DB.DestinationWarehouse as DestinationWarehouse, " +
                             "   DB.DiscountPercent1 as DiscountPercent1, " +
                             "   DB.DiscountPercent2 as DiscountPercent2, " +
                             "   DB.DiscountPercent3 as DiscountPercent3, " +
                             "   DB.TotalNetAmount as TotalNetAmount, " +
                             "   DB.TotalTaxAmount as TotalTaxAmount, " +
                             "   DB.TotalAmount as TotalAmount, " +
                             "   DB.TaxPointDate as TaxPointDate, " +
                             "   DB.HeaderDiscountAmount as HeaderDiscountAmount, " +
                             "   DB.StockFlow as StockFlow, " +
                             "   DB.StockBehavior as StockBehavior, " +
                             "   DB.LastCostPrice as LastCostPrice, " +
                             "   DB.AverageCostPrice as AverageCostPrice, " +
                             "   DB.TaxAmount, " +
                             "   DB.SecondTaxAmount, " +
                             "   DB.SecondTaxId, " +
                             "   DB.SecondTaxValue " +
                             "From " + dataTable + " as DB " +
                             "WHERE Number = " + Number + " and DocumentTypeId = " + documentType + " and SerieId = " + serieId + " ORDER by SortNumber, Id;";




                // A null table is the only case that yields a null return without an exception. A
                // table with no rows yields an empty list.
                DataTable dataList = Db.CurrentDatabase.GetDataTable(sql);
                List<DocumentBodyBE> list = new List<DocumentBodyBE>();

                // The Rows check guards the loop; when both checks pass, even a table with zero
                // rows returns a list rather than null.
                if (dataList != null && dataList.Rows != null)
                {
                    for (int i = 0; i < dataList.Rows.Count; i++)
                    {
                        DocumentBodyBE documentBody = new DocumentBodyBE();
                        DataRow row = dataList.Rows[i];
                        // Id is the only column read without a null check. A null Id makes the
                        // conversion throw, and the catch then returns null for the whole
                        // document.
                        documentBody.Id = Convert.ToInt32(row["Id"]);
                        // Each column from here on is copied only when it is not null, so a null
                        // column leaves the property at whatever value DocumentBodyBE gives it
                        // when it is built. Integers are parsed from the column's text, and text
                        // that is not a whole number throws into the catch.
                        if (!row.IsNull("Session")) { documentBody.Session = Convert.ToInt32(row["Session"].ToString()); }
                        if (!row.IsNull("Shift")) { documentBody.Shift = Convert.ToInt32(row["Shift"].ToString()); }
                        if (!row.IsNull("SaleZoneAreaObjectId")) { documentBody.SaleZoneAreaObjectId = Convert.ToInt32(row["SaleZoneAreaObjectId"].ToString()); }
                        if (!row.IsNull("DocumentTypeId")) { documentBody.DocumentTypeId = Convert.ToInt32(row["DocumentTypeId"].ToString()); }
                        if (!row.IsNull("SerieId")) { documentBody.SerieId = Convert.ToInt32(row["SerieId"].ToString()); }
                        if (!row.IsNull("Number")) { documentBody.Number = Convert.ToInt32(row["Number"].ToString()); }
                        // Dates are parsed from their text with Convert.ToDateTime, so the stored
                        // text must be readable under the current culture's date rules.
                        if (!row.IsNull("SessionDate")) { documentBody.SessionDate = Convert.ToDateTime(row["SessionDate"].ToString()); }
                        if (!row.IsNull("CreationUserId")) { documentBody.CreationUserId = Convert.ToInt32(row["CreationUserId"].ToString()); }
                        if (!row.IsNull("CloseUserId")) { documentBody.CloseUserId = Convert.ToInt32(row["CloseUserId"].ToString()); }
                        if (!row.IsNull("SortNumber")) { documentBody.SortNumber = Convert.ToInt32(row["SortNumber"].ToString()); }
                        if (!row.IsNull("SortLevel")) { documentBody.SortLevel = Convert.ToInt32(row["SortLevel"].ToString()); }
                        // EntityKeyId and ItemKeyId are kept as text and are not parsed as
                        // numbers.
                        if (!row.IsNull("EntityKeyId")) { documentBody.EntityKeyId = row["EntityKeyId"].ToString(); }
                        if (!row.IsNull("ItemKeyId")) { documentBody.ItemKeyId = row["ItemKeyId"].ToString(); }
                        if (!row.IsNull("ItemGroupId")) { documentBody.ItemGroupId = Convert.ToInt32(row["ItemGroupId"].ToString()); }
                        if (!row.IsNull("ItemDescription")) { documentBody.ItemDescription = row["ItemDescription"].ToString(); }
                        if (!row.IsNull("ItemType")) { documentBody.ItemType = Convert.ToInt32(row["ItemType"].ToString()); }
                        // The quantity and money totals go through TryGetDecimal, and the value in
                        // the out variable is assigned even if the parse reports failure.
                        if (!row.IsNull("Quantity")) { StringUtils.TryGetDecimal(row["Quantity"].ToString(), out decimal quantity); documentBody.Quantity = quantity; }
                        if (!row.IsNull("RetailPrice")) { StringUtils.TryGetDecimal(row["RetailPrice"].ToString(), out decimal retailPrice); documentBody.RetailPrice = retailPrice; }
                        if (!row.IsNull("TaxId")) { documentBody.TaxId = Convert.ToInt32(row["TaxId"].ToString()); }
                        // TaxValue and the columns after it that use StringToDecimal take whatever
                        // decimal that helper returns for the column's text.
                        if (!row.IsNull("TaxValue")) { documentBody.TaxValue = StringUtils.StringToDecimal(row["TaxValue"].ToString()); }
                        // Discount is stored on the entity as text, even though the query selects
                        // it as a real number.
                        if (!row.IsNull("Discount")) { documentBody.Discount = row["Discount"].ToString(); }
                        if (!row.IsNull("DiscountValue")) { StringUtils.TryGetDecimal(row["DiscountValue"].ToString(), out decimal discountValue); documentBody.DiscountValue = discountValue; }
                        if (!row.IsNull("TotalIncome")) { StringUtils.TryGetDecimal(row["TotalIncome"].ToString(), out decimal totalIncome); documentBody.TotalIncome = totalIncome; }
                        if (!row.IsNull("TotalTaxes")) { StringUtils.TryGetDecimal(row["TotalTaxes"].ToString(), out decimal totalTaxes); documentBody.TotalTaxes = totalTaxes; }
                        if (!row.IsNull("TotalDiscounts")) { StringUtils.TryGetDecimal(row["TotalDiscounts"].ToString(), out decimal totalDiscounts); documentBody.TotalDiscounts = totalDiscounts; }
                        if (!row.IsNull("Total")) { StringUtils.TryGetDecimal(row["Total"].ToString(), out decimal total); documentBody.Total = total; }
                        if (!row.IsNull("PaymentType")) { documentBody.PaymentType = Convert.ToInt32(row["PaymentType"].ToString()); }
                        // Convert.ToBoolean on a string accepts only "True" or "False", ignoring
                        // case. Any other text, such as a digit, throws into the catch.
                        if (!row.IsNull("Deleted")) { documentBody.Deleted = Convert.ToBoolean(row["Deleted"].ToString()); }
                        if (!row.IsNull("OrderNumber")) { documentBody.OrderNumber = Convert.ToInt32(row["OrderNumber"].ToString()); }
                        if (!row.IsNull("CreationDate")) { documentBody.CreationDate = Convert.ToDateTime(row["CreationDate"].ToString()); }
                        // The CloseDate column is stored in the ClosedDate property, which has a
                        // different name.
                        if (!row.IsNull("CloseDate")) { documentBody.ClosedDate = Convert.ToDateTime(row["CloseDate"].ToString()); }
                        if (!row.IsNull("DeletedDate")) { documentBody.DeletedDate = Convert.ToDateTime(row["DeletedDate"].ToString()); }
                        if (!row.IsNull("Terminal")) { documentBody.Terminal = Convert.ToInt32(row["Terminal"].ToString()); }
                        if (!row.IsNull("NumDocCX")) { documentBody.NumDocCX = Convert.ToInt32(row["NumDocCX"].ToString()); }
                        if (!row.IsNull("Bar")) { documentBody.Bar = Convert.ToInt32(row["Bar"].ToString()); }
                        if (!row.IsNull("IdShop")) { documentBody.IdShop = Convert.ToInt32(row["IdShop"].ToString()); }
                        if (!row.IsNull("ReasonsCancellation")) { documentBody.ReasonsCancellation = Convert.ToInt32(row["ReasonsCancellation"].ToString()); }
                        if (!row.IsNull("Observation")) { documentBody.Observation = row["Observation"].ToString(); }
                        if (!row.IsNull("IsOffer"))
                        {
                            // The stored offer flag is read as text. For example, "2" gives
                            // Automatic, "1" gives Manual, and "0" or any other text gives None. A
                            // null flag leaves IsOffer unchanged.
                            switch (row["IsOffer"].ToString())
                            {
                                case "2":
                                    documentBody.IsOffer = OfferMethod.Automatic;
                                    break;

                                case "1":
                                    documentBody.IsOffer = OfferMethod.Manual;
                                    break;

                                default:
                                    documentBody.IsOffer = OfferMethod.None;
                                    break;
                            }
                        }

                        // The ifnull defaults in the query make these null checks always pass for
                        // SortKey and the next two columns.
                        if (!row.IsNull("SortKey")) { documentBody.SortKey = Convert.ToInt32(row["SortKey"].ToString()); }
                        if (!row.IsNull("HoldingTaxValue")) { documentBody.HoldingTaxValue = StringUtils.StringToDecimal(row["HoldingTaxValue"].ToString()); }
                        if (!row.IsNull("TotalHoldingTaxes")) { documentBody.TotalHoldingTaxes = StringUtils.StringToDecimal(row["TotalHoldingTaxes"].ToString()); }
                        // CurrencyId reads 1 for a row whose stored currency is null, because of
                        // the ifnull in the query.
                        if (!row.IsNull("CurrencyId")) { documentBody.CurrencyId = Convert.ToInt32(row["CurrencyId"].ToString()); }
                        if (!row.IsNull("CurrencyRate")) { documentBody.CurrencyRate = StringUtils.StringToDecimal(row["CurrencyRate"].ToString()); }
                        if (!row.IsNull("PaymentDivisionDiscount")) { documentBody.PaymentDivisionDiscount = StringUtils.StringToDecimal(row["PaymentDivisionDiscount"].ToString()); }
                        if (!row.IsNull("ServiceTaxValue")) { documentBody.ServiceTaxValue = StringUtils.StringToDecimal(row["ServiceTaxValue"].ToString()); }
                        if (!row.IsNull("ServiceTaxUserId")) { documentBody.ServiceTaxUserId = Convert.ToInt32(row["ServiceTaxUserId"].ToString()); }
                        // Empty text is skipped as well as null, because the Guid constructor
                        // throws on an empty string. Text that is not a valid Guid still throws
                        // into the catch.
                        if (!row.IsNull("DocumentGuid") && !string.IsNullOrEmpty(row["DocumentGuid"].ToString())) { documentBody.DocumentGuid = new Guid(row["DocumentGuid"].ToString()); }
                        if (!row.IsNull("Guid") && !string.IsNullOrEmpty(row["Guid"].ToString())) { documentBody.Guid = new Guid(row["Guid"].ToString()); }
                        if (!row.IsNull("ParentGuid") && !string.IsNullOrEmpty(row["ParentGuid"].ToString())) { documentBody.ParentGuid = new Guid(row["ParentGuid"].ToString()); }
                        if (!row.IsNull("NetPrice")) { documentBody.NetPrice = StringUtils.StringToDecimal(row["NetPrice"].ToString()); }
                        if (!row.IsNull("OriginWarehouse")) { documentBody.OriginWarehouse = Convert.ToInt32(row["OriginWarehouse"].ToString()); }
                        if (!row.IsNull("DestinationWarehouse")) { documentBody.DestinationWarehouse = Convert.ToInt32(row["DestinationWarehouse"].ToString()); }
                        if (!row.IsNull("DiscountPercent1")) { documentBody.DiscountPercent1 = StringUtils.StringToDecimal(row["DiscountPercent1"].ToString()); }
                        if (!row.IsNull("DiscountPercent2")) { documentBody.DiscountPercent2 = StringUtils.StringToDecimal(row["DiscountPercent2"].ToString()); }
                        if (!row.IsNull("DiscountPercent3")) { documentBody.DiscountPercent3 = StringUtils.StringToDecimal(row["DiscountPercent3"].ToString()); }
                        if (!row.IsNull("TotalNetAmount")) { documentBody.TotalNetAmount = StringUtils.StringToDecimal(row["TotalNetAmount"].ToString()); }
                        if (!row.IsNull("TotalTaxAmount")) { documentBody.TotalTaxAmount = StringUtils.StringToDecimal(row["TotalTaxAmount"].ToString()); }
                        if (!row.IsNull("TotalAmount")) { documentBody.TotalAmount = StringUtils.StringToDecimal(row["TotalAmount"].ToString()); }
                        // TaxPointDate is the only column given an explicit fallback: a null value
                        // becomes 1 January 1900 instead of keeping the entity's default.
                        if (!row.IsNull("TaxPointDate")) { documentBody.TaxPointDate = Convert.ToDateTime(row["TaxPointDate"].ToString()); } else { documentBody.TaxPointDate = new DateTime(1900, 1, 1); }
                        if (!row.IsNull("HeaderDiscountAmount")) { documentBody.HeaderDiscountAmount = StringUtils.StringToDecimal(row["HeaderDiscountAmount"].ToString()); }
                        if (!row.IsNull("StockFlow")) { documentBody.StockFlow = Convert.ToInt32(row["StockFlow"].ToString()); }
                        if (!row.IsNull("StockBehavior")) { documentBody.StockBehavior = Convert.ToInt32(row["StockBehavior"].ToString()); }
                        if (!row.IsNull("LastCostPrice")) { documentBody.LastCostPrice = StringUtils.StringToDecimal(row["LastCostPrice"].ToString()); }
                        if (!row.IsNull("AverageCostPrice")) { documentBody.AverageCostPrice = StringUtils.StringToDecimal(row["AverageCostPrice"].ToString()); }
                        if (!row.IsNull("TaxAmount")) { documentBody.TaxAmount = StringUtils.StringToDecimal(row["TaxAmount"].ToString()); }
                        if (!row.IsNull("SecondTaxAmount")) { documentBody.SecondTaxAmount = StringUtils.StringToDecimal(row["SecondTaxAmount"].ToString()); }
                        if (!row.IsNull("SecondTaxId")) { documentBody.SecondTaxId = Convert.ToInt32(row["SecondTaxId"].ToString()); }
                        if (!row.IsNull("SecondTaxValue")) { documentBody.SecondTaxValue = StringUtils.StringToDecimal(row["SecondTaxValue"].ToString()); }

                        // Rows are added in query order, so the list follows SortNumber and then
                        // Id.
                        list.Add(documentBody);
                    }
                    return list;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged before null is returned, so the caller sees a null
                // result whatever the cause.
                Log.Write(ex);
                return null;
            }
        }


        /// <summary>
        /// Builds the filter text used to select line rows. Each field of criteria that is set adds
        /// one condition, and all conditions are joined with AND. For example, TypeId 3, SeriesId
        /// 1, InitialNumber 10 and FinalNumber 20 give " WHERE DocumentTypeId=3 AND SerieId=1 AND
        /// Number BETWEEN 10 AND 20". The result starts with a space so it can be appended directly
        /// after a FROM clause. When no field is set, it returns null instead of an empty string,
        /// so callers must check before appending it.
        /// </summary>
        internal string GetBodysConditions(DocumentSelectionCriteria criteria)
        {
            // Conditions are added in a fixed order: type, document type, series, number, entity,
            // salesman, date, invoice types.
            var conditions = new List<string>();
            if (criteria.TypeId != null)
                conditions.Add($"DocumentTypeId={criteria.TypeId}");
            // ifnull makes rows with a null DocumentType match only when the requested value is 0.
            if (criteria.DocumentType != null)
                conditions.Add($"ifnull(DocumentType,0) = {criteria.DocumentType.Value}");

            if (criteria.SeriesId != null)
                conditions.Add($"SerieId={criteria.SeriesId}");


            // Each range uses the same pattern: both ends give an inclusive BETWEEN, and a single
            // end gives >= or <=. If the start is greater than the end, BETWEEN matches nothing.
            if (criteria.InitialNumber != null && criteria.FinalNumber != null)
            {
                conditions.Add($"Number BETWEEN {criteria.InitialNumber} AND {criteria.FinalNumber}");
            }
            else if (criteria.InitialNumber != null)
            {
                conditions.Add($"Number >= {criteria.InitialNumber}");
            }
            else if (criteria.FinalNumber != null)
            {
                conditions.Add($"Number <= {criteria.FinalNumber}");
            }

            // Entity keys are compared as quoted text, so the range follows text order, not
            // numeric order. For example, '10' sorts before '9'.
            if (criteria.InitialEntity != null && criteria.FinalEntity != null)
            {
                conditions.Add($"EntityKeyId BETWEEN {QuoteEntityKeyLiteral(criteria.InitialEntity)} AND {QuoteEntityKeyLiteral(criteria.FinalEntity)}");
            }
            else if (criteria.InitialEntity != null)
            {
                conditions.Add($"EntityKeyId >= {QuoteEntityKeyLiteral(criteria.InitialEntity)}");
            }
            else if (criteria.FinalEntity != null)
            {
                conditions.Add($"EntityKeyId <= {QuoteEntityKeyLiteral(criteria.FinalEntity)}");
            }


            // The salesman range filters on CreationUserId, the user who created the line.
            if (criteria.InitialSalesman != null && criteria.FinalSalesman != null)
            {
                conditions.Add($"CreationUserId BETWEEN {criteria.InitialSalesman} AND {criteria.FinalSalesman}");
            }
            else if (criteria.InitialSalesman != null)
            {
                conditions.Add($"CreationUserId >= {criteria.InitialSalesman}");
            }
            else if (criteria.FinalSalesman != null)
            {
                conditions.Add($"CreationUserId <= {criteria.FinalSalesman}");
            }

            // Dates are written as year-month-day text and compared with date() of the column,
            // which drops the time of day. Whole days at both ends are therefore included.
            if (criteria.InitialDate != null && criteria.FinalDate != null)
            {
                DateTime initialDate = criteria.InitialDate.Value;
                DateTime finalDate = criteria.FinalDate.Value;

                // CreationDate is used only when CreationDate is chosen explicitly. Any other
                // chosen value filters on CloseDate.
                if (criteria.DateFilterCriteria != null)
                {
                    if (criteria.DateFilterCriteria == DateFilterCriteria.CreationDate)
                        conditions.Add($"date(CreationDate) BETWEEN '{initialDate.ToString("yyyy-MM-dd")}' AND '{finalDate.ToString("yyyy-MM-dd")}'");
                    else
                        conditions.Add($"date(CloseDate) BETWEEN '{initialDate.ToString("yyyy-MM-dd")}' AND '{finalDate.ToString("yyyy-MM-dd")}'");
                }
                else
                {
                    // With no date criterion chosen, the range applies to CloseDate.
                    conditions.Add($"date(CloseDate) BETWEEN '{initialDate.ToString("yyyy-MM-dd")}' AND '{finalDate.ToString("yyyy-MM-dd")}'");
                }
            }
            else if (criteria.InitialDate != null)
            {
                // An open-ended start date follows the same rule for choosing the column as the
                // full range.
                DateTime initialDate = criteria.InitialDate.Value;
                if (criteria.DateFilterCriteria != null)
                {
                    if (criteria.DateFilterCriteria == DateFilterCriteria.CreationDate)
                        conditions.Add($"date(CreationDate) >= '{initialDate.ToString("yyyy-MM-dd")}'");
                    else
                        conditions.Add($"date(CloseDate) >= '{initialDate.ToString("yyyy-MM-dd")}'");
                }
                else
                {
                    conditions.Add($"date(CloseDate) >= '{initialDate.ToString("yyyy-MM-dd")}'");
                }
            }
            else if (criteria.FinalDate != null)
            {
                // An open-ended end date follows the same rule for choosing the column as the full
                // range.
                DateTime finalDate = criteria.FinalDate.Value;
                if (criteria.DateFilterCriteria != null)
                {
                    if (criteria.DateFilterCriteria == DateFilterCriteria.CreationDate)
                        conditions.Add($"date(CreationDate) <= '{finalDate.ToString("yyyy-MM-dd")}'");
                    else
                        conditions.Add($"date(CloseDate) <= '{finalDate.ToString("yyyy-MM-dd")}'");
                }
                else
                {
                    conditions.Add($"date(CloseDate) <= '{finalDate.ToString("yyyy-MM-dd")}'");
                }

            }

            // An empty InvoiceTypes list adds no condition, which means every invoice type
            // matches, not none.
            if (criteria.InvoiceTypes != null && criteria.InvoiceTypes.Count > 0)
            {
                // Single quotes inside each type are doubled so each value stays one text literal.
                // A null entry stays null, and string.Join writes nothing for it.
                string[] list = criteria.InvoiceTypes.Select(x => x?.Replace("'", "''")).ToArray();

                // ifnull lets rows whose InvoiceType is null match an empty entry in the list.
                conditions.Add($"ifnull(InvoiceType,'') IN ('{string.Join("','", list)}') ");
            }


            // The conditions list is never null here, so only the count decides whether a clause
            // or null is returned.
            if (conditions != null && conditions.Count > 0)
                return " WHERE " + string.Join(" AND ", conditions.ToArray());
            else
                return null;
        }

        /// <summary>
        /// Wraps the value's text in single quotes and doubles any quote inside it. For example,
        /// AB'C becomes 'AB''C'. A null value is quoted as an empty literal.
        /// </summary>
        private static string QuoteEntityKeyLiteral(object value)
        {
            return "'" + (value?.ToString() ?? string.Empty).Replace("'", "''") + "'";
        }
    }
}
