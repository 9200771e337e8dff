/*
 * Loads receipts and bank-settled documents for a date range and turns them into entity objects.
 * GetAllPaymentsDocuments runs one wide left-join query and folds its flat rows into a tree of
 * header, bodies, per-body tax details and per-header payment details. It uses last-seen GUIDs and
 * per-receipt lookup tables to drop the repeats the join produces. GetAllBankPaymentsDocuments
 * maps documents that have a matching bank history row through DocumentHeaderProvider, keeping one
 * header per GUID stamped with its movement date. Both methods turn certification numbers into
 * integer text before splicing them into SQL. Both log a failure before throwing it on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data.Document
{
    public partial class SaftDocumentProvider
    {
        /// <summary>
        /// Returns one ReceiptHeaderBE per receipt created between StartDate and EndDate (whole
        /// days, both ends inclusive) whose header type has InvoiceType 'RE'. Because bodies and
        /// payment details are joined side by side, a receipt's rows are their cross product.
        /// Example: bodies B1 and B2, payments P1 and P2, taxes T1 and T2 on B1 and T3 on B2 give
        /// six rows. The loop below still builds exactly one header, two bodies, two payments, two
        /// taxes under B1 and one tax under B2.
        /// </summary>
        public List<ReceiptHeaderBE> GetAllPaymentsDocuments(DateTime StartDate, DateTime EndDate, bool isSimplifiedSAFT, List<string> certificationNumbers)
        {
            // Declared outside the try so the catch block can log which row was being read when
            // something failed.
            var currentPosition = 0;
            try
            {
                // Each certification number is parsed as a long and printed back in invariant
                // form, so "0042" becomes "42". A value that is not an integer throws
                // FormatException, and a null list throws from Select. Either one is logged and
                // rethrown by the catch below.
                List<string> safeCertificationNumbers = certificationNumbers.Select(number => long.Parse(number, NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)).ToList();

                // XTH and XTB are two aliases of the same document-type table: one for the
                // receipt's own type, one for the type of each settled document in the body. The
                // WHERE conditions on the series and on XTH compare columns from left-joined
                // tables, so rows with no matching series or header type are dropped. The two
                // placeholders are replaced before the query runs. The ORDER BY keeps all rows of
                // one receipt together and, within it, all rows of one body together. The loop
                // depends on that grouping.
                string query = @" Select   
	ReceiptsHeaders.Guid as ReceiptsHeadersGuid,
	ReceiptsHeaders.DocumentTypeId as ReceiptsHeadersDocumentTypeId,
	ReceiptsHeaders.SerieId as ReceiptsHeadersSerieId,
	ReceiptsHeaders.Number as ReceiptsHeadersNumber,
	ReceiptsHeaders.OsDate as ReceiptsHeadersOsDate,
	ReceiptsHeaders.CreationDate as ReceiptsHeadersCreationDate,
	ReceiptsHeaders.CreationUserId as ReceiptsHeadersCreationUserId,
	ReceiptsHeaders.EntityKeyId as ReceiptsHeadersEntityKeyId,
	ReceiptsHeaders.EntityDescription as ReceiptsHeadersEntityDescription,
	ReceiptsHeaders.EntityAddress as ReceiptsHeadersEntityAddress,
	ReceiptsHeaders.EntityPostalCode as ReceiptsHeadersEntityPostalCode,
	ReceiptsHeaders.EntityCity as ReceiptsHeadersEntityCity,
	ReceiptsHeaders.EntityState as ReceiptsHeadersEntityState,
	ReceiptsHeaders.EntityVat as ReceiptsHeadersEntityVat,
	ReceiptsHeaders.CurrencyId as ReceiptsHeadersCurrencyId,
	ReceiptsHeaders.CurrencyRate as ReceiptsHeadersCurrencyRate,
	ReceiptsHeaders.DiscountPercentage as ReceiptsHeadersDiscountPercentage,
	ReceiptsHeaders.DiscountValue as ReceiptsHeadersDiscountValue,
	ReceiptsHeaders.Total as ReceiptsHeadersTotal,
	ReceiptsHeaders.OtherValues as ReceiptsHeadersOtherValues,
	ReceiptsHeaders.Obs as ReceiptsHeadersObs,
	ifnull(ReceiptsHeaders.Deleted, 0) as ReceiptsHeadersDeleted,
	ReceiptsHeaders.TotalIncome as ReceiptsHeadersTotalIncome,
	ReceiptsHeaders.TotalTaxes as ReceiptsHeadersTotalTaxes,
	ReceiptsHeaders.StatusReason as ReceiptsHeadersStatusReason,
	(Case
		When XConfigDocumentsSeries.CashRegime = 1 then 'RC'
		else 'RG'
	end) as ReceiptsHeadersPaymentType,
	XTH.KeyId as ReceiptHeaderTypeShortDescription,
	XTH.InvoiceType as ReceiptHeaderInvoiceType,
	'P' as ReceiptHeadersSourcePayment,

	ReceiptsBodys.Guid as ReceiptsBodysGuid,
	ReceiptsBodys.DocumentGuid as ReceiptsBodysDocumentGuid,
	ReceiptsBodys.DocumentTypeId as ReceiptsBodysDocumentTypeId,
	ReceiptsBodys.SerieId as ReceiptsBodysSerieId,
	ReceiptsBodys.Number as ReceiptsBodysNumber,
	ReceiptsBodys.DocumentTypeDescription as ReceiptsBodysDocumentTypeDescription,
	ReceiptsBodys.CreationDate as ReceiptsBodysCreationDate,
	ReceiptsBodys.CurrencyId as ReceiptsBodysCurrencyId,
	ReceiptsBodys.CurrencyRate as ReceiptsBodysCurrencyRate,
	ReceiptsBodys.DueDate as ReceiptsBodysDueDate,
	ReceiptsBodys.Total as ReceiptsBodysTotal,
	ReceiptsBodys.DueValue as ReceiptsBodysDueValue,
	ReceiptsBodys.NetAmount as ReceiptsBodysNetAmount,
	ReceiptsBodys.TotalIncome as ReceiptsBodysTotalIncome,
	ReceiptsBodys.TotalTaxes as ReceiptsBodysTotalTaxes,
	ReceiptsBodys.HoldingTaxValue as ReceiptsBodysHoldingTaxValue,
	ReceiptsBodys.TotalHoldingTaxes as ReceiptsBodysTotalHoldingTaxes,
	XTB.KeyId as ReceiptsBodysTypeShortDescription,
	XTB.InvoiceType as ReceiptsHeadersInvoiceType,

	ReceiptsPaymentDetails.Guid as ReceiptsPaymentDetailsGuid,
	ReceiptsPaymentDetails.DocumentGuid as ReceiptsPaymentDetailsDocumentGuid,
	ReceiptsPaymentDetails.PaymentTypeId as ReceiptsPaymentDetailsPaymentTypeId,
	ReceiptsPaymentDetails.CurrencyId as ReceiptsPaymentDetailsCurrencyId,
	ReceiptsPaymentDetails.CurrencyRate as ReceiptsPaymentDetailsCurrencyRate,
	ReceiptsPaymentDetails.NetAmount as ReceiptsPaymentDetailsNetAmount,
	XConfigPaymentTypes.PaymentMechanism as XConfigPaymentTypesPaymentMechanism,

	ReceiptsTaxDetails.Guid as ReceiptsTaxDetailsGuid,
	ReceiptsTaxDetails.BodyGuid as ReceiptsTaxDetailsBodyGuid,
	ReceiptsTaxDetails.TaxId as ReceiptsTaxDetailsTaxId,
	ReceiptsTaxDetails.TaxValue as ReceiptsTaxDetailsTaxValue,
	ReceiptsTaxDetails.CurrencyId as ReceiptsTaxDetailsCurrencyId,
	ReceiptsTaxDetails.CurrencyRate as ReceiptsTaxDetailsCurrencyRate,
	ReceiptsTaxDetails.TotalIncome as ReceiptsTaxDetailsTotalIncome,
	ReceiptsTaxDetails.TotalTaxes as ReceiptsTaxDetailsTotalTaxes,
	ReceiptsTaxDetails.Netamount as ReceiptsTaxDetailsNetAmount,
	ReceiptsTaxDetails.DueValue as ReceiptsTaxDetailsDueValue,
	ReceiptsTaxDetails.Total as ReceiptsTaxDetailsTotal,
	XConfigTaxes.TaxType as XConfigTaxesTaxType,
	XConfigTaxes.TaxCode as XConfigTaxesTaxCode,
	XConfigTaxes.DocumentDescription as XConfigTaxesDocumentDescription,
	XConfigTaxes.ExemptionKeyId as XConfigTaxesTaxExemptionKeyId
	from
	ReceiptsHeaders
		left join
	ReceiptsBodys ON ReceiptsHeaders.Guid = ReceiptsBodys.DocumentGuid
		left join
	ReceiptsPaymentDetails ON ReceiptsHeaders.Guid = ReceiptsPaymentDetails.DocumentGuid
		left join
	ReceiptsTaxDetails ON ReceiptsBodys.Guid = ReceiptsTaxDetails.BodyGuid
		left join
	XConfigDocumentsSeries ON ReceiptsHeaders.SerieId = XConfigDocumentsSeries.Id
		left join
	XConfigDocumentsTypes as XTH ON ReceiptsHeaders.DocumentTypeId = XTH.Id
		left join
	XConfigDocumentsTypes XTB ON ReceiptsBodys.DocumentTypeId = XTB.Id
		left join
	XConfigPaymentTypes ON ReceiptsPaymentDetails.PaymentTypeid = XConfigPaymentTypes.Id
		left join
	XConfigTaxes ON ReceiptsTaxDetails.TaxId = XConfigTaxes.Id
	where
	Date(ReceiptsHeaders.CreationDate) >= Date('" + StartDate.ToString("yyyy-MM-dd") + @"')
		and Date(ReceiptsHeaders.CreationDate) <= Date('" + EndDate.ToString("yyyy-MM-dd") + @"')
        and xconfigdocumentsseries.sourcebilling <> 4
       and XTH.InvoiceType = 'RE' 
			<<CASHREGIME>>
        <<CERTIFICATIONNUMBER>>
    order by ReceiptsHeaders.DocumentTypeId, ReceiptsHeaders.SerieId, ReceiptsHeaders.Number, ReceiptsBodys.Id; ";

                // With the simplified flag only cash-regime series are read; otherwise the
                // placeholder is removed and series of either regime are included.
                query = query.Replace("<<CASHREGIME>>",
                    isSimplifiedSAFT ? "and XConfigDocumentsSeries.CashRegime = 1" : "");

                // A single number is matched with "=", any other count with an IN list of the
                // normalized numbers joined by commas, e.g. "42,43".
                if (safeCertificationNumbers.Count == 1)
                {
                    query = query.Replace("<<CERTIFICATIONNUMBER>>", " and xconfigdocumentsseries.CertificationNumber = " + safeCertificationNumbers[0]);    
                }
                else
                {
                    query = query.Replace("<<CERTIFICATIONNUMBER>>", " and xconfigdocumentsseries.CertificationNumber IN (" + String.Join(",", safeCertificationNumbers) +")");
                }


                // The query carries all its values inline, so it runs with no parameter list.
                DataTable QueryResult = _currentDb.GetDataTable(query);
                List<ReceiptHeaderBE> receiptHeaderList = new List<ReceiptHeaderBE>();
                // A null table skips the loop and yields the empty list.
                if (QueryResult != null)
                {
                    // currentReceiptHeader and currentReceiptBody live across iterations: later
                    // rows add payment and tax details to the objects created by an earlier row.
                    ReceiptHeaderBE currentReceiptHeader = null;
                    ReceiptBodyBE currentReceiptBody = null;
                    ReceiptPaymentDetailBE currentReceiptPaymentDetail;
                    ReceiptTaxDetailBE currentReceiptTaxDetail;

                    // Payment-detail GUIDs already added to the current receipt, mapped to the
                    // receipt GUID. It is recreated for every new receipt, so a payment repeated
                    // once per body and per tax row is added only once.
                    Dictionary<Guid, Guid> paymentReferenceBody = new Dictionary<Guid, Guid>();
                    // Tax-detail GUIDs already added to the current body; recreated for each new
                    // body.
                    Dictionary<Guid, Guid> taxReferenceBody = new Dictionary<Guid, Guid>();
                    // Body GUIDs already added to the current receipt; recreated for each new
                    // receipt, so a body repeated once per payment row is added only once.
                    Dictionary<Guid, Guid> bodyReferenceHeader = new Dictionary<Guid, Guid>();

                    // Last-seen GUIDs give a quick check against the previous row. The
                    // dictionaries above catch repeats that are not adjacent, such as T1 coming
                    // back after T2 when the second payment's rows start.
                    Guid receiptHeaderGuidAux = Guid.Empty;
                    Guid receiptBodyGuidAux = Guid.Empty;
                    Guid receiptPaymentDetailGuidAux = Guid.Empty;
                    Guid receiptTaxDetailGuidAux = Guid.Empty;

                    currentPosition = 0;

                    for (; currentPosition < QueryResult.Rows.Count; currentPosition++)
                    {
                        DataRow dataRow = QueryResult.Rows[currentPosition];

                        // The header GUID comes from the base table, so it is present on every
                        // row. Text that does not parse as a GUID aborts the whole read.
                        if (!Guid.TryParse(dataRow["ReceiptsHeadersGuid"].ToString(), out var AuxReceiptsHeadersGuid))
                        {
                            throw new Exception("Erro ao Importar Recibos");
                        }

                        // A change of header GUID starts a new receipt. This only groups correctly
                        // because the ORDER BY keeps one receipt's rows adjacent; scattered rows
                        // would add the same receipt to the list more than once.
                        if (receiptHeaderGuidAux != AuxReceiptsHeadersGuid)
                        {
                            currentReceiptHeader = new ReceiptHeaderBE();
                            // Reset here so body and payment lookups of the previous receipt
                            // cannot suppress details of this one.
                            bodyReferenceHeader = new Dictionary<Guid, Guid>();
                            paymentReferenceBody = new Dictionary<Guid, Guid>();

                            receiptHeaderGuidAux = AuxReceiptsHeadersGuid;

                            if (!dataRow.IsNull("ReceiptsHeadersGuid"))
                            {
                                currentReceiptHeader.Guid = new Guid(dataRow["ReceiptsHeadersGuid"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsHeadersDocumentTypeId"))
                            {
                                currentReceiptHeader.DocumentTypeId = Convert.ToInt32(dataRow["ReceiptsHeadersDocumentTypeId"]);
                            }

                            if (!dataRow.IsNull("ReceiptsHeadersSerieId"))
                            {
                                currentReceiptHeader.SerieId = Convert.ToInt32(dataRow["ReceiptsHeadersSerieId"]);
                            }

                            if (!dataRow.IsNull("ReceiptsHeadersNumber"))
                            {
                                // Numeric columns go through ToString and Convert.ToInt32, so text
                                // that is not a plain integer throws. The catch then logs the
                                // current row index.
                                currentReceiptHeader.Number = Convert.ToInt32(dataRow["ReceiptsHeadersNumber"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsHeadersOsDate"))
                            {
                                currentReceiptHeader.OsDate = Convert.ToDateTime(dataRow["ReceiptsHeadersOsDate"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsHeadersCreationDate"))
                            {
                                currentReceiptHeader.CreationDate = Convert.ToDateTime(dataRow["ReceiptsHeadersCreationDate"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsHeadersCreationUserId"))
                            {
                                currentReceiptHeader.CreationUserId = Convert.ToInt32(dataRow["ReceiptsHeadersCreationUserId"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsHeadersEntityKeyId"))
                            {
                                currentReceiptHeader.EntityKeyId = dataRow["ReceiptsHeadersEntityKeyId"].ToString();
                            }

                            if (!dataRow.IsNull("ReceiptsHeadersEntityDescription"))
                            {
                                currentReceiptHeader.EntityDescription = dataRow["ReceiptsHeadersEntityDescription"].ToString();
                            }

                            if (!dataRow.IsNull("ReceiptsHeadersEntityAddress"))
                            {
                                currentReceiptHeader.EntityAddress = dataRow["ReceiptsHeadersEntityAddress"].ToString();
                            }

                            if (!dataRow.IsNull("ReceiptsHeadersEntityPostalCode"))
                            {
                                currentReceiptHeader.EntityPostalCode = dataRow["ReceiptsHeadersEntityPostalCode"].ToString();
                            }

                            if (!dataRow.IsNull("ReceiptsHeadersEntityCity"))
                            {
                                currentReceiptHeader.EntityCity = dataRow["ReceiptsHeadersEntityCity"].ToString();
                            }

                            if (!dataRow.IsNull("ReceiptsHeadersEntityState"))
                            {
                                currentReceiptHeader.EntityState = dataRow["ReceiptsHeadersEntityState"].ToString();
                            }

                            if (!dataRow.IsNull("ReceiptsHeadersEntityVat"))
                            {
                                // Only the VAT value is trimmed; the other entity text fields are
                                // copied as stored.
                                currentReceiptHeader.EntityVat = dataRow["ReceiptsHeadersEntityVat"].ToString().Trim();
                            }

                            if (!dataRow.IsNull("ReceiptsHeadersCurrencyId"))
                            {
                                currentReceiptHeader.CurrencyId = Convert.ToInt32(dataRow["ReceiptsHeadersCurrencyId"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsHeadersCurrencyRate"))
                            {
                                // Decimal columns are converted from their string form by
                                // StringUtils.StringToDecimal rather than read as typed values.
                                currentReceiptHeader.CurrencyRate = StringUtils.StringToDecimal(dataRow["ReceiptsHeadersCurrencyRate"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsHeadersDiscountPercentage"))
                            {
                                currentReceiptHeader.DiscountPercentage = StringUtils.StringToDecimal(dataRow["ReceiptsHeadersDiscountPercentage"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsHeadersDiscountValue"))
                            {
                                currentReceiptHeader.DiscountValue = StringUtils.StringToDecimal(dataRow["ReceiptsHeadersDiscountValue"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsHeadersTotal"))
                            {
                                currentReceiptHeader.Total = StringUtils.StringToDecimal(dataRow["ReceiptsHeadersTotal"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsHeadersOtherValues"))
                            {
                                currentReceiptHeader.OtherValues = StringUtils.StringToDecimal(dataRow["ReceiptsHeadersOtherValues"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsHeadersObs"))
                            {
                                currentReceiptHeader.Obs = dataRow["ReceiptsHeadersObs"].ToString();
                            }

                            if (!dataRow.IsNull("ReceiptsHeadersDeleted"))
                            {
                                // The query wraps Deleted in ifnull(..., 0), so this column is
                                // never null and the flag is always set, using the database type
                                // to interpret the stored value.
                                currentReceiptHeader.Deleted = DbUtil.GetBoolean(_currentDb.DbType, dataRow["ReceiptsHeadersDeleted"]);
                            }

                            if (!dataRow.IsNull("ReceiptsHeadersTotalIncome"))
                            {
                                currentReceiptHeader.TotalIncome = StringUtils.StringToDecimal(dataRow["ReceiptsHeadersTotalIncome"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsHeadersTotalTaxes"))
                            {
                                currentReceiptHeader.TotalTaxes = StringUtils.StringToDecimal(dataRow["ReceiptsHeadersTotalTaxes"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsHeadersStatusReason"))
                            {
                                currentReceiptHeader.StatusReason = dataRow["ReceiptsHeadersStatusReason"].ToString();
                            }

                            // Comes from the CASE in the query: 'RC' when the series has
                            // CashRegime 1, 'RG' for any other value including NULL.
                            if (!dataRow.IsNull("ReceiptsHeadersPaymentType"))
                            {
                                currentReceiptHeader.PaymentTypeHolder = dataRow["ReceiptsHeadersPaymentType"].ToString();
                            }

                            if (!dataRow.IsNull("ReceiptHeaderTypeShortDescription"))
                            {
                                currentReceiptHeader.DocumentTypeShortDescriptionHolder = dataRow["ReceiptHeaderTypeShortDescription"].ToString();
                            }

                            if (!dataRow.IsNull("ReceiptHeaderInvoiceType"))
                            {
                                currentReceiptHeader.InvoiceTypeHolder = dataRow["ReceiptHeaderInvoiceType"].ToString();
                            }

                            if (!dataRow.IsNull("ReceiptHeadersSourcePayment"))
                            {
                                currentReceiptHeader.SourcePaymentHolder = dataRow["ReceiptHeadersSourcePayment"].ToString();
                            }

                            // Built from type, series and number, so it must stay after those
                            // three fields are filled.
                            currentReceiptHeader.DocumentIdentifier = new DocumentIdentifier(currentReceiptHeader.DocumentTypeId, currentReceiptHeader.SerieId, currentReceiptHeader.Number).StringIdentifier;
                            // The header is added on its first row; later rows of the same receipt
                            // change this same instance through currentReceiptHeader.
                            receiptHeaderList.Add(currentReceiptHeader);
                        }

                        // Bodies are left-joined, so a receipt with no body rows yields DBNull
                        // here, whose empty text fails to parse. Every receipt read by this method
                        // must therefore have at least one body, or the whole call throws.
                        if (!Guid.TryParse(dataRow["ReceiptsBodysDocumentGuid"].ToString(), out var AuxReceiptsBodysDocumentGuid))
                        {
                            throw new Exception("Erro ao Importar Recibos - ReceiptsBodys");
                        }

                        if (!Guid.TryParse(dataRow["ReceiptsBodysGuid"].ToString(), out var AuxReceiptsBodysGuid))
                        {
                            throw new Exception("Erro ao Importar Recibos - ReceiptsBodys");
                        }


                        // A body is created the first time its GUID appears within the current
                        // receipt. After that, rows repeated for other payments or taxes leave
                        // currentReceiptBody pointing at the same object.
                        if (receiptHeaderGuidAux == AuxReceiptsHeadersGuid
                            && receiptBodyGuidAux != AuxReceiptsBodysGuid
                            && !bodyReferenceHeader.ContainsKey(AuxReceiptsBodysGuid)
                        )
                        {
                            currentReceiptBody = new ReceiptBodyBE();
                            // New body, new tax lookup: tax GUIDs are only tracked per body.
                            taxReferenceBody = new Dictionary<Guid, Guid>();
                            receiptBodyGuidAux = AuxReceiptsBodysGuid;

                            if (!dataRow.IsNull("ReceiptsBodysGuid"))
                            {
                                currentReceiptBody.Guid = new Guid(dataRow["ReceiptsBodysGuid"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsBodysDocumentGuid"))
                            {
                                currentReceiptBody.DocumentGuid = new Guid(dataRow["ReceiptsBodysDocumentGuid"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsBodysDocumentTypeId"))
                            {
                                currentReceiptBody.DocumentTypeId = Convert.ToInt32(dataRow["ReceiptsBodysDocumentTypeId"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsBodysSerieId"))
                            {
                                currentReceiptBody.SerieId = Convert.ToInt32(dataRow["ReceiptsBodysSerieId"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsBodysNumber"))
                            {
                                currentReceiptBody.Number = Convert.ToInt32(dataRow["ReceiptsBodysNumber"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsBodysDocumentTypeDescription"))
                            {
                                currentReceiptBody.DocumentTypeDescription = dataRow["ReceiptsBodysDocumentTypeDescription"].ToString();
                            }

                            if (!dataRow.IsNull("ReceiptsBodysCreationDate"))
                            {
                                currentReceiptBody.CreationDate = Convert.ToDateTime(dataRow["ReceiptsBodysCreationDate"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsBodysCurrencyId"))
                            {
                                currentReceiptBody.CurrencyId = Convert.ToInt32(dataRow["ReceiptsBodysCurrencyId"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsBodysCurrencyRate"))
                            {
                                currentReceiptBody.CurrencyRate = StringUtils.StringToDecimal(dataRow["ReceiptsBodysCurrencyRate"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsBodysDueDate"))
                            {
                                currentReceiptBody.DueDate = Convert.ToDateTime(dataRow["ReceiptsBodysDueDate"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsBodysTotal"))
                            {
                                currentReceiptBody.Total = StringUtils.StringToDecimal(dataRow["ReceiptsBodysTotal"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsBodysDueValue"))
                            {
                                currentReceiptBody.DueValue = StringUtils.StringToDecimal(dataRow["ReceiptsBodysDueValue"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsBodysNetAmount"))
                            {
                                currentReceiptBody.NetAmount = StringUtils.StringToDecimal(dataRow["ReceiptsBodysNetAmount"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsBodysTotalIncome"))
                            {
                                currentReceiptBody.TotalIncome = StringUtils.StringToDecimal(dataRow["ReceiptsBodysTotalIncome"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsBodysTotalTaxes"))
                            {
                                currentReceiptBody.TotalTaxes = StringUtils.StringToDecimal(dataRow["ReceiptsBodysTotalTaxes"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsBodysHoldingTaxValue"))
                            {
                                currentReceiptBody.HoldingTaxValue = StringUtils.StringToDecimal(dataRow["ReceiptsBodysHoldingTaxValue"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsBodysTotalHoldingTaxes"))
                            {
                                currentReceiptBody.TotalHoldingTaxes = StringUtils.StringToDecimal(dataRow["ReceiptsBodysTotalHoldingTaxes"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsBodysTypeShortDescription"))
                            {
                                currentReceiptBody.DocumentTypeShortDescriptionHolder = dataRow["ReceiptsBodysTypeShortDescription"].ToString();
                            }

                            // Despite its alias, this column is XTB.InvoiceType, the type of the
                            // settled document in the body, not the receipt's own type.
                            if (!dataRow.IsNull("ReceiptsHeadersInvoiceType"))
                            {
                                currentReceiptBody.InvoiceTypeHolder = dataRow["ReceiptsHeadersInvoiceType"].ToString();
                            }

                            // Recording the body here makes later rows of the same body skip the
                            // creation block above.
                            bodyReferenceHeader.Add(AuxReceiptsBodysGuid, AuxReceiptsHeadersGuid);
                            // Bodies keep the order of their first appearance, which follows
                            // ReceiptsBodys.Id from the ORDER BY.
                            currentReceiptHeader.ReceiptBodyList.Add(currentReceiptBody);
                        }

                        // Unlike bodies, a missing payment detail is not an error. DBNull gives
                        // empty text, TryParse fails and the row simply adds no payment. The
                        // detail is added only the first time its GUID is seen for this receipt.
                        if (Guid.TryParse(dataRow["ReceiptsPaymentDetailsDocumentGuid"].ToString(), out var AuxReceiptsPaymentDetailsDocumentGuid)
                            && Guid.TryParse(dataRow["ReceiptsPaymentDetailsGuid"].ToString(), out var AuxReceiptsPaymentDetailsGuid)
                            && AuxReceiptsPaymentDetailsDocumentGuid == AuxReceiptsHeadersGuid
                            && receiptPaymentDetailGuidAux != AuxReceiptsPaymentDetailsGuid
                            && !paymentReferenceBody.ContainsKey(AuxReceiptsPaymentDetailsGuid)
                        )
                        {
                            receiptPaymentDetailGuidAux = AuxReceiptsPaymentDetailsGuid;
                            currentReceiptPaymentDetail = new ReceiptPaymentDetailBE();

                            if (!dataRow.IsNull("ReceiptsPaymentDetailsGuid"))
                            {
                                currentReceiptPaymentDetail.Guid = new Guid(dataRow["ReceiptsPaymentDetailsGuid"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsPaymentDetailsDocumentGuid"))
                            {
                                currentReceiptPaymentDetail.DocumentGuid = new Guid(dataRow["ReceiptsPaymentDetailsDocumentGuid"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsPaymentDetailsPaymentTypeId"))
                            {
                                currentReceiptPaymentDetail.PaymentTypeId = Convert.ToInt32(dataRow["ReceiptsPaymentDetailsPaymentTypeId"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsPaymentDetailsCurrencyId"))
                            {
                                currentReceiptPaymentDetail.CurrencyId = Convert.ToInt32(dataRow["ReceiptsPaymentDetailsCurrencyId"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsPaymentDetailsCurrencyRate"))
                            {
                                currentReceiptPaymentDetail.CurrencyRate = StringUtils.StringToDecimal(dataRow["ReceiptsPaymentDetailsCurrencyRate"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsPaymentDetailsNetAmount"))
                            {
                                currentReceiptPaymentDetail.NetAmount = StringUtils.StringToDecimal(dataRow["ReceiptsPaymentDetailsNetAmount"].ToString());
                            }

                            if (!dataRow.IsNull("XConfigPaymentTypesPaymentMechanism"))
                            {
                                currentReceiptPaymentDetail.PaymentMechanism = dataRow["XConfigPaymentTypesPaymentMechanism"].ToString();
                            }

                            // The key alone is used, to skip this payment on the remaining rows of
                            // the receipt.
                            paymentReferenceBody.Add(AuxReceiptsPaymentDetailsGuid, AuxReceiptsPaymentDetailsDocumentGuid);
                            // Payments hang off the header, not a body, so they are collected once
                            // per receipt whatever the number of bodies.
                            currentReceiptHeader.ReceiptPaymentDetailList.Add(currentReceiptPaymentDetail);
                        }

                        // Same pattern as payments: a row without a tax detail adds nothing. The
                        // BodyGuid check ties the tax to the body on this same row, and the lookup
                        // blocks repeats across payment rows.
                        if (Guid.TryParse(dataRow["ReceiptsTaxDetailsBodyGuid"].ToString(), out var AuxReceiptsTaxDetailsBodyGuid)
                            && Guid.TryParse(dataRow["ReceiptsTaxDetailsGuid"].ToString(), out var AuxReceiptsTaxDetailsGuid)
                            && AuxReceiptsTaxDetailsBodyGuid == AuxReceiptsBodysGuid
                            && receiptTaxDetailGuidAux != AuxReceiptsTaxDetailsGuid
                            && !taxReferenceBody.ContainsKey(AuxReceiptsTaxDetailsGuid)
                        )
                        {
                            receiptTaxDetailGuidAux = AuxReceiptsTaxDetailsGuid;
                            currentReceiptTaxDetail = new ReceiptTaxDetailBE();
                            if (!dataRow.IsNull("ReceiptsTaxDetailsGuid"))
                            {
                                currentReceiptTaxDetail.Guid = new Guid(dataRow["ReceiptsTaxDetailsGuid"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsTaxDetailsBodyGuid"))
                            {
                                currentReceiptTaxDetail.BodyGuid = new Guid(dataRow["ReceiptsTaxDetailsBodyGuid"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsTaxDetailsTaxId"))
                            {
                                currentReceiptTaxDetail.TaxId = Convert.ToInt32(dataRow["ReceiptsTaxDetailsTaxId"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsTaxDetailsTaxValue"))
                            {
                                currentReceiptTaxDetail.TaxValue = StringUtils.StringToDecimal(dataRow["ReceiptsTaxDetailsTaxValue"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsTaxDetailsCurrencyId"))
                            {
                                currentReceiptTaxDetail.CurrencyId = Convert.ToInt32(dataRow["ReceiptsTaxDetailsCurrencyId"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsTaxDetailsCurrencyRate"))
                            {
                                currentReceiptTaxDetail.CurrencyRate = StringUtils.StringToDecimal(dataRow["ReceiptsTaxDetailsCurrencyRate"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsTaxDetailsTotalIncome"))
                            {
                                currentReceiptTaxDetail.TotalIncome = StringUtils.StringToDecimal(dataRow["ReceiptsTaxDetailsTotalIncome"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsTaxDetailsTotalTaxes"))
                            {
                                currentReceiptTaxDetail.TotalTaxes = StringUtils.StringToDecimal(dataRow["ReceiptsTaxDetailsTotalTaxes"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsTaxDetailsTotal"))
                            {
                                currentReceiptTaxDetail.Total = StringUtils.StringToDecimal(dataRow["ReceiptsTaxDetailsTotal"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsTaxDetailsNetAmount"))
                            {
                                currentReceiptTaxDetail.NetAmount = StringUtils.StringToDecimal(dataRow["ReceiptsTaxDetailsNetAmount"].ToString());
                            }

                            if (!dataRow.IsNull("ReceiptsTaxDetailsDueValue"))
                            {
                                currentReceiptTaxDetail.DueValue = StringUtils.StringToDecimal(dataRow["ReceiptsTaxDetailsDueValue"].ToString());
                            }

                            if (!dataRow.IsNull("XConfigTaxesTaxType"))
                            {
                                currentReceiptTaxDetail.TaxTypeHolder = dataRow["XConfigTaxesTaxType"].ToString();
                            }

                            if (!dataRow.IsNull("XConfigTaxesTaxCode"))
                            {
                                currentReceiptTaxDetail.TaxCodeHolder = dataRow["XConfigTaxesTaxCode"].ToString();
                            }

                            if (!dataRow.IsNull("XConfigTaxesDocumentDescription"))
                            {
                                // The exemption reason text is taken from the tax configuration's
                                // DocumentDescription column.
                                currentReceiptTaxDetail.TaxExemptionReasonHolder = dataRow["XConfigTaxesDocumentDescription"].ToString();
                            }

                            if (!dataRow.IsNull("XConfigTaxesTaxExemptionKeyId"))
                            {
                                currentReceiptTaxDetail.TaxExemptionReasonKeyIdHolder = dataRow["XConfigTaxesTaxExemptionKeyId"].ToString();
                            }

                            // Marks this tax as done for the current body, so the same tax on the
                            // next payment's rows is skipped.
                            taxReferenceBody.Add(AuxReceiptsTaxDetailsGuid, AuxReceiptsTaxDetailsBodyGuid);
                            // The tax goes to currentReceiptBody, which is this row's body because
                            // a body's rows are contiguous under the ORDER BY. The BodyGuid check
                            // above only admits taxes of the row's own body.
                            currentReceiptBody.ReceiptTaxDetailList.Add(currentReceiptTaxDetail);
                        }
                    }

                    // Receipts are returned in the order of the query: document type, then series,
                    // then number.
                    return receiptHeaderList;
                }
                // Reached only when the table is null, returning the empty list.
                return receiptHeaderList;
            }
            catch (Exception ex)
            {
                // currentPosition is the zero-based index of the row being read, or 0 if the
                // failure happened before the loop began.
                Log.Write("CurrentPosition @ " + currentPosition);
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns document headers that have a bank history row moving them to status 2 from a
        /// different status, with that movement dated within startDate and endDate (whole days,
        /// both inclusive). Each header's CreationDate is replaced by the movement date. Documents
        /// whose series has sourcebilling 4 are excluded, and only series with the given
        /// certification numbers are kept.
        /// </summary>
        public List<DocumentHeaderBE> GetAllBankPaymentsDocuments(DateTime startDate, DateTime endDate, List<string> certificationNumbers)
        {
            // Keyed by document GUID so a document joined to several qualifying history rows is
            // returned once.
            Dictionary<Guid, DocumentHeaderBE> result = new Dictionary<Guid, DocumentHeaderBE>();
            DocumentHeaderProvider documentHeaderProvider = new DocumentHeaderProvider(_currentDb);

            try
            {
                // Same normalization as in GetAllPaymentsDocuments: "0042" becomes "42", and
                // non-integer text throws into the catch below.
                List<string> safeCertificationNumbers = certificationNumbers.Select(number => long.Parse(number, NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)).ToList();

                // Dates and sourcebilling travel as parameters; only the normalized certification
                // numbers are spliced into the text, with "=" for one number and an IN list
                // otherwise. Rows come out ordered by movement date ascending.
                string query = $@"
                    SELECT 
	                    dh.*,
                        brh.MovimentationDate
                    FROM
	                    BankReceipt AS br
		                    INNER JOIN
	                    bankreceipthistory as brh on br.document = brh.guid and brh.NewStatus = 2 AND brh.NewStatus <> brh.Status
		                    INNER JOIN
	                    documentsHeaders AS dh ON br.document = dh.Guid
		                    INNER JOIN
	                    xconfigdocumentsseries as xcds ON dh.Serieid = xcds.id
                    WHERE
	                    br.Status = 2
	                    AND Date(brh.MovimentationDate) >= Date(@initialDate) 
	                    AND Date(brh.MovimentationDate) <= Date(@finalDate)
	                    AND xcds.sourcebilling <> @sourceBilling
	                    AND xcds.CertificationNumber {(safeCertificationNumbers.Count == 1 ? " = " + (safeCertificationNumbers[0]) : " in (" + String.Join(",", safeCertificationNumbers) + ")") }
                    ORDER BY brh.MovimentationDate;";

                // The dates keep their time of day, but the query applies Date() to both sides, so
                // only the calendar day counts.
                DbParameter[] paramList =
                {
                    _currentDb.CreateParameter("@initialDate", startDate),
                    _currentDb.CreateParameter("@finalDate", endDate),
                    _currentDb.CreateParameter("@sourceBilling", 4)
                };

                DataTable QueryResult = _currentDb.GetDataTable(query, paramList);

                for (int i = 0; i < QueryResult.Rows.Count; i++)
                {
                    // Each row is mapped by DocumentHeaderProvider from the dh.* columns, with
                    // withBodys set to false.
                    DocumentHeaderBE headerBE = documentHeaderProvider.GetFromDataRow(QueryResult.Rows[i], withBodys: false);

                    // Pegar data do movimento
                    if (!QueryResult.Rows[i].IsNull("MovimentationDate"))
                    {
                        // The movement date replaces the document's own creation date. If a
                        // document repeats, the row stored last in the dictionary wins. With
                        // ascending movement dates, that is its latest movement.
                        headerBE.CreationDate = Convert.ToDateTime(QueryResult.Rows[i]["MovimentationDate"].ToString());
                    }

                    // Popular dictionario
                    result[headerBE.Guid] = headerBE;
                }

                // Trazer apenas os valores de Values do dicionario (DocumentsHeaders unicos)
                return result.Values.ToList();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }
    }
}
