/*
 * Reads and changes document line rows and checkingaccountcards rows in MySQL for the partial
 * MySqlDA class. GetAllHeaderDocumentBody reads the lines of one document, chosen by type, series
 * and number, from a table the caller names. It copies each row, column by column, into a
 * DocumentBodyBE. UpdateHoldingTaxes rewrites the holding-tax figures on matching lines of a
 * document, and GetAllAccountingDocuments merges regular, manual and canceled lines over a date
 * range into one signed DataTable. The last three methods insert, update and delete card rows; the
 * two readers log failures and return null, while the four writers log and rethrow.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using MySqlConnector;
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    public partial class MySqlDA : ISqlDA
    {
        /// <summary>
        /// Returns the document's lines ordered by SortNumber, then Id. dataTable is put into the
        /// FROM clause as text, so it must name a table that has every selected column; otherwise
        /// the query fails and null comes back. The result has three shapes. A filled list means
        /// lines were found, and an empty list means the data table came back with no rows. Null
        /// means the table could not be read or a row failed to convert, so callers must treat null
        /// as failure, not as "no lines".
        /// </summary>
        public List<DocumentBodyBE> GetAllHeaderDocumentBody(Int32 documentType, Int32 serieId, Int32 Number, string dataTable)
        {
            try
            {
                // For DECIMAL columns, adding 0.000000 makes MySQL return RetailPrice, Discount
                // and the three totals with at least six fractional digits. The ifnull wrappers
                // turn a NULL SortKey, HoldingTaxValue or TotalHoldingTaxes into 0 and a NULL
                // CurrencyId into 1, so those four properties are always assigned below. The three
                // filter values are integers appended as text.
                string sSQL = @"Select DB.Id, DB.Session, DB.Shift, DB.SaleZoneAreaObjectId, DB.DocumentTypeId, DB.SerieId, DB.Number, " +
                @"DB.SessionDate, DB.CreationUserId, DB.CreationDate, DB.CloseUserId, DB.CloseDate, DB.SortNumber, DB.SortLevel, " +
                @"DB.EntityKeyId, DB.ItemKeyId, DB.ItemGroupId,DB.ItemDescription, DB.ItemType, DB.Quantity, (DB.RetailPrice + 0.000000) as RetailPrice, DB.TaxId, DB.TaxValue, " +
                @"(DB.Discount + 0.000000) as Discount, DB.DiscountValue, (DB.TotalIncome + 0.000000) as TotalIncome, (DB.TotalTaxes + 0.000000) as TotalTaxes, (DB.TotalDiscounts + 0.000000) as TotalDiscounts, DB.Total, " +
                @"DB.PaymentType, DB.Deleted, DB.DeletedDate, DB.OrderNumber, DB.Terminal, DB.NumDocCX, DB.Bar, DB.IdShop, DB.ReasonsCancellation, " +
               @"DB.Observation, DB.IsOffer, ifnull(DB.SortKey,0) as SortKey, ifnull(DB.HoldingTaxValue,0) as HoldingTaxValue, ifnull(TotalHoldingTaxes,0) as TotalHoldingTaxes, ifnull(DB.CurrencyId, 1) as CurrencyId, "+
               @"DB.CurrencyRate as CurrencyRate, DB.PaymentDivisionDiscount as PaymentDivisionDiscount, DB.ServiceTaxValue as ServiceTaxValue, DB.ServiceTaxUserId as ServiceTaxUserId, DB.DocumentGuid as DocumentGuid, "+
               @"DB.Guid as Guid, DB.ParentGuid as ParentGuid, DB.NetPrice as NetPrice, DB.OriginWarehouse as OriginWarehouse, DB.DestinationWarehouse as DestinationWarehouse, DB.DiscountPercent1 as DiscountPercent1, DB.DiscountPercent2 as DiscountPercent2, "+
               @"DB.DiscountPercent3 as DiscountPercent3, DB.TotalNetAmount as TotalNetAmount, DB.TotalTaxAmount as TotalTaxAmount, DB.TotalAmount as TotalAmount, DB.TaxPointDate as TaxPointDate, DB.HeaderDiscountAmount as HeaderDiscountAmount, "+
               @"DB.Commission as Commission, DB.StockFlow as StockFlow, DB.StockBehavior as StockBehavior, DB.LastCostPrice as LastCostPrice, DB.AverageCostPrice as AverageCostPrice, DB.TaxAmount , "+
               @"DB.SecondTaxAmount, DB.SecondTaxId, DB.SecondTaxValue From " + dataTable + " as DB WHERE Number = " + Number + " and DocumentTypeId = " + documentType + " and SerieId = " + serieId + " ORDER by SortNumber, Id;";

                // Reads through Db.CurrentDatabase; a null table makes the method return null
                // instead of an empty list.
                var dtData = Db.CurrentDatabase.GetDataTable(sSQL);

                List<DocumentBodyBE> results = new List<DocumentBodyBE>();

                if (dtData != null)
                {

                    // Each row becomes its own new DocumentBodyBE, so no entity is shared between
                    // lines.
                    for (int i = 0; i < dtData.Rows.Count; i++)
                    {
                        var itemBody = new DocumentBodyBE();
                        var currentRow = dtData.Rows[i];

                        // Id is the only column converted without a NULL check; a NULL there
                        // throws, and the catch turns the whole call into a null result.
                        itemBody.Id = System.Convert.ToInt32(currentRow["Id"]);

                        // Every other column follows one pattern: a NULL leaves the property at
                        // its DocumentBodyBE default, and any other value is turned into text and
                        // parsed. One unparsable value in any row throws, and the catch then
                        // discards all lines read so far, not only that row.
                        if (!currentRow.IsNull("Session")) { itemBody.Session = System.Convert.ToInt32(currentRow["Session"].ToString()); }
                        if (!currentRow.IsNull("Shift")) { itemBody.Shift = System.Convert.ToInt32(currentRow["Shift"].ToString()); }
                        if (!currentRow.IsNull("SaleZoneAreaObjectId")) { itemBody.SaleZoneAreaObjectId = System.Convert.ToInt32(currentRow["SaleZoneAreaObjectId"].ToString()); }
                        if (!currentRow.IsNull("DocumentTypeId")) { itemBody.DocumentTypeId = System.Convert.ToInt32(currentRow["DocumentTypeId"].ToString()); }
                        if (!currentRow.IsNull("SerieId")) { itemBody.SerieId = System.Convert.ToInt32(currentRow["SerieId"].ToString()); }
                        if (!currentRow.IsNull("Number")) { itemBody.Number = System.Convert.ToInt32(currentRow["Number"].ToString()); }
                        // Dates go through ToString and Convert.ToDateTime, and both use the
                        // current culture, so the second parses the text the first produced.
                        if (!currentRow.IsNull("SessionDate")) { itemBody.SessionDate = Convert.ToDateTime(currentRow["SessionDate"].ToString()); }
                        if (!currentRow.IsNull("CreationUserId")) { itemBody.CreationUserId = System.Convert.ToInt32(currentRow["CreationUserId"].ToString()); }
                        if (!currentRow.IsNull("CloseUserId")) { itemBody.CloseUserId = System.Convert.ToInt32(currentRow["CloseUserId"].ToString()); }
                        if (!currentRow.IsNull("SortNumber")) { itemBody.SortNumber = System.Convert.ToInt32(currentRow["SortNumber"].ToString()); }
                        if (!currentRow.IsNull("SortLevel")) { itemBody.SortLevel = System.Convert.ToInt32(currentRow["SortLevel"].ToString()); }
                        // EntityKeyId and ItemKeyId are kept as strings, while ItemGroupId just
                        // below is parsed as an integer.
                        if (!currentRow.IsNull("EntityKeyId")) { itemBody.EntityKeyId = currentRow["EntityKeyId"].ToString(); }
                        if (!currentRow.IsNull("ItemKeyId")) { itemBody.ItemKeyId = currentRow["ItemKeyId"].ToString(); }
                        if (!currentRow.IsNull("ItemGroupId")) { itemBody.ItemGroupId = System.Convert.ToInt32(currentRow["ItemGroupId"].ToString()); }
                        if (!currentRow.IsNull("ItemDescription")) { itemBody.ItemDescription = currentRow["ItemDescription"].ToString(); }
                        if (!currentRow.IsNull("ItemType")) { itemBody.ItemType = System.Convert.ToInt32(currentRow["ItemType"].ToString()); }
                        // Quantities, prices, rates and totals are parsed by
                        // Utils.StringUtils.StringToDecimal rather than Convert, so that helper
                        // decides how the decimal text is read.
                        if (!currentRow.IsNull("Quantity")) { itemBody.Quantity = Utils.StringUtils.StringToDecimal(currentRow["Quantity"].ToString()); }
                        if (!currentRow.IsNull("RetailPrice")) { itemBody.RetailPrice = Utils.StringUtils.StringToDecimal(currentRow["RetailPrice"].ToString()); }
                        if (!currentRow.IsNull("TaxId")) { itemBody.TaxId = System.Convert.ToInt32(currentRow["TaxId"].ToString()); }
                        if (!currentRow.IsNull("TaxValue")) { itemBody.TaxValue = Utils.StringUtils.StringToDecimal(currentRow["TaxValue"].ToString()); }
                        // Discount is kept as raw text. With a DECIMAL column holding 10.5, the
                        // widened query value arrives as "10.500000", using the current culture's
                        // decimal separator, instead of as a number.
                        if (!currentRow.IsNull("Discount")) { itemBody.Discount = currentRow["Discount"].ToString(); }
                        if (!currentRow.IsNull("DiscountValue")) { itemBody.DiscountValue = Utils.StringUtils.StringToDecimal(currentRow["DiscountValue"].ToString()); }
                        if (!currentRow.IsNull("TotalIncome")) { itemBody.TotalIncome = Utils.StringUtils.StringToDecimal(currentRow["TotalIncome"].ToString()); }
                        if (!currentRow.IsNull("TotalTaxes")) { itemBody.TotalTaxes = Utils.StringUtils.StringToDecimal(currentRow["TotalTaxes"].ToString()); }
                        if (!currentRow.IsNull("TotalDiscounts")) { itemBody.TotalDiscounts = Utils.StringUtils.StringToDecimal(currentRow["TotalDiscounts"].ToString()); }
                        if (!currentRow.IsNull("Total")) { itemBody.Total = Utils.StringUtils.StringToDecimal(currentRow["Total"].ToString()); }
                        if (!currentRow.IsNull("PaymentType")) { itemBody.PaymentType = System.Convert.ToInt32(currentRow["PaymentType"].ToString()); }
                        // Deleted is handed to DbUtil.GetBoolean as the raw column value, not as
                        // text.
                        if (!currentRow.IsNull("Deleted")) { itemBody.Deleted = DbUtil.GetBoolean(currentRow["Deleted"]); }
                       
                        if (!currentRow.IsNull("OrderNumber")) { itemBody.OrderNumber = Convert.ToInt32(currentRow["OrderNumber"].ToString()); }
                        if (!currentRow.IsNull("CreationDate")) { itemBody.CreationDate = Convert.ToDateTime(currentRow["CreationDate"].ToString()); }
                        // The CloseDate column fills the ClosedDate property; the two names
                        // differ.
                        if (!currentRow.IsNull("CloseDate")) { itemBody.ClosedDate = Convert.ToDateTime(currentRow["CloseDate"].ToString()); }
                        if (!currentRow.IsNull("DeletedDate")) { itemBody.DeletedDate = Convert.ToDateTime(currentRow["DeletedDate"].ToString()); }
                        if (!currentRow.IsNull("Terminal")) { itemBody.Terminal = System.Convert.ToInt32(currentRow["Terminal"].ToString()); }
                        if (!currentRow.IsNull("NumDocCX")) { itemBody.NumDocCX = System.Convert.ToInt32(currentRow["NumDocCX"].ToString()); }
                        if (!currentRow.IsNull("Bar")) { itemBody.Bar = System.Convert.ToInt32(currentRow["Bar"].ToString()); }

                        if (!currentRow.IsNull("IdShop")) { itemBody.IdShop = System.Convert.ToInt32(currentRow["IdShop"].ToString()); }
                        if (!currentRow.IsNull("ReasonsCancellation")) { itemBody.ReasonsCancellation = System.Convert.ToInt32(currentRow["ReasonsCancellation"].ToString()); }
                        if (!currentRow.IsNull("Observation")) { itemBody.Observation = currentRow["Observation"].ToString(); }
                        
                        // The IsOffer text maps to OfferMethod: "2" gives Automatic and "1" gives
                        // Manual. Any other value, such as "0" or "3", gives None, and a NULL
                        // leaves the property at its default.
                        if (!currentRow.IsNull("IsOffer"))
                        {
                            var isOffer = currentRow["IsOffer"].ToString();

                            if (isOffer == "2")
                                itemBody.IsOffer = Utils.OfferMethod.Automatic;
                            else if (isOffer == "1")
                                itemBody.IsOffer = Utils.OfferMethod.Manual;
                            else
                                itemBody.IsOffer = Utils.OfferMethod.None;
                        }

                        // Because of ifnull in the query, SortKey is never NULL here, so a missing
                        // key becomes 0 instead of the entity default.
                        if (!currentRow.IsNull("SortKey")) { itemBody.SortKey = System.Convert.ToInt32(currentRow["SortKey"].ToString()); }

                        // The two holding-tax columns are also defaulted in the query and read as
                        // 0 when stored as NULL.
                        if (!currentRow.IsNull("HoldingTaxValue")) { itemBody.HoldingTaxValue = Utils.StringUtils.StringToDecimal(currentRow["HoldingTaxValue"].ToString()); }
                        if (!currentRow.IsNull("TotalHoldingTaxes")) { itemBody.TotalHoldingTaxes = Utils.StringUtils.StringToDecimal(currentRow["TotalHoldingTaxes"].ToString()); }

                        // CurrencyId falls back to 1 in the query, but CurrencyRate has no such
                        // default and can stay unset.
                        if (!currentRow.IsNull("CurrencyId")) { itemBody.CurrencyId = System.Convert.ToInt32(currentRow["CurrencyId"].ToString()); }
                        if (!currentRow.IsNull("CurrencyRate")) { itemBody.CurrencyRate = Utils.StringUtils.StringToDecimal(currentRow["CurrencyRate"].ToString()); }
                        if (!currentRow.IsNull("PaymentDivisionDiscount")) { itemBody.PaymentDivisionDiscount = Utils.StringUtils.StringToDecimal(currentRow["PaymentDivisionDiscount"].ToString()); }
                        if (!currentRow.IsNull("ServiceTaxValue")) { itemBody.ServiceTaxValue = Utils.StringUtils.StringToDecimal(currentRow["ServiceTaxValue"].ToString()); }
                        if (!currentRow.IsNull("ServiceTaxUserId")) { itemBody.ServiceTaxUserId = Convert.ToInt32(currentRow["ServiceTaxUserId"].ToString()); }

                        // Each Guid column is skipped when it is NULL or empty text. Any other
                        // text that is not a valid Guid makes the Guid constructor throw a
                        // FormatException, which ends the whole read with null.
                        if (!currentRow.IsNull("DocumentGuid") &&
                            !string.IsNullOrEmpty(currentRow["DocumentGuid"].ToString()))
                        {
                            itemBody.DocumentGuid = new Guid(currentRow["DocumentGuid"].ToString());
                        }

                        if (!currentRow.IsNull("Guid") &&
                          !string.IsNullOrEmpty(currentRow["Guid"].ToString()))
                        {
                            itemBody.Guid = new Guid(currentRow["Guid"].ToString());
                        }

                        if (!currentRow.IsNull("ParentGuid") &&
                          !string.IsNullOrEmpty(currentRow["ParentGuid"].ToString()))
                        {
                            itemBody.ParentGuid = new Guid(currentRow["ParentGuid"].ToString());
                        }

                        if (!currentRow.IsNull("NetPrice")) { itemBody.NetPrice = Utils.StringUtils.StringToDecimal(currentRow["NetPrice"].ToString()); }

                        if (!currentRow.IsNull("OriginWarehouse")) { itemBody.OriginWarehouse = Convert.ToInt32(currentRow["OriginWarehouse"].ToString()); }
                        if (!currentRow.IsNull("DestinationWarehouse")) { itemBody.DestinationWarehouse = Convert.ToInt32(currentRow["DestinationWarehouse"].ToString()); }

                        if (!currentRow.IsNull("DiscountPercent1")) { itemBody.DiscountPercent1 = Utils.StringUtils.StringToDecimal(currentRow["DiscountPercent1"].ToString()); }
                        if (!currentRow.IsNull("DiscountPercent2")) { itemBody.DiscountPercent2 = Utils.StringUtils.StringToDecimal(currentRow["DiscountPercent2"].ToString()); }
                        if (!currentRow.IsNull("DiscountPercent3")) { itemBody.DiscountPercent3 = Utils.StringUtils.StringToDecimal(currentRow["DiscountPercent3"].ToString()); }

                        if (!currentRow.IsNull("TotalNetAmount")) { itemBody.TotalNetAmount = Utils.StringUtils.StringToDecimal(currentRow["TotalNetAmount"].ToString()); }
                        if (!currentRow.IsNull("TotalTaxAmount")) { itemBody.TotalTaxAmount = Utils.StringUtils.StringToDecimal(currentRow["TotalTaxAmount"].ToString()); }
                        if (!currentRow.IsNull("TotalAmount")) { itemBody.TotalAmount = Utils.StringUtils.StringToDecimal(currentRow["TotalAmount"].ToString()); }
                        if (!currentRow.IsNull("TaxPointDate")) { itemBody.TaxPointDate = Convert.ToDateTime(currentRow["TaxPointDate"].ToString()); }

                        if (!currentRow.IsNull("HeaderDiscountAmount")) { itemBody.HeaderDiscountAmount = Utils.StringUtils.StringToDecimal(currentRow["HeaderDiscountAmount"].ToString()); }

                        if (!currentRow.IsNull("Commission")) { itemBody.Commission = Utils.StringUtils.StringToDecimal(currentRow["Commission"].ToString()); }

                        if (!currentRow.IsNull("StockFlow")) { itemBody.StockFlow = Convert.ToInt32(currentRow["StockFlow"].ToString()); }

                        if (!currentRow.IsNull("StockBehavior")) { itemBody.StockBehavior = Convert.ToInt32(currentRow["StockBehavior"].ToString()); }

                        if (!currentRow.IsNull("LastCostPrice")) { itemBody.LastCostPrice = Utils.StringUtils.StringToDecimal(currentRow["LastCostPrice"].ToString()); }
                        if (!currentRow.IsNull("AverageCostPrice")) { itemBody.AverageCostPrice = Utils.StringUtils.StringToDecimal(currentRow["AverageCostPrice"].ToString()); }
                        if (!currentRow.IsNull("TaxAmount")) { itemBody.TaxAmount = Utils.StringUtils.StringToDecimal(currentRow["TaxAmount"].ToString()); }

                        if (!currentRow.IsNull("SecondTaxAmount")) { itemBody.SecondTaxAmount = Utils.StringUtils.StringToDecimal(currentRow["SecondTaxAmount"].ToString()); }
                        if (!currentRow.IsNull("SecondTaxId")) { itemBody.SecondTaxId = Convert.ToInt32(currentRow["SecondTaxId"].ToString()); }
                        if (!currentRow.IsNull("SecondTaxValue")) { itemBody.SecondTaxValue = Utils.StringUtils.StringToDecimal(currentRow["SecondTaxValue"].ToString()); }

                        results.Add(itemBody);
                    }

                    // The list is returned even when it is empty.
                    return results;
                }
                // Reached only when the data table itself is null.
                return null;
            }
            catch (Exception ex)
            {
                // A failure is logged and reported as null, the same as an unread table, so a
                // caller cannot tell the two apart.
                Utils.Log.Write(ex);
                return null;
            }
        }

        /// <summary>
        /// Writes the header's HoldingTaxValue, a percentage, onto every line of that document in
        /// tableName whose ItemType is 5. It also recomputes TotalHoldingTaxes from each line's
        /// TotalIncome. Example: TotalIncome 200 with HoldingTaxValue 25 gives 200 * (25 / 100) =
        /// 50. Lines of other item types are left unchanged.
        /// </summary>
        public void UpdateHoldingTaxes(DocumentHeaderBE document, string tableName)
        {

            var sSQL = " update <<TABLENAME>> " +
                            " set   " +
                            "	HoldingTaxValue = @p_taxValue,   " +
                            "	TotalHoldingTaxes =  TotalIncome * (@p_taxValue / 100)" +
                            " where  " +
                            "	Number = @p_number and" +
                            "	SerieId = @p_serieId and" +
                            "	DocumentTypeId = @p_documentTypeId and   " +
                            "	ItemType = 5; ";
            // The table name is substituted as plain text while the four values are bound as
            // parameters, so tableName must name a table that has these columns.
            sSQL = sSQL.Replace("<<TABLENAME>>", tableName);

            var parameters = new MySqlParameter[4];
            parameters[0] = new MySqlParameter("@p_taxValue", document.HoldingTaxValue);
            parameters[1] = new MySqlParameter("@p_number", document.Number);
            parameters[2] = new MySqlParameter("@p_serieId", document.SerieId);
            parameters[3] = new MySqlParameter("@p_documentTypeId", document.DocumentTypeId);

            try
            {
                // ExecuteCommand's result is not checked, so a document with no type-5 lines
                // passes silently.
                ExecuteCommand(sSQL, parameters);
            }
            catch (Exception ex)
            {
                // Logged and rethrown to the caller, unlike the two reading methods, which swallow
                // errors.
                Utils.Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns one row per document line with a tax, closed in the date range. The rows are
        /// merged by UNION ALL from three body tables, each left-joined to its header on type,
        /// series and number: DocumentsBodys and DocBodysManual give Deleted 0, and
        /// DocBodysCanceled gives Deleted 1. Every branch drops lines with ItemType 12 or TaxId 0.
        /// When TerminalAplicationSeriesCriteria is non-empty, its text is appended as the required
        /// DocSerie.CertificationNumber; otherwise every series is kept. Header fields such as
        /// TotalHeader and EntityKeyId repeat on each line of a document and are NULL for lines
        /// that have no header.
        /// </summary>
        public DataTable GetAllAccountingDocuments(DateTime StartDate, DateTime EndDate)
        {
            // Only the date part of StartDate and EndDate counts, and both ends are inclusive, so
            // an EndDate at any hour still covers that whole day. Quantity and the four totals are
            // signed by the type's CashierFlow: 1 keeps the value, 2 negates it and any other
            // value gives 0. For example, TotalBody 12.50 under CashierFlow 2 becomes -12.50. The
            // final WHERE tests DocType columns, so lines whose type has no XConfigDocumentsTypes
            // row are dropped despite the left join. Only types with DocumentType 0 and a non-zero
            // CashierFlow remain.
            string sSQL = @"SELECT Documents.DocumentTypeId AS DocumentTypeId,
        Documents.SerieId AS SerieId,
        Documents.Number AS Number,
        Documents.CloseDate AS CloseDate,
        DATE(Documents.CloseDate) AS OrderDate,
        Documents.TaxId AS TaxId,
        round(Documents.TaxValue,2) AS TaxValue,
        CASE
              WHEN Doctype.CashierFlow = 1 THEN ( Documents.TotalIncomeBody ) 
            WHEN Doctype.CashierFlow = 2 THEN ( -1 * Documents.TotalIncomeBody ) 
            ELSE 0.000000 
        END AS TotalIncomeBody,
        CASE 
              WHEN Doctype.CashierFlow = 1 THEN ( Documents.TotalIncomeHeader ) 
            WHEN Doctype.CashierFlow = 2 THEN ( -1 * Documents.TotalIncomeHeader ) 
            ELSE 0.000000 
        END AS TotalIncomeHeader,
        CASE 
              WHEN Doctype.CashierFlow = 1 THEN ( Documents.TotalBody ) 
            WHEN Doctype.CashierFlow = 2 THEN ( -1 * Documents.TotalBody ) 
            ELSE 0.000000 
        END AS TotalBody,
        CASE 
              WHEN Doctype.CashierFlow = 1 THEN ( Documents.TotalHeader ) 
            WHEN Doctype.CashierFlow = 2 THEN ( -1 * Documents.TotalHeader ) 
            ELSE 0.000000 
        END AS TotalHeader,
        Documents.Deleted AS Deleted,
        Documents.EntityKeyId AS EntityKeyId,
        Documents.EntityDescription As EntityDescription,
        Documents.EntityVat AS EntityVat,
        Documents.ItemType AS ItemType,
        Documents.IsOffer as IsOffer,

        ifnull(Groups.Id,0) AS GroupId,
        ifnull(Groups.Description,'') AS GroupDescription,
        DocSerie.Description AS SerieDescription,
        DocType.KeyId AS DocumentKeyId,
        Taxes.TaxCode AS TaxCode,
        Taxes.Description AS TaxDescription,
        Taxes.DocumentDescription AS TaxDocumentDescription,
        Documents.Shift as Shift,
        Documents.ItemKeyId as ItemKeyId,
        LPAD(Documents.ItemKeyId, 25, '#') as ItemKeyIdSort,
        Documents.ItemDescription as ItemDescription,
        Documents.SortLevel as ItemSortLevel, " +
        @" CASE
                WHEN Doctype.CashierFlow = 1 THEN(Documents.Quantity)
                WHEN Doctype.CashierFlow = 2 THEN(-1 * Documents.Quantity)
                ELSE 0.000000
            END AS Quantity,
        Documents.DiscountValue AS DiscountValue,
        Documents.CreationUserId as CreationUserId,
        Documents.CloseUserId as CloseUserId,
        Documents.ServiceTaxValue as ServiceTaxValue,
        Documents.ServiceTaxUserId as ServiceTaxUserId,
        Documents.SaleZoneAreaObjectId as SaleZoneAreaObjectId,
        Doctype.CashierFlow as CashierFlow,
        Documents.Terminal as Terminal,

        Documents.Bar as Bar,
        Documents.IdShop as IdShop
       
   FROM
   (
     SELECT db.DocumentTypeId AS DocumentTypeId,
            db.SerieId AS SerieId,
            db.Number AS Number,
            db.CloseDate AS CloseDate,
            db.TaxId AS TaxId,
            db.TaxValue AS TaxValue,
            db.TotalNetamount as TotalIncomeBody,
            db.TotalAmount as TotalBody,
            db.ItemKeyId AS ItemKeyId,
            db.ItemDescription AS ItemDescription,
            db.Quantity AS Quantity,
            db.ItemType AS ItemType,
            db.SortLevel as SortLevel,
            db.IsOffer AS IsOffer,
            dh.Total AS TotalHeader,
            dh.TotalNetAmount as TotalIncomeHeader,
            CAST(0 AS UNSIGNED ) AS Deleted,
            dh.EntityKeyId AS EntityKeyId,
            dh.EntityDescription As EntityDescription,
            dh.EntityVat AS EntityVat,
            dh.Shift AS Shift,
            dh.DiscountValue AS DiscountValue,
            db.CreationUserId as CreationUserId,
            db.CloseUserId as CloseUserId,
            db.ServiceTaxValue as ServiceTaxValue,
            db.ServiceTaxUserId as ServiceTaxUserId,
            db.SaleZoneAreaObjectId as SaleZoneAreaObjectId,
            dh.Terminal as Terminal,
            db.Bar as Bar,
            db.IdShop as IdShop
       FROM DocumentsBodys AS db
       LEFT JOIN DocumentsHeaders AS dh
              ON dh.DocumentTypeId = db.DocumenttypeId AND dh.SerieId = db.SerieId AND dh.Number = db.Number
      WHERE DATE(db.CloseDate) >= DATE('" + StartDate.ToString("yyyy-MM-dd") + @"')
            AND
            DATE(db.CloseDate) <= DATE('" + EndDate.ToString("yyyy-MM-dd") + @"')           AND db.ItemType<> 12 AND db.TaxId <> 0
     UNION ALL
     SELECT dbm.DocumentTypeId AS DocumentTypeId,
            dbm.SerieId AS SerieId,
            dbm.Number AS Number,
            dbm.CloseDate AS CloseDate,
            dbm.TaxId AS TaxId,
            dbm.TaxValue AS TaxValue,
            dbm.TotalNetamount as TotalIncomeBody,
            dbm.TotalAmount as TotalBody,
            dbm.ItemKeyId AS ItemKeyId,
            dbm.ItemDescription AS ItemDescription,
            dbm.Quantity AS Quantity,
            dbm.ItemType AS ItemType,
            dbm.SortLevel as SortLevel,
            dbm.IsOffer AS IsOffer,
            dhm.Total AS TotalHeader,
            dhm.TotalNetAmount as TotalIncomeHeader,
            CAST(0 AS UNSIGNED ) AS Deleted,
            dhm.EntityKeyId AS EntityKeyId,
            dhm.EntityDescription As EntityDescription,
            dhm.EntityVat AS EntityVat,
            dhm.Shift AS Shift,
            dhm.DiscountValue AS DiscountValue,
            dbm.CreationUserId as CreationUserId,
            dbm.CloseUserId as CloseUserId,
            dbm.ServiceTaxValue as ServiceTaxValue,
            dbm.ServiceTaxUserId as ServiceTaxUserId,
            dbm.SaleZoneAreaObjectId as SaleZoneAreaObjectId,
            dhm.Terminal as Terminal,
            dbm.Bar as Bar,
            dbm.IdShop as IdShop
       FROM DocBodysManual AS dbm
       LEFT JOIN DocHeadersManual AS dhm
              ON dhm.DocumentTypeId = dbm.DocumenttypeId AND dhm.SerieId = dbm.SerieId AND dhm.Number = dbm.Number
      WHERE DATE(dbm.CloseDate) >= DATE('" + StartDate.ToString("yyyy-MM-dd") + @"')
            AND
            DATE(dbm.CloseDate) <= DATE('" + EndDate.ToString("yyyy-MM-dd") + @"')
            AND dbm.ItemType<> 12 and dbm.TaxId <> 0
     UNION ALL
     SELECT dbc.DocumentTypeId AS DocumentTypeId,
            dbc.SerieId AS SerieId,
            dbc.Number AS Number,
            dbc.CloseDate AS CloseDate,
            dbc.TaxId AS TaxId,
            dbc.TaxValue AS TaxValue,
            dbc.TotalNetamount as TotalIncomeBody,
            dbc.TotalAmount as TotalBody,
            dbc.ItemKeyId AS ItemKeyId,
            dbc.ItemDescription AS ItemDescription,
            dbc.Quantity AS Quantity,
            dbc.ItemType AS ItemType,
            dbc.SortLevel as SortLevel,
            dbc.IsOffer AS IsOffer,
            dhc.Total AS TotalHeader,
            dhc.TotalNetAmount as TotalIncomeHeader,
            CAST(1 AS UNSIGNED ) AS Deleted,
            dhc.EntityKeyId AS EntityKeyId,
            dhc.EntityDescription As EntityDescription,
            dhc.EntityVat AS EntityVat,
            dhc.Shift AS Shift,
            dhc.DiscountValue AS DiscountValue,
            dbc.CreationUserId as CreationUserId,
            dbc.CloseUserId as CloseUserId,
            dbc.ServiceTaxValue as ServiceTaxValue,
            dbc.ServiceTaxUserId as ServiceTaxUserId,
            dbc.SaleZoneAreaObjectId as SaleZoneAreaObjectId,
            dhc.Terminal as Terminal,
            dbc.Bar as Bar,
            dbc.IdShop as IdShop
       FROM DocBodysCanceled AS dbc
       LEFT JOIN DocHeadersCanceled AS dhc
              ON dhc.DocumentTypeId = dbc.DocumenttypeId AND dhc.SerieId = dbc.SerieId AND dhc.Number = dbc.Number
      WHERE DATE(dbc.CloseDate) >= DATE('" + StartDate.ToString("yyyy-MM-dd") + @"')
            AND DATE(dbc.CloseDate) <= DATE('" + EndDate.ToString("yyyy-MM-dd") + @"')
            AND dbc.ItemType<> 12 and dbc.TaxId <> 0
    ) 
    AS Documents
    LEFT JOIN XConfigDocumentsTypes AS DocType 
           ON DocType.Id = Documents.DocumentTypeId
    LEFT JOIN XConfigDocumentsSeries As DocSerie 
           ON DocSerie.Id = Documents.SerieId
    LEFT JOIN Items 
           ON Items.KeyId = Documents.ItemKeyId
    LEFT JOIN ItemsGroups AS Groups 
           ON Groups.Id = Items.GroupId
    LEFT JOIN XConfigTaxes AS Taxes 
           ON Taxes.Id = Documents.TaxId Where Doctype.DocumentType = 0 and Doctype.CashierFlow <> 0 " +
           (!String.IsNullOrEmpty(Utils.IniFile.TerminalConfiguration.TerminalMisc.TerminalAplicationSeriesCriteria) ? " and DocSerie.CertificationNumber = " + Utils.IniFile.TerminalConfiguration.TerminalMisc.TerminalAplicationSeriesCriteria : "");

            try
            {
                // Runs the query through the class's GetDataTable and returns the table as it is.
                // Its ItemKeyIdSort column pads each item key on the left with '#' to 25
                // characters, so "42" becomes 23 '#' followed by "42". For alphanumeric keys, this
                // makes shorter keys sort before longer ones as text, and MySQL's LPAD cuts keys
                // longer than 25 characters down to 25.
                return GetDataTable(sSQL);
            }
            catch (Exception ex)
            {
                Utils.Log.Write(ex);
                // Errors are logged and null is returned, so callers must check for null before
                // reading rows.
                return null;
            }
        }
        /// <summary>
        /// Inserts one checkingaccountcards row and returns whatever ExecuteCommand returns. The
        /// statement lists seven columns and never writes Id, so this call does not store the
        /// entity's Id.
        /// </summary>
        public int CheckingAccountCardsInsert(CheckingAccountCardsBE checkingAccountCard)
        {
            // The eight-slot array has the same layout as in the update method, and both methods
            // fill it in the same way.
            var parameters = new MySqlParameter[8];

            var sSQL = @"insert into checkingaccountcards
		          (
		CardNumber, CreationDate, Description, Flow, FlowType, Amount, ExpirationDate
		          )
		          values
		          (
		@p_cardNumber, @p_creationDate, @p_description, @p_flow, @p_flowType, @p_amount, @p_expirationDate
		          )";

            try
            {
                parameters[0] = new MySqlParameter("@p_id", checkingAccountCard.Id);
                parameters[1] = new MySqlParameter("@p_cardNumber", checkingAccountCard.CardNumber);
                parameters[2] = new MySqlParameter("@p_creationDate", checkingAccountCard.CreationDate);
                parameters[3] = new MySqlParameter("@p_description", checkingAccountCard.Description);
                parameters[4] = new MySqlParameter("@p_flow", checkingAccountCard.Flow);
                parameters[5] = new MySqlParameter("@p_flowType", checkingAccountCard.FlowType);
                parameters[6] = new MySqlParameter("@p_amount", checkingAccountCard.Amount);
                // An ExpirationDate equal to DateTime's default, year 1 at midnight, counts as
                // unset and is passed as null instead of the date. Any other value, including
                // another time on that same day, is passed unchanged.
                if (checkingAccountCard.ExpirationDate == new DateTime(0001, 01, 01, 0, 0, 0))
                    parameters[7] = new MySqlParameter("@p_expirationDate", null);
                else
                    parameters[7] = new MySqlParameter("@p_expirationDate", checkingAccountCard.ExpirationDate);

                return ExecuteCommand(sSQL, parameters);
            }
            catch (Exception ex)
            {
                // Logged and rethrown so the caller sees the failure.
                Utils.Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Overwrites all seven data columns of the row whose Id matches, so every field of the
        /// entity must be filled, not only the changed ones. An Id that matches no row changes
        /// nothing and raises no SQL error.
        /// </summary>
        public int CheckingAccountCardsUpdate(CheckingAccountCardsBE checkingAccountCard)
        {
            var parameters = new MySqlParameter[8];

            var sSQL = @"update checkingaccountcards
          set
            CardNumber = @p_cardNumber, CreationDate = @p_creationDate, Description = @p_description, Flow = @p_flow, FlowType = @p_flowType, Amount = @p_amount, ExpirationDate = @p_expirationDate
          Where Id = @p_id;";
            try
            {
                parameters[0] = new MySqlParameter("@p_id", checkingAccountCard.Id);
                parameters[1] = new MySqlParameter("@p_cardNumber", checkingAccountCard.CardNumber);
                parameters[2] = new MySqlParameter("@p_creationDate", checkingAccountCard.CreationDate);
                parameters[3] = new MySqlParameter("@p_description", checkingAccountCard.Description);
                parameters[4] = new MySqlParameter("@p_flow", checkingAccountCard.Flow);
                parameters[5] = new MySqlParameter("@p_flowType", checkingAccountCard.FlowType);
                parameters[6] = new MySqlParameter("@p_amount", checkingAccountCard.Amount);
                // Uses the same unset-date rule as the insert, so an entity whose ExpirationDate
                // is the default passes null for that column.
                if (checkingAccountCard.ExpirationDate == new DateTime(0001, 01, 01, 0, 0, 0))
                    parameters[7] = new MySqlParameter("@p_expirationDate", null);
                else
                    parameters[7] = new MySqlParameter("@p_expirationDate", checkingAccountCard.ExpirationDate);

                return ExecuteCommand(sSQL, parameters);
            }
            catch (Exception ex)
            {
                // Logged and rethrown, as in the insert.
                Utils.Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Deletes by Id alone; the entity's other fields are not read.
        /// </summary>
        public int CheckingAccountCardsDelete(CheckingAccountCardsBE checkingAccountCard)
        {
            var parameters = new MySqlParameter[1];

            var sSQL = @"delete from checkingaccountcards
          Where Id = @p_id;";

            try
            {
                parameters[0] = new MySqlParameter("@p_id", checkingAccountCard.Id);

                // Returns whatever ExecuteCommand returns for the delete.
                return ExecuteCommand(sSQL, parameters);
            }
            catch (Exception ex)
            {
                // Logged and rethrown, like the other writers.
                Utils.Log.Write(ex);
                throw ex;
            }
        }
    }
}
