/*
 * Reads document headers for a SAF-T export and turns each row into a DocumentHeaderBE. A single
 * UNION ALL query reads three tables: live headers, sub headers and canceled headers. It filters
 * them by creation date, certification number and document nature.
 * GetDocumentsHeadersFromDataTable then copies each column that is not null onto a header. It also
 * rewrites InvoiceType for the requested SAF-T version, using the lookup in
 * GetDocumentInvoiceTypeAT for 1.04. The public movement-of-goods overloads all end in the same
 * private query. GetAllWorkingDocumentsBodys only picks the natures for the working-document line
 * query and passes them on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data.Document
{
    public partial class SaftDocumentProvider
    {
        #region SAFT DOCUMENTS HEADER

        /// <summary>
        /// Returns headers created between startDate and endDate, inclusive. The dates are compared
        /// with date(), so the time part is ignored. Series whose SourceBilling equals
        /// AccountingExportData are left out. documentNatures must already be a quoted,
        /// comma-separated list, because it is pasted into the SQL text as is. An empty result
        /// gives an empty list. Any exception is logged and gives null, so callers must tell null
        /// apart from an empty list.
        /// </summary>
        private List<DocumentHeaderBE> GetAllDocumentsHeadersForSAFT(DateTime startDate, DateTime endDate, List<string> certificationNumbers, string documentNatures, SaftPTVersion saftVersion)
        {
            DocumentHeaderBE lastDocHeader = null;

            // Makes one numbered parameter name for each certification number. For ["A", "B"] this
            // gives @CertificationNumber0 and @CertificationNumber1. The same index is later used
            // to bind each value, so names and values must stay in the same order.
            var certificationParameterNames = new List<string>();
            for (int i = 0; i < certificationNumbers.Count; i++)
            {
                certificationParameterNames.Add("@CertificationNumber" + i);
            }

            // Se só recebe um Nº certificação constroi string em vez de array
            string certificationNumberFilter;
            // A single number gives an equality test. Several numbers give an IN list: three
            // numbers give "IN
            // (@CertificationNumber0,@CertificationNumber1,@CertificationNumber2)". The same
            // filter text is pasted into all three SELECT branches.
            if (certificationNumbers.Count == 1)
            {
                certificationNumberFilter = "and xconfigdocumentsseries.CertificationNumber = " + certificationParameterNames[0];
            }
            else
            {
                certificationNumberFilter = "and xconfigdocumentsseries.CertificationNumber IN (" +
                                      string.Join(",", certificationParameterNames) + ")";
            }

            try
            {
                // UNION ALL matches columns by position, so all three branches must keep the same
                // column list in the same order. Any column added to one branch must be added to
                // the other two. Number is cast to a signed integer so it sorts by number, and
                // each amount is rounded to 6 decimals. A missing load or unload date falls back
                // to the creation date, and nullable text codes become an empty string. The final
                // ORDER BY sorts SerieId as text, so series 10 comes before series 2, while Number
                // is sorted as a number.
                var sql = @"Select * from
                            (SELECT
                     			DB.Id,
                     			Terminal,
                     			Session,
                     			Shift,
                     			SaleZoneAreaObjectId,
                     			DB.SerieId,
                     			CAST(DB.Number as Signed) + 0 as Number,
                     			TotalCustomers,
                     			OsDate,
                     			CreationDate,
                     			CreationUserId,
                     			CloseUserId,
                     			CloseDate,
                     			EntityKeyId,
                     			EntityDescription,
                     			EntityAddress,
                     			EntityPostalCode,
                     			EntityCity,
                     			EntityState,
                     			EntityVat,
                                EntityAddressId,
                                EntityCountry,
                     			CurrencyId,
                     			CurrencyRate,
                     			Discount,
                     			round((DiscountValue + 0.000000), 6) as DiscountValue,
                     			round((RoundValue + 0.000000), 6) as RoundValue,
                     			round((TotalIncome + 0.000000), 6) as TotalIncome,
                     			round((TotalTaxes + 0.000000), 6) as TotalTaxes,
                     			round((TotalDiscounts + 0.000000), 6) as TotalDiscounts,
                     			round((Total + 0.000000), 6) as Total,
                     			PaymentType,
                     			DocumentCopy,
                     			0 as Deleted,
                     			SignatureHashPT,
                     			SignatureVersionPT,
                     			SignatureStampPT,
                     			NumDocCX,
                     			SubTotalReference,
                     			DocReference,
                     			DB.DocumentTypeId,
                     			InvoiceType,
                     			DueDate,
                     			ifnull(LoadPlaceDate, Creationdate) as LoadPlaceDate,
                     			ifnull(UnLoadPlaceDate, Creationdate) as UnLoadPlaceDate,
                     			LoadPlaceDescription,
                     			UnLoadPlaceDescription,
                     			CarrierDescription,
                     			DocumentKeyId as KeyId,
                     			NumberPersons,
                     			HoldingTaxValue,
                     			TotalHoldingTaxes,
                     			DueValue,
                     			ifnull(ATDocCodeId, '') as ATDocCodeId,
                     			ifnull(StatusReason, '') as StatusReason,
                     			ifnull(EmissionReason, '') as EmissionReason,
                     			xconfigdocumentsseries.SourceBilling as SourceBilling,
                     			xconfigdocumentsseries.EACCode as EACCode,
                     			ifnull(NumberCopies,0) as NumberCopies,
                     			xconfigdocumentsseries.CashRegime as CashRegime,
                                Case 
                                    when 
                                        ref.HasReference is null 
                                    then
                                         (CASE when DR.RelatedNumber is null then 'N' ELSE 'F' END)
                                    else 'F'
                                END as InvoiceStatus,
                                LineDiscountAmount,
                                PaidAmount,
                                AdvancementAmount,
                                TotalNetAmount,
                                TotalTaxAmount,
                                HasTaxIncludedPrices,
                                ATCUD
                     	FROM
                     DocumentsHeaders as DB
                     	left join xconfigdocumentsseries on DB.SerieId = xconfigdocumentsseries.Id
                     	left join (select distinct RelatedDocumentTypeId, RelatedSerieId, RelatedNumber from DocumentsRelations) as DR ON DB.DocumentTypeId = DR.RelatedDocumentTypeId
                     			and DB.SerieId = DR.RelatedSerieId 
                     			and DB.Number = DR.RelatedNumber
                     left join
                     (Select OriginDocumentGuid, Count(DestinationDocumentGuid) as HasReference from documentsreferences
                     left join documentsheaders on documentsreferences.DestinationDocumentGuid = documentsheaders.Guid 
                     where documentsheaders.Invoicetype = 'FT' or documentsheaders.Invoicetype = 'FS' or documentsheaders.Invoicetype = 'FR'
                     group by OriginDocumentGuid ) as ref on 
                     ref.OriginDocumentGuid = DB.Guid
                     	WHERE 
                     		date(DB.CreationDate) >= date(@StartDate)
                     			and date(DB.CreationDate) <= date(@EndDate)
                                and xconfigdocumentsseries.sourcebilling <> @SourceBilling
                                " + certificationNumberFilter + @"
                     			and InvoiceType IN (" + documentNatures + @")
                     			UNION ALL SELECT
                     			DHS.Id,
                     			Terminal,
                     			Session,
                     			Shift,
                     			SaleZoneAreaObjectId,
                     			DHS.SerieId,
                     			CAST(DHS.Number as Signed) + 0 as Number,
                     			TotalCustomers,
                     			OsDate,
                     			CreationDate,
                     			CreationUserId,
                     			CloseUserId,
                     			CloseDate,
                     			EntityKeyId,
                     			EntityDescription,
                     			EntityAddress,
                     			EntityPostalCode,
                     			EntityCity,
                     			EntityState,
                     			EntityVat,
                                EntityAddressId,
                                EntityCountry,
                     			CurrencyId,
                     			CurrencyRate,
                     			Discount,
                     			round((DiscountValue + 0.000000), 6) as DiscountValue,
                     			round((RoundValue + 0.000000), 6) as RoundValue,
                     			round((TotalIncome + 0.000000), 6) as TotalIncome,
                     			round((TotalTaxes + 0.000000), 6) as TotalTaxes,
                     			round((TotalDiscounts + 0.000000), 6) as TotalDiscounts,
                     			round((Total + 0.000000), 6) as Total,
                     			PaymentType,
                     			DocumentCopy,
                     			Deleted,
                     			SignatureHashPT,
                     			SignatureVersionPT,
                     			SignatureStampPT,
                     			NumDocCX,
                     			SubTotalReference,
                     			DocReference,
                     			DHS.DocumentTypeId,
                     			InvoiceType,
                     			DueDate,
                     			ifnull(LoadPlaceDate, Creationdate) as LoadPlaceDate,
                     			ifnull(UnLoadPlaceDate, Creationdate) as UnLoadPlaceDate,
                     			LoadPlaceDescription,
                     			UnLoadPlaceDescription,
                     			CarrierDescription,
                     			DocumentKeyId as KeyId,
                     			NumberPersons,
                     			HoldingTaxValue,
                     			TotalHoldingTaxes,
                     			DueValue,
                     			ifnull(ATDocCodeId, '') as ATDocCodeId,
                     			ifnull(StatusReason, '') as StatusReason,
                     			ifnull(EmissionReason, '') as EmissionReason,
                     			xconfigdocumentsseries.SourceBilling as SourceBilling,
                     			xconfigdocumentsseries.EACCode as EACCode,
                     			ifnull(NumberCopies,0) as NumberCopies,
                     			xconfigdocumentsseries.CashRegime as CashRegime,
                               'F' as InvoiceStatus,
                               LineDiscountAmount,
                               PaidAmount,
                               AdvancementAmount,
                               TotalNetAmount,
                               TotalTaxAmount,
                               HasTaxIncludedPrices,
                               ATCUD 
                     	FROM 
                     DocumentsHeadersSub as DHS 
                     	left join xconfigdocumentsseries on DHS.SerieId = xconfigdocumentsseries.Id 
                     	WHERE 
                     		date(DHS.CreationDate) >= date(@StartDate)
                     			and date(DHS.CreationDate) <= date(@EndDate)
                                and xconfigdocumentsseries.sourcebilling <> @SourceBilling
                                " + certificationNumberFilter + @"
                     			and InvoiceType IN (" + documentNatures + @")
                     			UNION ALL SELECT
                     			DBC.Id,
                     			Terminal,
                     			Session,
                     			Shift,
                     			SaleZoneAreaObjectId,
                     			DBC.SerieId,
                     			CAST(DBC.Number as Signed) + 0 as Number,
                     			TotalCustomers,
                     			OsDate,
                     			CreationDate,
                     			CreationUserId,
                     			CloseUserId,
                     			CloseDate,
                     			EntityKeyId,
                     			EntityDescription,
                     			EntityAddress,
                     			EntityPostalCode,
                     			EntityCity,
                     			EntityState,
                     			EntityVat,
                                EntityAddressId,
                                EntityCountry,
                     			CurrencyId,
                     			CurrencyRate,
                     			Discount,
                     			round((DiscountValue + 0.000000), 6) as DiscountValue,
                     			round((RoundValue + 0.000000), 6) as RoundValue,
                     			round((TotalIncome + 0.000000), 6) as TotalIncome,
                     			round((TotalTaxes + 0.000000), 6) as TotalTaxes,
                     			round((TotalDiscounts + 0.000000), 6) as TotalDiscounts,
                     			round((Total + 0.000000), 6) as Total,
                     			PaymentType,
                     			DocumentCopy,
                     			1 as Deleted,
                     			SignatureHashPT,
                     			SignatureVersionPT,
                     			SignatureStampPT,
                     			NumDocCX,
                     			SubTotalReference,
                     			DocReference,
                     			DBC.DocumentTypeId,
                     			InvoiceType,
                     			DueDate,
                     			ifnull(LoadPlaceDate, Creationdate) as LoadPlaceDate,
                     			ifnull(UnLoadPlaceDate, Creationdate) as UnLoadPlaceDate,
                     			LoadPlaceDescription,
                     			UnLoadPlaceDescription,
                     			CarrierDescription,
                     			DocumentKeyId as KeyId,
                     			NumberPersons,
                     			HoldingTaxValue,
                     			TotalHoldingTaxes,
                     			DueValue,
                     			ifnull(ATDocCodeId, '') as ATDocCodeId,
                     			ifnull(StatusReason, '') as StatusReason,
                     			ifnull(EmissionReason, '') as EmissionReason,
                     			xconfigdocumentsseries.SourceBilling as SourceBilling,
                     			xconfigdocumentsseries.EACCode as EACCode,
                     			ifnull(NumberCopies,0) as NumberCopies,
                     			xconfigdocumentsseries.CashRegime as CashRegime,
                     			'A' as InvoiceStatus,
                                LineDiscountAmount,
                                PaidAmount,
                                AdvancementAmount,
                                TotalNetAmount,
                                TotalTaxAmount,
                                HasTaxIncludedPrices,
                                ATCUD
                     	from
                     DocHeadersCanceled as DBC
                     	left join xconfigdocumentsseries on DBC.SerieId = xconfigdocumentsseries.Id
                     	WHERE 
                     		date(DBC.CreationDate) >= date(@StartDate)
                     			and date(DBC.CreationDate) <= date(@EndDate)
                                and xconfigdocumentsseries.sourcebilling <> @SourceBilling
                                " + certificationNumberFilter + @"
                     			and InvoiceType IN (" + documentNatures + @")
                     			) as Mov
                     	ORDER BY DocumentTypeId , Cast(SerieId as char) , Cast(Number as signed); ";

                // The excluded source billing is bound as the integer value of the enum, to match
                // the numeric sourcebilling column in the series table.
                var parameters = new List<IDbDataParameter>
                    {_currentDb.CreateParameter("@StartDate", startDate), _currentDb.CreateParameter("@EndDate", endDate), 
                        _currentDb.CreateParameter("@SourceBilling", (int) DocumentSourceBilling.AccountingExportData)};

                // Binds each certification number under the name built for the same index at the
                // start. Each placeholder pasted into the SQL therefore has a value.
                for (int i = 0; i < certificationNumbers.Count; i++)
                {
                    parameters.Add(_currentDb.CreateParameter(certificationParameterNames[i], certificationNumbers[i]));
                }

                var query = sql;

                // The whole result is loaded into a DataTable before mapping. A bad value in any
                // row throws inside the mapper and is handled by the catch below.
                var dtRead = _currentDb.GetDataTable(query, parameters.ToArray());
                return GetDocumentsHeadersFromDataTable(dtRead,saftVersion);
            }
            catch (Exception ex)
            {
                if (lastDocHeader != null) Log.Write("LASTHEADER: " + lastDocHeader.DocumentTypeId + " " + lastDocHeader.SerieId + "/" + lastDocHeader.Number);
                // The exception is only logged. The method returns null instead of rethrowing, so
                // a failed query and a query that matched nothing reach the caller differently.
                Log.Write(ex);
                return null;
            }
        }

        /// <summary>
        /// Picks the working-document natures by SAF-T version. Version_1_04 uses the list from
        /// DocumentNature.GetWorkingDocumentsNatures. Every other version uses the fixed codes CM,
        /// DC and FC. The date range and certification numbers are passed on unchanged to
        /// GetDocumentsBodys.
        /// </summary>
        public List<DocumentBodyBE> GetAllWorkingDocumentsBodys(DateTime startDate, DateTime endDate, List<string> certificationNumbers, SaftPTVersion saftVersion)
        {
            List<string> workingDocumentNatures;
            if(saftVersion == SaftPTVersion.Version_1_04)
            {
                workingDocumentNatures = DocumentNature.GetWorkingDocumentsNatures();
            }
            else
            {
                workingDocumentNatures = new List<string>() { "CM", "DC", "FC" };
            }
            

            return GetDocumentsBodys(startDate, endDate, workingDocumentNatures, certificationNumbers);
        }

        #endregion

        #region MOVEMENT OF GOODS

        /// <summary>
        /// Wraps the single certification number in a list and uses SaftPTVersion.Version_1_04.
        /// Through the mapper, that version means the AT invoice type lookup runs on every header
        /// returned.
        /// </summary>
        public List<DocumentHeaderBE> GetMovementOfGoods(DateTime startDate, DateTime endDate, string certificationNumber)
        {
            return GetMovementOfGoods(startDate, endDate, new List<string>() { certificationNumber }, SaftPTVersion.Version_1_04);
        }

        /// <summary>
        /// Same as the shorter overload, but the caller chooses the version. That choice decides
        /// how the mapper rewrites InvoiceType.
        /// </summary>
        public List<DocumentHeaderBE> GetMovementOfGoods(DateTime startDate, DateTime endDate, string certificationNumber, SaftPTVersion saftVersion)
        {
            return GetMovementOfGoods(startDate, endDate, new List<string>() { certificationNumber }, saftVersion);
        }

        public List<DocumentHeaderBE> GetMovementOfGoods(DateTime startDate, DateTime endDate, List<string> certificationNumbers, SaftPTVersion saftVersion)
        {
            // Puts quotes around each movement-of-goods nature, because the result is pasted
            // straight into the IN (...) clause. For example, natures N1 and N2 give "'N1','N2'".
            var documentNatures = "'" + String.Join("','", DocumentNature.GetMovementOfGoodsNatures()) + "'";
            return GetAllDocumentsHeadersForSAFT(startDate, endDate, certificationNumbers, documentNatures, saftVersion);
        }

        #endregion

        /// <summary>
        /// A null table gives an empty list. Id is read without a null check, so every row must
        /// have one. Each other column is copied only when it is not DBNull. Columns left unset
        /// keep whatever default DocumentHeaderBE gives them. Most numeric columns are turned into
        /// text and then parsed. Column names here must match the aliases in the SQL, for example
        /// KeyId for DocumentKeyId.
        /// </summary>
        private static List<DocumentHeaderBE> GetDocumentsHeadersFromDataTable(DataTable dt, SaftPTVersion saftVersion)
        {
            var list = new List<DocumentHeaderBE>();
            if (dt != null)
            {
                for (int i = 0; i <= dt.Rows.Count - 1; i++)
                {
                    var documentHeader = new DocumentHeaderBE();
                    DataRow currentRow = dt.Rows[i];
                    documentHeader.Id = Convert.ToInt32(currentRow["Id"]);
                    // Turning the value into text before Convert.ToInt32 means the column's type
                    // does not matter. It works as long as the text is a valid whole number; text
                    // such as "3.0" throws a FormatException.
                    if (!currentRow.IsNull("Terminal")) documentHeader.Terminal = Convert.ToInt32(currentRow["Terminal"].ToString());
                    if (!currentRow.IsNull("Session")) documentHeader.Session = Convert.ToInt32(currentRow["Session"].ToString());
                    if (!currentRow.IsNull("Shift")) documentHeader.Shift = Convert.ToInt32(currentRow["Shift"].ToString());
                    if (!currentRow.IsNull("SaleZoneAreaObjectId")) documentHeader.SaleZoneAreaObjectId = Convert.ToInt32(currentRow["SaleZoneAreaObjectId"].ToString());
                    if (!currentRow.IsNull("SerieId")) documentHeader.SerieId = Convert.ToInt32(currentRow["SerieId"].ToString());
                    if (!currentRow.IsNull("Number")) documentHeader.Number = Convert.ToInt32(currentRow["Number"].ToString());
                    if (!currentRow.IsNull("OsDate")) documentHeader.OsDate = Convert.ToDateTime(currentRow["OsDate"].ToString());
                    if (!currentRow.IsNull("CreationDate")) documentHeader.CreationDate = Convert.ToDateTime(currentRow["CreationDate"].ToString());
                    if (!currentRow.IsNull("CreationUserId")) documentHeader.CreationUserId = Convert.ToInt32(currentRow["CreationUserId"].ToString());
                    if (!currentRow.IsNull("CloseUserId")) documentHeader.CloseUserId = Convert.ToInt32(currentRow["CloseUserId"].ToString());
                    if (!currentRow.IsNull("CloseDate")) documentHeader.CloseDate = Convert.ToDateTime(currentRow["CloseDate"].ToString());
                    if (!currentRow.IsNull("EntityKeyId")) documentHeader.EntityKeyId = currentRow["EntityKeyId"].ToString();
                    if (!currentRow.IsNull("EntityDescription")) documentHeader.EntityDescription = currentRow["EntityDescription"].ToString();
                    if (!currentRow.IsNull("EntityAddress")) documentHeader.EntityAddress = currentRow["EntityAddress"].ToString();
                    if (!currentRow.IsNull("EntityPostalCode")) documentHeader.EntityPostalCode = currentRow["EntityPostalCode"].ToString();
                    if (!currentRow.IsNull("EntityCity")) documentHeader.EntityCity = currentRow["EntityCity"].ToString();
                    if (!currentRow.IsNull("EntityState")) documentHeader.EntityState = currentRow["EntityState"].ToString();
                    // The VAT number is trimmed, so padding stored in the column does not reach
                    // the export.
                    if (!currentRow.IsNull("EntityVat")) documentHeader.EntityVat = currentRow["EntityVat"].ToString().Trim();
                    if (!currentRow.IsNull("EntityAddressId")) documentHeader.EntityAddressId = Convert.ToInt32(currentRow["EntityAddressId"].ToString());
                    if (!currentRow.IsNull("EntityCountry")) documentHeader.EntityCountry = currentRow["EntityCountry"].ToString();
                    if (!currentRow.IsNull("CurrencyId")) documentHeader.CurrencyId = Convert.ToInt32(currentRow["CurrencyId"].ToString());
                    if (!currentRow.IsNull("CurrencyRate")) documentHeader.CurrencyRate = currentRow["CurrencyRate"].ToString().StringToDecimal();
                    if (!currentRow.IsNull("Discount")) documentHeader.Discount = currentRow["Discount"].ToString();
                    if (!currentRow.IsNull("DiscountValue")) documentHeader.DiscountValue = currentRow["DiscountValue"].ToString().StringToDecimal();
                    if (!currentRow.IsNull("RoundValue")) documentHeader.RoundValue = currentRow["RoundValue"].ToString().StringToDecimal();
                    // The four totals are parsed with TryGetDecimal. Whatever the out value holds
                    // after the call is assigned, whether or not the parse succeeded. The amount
                    // columns around them use StringToDecimal instead.
                    if (!currentRow.IsNull("TotalIncome"))
                    {
                        currentRow["TotalIncome"].ToString().TryGetDecimal(out decimal value);
                        documentHeader.TotalIncome = value;
                    }
                    if (!currentRow.IsNull("TotalTaxes"))
                    {
                        currentRow["TotalTaxes"].ToString().TryGetDecimal(out decimal value);
                        documentHeader.TotalTaxes = value;
                    }
                    if (!currentRow.IsNull("TotalDiscounts"))
                    {
                        currentRow["TotalDiscounts"].ToString().TryGetDecimal(out decimal value);
                        documentHeader.TotalDiscounts = value;
                    }
                    if (!currentRow.IsNull("Total"))
                    {
                        currentRow["Total"].ToString().TryGetDecimal(out decimal value);
                        documentHeader.Total = value;
                    }
                    if (!currentRow.IsNull("PaymentType")) documentHeader.PaymentType = Convert.ToInt32(currentRow["PaymentType"].ToString());
                    // These flags are converted from the raw value with Convert.ToBoolean, so a
                    // numeric 0 or 1 works. The query sets Deleted to 0 for live headers and 1 for
                    // canceled ones, and reads the stored column for sub headers.
                    if (!currentRow.IsNull("DocumentCopy")) documentHeader.DocumentCopy = Convert.ToBoolean(currentRow["DocumentCopy"]);
                    if (!currentRow.IsNull("Deleted")) documentHeader.Deleted = Convert.ToBoolean(currentRow["Deleted"]);
                    if (!currentRow.IsNull("TotalCustomers")) documentHeader.TotalCustomers = Convert.ToInt32(currentRow["TotalCustomers"].ToString());
                    if (!currentRow.IsNull("SignatureHashPT")) documentHeader.SignatureHashPT = currentRow["SignatureHashPT"].ToString();
                    if (!currentRow.IsNull("SignatureVersionPT")) documentHeader.SignatureVersionPT = Convert.ToInt32(currentRow["SignatureVersionPT"].ToString());
                    if (!currentRow.IsNull("SignatureStampPT")) documentHeader.SignatureStampPT = currentRow["SignatureStampPT"].ToString();
                    if (!currentRow.IsNull("NumDocCX")) documentHeader.NumDocCX = Convert.ToInt32(currentRow["NumDocCX"].ToString());
                    if (!currentRow.IsNull("SubTotalReference")) documentHeader.SubTotalReference = currentRow["SubTotalReference"].ToString();
                    if (!currentRow.IsNull("DocReference")) documentHeader.DocReference = currentRow["DocReference"].ToString();
                    if (!currentRow.IsNull("DocumentTypeId")) documentHeader.DocumentTypeId = Convert.ToInt32(currentRow["DocumentTypeId"].ToString());
                    if (!currentRow.IsNull("DueDate")) documentHeader.DueDate = Convert.ToDateTime(currentRow["DueDate"].ToString());
                    if (!currentRow.IsNull("LoadPlaceDate")) documentHeader.LoadPlaceDate = Convert.ToDateTime(currentRow["LoadPlaceDate"].ToString());
                    if (!currentRow.IsNull("LoadPlaceDescription")) documentHeader.LoadPlaceDescription = currentRow["LoadPlaceDescription"].ToString();
                    if (!currentRow.IsNull("UnloadPlaceDate")) documentHeader.UnloadPlaceDate = Convert.ToDateTime(currentRow["UnloadPlaceDate"].ToString());
                    if (!currentRow.IsNull("UnloadPlaceDescription")) documentHeader.UnloadPlaceDescription = currentRow["UnloadPlaceDescription"].ToString();
                    if (!currentRow.IsNull("CarrierDescription")) documentHeader.CarrierDescription = currentRow["CarrierDescription"].ToString();
                    if (!currentRow.IsNull("InvoiceType")) documentHeader.InvoiceType = currentRow["InvoiceType"].ToString();
                    if (!currentRow.IsNull("NumberPersons")) documentHeader.NumberPersons = Convert.ToInt32(currentRow["NumberPersons"].ToString());
                    if (!currentRow.IsNull("HoldingTaxValue")) documentHeader.HoldingTaxValue = currentRow["HoldingTaxValue"].ToString().StringToDecimal();
                    if (!currentRow.IsNull("TotalHoldingTaxes")) documentHeader.TotalHoldingTaxes = currentRow["TotalHoldingTaxes"].ToString().StringToDecimal();
                    if (!currentRow.IsNull("DueValue")) documentHeader.DueValue = currentRow["DueValue"].ToString().StringToDecimal();
                    if (!currentRow.IsNull("ATDocCodeId")) documentHeader.ATDocCodeId = currentRow["ATDocCodeId"].ToString();
                    if (!currentRow.IsNull("StatusReason")) documentHeader.StatusReason = currentRow["StatusReason"].ToString();
                    if (!currentRow.IsNull("EmissionReason")) documentHeader.EmissionReason = currentRow["EmissionReason"].ToString();
                    // The SQL renames DocumentKeyId to KeyId, so that alias is read here and
                    // stored back on DocumentKeyId.
                    if (!currentRow.IsNull("KeyId")) documentHeader.DocumentKeyId = currentRow["KeyId"].ToString();


                    // Maps the numeric source billing to a one-letter code.
                    // ManuallyInvoicedDocuments and Both give "M", and IntegratedDocuments gives
                    // "I". Any other value gives "P", and so does a null value.
                    if (!currentRow.IsNull("SourceBilling"))
                    {
                        var itemValue = Convert.ToInt32(currentRow["SourceBilling"].ToString());
                        if (itemValue == (int) DocumentSourceBilling.ManuallyInvoicedDocuments ||
                            itemValue == (int) DocumentSourceBilling.Both)
                            documentHeader.SourceBilling = "M";
                        else if (itemValue == (int) DocumentSourceBilling.IntegratedDocuments)
                            documentHeader.SourceBilling = "I";
                        else
                            documentHeader.SourceBilling = "P";
                    }
                    else documentHeader.SourceBilling = documentHeader.SourceBilling = "P";

                    if (!currentRow.IsNull("EACCode")) documentHeader.EACCode = currentRow["EACCode"].ToString();

                    // int.TryParse sets the out value to 0 when it fails. So a null or unreadable
                    // NumberCopies gives 0, which also matches the query's ifnull default of 0.
                    var tmpNumberCopies = 0;
                    if (!currentRow.IsNull("NumberCopies")) int.TryParse(currentRow["NumberCopies"].ToString(), out tmpNumberCopies);
                    documentHeader.NumberCopies = tmpNumberCopies;

                    // CashRegime follows the same rule: it is 0 when the series column is null or
                    // not a whole number. The value is always assigned, never left unset.
                    var cashRegime = 0;
                    if (!currentRow.IsNull("CashRegime")) int.TryParse(currentRow["CashRegime"].ToString(), out cashRegime);
                    documentHeader.CashRegime = cashRegime;

                    // InvoiceStatus comes from the query itself. Live headers get 'F' if a later
                    // FT/FS/FR document refers to them or they appear as a related document,
                    // otherwise 'N'. Sub headers are always 'F' and canceled headers are always
                    // 'A'.
                    if (!currentRow.IsNull("InvoiceStatus")) documentHeader.InvoiceStatus = currentRow["InvoiceStatus"].ToString();

                    if (!currentRow.IsNull("LineDiscountAmount")) documentHeader.LineDiscountAmount = currentRow["LineDiscountAmount"].ToString().StringToDecimal();
                    if (!currentRow.IsNull("PaidAmount")) documentHeader.PaidAmount = currentRow["PaidAmount"].ToString().StringToDecimal();
                    if (!currentRow.IsNull("AdvancementAmount")) documentHeader.AdvancementAmount = currentRow["AdvancementAmount"].ToString().StringToDecimal();
                    if (!currentRow.IsNull("TotalNetAmount")) documentHeader.TotalNetAmount = currentRow["TotalNetAmount"].ToString().StringToDecimal();
                    if (!currentRow.IsNull("TotalTaxAmount")) documentHeader.TotalTaxAmount = currentRow["TotalTaxAmount"].ToString().StringToDecimal();
                    // This uses the GetBoolean extension on the raw cell, not Convert.ToBoolean
                    // like the flags above.
                    if (!currentRow.IsNull("HasTaxIncludedPrices"))documentHeader.HasTaxIncludedPrices = currentRow["HasTaxIncludedPrices"].GetBoolean();

                    // The ATCUD column is stored on DocumentSeriesId, not on a field of the same
                    // name.
                    if (!currentRow.IsNull("ATCUD")) documentHeader.DocumentSeriesId = currentRow["ATCUD"].ToString();

                    // Must run after InvoiceType and DocumentTypeId have been read, because both
                    // feed the lookup. For 1.04 the stored nature is replaced by its AT code when
                    // one is configured. For 1.03, CM becomes DC. Other versions keep the stored
                    // value.
                    if (saftVersion == SaftPTVersion.Version_1_04)
                    {
                        documentHeader.InvoiceType = GetDocumentInvoiceTypeAT(documentHeader.InvoiceType, documentHeader.DocumentTypeId);
                    }
                    else if(saftVersion == SaftPTVersion.Version_1_03 && documentHeader.InvoiceType == "CM")
                    {
                        documentHeader.InvoiceType = "DC";
                    }

                    list.Add(documentHeader);
                }
            }
            return list;
        }


        /// <summary>
        /// Translates a stored nature code into its AT code by following three lookups through
        /// global lists. First the configured document type whose Id equals documentTypeId. Then
        /// the application document type whose Id equals that entry's DocumentType. Then the nature
        /// whose KeyId matches the code, ignoring case. The input is returned unchanged if any
        /// lookup fails or the ATKeyId is empty. Example: type 7 maps to DocumentType 3, whose
        /// nature "cm" has ATKeyId "XY", so "CM" becomes "XY".
        /// </summary>
        private static string GetDocumentInvoiceTypeAT(string documentInvoiceType, int documentTypeId)
        {
            // Starts with the stored code, so any lookup that finds nothing leaves the caller's
            // value in place.
            string invoiceTypeAT = documentInvoiceType;

            // Find 'xconfigdocumentstypes'
            var documentType = GlobalVars.GlobalListXConfigDocumentsTypes 
                .FirstOrDefault(x => x.Id == documentTypeId);

            // The application document types are only searched when the configured type was found.
            // Its DocumentType value is the key for the next list.
            if (documentType != null)
            {
                // Find 'documenttypes' defined by application
                var extnalDocumentType = GlobalVars.GlobalListDocumentTypes2
                    .FirstOrDefault(x => (int) x.Id == documentType.DocumentType);

                // Nature KeyIds are compared with InvariantCultureIgnoreCase, so "cm" and "CM"
                // count as the same. A null documentInvoiceType matches no nature.
                if (extnalDocumentType != null)
                {
                    // Find document nature
                    var nature = extnalDocumentType.DocumentNatures
                    .FirstOrDefault(x => x.KeyId.Equals(documentInvoiceType, StringComparison.InvariantCultureIgnoreCase));

                    // A nature without an AT code does not clear the value. An empty or null
                    // ATKeyId keeps the original code.
                    if ((nature != null) && (!string.IsNullOrEmpty(nature.ATKeyId)))
                    {
                        invoiceTypeAT = nature.ATKeyId;
                    }
                }                
            }

            return invoiceTypeAT;
        }
    }
}
