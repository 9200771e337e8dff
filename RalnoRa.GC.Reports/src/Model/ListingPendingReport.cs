/*
 * Builds the pending-documents aging report. Each open document with a nonzero due value is listed
 * with its due amount split into an unexpired bucket and four overdue-day buckets, along with a
 * running debt per entity and a totals summary. The constructor sets up the entity-type parameter
 * that GetQuery reads to add an entity-type join and a document-type filter. Refresh runs that
 * query and passes the table to GetValuesFromDataTable, which fills the rows, the summary and the
 * header caption. Menu buttons act on the loaded rows, either opening a receipt for the selected
 * document or creating payment references in bulk.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Framework.Services;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Utils;
using RalnoRa.License;
using RalnoRa.Plugins;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.Utils.Printing;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// Report over open documents whose rows are ListingPendingData; GetGenericReport supplies the
    /// printable form built from the same rows and header.
    /// </summary>
    [ClassTranslation(37222)]
    [ReportDataType(typeof(ListingPendingData))]
    public class ListingPendingReport : ReportBase
    {
        public override bool HasGenericReport => true;

        /// <summary>
        /// SetupParams runs here so that _entityType exists before GetQuery or
        /// GetValuesFromDataTable reads it; the column set is taken from the attributes on
        /// ListingPendingData.
        /// </summary>
        public ListingPendingReport()
        {
            AutoGenerate = true;
            SetupParams();
            _columns = typeof(ListingPendingData).GetColumns();
        }

        /// <summary>
        /// Rows shown by the report; Refresh and SetValues replace the whole list, and
        /// IssueMBReference walks it and updates its items in place.
        /// </summary>
        private List<ListingPendingData> _values = new List<ListingPendingData>();

        /// <summary>
        /// Header data for the generic report; its Type caption is rewritten on every
        /// GetValuesFromDataTable call.
        /// </summary>
        private ListingPendingHeaderParameters _headerParameters = new ListingPendingHeaderParameters();

        /// <summary>
        /// Entity-type filter whose Value is either "All" or an entity type Id as text, matching
        /// the keys built in SetupParams.
        /// </summary>
        private ReportParameterList<string> _entityType;
        /// <summary>
        /// Totals over the rows from the last load, or null when that load produced no rows.
        /// </summary>
        private ListingPendingSummary _listingPendingSummary;

        public override string ColumnGenerator => "columnGeneratorStyleWithWidth";

        public override bool HasMenuOptions => true;

        /// <summary>
        /// The receipt button is always added, while the reference button is added only when the
        /// Payments licence module is active; each button acts on the selected row or on the loaded
        /// list.
        /// </summary>
        public override MenuGroup GetMenuOptions(string viewId)
        {
            MenuGroup group = new MenuGroup("PendingReportOptions", Language.Translate(4185));
            group.AppendMenuButton(viewId, "ReceiptDocument", Language.Translate(38326), new CommandParameter(""),
                "16x16/RE.png", "32x32/RE.png", x => IssueReceipt(x));
            if (XDLicence.IsModuleActive(LicenseModules.Payments))
            {
                group.AppendMenuButton(viewId, "MBReference", Language.Translate(40137), new CommandParameter(""),
                    "16x16/MB.png", "32x32/MB.png", x => IssueMBReference(x));
            }
            return group;
        }

        private void SetupParams()
        {
            EntityTypesProvider provider = new EntityTypesProvider();
            List<KeyValuePair<string, string>> items = provider.GetAll().Select(x => new KeyValuePair<string, string>(x.Id.ToString(), x.Description)).ToList();
            items.Insert(0, new KeyValuePair<string, string>("All", Language.Translate(33022)));
            _entityType = new ReportParameterList<string> { Name = "EntityType", Caption = Language.Translate(33023), ValueList = items, ParamHolder = "@p_entityType", Value = "All", Dynamic = false, ShowOnWidget = true };
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33024)) { Parameters = new List<ReportParameter>(1) { _entityType } });
        }

        public override string Name => Language.Translate(37222);

        public override IList Values => _values;

        public override void Refresh()
        {
            try
            {
                DataTable dt = null;
                if (HasParameters())
                {
                    dt = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
                }
                else
                {
                    dt = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery());
                }
                if (dt != null)
                {
                    _values = GetValuesFromDataTable(dt) as List<ListingPendingData>;
                }
                ReportRefreshed?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        public override Type ValuesType => typeof(ListingPendingData);

        /// <summary>
        /// Today's date is formatted into every {0}, so Delay is the number of days since the due
        /// date. Each due value lands in one bucket by that count: below 0 is unexpired, 0 to 30 is
        /// Period1, 31 to 60 is Period2, 61 to 90 is Period3 and above 90 is Period4. Flow 1 keeps
        /// the sign and flow 2 negates it; for example, a flow-2 document with 100 due and 45 days
        /// past due gives Period2 = -100.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            ReportQuery query = new ReportQuery
            {
                Sql = string.Format(@"SELECT
    DATE(CreationDate) as DocumentDate,
    DATE(DueDate) as DocumentDueDate,
    DocumentTypeId,
    SerieId,
    Number,
    ROUND(CASE
                WHEN Documents.CheckingAccountFlow = 1 THEN Round(Total, 2)
                WHEN Documents.CheckingAccountFlow = 2 THEN (Round(Total, 2) * - 1)
                ELSE 0.000000
            END,
            2) as DocumentValue,
    Documents.DocEntityKeyId,
    EntityDescription,
    EntityVat,
    CreationUserId,
    ROUND(CASE
                WHEN Documents.CheckingAccountFlow = 1 THEN Round(DueValue, 2)
                WHEN Documents.CheckingAccountFlow = 2 THEN (Round(DueValue, 2) * - 1)
                ELSE 0.000000
            END,
            2) as DueValue,
    SUM(CASE
        WHEN
            Documents.CheckingAccountFlow = 1
                AND DATEDIFF(DATE('{0}'), DueDate) < 0
        THEN
            round(DueValue, 2)
        WHEN
            Documents.CheckingAccountFlow = 2
                AND DATEDIFF(DATE('{0}'), DueDate) < 0
        THEN
            round((DueValue * (- 1)), 2)
        ELSE 0.000000
    END) AS Unexpired,
    SUM(CASE
        WHEN
            Documents.CheckingAccountFlow = 1
                AND DATEDIFF(DATE('{0}'), DueDate) >= 0
                AND DATEDIFF(DATE('{0}'), DueDate) <= 30
        THEN
            round(DueValue, 2)
        WHEN
            Documents.CheckingAccountFlow = 2
                AND DATEDIFF(DATE('{0}'), DueDate) >= 0
                AND DATEDIFF(DATE('{0}'), DueDate) <= 30
        THEN
            round((DueValue * (- 1)), 2)
        ELSE 0.000000
    END) AS Period1,
    SUM(CASE
        WHEN
            Documents.CheckingAccountFlow = 1
                AND DATEDIFF(DATE('{0}'), DueDate) > 30
                AND DATEDIFF(DATE('{0}'), DueDate) <= 60
        THEN
            round(DueValue, 2)
        WHEN
            Documents.CheckingAccountFlow = 2
                AND DATEDIFF(DATE('{0}'), DueDate) > 30
                AND DATEDIFF(DATE('{0}'), DueDate) <= 60
        THEN
            round((DueValue * (- 1)), 2)
        ELSE 0.000000
    END) AS Period2,
    SUM(CASE
        WHEN
            Documents.CheckingAccountFlow = 1
                AND DATEDIFF(DATE('{0}'), DueDate) > 60
                AND DATEDIFF(DATE('{0}'), DueDate) <= 90
        THEN
            round(DueValue, 2)
        WHEN
            Documents.CheckingAccountFlow = 2
                AND DATEDIFF(DATE('{0}'), DueDate) > 60
                AND DATEDIFF(DATE('{0}'), DueDate) <= 90
        THEN
            round((DueValue * (- 1)), 2)
        ELSE 0.000000
    END) AS Period3,
    SUM(CASE
        WHEN
            Documents.CheckingAccountFlow = 1
                AND DATEDIFF(DATE('{0}'), DueDate) > 90
        THEN
            round(DueValue, 2)
        WHEN
            Documents.CheckingAccountFlow = 2
                AND DATEDIFF(DATE('{0}'), DueDate) > 90
        THEN
            round((DueValue * (- 1)), 2)
        ELSE 0.000000
    END) AS Period4,
    DATEDIFF(DATE('{0}'), DueDate) as Delay,
    SUM(CASE
        WHEN Documents.CheckingAccountFlow = 1 THEN round(DueValue, 2)
        WHEN Documents.CheckingAccountFlow = 2 THEN round((DueValue * (- 1)), 2)
        ELSE 0.00
    END) AS Total,
    Documents.ExtraDocReference,
    Documents.Guid,
    mbreferences.relatedGuid as refGuid,
    DocumentKeyId
FROM
    (SELECT
     CheckingAccountFlow,
            DocumentKeyId,
            Number,
            SerieId,
            DueValue,
            Total,
            EntityKeyId as DocEntityKeyId,
            EntityDescription,
            EntityVat,
            DueDate,
            CreationDate,
            DocumentTypeId,
            CreationUserId,
            Guid,
            ExtraDocReference
    FROM
        DocumentsHeaders
    WHERE ABS(DueValue) <> 0 AND CheckingAccountFlow <> 0
  ) as Documents
        Left JOIN
           xconfigdocumentstypes docTypes ON Documents.DocumentTypeId = docTypes.Id
        Left JOIN
           mbreferences ON Documents.guid = mbreferences.relatedGuid and mbreferences.relationType=1 <<ENTITYTYPECONDITION>> " + ReportQuery.WHERE_CLAUSE + @"
GROUP BY DocumentTypeId , SerieId , Number
ORDER BY DATE(CreationDate) , DATE(DueDate);
", DateTime.Now.ToString("yyyy-MM-dd")),
                DataTableName = "ListingPendingReport"
            };
            // For "All" the placeholder is dropped, so no entity-type restriction applies;
            // otherwise an inner join keeps only documents whose entity has the chosen type, bound
            // through @p_entityType.
            if (_entityType.Value == "All")
            {
                query.Sql = query.Sql.Replace("<<ENTITYTYPECONDITION>>", "");
            }
            else
            {
                query.Sql = query.Sql.Replace("<<ENTITYTYPECONDITION>>", $"INNER join      EntitiesTypes ON Documents.DocEntityKeyId = EntitiesTypes.EntityKeyId      AND EntitiesTypes.EntityTypeId = {_entityType.ParamHolder} ");
            }
            // Types "0" and "1" also narrow the document types. Type 0 keeps document type 0, RE,
            // and CC documents whose default entity type is 0; type 1 keeps the mirror set with
            // PF. Any other value leaves WhereClause unset.
            if (_entityType.Value == "0")
            {
                query.WhereClause = " WHERE (docTypes.DocumentType = 0 OR docTypes.InvoiceType='RE' OR (docTypes.InvoiceType='CC' AND docTypes.DefaultEntityType=0)) ";
            }
            else if (_entityType.Value == "1")
            {
                query.WhereClause = " WHERE (docTypes.DocumentType = 1 OR docTypes.InvoiceType='PF' OR (docTypes.InvoiceType='CC' AND docTypes.DefaultEntityType=1)) ";
            }
            return query;
        }

        /// <summary>
        /// Built once in the constructor from the attributes of ListingPendingData.
        /// </summary>
        private ObservableCollection<Column> _columns;

        public override ObservableCollection<Column> Columns => _columns;

        /// <summary>
        /// Rows are mapped by position, so the indices follow the SELECT order in GetQuery (6
        /// entity key, 10 due value, 11 to 15 buckets, 17 total, 19 guid). Rows whose entity key is
        /// not in the global entity dictionary are skipped and add nothing to the totals. The
        /// summary is rebuilt on each call.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            List<ListingPendingData> values = new List<ListingPendingData>(dataTable.Rows.Count);
            _listingPendingSummary = new ListingPendingSummary();
            // Running total per entity key, accumulated in query order, which is creation date and
            // then due date.
            Dictionary<string, decimal> _invoiceTotal = new Dictionary<string, decimal>();
            // Any exception ends the loop and is passed on to the caller.
            try
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow dr = dataTable.Rows[i];
                    ListingPendingData value = new ListingPendingData();
                    if (!dr.IsNull(6))
                        value.KeyId = dr[6].ToString();

                    if (GlobalVars.GlobalDictionaryEntities.ContainsKey(value.KeyId))
                    {
                        value.Entity = GlobalVars.GlobalDictionaryEntities[value.KeyId];
                        if (!_invoiceTotal.ContainsKey(value.KeyId))
                            _invoiceTotal.Add(value.KeyId, decimal.Zero);

                        if (!dr.IsNull(0))
                            value.DocumentDate = Convert.ToDateTime(dr[0].ToString());
                        if (!dr.IsNull(1))
                            value.DocumentDueDate = Convert.ToDateTime(dr[1].ToString());
                        if (!dr.IsNull(2))
                            value.DocumentTypeId = (int)dr[2];
                        if (!dr.IsNull(3))
                            value.SerieId = (int)dr[3];
                        if (!dr.IsNull(4))
                            value.DocNumber = (int)dr[4];
                        if (!dr.IsNull(18))
                            value.ExtraDocReference = dr[18].ToString();

                        if (!dr.IsNull(5))
                            value.DocumentValue = (decimal)dr[5];
                        if (!dr.IsNull(7))
                            value.EntityDescription = dr[7].ToString();
                        if (!dr.IsNull(8))
                            value.EntityVat = dr[8].ToString();
                        if (!dr.IsNull(9))
                            value.CreationUserId = (int)dr[9];
                        if (!dr.IsNull(10))
                            value.DueValue = (decimal)dr[10];
                        if (!dr.IsNull(11))
                            value.Unexpired = (decimal)dr[11];
                        if (!dr.IsNull(12))
                            value.Period1 = (decimal)dr[12];
                        if (!dr.IsNull(13))
                            value.Period2 = (decimal)dr[13];
                        if (!dr.IsNull(14))
                            value.Period3 = (decimal)dr[14];
                        if (!dr.IsNull(15))
                            value.Period4 = (decimal)dr[15];
                        if (!dr.IsNull(16))
                        {
                            // Delay is parsed from text rather than cast, so any numeric column
                            // type works, and an unparsable value leaves Delay at its default.
                            if (int.TryParse(dr[16].ToString(), out int delay))
                                value.Delay = delay;
                        }
                        if (!dr.IsNull(17))
                            value.Total = (decimal)dr[17];
                        if (!dr.IsNull(19))
                            value.DocumentGuid = new Guid(dr[19].ToString());

                        // TotalDebt is the entity's cumulative balance up to this row; for
                        // example, totals of 100 and then -30 for one entity give TotalDebt of 100
                        // and then 70.
                        _invoiceTotal[value.KeyId] += value.Total;
                        value.TotalDebt = _invoiceTotal[value.KeyId];

                        // DocShotName is the text form of the type, series and number identifier.
                        DocumentIdentifier facDi = new DocumentIdentifier(value.DocumentTypeId, value.SerieId, value.DocNumber);
                        value.DocShotName = facDi.ToString();

                        // refGuid is non-null when the left join found a payment reference of
                        // relation type 1 for this document.
                        if (!dr.IsNull("refGuid"))
                            value.HasMBReference = true;

                        if (!dr.IsNull("DocumentTypeId"))
                            value.DocumentKeyID = dr["DocumentKeyID"].ToString();

                        // The summary buckets add up the kept rows only, and Balance adds up their
                        // Total.
                        _listingPendingSummary.Due0To30Days += value.Period1;
                        _listingPendingSummary.Due30To60Days += value.Period2;
                        _listingPendingSummary.Due60To90Days += value.Period3;
                        _listingPendingSummary.DueMore90Days += value.Period4;
                        _listingPendingSummary.Unexpired += value.Unexpired;
                        _listingPendingSummary.Balance += value.Total;

                        values.Add(value);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            // With no rows the summary becomes null, which ReportSummaryData then returns.
            if (values.Count == 0)
            {
                _listingPendingSummary = null;
            }

            #region Set Header Parameters
            // Sets the header caption to the description of the selected entity type; if no item
            // matches, the previous caption stays.
            for (int i = 0; i < _entityType.ValueList.Count; i++)
            {
                if (_entityType.ValueList[i].Key == _entityType.Value)
                {
                    _headerParameters.Type = _entityType.ValueList[i].Value;
                }
            }
            #endregion
            return values;
        }

        /// <summary>
        /// The direct cast throws InvalidCastException for any list that is not a
        /// List&lt;ListingPendingData&gt;.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<ListingPendingData>)values;
        }

        public override string ReportGuid => "A31F2002-FDF7-4879-B9C8-F4A47F4F36E4";

        /// <summary>
        /// Wraps the current row list and header object as they are, without building new ones.
        /// </summary>
        public override GenericReport GetGenericReport()
        {
            return new GenericReport<ListingPendingHeaderParameters, ListingPendingData> { Details = _values, Header = _headerParameters };
        }

        public override object ReportSummaryData { get => _listingPendingSummary; }

        /// <summary>
        /// Opens a receipt view for the selected row. The first constructor argument is the receipt
        /// kind: document type 0 gives RE and type 1 gives PF. Type 2 with invoice type CC follows
        /// its default entity type, where 1 gives PF and anything else gives RE. Any other type
        /// leaves the kind null.
        /// </summary>
        private void IssueReceipt(CommandParameter parameter)
        {
            if (SelectedItem == null) return;
            ListingPendingData selectedData = SelectedItem as ListingPendingData;
            if (selectedData == null) return;

            XConfigDocumentsTypesBE selectedDocumentType = GlobalVars.GlobalListXConfigDocumentsTypes.FirstOrDefault(x => x.Id == selectedData.DocumentTypeId);
            if (selectedDocumentType == null) return;

            Type docType;
            // The view type comes from the factory registered for ReceiptDocument and is built by
            // reflection with the arguments (kind, entity, document ids).
            ViewFactory receiptService = ViewFactoryService.GetServiceFromEntity(typeof(ReceiptDocument), out docType);
            if (receiptService == null) return;

            object[] parameters = new object[3];
            if (selectedDocumentType.DocumentType == 0)
            {
                parameters[0] = "RE";
            }
            else if (selectedDocumentType.DocumentType == 1)
            {
                parameters[0] = "PF";
            }
            else if (selectedDocumentType.DocumentType == 2 && selectedDocumentType.InvoiceType == "CC")
            {
                if (selectedDocumentType.DefaultEntityType == 0)
                {
                    parameters[0] = "RE";
                }
                else if (selectedDocumentType.DefaultEntityType == 1)
                {
                    parameters[0] = "PF";
                }
                else
                {
                    parameters[0] = "RE";
                }
            }

            List<DocumentIdentifier> docIds = new List<DocumentIdentifier>
                {
                    new DocumentIdentifier(selectedData.DocumentTypeId, selectedData.SerieId, selectedData.DocNumber)
                };
            parameters[1] = selectedData.Entity;
            parameters[2] = docIds;
            ViewModelBase view = (ViewModelBase)Activator.CreateInstance(docType, parameters);
            // If a view with the same id is already open, the user is asked first. Yes closes that
            // view and opens the new one, while No leaves the existing view untouched.
            if (receiptService.ViewManager.ViewExists(view.ViewId))
            {
                if (MessageDispatcher.Show(Language.Translate(40716), Language.Translate(31098), MessageButton.YesNo, MessageImage.Question) ==
                    MessageResult.Yes)
                {
                    receiptService.ViewManager.GetView(view.ViewId).Close();
                    receiptService.CreateOrAppendView(view).Show();
                }
            }
            else
            {
                receiptService.CreateOrAppendView(view).Show();
            }
        }

        
        /// <summary>
        /// Creates an issued bank receipt for the selected document against a customer direct-debit
        /// mandate. Checks run in order and only the first failure is reported: document type 1 or
        /// rectifying documents, negative due value, no active mandates, then a direct debit
        /// already existing for the document. A single active mandate is used directly; otherwise
        /// the request event lets a handler choose, and an unhandled or empty answer ends without
        /// saving.
        /// </summary>
        private void IssueDirectDebit(CommandParameter parameter)
        {
            if (SelectedItem == null) return;
            ListingPendingData selectedData = SelectedItem as ListingPendingData;
            if (selectedData == null) return;

            XConfigDocumentsTypesBE selectedDocumentType = GlobalVars.GlobalListXConfigDocumentsTypes.FirstOrDefault(x => x.Id == selectedData.DocumentTypeId);
            if (selectedDocumentType == null) return;

            string directDebitId = null;
            FunctionResponse fr = new FunctionResponse { Success = true };
            CustomerDirectDebitProvider dp = new CustomerDirectDebitProvider();
            // The entity is cast to Account, so the selected row's Entity must be one.
            List<CustomerDirectDebit> list = dp.GetActive(((Account)selectedData.Entity).KeyId);
            if (selectedDocumentType.DocumentType == 1 || selectedDocumentType.IsRectifyingFiscalDocument())
            {
                fr.AppendError(Language.Translate(43001));
            }
            else if (selectedData.DueValue < decimal.Zero) 
            {
                fr.AppendError(Language.Translate(43003));
            }
            else if (list == null || list.Count == 0)
            {
                fr.AppendError(Language.Translate(43005));
            }
            else if (dp.DirectDebitExists(selectedData.DocumentGuid))
            {
                fr.AppendError(Language.Translate(43007));
            }
            else if (list.Count == 1 && list[0].Status == DirectDebitStatus.Active)
            {
                directDebitId = list[0].EndToEndId;
            }
            else
            {
                CustomerDirectDebitRequestEventArgs args = new CustomerDirectDebitRequestEventArgs { Customer = selectedData.Entity, DirectDebits = list };
                GlobalVars.OnCustomerDirectDebitRequest(this, args);

                if (args.Handled && !string.IsNullOrEmpty(args.DirectDebitId))
                    directDebitId = args.DirectDebitId;
                else
                    fr.Success = false;
            }

            if (fr.Success)
            {

                BankReceiptProvider provider = new BankReceiptProvider(EDocumentType.Document);
                BankReceipt receipt = new BankReceipt
                {
                    Status = BankReceiptStatus.Issued,
                    Document = new SalesDocument { Guid =  selectedData.DocumentGuid}
                };
                // The mandate is reloaded by its end-to-end id, and the business bank account
                // comes from it. The entity bank account is matched by id in the customer's
                // account list and is null if nothing matches.
                receipt.DirectDebit = dp.Get(directDebitId);
                receipt.BankAccount = receipt.DirectDebit.BusinessAccountId;
                receipt.EntityBankAccount = ((Account)selectedData.Entity).AccountList.FirstOrDefault(x => x.Id == receipt.DirectDebit.EntityBankAccountId);
                receipt.DirectDebitId = directDebitId;
                provider.Save(receipt, true, "");

                MessageDispatcher.ViewMessage(Language.Translate(43009), Language.Translate(43011));
                return;
            }
            fr.ShowErrorMessage(true, false);
        }

        /// <summary>
        /// Creates a payment reference for each loaded row that has none and a due value above
        /// 0.000001. It stops with a warning when the reference service is missing or not valid.
        /// </summary>
        private void IssueMBReference(CommandParameter parameter)
        {
            // Runs first so that the loop below works on the list it leaves in _values.
            UpdateValuesWithVisibleData();
            IMBReferenceService referenceService = GlobalVars.MBReferenceService;
            if (referenceService == null)
            {
                MessageDispatcher.ViewMessage(ViewMessageImage.Warning, Language.Translate(42949), Language.Translate(42952));
                return;
            }
            if (!referenceService.IsValid)
            {
                MessageDispatcher.ViewMessage(ViewMessageImage.Warning, Language.Translate(42949), Language.Translate(42956));
                return;
            }

            if (_values.Count == 0) return;
            
            this.ShowWaitForm(Language.Translate(42969));
            try
            {
                // Each row has its own try block, so a failure is logged and the remaining rows
                // still run. A reference is saved and attached to its row only when it did not
                // already exist and its number is nonzero.
                foreach (ListingPendingData pending in _values)
                {
                    if (!pending.HasMBReference && pending.DueValue > 0.000001M)
                    {
                        try
                        {
                            if (!int.TryParse(referenceService.SubEntity, out _))
                            {
                                _ = 0;
                            }
                            bool alreadyExistsInDB = false;
                            // int.Parse throws on a non-numeric service Entity; the per-row
                            // handler catches that and logs it.
                            MBReference reference = new MBReference(int.Parse(referenceService.Entity),
                                0, pending.DueValue)
                            { RelationType = MBDocReferenceRelationType.Account, RelatedGuid = pending.DocumentGuid };
                            // When the service generates references, it fills the data with an
                            // expiry one month ahead and the existence check follows. Otherwise
                            // the generator builds the reference from the sub-entity and reports
                            // existence itself.
                            if (referenceService.ServiceGeneratesReferences)
                            {
                                referenceService.FillReferenceData(reference, DateTime.Now.AddMonths(1));
                                alreadyExistsInDB = MBReferenceGenerator.Exists(ref reference);
                            }
                            else
                            {
                                MBReferenceGenerator.FillGeneratedReference(ref reference, referenceService.SubEntity, true, out alreadyExistsInDB);
                            }
                            if (!alreadyExistsInDB)
                            {
                                if (reference.Reference != 0)
                                {
                                    MBReferenceProvider provider = new MBReferenceProvider();
                                    provider.Save(reference, true);
                                    pending.MBReference = reference;
                                    pending.HasMBReference = true;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Write(ex);
                        }
                    }
                }
                this.CloseWaitForm();
            }
            catch (Exception e)
            {
                // An error outside the per-row handler closes the wait form and shows its message.
                this.CloseWaitForm();
                MessageDispatcher.ViewMessage(ViewMessageImage.Warning, Language.Translate(42972), Language.Translate(42974, new []{e.Message}));
            }
            
            // Raised after processing, including after an error, so views redraw the
            // HasMBReference flags; it is not raised on the early returns above.
            ReportRefreshed?.Invoke(this, EventArgs.Empty);
        }
    }
}
