/*
 * Reads document body rows from a named MySQL table or view and turns each row into a
 * DocumentBodyBE. GetAllDocumentBody builds a select statement from the table name. It can add a
 * filter from GetBodysConditions and a SaleZoneAreaObjectId restriction, then runs the query
 * through Db.CurrentDatabase.GetDataTable. Each column that is not null is copied onto the entity,
 * mostly by converting its string form. Each line is then enriched from the shared GlobalVars
 * dictionaries: attributes through SalesDocumentProvider, plus a batch and serial numbers keyed by
 * the line Guid, so those dictionaries must be filled before the call for lines to carry that
 * data.
 */
using System;
using System.Collections.Generic;
using MySqlConnector;
using System.Data;
using System.Data.Common;
using RalnoRa.Utils;
using RalnoRa.Entities;
using DataTable = System.Data.DataTable;

namespace RalnoRa.Data
{
    /// <summary>
    /// Class that implements the data actions for the MySQL database engine.
    /// </summary>
    public partial class MySqlDA : ISqlDA
    {
        /// <summary>
        /// Used to query the database to return a list of documents related to the specified parameters.
        /// </summary>
        /// <param name="dataTable">The search table.</param>
        /// <param name="boardNumber">The sale zone area object number, or 0 for all.</param>
        /// <returns></returns>
        public List<DocumentBodyBE> GetAllDocumentBody(string dataTable, int boardNumber, DocumentSelectionCriteria criteria = null)
        {
            // Holds the rows returned by whichever of the two queries below runs; it is only read
            // after one of them has assigned it.
            DataTable str;

            // Any exception, whether from the query or from converting a single bad value in any
            // row, is caught below. The whole call then returns null, so the caller never receives
            // a partial list.
            try
            {
                // With no criteria the filter is empty. Because a non-empty filter is placed
                // straight after the table name and then followed by " and " below, the text from
                // GetBodysConditions must already start with its own where clause.
                string filter = criteria == null ? "" : GetBodysConditions(criteria);
                // A board number of 0 means no zone restriction. For example, boardNumber 5 with
                // no criteria gives "select * from T where  SaleZoneAreaObjectId = 5 order by
                // Id;", while criteria turn it into the filter text followed by " and
                // SaleZoneAreaObjectId = 5". Both forms order the rows by Id.
                if (boardNumber == 0)
                    str = Db.CurrentDatabase.GetDataTable("select * from " + dataTable + filter + " order by Id;");
                else
                    str = Db.CurrentDatabase.GetDataTable("select * from " + dataTable +
                        (String.IsNullOrEmpty(filter) ? " where " : filter + " and ") +
                        " SaleZoneAreaObjectId = " + boardNumber.ToString() +
                        " order by Id;");

                // The list is created before the null check, so a null result table yields an
                // empty list rather than null, and null stays reserved for a failure.
                List<DocumentBodyBE> results = new List<DocumentBodyBE>();
                if (str != null)
                {
                    for (int i = 0; i < str.Rows.Count; i++)
                    {
                        DocumentBodyBE item = new DocumentBodyBE();
                        DataRow row = str.Rows[i];

                        // Id is the only column read without a null check, so every row must carry
                        // an Id. For every other column a null leaves the entity's default value
                        // in place. Every column named here must exist in the result, because
                        // looking up a missing column name on a DataRow throws and sends the call
                        // to the catch block.
                        item.Id = Convert.ToInt32(row["Id"]);
                        // Integer columns are converted through ToString and Convert.ToInt32. Text
                        // that is not a whole number throws a FormatException, which fails the
                        // whole call rather than skipping the row.
                        if (!row.IsNull("Session"))
                            item.Session = Convert.ToInt32(row["Session"].ToString());
                        if (!row.IsNull("Shift"))
                            item.Shift = Convert.ToInt32(row["Shift"].ToString());
                        if (!row.IsNull("SaleZoneAreaObjectId"))
                            item.SaleZoneAreaObjectId = Convert.ToInt32(row["SaleZoneAreaObjectId"].ToString());
                        if (!row.IsNull("SerieId"))
                            item.SerieId = Convert.ToInt32(row["SerieId"].ToString());
                        if (!row.IsNull("Number"))
                            item.Number = Convert.ToInt32(row["Number"].ToString());
                        // Dates make a round trip through ToString and Convert.ToDateTime, so both
                        // steps depend on the current culture's date format matching.
                        if (!row.IsNull("SessionDate"))
                            item.SessionDate = Convert.ToDateTime(row["SessionDate"].ToString());
                        if (!row.IsNull("CreationUserId"))
                            item.CreationUserId = Convert.ToInt32(row["CreationUserId"].ToString());
                        if (!row.IsNull("CloseUserId"))
                            item.CloseUserId = Convert.ToInt32(row["CloseUserId"].ToString());
                        if (!row.IsNull("SortNumber"))
                            item.SortNumber = Convert.ToInt32(row["SortNumber"].ToString());
                        if (!row.IsNull("SortLevel"))
                            item.SortLevel = Convert.ToInt32(row["SortLevel"].ToString());
                        if (!row.IsNull("EntityKeyId"))
                            item.EntityKeyId = row["EntityKeyId"].ToString();
                        if (!row.IsNull("ItemKeyId"))
                            item.ItemKeyId = row["ItemKeyId"].ToString();
                        if (!row.IsNull("ItemGroupId"))
                            item.ItemGroupId = Convert.ToInt32(row["ItemGroupId"].ToString());
                        if (!row.IsNull("ItemDescription"))
                            item.ItemDescription = row["ItemDescription"].ToString();
                        if (!row.IsNull("ItemType"))
                            item.ItemType = Convert.ToInt32(row["ItemType"].ToString());
                        // Decimal columns are parsed by StringUtils.StringToDecimal from their
                        // string form; how separators are handled is decided there.
                        if (!row.IsNull("Quantity"))
                            item.Quantity = StringUtils.StringToDecimal(row["Quantity"].ToString());
                        if (!row.IsNull("RetailPrice"))
                            item.RetailPrice = StringUtils.StringToDecimal(row["RetailPrice"].ToString());
                        if (!row.IsNull("TaxId"))
                            item.TaxId = Convert.ToInt32(row["TaxId"].ToString());
                        if (!row.IsNull("TaxValue"))
                            item.TaxValue = StringUtils.StringToDecimal(row["TaxValue"].ToString());
                        if (!row.IsNull("Discount"))
                            item.Discount = row["Discount"].ToString();
                        if (!row.IsNull("DiscountValue"))
                            item.DiscountValue = StringUtils.StringToDecimal(row["DiscountValue"].ToString());
                        if (!row.IsNull("TotalIncome"))
                            item.TotalIncome = StringUtils.StringToDecimal(row["TotalIncome"].ToString());
                        if (!row.IsNull("TotalTaxes"))
                            item.TotalTaxes = StringUtils.StringToDecimal(row["TotalTaxes"].ToString());
                        if (!row.IsNull("TotalDiscounts"))
                            item.TotalDiscounts = StringUtils.StringToDecimal(row["TotalDiscounts"].ToString());
                        if (!row.IsNull("Total"))
                            item.Total = StringUtils.StringToDecimal(row["Total"].ToString());
                        if (!row.IsNull("PaymentType"))
                            item.PaymentType = Convert.ToInt32(row["PaymentType"].ToString());
                        // Deleted is the one flag passed to DbUtil.GetBoolean as the raw column
                        // value instead of its string form.
                        if (!row.IsNull("Deleted"))
                            item.Deleted = DbUtil.GetBoolean(row["Deleted"]);
                        if (!row.IsNull("OrderNumber"))
                            item.OrderNumber = Convert.ToInt32(row["OrderNumber"].ToString());
                        if (!row.IsNull("CreationDate"))
                            item.CreationDate = Convert.ToDateTime(row["CreationDate"].ToString());
                        // The column is named CloseDate but fills the ClosedDate property.
                        if (!row.IsNull("CloseDate"))
                            item.ClosedDate = Convert.ToDateTime(row["CloseDate"].ToString());
                        if (!row.IsNull("DeletedDate"))
                            item.DeletedDate = Convert.ToDateTime(row["DeletedDate"].ToString());
                        if (!row.IsNull("Terminal"))
                            item.Terminal = Convert.ToInt32(row["Terminal"].ToString());
                        if (!row.IsNull("NumDocCX"))
                            item.NumDocCX = Convert.ToInt32(row["NumDocCX"].ToString());
                        if (!row.IsNull("Bar"))
                            item.Bar = Convert.ToInt32(row["Bar"].ToString());
                        if (!row.IsNull("DocumentTypeId"))
                            item.DocumentTypeId = Convert.ToInt32(row["DocumentTypeId"].ToString());
                        if (!row.IsNull("IdShop"))
                            item.IdShop = Convert.ToInt32(row["IdShop"].ToString());
                        if (!row.IsNull("ReasonsCancellation"))
                            item.ReasonsCancellation = Convert.ToInt32(row["ReasonsCancellation"].ToString());
                        if (!row.IsNull("Observation"))
                            item.Observation = row["Observation"].ToString();
                        // When IsOffer is null, the entity keeps its default offer value;
                        // otherwise the text picks the enum below.
                        if (!row.IsNull("IsOffer"))
                        {
                            string val = row["IsOffer"].ToString();
                            // The stored text maps "1" to Manual and "2" to Automatic; any other
                            // text, such as "0" or "3", falls to the default case and gives None.
                            switch (val)
                            {
                                default:
                                    item.IsOffer = OfferMethod.None;
                                    break;
                                case "1":
                                    item.IsOffer = OfferMethod.Manual;
                                    break;
                                case "2":
                                    item.IsOffer = OfferMethod.Automatic;
                                    break;
                            }
                        }
                        if (!row.IsNull("SortKey"))
                            item.SortKey = Convert.ToInt32(row["SortKey"].ToString());
                        if (!row.IsNull("HoldingTaxValue"))
                            item.HoldingTaxValue = StringUtils.StringToDecimal(row["HoldingTaxValue"].ToString());
                        if (!row.IsNull("TotalHoldingTaxes"))
                            item.TotalHoldingTaxes = StringUtils.StringToDecimal(row["TotalHoldingTaxes"].ToString());
                        if (!row.IsNull("CurrencyId"))
                            item.CurrencyId = Convert.ToInt32(row["CurrencyId"].ToString());
                        if (!row.IsNull("CurrencyRate"))
                            item.CurrencyRate = StringUtils.StringToDecimal(row["CurrencyRate"].ToString());
                        if (!row.IsNull("PaymentDivisionDiscount"))
                            item.PaymentDivisionDiscount = StringUtils.StringToDecimal(row["PaymentDivisionDiscount"].ToString());
                        if (!row.IsNull("ServiceTaxValue"))
                            item.ServiceTaxValue = StringUtils.StringToDecimal(row["ServiceTaxValue"].ToString());
                        if (!row.IsNull("ServiceTaxUserId"))
                            item.ServiceTaxUserId = Convert.ToInt32(row["ServiceTaxUserId"].ToString());
                        // Guid columns need both a non-null value and non-empty text before
                        // parsing, so an empty string leaves the property at its default. Text
                        // that is not a valid Guid makes the constructor throw, which ends in the
                        // catch block.
                        if (!row.IsNull("DocumentGuid") && !String.IsNullOrEmpty(row["DocumentGuid"].ToString()))
                            item.DocumentGuid = new Guid(row["DocumentGuid"].ToString());
                        if (!row.IsNull("Guid") && !String.IsNullOrEmpty(row["Guid"].ToString()))
                            item.Guid = new Guid(row["Guid"].ToString());
                        if (!row.IsNull("ParentGuid") && !String.IsNullOrEmpty(row["ParentGuid"].ToString()))
                            item.ParentGuid = new Guid(row["ParentGuid"].ToString());
                        if (!row.IsNull("NetPrice"))
                            item.NetPrice = StringUtils.StringToDecimal(row["NetPrice"].ToString());
                        if (!row.IsNull("OriginWarehouse"))
                            item.OriginWarehouse = Convert.ToInt32(row["OriginWarehouse"].ToString());
                        if (!row.IsNull("DestinationWarehouse"))
                            item.DestinationWarehouse = Convert.ToInt32(row["DestinationWarehouse"].ToString());
                        if (!row.IsNull("DiscountPercent1"))
                            item.DiscountPercent1 = StringUtils.StringToDecimal(row["DiscountPercent1"].ToString());
                        if (!row.IsNull("DiscountPercent2"))
                            item.DiscountPercent2 = StringUtils.StringToDecimal(row["DiscountPercent2"].ToString());
                        if (!row.IsNull("DiscountPercent3"))
                            item.DiscountPercent3 = StringUtils.StringToDecimal(row["DiscountPercent3"].ToString());
                        if (!row.IsNull("TotalNetAmount"))
                            item.TotalNetAmount = StringUtils.StringToDecimal(row["TotalNetAmount"].ToString());
                        if (!row.IsNull("TotalTaxAmount"))
                            item.TotalTaxAmount = StringUtils.StringToDecimal(row["TotalTaxAmount"].ToString());
                        if (!row.IsNull("TotalAmount"))
                            item.TotalAmount = StringUtils.StringToDecimal(row["TotalAmount"].ToString());
                        if (!row.IsNull("TaxPointDate"))
                            item.TaxPointDate = Convert.ToDateTime(row["TaxPointDate"].ToString());
                        if (!row.IsNull("Commission"))
                            item.Commission = StringUtils.StringToDecimal(row["Commission"].ToString());
                        if (!row.IsNull("StockFlow"))
                            item.StockFlow = Convert.ToInt32(row["StockFlow"].ToString());
                        if (!row.IsNull("StockBehavior"))
                            item.StockBehavior = Convert.ToInt32(row["StockBehavior"].ToString());
                        if (!row.IsNull("LastCostPrice"))
                            item.LastCostPrice = StringUtils.StringToDecimal(row["LastCostPrice"].ToString());
                        if (!row.IsNull("AverageCostPrice"))
                            item.AverageCostPrice = StringUtils.StringToDecimal(row["AverageCostPrice"].ToString());
                        if (!row.IsNull("TaxAmount"))
                            item.TaxAmount = StringUtils.StringToDecimal(row["TaxAmount"].ToString());
                        if (!row.IsNull("SecondTaxAmount"))
                            item.SecondTaxAmount = StringUtils.StringToDecimal(row["SecondTaxAmount"].ToString());
                        if (!row.IsNull("SecondTaxId"))
                            item.SecondTaxId = Convert.ToInt32(row["SecondTaxId"].ToString());
                        if (!row.IsNull("SecondTaxValue"))
                            item.SecondTaxValue = StringUtils.StringToDecimal(row["SecondTaxValue"].ToString());
                        if (!row.IsNull("Measure1"))
                            item.Measure1 = StringUtils.StringToDecimal(row["Measure1"].ToString());
                        if (!row.IsNull("Measure2"))
                            item.Measure2 = StringUtils.StringToDecimal(row["Measure2"].ToString());
                        if (!row.IsNull("Measure3"))
                            item.Measure3 = StringUtils.StringToDecimal(row["Measure3"].ToString());

                        // The enrichment steps below look up the shared GlobalVars dictionaries,
                        // so their contents at call time decide what extra data each line carries.
                        ItemBE auxItem = null;
                        if (GlobalVars.GlobalDictionaryItems.TryGetValue(item.ItemKeyId, out auxItem))
                        {
                            // Only items found in the item dictionary whose AttributeInfo reports
                            // attributes trigger a per-line attribute query keyed by the line
                            // Guid.
                            if (auxItem.AttributeInfo.HasAttributes)
                            {
                                // This first query only decides whether the line gets attribute
                                // info; the list actually stored comes from a second call to
                                // GetDetailAttributes a few lines below.
                                List<ItemAttributeElement> res = new SalesDocumentProvider().GetDetailAttributes(item.Guid);
                                if (res != null && res.Count > 0)
                                {
                                    // When the query returns null or an empty list, AttributesInfo
                                    // is left unset instead of holding an empty container.
                                    item.AttributesInfo = new ItemDocAttributeInfo();
                                    item.AttributesInfo.Attributes = new SalesDocumentProvider().GetDetailAttributes(item.Guid);
                                }
                            }
                        }

                        ItemBatch auxBatch = null;
                        // A batch is attached only when the batch dictionary has an entry for this
                        // line's Guid.
                        if (GlobalVars.GlobalDictionaryItemBatchs.TryGetValue(item.Guid, out auxBatch))
                        {
                            item.ItemBatch = auxBatch;
                        }

                        List<ItemSerialNumber> auxSerialNumbers = null;
                        // Serial numbers are attached in the same way, by the line Guid, and
                        // AttributesInfo, ItemBatch and ListItemSerialNumber stay unset for lines
                        // without entries.
                        if (GlobalVars.GlobalDictionaryItemSerialNumbers.TryGetValue(item.Guid, out auxSerialNumbers))
                        {
                            item.ListItemSerialNumber = auxSerialNumbers;
                        }
                            
                        // Lines are added in query order, which is ascending Id.
                        results.Add(item);
                    }

                    // Returns the filled list.
                    return results;
                }

                // Reached only when the query returned a null table, giving an empty list.
                return results;
            }
            catch (Exception ex)
            {
                // The exception is written to the log before null is returned, so the log is the
                // only record of why the call failed.
                RalnoRa.Utils.Log.Write(ex);
                return null;
            }
        }

        /// <summary>
        /// Used to return all rows from the head or body views.
        /// </summary>
        /// <param name="dataTable">The search view.</param>
        /// <param name="table">If 1, return only headers. If 2, return only lines. If 0, return headers and their lines.</param>
        /// <returns>List of all documents.</returns>
        public List<DocumentBodyBE> GetAllTableDocuments(string dataTable, int table)
        {
            // Passes false as the third argument to the overload, and whatever that overload
            // returns is returned unchanged.
            return this.GetAllTableDocuments(dataTable, table, false);
        }
    }
}
