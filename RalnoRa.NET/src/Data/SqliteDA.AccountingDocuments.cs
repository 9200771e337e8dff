/*
 * Reads and writes accounting data in SQLite for the data-access class. GetMenuComposition loads
 * document body rows for one menu level into DocumentBodyBE objects. GetAllAccountingDocuments
 * builds a single report query over regular, manual and canceled document tables, with amounts
 * signed by each document type's cash flow. The CheckingAccountCards methods insert, update,
 * delete and select card movements through parameterized commands. The two document reads log a
 * failure and return null, while the card methods log it and pass the exception on to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;
using RalnoRa.Entities;
using RalnoRa.Utils;
using System.Linq;
using System.Globalization;

namespace RalnoRa.Data
{
    public partial class SqliteDA : ISqlDA
    {
        #region Methods

        /// <summary>
        /// Loads the body lines of a menu from the table the caller names, keeping rows whose
        /// SortLevel equals menuId and whose ItemType is not 4. Each row becomes one DocumentBodyBE
        /// in table order. Columns that hold NULL leave the property at its default. Any exception,
        /// including a column missing from the table or a value that fails to convert, is logged
        /// and makes the method return null. An empty result still returns an empty list, so
        /// callers can tell "no lines" apart from "read failed".
        /// </summary>
        public List<DocumentBodyBE> GetMenuComposition(string dataTable, int menuId)
        {
            try
            {
                // The table name and menuId are placed straight into the SQL text, so dataTable
                // must be a bare table name. For example, a table named X and menuId 7 give
                // "SELECT * FROM X WHERE SortLevel = 7 and ItemType <> 4;". This read goes through
                // Db.CurrentDatabase rather than this class's own GetDataTable.
                DataTable dataTable2 = Db.CurrentDatabase.GetDataTable(string.Concat(new string[]
                {
                    "SELECT ",
                    "*",
                    " FROM ",
                    dataTable,
                    " WHERE SortLevel = ",
                    menuId.ToString(),
                    " and ItemType <> 4;"
                }));
                // The list is created before the null check, so a null table from the query still
                // produces an empty list rather than null.
                List<DocumentBodyBE> list = new List<DocumentBodyBE>();
                if (dataTable2 != null)
                {
                    // Rows are mapped one at a time, and each gets a fresh object so that no
                    // values carry over between lines.
                    for (int i = 0; i < dataTable2.Rows.Count; i++)
                    {
                        DocumentBodyBE documentBodyBE = new DocumentBodyBE();
                        DataRow dataRow = dataTable2.Rows[i];
                        // Id is the only column read without a NULL check. Convert.ToInt32 on
                        // DBNull throws, so a NULL Id makes the whole call return null.
                        documentBodyBE.Id = Convert.ToInt32(dataRow["Id"]);
                        // Every following field reads the cell through its text form and then
                        // converts it. Integer fields use Convert.ToInt32 on the string, so text
                        // such as "3.5" throws and ends the whole read.
                        if (!dataRow.IsNull("Session"))
                        {
                            documentBodyBE.Session = Convert.ToInt32(dataRow["Session"].ToString());
                        }
                        if (!dataRow.IsNull("Shift"))
                        {
                            documentBodyBE.Shift = Convert.ToInt32(dataRow["Shift"].ToString());
                        }
                        if (!dataRow.IsNull("SaleZoneAreaObjectId"))
                        {
                            documentBodyBE.SaleZoneAreaObjectId = Convert.ToInt32(dataRow["SaleZoneAreaObjectId"].ToString());
                        }
                        if (!dataRow.IsNull("DocumentTypeId"))
                        {
                            documentBodyBE.DocumentTypeId = Convert.ToInt32(dataRow["DocumentTypeId"].ToString());
                        }
                        if (!dataRow.IsNull("SerieId"))
                        {
                            documentBodyBE.SerieId = Convert.ToInt32(dataRow["SerieId"].ToString());
                        }
                        if (!dataRow.IsNull("Number"))
                        {
                            documentBodyBE.Number = Convert.ToInt32(dataRow["Number"].ToString());
                        }
                        // Date columns are parsed from their text form with Convert.ToDateTime,
                        // which uses the current culture. The stored text must therefore be
                        // readable in that culture.
                        if (!dataRow.IsNull("SessionDate"))
                        {
                            documentBodyBE.SessionDate = Convert.ToDateTime(dataRow["SessionDate"].ToString());
                        }
                        if (!dataRow.IsNull("CreationUserId"))
                        {
                            documentBodyBE.CreationUserId = Convert.ToInt32(dataRow["CreationUserId"].ToString());
                        }
                        if (!dataRow.IsNull("CloseUserId"))
                        {
                            documentBodyBE.CloseUserId = Convert.ToInt32(dataRow["CloseUserId"].ToString());
                        }
                        if (!dataRow.IsNull("SortNumber"))
                        {
                            documentBodyBE.SortNumber = Convert.ToInt32(dataRow["SortNumber"].ToString());
                        }
                        if (!dataRow.IsNull("SortLevel"))
                        {
                            documentBodyBE.SortLevel = Convert.ToInt32(dataRow["SortLevel"].ToString());
                        }
                        if (!dataRow.IsNull("EntityKeyId"))
                        {
                            // Key columns are kept as text, not numbers, so keys with leading
                            // zeros or letters keep their exact form.
                            documentBodyBE.EntityKeyId = dataRow["EntityKeyId"].ToString();
                        }
                        if (!dataRow.IsNull("ItemKeyId"))
                        {
                            documentBodyBE.ItemKeyId = dataRow["ItemKeyId"].ToString();
                        }
                        if (!dataRow.IsNull("ItemGroupId"))
                        {
                            documentBodyBE.ItemGroupId = Convert.ToInt32(dataRow["ItemGroupId"].ToString());
                        }
                        if (!dataRow.IsNull("ItemDescription"))
                        {
                            documentBodyBE.ItemDescription = dataRow["ItemDescription"].ToString();
                        }
                        if (!dataRow.IsNull("ItemType"))
                        {
                            documentBodyBE.ItemType = Convert.ToInt32(dataRow["ItemType"].ToString());
                        }
                        if (!dataRow.IsNull("Quantity"))
                        {
                            // Decimal columns go through StringUtils.StringToDecimal instead of
                            // Convert, keeping one parsing rule for all amounts read from text.
                            documentBodyBE.Quantity = StringUtils.StringToDecimal(dataRow["Quantity"].ToString());
                        }
                        if (!dataRow.IsNull("RetailPrice"))
                        {
                            documentBodyBE.RetailPrice = StringUtils.StringToDecimal(dataRow["RetailPrice"].ToString());
                        }
                        if (!dataRow.IsNull("TaxId"))
                        {
                            documentBodyBE.TaxId = Convert.ToInt32(dataRow["TaxId"].ToString());
                        }
                        if (!dataRow.IsNull("TaxValue"))
                        {
                            documentBodyBE.TaxValue = StringUtils.StringToDecimal(dataRow["TaxValue"].ToString());
                        }
                        if (!dataRow.IsNull("Discount"))
                        {
                            // Discount is copied as text. Its numeric counterpart is
                            // DiscountValue, which is parsed just below.
                            documentBodyBE.Discount = dataRow["Discount"].ToString();
                        }
                        if (!dataRow.IsNull("DiscountValue"))
                        {
                            documentBodyBE.DiscountValue = StringUtils.StringToDecimal(dataRow["DiscountValue"].ToString());
                        }
                        if (!dataRow.IsNull("TotalIncome"))
                        {
                            documentBodyBE.TotalIncome = StringUtils.StringToDecimal(dataRow["TotalIncome"].ToString());
                        }
                        if (!dataRow.IsNull("TotalTaxes"))
                        {
                            documentBodyBE.TotalTaxes = StringUtils.StringToDecimal(dataRow["TotalTaxes"].ToString());
                        }
                        if (!dataRow.IsNull("TotalDiscounts"))
                        {
                            documentBodyBE.TotalDiscounts = StringUtils.StringToDecimal(dataRow["TotalDiscounts"].ToString());
                        }
                        if (!dataRow.IsNull("Total"))
                        {
                            documentBodyBE.Total = StringUtils.StringToDecimal(dataRow["Total"].ToString());
                        }
                        if (!dataRow.IsNull("PaymentType"))
                        {
                            documentBodyBE.PaymentType = Convert.ToInt32(dataRow["PaymentType"].ToString());
                        }
                        if (!dataRow.IsNull("Deleted"))
                        {
                            // Convert.ToBoolean on a string only accepts the words True or False,
                            // ignoring case. The stored text of Deleted must match one of those,
                            // or the read fails and returns null.
                            documentBodyBE.Deleted = Convert.ToBoolean(dataRow["Deleted"].ToString());
                        }
                        if (!dataRow.IsNull("OrderNumber"))
                        {
                            documentBodyBE.OrderNumber = Convert.ToInt32(dataRow["OrderNumber"].ToString());
                        }
                        if (!dataRow.IsNull("CreationDate"))
                        {
                            // CreationDate and CloseDate are parsed the same way as SessionDate,
                            // from text in the current culture.
                            documentBodyBE.CreationDate = Convert.ToDateTime(dataRow["CreationDate"].ToString());
                        }
                        if (!dataRow.IsNull("CloseDate"))
                        {
                            // The CloseDate column fills the property named ClosedDate. The column
                            // and property names differ, so a rename on either side must keep this
                            // pairing.
                            documentBodyBE.ClosedDate = Convert.ToDateTime(dataRow["CloseDate"].ToString());
                        }
                        if (!dataRow.IsNull("DeletedDate"))
                        {
                            documentBodyBE.DeletedDate = Convert.ToDateTime(dataRow["DeletedDate"].ToString());
                        }
                        if (!dataRow.IsNull("Terminal"))
                        {
                            documentBodyBE.Terminal = Convert.ToInt32(dataRow["Terminal"].ToString());
                        }
                        if (!dataRow.IsNull("NumDocCX"))
                        {
                            documentBodyBE.NumDocCX = Convert.ToInt32(dataRow["NumDocCX"].ToString());
                        }
                        if (!dataRow.IsNull("Bar"))
                        {
                            documentBodyBE.Bar = Convert.ToInt32(dataRow["Bar"].ToString());
                        }
                        if (!dataRow.IsNull("IdShop"))
                        {
                            documentBodyBE.IdShop = Convert.ToInt32(dataRow["IdShop"].ToString());
                        }
                        if (!dataRow.IsNull("ReasonsCancellation"))
                        {
                            documentBodyBE.ReasonsCancellation = Convert.ToInt32(dataRow["ReasonsCancellation"].ToString());
                        }
                        if (!dataRow.IsNull("Observation"))
                        {
                            documentBodyBE.Observation = dataRow["Observation"].ToString();
                        }
                        // IsOffer maps stored text to the OfferMethod enum. If the column is NULL,
                        // the property keeps its default, and the else branch below is not
                        // reached.
                        if (!dataRow.IsNull("IsOffer"))
                        {
                            string isOffer = dataRow["IsOffer"].ToString();

                            // The text is compared exactly: "2" gives Automatic and "1" gives
                            // Manual. Other text, such as "0" or "2.0", falls through to None.
                            if (isOffer == "2")
                            {
                                documentBodyBE.IsOffer = OfferMethod.Automatic;
                            }
                            else if (isOffer == "1")
                            {
                                documentBodyBE.IsOffer = OfferMethod.Manual;
                            }
                            else
                            {
                                documentBodyBE.IsOffer = OfferMethod.None;
                            }
                        }
                        if (!dataRow.IsNull("SortKey"))
                        {
                            documentBodyBE.SortKey = Convert.ToInt32(dataRow["SortKey"].ToString());
                        }
                        if (!dataRow.IsNull("HoldingTaxValue"))
                        {
                            documentBodyBE.HoldingTaxValue = StringUtils.StringToDecimal(dataRow["HoldingTaxValue"].ToString());
                        }
                        if (!dataRow.IsNull("TotalHoldingTaxes"))
                        {
                            documentBodyBE.TotalHoldingTaxes = StringUtils.StringToDecimal(dataRow["TotalHoldingTaxes"].ToString());
                        }
                        if (!dataRow.IsNull("CurrencyId"))
                        {
                            documentBodyBE.CurrencyId = Convert.ToInt32(dataRow["CurrencyId"].ToString());
                        }
                        if (!dataRow.IsNull("CurrencyRate"))
                        {
                            documentBodyBE.CurrencyRate = StringUtils.StringToDecimal(dataRow["CurrencyRate"].ToString());
                        }
                        if (!dataRow.IsNull("PaymentDivisionDiscount"))
                        {
                            documentBodyBE.PaymentDivisionDiscount = StringUtils.StringToDecimal(dataRow["PaymentDivisionDiscount"].ToString());
                        }
                        if (!dataRow.IsNull("ServiceTaxValue"))
                        {
                            documentBodyBE.ServiceTaxValue = StringUtils.StringToDecimal(dataRow["ServiceTaxValue"].ToString());
                        }
                        if (!dataRow.IsNull("ServiceTaxUserId"))
                        {
                            documentBodyBE.ServiceTaxUserId = Convert.ToInt32(dataRow["ServiceTaxUserId"].ToString());
                        }
                        // Guid columns are skipped when NULL and also when they hold an empty
                        // string. An empty string would otherwise reach the Guid constructor and
                        // throw.
                        if (!dataRow.IsNull("DocumentGuid") && !String.IsNullOrEmpty(dataRow["DocumentGuid"].ToString()))
                        {
                            // Non-empty text that is not a valid Guid format still throws here, so
                            // the entire call returns null.
                            documentBodyBE.DocumentGuid = new Guid(dataRow["DocumentGuid"].ToString());
                        }
                        if (!dataRow.IsNull("Guid") && !String.IsNullOrEmpty(dataRow["Guid"].ToString()))
                        {
                            documentBodyBE.Guid = new Guid(dataRow["Guid"].ToString());
                        }
                        // ParentGuid follows the same rule as DocumentGuid and Guid: it is set
                        // only when the column holds non-empty Guid text.
                        if (!dataRow.IsNull("ParentGuid") && !String.IsNullOrEmpty(dataRow["ParentGuid"].ToString()))
                        {
                            documentBodyBE.ParentGuid = new Guid(dataRow["ParentGuid"].ToString());
                        }
                        if (!dataRow.IsNull("NetPrice"))
                        {
                            documentBodyBE.NetPrice = StringUtils.StringToDecimal(dataRow["NetPrice"].ToString());
                        }
                        if (!dataRow.IsNull("OriginWarehouse"))
                        {
                            documentBodyBE.OriginWarehouse = Convert.ToInt32(dataRow["OriginWarehouse"].ToString());
                        }
                        if (!dataRow.IsNull("DestinationWarehouse"))
                        {
                            documentBodyBE.DestinationWarehouse = Convert.ToInt32(dataRow["DestinationWarehouse"].ToString());
                        }
                        if (!dataRow.IsNull("DiscountPercent1"))
                        {
                            documentBodyBE.DiscountPercent1 = StringUtils.StringToDecimal(dataRow["DiscountPercent1"].ToString());
                        }
                        if (!dataRow.IsNull("DiscountPercent2"))
                        {
                            documentBodyBE.DiscountPercent2 = StringUtils.StringToDecimal(dataRow["DiscountPercent2"].ToString());
                        }
                        if (!dataRow.IsNull("DiscountPercent3"))
                        {
                            documentBodyBE.DiscountPercent3 = StringUtils.StringToDecimal(dataRow["DiscountPercent3"].ToString());
                        }
                        if (!dataRow.IsNull("TotalNetAmount"))
                        {
                            documentBodyBE.TotalNetAmount = StringUtils.StringToDecimal(dataRow["TotalNetAmount"].ToString());
                        }
                        if (!dataRow.IsNull("TotalTaxAmount"))
                        {
                            documentBodyBE.TotalTaxAmount = StringUtils.StringToDecimal(dataRow["TotalTaxAmount"].ToString());
                        }
                        if (!dataRow.IsNull("TotalAmount"))
                        {
                            documentBodyBE.TotalAmount = StringUtils.StringToDecimal(dataRow["TotalAmount"].ToString());
                        }
                        // TaxPointDate is the only field given an explicit fallback. A NULL column
                        // yields 1 January 1900 instead of the type's default value.
                        if (!dataRow.IsNull("TaxPointDate"))
                        {
                            documentBodyBE.TaxPointDate = Convert.ToDateTime(dataRow["TaxPointDate"].ToString());
                        }
                        else
                        {
                            documentBodyBE.TaxPointDate = new DateTime(1900, 1, 1);
                        }
                        if (!dataRow.IsNull("HeaderDiscountAmount"))
                        {
                            documentBodyBE.HeaderDiscountAmount = StringUtils.StringToDecimal(dataRow["HeaderDiscountAmount"].ToString());
                        }
                        if (!dataRow.IsNull("StockFlow"))
                        {
                            documentBodyBE.StockFlow = Convert.ToInt32(dataRow["StockFlow"].ToString());
                        }
                        if (!dataRow.IsNull("StockBehavior"))
                        {
                            documentBodyBE.StockBehavior = Convert.ToInt32(dataRow["StockBehavior"].ToString());
                        }
                        if (!dataRow.IsNull("LastCostPrice"))
                        {
                            documentBodyBE.LastCostPrice = StringUtils.StringToDecimal(dataRow["LastCostPrice"].ToString());
                        }
                        if (!dataRow.IsNull("AverageCostPrice"))
                        {
                            documentBodyBE.AverageCostPrice = StringUtils.StringToDecimal(dataRow["AverageCostPrice"].ToString());
                        }
                        if (!dataRow.IsNull("SecondTaxId"))
                        {
                            documentBodyBE.SecondTaxId = Convert.ToInt32(dataRow["SecondTaxId"].ToString());
                        }
                        if (!dataRow.IsNull("SecondTaxValue"))
                        {
                            documentBodyBE.SecondTaxValue = StringUtils.StringToDecimal(dataRow["SecondTaxValue"].ToString());
                        }
                         // The three Measure columns are optional decimals. When NULL, they are
                         // left at the default like the other amounts.
                         if (!dataRow.IsNull("Measure1"))
                        {
                            documentBodyBE.Measure1 = StringUtils.StringToDecimal(dataRow["Measure1"].ToString());
                        }
                        if (!dataRow.IsNull("Measure2"))
                        {
                            documentBodyBE.Measure2 = StringUtils.StringToDecimal(dataRow["Measure2"].ToString());
                        }
                        if (!dataRow.IsNull("Measure3"))
                        {
                            documentBodyBE.Measure3 = StringUtils.StringToDecimal(dataRow["Measure3"].ToString());
                        }
                        // The object is added only after every column has been read, so a
                        // conversion failure part way through a row never adds a half-filled line.
                        list.Add(documentBodyBE);
                    }
                    return list;
                }
                // This return is reached when the query gave a null table, and the list returned
                // is the empty one created above.
                return list;
            }
            catch (Exception arg)
            {
                // The exception is only written to the log. The caller learns of the failure only
                // through the null result.
                Log.Write(arg);
                return null;
            }
        }

        /// <summary>
        /// Returns one row per document body line closed between StartDate and EndDate inclusive,
        /// drawn from the regular, manual and canceled body tables. Header totals and lookup
        /// descriptions are joined onto each line. Amounts and quantities are signed by the
        /// document type's CashierFlow. Only document types with DocumentType 0 and a nonzero
        /// CashierFlow are kept, optionally narrowed to one series certification number taken from
        /// the terminal configuration. The string is built outside the try block, so a failure
        /// while reading the configuration reaches the caller instead of being logged.
        /// </summary>
        public DataTable GetAllAccountingDocuments(DateTime StartDate, DateTime EndDate)
        {
            // In the outer SELECT, CashierFlow 1 keeps a value as stored and 2 negates it. For
            // example, a line with TotalAmount 12.5 on a type with CashierFlow 2 yields TotalBody
            // -12.5. Any other nonzero flow, such as 3, yields 0. Doctype and DocType refer to the
            // same alias because SQLite identifiers ignore case. Because the WHERE clause tests
            // DocType columns, lines whose DocumentTypeId has no match in XConfigDocumentsTypes
            // are dropped despite the LEFT JOIN.
            string selectDocuments = "SELECT Documents.DocumentTypeId AS DocumentTypeId,\n" +
                                     "       Documents.SerieId AS SerieId,\n" +
                                     "       Documents.Number AS Number,\n" +
                                     "       Documents.CloseDate AS CloseDate,\n" +
                                     "       DATE(Documents.CloseDate) AS OrderDate,\n" +
                                     "       Documents.TaxId AS TaxId,\n" +
                                     "       Documents.TaxValue AS TaxValue,\n" +
                                     "       CASE \n" +
                                         "             WHEN Doctype.CashierFlow = 1 THEN ( Documents.TotalIncomeBody ) \n" +
                                         "             WHEN Doctype.CashierFlow = 2 THEN ( -1 * Documents.TotalIncomeBody ) \n" +
                                         "             ELSE 0.000000 \n" +
                                     "        END AS TotalIncomeBody,\n" +
                                     "       CASE \n" +
                                         "             WHEN Doctype.CashierFlow = 1 THEN ( Documents.TotalIncomeHeader ) \n" +
                                         "             WHEN Doctype.CashierFlow = 2 THEN ( -1 * Documents.TotalIncomeHeader ) \n" +
                                         "             ELSE 0.000000 \n" +
                                     "        END AS TotalIncomeHeader,\n" +
                                     "       CASE \n" +
                                         "             WHEN Doctype.CashierFlow = 1 THEN ( Documents.TotalBody ) \n" +
                                         "             WHEN Doctype.CashierFlow = 2 THEN ( -1 * Documents.TotalBody ) \n" +
                                         "             ELSE 0.000000 \n" +
                                     "        END AS TotalBody,\n" +
                                     "       CASE \n" +
                                         "             WHEN Doctype.CashierFlow = 1 THEN ( Documents.TotalHeader ) \n" +
                                         "             WHEN Doctype.CashierFlow = 2 THEN ( -1 * Documents.TotalHeader ) \n" +
                                         "             ELSE 0.000000 \n" +
                                     "        END AS TotalHeader,\n" +
                                     "       IFNULL(Documents.Deleted,0) AS Deleted,\n" +
                                     "       Documents.EntityKeyId AS EntityKeyId,\n" +
                                     "       Documents.EntityDescription As EntityDescription,\n" +
                                     "       Documents.EntityVat AS EntityVat,\n" +
                                     "       Documents.ItemType AS ItemType,\n" +
                                     "       Documents.SortLevel as ItemSortLevel,\n" +
                                     "       Documents.IsOffer as IsOffer,\n" +
                                     "       ifnull(Groups.Id,0) AS GroupId,\n" +
                                     "       ifnull(Groups.Description,'') AS GroupDescription,\n" +
                                     "       DocSerie.Description AS SerieDescription,\n" +
                                     "       DocType.KeyId AS DocumentKeyId,\n" +
                                     "       Taxes.TaxCode AS TaxCode,\n" +
                                     "       Taxes.Description AS TaxDescription,\n" +
                                     "       Taxes.DocumentDescription AS TaxDocumentDescription,\n" +
                                     "       Documents.Shift as Shift,\n" +
                                     "       Documents.ItemKeyId as ItemKeyId,\n" +
                                     "       substr('#########################' || Documents.ItemKeyId, -25, 25) as ItemKeyIdSort,\n" +
                                     "       Documents.ItemDescription as ItemDescription,\n" +
                                     "       CASE \n" +
                                         "             WHEN Doctype.CashierFlow = 1 THEN ( Documents.Quantity ) \n" +
                                         "             WHEN Doctype.CashierFlow = 2 THEN ( -1 * Documents.Quantity ) \n" +
                                         "             ELSE 0.000000 \n" +
                                     "        END AS Quantity,\n" +
                                     "       Documents.DiscountValue AS DiscountValue,\n" +
                                     "       Documents.CreationUserId as CreationUserId,\n" +
                                     "       Documents.CloseUserId as CloseUserId,\n" +
                                     "       Documents.ServiceTaxValue as ServiceTaxValue,\n" +
                                     "       Documents.ServiceTaxUserId as ServiceTaxUserId,\n" +
                                     "       Documents.SaleZoneAreaObjectId as SaleZoneAreaObjectId,\n" +
                                     "       Doctype.CashierFlow as CashierFlow,\n" +
                                     "       Documents.Terminal as Terminal,\n" +
                                     "       Documents.Bar as Bar \n" +
                                     "  FROM (SELECT db.DocumentTypeId AS DocumentTypeId,\n" +
                                     "                db.SerieId AS SerieId,\n" +
                                     "                db.Number AS Number,\n" +
                                     "                db.CloseDate AS CloseDate,\n" +
                                     "                db.TaxId AS TaxId,\n" +
                                     "                db.TaxValue AS TaxValue,\n" +
                                     "                db.TotalNetamount + 0.000000 as TotalIncomeBody,\n" +
                                     "                db.TotalAmount + 0.000000 as TotalBody,\n" +
                                     "                db.ItemKeyId AS ItemKeyId,\n" +
                                     "                db.ItemDescription AS ItemDescription,\n" +
                                     "                db.Quantity AS Quantity,\n" +
                                     "                db.ItemType AS ItemType,\n" +
                                     "                db.SortLevel as SortLevel,\n" +
                                     "                db.IsOffer AS IsOffer,\n" +
                                     "                dh.Total + 0.000000 AS TotalHeader,\n" +
                                     "                dh.TotalNetAmount + 0.000000 as TotalIncomeHeader,\n" +
                                     "                CAST(0 AS UNSIGNED ) AS Deleted,\n" +
                                     "                dh.EntityKeyId AS EntityKeyId,\n" +
                                     "                dh.EntityDescription As EntityDescription,\n" +
                                     "                dh.EntityVat AS EntityVat,\n" +
                                     "                dh.Shift AS Shift,\n" +
                                     "                dh.DiscountValue AS DiscountValue,\n" +
                                     "                db.CreationUserId as CreationUserId,\n" +
                                     "                db.CloseUserId as CloseUserId,\n" +
                                     "                db.ServiceTaxValue as ServiceTaxValue,\n" +
                                     "                db.ServiceTaxUserId as ServiceTaxUserId,\n" +
                                     "                db.SaleZoneAreaObjectId as SaleZoneAreaObjectId,\n" +
                                     "                db.Terminal as Terminal,\n" +
                                     "                db.Bar as Bar \n" +
                                     "           FROM DocumentsBodys AS db \n" +
                                     "           LEFT JOIN DocumentsHeaders AS dh \n" +
                                     "                  ON dh.DocumentTypeId = db.DocumenttypeId AND dh.SerieId = db.SerieId AND dh.Number = db.Number \n" +
                                     "          WHERE DATE(db.CloseDate) >= DATE('" + StartDate.ToString("yyyy-MM-dd") + "') \n" +
                                     "                AND \n" +
                                     "                DATE(db.CloseDate) <= DATE('" + EndDate.ToString("yyyy-MM-dd") + "') \n" +
                                     " UNION ALL \n" +
                                     " SELECT dbm.DocumentTypeId AS DocumentTypeId,\n" +
                                     "                dbm.SerieId AS SerieId,\n" +
                                     "                dbm.Number AS Number,\n" +
                                     "                dbm.CloseDate AS CloseDate,\n" +
                                     "                dbm.TaxId AS TaxId,\n" +
                                     "                dbm.TaxValue AS TaxValue,\n" +
                                     "                dbm.TotalNetamount + 0.000000 as TotalIncomeBody,\n" +
                                     "                dbm.TotalAmount + 0.000000 as TotalBody,\n" +
                                     "                dbm.ItemKeyId AS ItemKeyId,\n" +
                                     "                dbm.ItemDescription AS ItemDescription,\n" +
                                     "                dbm.Quantity AS Quantity,\n" +
                                     "                dbm.ItemType AS ItemType,\n" +
                                     "                dbm.SortLevel as SortLevel,\n" +
                                     "                dbm.IsOffer AS IsOffer,\n" +
                                     "                dhm.Total + 0.000000 AS TotalHeader,\n" +
                                     "                dhm.TotalNetAmount + 0.000000 as TotalIncomeHeader,\n" +
                                     "                CAST(0 AS UNSIGNED ) AS Deleted,\n" +
                                     "                dhm.EntityKeyId AS EntityKeyId,\n" +
                                     "                dhm.EntityDescription As EntityDescription,\n" +
                                     "                dhm.EntityVat AS EntityVat,\n" +
                                     "                dhm.Shift AS Shift,\n" +
                                     "                dhm.DiscountValue AS DiscountValue,\n" +
                                     "                dbm.CreationUserId as CreationUserId,\n" +
                                     "                dbm.CloseUserId as CloseUserId,\n" +
                                     "                dbm.ServiceTaxValue as ServiceTaxValue,\n" +
                                     "                dbm.ServiceTaxUserId as ServiceTaxUserId,\n" +
                                     "                dbm.SaleZoneAreaObjectId as SaleZoneAreaObjectId,\n" +
                                     "                dbm.Terminal as Terminal,\n" +
                                     "                dbm.Bar as Bar \n" +
                                     "           FROM DocBodysManual AS dbm \n" +
                                     "           LEFT JOIN DocHeadersManual AS dhm \n" +
                                     "                  ON dhm.DocumentTypeId = dbm.DocumenttypeId AND dhm.SerieId = dbm.SerieId AND dhm.Number = dbm.Number \n" +
                                     "          WHERE DATE(dbm.CloseDate) >= DATE('" + StartDate.ToString("yyyy-MM-dd") + "') \n" +
                                     "                AND \n" +
                                     "                DATE(dbm.CloseDate) <= DATE('" + EndDate.ToString("yyyy-MM-dd") + "') \n" +
                                     " UNION ALL \n" +
                                     " SELECT dbc.DocumentTypeId AS DocumentTypeId,\n" +
                                     "                dbc.SerieId AS SerieId,\n" +
                                     "                dbc.Number AS Number,\n" +
                                     "                dbc.CloseDate AS CloseDate,\n" +
                                     "                dbc.TaxId AS TaxId,\n" +
                                     "                dbc.TaxValue AS TaxValue,\n" +
                                     "                dbc.TotalNetamount + 0.000000 as TotalIncomeBody,\n" +
                                     "                dbc.TotalAmount + 0.000000 as TotalBody,\n" +
                                     "                dbc.ItemKeyId AS ItemKeyId,\n" +
                                     "                dbc.ItemDescription AS ItemDescription,\n" +
                                     "                dbc.Quantity AS Quantity,\n" +
                                     "                dbc.ItemType AS ItemType,\n" +
                                     "                dbc.SortLevel as SortLevel,\n" +
                                     "                dbc.IsOffer AS IsOffer,\n" +
                                     "                dhc.Total + 0.000000 AS TotalHeader,\n" +
                                     "                dhc.TotalNetAmount + 0.000000 as TotalIncomeHeader,\n" +
                                     "                CAST(1 AS UNSIGNED ) AS Deleted,\n" +
                                     "                dhc.EntityKeyId AS EntityKeyId,\n" +
                                     "                dhc.EntityDescription As EntityDescription,\n" +
                                     "                dhc.EntityVat AS EntityVat,\n" +
                                     "                dhc.Shift AS Shift,\n" +
                                     "                dhc.DiscountValue AS DiscountValue,\n" +
                                     "                dbc.CreationUserId as CreationUserId,\n" +
                                     "                dbc.CloseUserId as CloseUserId,\n" +
                                     "                dbc.ServiceTaxValue as ServiceTaxValue,\n" +
                                     "                dbc.ServiceTaxUserId as ServiceTaxUserId,\n" +
                                     "                dbc.SaleZoneAreaObjectId as SaleZoneAreaObjectId,\n" +
                                     "                dbc.Terminal as Terminal,\n" +
                                     "                dbc.Bar as Bar \n" +
                                     "           FROM DocBodysCanceled AS dbc \n" +
                                     "           LEFT JOIN DocHeadersCanceled AS dhc \n" +
                                     "                  ON dhc.DocumentTypeId = dbc.DocumenttypeId AND dhc.SerieId = dbc.SerieId AND dhc.Number = dbc.Number \n" +
                                     "          WHERE DATE(dbc.CloseDate) >= DATE('" + StartDate.ToString("yyyy-MM-dd") + "') \n" +
                                     "                AND \n" +
                                     "                DATE(dbc.CloseDate) <= DATE('" + EndDate.ToString("yyyy-MM-dd") + "')) \n" +
                                     "   AS Documents \n" +
                                     "   LEFT JOIN XConfigDocumentsTypes AS DocType \n" +
                                     "          ON DocType.Id = Documents.DocumentTypeId \n" +
                                     "   LEFT JOIN XConfigDocumentsSeries As DocSerie \n" +
                                     "          ON DocSerie.Id = Documents.SerieId \n" +
                                     "   LEFT JOIN Items \n" +
                                     "          ON Items.KeyId = Documents.ItemKeyId\n" +
                                     "   LEFT JOIN ItemsGroups AS Groups \n" +
                                     "          ON Groups.Id = Items.GroupId \n" +
                                     "   LEFT JOIN XConfigTaxes AS Taxes \n" +
                                     "          ON Taxes.Id = Documents.TaxId " +
                                     " Where Doctype.DocumentType = 0 and Doctype.CashierFlow <> 0 " +
                                     (!String.IsNullOrEmpty(IniFile.TerminalConfiguration.TerminalMisc.TerminalAplicationSeriesCriteria) ?
                                     " and DocSerie.CertificationNumber = " + IniFile.TerminalConfiguration.TerminalMisc.TerminalAplicationSeriesCriteria : "");

            // Only running the finished query is guarded. Errors from the database are logged and
            // reported to the caller as null.
            try
            {
                return GetDataTable(selectDocuments);
            }
            catch (Exception exn)
            {
                Log.Write(exn);
                return null;
            }
        }

        /// <summary>
        /// Adds one movement row to CheckingAccountCards from the given object. The column list
        /// leaves out Id, so the stored Id comes from the table, not from checkingAccountCard.Id.
        /// On failure, the exception is logged and then thrown again to the caller.
        /// </summary>
        public int CheckingAccountCardsInsert(CheckingAccountCardsBE checkingAccountCard)
        {
            // Values are assigned by position in this array, so any reordering here must be
            // matched in the assignments below. Description is declared with size 40, FlowType
            // with size 1 and Amount with size 12.
            SqliteParameter[] parameters = { 
                new SqliteParameter("@p_id", DbType.Int32),
                new SqliteParameter("@p_cardNumber", DbType.Int32),
                new SqliteParameter("@p_creationDate", DbType.DateTime),
                new SqliteParameter("@p_description", DbType.String) { Size = 40 },
                new SqliteParameter("@p_flow", DbType.Int32),
                new SqliteParameter("@p_flowType", DbType.String) { Size = 1 },
                new SqliteParameter("@p_amount", DbType.Decimal) { Size = 12 }};

            // The SQL only refers to parameters by name. Their names must match the
            // SqliteParameter names declared above.
            string execute =
                "Insert into CheckingAccountCards" +
                "(" +
                "	CardNumber" +
                "	, CreationDate" +
                "	, Description" +
                "	, Flow" +
                "	, FlowType" +
                "	, Amount" +
                ")" +
                "values" +
                "(" +
                "	@p_cardNumber" +
                "	, @p_creationDate" +
                "	, @p_description" +
                "	, @p_flow" +
                "	, @p_flowType" +
                "   , @p_amount" +
                ");";

            try
            {
                // Each index matches the order of the parameter array: 0 is Id, 1 CardNumber, 2
                // CreationDate, 3 Description, 4 Flow, 5 FlowType and 6 Amount.
                parameters[0].Value = checkingAccountCard.Id;
                parameters[1].Value = checkingAccountCard.CardNumber;
                parameters[2].Value = checkingAccountCard.CreationDate;
                parameters[3].Value = checkingAccountCard.Description;
                parameters[4].Value = checkingAccountCard.Flow;
                parameters[5].Value = checkingAccountCard.FlowType;
                parameters[6].Value = checkingAccountCard.Amount;

                // The method returns whatever ExecuteCommand gives for the insert.
                return ExecuteCommand(execute, parameters);
            }
            catch (Exception exn)
            {
                // Unlike the document reads above, card methods do not swallow errors. The failure
                // is logged here and still reaches the caller.
                Log.Write(exn);
                throw exn;
            }
        }

        /// <summary>
        /// Overwrites every column of the card row whose Id matches checkingAccountCard.Id. The
        /// caller must pass a fully filled object, or fields left at defaults replace stored
        /// values. If no row has that Id, the statement changes nothing.
        /// </summary>
        public int CheckingAccountCardsUpdate(CheckingAccountCardsBE checkingAccountCard)
        {
            SqliteParameter[] parameters = { 
                new SqliteParameter("@p_id", DbType.Int32),
                new SqliteParameter("@p_cardNumber", DbType.Int32),
                new SqliteParameter("@p_creationDate", DbType.DateTime),
                new SqliteParameter("@p_description", DbType.String) { Size = 40 },
                new SqliteParameter("@p_flow", DbType.Int32),
                new SqliteParameter("@p_flowType", DbType.String) { Size = 1 },
                new SqliteParameter("@p_amount", DbType.Decimal) { Size = 12 }};

            // Only Id appears in the WHERE clause, so Id selects the row and all the other
            // parameters supply new values.
            string execute =
                "Update CheckingAccountCards" +
                "	Set " +
                "		CardNumber = @p_cardNumber" +
                "		, CreationDate = @p_creationDate" +
                "		, Description = @p_description" +
                "		, Flow = @p_flow" +
                "		, FlowType = @p_flowType" +
                "		, Amount = @p_amount" +
                "	Where " +
                "		Id = @p_id;";

            try
            {
                // These use the same positional mapping as the insert, and here Id at index 0 is
                // used by the WHERE clause.
                parameters[0].Value = checkingAccountCard.Id;
                parameters[1].Value = checkingAccountCard.CardNumber;
                parameters[2].Value = checkingAccountCard.CreationDate;
                parameters[3].Value = checkingAccountCard.Description;
                parameters[4].Value = checkingAccountCard.Flow;
                parameters[5].Value = checkingAccountCard.FlowType;
                parameters[6].Value = checkingAccountCard.Amount;

                // The method returns ExecuteCommand's result for the update. Errors are logged and
                // then rethrown.
                return ExecuteCommand(execute, parameters);
            }
            catch (Exception exn)
            {
                Log.Write(exn);
                throw exn;
            }
        }

        /// <summary>
        /// Removes the card row whose Id matches checkingAccountCard.Id. Only the Id of the passed
        /// object is read, so the other fields need not be set.
        /// </summary>
        public int CheckingAccountCardsDelete(CheckingAccountCardsBE checkingAccountCard)
        {
            SqliteParameter[] parameters = { 
                new SqliteParameter("@p_id", DbType.Int32) };

            // A missing Id matches no row, so the delete then changes nothing.
            string execute =
                "Delete from CheckingAccountCards" +
                "	Where" +
                "		Id = @p_id;";

            try
            {
                parameters[0].Value = checkingAccountCard.Id;

                // The method returns ExecuteCommand's result for the delete, and failures
                // propagate after logging.
                return ExecuteCommand(execute, parameters);
            }
            catch (Exception exn)
            {
                Log.Write(exn);
                throw exn;
            }
        }

        /// <summary>
        /// Reads one card row by Id and maps it into a new CheckingAccountCardsBE. It returns null
        /// when GetDataRow finds no row, and it rethrows after logging when the read or a
        /// conversion fails.
        /// </summary>
        public CheckingAccountCardsBE CheckingAccountCardsSelect(int checkingAccountCardId)
        {
            SqliteParameter[] parameters = { 
                new SqliteParameter("@p_id", DbType.Int32)};

            // The columns are listed explicitly, and each listed name must also appear in the
            // mapping below.
            string execute =
                "Select " +
                "		Id, CardNumber, CreationDate, Description, Flow, FlowType, Amount" +
                "	From CheckingAccountCards" +
                "	Where" +
                "		Id = @p_id;";


            try
            {
                parameters[0].Value = checkingAccountCardId;

                // GetDataRow returns a single row, and a null result is treated as "no card with
                // this Id".
                DataRow dataRow = GetDataRow(execute, parameters);

                if (dataRow != null)
                {
                    CheckingAccountCardsBE checkingAccountCard = new CheckingAccountCardsBE();
                    // Each column is converted only when not NULL, so NULL columns leave the new
                    // object's defaults in place.
                    if (!dataRow.IsNull("Id"))
                        checkingAccountCard.Id = Convert.ToInt32(dataRow["Id"].ToString());
                    if (!dataRow.IsNull("CardNumber"))
                        checkingAccountCard.CardNumber = Convert.ToInt32(dataRow["CardNumber"].ToString());
                    if (!dataRow.IsNull("CreationDate"))
                        checkingAccountCard.CreationDate = Convert.ToDateTime(dataRow["CreationDate"].ToString());
                    if (!dataRow.IsNull("Description"))
                        checkingAccountCard.Description = dataRow["Description"].ToString();
                    if (!dataRow.IsNull("Flow"))
                        checkingAccountCard.Flow = Convert.ToInt32(dataRow["Flow"].ToString());
                    // FlowType is kept as text, matching the one-character string parameter used
                    // when writing.
                    if (!dataRow.IsNull("FlowType"))
                        checkingAccountCard.FlowType = dataRow["FlowType"].ToString();
                    // Amount goes through StringUtils.StringToDecimal, the same parser the
                    // document reads use for amounts.
                    if (!dataRow.IsNull("Amount"))
                        checkingAccountCard.Amount = StringUtils.StringToDecimal(dataRow["Amount"].ToString());


                    // A fresh object is returned for each call, so changing it does not touch the
                    // database until CheckingAccountCardsUpdate is called.
                    return checkingAccountCard;
                }
                else
                {
                    // Here null means the Id was not found, while a read error raises an exception
                    // instead.
                    return null;
                }
            }
            catch (Exception exn)
            {
                // Conversion errors, such as CreationDate text that the current culture cannot
                // parse, are logged here before being rethrown.
                Log.Write(exn);
                throw exn;
            }
        }

        #endregion Methods

    }
}
