/*
 * Reads document data for a SAF-T export from the one database wrapper held in _currentDb, which a
 * constructor sets and every method shares. GetNegativeLines and GetAllAdvancementOriginReferences
 * each run one parameterised query and turn the rows into small identifiers.
 * GetAllDocumentHeaderBetween builds one large text query over issued, cancelled and manually
 * entered headers, narrows it by certification number, and maps each row field by field into a
 * DocumentHeaderBE. GetAllWorkingDocuments only picks a quoted list of working-document types by
 * SAF-T version and hands it on to GetAllDocumentsHeadersForSAFT. In the three reading methods,
 * errors from running the query and reading rows are caught and logged: the first two keep their
 * partial results, and the header reader returns null.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Entities;
using System.Data;
using RalnoRa.Entities.CommonStructures;
using RalnoRa.Utils;
using System.Data.Common;
using System.Linq;

namespace RalnoRa.Data.Document
{
    public partial class SaftDocumentProvider
    {
        
        /// <summary>
        /// Every method uses this field. It is readonly, so the provider stays on the same database
        /// for its whole lifetime and cannot be pointed at another one after construction.
        /// </summary>
        private readonly DbUniversal _currentDb;

     
        /// <summary>
        /// Uses whatever database is current at construction time, and it is not looked up again
        /// later.
        /// </summary>
        public SaftDocumentProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        /// <summary>
        /// The given wrapper is stored without a null check. With null, GetNegativeLines catches
        /// the failure and returns an empty list. GetAllAdvancementOriginReferences builds its
        /// parameters outside its try block, so there the exception reaches the caller.
        /// </summary>
        public SaftDocumentProvider(DbUniversal context)
        {
            _currentDb = context;
        }


        /// <summary>
        /// Get all the documents with negative lines issued on that period
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public List<NegativeLinesStruct> GetNegativeLines(DateTime startDate, DateTime endDate)
        {
            // Created before the try so that the catch can fall through to the final return with
            // whatever was added.
            List<NegativeLinesStruct> ret = new List<NegativeLinesStruct>();
            // Parameter creation is inside the try as well, so a failure at any step here is
            // logged and the list built so far is returned.
            try
            {
                // The names must match @p_startDate and @p_endDate in the SQL. Formatting keeps
                // only the day. A start value of 18:30 on some day still includes that whole day
                // from midnight, and an end value of 00:00 still includes its whole day, because
                // both sides are compared on date(closedate).
                DbParameter[] prms = new DbParameter[] {
                _currentDb.CreateParameter("@p_startDate", startDate.ToString("yyyy-MM-dd")),
                _currentDb.CreateParameter("@p_endDate", endDate.ToString("yyyy-MM-dd"))
                };

                // Documents are chosen by the date part of CloseDate, inclusive, with a negative
                // TotalNetAmount. The dates are passed as yyyy-MM-dd text to match date().
                String sql = "SELECT Number, " +
                             "\tSerieId, " +
                             "\tDocumentTypeId " +
                             "\tFROM documentsbodys " +
                             "\tWHERE TotalNetAmount < 0 " +
                             "   AND " +
                             "   date(closedate) >= @p_startDate " +
                             "   AND " +
                             "   date(closedate) <= @p_endDate;";

                // The column names read in the loop below must match the SELECT list: Number,
                // SerieId and DocumentTypeId.
                DataTable dataTable = _currentDb.GetDataTable(sql, prms);

                // A null table or a table with no rows leaves ret empty, so the caller gets an
                // empty list, not null, in both cases.
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    foreach (DataRow row in dataTable.Rows)
                    {
                        NegativeLinesStruct line = new NegativeLinesStruct();

                        // A NULL column leaves the struct field at its default of 0.
                        if (!row.IsNull("DocumentTypeId"))
                        {
                            // The value goes through ToString before Convert.ToInt32, so any
                            // provider type whose text is a whole number works. Text such as
                            // "12.5" throws FormatException, which ends the loop and returns the
                            // rows added before it.
                            line.DocumentTypeId = Convert.ToInt32(row["DocumentTypeId"].ToString());
                        }
                        if (!row.IsNull("SerieId"))
                        {
                            line.SerieId = Convert.ToInt32(row["SerieId"].ToString());
                        }
                        if (!row.IsNull("Number"))
                        {
                            line.Number = Convert.ToInt32(row["Number"].ToString());
                        }

                        // Rows are added as read, with no removal of repeats. The same Number,
                        // SerieId and DocumentTypeId can therefore appear more than once when
                        // several matching documentsbodys rows share them.
                        ret.Add(line);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
            // After an error, the rows already read are still returned, and the error is only
            // logged.
            return ret;
        }

        /// <summary>
        /// Get all associations from a document to a document reference
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public Dictionary<int, DocumentIdentifier> GetAllAdvancementOriginReferences(DateTime startDate, DateTime endDate)
        {
            // Keyed by the destination header's Id. The value names the origin header by type,
            // series and number.
            Dictionary<int, DocumentIdentifier> references = new Dictionary<int, DocumentIdentifier>();
            // Only references of the Advancement relation type are read, filtered on the date part
            // of the destination document's CreationDate, inclusive.
            var sql = @"SELECT 
    orig.DocumentTypeId,
    orig.Serieid,
    orig.Number,
    dest.Id
FROM
    documentsReferences AS refs
        INNER JOIN
    documentsheaders AS orig ON orig.Guid = refs.origindocumentguid
        INNER JOIN
    documentsheaders AS dest ON dest.Guid = refs.DestinationDocumentGuid
WHERE
    refs.relationType = @relationType
        AND DATE(dest.CreationDate) BETWEEN DATE(@startDate) AND DATE(@enddate);";
            // Built outside the try, so a failure here is not logged and reaches the caller.
            // Unlike GetNegativeLines, the dates are passed as DateTime values, and DATE() on both
            // sides of BETWEEN drops the time, so both ends are inclusive whole days.
            DbParameter[] prms = new DbParameter[] {
                _currentDb.CreateParameter("@startDate", startDate),
                _currentDb.CreateParameter("@enddate", endDate),
                _currentDb.CreateParameter("@relationType", DocumentRelationType.Advancement),
                };

            try
            {
                // A null table from GetDataTable would throw on .Rows. The catch would log that
                // exception and leave the dictionary empty.
                foreach (DataRow row in _currentDb.GetDataTable(sql, prms).Rows)
                {
                    // Each part of the origin identifier is read through GetValueOrFallback<int>
                    // by column name. The names Serieid and Id must stay as written in the SELECT.
                    var docId = new DocumentIdentifier
                    {
                        Type = row.GetValueOrFallback<int>("DocumentTypeId"),
                        Series = row.GetValueOrFallback<int>("Serieid"),
                        Number = row.GetValueOrFallback<int>("Number"),
                    };
                    // The key is the id of the destination document. A second origin for the same
                    // destination is skipped, so the first origin read is kept and later rows are
                    // still read.
                    var destinationId = row.GetValueOrFallback<int>("Id");
                    if (!references.ContainsKey(destinationId))
                    {
                        references.Add(destinationId, docId);
                    }
                }

               
            }
            catch (Exception ex)
            {
                // Entries added before the failure stay in the dictionary and are returned.
                Log.Write(ex);
            }

            return references;
        }

        /// <summary>
        /// Get list of DocumentsHeaderBE of all the documents that occurred in that period
        /// </summary>
        /// <param name="StartDate">Initial date</param>
        /// <param name="EndDate">End Date</param>
        /// <returns>A list of document headers</returns>
        public List<DocumentHeaderBE> GetAllDocumentHeaderBetween(DateTime StartDate, DateTime EndDate, List<string> certificationNumbers)
        {
            // Declared outside the try so that the catch can close a reader that was still open
            // when the exception occurred.
            DbDataReader dr = null;
            // Holds the header currently being filled. It stays null until the first row is read,
            // so the catch logs the extra line only when at least one row was reached.
            DocumentHeaderBE lastDocument = null;
            // In every branch, the date limits are written into the SQL as yyyy-MM-dd literals and
            // compared with the date part of CreationDate, so both ends are inclusive whole days.
            // Series whose sourcebilling equals SoftIluminacao are excluded, and only the invoice
            // types FT, VD, NC, ND, FS and FR are kept. Money columns come back through round(...
            // + 0.000000, 6), giving six decimal places. Number comes back through
            // DbUtil.CastToInt for the current database type, so it reads as an integer.
            try
            {
                // Three sources are merged with UNION ALL: issued headers, cancelled headers
                // (Anulado and Deleted forced to 1) and manually entered headers (Anulado and
                // Deleted forced to 0). Each branch must keep the same column list in the same
                // order, or the UNION fails.
                String sql = " Select   " +
                            "\t*  " +
                            "from  \t(SELECT   " +
                            "\t\t0 as Anulado,  \t\t\tDB.Id,  \t\t\tTerminal,  \t\t\tSession,  \t\t\tShift,  \t\t\tSaleZoneAreaObjectId,  \t\t\tSerieId,  \t\t\t" + DbUtil.CastToInt(_currentDb.DbType, "Number", 0) + " + 0 as Number,  " +
                            "\t\t\tTotalCustomers,  \t\t\tOsDate,  \t\t\tCreationDate,  \t\t\tCreationUserId,  \t\t\tCloseUserId,  \t\t\tCloseDate,  \t\t\tEntityKeyId,  \t\t\tEntityDescription,  " +
                            "\t\t\tEntityAddress,  \t\t\tEntityPostalCode,  \t\t\tEntityCity,  \t\t\tEntityState,  \t\t\tEntityVat, " +
                            "           EntityAddressId, " +
                            "           EntityCountry,  \t\t\tCurrencyId,  " +
                            "\t\t\tCurrencyRate,  \t\t\tDiscount,  \t\t\tround((DiscountValue + 0.000000), 6) as DiscountValue,  " +
                            "\t\t\tround((RoundValue + 0.000000), 6) as RoundValue,  \t\t\tround((TotalIncome + 0.000000), 6) as TotalIncome,  " +
                            "\t\t\tround((TotalTaxes + 0.000000), 6) as TotalTaxes,  \t\t\tround((TotalDiscounts + 0.000000), 6) as TotalDiscounts,  " +
                            "\t\t\tround((Total + 0.000000), 6) as Total,  \t\t\tPaymentType,  \t\t\tDocumentCopy,  \t\t\t0 as Deleted,  \t\t\tSignatureHashPT,  " +
                            "\t\t\tSignatureVersionPT,  \t\t\tSignatureStampPT,  \t\t\tNumDocCX,  \t\t\tSubTotalReference,  \t\t\tDocReference,  " +
                            "\t\t\tDocumentTypeId,  \t\t\tInvoiceType,  \t\t\tDueDate,  \t\t\tifnull(LoadPlaceDate, Creationdate) as LoadPlaceDate,  \t\t\tifnull(UnLoadPlaceDate, Creationdate) as UnLoadPlaceDate,  " +
                            "\t\t\tLoadPlaceDescription,  \t\t\tUnLoadPlaceDescription,  \t\t\tCarrierDescription,  \t\t\tDocumentKeyId as keyId,  \t\t\tNumberPersons,  " +
                            "\t\t\tHoldingTaxValue,  \t\t\tTotalHoldingTaxes,  \t\t\tDueValue,  \t\t\tifnull(ATDocCodeId, '') as ATDocCodeId,  " +
                            "\t\t\tifnull(StatusReason, '') as StatusReason,  \t\t\tifnull(EmissionReason, '') as EmissionReason,  \t\t\txconfigdocumentsseries.EACCode as EACCode,  " +
                            "\t\t\tifnull(NumberCopies,0) as NumberCopies,  \t\t\txconfigdocumentsseries.CashRegime as CashRegime,  " +
                            "           xconfigdocumentsseries.SourceBilling as SourceBilling, " +
                            "          LineDiscountAmount, " +
                            "           PaidAmount, " +
                            "           AdvancementAmount, " +
                            "           TotalNetAmount, " +
                            "           TotalTaxAmount, " +
                            "           PaymentModeId, " +
                            "           HasTaxIncludedPrices, " +
                            "           ATCUD " +
                            "\tFROM  DocumentsHeaders as DB  \tleft join xconfigdocumentsseries on DB.SerieId = xconfigdocumentsseries.Id  " +
                            "\tWHERE  \t\t(date(DB.CreationDate) >= '" + StartDate.ToString("yyyy-MM-dd") + "')  " +
                            "\t\tand (date(DB.CreationDate) <= '" + EndDate.ToString("yyyy-MM-dd") + "') " +
                            "           and xconfigdocumentsseries.sourcebilling <> " + (int) Document.DocumentSourceBilling.SoftIluminacao
                            + "           <<CERTIFICATIONNUMBER>>  " +
                            "\t\t\tand (invoiceType = 'FT' or invoicetype = 'VD'  " +
                            "\t\t\tor invoicetype = 'NC'  \t\t\tor invoicetype = 'ND'  " +
                            "\t\t\tor invoicetype = 'FS'  \t\t\tor invoicetype = 'FR') " +
                            "UNION ALL " +
                            "SELECT   " +
                            "\t\t1 as Anulado,  \t\t\tDB2.Id,  \t\t\tTerminal,  \t\t\tSession,  \t\t\tShift,  " +
                            "\t\t\tSaleZoneAreaObjectId,  \t\t\tSerieId,  \t\t\t" + DbUtil.CastToInt(_currentDb.DbType, "Number", 0) + " + 0 as Number,  " +
                            "\t\t\tTotalCustomers,  \t\t\tOsDate,  \t\t\tCreationDate,  \t\t\tCreationUserId,  \t\t\tCloseUserId,  " +
                            "\t\t\tCloseDate,  \t\t\tEntityKeyId,  \t\t\tEntityDescription,  \t\t" +
                            "\tEntityAddress,  \t\t\tEntityPostalCode,  \t\t\tEntityCity,  \t\t\tEntityState,  " +
                            "\t\t\tEntityVat, " +
                            "           EntityAddressId, " +
                            "           EntityCountry,  " +
                            "\t\t\tCurrencyId,  \t\t\tCurrencyRate,  " +
                            "\t\t\tDiscount,  \t\t\tround((DiscountValue + 0.000000), 6) as DiscountValue,  " +
                            "\t\t\tround((RoundValue + 0.000000), 6) as RoundValue,  \t\t\tround((TotalIncome + 0.000000), 6) as TotalIncome,  " +
                            "\t\t\tround((TotalTaxes + 0.000000), 6) as TotalTaxes,  \t\t\tround((TotalDiscounts + 0.000000), 6) as TotalDiscounts,  " +
                            "\t\t\tround((Total + 0.000000), 6) as Total,  \t\t\tPaymentType,  \t\t\tDocumentCopy,  \t\t\t1 as Deleted,  " +
                            "\t\t\tSignatureHashPT,  \t\t\tSignatureVersionPT,  \t\t\tSignatureStampPT,  \t\t\tNumDocCX,  \t\t\tSubTotalReference,  " +
                            "\t\t\tDocReference,  \t\t\tDocumentTypeId,  \t\t\tInvoiceType,  \t\t\tDueDate,  \t\t\tifnull(LoadPlaceDate, Creationdate) as LoadPlaceDate,  " +
                            "\t\t\tifnull(UnLoadPlaceDate, Creationdate) as UnLoadPlaceDate,  \t\t\tLoadPlaceDescription,  \t\t\tUnLoadPlaceDescription,  " +
                            "\t\t\tCarrierDescription,  \t\t\tDocumentKeyId as keyId,  \t\t\tNumberPersons,  \t\t\tHoldingTaxValue,  " +
                            "\t\t\tTotalHoldingTaxes,  \t\t\tDueValue,  \t\t\tifnull(ATDocCodeId, '') as ATDocCodeId,  " +
                            "\t\t\tifnull(StatusReason, '') as StatusReason,  \t\t\tifnull(EmissionReason, '') as EmissionReason,  " +
                            "\t\t\txconfigdocumentsseries.EACCode as EACCode,  \t\t\tifnull(NumberCopies,0) as NumberCopies,  " +
                            "\t\t\txconfigdocumentsseries.CashRegime as CashRegime, " +
                            "           xconfigdocumentsseries.SourceBilling as SourceBilling, " +
                            "          LineDiscountAmount, " +
                            "           PaidAmount, " +
                            "           AdvancementAmount, " +
                            "           TotalNetAmount, " +
                            "           TotalTaxAmount, " +
                            "           PaymentModeId, " +
                            "           HasTaxIncludedPrices, " +
                            "           ATCUD " +
                            "\tfrom  DocHeadersCanceled as DB2  \tleft join xconfigdocumentsseries on DB2.SerieId = xconfigdocumentsseries.Id  " +
                            "\tWHERE  \t\t(date(DB2.CreationDate) >= '" + StartDate.ToString("yyyy-MM-dd") + "')  " +
                            "\t\t\tand (date(DB2.CreationDate) <= '" + EndDate.ToString("yyyy-MM-dd") + "') " +
                            "           and xconfigdocumentsseries.sourcebilling <> " + (int) Document.DocumentSourceBilling.SoftIluminacao
                            + "           <<CERTIFICATIONNUMBER>>  " +
                            "\t\t\tand (invoiceType = 'FT' or invoicetype = 'VD'  \t\t\t" +
                            "or invoicetype = 'NC'  \t\t\tor invoicetype = 'ND'  \t\t\t" +
                            "or invoicetype = 'FS'  \t\t\tor invoicetype = 'FR') " +
                            "UNION ALL " +
                            "SELECT   " +
                            "\t\t0 as Anulado,  \t\t\tDB3.Id,  \t\t\tTerminal,  \t\t\tSession,  \t\t\tShift,  \t\t\tSaleZoneAreaObjectId,  " +
                            "\t\t\tSerieId,  \t\t\t" + DbUtil.CastToInt(_currentDb.DbType, "Number", 0) + " + 0 as Number,  \t\t\tTotalCustomers,  " +
                            "\t\t\tOsDate,  \t\t\tCreationDate,  \t\t\tCreationUserId,  \t\t\tCloseUserId,  \t\t\tCloseDate,  \t\t\tEntityKeyId,  " +
                            "\t\t\tEntityDescription,  \t\t\tEntityAddress,  \t\t\tEntityPostalCode,  \t\t\tEntityCity," +
                            "           EntityState,  " +
                            "           EntityVat," +
                            "           EntityAddressId," +
                            "           EntityCountry," +
                            "           CurrencyId,  \t\t\tCurrencyRate,  " +
                            "\t\t\tDiscount,  \t\t\tround((DiscountValue + 0.000000), 6) as DiscountValue,  " +
                            "\t\t\tround((RoundValue + 0.000000), 6) as RoundValue,  \t\t\tround((TotalIncome + 0.000000), 6) as TotalIncome,  " +
                            "\t\t\tround((TotalTaxes + 0.000000), 6) as TotalTaxes,  \t\t\tround((TotalDiscounts + 0.000000), 6) as TotalDiscounts,  " +
                            "\t\t\tround((Total + 0.000000), 6) as Total,  \t\t\tPaymentType,  " +
                            "\t\t\tDocumentCopy,  \t\t\t0 as Deleted,  \t\t\tSignatureHashPT,  \t\t\tSignatureVersionPT,  \t\t\tSignatureStampPT,  " +
                            "\t\t\tNumDocCX,  \t\t\tSubTotalReference,  \t\t\tDocReference,  \t\t\tDocumentTypeId,  \t\t\tInvoiceType,  " +
                            "\t\t\tDueDate,  \t\t\tifnull(LoadPlaceDate, Creationdate) as LoadPlaceDate,  " +
                            "\t\t\tifnull(UnLoadPlaceDate, Creationdate) as UnLoadPlaceDate," +
                            "\t\t\tLoadPlaceDescription,  \t\t\tUnLoadPlaceDescription,  \t\t\tCarrierDescription,  \t\t\tDocumentKeyId as keyId,  " +
                            "\t\t\tNumberPersons,  \t\t\tHoldingTaxValue,  \t\t\tTotalHoldingTaxes,  \t\t\tDueValue,  \t\t\tifnull(ATDocCodeId, '') as ATDocCodeId,  " +
                            "\t\t\tifnull(StatusReason, '') as StatusReason,  \t\t\tifnull(EmissionReason, '') as EmissionReason,  " +
                            "\t\t\txconfigdocumentsseries.EACCode as EACCode,  \t\t\tifnull(NumberCopies,0) as NumberCopies,  " +
                            "\t\t\txconfigdocumentsseries.CashRegime as CashRegime, " +
                            "           xconfigdocumentsseries.SourceBilling as SourceBilling, " +
                            "          LineDiscountAmount, " +
                            "           PaidAmount, " +
                            "           AdvancementAmount, " +
                            "           TotalNetAmount, " +
                            "           TotalTaxAmount, " +
                            "           PaymentModeId, " +
                            "           HasTaxIncludedPrices, " +
                            "           ATCUD " +
                            "\tfrom  DocHeadersManual as DB3  " +
                            "\tleft join xconfigdocumentsseries on DB3.SerieId = xconfigdocumentsseries.Id  \t" +
                            "WHERE  \t\t(date(DB3.CreationDate) >= '" + StartDate.ToString("yyyy-MM-dd") + "')  " +
                            "\t\t\tand (date(DB3.CreationDate) <= '" + EndDate.ToString("yyyy-MM-dd") + "') " +
                            "           and xconfigdocumentsseries.sourcebilling <> " + (int) Document.DocumentSourceBilling.SoftIluminacao
                            + "           <<CERTIFICATIONNUMBER>>  " +
                            "\t\t\tand (invoiceType = 'FT' or invoicetype = 'VD'  " +
                            "\t\t\tor invoicetype = 'NC'  \t\t\tor invoicetype = 'ND'  " +
                            "\t\t\tor invoicetype = 'FS'  \t\t\tor invoicetype = 'FR')) " +
                            "\t\t  as querySaft  " +
                            "ORDER BY DocumentTypeId , Cast(SerieId as char) , " +
                             DbUtil.CastToInt(_currentDb.DbType, "Number", 0) + "; ";


                // The <<CERTIFICATIONNUMBER>> placeholder appears once in each of the three
                // branches, and Replace fills all of them. A single number uses "=" and more than
                // one uses an IN list.
                if (certificationNumbers.Count == 1)
                {
                    // Only digits are spliced into the SQL. A value such as "12/AT" becomes 12.
                    sql = sql.Replace("<<CERTIFICATIONNUMBER>>", " and xconfigdocumentsseries.CertificationNumber = " + DigitsOnly(certificationNumbers[0]));

                }
                else
                {
                    // Two or more numbers become a comma-joined IN list of their digits, so "12"
                    // and "3/A" give IN (12,3). Every placeholder occurrence receives the same
                    // list.
                    sql = sql.Replace("<<CERTIFICATIONNUMBER>>", " and xconfigdocumentsseries.CertificationNumber IN (" + string.Join(",", certificationNumbers.Select(DigitsOnly)) + ")");
                }


                // The final ORDER BY sorts by DocumentTypeId, then by SerieId cast to text, then
                // by Number as an integer, and the list keeps that order. Series therefore sort as
                // text, so series 10 comes before series 2, while numbers sort by value, so 2
                // comes before 10.
                List<DocumentHeaderBE> documents = new List<DocumentHeaderBE>();

                // The using block disposes the reader whenever control leaves it, including
                // through either return below. A null reader is handled by the next check.
                using (dr = _currentDb.GetDataReader(sql))
                {
                    // A null reader or a result without rows returns the empty documents list.
                    if (dr != null && dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            // NULL columns are skipped, so the matching property keeps the value
                            // the new header starts with.
                            var documentHeader = new DocumentHeaderBE();
                            // The row being read is kept so that, if reading fails, the log can
                            // name the last document reached.
                            lastDocument = documentHeader;

                            // Every column below follows the same pattern. GetOrdinal finds the
                            // column by name and throws if the query has no such column, and the
                            // typed getter runs only when the value is not DBNull. A getter whose
                            // type does not match what the provider returns, such as GetInt32 on a
                            // text value, also throws. In either case the catch discards the whole
                            // list and returns null.
                            int ordinal = dr.GetOrdinal("Id");
                            if (!dr.IsDBNull(ordinal))
                            {
                                documentHeader.Id = dr.GetInt32(ordinal);
                            }

                            var columnOrdinal = dr.GetOrdinal("Terminal");
                            if (!dr.IsDBNull(columnOrdinal))
                            {
                                documentHeader.Terminal = dr.GetInt32(columnOrdinal);
                            }

                            var sessionOrdinal = dr.GetOrdinal("Session");
                            if (!dr.IsDBNull(sessionOrdinal))
                            {
                                documentHeader.Session = dr.GetInt32(sessionOrdinal);
                            }

                            var shiftOrdinal = dr.GetOrdinal("Shift");
                            if (!dr.IsDBNull(shiftOrdinal))
                            {
                                documentHeader.Shift = dr.GetInt32(shiftOrdinal);
                            }

                            var zoneAreaObjectOrdinal = dr.GetOrdinal("SaleZoneAreaObjectId");
                            if (!dr.IsDBNull(zoneAreaObjectOrdinal))
                            {
                                documentHeader.SaleZoneAreaObjectId = dr.GetInt32(zoneAreaObjectOrdinal);
                            }

                            // SerieId is the second sort key and is compared as text in the query,
                            // but here it is read as an integer.
                            var serieIdOrdinal = dr.GetOrdinal("SerieId");
                            if (!dr.IsDBNull(serieIdOrdinal))
                            {
                                documentHeader.SerieId = dr.GetInt32(serieIdOrdinal);
                            }

                            // Number was cast to an integer in every branch of the query, so
                            // GetInt32 reads a whole number here.
                            var numberOrdinal = dr.GetOrdinal("Number");
                            if (!dr.IsDBNull(numberOrdinal))
                            {
                                documentHeader.Number = dr.GetInt32(numberOrdinal);
                            }

                            var osDateOrdinal = dr.GetOrdinal("OsDate");
                            if (!dr.IsDBNull(osDateOrdinal))
                            {
                                documentHeader.OsDate = dr.GetDateTime(osDateOrdinal);
                            }

                            var creationDateOrdinal = dr.GetOrdinal("CreationDate");
                            if (!dr.IsDBNull(creationDateOrdinal))
                            {
                                // Every row passed the WHERE test on date(CreationDate), which a
                                // NULL would fail. This value is therefore always present and
                                // falls on one of the requested days.
                                documentHeader.CreationDate = dr.GetDateTime(creationDateOrdinal);
                            }

                            var creationUserIdOrdinal = dr.GetOrdinal("CreationUserId");
                            if (!dr.IsDBNull(creationUserIdOrdinal))
                            {
                                documentHeader.CreationUserId = dr.GetInt32(creationUserIdOrdinal);
                            }

                            var closeUserIdOrdinal = dr.GetOrdinal("CloseUserId");
                            if (!dr.IsDBNull(closeUserIdOrdinal))
                            {
                                documentHeader.CloseUserId = dr.GetInt32(closeUserIdOrdinal);
                            }

                            var closeDateIdOrdinal = dr.GetOrdinal("CloseDate");
                            if (!dr.IsDBNull(closeDateIdOrdinal))
                            {
                                documentHeader.CloseDate = dr.GetDateTime(closeDateIdOrdinal);
                            }

                            var entityKeyOrdinal = dr.GetOrdinal("EntityKeyId");
                            if (!dr.IsDBNull(entityKeyOrdinal))
                            {
                                // EntityKeyId is read as text, unlike the numeric ids above it.
                                documentHeader.EntityKeyId = dr.GetString(entityKeyOrdinal);
                            }

                            var entityDescriptionOrdinal = dr.GetOrdinal("EntityDescription");
                            if (!dr.IsDBNull(entityDescriptionOrdinal))
                            {
                                documentHeader.EntityDescription = dr.GetString(entityDescriptionOrdinal);
                            }

                            var entityAddressOrdinal = dr.GetOrdinal("EntityAddress");
                            if (!dr.IsDBNull(entityAddressOrdinal))
                            {
                                documentHeader.EntityAddress = dr.GetString(entityAddressOrdinal);
                            }

                            var entityPostalCodeOrdinal = dr.GetOrdinal("EntityPostalCode");
                            if (!dr.IsDBNull(entityPostalCodeOrdinal))
                            {
                                documentHeader.EntityPostalCode = dr.GetString(entityPostalCodeOrdinal);
                            }

                            var entityCityOrdinal = dr.GetOrdinal("EntityCity");
                            if (!dr.IsDBNull(entityCityOrdinal))
                            {
                                documentHeader.EntityCity = dr.GetString(entityCityOrdinal);
                            }

                            var entityStateOrdinal = dr.GetOrdinal("EntityState");
                            if (!dr.IsDBNull(entityStateOrdinal))
                            {
                                documentHeader.EntityState = dr.GetString(entityStateOrdinal);
                            }

                            var entityVatOrdinal = dr.GetOrdinal("EntityVat");
                            if (!dr.IsDBNull(entityVatOrdinal))
                            {
                                // Spaces around the VAT number are trimmed.
                                documentHeader.EntityVat = dr.GetString(entityVatOrdinal).Trim();
                            }

                            var entityAddressIdOrdinal = dr.GetOrdinal("EntityAddressId");
                            if (!dr.IsDBNull(entityAddressIdOrdinal))
                            {
                                documentHeader.EntityAddressId = dr.GetInt32(entityAddressIdOrdinal);
                            }

                            var entityCountryOrdinal = dr.GetOrdinal("EntityCountry");
                            if (!dr.IsDBNull(entityCountryOrdinal))
                            {
                                documentHeader.EntityCountry = dr.GetString(entityCountryOrdinal);
                            }

                            var currencyOrdinal = dr.GetOrdinal("CurrencyId");
                            if (!dr.IsDBNull(currencyOrdinal))
                            {
                                documentHeader.CurrencyId = dr.GetInt32(currencyOrdinal);
                            }

                            var currencyRateOrdinal = dr.GetOrdinal("CurrencyRate");
                            if (!dr.IsDBNull(currencyRateOrdinal))
                            {
                                documentHeader.CurrencyRate = dr.GetDecimal(currencyRateOrdinal);
                            }

                            var discountOrdinal = dr.GetOrdinal("Discount");
                            if (!dr.IsDBNull(discountOrdinal))
                            {
                                // Discount is read as text, while DiscountValue below is a decimal
                                // already rounded to six places by the query.
                                documentHeader.Discount = dr.GetString(discountOrdinal);
                            }

                            var discountValueOrdinal = dr.GetOrdinal("DiscountValue");
                            if (!dr.IsDBNull(discountValueOrdinal))
                            {
                                documentHeader.DiscountValue = dr.GetDecimal(discountValueOrdinal);
                            }

                            var roundValueOrdinal = dr.GetOrdinal("RoundValue");
                            if (!dr.IsDBNull(roundValueOrdinal))
                            {
                                documentHeader.RoundValue = dr.GetDecimal(roundValueOrdinal);
                            }

                            var totalIncomeOrdinal = dr.GetOrdinal("TotalIncome");
                            if (!dr.IsDBNull(totalIncomeOrdinal))
                            {
                                documentHeader.TotalIncome = dr.GetDecimal(totalIncomeOrdinal);
                            }

                            var totalTaxesOrdinal = dr.GetOrdinal("TotalTaxes");
                            if (!dr.IsDBNull(totalTaxesOrdinal))
                            {
                                documentHeader.TotalTaxes = dr.GetDecimal(totalTaxesOrdinal);
                            }

                            var totalDiscountOrdinal = dr.GetOrdinal("TotalDiscounts");
                            if (!dr.IsDBNull(totalDiscountOrdinal))
                            {
                                documentHeader.TotalDiscounts = dr.GetDecimal(totalDiscountOrdinal);
                            }

                            var totalOrdinal = dr.GetOrdinal("Total");
                            if (!dr.IsDBNull(totalOrdinal))
                            {
                                documentHeader.Total = dr.GetDecimal(totalOrdinal);
                            }

                            var paymentTypeOrdinal = dr.GetOrdinal("PaymentType");
                            if (!dr.IsDBNull(paymentTypeOrdinal))
                            {
                                documentHeader.PaymentType = dr.GetInt32(paymentTypeOrdinal);
                            }

                            var documentCopyOrdinal = dr.GetOrdinal("DocumentCopy");
                            if (!dr.IsDBNull(documentCopyOrdinal))
                            {
                                documentHeader.DocumentCopy = dr.GetBoolean(documentCopyOrdinal);
                            }

                            // Deleted is the constant 0 or 1 set in each query branch, so it is
                            // never NULL. A 1 marks rows taken from DocHeadersCanceled, the same
                            // rows that carry Anulado = 1. Anulado is selected by the query but is
                            // not read into the header.
                            var deletedOrdinal = dr.GetOrdinal("Deleted");
                            if (!dr.IsDBNull(deletedOrdinal))
                            {
                                documentHeader.Deleted = dr.GetBoolean(deletedOrdinal);
                            }

                            var totalCustomersOrdinal = dr.GetOrdinal("TotalCustomers");
                            if (!dr.IsDBNull(totalCustomersOrdinal))
                            {
                                documentHeader.TotalCustomers = dr.GetInt32(totalCustomersOrdinal);
                            }

                            var signatureHashOrdinal = dr.GetOrdinal("SignatureHashPT");
                            if (!dr.IsDBNull(signatureHashOrdinal))
                            {
                                documentHeader.SignatureHashPT = dr.GetString(signatureHashOrdinal);
                            }

                            var signatureVersionOrdinal = dr.GetOrdinal("SignatureVersionPT");
                            if (!dr.IsDBNull(signatureVersionOrdinal))
                            {
                                documentHeader.SignatureVersionPT = dr.GetInt32(signatureVersionOrdinal);
                            }

                            var signatureStampOrdinal = dr.GetOrdinal("SignatureStampPT");
                            if (!dr.IsDBNull(signatureStampOrdinal))
                            {
                                documentHeader.SignatureStampPT = dr.GetString(signatureStampOrdinal);
                            }


                            var numDocCxOrdinal = dr.GetOrdinal("NumDocCX");
                            if (!dr.IsDBNull(numDocCxOrdinal))
                            {
                                documentHeader.NumDocCX = dr.GetInt32(numDocCxOrdinal);
                            }

                            var subTotalReferenceOrdinal = dr.GetOrdinal("SubTotalReference");
                            if (!dr.IsDBNull(subTotalReferenceOrdinal))
                            {
                                documentHeader.SubTotalReference = dr.GetString(subTotalReferenceOrdinal);
                            }

                            var docReferenceOrdinal = dr.GetOrdinal("DocReference");
                            if (!dr.IsDBNull(docReferenceOrdinal))
                            {
                                documentHeader.DocReference = dr.GetString(docReferenceOrdinal);
                            }


                            // DocumentTypeId is the first sort key of the query, so headers of one
                            // type arrive together in the list.
                            var documentTypeIdOrdinal = dr.GetOrdinal("DocumentTypeId");
                            if (!dr.IsDBNull(documentTypeIdOrdinal))
                            {
                                documentHeader.DocumentTypeId = dr.GetInt32(documentTypeIdOrdinal);
                            }

                            var dueDateOrdinal = dr.GetOrdinal("DueDate");
                            if (!dr.IsDBNull(dueDateOrdinal))
                            {
                                documentHeader.DueDate = dr.GetDateTime(dueDateOrdinal);
                            }

                            // The query replaces a NULL LoadPlaceDate with CreationDate, so this
                            // check skips a row only when both are NULL. The same holds for
                            // UnLoadPlaceDate below.
                            var loadPlaceDateOrdinal = dr.GetOrdinal("LoadPlaceDate");
                            if (!dr.IsDBNull(loadPlaceDateOrdinal))
                            {
                                documentHeader.LoadPlaceDate = dr.GetDateTime(loadPlaceDateOrdinal);
                            }

                            var loadPlaceDescriptionOrdinal = dr.GetOrdinal("LoadPlaceDescription");
                            if (!dr.IsDBNull(loadPlaceDescriptionOrdinal))
                            {
                                documentHeader.LoadPlaceDescription = dr.GetString(loadPlaceDescriptionOrdinal);
                            }

                            // These lookups spell UnloadPlaceDate and UnloadPlaceDescription,
                            // while the query names are UnLoadPlaceDate and
                            // UnLoadPlaceDescription. They therefore rely on GetOrdinal matching
                            // names without regard to case, as the KeyId lookup further down does
                            // for its alias.
                            var unloadPlaceDateOrdinal = dr.GetOrdinal("UnloadPlaceDate");
                            if (!dr.IsDBNull(unloadPlaceDateOrdinal))
                            {
                                documentHeader.UnloadPlaceDate = dr.GetDateTime(unloadPlaceDateOrdinal);
                            }

                            var unloadPlaceDescriptionOrdinal = dr.GetOrdinal("UnloadPlaceDescription");
                            if (!dr.IsDBNull(unloadPlaceDescriptionOrdinal))
                            {
                                documentHeader.UnloadPlaceDescription = dr.GetString(unloadPlaceDescriptionOrdinal);
                            }

                            var carrierDescriptionOrdinal = dr.GetOrdinal("CarrierDescription");
                            if (!dr.IsDBNull(carrierDescriptionOrdinal))
                            {
                                documentHeader.CarrierDescription = dr.GetString(carrierDescriptionOrdinal);
                            }


                            // The column is read through the "keyId" alias that the query gives to
                            // DocumentKeyId.
                            var keyIdOrdinal = dr.GetOrdinal("KeyId");
                            if (!dr.IsDBNull(keyIdOrdinal))
                            {
                                documentHeader.DocumentKeyId = dr.GetString(keyIdOrdinal);
                            }


                            // The value read here is the stored type, which the query filter
                            // limits to FT, VD, NC, ND, FS or FR. It is replaced at the end of
                            // this row.
                            var invoiceTypeOrdinal = dr.GetOrdinal("InvoiceType");
                            if (!dr.IsDBNull(invoiceTypeOrdinal))
                            {
                                documentHeader.InvoiceType = dr.GetString(invoiceTypeOrdinal);
                            }

                            var numberPersonsOrdinal = dr.GetOrdinal("NumberPersons");
                            if (!dr.IsDBNull(numberPersonsOrdinal))
                            {
                                documentHeader.NumberPersons = dr.GetInt32(numberPersonsOrdinal);
                            }

                            var holdingTaxValueOrdinal = dr.GetOrdinal("HoldingTaxValue");
                            if (!dr.IsDBNull(holdingTaxValueOrdinal))
                            {
                                documentHeader.HoldingTaxValue = dr.GetDecimal(holdingTaxValueOrdinal);
                            }

                            var totalHoldingTaxesOrdinal = dr.GetOrdinal("TotalHoldingTaxes");
                            if (!dr.IsDBNull(totalHoldingTaxesOrdinal))
                            {
                                documentHeader.TotalHoldingTaxes = dr.GetDecimal(totalHoldingTaxesOrdinal);
                            }

                            var dueValueOrdinal = dr.GetOrdinal("DueValue");
                            if (!dr.IsDBNull(dueValueOrdinal))
                            {
                                documentHeader.DueValue = dr.GetDecimal(dueValueOrdinal);
                            }

                            // ifnull turns a NULL ATDocCodeId into an empty string in the query,
                            // so this value is never DBNull and a missing code arrives as "".
                            // StatusReason and EmissionReason below are handled the same way.
                            var atDocCodeIdOrdinal = dr.GetOrdinal("ATDocCodeId");
                            if (!dr.IsDBNull(atDocCodeIdOrdinal))
                            {
                                documentHeader.ATDocCodeId = dr.GetString(atDocCodeIdOrdinal);
                            }

                            var statusReasonOrdinal = dr.GetOrdinal("StatusReason");
                            if (!dr.IsDBNull(statusReasonOrdinal))
                            {
                                documentHeader.StatusReason = dr.GetString(statusReasonOrdinal);
                            }

                            var emissionReasonOrdinal = dr.GetOrdinal("EmissionReason");
                            if (!dr.IsDBNull(emissionReasonOrdinal))
                            {
                                documentHeader.EmissionReason = dr.GetString(emissionReasonOrdinal);
                            }

                            // EACCode, CashRegime and SourceBilling come from the series row
                            // joined on SerieId, not from the header tables.
                            var eacCodeOrdinal = dr.GetOrdinal("EACCode");
                            if (!dr.IsDBNull(eacCodeOrdinal))
                            {
                                documentHeader.EACCode = dr.GetString(eacCodeOrdinal);
                            }


                            // The query replaces a NULL NumberCopies with 0, so a header without a
                            // copies count gets 0 here.
                            var numberCopiesOrdinal = dr.GetOrdinal("NumberCopies");
                            if (!dr.IsDBNull(numberCopiesOrdinal))
                            {
                                documentHeader.NumberCopies = dr.GetInt32(numberCopiesOrdinal);
                            }

                            var cashRegimeOrdinal = dr.GetOrdinal("CashRegime");
                            if (!dr.IsDBNull(cashRegimeOrdinal))
                            {
                                documentHeader.CashRegime = dr.GetInt32(cashRegimeOrdinal);
                            }

                            // The query excludes series whose sourcebilling equals SoftIluminacao,
                            // so that value never reaches this mapping. A series stored as
                            // Advanced, for example, ends up with SourceBilling "I".
                            var sourceBillingOrdinal = dr.GetOrdinal("SourceBilling");
                            if (!dr.IsDBNull(sourceBillingOrdinal))
                            {
                                var sourceBilling = dr.GetInt32(sourceBillingOrdinal);
                                // InvoiceExpress and Unknown series map to "M", Advanced maps to
                                // "I" and every other value maps to "P".
                                if (sourceBilling == (int)DocumentSourceBilling.InvoiceExpress || sourceBilling == (int)DocumentSourceBilling.Unknown)
                                {
                                   
                                        documentHeader.SourceBilling = "M";
                                    
                                   
                                }
                                else if(sourceBilling == (int)DocumentSourceBilling.Advanced)
                                {
                                    documentHeader.SourceBilling = "I";
                                }
                                else
                                {
                                    documentHeader.SourceBilling = "P";
                                }
                            }
                            else
                            {
                                // A row with no matching series row, so a NULL SourceBilling,
                                // defaults to "P".
                                documentHeader.SourceBilling = documentHeader.SourceBilling = "P";
                            }


                            var lineDiscountAmountOrdinal = dr.GetOrdinal("LineDiscountAmount");
                            if (!dr.IsDBNull(lineDiscountAmountOrdinal))
                            {
                                documentHeader.LineDiscountAmount = dr.GetDecimal(lineDiscountAmountOrdinal);
                            }


                            var paidAmountOrdinal = dr.GetOrdinal("PaidAmount");
                            if (!dr.IsDBNull(paidAmountOrdinal))
                            {
                                documentHeader.PaidAmount = dr.GetDecimal(paidAmountOrdinal);
                            }


                            var advancemenAmountOrdinal = dr.GetOrdinal("AdvancementAmount");
                            if (!dr.IsDBNull(advancemenAmountOrdinal))
                            {
                                documentHeader.AdvancementAmount = dr.GetDecimal(advancemenAmountOrdinal);
                            }


                            var totalNetAmountOrdinal = dr.GetOrdinal("TotalNetAmount");
                            if (!dr.IsDBNull(totalNetAmountOrdinal))
                            {
                                documentHeader.TotalNetAmount = dr.GetDecimal(totalNetAmountOrdinal);
                            }


                            var totalTaxAmountOrdinal = dr.GetOrdinal("TotalTaxAmount");
                            if (!dr.IsDBNull(totalTaxAmountOrdinal))
                            {
                                documentHeader.TotalTaxAmount = dr.GetDecimal(totalTaxAmountOrdinal);
                            }


                            var paymentModeIdOrdinal = dr.GetOrdinal("PaymentModeId");
                            if (!dr.IsDBNull(paymentModeIdOrdinal))
                            {
                                documentHeader.PaymentModeId = dr.GetInt32(paymentModeIdOrdinal);
                            }

                            var hasTaxIncludedPricesOrdinal = dr.GetOrdinal("HasTaxIncludedPrices");
                            if (!dr.IsDBNull(hasTaxIncludedPricesOrdinal))
                            {
                                documentHeader.HasTaxIncludedPrices = dr.GetBoolean(hasTaxIncludedPricesOrdinal);
                            }

                            var atcudOrdinal = dr.GetOrdinal("ATCUD");
                            if (!dr.IsDBNull(atcudOrdinal))
                            {
                                // The ATCUD column is stored in DocumentSeriesId.
                                documentHeader.DocumentSeriesId = dr.GetString(atcudOrdinal);
                            }

                            // This must run after InvoiceType and DocumentTypeId are both read,
                            // because it replaces the stored type with the one exported.
                            documentHeader.InvoiceType = GetDocumentInvoiceTypeAT(documentHeader.InvoiceType, documentHeader.DocumentTypeId);

                            // Rows are added in the order the query's ORDER BY returns them, so
                            // callers receive the list already sorted.
                            documents.Add(documentHeader);

                        }

                        // The reader is closed and disposed here once every row has been read.
                        // Leaving the using block disposes it again, because the using statement
                        // does that on exit in any case.
                        if (!dr.IsClosed)
                        {
                            dr.Close();
                            dr.Dispose();
                        }

                        return documents;
                    }
                    else
                    {
                        // No rows gives an empty list, while a failure gives null, so callers must
                        // tell the two cases apart.
                        return documents;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception lands here, whether it comes from the SQL, from GetOrdinal or from
                // a typed getter. The reader is closed first if it was opened and is still open.
                if (dr != null && !dr.IsClosed)
                {
                    dr.Close();
                    dr.Dispose();
                }

                Log.Write(ex);
                if (lastDocument != null)
                {
                    // The line names the header last started, for example "LastDocument:3 7/125"
                    // for type 3, series 7, number 125. lastDocument is set before any column is
                    // read. A failure on a row's first columns therefore logs the ids that header
                    // started with, not the row's own values.
                    Log.Write("LastDocument:" + lastDocument.DocumentTypeId + " " + lastDocument.SerieId + "/" + lastDocument.Number);
                }

                // Any exception while reading drops every header read so far and returns null.
                return null;
            }
        }

        /// <summary>
        /// char.IsDigit accepts any Unicode decimal digit, not only 0 to 9. Every other character
        /// is dropped, including letters, slashes, spaces and quotes, so "AT-0042" gives "0042".
        /// </summary>
        private static string DigitsOnly(string value)
        {
            // A null value gives an empty string.
            return new string((value ?? string.Empty).Where(char.IsDigit).ToArray());
        }

        /// <summary>
        /// (Documentos de Trabalho)  Get list of DocumentsHeaderBE of all the documents that occurred in that period
        /// </summary>
        /// <param name="startDate">Initial date</param>
        /// <param name="endDate">End Date</param>
        /// <returns>A list of document headers</returns>
        public List<DocumentHeaderBE> GetAllWorkingDocuments(DateTime startDate, DateTime endDate, List<string> certificationNumbers, SaftPTVersion saftVersion)
        {
            // Holds SQL-ready text, already quoted and comma-separated, rather than a list.
            string docTypes;

            // SAF-T 1.04 takes its working-document types from the nature list, while other
            // versions use only CM, DC and FC. The types are quoted and comma-joined, for example
            // 'CM','DC','FC'.
            if (saftVersion == SaftPTVersion.Version_1_04)
            {

                // An empty nature list gives '' as the whole text, since string.Join of no items
                // is the empty string.
                docTypes = "'" + string.Join("','", DocumentNature.GetWorkingDocumentsNatures()) + "'";
            }
            else
            {
                // Every version other than Version_1_04 takes this fixed list.
                docTypes ="'CM','DC','FC'";
            }

            // The quoted text, the certification numbers and the version are passed through
            // unchanged. This method has no try block of its own, so whatever
            // GetAllDocumentsHeadersForSAFT returns or throws reaches the caller as is.
            return GetAllDocumentsHeadersForSAFT(startDate, endDate, certificationNumbers, docTypes, saftVersion);


        }
    }
}
