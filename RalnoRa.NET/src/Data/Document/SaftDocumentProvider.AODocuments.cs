/*
 * Loads the headers of documents created in a date range, and the references between them, from
 * the document tables of the current database. GetAODocumentsBetween builds one UNION ALL query
 * over DocumentsHeaders, DocHeadersCanceled and DocumentsHeadersSub, filtered by the series
 * settings in xconfigdocumentsseries and by the caller's invoice types. It then copies each row
 * into a DocumentHeaderBE, rewriting some invoice-type codes and turning the numeric
 * source-billing value into a one-letter code. GetAODocumentsReferencesBetween runs a separate
 * query over documentsHeaders and documentsReferences and groups the referenced documents under
 * the string identifier of the referencing document. The two methods share no state and can be
 * called in any order; the first uses the _currentDb field and returns null on any failure, while
 * the second uses Db.CurrentDatabase and lets exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data.Document
{
    public partial class SaftDocumentProvider
    {
        /// <summary>
        /// Retrieves a list of all AO documents created during a given period
        /// </summary>
        /// <param name="StartDate">Period start date</param>
        /// <param name="EndDate">Period end date</param>
        /// <param name="invoiceTypes">List containing the types of invoices that should appear in the results</param>
        /// <returns>List of AO documents</returns>
        public List<DocumentHeaderBE> GetAODocumentsBetween(DateTime StartDate, DateTime EndDate, string[] invoiceTypes)
        {
            // reader and currentDocument are declared outside the try so the catch block can still
            // close the reader and log which row was being mapped when the failure happened.
            DbDataReader reader = null;
            DocumentHeaderBE currentDocument = null;
            // In the query below, the money columns pass through round(x + 0.000000, 6), giving
            // six decimals. LoadPlaceDate and UnLoadPlaceDate fall back to CreationDate,
            // ATDocCodeId, StatusReason and EmissionReason fall back to '', and NumberCopies falls
            // back to 0. Those fields therefore reach the mapping code as values rather than NULL
            // whenever the source columns are NULL.
            string sql;
            List<DocumentHeaderBE> list;
            // Building the query, running it and mapping every row all happen inside this try. A
            // failure at any step, including a column alias missing from the result, ends in the
            // catch below with a null result rather than a partial list.
            try
            {
                // UNION ALL matches columns by position and the reader finds them by alias, so all
                // three SELECTs must keep the same columns in the same order. Anulado and Deleted
                // are literals: 1 for DocHeadersCanceled rows and 0 for the other tables. Dates
                // compare as whole days, inclusive at both ends. invoiceTypes entries are joined
                // with commas as written, so each must already be an SQL literal: an array holding
                // 'FT' and 'FR', quotes included, gives in ('FT','FR'). Although
                // xconfigdocumentsseries is left-joined, a header with no matching series is still
                // dropped, because the WHERE conditions on series columns are not true for NULL.
                sql = $" Select" +
                      $"\t*" +
                      $" from" +
                      $"\t(SELECT" +
                      $"\t\t0 as Anulado," +
                      $"\t\t\tDB.Id," +
                      $"\t\t\tTerminal," +
                      $"\t\t\tSession," +
                      $"\t\t\tShift," +
                      $"\t\t\tSaleZoneAreaObjectId," +
                      $"\t\t\tSerieId," +
                      $"\t\t\t{DbUtil.CastToInt(_currentDb.DbType, "Number", 0)} + 0 as Number," +
                      $"\t\t\tTotalCustomers," +
                      $"\t\t\tOsDate," +
                      $"\t\t\tCreationDate," +
                      $"\t\t\tCreationUserId," +
                      $"\t\t\tCloseUserId," +
                      $"\t\t\tCloseDate," +
                      $"\t\t\tEntityKeyId," +
                      $"\t\t\tEntityDescription," +
                      $"\t\t\tEntityAddress," +
                      $"\t\t\tEntityPostalCode," +
                      $"\t\t\tEntityCity," +
                      $"\t\t\tEntityState," +
                      $"\t\t\tEntityVat," +
                      $"            EntityAddressId," +
                      $"            EntityCountry," +
                      $"\t\t\tCurrencyId," +
                      $"\t\t\tCurrencyRate," +
                      $"\t\t\tDiscount," +
                      $"\t\t\tround((DiscountValue + 0.000000), 6) as DiscountValue," +
                      $"\t\t\tround((RoundValue + 0.000000), 6) as RoundValue," +
                      $"\t\t\tround((TotalIncome + 0.000000), 6) as TotalIncome," +
                      $"\t\t\tround((TotalTaxes + 0.000000), 6) as TotalTaxes," +
                      $"\t\t\tround((TotalDiscounts + 0.000000), 6) as TotalDiscounts," +
                      $"\t\t\tround((Total + 0.000000), 6) as Total," +
                      $"\t\t\tPaymentType," +
                      $"\t\t\tDocumentCopy," +
                      $"\t\t\t0 as Deleted," +
                      $"\t\t\tSignatureHashPT," +
                      $"\t\t\tSignatureVersionPT," +
                      $"\t\t\tSignatureStampPT," +
                      $"\t\t\tNumDocCX," +
                      $"\t\t\tSubTotalReference," +
                      $"\t\t\tDocReference," +
                      $"\t\t\tDocumentTypeId," +
                      $"\t\t\tInvoiceType," +
                      $"\t\t\tDueDate," +
                      $"\t\t\tifnull(LoadPlaceDate, Creationdate) as LoadPlaceDate," +
                      $"\t\t\tifnull(UnLoadPlaceDate, Creationdate) as UnLoadPlaceDate," +
                      $"\t\t\tLoadPlaceDescription," +
                      $"\t\t\tUnLoadPlaceDescription," +
                      $"\t\t\tCarrierDescription," +
                      $"\t\t\tDocumentKeyId as keyId," +
                      $"\t\t\tNumberPersons," +
                      $"\t\t\tHoldingTaxValue," +
                      $"\t\t\tTotalHoldingTaxes," +
                      $"\t\t\tDueValue," +
                      $"\t\t\tifnull(ATDocCodeId, '') as ATDocCodeId," +
                      $"\t\t\tifnull(StatusReason, '') as StatusReason," +
                      $"\t\t\tifnull(EmissionReason, '') as EmissionReason," +
                      $"\t\t\txconfigdocumentsseries.EACCode as EACCode," +
                      $"\t\t\tifnull(NumberCopies,0) as NumberCopies," +
                      $"\t\t\txconfigdocumentsseries.CashRegime as CashRegime," +
                      $"            xconfigdocumentsseries.SourceBilling as SourceBilling," +
                      $"            LineDiscountAmount," +
                      $"            PaidAmount," +
                      $"            AdvancementAmount," +
                      $"            TotalNetAmount," +
                      $"            TotalTaxAmount," +
                      $"            PaymentModeId," +
                      $"            HasTaxIncludedPrices" +
                      $"\tFROM" +
                      $"\t\tDocumentsHeaders as DB" +
                      $"\tleft join xconfigdocumentsseries on DB.SerieId = xconfigdocumentsseries.Id" +
                      $"\tWHERE" +
                      $"\t\t(date(DB.CreationDate) >= '{StartDate:yyyy-MM-dd}')" +
                      $"\t\tand (date(DB.CreationDate) <= '{EndDate:yyyy-MM-dd}')" +
                      $"            and xconfigdocumentsseries.sourcebilling <> {(int)DocumentSourceBilling.WorkOrder}" +
                      $"           and xconfigdocumentsseries.certificationnumber = {Constant.SoftwareCertificateNumber} " +
                      $"\t\t\tand invoiceType in ({string.Join(",", invoiceTypes)})" +
                      $"UNION ALL SELECT" +
                      $"\t\t1 as Anulado," +
                      $"\t\t\tDB2.Id," +
                      $"\t\t\tTerminal," +
                      $"\t\t\tSession," +
                      $"\t\t\tShift," +
                      $"\t\t\tSaleZoneAreaObjectId," +
                      $"\t\t\tSerieId," +
                      $"\t\t\t{DbUtil.CastToInt(_currentDb.DbType, "Number", 0)} + 0 as Number," +
                      $"\t\t\tTotalCustomers," +
                      $"\t\t\tOsDate," +
                      $"\t\t\tCreationDate," +
                      $"\t\t\tCreationUserId," +
                      $"\t\t\tCloseUserId," +
                      $"\t\t\tCloseDate," +
                      $"\t\t\tEntityKeyId," +
                      $"\t\t\tEntityDescription," +
                      $"\t\t\tEntityAddress," +
                      $"\t\t\tEntityPostalCode," +
                      $"\t\t\tEntityCity," +
                      $"\t\t\tEntityState," +
                      $"\t\t\tEntityVat," +
                      $"            EntityAddressId," +
                      $"            EntityCountry," +
                      $"\t\t\tCurrencyId," +
                      $"\t\t\tCurrencyRate," +
                      $"\t\t\tDiscount," +
                      $"\t\t\tround((DiscountValue + 0.000000), 6) as DiscountValue," +
                      $"\t\t\tround((RoundValue + 0.000000), 6) as RoundValue," +
                      $"\t\t\tround((TotalIncome + 0.000000), 6) as TotalIncome," +
                      $"\t\t\tround((TotalTaxes + 0.000000), 6) as TotalTaxes," +
                      $"\t\t\tround((TotalDiscounts + 0.000000), 6) as TotalDiscounts," +
                      $"\t\t\tround((Total + 0.000000), 6) as Total," +
                      $"\t\t\tPaymentType," +
                      $"\t\t\tDocumentCopy," +
                      $"\t\t\t1 as Deleted," +
                      $"\t\t\tSignatureHashPT," +
                      $"\t\t\tSignatureVersionPT," +
                      $"\t\t\tSignatureStampPT," +
                      $"\t\t\tNumDocCX," +
                      $"\t\t\tSubTotalReference," +
                      $"\t\t\tDocReference," +
                      $"\t\t\tDocumentTypeId," +
                      $"\t\t\tInvoiceType," +
                      $"\t\t\tDueDate," +
                      $"\t\t\tifnull(LoadPlaceDate, Creationdate) as LoadPlaceDate," +
                      $"\t\t\tifnull(UnLoadPlaceDate, Creationdate) as UnLoadPlaceDate," +
                      $"\t\t\tLoadPlaceDescription," +
                      $"\t\t\tUnLoadPlaceDescription," +
                      $"\t\t\tCarrierDescription," +
                      $"\t\t\tDocumentKeyId as keyId," +
                      $"\t\t\tNumberPersons," +
                      $"\t\t\tHoldingTaxValue," +
                      $"\t\t\tTotalHoldingTaxes," +
                      $"\t\t\tDueValue," +
                      $"\t\t\tifnull(ATDocCodeId, '') as ATDocCodeId," +
                      $"\t\t\tifnull(StatusReason, '') as StatusReason," +
                      $"\t\t\tifnull(EmissionReason, '') as EmissionReason," +
                      $"\t\t\txconfigdocumentsseries.EACCode as EACCode," +
                      $"\t\t\tifnull(NumberCopies,0) as NumberCopies," +
                      $"\t\t\txconfigdocumentsseries.CashRegime as CashRegime," +
                      $"            xconfigdocumentsseries.SourceBilling as SourceBilling," +
                      $"            LineDiscountAmount," +
                      $"            PaidAmount," +
                      $"            AdvancementAmount," +
                      $"            TotalNetAmount," +
                      $"            TotalTaxAmount," +
                      $"            PaymentModeId," +
                      $"            HasTaxIncludedPrices" +
                      $"\tfrom" +
                      $"\t\tDocHeadersCanceled as DB2" +
                      $"\tleft join xconfigdocumentsseries on DB2.SerieId = xconfigdocumentsseries.Id" +
                      $"\tWHERE" +
                      $"\t\t(date(DB2.CreationDate) >= '{StartDate:yyyy-MM-dd}')" +
                      $"\t\t\tand (date(DB2.CreationDate) <= '{EndDate:yyyy-MM-dd}')" +
                      $"            and xconfigdocumentsseries.sourcebilling <> {(int)DocumentSourceBilling.WorkOrder}" +
                      $"           and xconfigdocumentsseries.certificationnumber = {Constant.SoftwareCertificateNumber} " +
                      $"\t\t\tand invoiceType in ({string.Join(",", invoiceTypes)})" +
                      $"UNION ALL SELECT" +
                      $"\t\t0 as Anulado," +
                      $"\t\t\tDB3.Id," +
                      $"\t\t\tTerminal," +
                      $"\t\t\tSession," +
                      $"\t\t\tShift," +
                      $"\t\t\tSaleZoneAreaObjectId," +
                      $"\t\t\tSerieId," +
                      $"\t\t\t{DbUtil.CastToInt(_currentDb.DbType, "Number", 0)} + 0 as Number," +
                      $"\t\t\tTotalCustomers," +
                      $"\t\t\tOsDate," +
                      $"\t\t\tCreationDate," +
                      $"\t\t\tCreationUserId," +
                      $"\t\t\tCloseUserId," +
                      $"\t\t\tCloseDate," +
                      $"\t\t\tEntityKeyId," +
                      $"\t\t\tEntityDescription," +
                      $"\t\t\tEntityAddress," +
                      $"\t\t\tEntityPostalCode," +
                      $"\t\t\tEntityCity," +
                      $"\t\t\tEntityState," +
                      $"\t\t\tEntityVat," +
                      $"            EntityAddressId," +
                      $"            EntityCountry," +
                      $"\t\t\tCurrencyId," +
                      $"\t\t\tCurrencyRate," +
                      $"\t\t\tDiscount," +
                      $"\t\t\tround((DiscountValue + 0.000000), 6) as DiscountValue," +
                      $"\t\t\tround((RoundValue + 0.000000), 6) as RoundValue," +
                      $"\t\t\tround((TotalIncome + 0.000000), 6) as TotalIncome," +
                      $"\t\t\tround((TotalTaxes + 0.000000), 6) as TotalTaxes," +
                      $"\t\t\tround((TotalDiscounts + 0.000000), 6) as TotalDiscounts," +
                      $"\t\t\tround((Total + 0.000000), 6) as Total," +
                      $"\t\t\tPaymentType," +
                      $"\t\t\tDocumentCopy," +
                      $"\t\t\t0 as Deleted," +
                      $"\t\t\tSignatureHashPT," +
                      $"\t\t\tSignatureVersionPT," +
                      $"\t\t\tSignatureStampPT," +
                      $"\t\t\tNumDocCX," +
                      $"\t\t\tSubTotalReference," +
                      $"\t\t\tDocReference," +
                      $"\t\t\tDocumentTypeId," +
                      $"\t\t\tInvoiceType," +
                      $"\t\t\tDueDate," +
                      $"\t\t\tifnull(LoadPlaceDate, Creationdate) as LoadPlaceDate," +
                      $"\t\t\tifnull(UnLoadPlaceDate, Creationdate) as UnLoadPlaceDate," +
                      $"\t\t\tLoadPlaceDescription," +
                      $"\t\t\tUnLoadPlaceDescription," +
                      $"\t\t\tCarrierDescription," +
                      $"\t\t\tDocumentKeyId as keyId," +
                      $"\t\t\tNumberPersons," +
                      $"\t\t\tHoldingTaxValue," +
                      $"\t\t\tTotalHoldingTaxes," +
                      $"\t\t\tDueValue," +
                      $"\t\t\tifnull(ATDocCodeId, '') as ATDocCodeId," +
                      $"\t\t\tifnull(StatusReason, '') as StatusReason," +
                      $"\t\t\tifnull(EmissionReason, '') as EmissionReason," +
                      $"\t\t\txconfigdocumentsseries.EACCode as EACCode," +
                      $"\t\t\tifnull(NumberCopies,0) as NumberCopies," +
                      $"\t\t\txconfigdocumentsseries.CashRegime as CashRegime," +
                      $"            xconfigdocumentsseries.SourceBilling as SourceBilling," +
                      $"            LineDiscountAmount," +
                      $"            PaidAmount," +
                      $"            AdvancementAmount," +
                      $"            TotalNetAmount," +
                      $"            TotalTaxAmount," +
                      $"            PaymentModeId," +
                      $"            HasTaxIncludedPrices" +
                      $"\tfrom" +
                      $"\t\tDocumentsHeadersSub as DB3" +
                      $"\tleft join xconfigdocumentsseries on DB3.SerieId = xconfigdocumentsseries.Id" +
                      $"\tWHERE" +
                      $"\t\t(date(DB3.CreationDate) >= '{StartDate:yyyy-MM-dd}')" +
                      $"\t\t\tand (date(DB3.CreationDate) <= '{EndDate:yyyy-MM-dd}')" +
                      $"            and xconfigdocumentsseries.sourcebilling <> {(int)DocumentSourceBilling.WorkOrder}" +
                      $"           and xconfigdocumentsseries.certificationnumber = {Constant.SoftwareCertificateNumber} " +
                      $"\t\t\tand invoiceType in ({string.Join(",", invoiceTypes)})" +
                      $"\t) as querySaft " +
                      $" ORDER BY DocumentTypeId , Cast(SerieId as char) , {DbUtil.CastToInt(_currentDb.DbType, "Number", 0)}; ";

                // The list is created before the query runs, so a query that finds no rows yields
                // an empty list; null is kept for failures. Rows arrive in the ORDER BY order:
                // DocumentTypeId, then SerieId cast to text, then Number as an integer. Because
                // the series is compared as text, series 10 sorts before series 9 within one
                // document type. Numbers sort numerically, so number 9 precedes number 10.
                list = new List<DocumentHeaderBE>();
                // The using disposes the reader however the block is left. The result of
                // GetDataReader is checked for null on the next line, so a null reader is handled
                // the same way as an empty result.
                using (reader = _currentDb.GetDataReader(sql))
                {
                    // With no reader or no rows, the loop is skipped and the empty list created
                    // above is returned.
                    if (reader != null && reader.HasRows)
                    {
                        // Every column is copied with the same pattern. The code looks up the
                        // ordinal by alias and assigns the property only when the value is not
                        // DBNull, so a NULL column leaves the property at the default
                        // DocumentHeaderBE gives it.
                        while (reader.Read())
                        {
                            // A new header is made for each row, so no value carries over from the
                            // previous row when a column is NULL.
                            currentDocument = new DocumentHeaderBE();
                            // GetOrdinal is called again for every row. It throws when an alias is
                            // absent from the result, which sends control to the catch and makes
                            // the whole call return null.
                            int i_Id = reader.GetOrdinal("Id");

                            if (!reader.IsDBNull(i_Id))
                            {
                                // GetInt32 and the other typed getters throw if the provider
                                // cannot return the column as that type, and the catch then turns
                                // the whole call into null.
                                currentDocument.Id = reader.GetInt32(i_Id);
                            }

                            int i_Terminal = reader.GetOrdinal("Terminal");

                            if (!reader.IsDBNull(i_Terminal))
                            {
                                currentDocument.Terminal = reader.GetInt32(i_Terminal);
                            }

                            int i_Session = reader.GetOrdinal("Session");

                            if (!reader.IsDBNull(i_Session))
                            {
                                currentDocument.Session = reader.GetInt32(i_Session);
                            }

                            int i_Shift = reader.GetOrdinal("Shift");

                            if (!reader.IsDBNull(i_Shift))
                            {
                                currentDocument.Shift = reader.GetInt32(i_Shift);
                            }

                            int i_SaleZoneAreaObjectId = reader.GetOrdinal("SaleZoneAreaObjectId");

                            if (!reader.IsDBNull(i_SaleZoneAreaObjectId))
                            {
                                currentDocument.SaleZoneAreaObjectId = reader.GetInt32(i_SaleZoneAreaObjectId);
                            }

                            int i_SerieId = reader.GetOrdinal("SerieId");

                            if (!reader.IsDBNull(i_SerieId))
                            {
                                currentDocument.SerieId = reader.GetInt32(i_SerieId);
                            }

                            // Number is the query's DbUtil.CastToInt expression rather than the
                            // raw column, and it is read here with GetInt32.
                            int i_Number = reader.GetOrdinal("Number");

                            if (!reader.IsDBNull(i_Number))
                            {
                                currentDocument.Number = reader.GetInt32(i_Number);
                            }


                            int i_OsDate = reader.GetOrdinal("OsDate");

                            if (!reader.IsDBNull(i_OsDate))
                            {
                                currentDocument.OsDate = reader.GetDateTime(i_OsDate);
                            }

                            int i_CreationDate = reader.GetOrdinal("CreationDate");

                            if (!reader.IsDBNull(i_CreationDate))
                            {
                                // CreationDate is the column the date filter tests. It also
                                // supplies the fallback values for LoadPlaceDate and
                                // UnLoadPlaceDate.
                                currentDocument.CreationDate = reader.GetDateTime(i_CreationDate);
                            }

                            int i_CreationUserId = reader.GetOrdinal("CreationUserId");

                            if (!reader.IsDBNull(i_CreationUserId))
                            {
                                currentDocument.CreationUserId = reader.GetInt32(i_CreationUserId);
                            }

                            int i_CloseUserId = reader.GetOrdinal("CloseUserId");

                            if (!reader.IsDBNull(i_CloseUserId))
                            {
                                currentDocument.CloseUserId = reader.GetInt32(i_CloseUserId);
                            }

                            int i_CloseDate = reader.GetOrdinal("CloseDate");

                            if (!reader.IsDBNull(i_CloseDate))
                            {
                                currentDocument.CloseDate = reader.GetDateTime(i_CloseDate);
                            }

                            int i_EntityKeyId = reader.GetOrdinal("EntityKeyId");

                            if (!reader.IsDBNull(i_EntityKeyId))
                            {
                                currentDocument.EntityKeyId = reader.GetString(i_EntityKeyId);
                            }

                            int i_EntityDescription = reader.GetOrdinal("EntityDescription");

                            if (!reader.IsDBNull(i_EntityDescription))
                            {
                                currentDocument.EntityDescription = reader.GetString(i_EntityDescription);
                            }

                            int i_EntityAddress = reader.GetOrdinal("EntityAddress");

                            if (!reader.IsDBNull(i_EntityAddress))
                            {
                                currentDocument.EntityAddress = reader.GetString(i_EntityAddress);
                            }

                            int i_EntityPostalCode = reader.GetOrdinal("EntityPostalCode");

                            if (!reader.IsDBNull(i_EntityPostalCode))
                            {
                                currentDocument.EntityPostalCode = reader.GetString(i_EntityPostalCode);
                            }

                            int i_EntityCity = reader.GetOrdinal("EntityCity");

                            if (!reader.IsDBNull(i_EntityCity))
                            {
                                currentDocument.EntityCity = reader.GetString(i_EntityCity);
                            }

                            int i_EntityState = reader.GetOrdinal("EntityState");

                            if (!reader.IsDBNull(i_EntityState))
                            {
                                currentDocument.EntityState = reader.GetString(i_EntityState);
                            }

                            int i_EntityVat = reader.GetOrdinal("EntityVat");

                            if (!reader.IsDBNull(i_EntityVat))
                            {
                                currentDocument.EntityVat = reader.GetString(i_EntityVat);
                            }
                            int i_EntityAddressId = reader.GetOrdinal("EntityAddressId");

                            if (!reader.IsDBNull(i_EntityAddressId))
                            {
                                currentDocument.EntityAddressId = reader.GetInt32(i_EntityAddressId);
                            }

                            int i_EntityCountry = reader.GetOrdinal("EntityCountry");

                            if (!reader.IsDBNull(i_EntityCountry))
                            {
                                currentDocument.EntityCountry = reader.GetString(i_EntityCountry);
                            }

                            int i_CurrencyId = reader.GetOrdinal("CurrencyId");

                            if (!reader.IsDBNull(i_CurrencyId))
                            {
                                currentDocument.CurrencyId = reader.GetInt32(i_CurrencyId);
                            }

                            int i_CurrencyRate = reader.GetOrdinal("CurrencyRate");

                            if (!reader.IsDBNull(i_CurrencyRate))
                            {
                                currentDocument.CurrencyRate = reader.GetDecimal(i_CurrencyRate);
                            }

                            int i_Discount = reader.GetOrdinal("Discount");

                            if (!reader.IsDBNull(i_Discount))
                            {
                                currentDocument.Discount = reader.GetString(i_Discount);
                            }

                            // The decimals from DiscountValue through Total hold the six-decimal
                            // values rounded in the query. Later decimal columns such as
                            // HoldingTaxValue, DueValue and LineDiscountAmount are taken as
                            // stored, without that rounding.
                            int i_DiscountValue = reader.GetOrdinal("DiscountValue");

                            if (!reader.IsDBNull(i_DiscountValue))
                            {
                                currentDocument.DiscountValue = reader.GetDecimal(i_DiscountValue);
                            }

                            int i_RoundValue = reader.GetOrdinal("RoundValue");

                            if (!reader.IsDBNull(i_RoundValue))
                            {
                                currentDocument.RoundValue = reader.GetDecimal(i_RoundValue);
                            }

                            int i_TotalIncome = reader.GetOrdinal("TotalIncome");

                            if (!reader.IsDBNull(i_TotalIncome))
                            {
                                currentDocument.TotalIncome = reader.GetDecimal(i_TotalIncome);
                            }

                            int i_TotalTaxes = reader.GetOrdinal("TotalTaxes");

                            if (!reader.IsDBNull(i_TotalTaxes))
                            {
                                currentDocument.TotalTaxes = reader.GetDecimal(i_TotalTaxes);
                            }

                            int i_TotalDiscounts = reader.GetOrdinal("TotalDiscounts");

                            if (!reader.IsDBNull(i_TotalDiscounts))
                            {
                                currentDocument.TotalDiscounts = reader.GetDecimal(i_TotalDiscounts);
                            }

                            int i_Total = reader.GetOrdinal("Total");

                            if (!reader.IsDBNull(i_Total))
                            {
                                currentDocument.Total = reader.GetDecimal(i_Total);
                            }

                            int i_PaymentType = reader.GetOrdinal("PaymentType");

                            if (!reader.IsDBNull(i_PaymentType))
                            {
                                currentDocument.PaymentType = reader.GetInt32(i_PaymentType);
                            }

                            int i_DocumentCopy = reader.GetOrdinal("DocumentCopy");

                            if (!reader.IsDBNull(i_DocumentCopy))
                            {
                                currentDocument.DocumentCopy = reader.GetBoolean(i_DocumentCopy);
                            }

                            // Deleted comes from a literal in the query, not from a table column.
                            // It is set true only for rows taken from DocHeadersCanceled and false
                            // for rows from DocumentsHeaders and DocumentsHeadersSub.
                            int i_Deleted = reader.GetOrdinal("Deleted");

                            if (!reader.IsDBNull(i_Deleted))
                            {
                                currentDocument.Deleted = reader.GetBoolean(i_Deleted);
                            }

                            int i_TotalCustomers = reader.GetOrdinal("TotalCustomers");

                            if (!reader.IsDBNull(i_TotalCustomers))
                            {
                                currentDocument.TotalCustomers = reader.GetInt32(i_TotalCustomers);
                            }

                            int i_SignatureHashPT = reader.GetOrdinal("SignatureHashPT");

                            if (!reader.IsDBNull(i_SignatureHashPT))
                            {
                                currentDocument.SignatureHashPT = reader.GetString(i_SignatureHashPT);
                            }
                            int i_SignatureVersionPT = reader.GetOrdinal("SignatureVersionPT");

                            if (!reader.IsDBNull(i_SignatureVersionPT))
                            {
                                currentDocument.SignatureVersionPT = reader.GetInt32(i_SignatureVersionPT);
                            }

                            int i_SignatureStampPT = reader.GetOrdinal("SignatureStampPT");

                            if (!reader.IsDBNull(i_SignatureStampPT))
                            {
                                currentDocument.SignatureStampPT = reader.GetString(i_SignatureStampPT);
                            }

                            int i_NumDocCX = reader.GetOrdinal("NumDocCX");

                            if (!reader.IsDBNull(i_NumDocCX))
                            {
                                currentDocument.NumDocCX = reader.GetInt32(i_NumDocCX);
                            }

                            int i_SubTotalRefInternalCode = reader.GetOrdinal("SubTotalReference");

                            if (!reader.IsDBNull(i_SubTotalRefInternalCode))
                            {
                                currentDocument.SubTotalReference = reader.GetString(i_SubTotalRefInternalCode);
                            }

                            int i_DocRefInternalCode = reader.GetOrdinal("DocReference");

                            if (!reader.IsDBNull(i_DocRefInternalCode))
                            {
                                currentDocument.DocReference = reader.GetString(i_DocRefInternalCode);
                            }

                            int i_DocumentTypeId = reader.GetOrdinal("DocumentTypeId");

                            if (!reader.IsDBNull(i_DocumentTypeId))
                            {
                                // DocumentTypeId, together with SerieId and Number read earlier,
                                // is what the catch block logs to identify the failing row. If the
                                // failure comes before this line, the logged type is the
                                // property's default for the new object.
                                currentDocument.DocumentTypeId = reader.GetInt32(i_DocumentTypeId);

                            }

                            int i_DueDate = reader.GetOrdinal("DueDate");

                            if (!reader.IsDBNull(i_DueDate))
                            {
                                currentDocument.DueDate = reader.GetDateTime(i_DueDate);
                            }

                            // Because the query falls back to CreationDate, this branch runs for
                            // every row that has a CreationDate. LoadPlaceDate is left unset only
                            // when both columns are NULL, and the same holds for UnloadPlaceDate
                            // below.
                            int i_LoadPlaceDate = reader.GetOrdinal("LoadPlaceDate");

                            if (!reader.IsDBNull(i_LoadPlaceDate))
                            {
                                currentDocument.LoadPlaceDate = reader.GetDateTime(i_LoadPlaceDate);
                            }

                            int i_LoadPlaceDescription = reader.GetOrdinal("LoadPlaceDescription");

                            if (!reader.IsDBNull(i_LoadPlaceDescription))
                            {
                                currentDocument.LoadPlaceDescription = reader.GetString(i_LoadPlaceDescription);
                            }

                            int i_UnloadPlaceDate = reader.GetOrdinal("UnloadPlaceDate");

                            if (!reader.IsDBNull(i_UnloadPlaceDate))
                            {
                                currentDocument.UnloadPlaceDate = reader.GetDateTime(i_UnloadPlaceDate);
                            }

                            int i_UnloadPlaceDescription = reader.GetOrdinal("UnloadPlaceDescription");

                            if (!reader.IsDBNull(i_UnloadPlaceDescription))
                            {
                                currentDocument.UnloadPlaceDescription = reader.GetString(i_UnloadPlaceDescription);
                            }

                            int i_CarrierDescription = reader.GetOrdinal("CarrierDescription");

                            if (!reader.IsDBNull(i_CarrierDescription))
                            {
                                currentDocument.CarrierDescription = reader.GetString(i_CarrierDescription);
                            }

                            // The query renames DocumentKeyId to keyId, so the lookup uses that
                            // alias rather than the table column name.
                            int i_DocumentKeyId = reader.GetOrdinal("KeyId");

                            if (!reader.IsDBNull(i_DocumentKeyId))
                            {
                                currentDocument.DocumentKeyId = reader.GetString(i_DocumentKeyId);
                            }

                            // InvoiceType is read as stored and then rewritten into a smaller set
                            // of codes. The SQL filter ran on the stored codes, so invoiceTypes
                            // must name stored values such as FTF, not the rewritten ones.
                            int i_InvoiceType = reader.GetOrdinal("InvoiceType");
                            if (!reader.IsDBNull(i_InvoiceType))
                            {
                                currentDocument.InvoiceType = reader.GetString(i_InvoiceType);
                                // Codes not listed are kept unchanged. For example, a stored FSF
                                // becomes FT, VD becomes FR and PF becomes PP, while a stored FT
                                // stays FT. Several stored codes can therefore end up with the
                                // same InvoiceType in the result.
                                switch (currentDocument.InvoiceType)
                                {
                                    case "ORC":
                                        currentDocument.InvoiceType = "OR";
                                        break;
                                    case "FRF":
                                    case "VD":
                                    case "VDF":
                                        currentDocument.InvoiceType = "FR";
                                        break;
                                    case "FPF":
                                    case "PF":
                                        currentDocument.InvoiceType = "PP";
                                        break;
                                    case "FTF":
                                    case "FSF":
                                        currentDocument.InvoiceType = "FT";
                                        break;
                                    case "NCF":
                                        currentDocument.InvoiceType = "NC";
                                        break;
                                    case "NDF":
                                        currentDocument.InvoiceType = "ND";
                                        break;
                                    case "TVF":
                                        currentDocument.InvoiceType = "TV";
                                        break;
                                }
                            }

                            int i_NumberPersons = reader.GetOrdinal("NumberPersons");

                            if (!reader.IsDBNull(i_NumberPersons))
                            {
                                currentDocument.NumberPersons = reader.GetInt32(i_NumberPersons);
                            }

                            int i_HoldingTaxValue = reader.GetOrdinal("HoldingTaxValue");

                            if (!reader.IsDBNull(i_HoldingTaxValue))
                            {
                                currentDocument.HoldingTaxValue = reader.GetDecimal(i_HoldingTaxValue);
                            }

                            int i_TotalHoldingTaxes = reader.GetOrdinal("TotalHoldingTaxes");

                            if (!reader.IsDBNull(i_TotalHoldingTaxes))
                            {
                                currentDocument.TotalHoldingTaxes = reader.GetDecimal(i_TotalHoldingTaxes);
                            }

                            int i_DueValue = reader.GetOrdinal("DueValue");

                            if (!reader.IsDBNull(i_DueValue))
                            {
                                currentDocument.DueValue = reader.GetDecimal(i_DueValue);
                            }

                            int i_ATDocCodeId = reader.GetOrdinal("ATDocCodeId");

                            if (!reader.IsDBNull(i_ATDocCodeId))
                            {
                                // The query's ifnull turns NULL into '' for ATDocCodeId,
                                // StatusReason and EmissionReason. These three properties are
                                // therefore set to an empty string rather than left unset.
                                currentDocument.ATDocCodeId = reader.GetString(i_ATDocCodeId);
                            }

                            int i_StatusReason = reader.GetOrdinal("StatusReason");

                            if (!reader.IsDBNull(i_StatusReason))
                            {
                                currentDocument.StatusReason = reader.GetString(i_StatusReason);
                            }

                            int i_EmissionReason = reader.GetOrdinal("EmissionReason");

                            if (!reader.IsDBNull(i_EmissionReason))
                            {
                                currentDocument.EmissionReason = reader.GetString(i_EmissionReason);
                            }

                            // EACCode, CashRegime and SourceBilling are columns of the joined
                            // series row, so every header of the same series gets the same values
                            // for them.
                            int i_EACCode = reader.GetOrdinal("EACCode");

                            if (!reader.IsDBNull(i_EACCode))
                            {
                                currentDocument.EACCode = reader.GetString(i_EACCode);
                            }

                            int i_NumberCopies = reader.GetOrdinal("NumberCopies");

                            if (!reader.IsDBNull(i_NumberCopies))
                            {
                                currentDocument.NumberCopies = reader.GetInt32(i_NumberCopies);
                            }

                            int i_CashRegime = reader.GetOrdinal("CashRegime");

                            if (!reader.IsDBNull(i_CashRegime))
                            {
                                currentDocument.CashRegime = reader.GetInt32(i_CashRegime);
                            }

                            // SourceBilling comes from the joined series and is turned into a
                            // letter instead of being copied. Series whose value equals
                            // DocumentSourceBilling.WorkOrder never reach this line, because the
                            // query filters them out.
                            int i_SourceBilling = reader.GetOrdinal("SourceBilling");
                            if (!reader.IsDBNull(i_SourceBilling))
                            {
                                int sourceBilling = reader.GetInt32(i_SourceBilling);
                                // Only 1, 2 and 3 are recognised. For example, SourceBilling 3
                                // gives M, 1 gives I, and 0 or 4 falls to the default and gives P.
                                switch (sourceBilling)
                                {
                                    case 2:
                                    case 3:
                                        currentDocument.SourceBilling = "M";
                                        break;
                                    case 1:
                                        currentDocument.SourceBilling = "I";
                                        break;
                                    default:
                                        currentDocument.SourceBilling = "P";
                                        break;
                                }

                            }
                            else
                            {
                                // The NULL case gets the same P as the switch default.
                                // SourceBilling is therefore always set, unlike the other
                                // properties, which stay unset on NULL.
                                currentDocument.SourceBilling = "P";

                            }

                            int i_LineDiscountAmount = reader.GetOrdinal("LineDiscountAmount");
                            if (!reader.IsDBNull(i_LineDiscountAmount))
                            {
                                currentDocument.LineDiscountAmount = reader.GetDecimal(i_LineDiscountAmount);
                            }

                            int i_PaidAmount = reader.GetOrdinal("PaidAmount");
                            if (!reader.IsDBNull(i_PaidAmount))
                            {
                                currentDocument.PaidAmount = reader.GetDecimal(i_PaidAmount);
                            }

                            int i_AdvancementAmount = reader.GetOrdinal("AdvancementAmount");
                            if (!reader.IsDBNull(i_AdvancementAmount))
                            {
                                currentDocument.AdvancementAmount = reader.GetDecimal(i_AdvancementAmount);
                            }

                            int i_TotalNetAmount = reader.GetOrdinal("TotalNetAmount");
                            if (!reader.IsDBNull(i_TotalNetAmount))
                            {
                                currentDocument.TotalNetAmount = reader.GetDecimal(i_TotalNetAmount);
                            }

                            int i_TotalTaxAmount = reader.GetOrdinal("TotalTaxAmount");
                            if (!reader.IsDBNull(i_TotalTaxAmount))
                            {
                                currentDocument.TotalTaxAmount = reader.GetDecimal(i_TotalTaxAmount);
                            }

                            int i_PaymentModeId = reader.GetOrdinal("PaymentModeId");
                            if (!reader.IsDBNull(i_PaymentModeId))
                            {
                                currentDocument.PaymentModeId = reader.GetInt32(i_PaymentModeId);
                            }

                            int i_HasTaxIncludedPrices = reader.GetOrdinal("HasTaxIncludedPrices");
                            if (!reader.IsDBNull(i_HasTaxIncludedPrices))
                            {
                                currentDocument.HasTaxIncludedPrices = reader.GetBoolean(i_HasTaxIncludedPrices);
                            }

                            // The header is added only after every column has been read, so a row
                            // that fails partway never enters the list. The list is dropped in
                            // that case anyway, because the catch returns null.
                            list.Add(currentDocument);
                        }

                        // The reader is closed explicitly before returning, and the enclosing
                        // using disposes it again on exit.
                        if (!reader.IsClosed)
                        {
                            reader.Close();
                            reader.Dispose();
                        }

                        return list;
                    }
                    else
                    {
                        return list;
                    }
                }
            }
            catch (Exception ex)
            {
                // reader can be reached here because it was declared outside the try. It is closed
                // only if it exists and is still open, so a failure before GetDataReader returned,
                // for example while building the query, skips this step.
                if (reader != null && !reader.IsClosed)
                {
                    reader.Close();
                    reader.Dispose();
                }

                // The exception is logged first, then the identity of the row being mapped. For a
                // row with DocumentTypeId 3, SerieId 7 and Number 120, the second line reads
                // LastDocument:3 7/120. currentDocument is null only if the failure happened
                // before the first row was created, and then only the exception is logged.
                Log.Write(ex);
                if (currentDocument != null)
                    Log.Write("LastDocument:" + currentDocument.DocumentTypeId + " " +
                              currentDocument.SerieId + "/" + currentDocument.Number);

                // Null signals failure. Callers must tell it apart from an empty list, which means
                // the query ran and found nothing.
                return null;
            }
        }

        /// <summary>
        /// Retrieves all document references (HAS REFERENCE TO) for all AO documents created during a given period
        /// </summary>
        /// <param name="StartDate">Period start date</param>
        /// <param name="EndDate">Period end date</param>
        /// <param name="invoiceTypes">List containing the types of invoices that should appear in the results</param>
        /// <returns>Dictionary of lists of references</returns>
        public Dictionary<string, List<DocumentIdentifier>> GetAODocumentsReferencesBetween(DateTime StartDate, DateTime EndDate, string[] invoiceTypes)
        {
            // The dictionary is created up front, so the method returns an empty dictionary, never
            // null, when nothing matches. There is no try/catch here, so a failure in the query or
            // while reading a row reaches the caller.
            var references = new Dictionary<string, List<DocumentIdentifier>>();

            // dh is the referencing document (the destination of the relation), and dh1 is the
            // document referred to (the origin). Only relations of type ReferenceOrigin are kept.
            // The same work-order, certificate and invoice-type filters are applied to the
            // referencing document's series. The same quoting rule for invoiceTypes applies as in
            // GetAODocumentsBetween. Both sides join documentsHeaders only, so references from or
            // to rows in the cancelled or partial tables do not appear here. GROUP BY on the
            // referencing document's guid plus the origin's identity collapses repeated relation
            // rows, so each referenced document is listed once per referencing document. There is
            // no ORDER BY, so the order of references within a list is whatever order the database
            // returns.
            string sql = $@"SELECT 
                                dh.DocumentTypeId as docId,
                                dh.SerieId as docSerieId,
                                dh.Number as docNumber,
                                dh1.DocumentTypeId,
                                dh1.SerieId,
                                dh1.Number,
                                dh1.creationDate
                            FROM
                                documentsHeaders AS dh
                                    INNER JOIN
                                documentsReferences AS dr ON dh.guid = dr.destinationDocumentGuid
                                    INNER JOIN
                                documentsHeaders AS dh1 ON dr.OriginDocumentGuid = dh1.guid
                                    INNER JOIN
	                            xconfigdocumentsseries ON dh.SerieId = xconfigdocumentsseries.Id
                            WHERE
                                dr.RelationType = {(int)DocumentRelationType.ReferenceOrigin} AND
                                date(dh.CreationDate) >= date(@startDate) and 
                                date(dh.CreationDate) <= date(@endDate) and 
                                xconfigdocumentsseries.sourcebilling <> {(int)DocumentSourceBilling.WorkOrder} and 
                                xconfigdocumentsseries.certificationnumber = {Constant.SoftwareCertificateNumber} and 
                                dh.invoiceType in ({string.Join(",", invoiceTypes)})
                            GROUP BY dh.Guid , dh1.DocumentTypeId , dh1.SerieId , dh1.Number , dh1.creationDate;";

            // The dates are passed as parameters and cut to whole days with date() in SQL, so the
            // range is inclusive as in GetAODocumentsBetween. The invoice types are still written
            // into the query text.
            DbParameter[] param =
            {
                Db.CurrentDatabase.CreateParameter("@startDate", StartDate),
                Db.CurrentDatabase.CreateParameter("@endDate", EndDate)
            };
            // The query runs on Db.CurrentDatabase, not on the _currentDb field used by
            // GetAODocumentsBetween. A null table is handled the same way as an empty one.
            DataTable data = Db.CurrentDatabase.GetDataTable(sql, param);

            if (data != null && data.Rows.Count > 0)
            {
                foreach (DataRow row in data.Rows)
                {
                    // parentDoc identifies the referencing document from the docId, docSerieId and
                    // docNumber aliases. Field<int> throws on DBNull or on a value that is not an
                    // Int32, and nothing in this method catches that exception.
                    var parentDoc =
                        new DocumentIdentifier(row.Field<int>("docId"), row.Field<int>("docSerieId"),
                                               row.Field<int>("docNumber"));

                    // reference identifies the document referred to, using the unaliased columns.
                    // Its CreationDate keeps only the date part, so a document created at any hour
                    // of a day gets midnight of that day.
                    var reference = new DocumentIdentifier(row.Field<int>("DocumentTypeId"),
                                                           row.Field<int>("SerieId"), row.Field<int>("Number"))
                    { CreationDate = row.Field<DateTime>("creationDate").Date };

                    // Lists are created on first use and keyed by parentDoc.StringIdentifier, so
                    // all rows whose referencing document gives the same identifier share one
                    // list. After the GROUP BY, a referencing document with two distinct
                    // references yields two rows, and so one key holding two entries.
                    if (!references.ContainsKey(parentDoc.StringIdentifier))
                        references.Add(parentDoc.StringIdentifier, new List<DocumentIdentifier>());

                    references[parentDoc.StringIdentifier].Add(reference);
                }
            }

            // Each key maps to a non-empty list, since a key is only added together with its first
            // reference.
            return references;
        }

    }
}
