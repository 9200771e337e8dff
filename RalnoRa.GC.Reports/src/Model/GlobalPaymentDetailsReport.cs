/*
 * Builds a payment-details report that merges receipts and cashier-flow documents into one SQL
 * query, limited by a date range and by optional document-type and payment-type choices, and turns
 * the result rows into GlobalPaymentDetailsData objects. The constructor creates four parameters
 * in two groups. GetQuery writes the date placeholders into the SQL text and adds a WHERE clause
 * from the two list choices. Refresh runs that query through ReportDataProvider, replaces _values
 * with the mapped rows and raises ReportRefreshed. Values and SetValues read and replace the same
 * _values list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// Keep this type in step with ValuesType, the GetColumns call and the casts in Refresh and
    /// SetValues, all of which assume GlobalPaymentDetailsData.
    /// </summary>
    [ReportDataType(typeof(GlobalPaymentDetailsData))]
    [ClassTranslation(38178)]
    public class GlobalPaymentDetailsReport : ReportBase
    {
        /// <summary>
        /// GetQuery writes each ParamHolder name into the SQL text as a placeholder, so renaming
        /// one changes both date conditions in the query.
        /// </summary>
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;

        /// <summary>
        /// Holds the document-type choice: 0 means every type, and any other value is the Id of a
        /// configured document type whose CashierFlow is non-zero.
        /// </summary>
        private ReportParameterList<int> _docs;

        /// <summary>
        /// Holds the payment-type choice: 0 means every type, and any other value is the Id of a
        /// payment type with SendToCheckingAccount false.
        /// </summary>
        private ReportParameterList<int> _paymentType;

        /// <summary>
        /// Starts empty, so Values returns an empty list rather than null before the first Refresh.
        /// </summary>
        private List<GlobalPaymentDetailsData> _values = new List<GlobalPaymentDetailsData>();
        private ObservableCollection<Column> _columns;

        public GlobalPaymentDetailsReport()
        {
            // The columns are built once here from the data type and are returned unchanged by
            // Columns for the life of the report.
            _columns = Extensions.GetColumns(typeof(GlobalPaymentDetailsData));

            // Defaults to one month before today, so a first run with no changes covers the last
            // month up to today.
            _initialDate = new ReportParameter<Date>()
            {
                Name = "InicialDate",
                Caption = Language.Translate(32970),
                Value = Date.Today.AddMonths(-1),
                ParamHolder = "@p_initialDate",
                Dynamic = false
            };

            _finalDate = new ReportParameter<Date>()
            {
                Name = "FinalDate",
                Caption = Language.Translate(32971),
                Value = Date.Today,
                ParamHolder = "@p_finalDate",
                Dynamic = false
            };

            // The date group is added first and the filter group second, so the dates come first
            // in ParameterGroups.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>() { _initialDate, _finalDate }
            });

            _docs = new ReportParameterList<int>();
            _docs.CaptionWidth = 150;
            _docs.Caption = Language.Translate(33071);
            // Key 0 is the catch-all entry, and GetQuery adds no document-type condition while the
            // value is 0.
            _docs.ValueList.Add(new KeyValuePair<int, string>(0, Language.Translate(33072)));
            foreach (var d in GlobalVars.GlobalListXConfigDocumentsTypes)
            {
                // Only types with a non-zero CashierFlow are offered. In the SQL, CashierFlow 1
                // keeps amounts positive, 2 makes them negative and any other value yields 0.00.
                if (d.CashierFlow != 0)
                {
                    _docs.ValueList.Add(new KeyValuePair<int, string>(d.Id, d.Description));
                }
            }
            // Choosing entry 0 by default means the report starts unfiltered by document type.
            _docs.Value = 0;

            _paymentType = new ReportParameterList<int>();
            _paymentType.CaptionWidth = 150;
            _paymentType.Caption = Language.Translate(31095);
            // The same catch-all key 0 is used here, and GetQuery checks for it in the same way.
            _paymentType.ValueList.Add(new KeyValuePair<int, string>(0, Language.Translate(33072)));
            foreach (var o in GlobalVars.GlobalListPaymentType)
            {
                // Skipping checking-account payment types matches the documents branch of the SQL,
                // which keeps only rows with SendToCheckingAccount = 0.
                if (!o.SendToCheckingAccount)
                {
                    _paymentType.ValueList.Add(new KeyValuePair<int, string>(o.Id, o.Description));
                }
            }
            // Default 0 leaves the payment type unfiltered.
            _paymentType.Value = 0;

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(30336))
            {
                Parameters = new List<ReportParameter>() { _docs, _paymentType }
            });
        }

        public override ObservableCollection<Column> Columns => _columns;

        public override string Name => Language.Translate(38178);

        /// <summary>
        /// Returns the list object itself, not a copy, and Refresh or SetValues may replace it at
        /// any time.
        /// </summary>
        public override IList Values => _values;

        public override Type ValuesType => typeof(GlobalPaymentDetailsData);

        /// <summary>
        /// Builds the SQL from scratch on each call, reading the current _docs and _paymentType
        /// values. List values are added to WhereClause as integer text. The date values are not
        /// written into the text. Only their ParamHolder names appear there.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // The SQL merges two branches with UNION ALL under the alias FinalView and sorts by
            // Date descending, then DocumentIdentifier. The receipts branch groups non-deleted
            // receipt headers by serie, number, type and payment type and sums NetAmount. It takes
            // Amount from paymentbankdetails when a matching row exists, otherwise from that sum.
            // The documents branch sums invoicepaymentdetails.Total and reads CashierFlow from
            // DocumentsHeaders. Its SendToCheckingAccount = 0 condition sits on a left-joined
            // table, which drops documents that have no payment rows. In both branches a missing
            // DeferredDate becomes 1900-01-01, and each matching bank-detail row gives its own
            // line.
            ReportQuery query = new ReportQuery()
            {
                Sql = @"SELECT 
                            *
                        FROM
                            (SELECT 
                                Tabx.EntityKeyID AS EntityKeyID,
                                    CONCAT(xconfigdocumentstypes.keyid, ' ', tabx.SerieId, '/', tabx.Number) AS DocumentIdentifier,
                                    Tabx.DocumentTypeId AS DocumentTypeId,
                                    xconfigdocumentstypes.Description AS DocumentTypeDescription,
                                    Tabx.SerieId AS SerieId,
                                    Tabx.Number AS Number,
                                    Tabx.EntityDescription AS EntityDescription,
                                    Tabx.CreationDate AS Date,
                                    CASE
                                        WHEN xconfigdocumentstypes.CashierFlow = 1 THEN Tabx.Total
                                        WHEN xconfigdocumentstypes.CashierFlow = 2 THEN (- 1) * Tabx.Total
                                        ELSE 0.00
                                    END AS Total,
                                    Tabx.PaymentTypeId AS PaymentTypeId,
                                    Tabx.PaymentTypeDescription AS PaymentTypeDescription,
                                    IFNULL(paymentbankdetails.BankKeyId, '') AS BankKeyId,
                                    IFNULL(paymentbankdetails.BankDescription, '') AS BankDescription,
                                    IFNULL(paymentbankdetails.AccountNumber, '') AS AccountNumber,
                                    IFNULL(paymentbankdetails.CheckSequenceNumber, '') AS CheckSequenceNumber,                                    
                                    CASE
                                        WHEN xconfigdocumentstypes.CashierFlow = 1 THEN IFNULL(paymentbankdetails.Amount, tabx.PaymentNetAmount)
                                        WHEN xconfigdocumentstypes.CashierFlow = 2 THEN (- 1) * IFNULL(paymentbankdetails.Amount, tabx.PaymentNetAmount)
                                        ELSE 0.00
                                    END AS Amount,
                                    IFNULL(paymentbankdetails.DeferredDate, DATE('1900-01-01')) AS DeferredDate,
                                    Tabx.obs AS Observations
                            FROM
                                (SELECT 
                                    ReceiptsHeaders.EntityKeyID,
                                    ReceiptsHeaders.SerieId AS SerieId,
                                    ReceiptsHeaders.DocumentTypeId AS DocumentTypeId,
                                    ReceiptsHeaders.Number AS Number,
                                    ReceiptsHeaders.EntityDescription AS EntityDescription,
                                    ReceiptsHeaders.CreationDate AS CreationDate,
                                    ReceiptsHeaders.Total AS Total,
                                    ReceiptsHeaders.Obs AS Obs,
                                    xconfigpaymenttypes.Id AS PaymentTypeId,
                                    xconfigpaymenttypes.Description AS PaymentTypeDescription,
                                    SUM(receiptspaymentdetails.NetAmount) AS PaymentNetAmount
                        		FROM
                        			ReceiptsHeaders
                        		LEFT JOIN receiptspaymentdetails ON receiptspaymentdetails.DocumentGuid = ReceiptsHeaders.Guid
                        		LEFT JOIN xconfigpaymenttypes ON xconfigpaymenttypes.Id = receiptspaymentdetails.PaymentTypeId
                                WHERE date(ReceiptsHeaders.CreationDate) BETWEEN DATE(" + _initialDate.ParamHolder + ") AND DATE(" + _finalDate.ParamHolder + ") AND ReceiptsHeaders.Deleted = 0" + @"
                        		GROUP BY ReceiptsHeaders.SerieId , ReceiptsHeaders.Number , ReceiptsHeaders.DocumentTypeId , receiptspaymentdetails.paymenttypeid
                            ) AS tabx
                            LEFT JOIN paymentbankdetails 
                                    ON paymentbankdetails.SerieId = tabx.SerieId
                                    AND paymentbankdetails.Number = tabx.Number
                                    AND paymentbankdetails.DocumentTypeId = tabx.DocumentTypeId
                                    AND paymentbankdetails.PaymentTypeId = tabx.PaymentTypeId
                            LEFT JOIN xconfigdocumentstypes 
                                    ON xconfigdocumentstypes.id = tabx.DocumentTypeId
                            
                        UNION ALL
                            
                        SELECT 
                                Tabx.EntityKeyID AS EntityKeyID,
                                CONCAT(tabx.DocumentKeyId, ' ', tabx.SerieId, '/', tabx.Number) AS DocumentIdentifier,
                                Tabx.DocumentTypeId AS DocumentTypeId,
                                Tabx.DocumentTypeDescription AS DocumentTypeDescription,
                                Tabx.SerieId AS SerieId,
                                Tabx.Number AS Number,
                                Tabx.EntityDescription AS EntityDescription,
                                Tabx.CreationDate AS Date,
                                CASE
                                    WHEN tabx.CashierFlow = 1 THEN Tabx.Total
                                    WHEN tabx.CashierFlow = 2 THEN (- 1) * Tabx.Total
                                    ELSE 0.00
                                END AS Total,
                                Tabx.PaymentTypeId AS PaymentTypeId,
                                Tabx.PaymentTypeDescription AS PaymentDescription,
                                IFNULL(paymentbankdetails.BankKeyId, '') AS BankKeyId,
                                IFNULL(paymentbankdetails.BankDescription, '') AS BankDescription,
                                IFNULL(paymentbankdetails.AccountNumber, '') AS AccountNumber,
                                IFNULL(paymentbankdetails.CheckSequenceNumber, '') AS CheckSequenceNumber,
                                CASE
                                    WHEN tabx.CashierFlow = 1 THEN IFNULL(InvoicePaymentDetailsTotal, 0)
                                    WHEN tabx.CashierFlow = 2 THEN (- 1) * IFNULL(InvoicePaymentDetailsTotal, 0)
                                    ELSE 0.00
                                END AS Amount,
                                IFNULL(paymentbankdetails.DeferredDate, DATE('1900-01-01')) AS DeferredDate,
                                Tabx.obs AS Observations
                            FROM
                                (SELECT 
                        			EntityKeyID,
                                    DocumentsHeaders.DocumentKeyId AS DocumentKeyId,
                                    DocumentsHeaders.SerieId AS SerieId,
                                    DocumentsHeaders.DocumentTypeId AS DocumentTypeId,
                                    xconfigdocumentstypes.Description AS DocumentTypeDescription,
                                    DocumentsHeaders.Number AS Number,
                                    DocumentsHeaders.EntityDescription AS EntityDescription,
                                    DocumentsHeaders.CreationDate AS CreationDate,
                                    DocumentsHeaders.Total AS Total,
                                    DocumentsHeaders.Obs AS Obs,
                                    DocumentsHeaders.CashierFlow,
                                    xconfigpaymenttypes.Id AS PaymentTypeId,
                                    xconfigpaymenttypes.Description AS PaymentTypeDescription,
                                    DocumentsHeaders.CheckingAccountFlow,
                                    SUM(invoicepaymentdetails.Total) AS InvoicePaymentDetailsTotal
                        		FROM
                        			DocumentsHeaders
                        		LEFT JOIN invoicepaymentdetails
                        			   ON invoicepaymentdetails.InvoiceNumber = DocumentsHeaders.Number AND invoicepaymentdetails.SerieId = DocumentsHeaders.SerieId AND invoicepaymentdetails.DocumentTypeId = DocumentsHeaders.DocumentTypeId
                        		LEFT JOIN xconfigpaymenttypes
                        			   ON xconfigpaymenttypes.Id = invoicepaymentdetails.PaymentTypeId
                        		LEFT JOIN xconfigdocumentstypes
                        			   ON xconfigdocumentstypes.Id = DocumentsHeaders.DocumentTypeId
                        		WHERE
                        			xconfigpaymenttypes.SendToCheckingAccount = 0
                        				AND DocumentsHeaders.CashierFlow <> 0
                                        AND DocumentsHeaders.deleted = 0
                                        AND date(DocumentsHeaders.CreationDate) BETWEEN DATE(" + _initialDate.ParamHolder + ") AND DATE(" + _finalDate.ParamHolder + ")" + @"
                        		GROUP BY DocumentsHeaders.SerieId , DocumentsHeaders.Number , DocumentsHeaders.DocumentTypeId , invoicepaymentdetails.paymenttypeid
                            )
                            AS tabx
                            
                            LEFT JOIN paymentbankdetails
                        		   ON paymentbankdetails.SerieId = tabx.SerieId AND paymentbankdetails.Number = tabx.Number AND paymentbankdetails.DocumentTypeId = tabx.DocumentTypeId
                                   AND paymentbankdetails.PaymentTypeId = tabx.PaymentTypeId
                        ) AS FinalView
					" + ReportQuery.WHERE_CLAUSE + " ORDER BY Date DESC, DocumentIdentifier",
                DataTableName = "GlobalPaymentDetailsView",
            };

            // A value of 5, for example, gives "WHERE FinalView.DocumentTypeId = 5 ". The trailing
            // space keeps the next condition apart.
            if (_docs.Value != 0)
            {
                query.WhereClause = "WHERE FinalView.DocumentTypeId = " + _docs.Value.ToString() + " ";
            }

            if (_paymentType.Value != 0)
            {
                // When a document type was chosen above, the clause already starts with WHERE, so
                // this condition is joined with AND. For example, 5 and 3 give "WHERE
                // FinalView.DocumentTypeId = 5 AND FinalView.PaymentTypeId = 3 ".
                if (!query.WhereClause.StartsWith("WHERE"))
                {
                    query.WhereClause = "WHERE FinalView.PaymentTypeId = " + _paymentType.Value.ToString() + " ";
                }
                else
                {
                    query.WhereClause += "AND FinalView.PaymentTypeId = " + _paymentType.Value.ToString() + " ";
                }
            }

            return query;
        }

        /// <summary>
        /// Maps query rows to data objects and skips null columns, so each field keeps its default.
        /// An exception stops the loop and is passed on to the caller.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            // A new list is built on each call, and it is a List<GlobalPaymentDetailsData>, which
            // is what the casts in Refresh rely on.
            List<GlobalPaymentDetailsData> values = new List<GlobalPaymentDetailsData>();

            try
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    var row = dataTable.Rows[i];
                    var value = new GlobalPaymentDetailsData();

                    // The SQL alias is EntityKeyID. This lookup still finds it because DataTable
                    // column names are matched without regard to case when no exact match exists.
                    if (!row.IsNull("EntityKeyId"))
                    {
                        value.EntityKeyId = row["EntityKeyId"].ToString();
                    }

                    if (!row.IsNull("DocumentIdentifier"))
                    {
                        value.DocumentIdentifier = row["DocumentIdentifier"].ToString();
                    }

                    if (!row.IsNull("DocumentTypeId"))
                    {
                        // Integer columns are converted through their text. A value that is not a
                        // whole number throws, which ends the mapping.
                        value.DocumentTypeId = Convert.ToInt32(row["DocumentTypeId"].ToString());
                    }

                    if (!row.IsNull("DocumentTypeDescription"))
                    {
                        value.DocumentTypeDescription = row["DocumentTypeDescription"].ToString();
                    }

                    if (!row.IsNull("SerieId"))
                    {
                        value.SerieId = Convert.ToInt32(row["SerieId"].ToString());
                    }

                    if (!row.IsNull("Number"))
                    {
                        value.Number = Convert.ToInt32(row["Number"].ToString());
                    }

                    if (!row.IsNull("EntityDescription"))
                    {
                        value.EntityDescription = row["EntityDescription"].ToString();
                    }

                    if (!row.IsNull("Date"))
                    {
                        // Date holds the header CreationDate, which is also the first sort key in
                        // the query.
                        value.Date = Convert.ToDateTime(row["Date"]);
                    }

                    if (!row.IsNull("Total"))
                    {
                        // The SQL has already signed Total by CashierFlow, so it is negative for
                        // CashierFlow 2 and 0.00 for flows other than 1 and 2.
                        value.Total = row["Total"].ToString().StringToDecimal();
                    }

                    if (!row.IsNull("PaymentTypeId"))
                    {
                        value.PaymentTypeId = Convert.ToInt32(row["PaymentTypeId"].ToString());
                    }

                    if (!row.IsNull("PaymentTypeDescription"))
                    {
                        // FinalView takes its column names from the receipts SELECT. The documents
                        // branch's PaymentDescription alias does not rename the column, so this
                        // name matches rows from both branches.
                        value.PaymentTypeDescription = row["PaymentTypeDescription"].ToString();
                    }

                    if (!row.IsNull("BankKeyId"))
                    {
                        value.BankKeyId = row["BankKeyId"].ToString();
                    }

                    if (!row.IsNull("BankDescription"))
                    {
                        value.BankDescription = row["BankDescription"].ToString();
                    }

                    if (!row.IsNull("AccountNumber"))
                    {
                        value.AccountNumber = row["AccountNumber"].ToString();
                    }

                    if (!row.IsNull("CheckSequenceNumber"))
                    {
                        value.CheckSequenceNumber = row["CheckSequenceNumber"].ToString();
                    }

                    if (!row.IsNull("Amount"))
                    {
                        // Amount is signed in the same way as Total. For example, a CashierFlow 2
                        // receipt paid 60 in one type and 40 in another gives two rows, each with
                        // Total -100, and with Amounts -60 and -40.
                        value.Amount = row["Amount"].ToString().StringToDecimal();
                    }

                    if (!row.IsNull("DeferredDate"))
                    {
                        // The SQL puts 1900-01-01 in place of a missing deferred date. This check
                        // against the value's text leaves DeferredDate at its default for that
                        // value.
                        if (row["DeferredDate"].ToString() != "01/01/1900 00:00:00")
                        {
                            value.DeferredDate = Convert.ToDateTime(row["DeferredDate"]);
                        }
                    }

                    if (!row.IsNull("Observations"))
                    {
                        // The query column Observations fills the property Observation.
                        value.Observation = row["Observations"].ToString();
                    }
                    // A row is added even when every column was null, so the list always has one
                    // object per DataTable row.
                    values.Add(value);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                // A bare throw keeps the original stack trace, and the partly filled list is
                // discarded.
                throw;
            }
            return values;
        }

        public override void Refresh()
        {  
            DataTable dataTable;

            // ParameterGroups, which hold the date parameters used by the placeholders, are passed
            // to the provider only when HasParameters() is true.
            if (HasParameters())
            {
                dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
            }
            else
            {
                dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery());
            }

            // A null table leaves the earlier _values in place, yet ReportRefreshed is still
            // raised below.
            if (dataTable != null)
            {
                _values = (List<GlobalPaymentDetailsData>)GetValuesFromDataTable(dataTable);
            }

            // The null check avoids invoking ReportRefreshed when it has no handlers.
            if (ReportRefreshed != null)
            {
                ReportRefreshed(this, EventArgs.Empty);
            }
        }

        public override void SetValues(IList values)
        {
            // The cast throws if the list is of any other type. The caller's list is stored as is,
            // so later changes to it show through Values.
            _values = (List<GlobalPaymentDetailsData>)values;
        }

        public override string ReportGuid
        {
            // Each instance returns the same fixed identifier string.
            get
            {
                return "6A09827F-76F0-4205-84CC-564BDF6807F2";
            }
        }
    }
}
