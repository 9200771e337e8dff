/*
 * Reads receipts of invoice type 'RE' created within a date range from the current database and
 * rebuilds them as a tree of objects: headers holding bodies and payment details, with each body
 * holding its tax details. One SQL statement left-joins headers, bodies, payment details, tax
 * details and the configuration lookups, so each header comes back spread over many flat rows, one
 * per combination of its bodies, payments and tax details. A single pass over those rows turns
 * each new Guid into one object and skips Guids already seen, using the previous row's Guids and
 * per-header and per-body dictionaries. The row index is kept outside the try block so a failure
 * can be logged with the row that caused it.
 */
using System;
using System.Data;
using System.Collections.Generic;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data.Document
{
    public partial class SaftDocumentProvider
    {
        /// <summary>
        /// Returns one ReceiptHeaderBE per matching receipt header, in the order set by the query,
        /// or an empty list when the query yields no table. Only the calendar date of CreationDate
        /// is compared, and both ends are inclusive, so passing the same day as StartDate and
        /// EndDate returns that whole day's receipts whatever their time. Any row whose header or
        /// body Guid cannot be parsed aborts the call with an exception after the row index is
        /// logged.
        /// </summary>
        public List<ReceiptHeaderBE> GetAOPaymentsDocumentsBetween(DateTime StartDate, DateTime EndDate)
        {
            // Declared outside the try so the catch block can log how far the row loop got; it
            // stays 0 if the failure happens before the loop starts.
            int hPosition = 0;

            try
            {
                // Builds the flattened join with the dates inlined as yyyy-MM-dd literals. The
                // filters on xconfigdocumentsseries and XTH sit in the WHERE clause, so headers
                // without a matching series or document type are dropped despite the left joins,
                // because comparisons against NULL are not true in SQL. The ORDER BY keeps each
                // header's rows together and, inside a header, each body's rows together. The loop
                // below depends on that grouping to detect a new header or body by comparing a row
                // with the one before it.
                string sql = " select  \nReceiptsHeaders.Guid as ReceiptsHeadersGuid, \nReceiptsHeaders.DocumentTypeId as ReceiptsHeadersDocumentTypeId, \nReceiptsHeaders.SerieId as ReceiptsHeadersSerieId, \nReceiptsHeaders.Number as ReceiptsHeadersNumber, \nReceiptsHeaders.OsDate as ReceiptsHeadersOsDate, \nReceiptsHeaders.CreationDate as ReceiptsHeadersCreationDate, \nReceiptsHeaders.CreationUserId as ReceiptsHeadersCreationUserId, \nReceiptsHeaders.EntityKeyId as ReceiptsHeadersEntityKeyId, \nReceiptsHeaders.EntityDescription as ReceiptsHeadersEntityDescription, \nReceiptsHeaders.EntityAddress as ReceiptsHeadersEntityAddress, \nReceiptsHeaders.EntityPostalCode as ReceiptsHeadersEntityPostalCode, \nReceiptsHeaders.EntityCity as ReceiptsHeadersEntityCity, \nReceiptsHeaders.EntityState as ReceiptsHeadersEntityState, \nReceiptsHeaders.EntityVat as ReceiptsHeadersEntityVat, \nReceiptsHeaders.CurrencyId as ReceiptsHeadersCurrencyId, \nReceiptsHeaders.CurrencyRate as ReceiptsHeadersCurrencyRate, \nReceiptsHeaders.DiscountPercentage as ReceiptsHeadersDiscountPercentage, \nReceiptsHeaders.DiscountValue as ReceiptsHeadersDiscountValue, \nReceiptsHeaders.Total as ReceiptsHeadersTotal, \nReceiptsHeaders.OtherValues as ReceiptsHeadersOtherValues, \nReceiptsHeaders.Obs as ReceiptsHeadersObs, \nifnull(ReceiptsHeaders.Deleted, 0) as ReceiptsHeadersDeleted, \nReceiptsHeaders.TotalIncome as ReceiptsHeadersTotalIncome, \nReceiptsHeaders.TotalTaxes as ReceiptsHeadersTotalTaxes, \nReceiptsHeaders.StatusReason as ReceiptsHeadersStatusReason, \n'RG' as ReceiptsHeadersPaymentType, \nXTH.KeyId as ReceiptHeaderTypeShortDescription, \nXTH.InvoiceType as ReceiptHeaderInvoiceType, \n'P' as ReceiptHeadersSourcePayment, \nReceiptsBodys.Guid as ReceiptsBodysGuid, \nReceiptsBodys.DocumentGuid as ReceiptsBodysDocumentGuid, \nReceiptsBodys.DocumentTypeId as ReceiptsBodysDocumentTypeId, \nReceiptsBodys.SerieId as ReceiptsBodysSerieId, \nReceiptsBodys.Number as ReceiptsBodysNumber, \nReceiptsBodys.DocumentTypeDescription as ReceiptsBodysDocumentTypeDescription, \nReceiptsBodys.CreationDate as ReceiptsBodysCreationDate, \nReceiptsBodys.CurrencyId as ReceiptsBodysCurrencyId, \nReceiptsBodys.CurrencyRate as ReceiptsBodysCurrencyRate, \nReceiptsBodys.DueDate as ReceiptsBodysDueDate, \nReceiptsBodys.Total as ReceiptsBodysTotal, \nReceiptsBodys.DueValue as ReceiptsBodysDueValue, \nReceiptsBodys.NetAmount as ReceiptsBodysNetAmount, \nReceiptsBodys.TotalIncome as ReceiptsBodysTotalIncome, \nReceiptsBodys.TotalTaxes as ReceiptsBodysTotalTaxes, \nReceiptsBodys.HoldingTaxValue as ReceiptsBodysHoldingTaxValue, \nReceiptsBodys.TotalHoldingTaxes as ReceiptsBodysTotalHoldingTaxes, \nXTB.KeyId as ReceiptsBodysTypeShortDescription, \nXTB.InvoiceType as ReceiptsHeadersInvoiceType, \nReceiptsPaymentDetails.Guid as ReceiptsPaymentDetailsGuid, \nReceiptsPaymentDetails.DocumentGuid as ReceiptsPaymentDetailsDocumentGuid, \nReceiptsPaymentDetails.PaymentTypeId as ReceiptsPaymentDetailsPaymentTypeId, \nReceiptsPaymentDetails.CurrencyId as ReceiptsPaymentDetailsCurrencyId, \nReceiptsPaymentDetails.CurrencyRate as ReceiptsPaymentDetailsCurrencyRate, \nReceiptsPaymentDetails.NetAmount as ReceiptsPaymentDetailsNetAmount, \nXConfigPaymentTypes.PaymentMechanism as XConfigPaymentTypesPaymentMechanism, \nReceiptsTaxDetails.Guid as ReceiptsTaxDetailsGuid, \nReceiptsTaxDetails.BodyGuid as ReceiptsTaxDetailsBodyGuid, \nReceiptsTaxDetails.TaxId as ReceiptsTaxDetailsTaxId, \nReceiptsTaxDetails.TaxValue as ReceiptsTaxDetailsTaxValue, \nReceiptsTaxDetails.CurrencyId as ReceiptsTaxDetailsCurrencyId, \nReceiptsTaxDetails.CurrencyRate as ReceiptsTaxDetailsCurrencyRate, \nReceiptsTaxDetails.TotalIncome as ReceiptsTaxDetailsTotalIncome, \nReceiptsTaxDetails.TotalTaxes as ReceiptsTaxDetailsTotalTaxes, \nReceiptsTaxDetails.Netamount as ReceiptsTaxDetailsNetAmount, \nReceiptsTaxDetails.DueValue as ReceiptsTaxDetailsDueValue, \nReceiptsTaxDetails.Total as ReceiptsTaxDetailsTotal, \nXConfigTaxes.TaxType as XConfigTaxesTaxType, \nXConfigTaxes.TaxCode as XConfigTaxesTaxCode, \nXConfigTaxes.DocumentDescription as XConfigTaxesDocumentDescription, \nXConfigTaxes.ExemptionKeyId as XConfigTaxesTaxExemptionKeyId \nfrom \nReceiptsHeaders \nleft join \nReceiptsBodys ON ReceiptsHeaders.Guid = ReceiptsBodys.DocumentGuid \nleft join \nReceiptsPaymentDetails ON ReceiptsHeaders.Guid = ReceiptsPaymentDetails.DocumentGuid \nleft join \nReceiptsTaxDetails ON ReceiptsBodys.Guid = ReceiptsTaxDetails.BodyGuid \nleft join \nXConfigDocumentsSeries ON ReceiptsHeaders.SerieId = XConfigDocumentsSeries.Id \nleft join \nXConfigDocumentsTypes as XTH ON ReceiptsHeaders.DocumentTypeId = XTH.Id \nleft join \nXConfigDocumentsTypes XTB ON ReceiptsBodys.DocumentTypeId = XTB.Id \nleft join \nXConfigPaymentTypes ON ReceiptsPaymentDetails.PaymentTypeid = XConfigPaymentTypes.Id \nleft join \nXConfigTaxes ON ReceiptsTaxDetails.TaxId = XConfigTaxes.Id \nwhere \nDate(ReceiptsHeaders.CreationDate) >= Date('" + StartDate.ToString("yyyy-MM-dd") + "') \nand Date(ReceiptsHeaders.CreationDate) <= Date('" + EndDate.ToString("yyyy-MM-dd") + "')" +

" and xconfigdocumentsseries.sourcebilling <> 4" +
" and xconfigdocumentsseries.certificationnumber = " + Constant.SoftwareCertificateNumber +
" and XTH.InvoiceType = 'RE'" +

" order by ReceiptsHeaders.DocumentTypeId, ReceiptsHeaders.SerieId, ReceiptsHeaders.Number, ReceiptsBodys.Id; ";

                // Runs the statement through the shared database helper of this provider and
                // returns the rows as a DataTable.
                DataTable receipts = _currentDb.GetDataTable(sql);

                // Created before the null check so the method returns an empty list, not null,
                // when there is nothing to read.
                List<ReceiptHeaderBE> receiptHeaderList = new List<ReceiptHeaderBE>();

                if (receipts != null)
                {
                    // These references persist across rows: later rows of the same receipt add
                    // bodies and payments to receiptHeader and tax details to receiptBody, so they
                    // must still point at the objects created by earlier rows.
                    ReceiptHeaderBE receiptHeader = null;
                    ReceiptBodyBE receiptBody = null;
                    ReceiptPaymentDetailBE receiptPaymentDetail;
                    ReceiptTaxDetailBE receiptTaxDetail;

                    // Per-parent sets of child Guids already turned into objects. Only the keys
                    // are looked up; the stored values are the parent Guids. The body and payment
                    // sets are recreated for each new header and the tax set for each new body, so
                    // duplicates are tracked only inside their own parent.
                    Dictionary<Guid, Guid> tempReceiptsPayments = null;
                    Dictionary<Guid, Guid> tempReceiptsBodys = null;
                    Dictionary<Guid, Guid> tempReceiptsTaxDetails = null;

                    // Guids from the most recently created header, body, payment and tax detail.
                    // Comparing with these catches the common case of a row repeating its
                    // predecessor's child before the dictionaries are consulted.
                    Guid receiptHeaderGuid = Guid.Empty;
                    Guid receiptBodyGuid = Guid.Empty;
                    Guid receiptPaymentGuid = Guid.Empty;
                    Guid receiptTaxDetailGuid = Guid.Empty;

                    //loop de percurso da query dos documentos rececionados da AO
                    for (hPosition = 0; hPosition < receipts.Rows.Count; hPosition++)
                    {
                        // Each row carries one header together with at most one body, one payment
                        // detail and one tax detail, or NULLs where a left join found nothing.
                        DataRow dr = receipts.Rows[hPosition];
                        Guid auxHeaderGuid = Guid.Empty;

                        // A NULL header Guid reads as an empty string, which does not parse, so
                        // such a row stops the whole import.
                        if (!Guid.TryParse(dr["ReceiptsHeadersGuid"].ToString(), out auxHeaderGuid))
                        {
                            throw new Exception("Erro ao Importar Recibos");
                        }

                        // A Guid different from the previous row's starts a new receipt; because
                        // the ORDER BY groups a receipt's rows, each header is built once, on its
                        // first row.
                        if (receiptHeaderGuid != auxHeaderGuid)
                        {
                            receiptHeader = new ReceiptHeaderBE();
                            //limpamos as variáveis e dicionários no caso da procura ser por um novo recibo
                            tempReceiptsBodys = new Dictionary<Guid, Guid>();
                            // Both sets are recreated here so that body and payment Guids seen
                            // under the previous header do not block the new one's children.
                            tempReceiptsPayments = new Dictionary<Guid, Guid>();

                            receiptHeaderGuid = auxHeaderGuid;

                            #region Header

                            // Each field is copied only when its column is not NULL, so a NULL
                            // leaves the property at whatever the ReceiptHeaderBE constructor set.
                            // Integers and dates are parsed from the column's string form, and
                            // decimals go through StringUtils.StringToDecimal.
                            if (!dr.IsNull("ReceiptsHeadersGuid")) { receiptHeader.Guid = new Guid(dr["ReceiptsHeadersGuid"].ToString()); }
                            if (!dr.IsNull("ReceiptsHeadersDocumentTypeId")) { receiptHeader.DocumentTypeId = Convert.ToInt32(dr["ReceiptsHeadersDocumentTypeId"]); }
                            if (!dr.IsNull("ReceiptsHeadersSerieId")) { receiptHeader.SerieId = Convert.ToInt32(dr["ReceiptsHeadersSerieId"]); }
                            if (!dr.IsNull("ReceiptsHeadersNumber")) { receiptHeader.Number = Convert.ToInt32(dr["ReceiptsHeadersNumber"].ToString()); }
                            if (!dr.IsNull("ReceiptsHeadersOsDate")) { receiptHeader.OsDate = Convert.ToDateTime(dr["ReceiptsHeadersOsDate"].ToString()); }
                            if (!dr.IsNull("ReceiptsHeadersCreationDate")) { receiptHeader.CreationDate = Convert.ToDateTime(dr["ReceiptsHeadersCreationDate"].ToString()); }
                            if (!dr.IsNull("ReceiptsHeadersCreationUserId")) { receiptHeader.CreationUserId = Convert.ToInt32(dr["ReceiptsHeadersCreationUserId"].ToString()); }
                            if (!dr.IsNull("ReceiptsHeadersEntityKeyId")) { receiptHeader.EntityKeyId = dr["ReceiptsHeadersEntityKeyId"].ToString(); }
                            if (!dr.IsNull("ReceiptsHeadersEntityDescription")) { receiptHeader.EntityDescription = dr["ReceiptsHeadersEntityDescription"].ToString(); }
                            if (!dr.IsNull("ReceiptsHeadersEntityAddress")) { receiptHeader.EntityAddress = dr["ReceiptsHeadersEntityAddress"].ToString(); }
                            if (!dr.IsNull("ReceiptsHeadersEntityPostalCode")) { receiptHeader.EntityPostalCode = dr["ReceiptsHeadersEntityPostalCode"].ToString(); }
                            if (!dr.IsNull("ReceiptsHeadersEntityCity")) { receiptHeader.EntityCity = dr["ReceiptsHeadersEntityCity"].ToString(); }
                            if (!dr.IsNull("ReceiptsHeadersEntityState")) { receiptHeader.EntityState = dr["ReceiptsHeadersEntityState"].ToString(); }
                            if (!dr.IsNull("ReceiptsHeadersEntityVat")) { receiptHeader.EntityVat = dr["ReceiptsHeadersEntityVat"].ToString(); }
                            if (!dr.IsNull("ReceiptsHeadersCurrencyId")) { receiptHeader.CurrencyId = Convert.ToInt32(dr["ReceiptsHeadersCurrencyId"].ToString()); }
                            if (!dr.IsNull("ReceiptsHeadersCurrencyRate")) { receiptHeader.CurrencyRate = StringUtils.StringToDecimal(dr["ReceiptsHeadersCurrencyRate"].ToString()); }
                            if (!dr.IsNull("ReceiptsHeadersDiscountPercentage")) { receiptHeader.DiscountPercentage = StringUtils.StringToDecimal(dr["ReceiptsHeadersDiscountPercentage"].ToString()); }
                            if (!dr.IsNull("ReceiptsHeadersDiscountValue")) { receiptHeader.DiscountValue = StringUtils.StringToDecimal(dr["ReceiptsHeadersDiscountValue"].ToString()); }
                            if (!dr.IsNull("ReceiptsHeadersTotal")) { receiptHeader.Total = StringUtils.StringToDecimal(dr["ReceiptsHeadersTotal"].ToString()); }
                            if (!dr.IsNull("ReceiptsHeadersOtherValues")) { receiptHeader.OtherValues = StringUtils.StringToDecimal(dr["ReceiptsHeadersOtherValues"].ToString()); }
                            if (!dr.IsNull("ReceiptsHeadersObs")) { receiptHeader.Obs = dr["ReceiptsHeadersObs"].ToString(); }
                            // The query wraps Deleted in ifnull(...,0), so this column is never
                            // NULL here; DbUtil.GetBoolean is given the database type to turn the
                            // stored value into a bool.
                            if (!dr.IsNull("ReceiptsHeadersDeleted")) { receiptHeader.Deleted = DbUtil.GetBoolean(_currentDb.DbType, dr["ReceiptsHeadersDeleted"]); }
                            if (!dr.IsNull("ReceiptsHeadersTotalIncome")) { receiptHeader.TotalIncome = StringUtils.StringToDecimal(dr["ReceiptsHeadersTotalIncome"].ToString()); }
                            if (!dr.IsNull("ReceiptsHeadersTotalTaxes")) { receiptHeader.TotalTaxes = StringUtils.StringToDecimal(dr["ReceiptsHeadersTotalTaxes"].ToString()); }
                            if (!dr.IsNull("ReceiptsHeadersStatusReason")) { receiptHeader.StatusReason = dr["ReceiptsHeadersStatusReason"].ToString(); }

                            // ReceiptsHeadersPaymentType and ReceiptHeadersSourcePayment are the
                            // literals 'RG' and 'P' in the SELECT, so every header gets those same
                            // two values; the other two holder values come from the XTH document
                            // type lookup.
                            if (!dr.IsNull("ReceiptsHeadersPaymentType")) { receiptHeader.PaymentTypeHolder = dr["ReceiptsHeadersPaymentType"].ToString(); }
                            if (!dr.IsNull("ReceiptHeaderTypeShortDescription")) { receiptHeader.DocumentTypeShortDescriptionHolder = dr["ReceiptHeaderTypeShortDescription"].ToString(); }
                            if (!dr.IsNull("ReceiptHeaderInvoiceType")) { receiptHeader.InvoiceTypeHolder = dr["ReceiptHeaderInvoiceType"].ToString(); }
                            if (!dr.IsNull("ReceiptHeadersSourcePayment")) { receiptHeader.SourcePaymentHolder = dr["ReceiptHeadersSourcePayment"].ToString(); }

                            // The header is added to the result as soon as it is created; the
                            // following rows of the same receipt keep filling its body and payment
                            // lists through the receiptHeader reference.
                            receiptHeaderList.Add(receiptHeader);

                            #endregion Header
                        }

                        #region Body

                        Guid auxReceiptsBodysDocumentGuid = Guid.Empty;
                        Guid auxReceiptsBodysGuid = Guid.Empty;

                        // Unlike payments and tax details, the body Guids must parse on every row,
                        // so a header whose left join to ReceiptsBodys found no row makes the
                        // method throw instead of returning that receipt without bodies.
                        if (!Guid.TryParse(dr["ReceiptsBodysDocumentGuid"].ToString(), out auxReceiptsBodysDocumentGuid))
                        {
                            throw new Exception("Erro ao Importar Recibos - ReceiptsBodys");
                        }
                        if (!Guid.TryParse(dr["ReceiptsBodysGuid"].ToString(), out auxReceiptsBodysGuid))
                        {
                            throw new Exception("Erro ao Importar Recibos - ReceiptsBodys");
                        }

                        // A body is built only when it differs from the previous row's body and is
                        // not yet in this header's set. Example: body B1 with two payments and one
                        // tax detail gives two rows; the first builds B1, and the second is
                        // skipped because receiptBodyGuid already equals B1.
                        if (receiptHeaderGuid == auxHeaderGuid
                            && receiptBodyGuid != auxReceiptsBodysGuid
                            && !tempReceiptsBodys.ContainsKey(auxReceiptsBodysGuid))
                        {
                            receiptBody = new ReceiptBodyBE();
                            // Tax details are tracked per body, so the set is recreated with each
                            // new body; the same tax Guid under another body is then not blocked.
                            tempReceiptsTaxDetails = new Dictionary<Guid, Guid>();
                            receiptBodyGuid = auxReceiptsBodysGuid;

                            if (!dr.IsNull("ReceiptsBodysGuid")) { receiptBody.Guid = new Guid(dr["ReceiptsBodysGuid"].ToString()); }
                            if (!dr.IsNull("ReceiptsBodysDocumentGuid")) { receiptBody.DocumentGuid = new Guid(dr["ReceiptsBodysDocumentGuid"].ToString()); }
                            if (!dr.IsNull("ReceiptsBodysDocumentTypeId")) { receiptBody.DocumentTypeId = Convert.ToInt32(dr["ReceiptsBodysDocumentTypeId"].ToString()); }
                            if (!dr.IsNull("ReceiptsBodysSerieId")) { receiptBody.SerieId = Convert.ToInt32(dr["ReceiptsBodysSerieId"].ToString()); }
                            if (!dr.IsNull("ReceiptsBodysNumber")) { receiptBody.Number = Convert.ToInt32(dr["ReceiptsBodysNumber"].ToString()); }
                            if (!dr.IsNull("ReceiptsBodysDocumentTypeDescription")) { receiptBody.DocumentTypeDescription = dr["ReceiptsBodysDocumentTypeDescription"].ToString(); }
                            if (!dr.IsNull("ReceiptsBodysCreationDate")) { receiptBody.CreationDate = Convert.ToDateTime(dr["ReceiptsBodysCreationDate"].ToString()); }
                            if (!dr.IsNull("ReceiptsBodysCurrencyId")) { receiptBody.CurrencyId = Convert.ToInt32(dr["ReceiptsBodysCurrencyId"].ToString()); }
                            if (!dr.IsNull("ReceiptsBodysCurrencyRate")) { receiptBody.CurrencyRate = StringUtils.StringToDecimal(dr["ReceiptsBodysCurrencyRate"].ToString()); }
                            if (!dr.IsNull("ReceiptsBodysDueDate")) { receiptBody.DueDate = Convert.ToDateTime(dr["ReceiptsBodysDueDate"].ToString()); }
                            if (!dr.IsNull("ReceiptsBodysTotal")) { receiptBody.Total = StringUtils.StringToDecimal(dr["ReceiptsBodysTotal"].ToString()); }
                            if (!dr.IsNull("ReceiptsBodysDueValue")) { receiptBody.DueValue = StringUtils.StringToDecimal(dr["ReceiptsBodysDueValue"].ToString()); }
                            if (!dr.IsNull("ReceiptsBodysNetAmount")) { receiptBody.NetAmount = StringUtils.StringToDecimal(dr["ReceiptsBodysNetAmount"].ToString()); }
                            if (!dr.IsNull("ReceiptsBodysTotalIncome")) { receiptBody.TotalIncome = StringUtils.StringToDecimal(dr["ReceiptsBodysTotalIncome"].ToString()); }
                            if (!dr.IsNull("ReceiptsBodysTotalTaxes")) { receiptBody.TotalTaxes = StringUtils.StringToDecimal(dr["ReceiptsBodysTotalTaxes"].ToString()); }
                            if (!dr.IsNull("ReceiptsBodysHoldingTaxValue")) { receiptBody.HoldingTaxValue = StringUtils.StringToDecimal(dr["ReceiptsBodysHoldingTaxValue"].ToString()); }
                            if (!dr.IsNull("ReceiptsBodysTotalHoldingTaxes")) { receiptBody.TotalHoldingTaxes = StringUtils.StringToDecimal(dr["ReceiptsBodysTotalHoldingTaxes"].ToString()); }

                            if (!dr.IsNull("ReceiptsBodysTypeShortDescription")) { receiptBody.DocumentTypeShortDescriptionHolder = dr["ReceiptsBodysTypeShortDescription"].ToString(); }
                            if (!dr.IsNull("ReceiptsHeadersInvoiceType")) { receiptBody.InvoiceTypeHolder = dr["ReceiptsHeadersInvoiceType"].ToString(); }

                            // Records the body under the current header so later rows that repeat
                            // it, for example one per payment or tax detail, do not add it again.
                            tempReceiptsBodys.Add(auxReceiptsBodysGuid, auxHeaderGuid);
                            receiptHeader.ReceiptBodyList.Add(receiptBody);
                        }

                        #endregion Body

                        #region Payments

                        Guid auxReceiptsPaymentDetailsDocumentGuid = Guid.Empty;
                        Guid auxReceiptsPaymentDetailsGuid = Guid.Empty;

                        // A NULL payment column from the left join turns into an empty string and
                        // fails TryParse, so rows without a payment detail simply skip this block.
                        // The payment must belong to the current header and must not match the
                        // last payment built or any payment already recorded for this header.
                        if (Guid.TryParse(dr["ReceiptsPaymentDetailsDocumentGuid"].ToString(), out auxReceiptsPaymentDetailsDocumentGuid)
                           && Guid.TryParse(dr["ReceiptsPaymentDetailsGuid"].ToString(), out auxReceiptsPaymentDetailsGuid)
                           && auxReceiptsPaymentDetailsDocumentGuid == auxHeaderGuid
                           && receiptPaymentGuid != auxReceiptsPaymentDetailsGuid
                           && !tempReceiptsPayments.ContainsKey(auxReceiptsPaymentDetailsGuid))
                        {
                            // Updated before the fields are copied so the next row carrying the
                            // same payment is rejected by the cheaper Guid comparison.
                            receiptPaymentGuid = auxReceiptsPaymentDetailsGuid;
                            receiptPaymentDetail = new ReceiptPaymentDetailBE();

                            // As in the header, NULL columns leave the constructor's values in
                            // place. PaymentMechanism comes from the XConfigPaymentTypes lookup
                            // and stays unset when the payment type has no configuration row.
                            if (!dr.IsNull("ReceiptsPaymentDetailsGuid")) { receiptPaymentDetail.Guid = new Guid(dr["ReceiptsPaymentDetailsGuid"].ToString()); }
                            if (!dr.IsNull("ReceiptsPaymentDetailsDocumentGuid")) { receiptPaymentDetail.DocumentGuid = new Guid(dr["ReceiptsPaymentDetailsDocumentGuid"].ToString()); }
                            if (!dr.IsNull("ReceiptsPaymentDetailsPaymentTypeId")) { receiptPaymentDetail.PaymentTypeId = Convert.ToInt32(dr["ReceiptsPaymentDetailsPaymentTypeId"].ToString()); }
                            if (!dr.IsNull("ReceiptsPaymentDetailsCurrencyId")) { receiptPaymentDetail.CurrencyId = Convert.ToInt32(dr["ReceiptsPaymentDetailsCurrencyId"].ToString()); }
                            if (!dr.IsNull("ReceiptsPaymentDetailsCurrencyRate")) { receiptPaymentDetail.CurrencyRate = StringUtils.StringToDecimal(dr["ReceiptsPaymentDetailsCurrencyRate"].ToString()); }
                            if (!dr.IsNull("ReceiptsPaymentDetailsNetAmount")) { receiptPaymentDetail.NetAmount = StringUtils.StringToDecimal(dr["ReceiptsPaymentDetailsNetAmount"].ToString()); }
                            if (!dr.IsNull("XConfigPaymentTypesPaymentMechanism")) { receiptPaymentDetail.PaymentMechanism = dr["XConfigPaymentTypesPaymentMechanism"].ToString(); }

                            // Recorded in the header's set; the payments repeat once per body and
                            // tax detail combination, so without the set they would be added again
                            // on later rows. Example: two bodies each with one tax detail and two
                            // payments give four rows but two payment objects.
                            tempReceiptsPayments.Add(auxReceiptsPaymentDetailsGuid, auxReceiptsPaymentDetailsDocumentGuid);
                            receiptHeader.ReceiptPaymentDetailList.Add(receiptPaymentDetail);
                        }

                        #endregion Payments

                        #region Tax Taxes

                        Guid auxReceiptsTaxDetailsBodyGuid = Guid.Empty;
                        Guid auxReceiptsTaxDetailsGuid = Guid.Empty;

                        // Rows without a tax detail fail TryParse and skip this block. The detail
                        // must belong to the body on this row and must not match the previous tax
                        // Guid or any already recorded for the current body. Example: one body
                        // with two payments and one tax detail T1 gives two rows; T1 is built on
                        // the first and skipped on the second because receiptTaxDetailGuid equals
                        // T1.
                        if (Guid.TryParse(dr["ReceiptsTaxDetailsBodyGuid"].ToString(), out auxReceiptsTaxDetailsBodyGuid)
                            && Guid.TryParse(dr["ReceiptsTaxDetailsGuid"].ToString(), out auxReceiptsTaxDetailsGuid)
                            && auxReceiptsTaxDetailsBodyGuid == auxReceiptsBodysGuid
                            && receiptTaxDetailGuid != auxReceiptsTaxDetailsGuid
                            && !tempReceiptsTaxDetails.ContainsKey(auxReceiptsTaxDetailsGuid))
                        {
                            // Stored before copying so a directly following row with the same tax
                            // detail is skipped without a dictionary lookup.
                            receiptTaxDetailGuid = auxReceiptsTaxDetailsGuid;
                            receiptTaxDetail = new ReceiptTaxDetailBE();

                            if (!dr.IsNull("ReceiptsTaxDetailsGuid")) { receiptTaxDetail.Guid = new Guid(dr["ReceiptsTaxDetailsGuid"].ToString()); }
                            if (!dr.IsNull("ReceiptsTaxDetailsBodyGuid")) { receiptTaxDetail.BodyGuid = new Guid(dr["ReceiptsTaxDetailsBodyGuid"].ToString()); }
                            if (!dr.IsNull("ReceiptsTaxDetailsTaxId")) { receiptTaxDetail.TaxId = Convert.ToInt32(dr["ReceiptsTaxDetailsTaxId"].ToString()); }
                            if (!dr.IsNull("ReceiptsTaxDetailsTaxValue")) { receiptTaxDetail.TaxValue = StringUtils.StringToDecimal(dr["ReceiptsTaxDetailsTaxValue"].ToString()); }
                            if (!dr.IsNull("ReceiptsTaxDetailsCurrencyId")) { receiptTaxDetail.CurrencyId = Convert.ToInt32(dr["ReceiptsTaxDetailsCurrencyId"].ToString()); }
                            if (!dr.IsNull("ReceiptsTaxDetailsCurrencyRate")) { receiptTaxDetail.CurrencyRate = StringUtils.StringToDecimal(dr["ReceiptsTaxDetailsCurrencyRate"].ToString()); }
                            if (!dr.IsNull("ReceiptsTaxDetailsTotalIncome")) { receiptTaxDetail.TotalIncome = StringUtils.StringToDecimal(dr["ReceiptsTaxDetailsTotalIncome"].ToString()); }
                            if (!dr.IsNull("ReceiptsTaxDetailsTotalTaxes")) { receiptTaxDetail.TotalTaxes = StringUtils.StringToDecimal(dr["ReceiptsTaxDetailsTotalTaxes"].ToString()); }
                            if (!dr.IsNull("ReceiptsTaxDetailsTotal")) { receiptTaxDetail.Total = StringUtils.StringToDecimal(dr["ReceiptsTaxDetailsTotal"].ToString()); }
                            if (!dr.IsNull("ReceiptsTaxDetailsNetAmount")) { receiptTaxDetail.NetAmount = StringUtils.StringToDecimal(dr["ReceiptsTaxDetailsNetAmount"].ToString()); }
                            if (!dr.IsNull("ReceiptsTaxDetailsDueValue")) { receiptTaxDetail.DueValue = StringUtils.StringToDecimal(dr["ReceiptsTaxDetailsDueValue"].ToString()); }

                            // Tax type, code, description and exemption key come from the
                            // XConfigTaxes lookup; when the tax has no configuration row these
                            // holders keep their defaults.
                            if (!dr.IsNull("XConfigTaxesTaxType")) { receiptTaxDetail.TaxTypeHolder = dr["XConfigTaxesTaxType"].ToString(); }
                            if (!dr.IsNull("XConfigTaxesTaxCode")) { receiptTaxDetail.TaxCodeHolder = dr["XConfigTaxesTaxCode"].ToString(); }
                            if (!dr.IsNull("XConfigTaxesDocumentDescription")) { receiptTaxDetail.TaxExemptionReasonHolder = dr["XConfigTaxesDocumentDescription"].ToString(); }
                            if (!dr.IsNull("XConfigTaxesTaxExemptionKeyId")) { receiptTaxDetail.TaxExemptionReasonKeyIdHolder = dr["XConfigTaxesTaxExemptionKeyId"].ToString(); }

                            // Added to the set belonging to the current body; it is discarded when
                            // the next body is built.
                            tempReceiptsTaxDetails.Add(auxReceiptsTaxDetailsGuid, auxReceiptsTaxDetailsBodyGuid);

                            // Goes to receiptBody, the most recently built body. The body ordering
                            // makes that the body of this row, since rows repeating an existing
                            // body follow the row that created it.
                            receiptBody.ReceiptTaxDetailList.Add(receiptTaxDetail);
                        }

                        #endregion Tax Taxes
                    }
                    // Every row has been folded into the tree; headers whose joins produced many
                    // rows appear once, each holding its distinct bodies, payments and tax
                    // details.
                    return receiptHeaderList;
                }

                // Reached only when GetDataTable gave no table; the list is still empty at this
                // point.
                return receiptHeaderList;
            }
            catch (Exception ex)
            {
                // Writes the index of the row being processed, then the exception, so a bad record
                // can be found in the result set; the index is 0 if the failure came from building
                // or running the query.
                Log.Write("CurrentPosition @ " + hPosition.ToString());
                Log.Write(ex);
                // The exception is passed on to the caller after logging; nothing is returned on
                // failure.
                throw ex;
            }
        }
    }
}
