/*
 * Reconciles each stored document counter with the highest document number found for its series
 * and document type across the document header tables. Counters come from
 * DocumentCounterProvider.GetAll(true), and types and series from their providers. Each method
 * then builds raw SQL per counter and reads one scalar or one row back. Counter checksums and
 * last-document checksums are SHA1 hashes of the document type id, a document number, the series
 * id and XDLicence.ClientVat joined without separators. The methods either rewrite those values,
 * report mismatches as label pairs, or decide whether checksums still agree. A separate trio
 * produces a random five-character challenge and checks a five-character reply derived from it by
 * hashing.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;
using System.Linq;

using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Enumerations;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.Business
{
    /// <summary>
    /// Stateless: every method creates its own providers or uses the context it is given, so
    /// instances can be created freely and nothing is cached between calls.
    /// </summary>
    public class FixCountersManager
    {
        /// <summary>
        /// Builds a five-character string in which each character is drawn independently from the
        /// 36 lowercase letters and digits, so repeats are possible (for example "a7a0q"). A new
        /// Random instance is created on every call.
        /// </summary>
        public string GenerateRandomString()
        {
            const string chars = "abcdefghijklmnopqrstuvwxyz0123456789";
            var random = new Random();
            // Repeat yields the alphabet five times; each copy contributes one character at a
            // random index from 0 to 35, and ToArray fixes the length at five.
            return new string(Enumerable.Repeat(chars, 5)
              .Select(s => s[random.Next(s.Length)]).ToArray());
        }

        /// <summary>
        /// Recomputes the expected reply from the same two inputs and compares with string.Equals,
        /// which is ordinal and case-sensitive; a null reply gives false, while inputs too short
        /// for GenerateCryptoString make it throw instead of returning false.
        /// </summary>
        public bool Validate(string unique, string original, string reply)
        {
            return GenerateCryptoString(unique, original).Equals(reply);
        }

        /// <summary>
        /// Requires original to have at least five characters and unique at least six, or Substring
        /// throws ArgumentOutOfRangeException. Only original[0..4] and unique[0], [3], [4] and [5]
        /// are used, so unique[1] and unique[2] never affect the result. Example: original "abcde"
        /// and unique "uvwxyz" give the hash input "ZaXu2b8x6cByDdBz5e", which is SHA256-hashed
        /// through Hash.GetHash with a null encoding argument.
        /// </summary>
        public string GenerateCryptoString(string unique, string original)
        {
            string source = "";
            source = Hash.GetHash("Z" + original.Substring(0, 1) + "X" +
                     unique.Substring(0, 1) + "2" + original.Substring(1, 1) + "8" +
                     unique.Substring(3, 1) + "6" + original.Substring(2, 1) + "B" +
                     unique.Substring(4, 1) + "D" + original.Substring(3, 1) + "B" +
                     unique.Substring(5, 1) + "5" +
                     original.Substring(4, 1), Hash.HashType.SHA256, null);

            // Picks the characters at positions 0, 17, 34, 42 and 21, in that order, to form the
            // five-character reply. The hash string must be at least 43 characters long or
            // Substring throws. Changing the positions or their order changes every reply, so
            // Validate and whatever computes the reply elsewhere must stay in step.
            source = source.Substring(0, 1) + source.Substring(17, 1) + source.Substring(34, 1) + source.Substring(42, 1)
                    + source.Substring(21, 1);

            return source;
        }

        /// <summary>
        /// For every counter, sets Counter to the highest number stored in any of the six document
        /// tables for its series and type, recomputes its checksum and saves it. Counters that end
        /// up at zero or below without a DocumentSeriesId are deleted afterwards.
        /// </summary>
        public void RunScripts()
        {
            DocumentCounterProvider provider = new DocumentCounterProvider();

            //SCRIPT - FIX COUNTERS 2021-03-29
            foreach (XConfigDocumentsCountersBE counter in provider.GetAll(true))
            {
                // Each counter is handled in its own try block, so a failing query, conversion or
                // save is logged and the loop moves on to the next counter.
                try
                {
                    // Each branch keeps the row or rows holding the maximum number in one table
                    // for this series and type. The UNION ALL result is sorted descending and
                    // LIMIT 1 keeps the single highest. Example: a maximum of 12 in
                    // documentsheaders and 15 in docheaderscanceled yields 15. bankremittance is
                    // matched on its Serie and Type columns and supplies an empty checksum so the
                    // union's column count lines up. Only the first column reaches the scalar
                    // below.
                    string q = $@"SELECT
                                    tmp.number, tmp.checksum
                                FROM
                                    (SELECT
                                        number, checksum
                                    FROM
                                        documentsheaders
                                    WHERE
                                        SerieId = {counter.SerieId} AND DocumentTypeId = {counter.DocumentId}
                                            AND number = (SELECT
                                                MAX(number)
                                            FROM
                                                documentsheaders
                                            WHERE
                                                SerieId = {counter.SerieId} AND DocumentTypeId = {counter.DocumentId}) UNION ALL SELECT
                                        number, checksum
                                    FROM
                                        docheaderscanceled
                                    WHERE
                                        SerieId = {counter.SerieId} AND DocumentTypeId = {counter.DocumentId}
                                            AND number = (SELECT
                                                MAX(number)
                                            FROM
                                                docheaderscanceled
                                            WHERE
                                                SerieId = {counter.SerieId} AND DocumentTypeId = {counter.DocumentId}) UNION ALL SELECT
                                        number, checksum
                                    FROM
                                        documentsheaderssub
                                    WHERE
                                        SerieId = {counter.SerieId} AND DocumentTypeId = {counter.DocumentId}
                                            AND number = (SELECT
                                                MAX(number)
                                            FROM
                                                documentsheaderssub
                                            WHERE
                                                SerieId = {counter.SerieId} AND DocumentTypeId = {counter.DocumentId}) UNION ALL SELECT
                                        number, checksum
                                    FROM
                                        docheadersmanual
                                    WHERE
                                        SerieId = {counter.SerieId} AND DocumentTypeId = {counter.DocumentId}
                                            AND number = (SELECT
                                                MAX(number)
                                            FROM
                                                docheadersmanual
                                            WHERE
                                                SerieId = {counter.SerieId} AND DocumentTypeId = {counter.DocumentId}) UNION ALL SELECT
                                        number, checksum
                                    FROM
                                        receiptsheaders
                                    WHERE
                                        SerieId = {counter.SerieId} AND DocumentTypeId = {counter.DocumentId}
                                            AND number = (SELECT
                                                MAX(number)
                                            FROM
                                                receiptsheaders
                                            WHERE
                                                SerieId = {counter.SerieId} AND DocumentTypeId = {counter.DocumentId}) UNION ALL SELECT
                                        number, '' as checksum
                                    FROM
                                        bankremittance
                                    WHERE
                                        Serie = {counter.SerieId} AND Type = {counter.DocumentId}
                                            AND number = (SELECT
                                                MAX(number)
                                            FROM
                                                bankremittance
                                            WHERE
                                                Serie = {counter.SerieId} AND Type = {counter.DocumentId})) AS tmp
                                ORDER BY number DESC
                                LIMIT 1;";

                    // Id 0 marks a counter with no stored row. The flag is captured before saving,
                    // used to skip empty new counters and passed to Save as its second argument.
                    bool idNull = counter.Id == 0;

                    // If the query returns no row and the scalar comes back null, Convert.ToInt32
                    // yields 0. A DBNull value would instead throw InvalidCastException and be
                    // caught and logged below.
                    int counterNumber = Convert.ToInt32(Db.CurrentDatabase.ExecuteScalarCommand(q));

                    counter.Counter = counterNumber;
                    // Checksum key is the plain concatenation of type id, number, series id and
                    // VAT. Example: type 3, number 15, series 7 gives "3157" followed by
                    // XDLicence.ClientVat. This must match the key built in the other methods of
                    // this class.
                    string hash = counter.DocumentId.ToString() + counterNumber.ToString() + counter.SerieId.ToString() + XDLicence.ClientVat;
                    counter.CheckSum = Hash.GetHash(hash, Hash.HashType.SHA1, Encoding.UTF8);

                    // A counter that has no stored row and no documents is not inserted at all.
                    if (idNull && counter.Counter == 0)
                    {
                        continue;
                    }

                    provider.Save(counter, idNull);

                    // Only stored counters reach here with a zero value, since new ones were
                    // skipped above. Such a counter is saved first and then deleted when it has no
                    // DocumentSeriesId, and the deletion is logged.
                    if (counter != null && counter.Counter <= 0 && string.IsNullOrEmpty(counter.DocumentSeriesId))
                    {
                        provider.Delete(counter);
                        Log.Write("COUNTER (DocumentId-" + counter.DocumentId + " SerieId-" + counter.SerieId + ") WAS RECTIFIED");

                    }
                }
                catch (Exception exp)
                {
                    Log.Write(exp);
                }
            }
        }

        /// <summary>
        /// Lists counters whose value disagrees with the last document number actually stored. Each
        /// entry pairs the label of the document found (Item1) with the label the counter implies
        /// (Item2). Outside the Portugal country code the list is always empty.
        /// </summary>
        public List<Tuple<string, string>> CheckDocumentsCounters()
        {
            if (XDLicence.ClientCountryCode != (int)XDGlobalCode.Portugal)
                return new List<Tuple<string, string>>();


            DocumentCounterProvider counterProvider = new DocumentCounterProvider();
            List<XConfigDocumentsCountersBE> counters = counterProvider.GetAll(true);

            // Counters of document types whose InvoiceType is in this array, or whose DocumentType
            // is bank remittance, are not checked.
            string[] documentTypesExcluded = { "DI" };
            DocumentTypeProvider documentTypeProvider = new DocumentTypeProvider();
            List<XConfigDocumentsTypesBE> allDocumentTypes = documentTypeProvider.GetAll();

            DocumentSeriesProvider documentSeriesProvider = new DocumentSeriesProvider();
            List<XConfigDocumentsSeriesBE> allDocumentSeries = documentSeriesProvider.GetAll();

            List<Tuple<string, string>> faultedCounters = new List<Tuple<string, string>>();

            foreach (XConfigDocumentsCountersBE counter in counters)
            {
                if (counter.Id == 0)
                {
                    continue;
                }

                // Lookups stay null when a provider returned null or no entry matches. The filters
                // below skip a counter only when its type or series was actually found.
                XConfigDocumentsTypesBE documentType = null;
                if (allDocumentTypes != null)
                {
                    documentType = allDocumentTypes.FirstOrDefault(x => x.Id == counter.DocumentId);
                }

                XConfigDocumentsSeriesBE documentSerie = null;

                if (allDocumentSeries != null)
                {
                    documentSerie = allDocumentSeries.FirstOrDefault(x => x.Id == counter.SerieId);
                }

                if (documentType != null && (documentTypesExcluded.Contains(documentType.InvoiceType) || documentType.DocumentType == (int)EDocumentType.BankRemittance))
                {
                    continue;
                }

                // Series whose SourceBilling equals 4 are left out of the check.
                if (documentSerie != null && documentSerie.SourceBilling == 4)
                {
                    continue;
                }

                // Each branch aggregates with MAX, so a table without matching documents still
                // contributes a row whose number is NULL. The highest row is joined to
                // xconfigdocumentstypes to obtain the KeyId used in the labels. bankremittance is
                // not part of this search.
                string documentNumberQuery = $@" select tmp.number as number, SerieId, DocumentTypeId, tablename, xconfigdocumentstypes.KeyId as DocumentKeyId 
                    from 
                   (
                        select max(number) as number, SerieId, DocumentTypeId,'documentsheaders' as tablename 
                            from documentsheaders  
                            where SerieId = {counter.SerieId} and DocumentTypeId = {counter.DocumentId}    
                        union all
                            select max(number) as number, SerieId, DocumentTypeId, 'docheaderscanceled' as tablename
                            from docheaderscanceled 
                            where SerieId = {counter.SerieId} and DocumentTypeId = {counter.DocumentId} 
                        union all
                            select max(number) as number, SerieId, DocumentTypeId, 'documentsheaderssub' as tablename 
                            from documentsheaderssub
                            where SerieId = {counter.SerieId} and DocumentTypeId = {counter.DocumentId}
                        union all 
                            select max(number) as number, SerieId, DocumentTypeId, 'docheadersmanual' as tablename
                            from docheadersmanual
                            where SerieId = {counter.SerieId} and DocumentTypeId = {counter.DocumentId}
                        union all 
                            select max(number) as number, SerieId, DocumentTypeId, 'receiptsheaders' as tablename  
                            from receiptsheaders 
                            where SerieId = {counter.SerieId} and DocumentTypeId = {counter.DocumentId}
                    ) as tmp 
                        left join 
                            xconfigdocumentstypes on tmp.DocumentTypeId = xconfigdocumentstypes.Id 
                    order by number desc limit 1";

                DataRow currentMatch = Db.CurrentDatabase.GetDataRow(documentNumberQuery);
                if (currentMatch != null)
                {
                    // The lookup by "Number" finds the column aliased "number" because DataRow
                    // column names are matched case-insensitively when unambiguous. A NULL here
                    // means no document was found in the selected row.
                    if (!currentMatch.IsNull("Number"))
                    {
                        int number = Convert.ToInt32(currentMatch["Number"].ToString());
                        int serieId = Convert.ToInt32(currentMatch["SerieId"].ToString());
                        int documentId = Convert.ToInt32(currentMatch["DocumentTypeId"].ToString());
                        string documentKeyId = currentMatch["DocumentKeyId"].ToString();

                        // The last issued document is expected to be Counter - 1. Counters at 1 or
                        // below, and counters with a nonzero ExclusiveTerminal, are never reported
                        // by this branch. Example: Counter 16 with last number 14 is a candidate.
                        if (counter.Counter > 1 && counter.Counter - 1 != number && counter.ExclusiveTerminal == 0)
                        {
                            // The counter is re-read by Id and reported only if the stored value
                            // still differs from the found number, is still not
                            // terminal-exclusive, and equals the listed Counter minus one.
                            // Example: listed 16, stored 15, found 14 → reported.
                            XConfigDocumentsCountersBE tempCounter = counterProvider.Get(counter.Id);
                            if (counter != null && tempCounter.Counter != number && tempCounter.ExclusiveTerminal == 0 && tempCounter.Counter == counter.Counter - 1)
                            {
                                // Labels take the form "KeyId SerieId/number". With KeyId "FT",
                                // series 7, found 14 and Counter 16 the pair is ("FT 7/14", "FT
                                // 7/15").
                                string actualDocument = documentKeyId + " " + serieId + "/" + number;
                                string expectedDocument = documentKeyId + " " + counter.SerieId + "/" + (counter.Counter - 1);
                                Tuple<string, string> faultedCounter = new Tuple<string, string>(actualDocument, expectedDocument);

                                faultedCounters.Add(faultedCounter);
                            }
                        }
                    }
                    else
                    {
                        // No document exists, yet a counter above 1 implies one should. The actual
                        // side is reported as "0", and the expected label uses
                        // DocumentShortDescriptionHolder instead of the type key.
                        if (counter.Counter > 1)
                        {
                            string actualDocument = "0";
                            string expectedDocument = counter.DocumentShortDescriptionHolder + " " + counter.SerieId + "/" + (counter.Counter - 1);
                            Tuple<string, string> faultedCounter = new Tuple<string, string>(actualDocument, expectedDocument);

                            faultedCounters.Add(faultedCounter);
                        }
                    }
                }
            }

            return faultedCounters;
        }

        /// <summary>
        /// Returns false as soon as a counter's last document number differs from Counter - 1 and
        /// that document's stored checksum also differs from the recomputed UTF-8 SHA1 key. The one
        /// exception is a number ahead of the counter on an Offline series. Otherwise, including
        /// when there are no counters, returns true. Unlike CheckDocumentsCounters, no country
        /// check is made here.
        /// </summary>
        public bool CanAutomaticRectifyCounters()
        {

            DocumentCounterProvider counterProvider = new DocumentCounterProvider();
            List<XConfigDocumentsCountersBE> counters = counterProvider.GetAll(true);

            string[] documentTypesExcluded = { "DI" };
            DocumentTypeProvider documentTypeProvider = new DocumentTypeProvider();
            List<XConfigDocumentsTypesBE> allDocumentTypes = documentTypeProvider.GetAll();

            DocumentSeriesProvider documentSeriesProvider = new DocumentSeriesProvider();
            List<XConfigDocumentsSeriesBE> allDocumentSeries = documentSeriesProvider.GetAll();

            foreach (XConfigDocumentsCountersBE counter in counters)
            {
                XConfigDocumentsTypesBE documentType = null;

                if (allDocumentTypes != null)
                {
                    documentType = allDocumentTypes.FirstOrDefault(x => x.Id == counter.DocumentId);
                }

                XConfigDocumentsSeriesBE documentSerie = null;

                if (allDocumentSeries != null)
                {
                    documentSerie = allDocumentSeries.FirstOrDefault(x => x.Id == counter.SerieId);
                }

                if (documentType != null && (documentTypesExcluded.Contains(documentType.InvoiceType) || documentType.DocumentType == (int)EDocumentType.BankRemittance))
                {
                    continue;
                }

                if (documentSerie != null && documentSerie.SourceBilling == 4)
                {
                    continue;
                }

                // Counters without a stored row are skipped. They are tested after the type and
                // series filters, which only affects the order of the checks.
                if (counter.Id == 0)
                {
                    continue;
                }

                // Same highest-number search as RunScripts, but without bankremittance and
                // returning the checksum stored on that last document. Only Number and checksum
                // are read below.
                string documentNumberQuery = $@"SELECT
                                     tmp.number as number, SerieId, DocumentTypeId, tablename, checksum
                                FROM
                                    (SELECT
                                        Number, SerieId, DocumentTypeId, 'documentsheaders' as tablename, checksum
                                    FROM
                                        documentsheaders
                                    WHERE
                                        SerieId = {counter.SerieId} AND DocumentTypeId = {counter.DocumentId}
                                            AND number = (SELECT
                                                MAX(number)
                                            FROM
                                                documentsheaders
                                            WHERE
                                                SerieId = {counter.SerieId} AND DocumentTypeId = {counter.DocumentId}) UNION ALL SELECT
                                        Number, SerieId, DocumentTypeId, 'documentsheaders' as tablename, checksum
                                    FROM
                                        docheaderscanceled
                                    WHERE
                                        SerieId = {counter.SerieId} AND DocumentTypeId = {counter.DocumentId}
                                            AND number = (SELECT
                                                MAX(number)
                                            FROM
                                                docheaderscanceled
                                            WHERE
                                                SerieId = {counter.SerieId} AND DocumentTypeId = {counter.DocumentId}) UNION ALL SELECT
                                        Number, SerieId, DocumentTypeId, 'documentsheaders' as tablename, checksum
                                    FROM
                                        documentsheaderssub
                                    WHERE
                                        SerieId = {counter.SerieId} AND DocumentTypeId = {counter.DocumentId}
                                            AND number = (SELECT
                                                MAX(number)
                                            FROM
                                                documentsheaderssub
                                            WHERE
                                                SerieId = {counter.SerieId} AND DocumentTypeId = {counter.DocumentId}) UNION ALL SELECT
                                        Number, SerieId, DocumentTypeId, 'documentsheaders' as tablename, checksum
                                    FROM
                                        docheadersmanual
                                    WHERE
                                        SerieId = {counter.SerieId} AND DocumentTypeId = {counter.DocumentId}
                                            AND number = (SELECT
                                                MAX(number)
                                            FROM
                                                docheadersmanual
                                            WHERE
                                                SerieId = {counter.SerieId} AND DocumentTypeId = {counter.DocumentId}) UNION ALL SELECT
                                        Number, SerieId, DocumentTypeId, 'documentsheaders' as tablename, checksum
                                    FROM
                                        receiptsheaders
                                    WHERE
                                        SerieId = {counter.SerieId} AND DocumentTypeId = {counter.DocumentId}
                                            AND number = (SELECT
                                                MAX(number)
                                            FROM
                                                receiptsheaders
                                            WHERE
                                                SerieId = {counter.SerieId} AND DocumentTypeId = {counter.DocumentId})) AS tmp
                                ORDER BY number DESC
                                LIMIT 1;";


                DataRow currentMatch = Db.CurrentDatabase.GetDataRow(documentNumberQuery);
                // A missing row or a NULL number leaves the counter as acceptable.
                if (currentMatch != null && !currentMatch.IsNull("Number"))
                {
                    int number = Convert.ToInt32(currentMatch["Number"].ToString());
                    string checksum = currentMatch["checksum"].ToString();

                    // Example: Counter 16 with last number 15 is consistent and skipped. A last
                    // number of 17 goes on to the checksum comparison.
                    if (number != counter.Counter - 1)
                    {
                        // The key uses the found document number, not the counter, so a document
                        // whose stored checksum matches its own key is accepted even when the
                        // counter is off.
                        string chaveChecksum = counter.DocumentId.ToString() + number + counter.SerieId.ToString() + XDLicence.ClientVat;
                        if (checksum != Hash.GetHash(chaveChecksum, Hash.HashType.SHA1, Encoding.UTF8))
                        {
                            // A document numbered beyond the counter on an Offline series is
                            // tolerated, and the loop continues with the next counter. Any other
                            // checksum mismatch ends the whole check with false.
                            if (number > counter.Counter - 1 && documentSerie.Offline)
                            {
                                continue;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Runs in two passes on the supplied context. The first pass walks the counters, records
        /// the last document of each with a recomputed UTF-8 SHA1 checksum, and lowers each counter
        /// above 1 by one, saving it with that checksum. The second pass writes the recorded
        /// checksums onto those documents, but only if no counter's stored checksum failed to match
        /// its key. Counters saved before a failing counter stay changed even when the document
        /// updates are skipped.
        /// </summary>
        public void UpdateLastDocumentSeriesCheckSum(DbUniversal context)
        {
            // Counters of document types whose InvoiceType appears here are neither checked,
            // decremented nor have their last document's checksum rewritten.
            string[] documentTypesExcluded = { "FTF",
                                                "FSF",
                                                "FRF",
                                                "NDF",
                                                "NCF",
                                                "FCF",
                                                "NEF",
                                                "FFF",
                                                "ORF",
                                                "DIF",
                                                "FPF",
                                                "ORC",
                                                "NE",
                                                "DI",
                                                "CC",
                                                "NR",
                                                "DIS",
                                                "PF",
                                                "DCP",
                                                "VCH",
                                                "VDF"};

            DocumentCounterProvider counterProvider = new DocumentCounterProvider(context);
            List<XConfigDocumentsCountersBE> counters = counterProvider.GetAll(true);

            DocumentTypeProvider documentTypeProvider = new DocumentTypeProvider(context);
            List<XConfigDocumentsTypesBE> allDocumentTypes = documentTypeProvider.GetAll();

            // Tuple layout: Item1 document number, Item2 series id, Item3 document type id, Item4
            // source table name, Item5 new checksum.
            List<Tuple<int, int, int, string, string>> fixes = new List<Tuple<int, int, int, string, string>>();

            bool foundFixableCounters = false;

            foreach (XConfigDocumentsCountersBE counter in counters)
            {
                if (counter.Id == 0)
                {
                    continue;
                }

                XConfigDocumentsTypesBE documentType = null;

                if (allDocumentTypes != null)
                {
                    documentType = allDocumentTypes.FirstOrDefault(x => x.Id == counter.DocumentId);
                }

                if (documentType != null && (documentTypesExcluded.Contains(documentType.InvoiceType)))
                {
                    continue;
                }

                // Same per-table MAX search as CheckDocumentsCounters, keeping the tablename label
                // so the later update knows which table holds the last document.
                string q = $@" select tmp.number as number, SerieId, DocumentTypeId, tablename from (select
                                                                                                        max(number) as number, SerieId, DocumentTypeId,'documentsheaders' as tablename 
                                                                                                     from
                                                                                                        documentsheaders 
                                                                                                     where
                                                                                                        SerieId = {counter.SerieId} and DocumentTypeId = {counter.DocumentId}   
                                                                                                     union all
                                                                                                     select 
                                                                                                        max(number) as number, SerieId, DocumentTypeId, 'docheaderscanceled' as tablename
                                                                                                     from
                                                                                                        docheaderscanceled
                                                                                                     where
                                                                                                        SerieId = {counter.SerieId} and DocumentTypeId = {counter.DocumentId}
                                                                                                     union all
                                                                                                     select 
                                                                                                        max(number) as number, SerieId, DocumentTypeId, 'documentsheaderssub' as tablename 
                                                                                                     from
                                                                                                        documentsheaderssub
                                                                                                     where
                                                                                                        SerieId = {counter.SerieId} and DocumentTypeId = {counter.DocumentId}
                                                                                                     union all 
                                                                                                     select  
                                                                                                        max(number) as number, SerieId, DocumentTypeId, 'docheadersmanual' as tablename
                                                                                                     from 
                                                                                                        docheadersmanual
                                                                                                     where
                                                                                                        SerieId = {counter.SerieId} and DocumentTypeId = {counter.DocumentId}
                                                                                                     union all 
                                                                                                     select  
                                                                                                        max(number) as number, SerieId, DocumentTypeId, 'receiptsheaders' as tablename  
                                                                                                     from 
                                                                                                        receiptsheaders
                                                                                                     where
                                                                                                        SerieId = {counter.SerieId} and DocumentTypeId = {counter.DocumentId}) as tmp order by number desc limit 1";

                DataRow result = context.GetDataRow(q);
                // Counters with no documents at all add no fix and are not decremented.
                if (result != null && !result.IsNull("Number"))
                {
                    int number = Convert.ToInt32(result["Number"].ToString());
                    int serieId = Convert.ToInt32(result["SerieId"].ToString());
                    int documentId = Convert.ToInt32(result["DocumentTypeId"].ToString());
                    // tablename is always one of the five literals written into the query above,
                    // and it is concatenated into the UPDATE statement in the second pass.
                    string tableName = result["tablename"].ToString();

                    // The item is added before the checksum test, so the tuple of a failing
                    // counter is recorded too. It is never written, because a failure skips the
                    // whole second pass.
                    string hash = counter.DocumentId.ToString() + number.ToString() + counter.SerieId.ToString() + XDLicence.ClientVat;
                    Tuple<int, int, int, string, string> item = new Tuple<int, int, int, string, string>(number, serieId, documentId, tableName, Hash.GetHash(hash, Hash.HashType.SHA1, Encoding.UTF8));

                    fixes.Add(item);

                    // The counter's stored checksum is accepted if it equals the key hashed either
                    // with a null encoding argument or with UTF-8. A match with neither stops the
                    // scan, leaves the remaining counters unvisited and flags the run.
                    if (counter.CheckSum != Hash.GetHash(hash, Hash.HashType.SHA1, null) && counter.CheckSum != Hash.GetHash(hash, Hash.HashType.SHA1, Encoding.UTF8))
                    {
                        foundFixableCounters = true;
                        break;
                    }

                    // Example: Counter 16 with last document 15 is saved as 15, with the checksum
                    // of the key built from number 15. A counter of 1 or less keeps its value and
                    // stored checksum.
                    if (counter.Counter > 1)
                    {
                        counter.Counter -= 1;
                        counter.CheckSum = Hash.GetHash(hash, Hash.HashType.SHA1, Encoding.UTF8);
                        counterProvider.Save(counter, false);
                    }
                }
            }

            // Document checksums are rewritten all or nothing: either every recorded tuple is
            // applied or, after a flagged counter, none is.
            if (!foundFixableCounters)
            {
                foreach (Tuple<int, int, int, string, string> item in fixes)
                {
                    // Values go in as parameters. Each statement rewrites the checksum of the rows
                    // in that table matching the recorded number, series and document type.
                    string q = "update " + item.Item4 + " set checksum = @p_checksum where number = @p_number and serieid = @p_serieid and documenttypeid = @p_documenttypeid;";

                    context.ExecuteCommand(q, new[] { context.CreateParameter("@p_checksum", item.Item5), context.CreateParameter("@p_number", (object)item.Item1), context.CreateParameter("@p_serieid", (object)item.Item2), context.CreateParameter("@p_documenttypeid", (object)item.Item3) });
                }
            }
            else
            {
                // A flagged run throws LicenseMismatchException with a translated message only
                // under the Portugal country code. Elsewhere it returns quietly, without updating
                // any documents.
                if (XDLicence.ClientCountryCode == (int)XDGlobalCode.Portugal)
                {
                    throw new LicenseMismatchException(Language.Translate(44089));
                }
            }
        }
    }
}
