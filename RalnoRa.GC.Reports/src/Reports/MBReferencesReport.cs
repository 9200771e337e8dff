/*
 * Builds a report of MB payment references from the mbreferences table, with the sales documents
 * and receipts they relate to, and offers menu actions to sync payments from an external reference
 * service, generate receipts and validate references by hand. Refresh runs GetQuery through
 * ReportDataProvider and turns the rows into MBReferenceData in GetValuesFromDataTable. That
 * method also derives validation errors and persists them through MBReferenceProvider, and for
 * grouped references it runs a second query for the group's members. _values holds every loaded
 * row and _visibleValues the rows last handed to SetValues. The selection handler keeps
 * _errorValues current for CanExecute, and LockRefreshing blocks the commands while a refresh or
 * sync runs.
 */
namespace RalnoRa.GC.Reports.Reports
{
    using Entities;
    using Data;
    using RalnoRa.Data.Providers;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using System.Threading;
    using Framework;
    using Services = RalnoRa.Framework.Services;
    using Model;
    using Plugins;
    using Utils;
    using RalnoRa.Utils;
    using System.Globalization;
    using RalnoRa.Utils.Localization;

    public class MBReferencesReport : ReportBase
    {
        /// <summary>
        /// Read from GlobalVars once, when the report is built; the constructor and the sync action
        /// both test it for null and IsValid before using it.
        /// </summary>
        private IMBReferenceService _service = GlobalVars.MBReferenceService;
        private MBReferenceProvider _provider = new MBReferenceProvider();
        /// <summary>
        /// Every row loaded by the last query, plus references inserted by a sync; this is the list
        /// Values returns and the one the sync and the document relink update.
        /// </summary>
        private List<MBReferenceData> _values = new List<MBReferenceData>();
        /// <summary>
        /// The subset last passed to SetValues. Receipt generation works only on this list.
        /// </summary>
        private List<MBReferenceData> _visibleValues = new List<MBReferenceData>();
        /// <summary>
        /// References among the selected rows that are unpaid or not IsValid. It is null rather
        /// than empty when there are none, which is what CanExecute and the manual validation
        /// handler test for.
        /// </summary>
        private List<MBReference> _errorValues;
        private ReportParameter<bool> _ignoreSolved;
        private ReportParameter<RalnoRa.Framework.Date> _createDateInitial;
        private ReportParameter<RalnoRa.Framework.Date> _createDateFinal;
        private ReportParameter<RalnoRa.Framework.Date> _paymentDateInitial;
        private ReportParameter<RalnoRa.Framework.Date> _paymentDateFinal;
        /// <summary>
        /// The SincValidation column is taken out of _columns in the constructor and kept here with
        /// its position, so refreshData(true) can put it back in the same place after a sync and
        /// Refresh can hide it again.
        /// </summary>
        private ObservableCollection<Column> _columns;
        private Column _columnSincValidation;
        private int _columnSincValidationIndex;
        /// <summary>
        /// Localized text written into SincValidation for each reference the sync handled without a
        /// save failure.
        /// </summary>
        private string _success = Language.Translate(43194);
        /// <summary>
        /// Payment dates used by the last executed report query. _hasToRefresh compares them with
        /// the current parameters so the sync reloads _values only when the payment range changed.
        /// </summary>
        private RalnoRa.Framework.Date _lastPaymentDateInitial;
        private RalnoRa.Framework.Date _lastPaymentDateFinal;
        /// <summary>
        /// Starts true so the sync button stays disabled. The constructor clears it only when the
        /// service exists, is valid and is not an MBReferenceServiceCustomized.
        /// </summary>
        private bool _lockService = true;

        public MBReferencesReport()
        {
            base.AllowMultipleSelection = true;
            base.SelectedItems = new ObservableCollection<object>();
            base.SelectedItems.CollectionChanged += SelectedItems_CollectionChanged;
            SetupParams();
            // The index is read before Remove, so a later Insert at that index restores the
            // original column order.
            _columns = this.ValuesType.GetColumns();
            _columnSincValidation = _columns.FirstOrDefault(x => x.FieldName == "SincValidation");
            _columnSincValidationIndex = _columns.IndexOf(_columnSincValidation);
            _columns.Remove(_columnSincValidation);

            // Service problems are only reported here; the report still opens, and _lockService
            // stays true, which keeps the sync button disabled.
            if (_service == null)
            {
                MessageDispatcher.Show(Language.Translate(43195), Language.Translate(43196));
            }
            else if (!_service.IsValid)
            {
                MessageDispatcher.Show(Language.Translate(43197), Language.Translate(43196));
            }
            else
            {
                if (!(_service is MBReferenceServiceCustomized)){
                    _lockService = false;
                }
            }
        }

        private void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Each change rebuilds the list from the whole selection instead of applying the added
            // or removed items in e, so the result always matches what is selected now. Rows
            // without an MBReference are skipped. Example: selecting three rows, one paid and
            // valid and two unpaid, leaves two references; selecting only the paid, valid one
            // leaves the field null.
            if (SelectedItems != null && SelectedItems.Count > 0)
            {
                _errorValues = new List<MBReference>();

                foreach (MBReferenceData v in SelectedItems)
                {
                    if (v.MBReference != null)
                    {
                        if (!v.MBReference.Paid || !v.MBReference.IsValid)
                        {
                            _errorValues.Add(v.MBReference);
                        }
                    }
                }

                if (_errorValues.Count == 0)
                {
                    _errorValues = null;
                }
            }
            else
            {
                _errorValues = null;
            }
        }

        private void SetupParams()
        {

            // Both date ranges default to the last six months up to today. The ParamHolder strings
            // are written into the where clause built by GetQuery, so they must match the
            // placeholders that SQL uses.
            _createDateInitial = new ReportParameter<Date>
            {
                Name = "CreateDateInitial",
                Description = Language.Translate(43198),
                Caption = Language.Translate(43198),
                ParamHolder = "@p_createDateInitial",
                Value = Date.Today.AddMonths(-6),
                CaptionWidth = 150,
                Dynamic = false
            };

            _createDateFinal = new ReportParameter<Date>
            {
                Name = "CreateDateFinal",
                Description = Language.Translate(43199),
                Caption = Language.Translate(43199),
                ParamHolder = "@p_createDateFinal",
                Value = Date.Today,
                CaptionWidth = 150,
                Dynamic = false
            };

            // Each pair of dates forms its own parameter group; the groups are passed along with
            // the query in executeQueryAndSetValues.
            ParameterGroups.Add(new ReportParameterGroup
            {
                Parameters = new List<ReportParameter>(2)
                {
                    _createDateInitial,
                    _createDateFinal
                }
            });


            _paymentDateInitial = new ReportParameter<Date>
            {
                Name = "PaymentInitialDate",
                Description = Language.Translate(43200),
                Caption = Language.Translate(43200),
                ParamHolder = "@p_paymentInitialDate",
                Value = Date.Today.AddMonths(-6),
                CaptionWidth = 150,
                Dynamic = false
            };

            _paymentDateFinal = new ReportParameter<Date>
            {
                Name = "PaymentFinalDate",
                Description = Language.Translate(43202),
                Caption = Language.Translate(43202),
                ParamHolder = "@p_paymentFinalDate",
                Value = Date.Today,
                CaptionWidth = 150,
                Dynamic = false
            };

            ParameterGroups.Add(new ReportParameterGroup
            {
                Parameters = new List<ReportParameter>(2)
                {
                    _paymentDateInitial,
                    _paymentDateFinal
                }
            });

            // Has no ParamHolder and is not used in SQL. GetValuesFromDataTable reads its value to
            // drop rows whose Solved is true, except when loading for the sync.
            _ignoreSolved = new ReportParameter<bool>
            {
                Name = "ignoreSolved",
                Description = Language.Translate(43203),
                Caption = Language.Translate(43203),
                Value = false
            };

            ParameterGroups.Add(new ReportParameterGroup
            {
                Parameters = new List<ReportParameter>
                {
                    _ignoreSolved
                }
            });
        }

        /// <summary>
        /// Shared enable check for all four menu buttons, keyed on the CommandParameter action.
        /// Every button is disabled while LockRefreshing is set. Sync also needs _lockService
        /// false; adding a document needs exactly one problem reference with an empty RelatedGuid;
        /// manual validation needs at least one problem reference. Receipt generation has no case,
        /// so only the lock applies. Example: two unpaid rows selected enable manual validation but
        /// not adding a document.
        /// </summary>
        private bool CanExecute(CommandParameter arg)
        {
            bool flag = !LockRefreshing;
            if (arg != null)
            {
                switch(arg.Action)
                {
                    case "MBReferences_SyncService":
                        flag &= !_lockService;
                        break;
                    case "AddDocument_Wizard_bt":
                        flag &= _errorValues != null && _errorValues.Count == 1 && _errorValues[0].RelatedGuid.Equals(Guid.Empty);
                        break;
                    case "ManualValidation_Wizard_bt":
                        flag &= _errorValues != null;
                        break;
                }

                
            }

            return flag;
        }

        public override bool HasMenuOptions
        {
            get
            {
                return true;
            }
        }

        public override string Name
        {
            get
            {
                return Language.Translate(43204);
            }
        }

        /// <summary>
        /// Exposes the full _values list, not the visible subset stored by SetValues.
        /// </summary>
        public override IList Values
        {
            get
            {
                return this._values;
            }
        }

        public override Type ValuesType
        {
            get
            {
                return typeof(MBReferenceData);
            }
        }

        public override string ColumnGenerator
        {
            get
            {
                return "columnGeneratorStyleWithWidth";
            }
        }

        public override ObservableCollection<Column> Columns
        {
            get
            {
                return this._columns;
            }
        }

        /// <summary>
        /// Holding LockRefreshing during the load disables the buttons and makes the command
        /// handlers return early. The sync column is hidden again because rows built by the query
        /// carry no SincValidation value.
        /// </summary>
        public override void Refresh()
        {
            LockRefreshing = true;
            if (_columns.Contains(_columnSincValidation))
            {
                _columns.Remove(_columnSincValidation);
            }

            executeQueryAndSetValues();

            this.ReportRefreshed?.Invoke(this, EventArgs.Empty);

            LockRefreshing = false;
        }

        /// <summary>
        /// Returns rows carrying the column names GetValuesFromDataTable reads. The live and
        /// canceled document headers are joined only when RelationType is 1, so grouped references
        /// get no document columns here and are completed by a second query. receiptsbodys finds
        /// receipt lines whose type, series and number equal the document's and whose NetAmount
        /// equals its PaidAmount; paid is that line's receipt header. fr is a document header whose
        /// Guid is the reference's ReceiptGuid. A reference comes back more than once when several
        /// receipt lines match.
        /// </summary>
        private string SqlQuery()
        {
            // The filter is not part of this text: the ReportQuery.WHERE_CLAUSE marker sits
            // between the joins and the ORDER BY, and each caller supplies its own WhereClause.
            string sql = @"   SELECT
                            mbreferences.Guid, 
                            mbreferences.Entity,
                            mbreferences.Reference,
                            mbreferences.Amount,
                            mbreferences.CreateDate,
                            mbreferences.PaidDate,
                            mbreferences.RelatedGuid,
                            mbreferences.RelationType,
                            mbreferences.ReceiptGuid,
                            mbreferences.ValidationError,
                            mbreferences.NotToProcess,
                            mbreferences.ValidationMotive,
                            mbreferences.ValidationDate,
                            mbreferences.ValidationUserId,
                            documentsheaders.DocumentKeyId as DocKeyId,
                            documentsheaders.SerieId as DocSerieId,
                            documentsheaders.Number as DocNumber,
                            documentsheaders.EntityKeyId,
                            documentsheaders.DueValue,
                            docheaderscanceled.DocumentKeyId as DocKeyIdCanceled,
                            docheaderscanceled.SerieId as DocSerieIdCanceled,
                            docheaderscanceled.Number as DocNumberCanceled,
                            docheaderscanceled.EntityKeyId as EntityKeyIdCanceled,
                            receiptsheaders.DocumentTypeId as ReceiptTypeId,
                            receiptsheaders.SerieId as ReceiptSerieId,
                            receiptsheaders.Number as ReceiptNumber,
                            receiptsbodys.DocumentGuid as PaidGuid,
                            paid.DocumentTypeId as PaidTypeId,
                            paid.SerieId as PaidSerieId,
                            paid.Number as PaidNumber,
                            fr.DocumentTypeId as FacReceiptTypeId,
                            fr.SerieId as FacReceiptSerieId,
                            fr.Number as FacReceiptNumber
                        FROM
                        	mbreferences
                        LEFT JOIN
                            documentsheaders
                        ON
                            mbreferences.RelationType = 1 and documentsheaders.Guid = mbreferences.RelatedGuid
                        LEFT JOIN
                            docheaderscanceled
                        ON
                            mbreferences.RelationType = 1 and docheaderscanceled.Guid = mbreferences.RelatedGuid
                        LEFT JOIN
                            receiptsheaders
                        ON
                            receiptsheaders.Guid = mbreferences.ReceiptGuid 
                        LEFT JOIN
                            receiptsbodys
                        ON
                            documentsheaders.Guid is not null and receiptsbodys.DocumentTypeId = documentsheaders.DocumentTypeId and receiptsbodys.SerieId = documentsheaders.SerieId and receiptsbodys.Number = documentsheaders.Number and receiptsbodys.NetAmount = documentsheaders.PaidAmount
                        LEFT JOIN
                            receiptsheaders as paid
                        ON
                            paid.Guid = receiptsbodys.DocumentGuid 
                        LEFT JOIN
                            documentsheaders as fr
                        ON
                            documentsheaders.Guid is not null and fr.Guid = mbreferences.ReceiptGuid " + ReportQuery.WHERE_CLAUSE + " ORDER BY mbreferences.CreateDate DESC ;";

            return sql;
        }

        /// <summary>
        /// Keeps rows whose paying receipt header is absent or not deleted, created within the
        /// creation range, and either unpaid or paid within the payment range. Dates go through
        /// date(), so the time of day is ignored and both ends are inclusive. Example: an unpaid
        /// reference created inside the creation range is listed whatever the payment range is,
        /// while a paid one whose PaidDate falls outside the payment range is left out.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            ReportQuery query = new ReportQuery();
            query.Sql = this.SqlQuery();
            query.WhereClause = "where (paid.Deleted is null or paid.Deleted = 0) and date(mbreferences.CreateDate) >= date(" + _createDateInitial.ParamHolder + ") and date(mbreferences.CreateDate) <= date(" + _createDateFinal.ParamHolder + ") and (mbreferences.Paid = 0 or (date(mbreferences.PaidDate) >= date(" + _paymentDateInitial.ParamHolder + ") and date(mbreferences.PaidDate) <= date(" + _paymentDateFinal.ParamHolder + ")))";
            query.DataTableName = "MBReferencesReportDataTableName";
            return query;
        }

        /// <summary>
        /// Same document and payment columns as SqlQuery, but one row per member of a group in
        /// mbreferencesgroup, joined on DocumentGuid instead of RelatedGuid. There is no ORDER BY,
        /// so members arrive in whatever order the database returns.
        /// </summary>
        private string SqlGroupedDocsQuery()
        {
            string sql = @"   SELECT
                            mbreferencesgroup.GroupGuid, 
							mbreferencesgroup.DocumentGuid,
                            documentsheaders.DocumentKeyId as DocKeyId,
                            documentsheaders.SerieId as DocSerieId,
                            documentsheaders.Number as DocNumber,
                            documentsheaders.EntityKeyId,
                            documentsheaders.DueValue,
                            docheaderscanceled.DocumentKeyId as DocKeyIdCanceled,
                            docheaderscanceled.SerieId as DocSerieIdCanceled,
                            docheaderscanceled.Number as DocNumberCanceled,
                            docheaderscanceled.EntityKeyId as EntityKeyIdCanceled,
                            receiptsbodys.DocumentGuid as PaidGuid,
                            paid.DocumentTypeId as PaidTypeId,
                            paid.SerieId as PaidSerieId,
                            paid.Number as PaidNumber
                        FROM
                        	mbreferencesgroup
                        LEFT JOIN
                            documentsheaders
                        ON
                            documentsheaders.Guid = mbreferencesgroup.DocumentGuid
                        LEFT JOIN
                            docheaderscanceled
                        ON
                            docheaderscanceled.Guid = mbreferencesgroup.DocumentGuid
                        LEFT JOIN
                            receiptsbodys
                        ON
                            documentsheaders.Guid is not null and receiptsbodys.DocumentTypeId = documentsheaders.DocumentTypeId and receiptsbodys.SerieId = documentsheaders.SerieId and receiptsbodys.Number = documentsheaders.Number and receiptsbodys.NetAmount = documentsheaders.PaidAmount
                        LEFT JOIN
                            receiptsheaders as paid
                        ON
                            paid.Guid = receiptsbodys.DocumentGuid " + ReportQuery.WHERE_CLAUSE;

            return sql;
        }

        /// <summary>
        /// Builds an IN list of the group Guids, so groups a and b give in ('a','b'). It is only
        /// called after groupedDocsKeys was checked to hold at least one key, so the list is never
        /// empty.
        /// </summary>
        private ReportQuery GetGroupedDocsQuery(IEnumerable<Guid> groupGuids)
        {
            ReportQuery query = new ReportQuery();
            query.Sql = this.SqlGroupedDocsQuery();
            query.WhereClause = "where mbreferencesgroup.GroupGuid in ('" + string.Join("','", groupGuids) + "') ";
            query.DataTableName = "MBReferencesReportDataTableName";

            return query;
        }

        /// <summary>
        /// The framework's entry point always loads in report mode, so the Ignore solved filter
        /// applies.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dt)
        {
            return GetValuesFromDataTable(dt, false);
        }

        /// <summary>
        /// Rows lacking Guid, Entity, Reference, Amount or CreateDate are skipped. Besides reading
        /// columns, this derives validation errors and writes them back through
        /// _provider.UpdateValidationError, so loading the report can change stored data. An
        /// existing ValidationError is never overwritten. When forSyncService is true every
        /// complete row is returned whatever Ignore solved says. Grouped references are collected
        /// in groupedDocsKeys and completed after the loop.
        /// </summary>
        public List<MBReferenceData> GetValuesFromDataTable(DataTable dt, bool forSyncService)
        {
            Dictionary<Guid, MBReferenceData> groupedDocsKeys = new Dictionary<Guid, MBReferenceData>();
            List<MBReferenceData> values = new List<MBReferenceData>();

            foreach (DataRow row in dt.Rows)
            {
                if (!row.IsNull("Guid") && !row.IsNull("Entity") && !row.IsNull("Reference") && !row.IsNull("Amount") && !row.IsNull("CreateDate"))
                {
                    MBReferenceData data = new MBReferenceData
                    {
                        MBReference = new MBReference(Guid.Parse(row.Field<string>("Guid")), row.Field<int>("Entity"), row.Field<int>("Reference"), row.Field<decimal>("Amount"), row.Field<DateTime>("CreateDate"), null)
                    };

                    if (!row.IsNull("PaidDate"))
                    {
                        data.MBReference.SetPaid(row.Field<DateTime>("PaidDate"));
                    }

                    if (!row.IsNull("ValidationError"))
                    {
                        data.MBReference.ValidationError = row.Field<string>("ValidationError");
                    }

                    if (!row.IsNull("NotToProcess"))
                    {
                        data.MBReference.NotToProcess = row.Field<bool>("NotToProcess");
                    }

                    // The receipt Guid is always taken, but a Receipt object is built only when it
                    // is not empty. The receipts header columns are tried first and the fr columns
                    // second, the latter giving a SalesDocument receipt; if neither set is
                    // complete, ReceiptGuid is kept without a Receipt.
                    if (!row.IsNull("ReceiptGuid"))
                    {
                        data.MBReference.ReceiptGuid = Guid.Parse(row.Field<string>("ReceiptGuid"));

                        if (!data.MBReference.ReceiptGuid.Equals(Guid.Empty))
                        {
                            if (!row.IsNull("ReceiptTypeId") && !row.IsNull("ReceiptSerieId") && !row.IsNull("ReceiptNumber"))
                            {
                                data.Receipt = new ReceiptDocument
                                {
                                    Guid = data.MBReference.ReceiptGuid,
                                    Type = row.Field<int>("ReceiptTypeId"),
                                    Series = row.Field<int>("ReceiptSerieId"),
                                    Number = row.Field<int>("ReceiptNumber")
                                };
                            }
                            else if (!row.IsNull("FacReceiptTypeId") && !row.IsNull("FacReceiptSerieId") && !row.IsNull("FacReceiptNumber"))
                            {
                                data.Receipt = new SalesDocument
                                {
                                    Guid = data.MBReference.ReceiptGuid,
                                    Type = row.Field<int>("FacReceiptTypeId"),
                                    Series = row.Field<int>("FacReceiptSerieId"),
                                    Number = row.Field<int>("FacReceiptNumber")
                                };
                            }
                        }
                    }

                    // Both RelatedGuid and RelationType must be present; otherwise no documents
                    // are attached and no error is derived from them.
                    if (!row.IsNull("RelatedGuid") && !row.IsNull("RelationType"))
                    {
                        data.MBReference.RelatedGuid = Guid.Parse(row.Field<string>("RelatedGuid"));
                        data.MBReference.RelationType = (MBDocReferenceRelationType)row.Field<int>("RelationType");

                        if (data.MBReference.RelationType == MBDocReferenceRelationType.SalesDocument)
                        {

                            // The live header is preferred and the canceled header is used only
                            // when the live one is missing. If neither exists, document stays null
                            // and an error is recorded below.
                            SalesDocument document = null;

                            if (!data.MBReference.RelatedGuid.Equals(Guid.Empty) && !row.IsNull("DocKeyId") && !row.IsNull("DocSerieId") && !row.IsNull("DocNumber"))
                            {
                                document = new SalesDocument
                                {
                                    Guid = data.MBReference.RelatedGuid,
                                    DocumentKeyId = row.Field<string>("DocKeyId"),
                                    Series = row.Field<int>("DocSerieId"),
                                    Number = row.Field<int>("DocNumber")
                                };

                                // TypeEntity is looked up by DocumentKeyId in the global list and
                                // stays null when the list is missing or has no match, in which
                                // case GetDocumentGenerationType falls back to a plain receipt.
                                if (GlobalVars.GlobalListXConfigDocumentsTypes != null && !string.IsNullOrEmpty(document.DocumentKeyId))
                                {
                                    document.TypeEntity = GlobalVars.GlobalListXConfigDocumentsTypes.FirstOrDefault(x => x.KeyId == document.DocumentKeyId);
                                }

                                if (!row.IsNull("DueValue"))
                                {
                                    document.DueValue = row.Field<decimal>("DueValue");

                                    // A document owing less than the reference amount is a
                                    // mismatch. The error is only stamped on references still
                                    // open: not NotToProcess, not paid and without an error.
                                    // Example: Amount 50 and DueValue 20 on an unpaid reference
                                    // with no error gets the message and it is saved; the same
                                    // figures on a paid reference get no new error.
                                    if (document.DueValue < data.MBReference.Amount)
                                    {
                                        bool updateValidationError = false;

                                        if (!data.MBReference.NotToProcess && !data.MBReference.Paid && string.IsNullOrEmpty(data.MBReference.ValidationError))
                                        {
                                            data.MBReference.ValidationError = Language.Translate(43205);
                                            updateValidationError = true;
                                        }

                                        // When the document owes nothing and the reference has no
                                        // receipt yet, the receipt line found by the join is
                                        // adopted as its receipt. This runs whether or not an
                                        // error was stamped just above, and ReceiptGuid is set
                                        // even when the paid header columns are missing, leaving
                                        // Receipt unset.
                                        if (document.DueValue == decimal.Zero && data.MBReference.ReceiptGuid.Equals(Guid.Empty) && !row.IsNull("PaidGuid"))
                                        {
                                            data.MBReference.ReceiptGuid = Guid.Parse(row.Field<string>("PaidGuid"));

                                            if (!data.MBReference.ReceiptGuid.Equals(Guid.Empty) && !row.IsNull("PaidTypeId") && !row.IsNull("PaidSerieId") && !row.IsNull("PaidNumber"))
                                            {
                                                data.Receipt = new ReceiptDocument
                                                {
                                                    Guid = data.MBReference.ReceiptGuid,
                                                    Type = row.Field<int>("PaidTypeId"),
                                                    Series = row.Field<int>("PaidSerieId"),
                                                    Number = row.Field<int>("PaidNumber")
                                                };
                                            }
                                        }

                                        // Only an error created in this pass is written, so stored
                                        // text that already existed is left alone.
                                        if (updateValidationError)
                                        {
                                            _provider.UpdateValidationError(data.MBReference.Guid, data.MBReference.ValidationError);
                                        }
                                    }
                                }

                                // Entities are resolved from the global dictionary by key; an
                                // unknown key leaves Entity unset.
                                if (!row.IsNull("EntityKeyId"))
                                {
                                    string entityKeyId = row.Field<string>("EntityKeyId");

                                    if (GlobalVars.GlobalDictionaryEntities.ContainsKey(entityKeyId))
                                    {
                                        document.Entity = GlobalVars.GlobalDictionaryEntities[entityKeyId];
                                    }
                                }
                            }
                            else if (!row.IsNull("DocKeyIdCanceled") && !row.IsNull("DocSerieIdCanceled") && !row.IsNull("DocNumberCanceled"))
                            {
                                // A document found only among canceled headers is marked Deleted
                                // and, if the reference has no error yet, it gets one that is
                                // saved at once.
                                document = new SalesDocument
                                {
                                    Guid = data.MBReference.RelatedGuid,
                                    DocumentKeyId = row.Field<string>("DocKeyIdCanceled"),
                                    Series = row.Field<int>("DocSerieIdCanceled"),
                                    Number = row.Field<int>("DocNumberCanceled"),
                                    Deleted = true
                                };

                                if (GlobalVars.GlobalListXConfigDocumentsTypes != null && !string.IsNullOrEmpty(document.DocumentKeyId))
                                {
                                    document.TypeEntity = GlobalVars.GlobalListXConfigDocumentsTypes.FirstOrDefault(x => x.KeyId == document.DocumentKeyId);
                                }

                                if (!row.IsNull("EntityKeyIdCanceled"))
                                {
                                    string entityKeyId = row.Field<string>("EntityKeyIdCanceled");

                                    if (GlobalVars.GlobalDictionaryEntities.ContainsKey(entityKeyId))
                                    {
                                        document.Entity = GlobalVars.GlobalDictionaryEntities[entityKeyId];
                                    }
                                }

                                if (string.IsNullOrEmpty(data.MBReference.ValidationError))
                                {
                                    data.MBReference.ValidationError = Language.Translate(43206);
                                    _provider.UpdateValidationError(data.MBReference.Guid, data.MBReference.ValidationError);
                                }
                            }

                            // A SalesDocument reference ends with either a one-item Documents list
                            // or, when no header was found, a stored error if it had none.
                            if (document != null)
                            {
                                data.Documents = new List<RalnoRa.Entities.SalesDocument>() { document };
                            }
                            else
                            {
                                if (string.IsNullOrEmpty(data.MBReference.ValidationError))
                                {
                                    data.MBReference.ValidationError = Language.Translate(43207);
                                    _provider.UpdateValidationError(data.MBReference.Guid, data.MBReference.ValidationError);
                                }
                            }
                        }
                        else if (data.MBReference.RelationType == MBDocReferenceRelationType.GroupedDocs)
                        {
                            // Grouped references are only remembered by RelatedGuid here; their
                            // documents are attached by GetGroupedDocsFromDataTable once all rows
                            // are read. An empty RelatedGuid leaves the reference with no
                            // documents and no derived error.
                            if (!data.MBReference.RelatedGuid.Equals(Guid.Empty))
                            {
                                groupedDocsKeys.Add(data.MBReference.RelatedGuid, data);
                            }
                        }
                    }

                    if (!row.IsNull("ValidationMotive"))
                    {
                        data.MBReference.ValidationMotive = row.Field<string>("ValidationMotive");
                    }

                    if (!row.IsNull("ValidationDate"))
                    {
                        data.MBReference.ValidationDate = row.Field<DateTime>("ValidationDate");
                    }

                    if (!row.IsNull("ValidationUserId"))
                    {
                        data.MBReference.ValidationUserId = row.Field<int>("ValidationUserId");
                    }

                    // Ignore solved drops rows whose Solved is true, unless loading for the sync,
                    // which must see every stored reference to match payments. Grouped references
                    // are registered before this test, so they are still completed and may get
                    // errors written even when dropped.
                    if (!_ignoreSolved.Value || data.Solved != true || forSyncService)
                    {
                        values.Add(data);
                    }
                }
            }

            if (groupedDocsKeys.Count > 0)
            {
                // Running after the loop puts every group Guid into one query. Documents are
                // attached to the same MBReferenceData objects already placed in values, so the
                // returned list carries them.
                GetGroupedDocsFromDataTable(groupedDocsKeys, ReportDataProvider.GetInstance().ExecuteQuery(GetGroupedDocsQuery(groupedDocsKeys.Keys)));
            }

            return values;
        }

        /// <summary>
        /// Attaches each group's member documents and derives the group's receipt and error.
        /// groupedDocsPaid maps a group Guid to the receipts that paid members owing nothing, keyed
        /// by receipt Guid so a receipt paying several members counts once. Rows with an empty
        /// group or document Guid, or a group not in groupedDocsKeys, are ignored.
        /// </summary>
        private void GetGroupedDocsFromDataTable(Dictionary<Guid, MBReferenceData> groupedDocsKeys, DataTable dt)
        {
            Dictionary<Guid, Dictionary<Guid, ReceiptDocument>> groupedDocsPaid = new Dictionary<Guid, Dictionary<Guid, ReceiptDocument>>();

            foreach (DataRow row in dt.Rows)
            {
                if (!row.IsNull("GroupGuid"))
                {
                    Guid groupGuid = Guid.Parse(row.Field<string>("GroupGuid"));
                    Guid documentGuid = Guid.Parse(row.Field<string>("DocumentGuid"));

                    if (!groupGuid.Equals(Guid.Empty) && !documentGuid.Equals(Guid.Empty) && groupedDocsKeys.ContainsKey(groupGuid))
                    {
                        SalesDocument document = null;
                        MBReferenceData groupedDocuments = groupedDocsKeys[groupGuid];

                        if (!row.IsNull("DocKeyId") && !row.IsNull("DocSerieId") && !row.IsNull("DocNumber"))
                        {
                            document = new SalesDocument
                            {
                                Guid = documentGuid,
                                DocumentKeyId = row.Field<string>("DocKeyId"),
                                Series = row.Field<int>("DocSerieId"),
                                Number = row.Field<int>("DocNumber")
                            };

                            if (GlobalVars.GlobalListXConfigDocumentsTypes != null && !string.IsNullOrEmpty(document.DocumentKeyId))
                            {
                                document.TypeEntity = GlobalVars.GlobalListXConfigDocumentsTypes.FirstOrDefault(x => x.KeyId == document.DocumentKeyId);
                            }

                            if (!row.IsNull("DueValue"))
                            {
                                document.DueValue = row.Field<decimal>("DueValue");
                            }

                            if (!row.IsNull("EntityKeyId"))
                            {
                                string entityKeyId = row.Field<string>("EntityKeyId");

                                if (GlobalVars.GlobalDictionaryEntities.ContainsKey(entityKeyId))
                                {
                                    document.Entity = GlobalVars.GlobalDictionaryEntities[entityKeyId];
                                }
                            }

                            // Only members with DueValue zero contribute receipts, and a receipt
                            // is recorded only when its paid header columns are present.
                            if (document.DueValue == decimal.Zero && !row.IsNull("PaidGuid"))
                            {
                                Guid paidGuid = Guid.Parse(row.Field<string>("PaidGuid"));

                                if (!paidGuid.Equals(Guid.Empty))
                                {
                                    if (groupedDocsPaid.ContainsKey(groupGuid))
                                    {
                                        if (!groupedDocsPaid[groupGuid].ContainsKey(paidGuid) && !row.IsNull("PaidTypeId") && !row.IsNull("PaidSerieId") && !row.IsNull("PaidNumber"))
                                        {
                                            groupedDocsPaid[groupGuid].Add(paidGuid, new ReceiptDocument
                                            {
                                                Guid = paidGuid,
                                                Type = row.Field<int>("PaidTypeId"),
                                                Series = row.Field<int>("PaidSerieId"),
                                                Number = row.Field<int>("PaidNumber")
                                            });
                                        }
                                    }
                                    else
                                    {
                                        if (!row.IsNull("PaidTypeId") && !row.IsNull("PaidSerieId") && !row.IsNull("PaidNumber"))
                                        {
                                            groupedDocsPaid.Add(groupGuid, new Dictionary<Guid, ReceiptDocument>
                                            {
                                                { paidGuid, new ReceiptDocument
                                                    {
                                                        Guid = paidGuid,
                                                        Type = row.Field<int>("PaidTypeId"),
                                                        Series = row.Field<int>("PaidSerieId"),
                                                        Number = row.Field<int>("PaidNumber")
                                                    }
                                                }
                                            });
                                        }
                                    }
                                }
                            }
                        }
                        else if (!row.IsNull("DocKeyIdCanceled") && !row.IsNull("DocSerieIdCanceled") && !row.IsNull("DocNumberCanceled"))
                        {
                            // A canceled member is still added to Documents, and the group
                            // reference gets an error if it has none.
                            document = new SalesDocument
                            {
                                Guid = documentGuid,
                                DocumentKeyId = row.Field<string>("DocKeyIdCanceled"),
                                Series = row.Field<int>("DocSerieIdCanceled"),
                                Number = row.Field<int>("DocNumberCanceled")
                            };

                            if (GlobalVars.GlobalListXConfigDocumentsTypes != null && !string.IsNullOrEmpty(document.DocumentKeyId))
                            {
                                document.TypeEntity = GlobalVars.GlobalListXConfigDocumentsTypes.FirstOrDefault(x => x.KeyId == document.DocumentKeyId);
                            }

                            if (!row.IsNull("EntityKeyIdCanceled"))
                            {
                                string entityKeyId = row.Field<string>("EntityKeyIdCanceled");

                                if (GlobalVars.GlobalDictionaryEntities.ContainsKey(entityKeyId))
                                {
                                    document.Entity = GlobalVars.GlobalDictionaryEntities[entityKeyId];
                                }
                            }

                            if (string.IsNullOrEmpty(groupedDocuments.MBReference.ValidationError))
                            {
                                groupedDocuments.MBReference.ValidationError = Language.Translate(43208);
                                _provider.UpdateValidationError(groupedDocuments.MBReference.Guid, groupedDocuments.MBReference.ValidationError);
                            }
                        }

                        if (document != null)
                        {
                            if (groupedDocuments.Documents == null)
                            {
                                groupedDocuments.Documents = new List<RalnoRa.Entities.SalesDocument>() { document };
                            }
                            else
                            {
                                groupedDocuments.Documents.Add(document);
                            }
                        }
                    }
                }
            }

            // Example: a reference of Amount 100 whose members owe 60 and 40 sums to 100 and gets
            // no error; a single member owing 60 sums below 100 and, when the reference is not
            // NotToProcess and has no error, gets one whose text depends on Paid. This sum uses
            // DueValue as is, without the sign applied in CanGenerateReceipt.
            foreach (MBReferenceData data in groupedDocsKeys.Values)
            {
                if (data.Documents != null && data.Documents.Count > 0)
                {
                    decimal dueValue = data.Documents.Sum(x => x.DueValue);

                    if (dueValue < data.MBReference.Amount && !data.MBReference.NotToProcess && string.IsNullOrEmpty(data.MBReference.ValidationError))
                    {
                        if (data.MBReference.Paid)
                        {
                            data.MBReference.ValidationError = Language.Translate(43209);
                        }
                        else
                        {
                            data.MBReference.ValidationError = Language.Translate(43210);
                        }
                        _provider.UpdateValidationError(data.MBReference.Guid, data.MBReference.ValidationError);
                    }

                    // A receipt is adopted only when members owe nothing in total and exactly one
                    // distinct receipt paid them. Example: two members both settled by receipt R
                    // give one entry, and R becomes the receipt when none is stored; if a
                    // different receipt is stored and not among the entries, nothing changes;
                    // members paid by two receipts give two entries and nothing is assigned.
                    if (dueValue == decimal.Zero && groupedDocsPaid.ContainsKey(data.MBReference.RelatedGuid) && groupedDocsPaid[data.MBReference.RelatedGuid].Count == 1)
                    {
                        if (data.MBReference.ReceiptGuid.Equals(Guid.Empty))
                        {
                            data.MBReference.ReceiptGuid = groupedDocsPaid[data.MBReference.RelatedGuid].First().Key;
                            data.Receipt = groupedDocsPaid[data.MBReference.RelatedGuid].First().Value;
                        }
                        else if (groupedDocsPaid[data.MBReference.RelatedGuid].ContainsKey(data.MBReference.ReceiptGuid))
                        {
                            data.Receipt = groupedDocsPaid[data.MBReference.RelatedGuid][data.MBReference.ReceiptGuid];
                        }
                    }
                }
                else
                {
                    // A group with no documents found gets an error if it has none yet.
                    if (string.IsNullOrEmpty(data.MBReference.ValidationError))
                    {
                        data.MBReference.ValidationError = Language.Translate(43211);
                        _provider.UpdateValidationError(data.MBReference.Guid, data.MBReference.ValidationError);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces only the visible subset; _values, and so Values, stay as they are.
        /// </summary>
        public override void SetValues(IList values)
        {
            _visibleValues = (List<MBReferenceData>)values;
            this.RaisePropertyChanged("Values");
        }

        /// <summary>
        /// Both fields point to the same list instance, so later additions to _values also appear
        /// in the visible list.
        /// </summary>
        public void SetDataSource(List<MBReferenceData> values)
        {
            _visibleValues = _values = values;
            this.RaisePropertyChanged("Values");
        }

        /// <summary>
        /// All buttons use CanExecute. AddDocument and ManualValidation share one handler that
        /// branches on the CommandParameter action.
        /// </summary>
        public override MenuGroup GetMenuOptions(string viewId)
        {
            MenuGroup menuGroup = new MenuGroup("GenerateReceipts_Wizard", Language.Translate(4185));

            menuGroup.AppendMenuButton(viewId, "MBReferences_SyncService", Language.Translate(43213), new CommandParameter("MBReferences_SyncService"), "16x16/refresh_update.png", "32x32/refresh_update.png", MBReferences_SyncService, null, CanExecute);
            menuGroup.AppendMenuButton(viewId, "GenerateReceipts_Wizard_bt", Language.Translate(43214), new CommandParameter("GenerateReceipts_Wizard_bt"), "16x16/receipts_wizard.png", "32x32/receipts_wizard.png", GenerateReceipts_WizardManager_Request, null, CanExecute);
            menuGroup.AppendMenuButton(viewId, "AddDocument_Wizard_bt", Language.Translate(43215), new CommandParameter("AddDocument_Wizard_bt"), "16x16/document_flat-link.png", "32x32/document_flat-link.png", ManualValidation_WizardManager_Request, null, CanExecute);
            menuGroup.AppendMenuButton(viewId, "ManualValidation_Wizard_bt", Language.Translate(43216), new CommandParameter("ManualValidation_Wizard_bt"), "16x16/query-check.png", "32x32/query-check.png", ManualValidation_WizardManager_Request, null, CanExecute);

            return menuGroup;
        }

        /// <summary>
        /// True when either payment date differs from the one used by the last load, meaning the
        /// range changed without a refresh.
        /// </summary>
        private bool _hasToRefresh
        {
            get
            {
                return !_lastPaymentDateInitial.Equals(_paymentDateInitial.Value) || !_lastPaymentDateFinal.Equals(_paymentDateFinal.Value);
            }
        }

        /// <summary>
        /// SetValues gets the same list, so _values and _visibleValues become one instance. The
        /// payment dates are stored only after a successful load, so a failing query leaves
        /// _hasToRefresh true.
        /// </summary>
        private void executeQueryAndSetValues()
        {
            _values = (List<MBReferenceData>)GetValuesFromDataTable(ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups));
            SetValues(_values);

            _lastPaymentDateInitial = _paymentDateInitial.Value;
            _lastPaymentDateFinal = _paymentDateFinal.Value;
        }

        /// <summary>
        /// Shows the SincValidation column after a sync and hides it otherwise, then asks the view
        /// for a reload through RefreshDataRequest.
        /// </summary>
        private void refreshData(bool showSyncValidation = false)
        {
            if (showSyncValidation)
            {
                if (!_columns.Contains(_columnSincValidation))
                {
                    _columns.Insert(_columnSincValidationIndex, _columnSincValidation);
                }
            }
            else
            {
                if (_columns.Contains(_columnSincValidation))
                {
                    _columns.Remove(_columnSincValidation);
                }
            }

            this.RefreshDataRequest?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Pulls payments from the external service for the payment range and records them against
        /// stored references on a BackgroundWorker. Confirmation is asked only when the service can
        /// sync by date; otherwise it proceeds directly. Payments are matched by reference id to
        /// stored references; stored ones are marked paid, unmatched payments are inserted as new
        /// references, and each payment handled without a save failure is acknowledged to the
        /// service.
        /// </summary>
        private void MBReferences_SyncService(CommandParameter obj)
        {
            if (LockRefreshing)
            {
                return;
            }

            MessageResult messageResult = MessageResult.No;
            if (_service == null)
            {
                MessageDispatcher.Show(Language.Translate(43195), Language.Translate(43196));
            }
            else if (!_service.IsValid)
            {
                MessageDispatcher.Show(Language.Translate(43197), Language.Translate(43196));
            }
            else if (_service.CanSyncByDate)
            {
                messageResult = MessageDispatcher.Show(Language.Translate(43220), Language.Translate(43219), MessageButton.YesNo, MessageImage.Information);
            }
            else
            {
                messageResult = MessageResult.Yes;
            }

            if (messageResult == MessageResult.Yes)
            {
                // The lock is released in RunWorkerCompleted, or in the catch block if starting
                // the worker throws; exceptions raised inside DoWork arrive there as e.Error
                // instead.
                LockRefreshing = true;
                // Start waiting dialog.
                CancellationTokenSource cancelToken = MessageDispatcher.ShowWaitingDialog(Language.Translate(39004), true);

                try
                {
                    bool failToConnect = false;
                    bool noPaymentsReceived = false;
                    bool failToSyncValidation = false;
                    bool showSyncValidation = false;
                    BackgroundWorker worker = new BackgroundWorker();

                    worker.DoWork += (object o, DoWorkEventArgs e) =>
                    {
                        // The final date is widened to 23:59:59 of that day so payments made
                        // during the last day are included.
                        DateTime paidEndDate = new DateTime(this._paymentDateFinal.Value.Year, this._paymentDateFinal.Value.Month, this._paymentDateFinal.Value.Day, 23, 59, 59);
                        List<MBReference> payments = _service.GetPayments((DateTime)this._paymentDateInitial.Value, paidEndDate);

                        // A null list counts as a connection failure and an empty one as no
                        // payments; both stop the work before anything changes, and the completed
                        // handler reports them.
                        if (payments == null)
                        {
                            failToConnect = true;
                            return;
                        }
                        else if (payments.Count == 0)
                        {
                            noPaymentsReceived = true;
                            return;
                        }

                        // Reloads _values when the payment range changed since the last load, so
                        // the rows marked below belong to the range sent to the service. This runs
                        // on the worker thread.
                        if (_hasToRefresh)
                        {
                            executeQueryAndSetValues();
                        }


                        // Payments are grouped by the id built in GetReferenceId, newest payment
                        // first within each group.
                        Dictionary<string, List<MBReference>> paymentsReferenceId = new Dictionary<string, List<MBReference>>();
                        foreach (MBReference payment in payments.OrderByDescending(x => x.PaidDate))
                        {
                            string paymentReferenceId = GetReferenceId(payment);

                            if (paymentsReferenceId.ContainsKey(paymentReferenceId))
                            {
                                paymentsReferenceId[paymentReferenceId].Add(payment);
                            }
                            else
                            {
                                paymentsReferenceId.Add(paymentReferenceId, new List<MBReference>() { payment });
                            }
                        }

                        // Selects stored references whose entity, reference and amount form one of
                        // the ids, without the report's date filters.
                        DataTable dt = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(paymentsReferenceId.Keys));

                        if (dt != null)
                        {
                            // Maps Guid to already loaded rows so sync results show on the
                            // displayed rows. The report query can return a reference more than
                            // once when several receipt lines match its document, so only the
                            // first is kept.
                            Dictionary<Guid, MBReferenceData> registeredValues = new Dictionary<Guid, MBReferenceData>();
                            foreach (MBReferenceData data in _values)
                            {
                                if (!registeredValues.ContainsKey(data.MBReference.Guid))
                                {
                                    registeredValues.Add(data.MBReference.Guid, data);
                                }
                            }

                            Dictionary<string, List<MBReferenceData>> registedPayments = GetDataFromDataTable(dt);

                            foreach (string paymentReferenceId in paymentsReferenceId.Keys)
                            {
                                if (registedPayments.ContainsKey(paymentReferenceId) && registedPayments[paymentReferenceId].Count > 0)
                                {
                                    foreach (MBReference reference in paymentsReferenceId[paymentReferenceId])
                                    {
                                        bool findPayment = false;

                                        // Stored references with the same id come in query order,
                                        // newest creation first, and the first one created on or
                                        // before the payment date is used. One already paid on
                                        // exactly that date means the payment was recorded
                                        // earlier; it is marked success and acknowledged only when
                                        // it is among the loaded rows. One paid on another date is
                                        // skipped. An unpaid one is set paid and saved, and the
                                        // payment is acknowledged only if the save succeeded.
                                        foreach (MBReferenceData registedPayment in registedPayments[paymentReferenceId])
                                        {
                                            if (registedPayment.MBReference.CreateDate <= reference.PaidDate)
                                            {
                                                if (registedPayment.Paid)
                                                {
                                                    if (reference.PaidDate.Equals(registedPayment.PaidDate))
                                                    {
                                                        if (registeredValues.ContainsKey(registedPayment.MBReference.Guid))
                                                        {
                                                            registeredValues[registedPayment.MBReference.Guid].SincValidation = this._success;
                                                            this._service.AcknowledgeReference(reference);
                                                        }

                                                        findPayment = true;
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        continue;
                                                    }
                                                }
                                                else
                                                {
                                                    registedPayment.MBReference.SetPaid(reference.PaidDate);

                                                    if (_provider.Save(registedPayment.MBReference, false))
                                                    {
                                                        registedPayment.SincValidation = this._success;
                                                        this._service.AcknowledgeReference(reference);
                                                    }
                                                    else
                                                    {
                                                        failToSyncValidation = true;
                                                        registedPayment.SincValidation = Language.Translate(43222);
                                                    }

                                                    // registedPayment is a separate object built from
                                                    // the lookup query, so the loaded row receives its
                                                    // updated MBReference and status here.
                                                    if (registeredValues.ContainsKey(registedPayment.MBReference.Guid))
                                                    {
                                                        registeredValues[registedPayment.MBReference.Guid].MBReference = registedPayment.MBReference;
                                                        registeredValues[registedPayment.MBReference.Guid].SincValidation = registedPayment.SincValidation;
                                                    }

                                                    findPayment = true;
                                                    break;
                                                }
                                            }
                                        }

                                        // A payment with no usable stored reference becomes a new
                                        // reference with a new Guid, the payment date for both
                                        // date arguments and any error ValidateReference put on
                                        // the service's reference. Save is called with true here
                                        // and with false for the updates above. Adding to _values
                                        // also shows it in the grid when both lists are one
                                        // instance.
                                        if (!findPayment)
                                        {
                                            _provider.ValidateReference(reference);
                                            MBReferenceData newData = new MBReferenceData
                                            {
                                                MBReference = new MBReference(Guid.NewGuid(), reference.Entity, reference.Reference, reference.Amount, reference.PaidDate, reference.PaidDate)
                                                {
                                                    ValidationError = reference.ValidationError
                                                }
                                            };

                                            if (_provider.Save(newData.MBReference, true))
                                            {
                                                newData.SincValidation = this._success;
                                                this._service.AcknowledgeReference(reference);
                                            }
                                            else
                                            {
                                                failToSyncValidation = true;
                                                newData.SincValidation = Language.Translate(43222);
                                            }

                                            _values.Add(newData);
                                        }
                                    }
                                }
                                else
                                {
                                    // When no stored reference shares the id, every payment in the
                                    // group is inserted the same way.
                                    foreach (MBReference reference in paymentsReferenceId[paymentReferenceId])
                                    {
                                        _provider.ValidateReference(reference);
                                        MBReferenceData newData = new MBReferenceData
                                        {
                                            MBReference = new MBReference(Guid.NewGuid(), reference.Entity, reference.Reference, reference.Amount, reference.PaidDate, reference.PaidDate)
                                            {
                                                ValidationError = reference.ValidationError
                                            }
                                        };

                                        if (_provider.Save(newData.MBReference, true))
                                        {
                                            newData.SincValidation = this._success;
                                            this._service.AcknowledgeReference(reference);
                                        }
                                        else
                                        {
                                            failToSyncValidation = true;
                                            newData.SincValidation = Language.Translate(43222);
                                        }

                                        _values.Add(newData);
                                    }
                                }
                            }

                            // Set only when the lookup query returned a table; a null table ends
                            // the work without a message and without showing the column.
                            showSyncValidation = true;
                        }
                    };

                    // Runs after the worker ends, whether it succeeded or failed. It releases the
                    // refresh lock, closes the waiting dialog and reports at most one problem,
                    // an unexpected error taking precedence, then connection failure.
                    worker.RunWorkerCompleted += (object o, RunWorkerCompletedEventArgs e) =>
                    {
                        LockRefreshing = false;
                        if (cancelToken != null)
                        {
                            cancelToken.Cancel();
                            cancelToken.Dispose();
                        }

                        // The sync column and the reload appear only after a run that reached the
                        // matching stage without throwing.
                        if (e.Error == null && showSyncValidation)
                        {
                            refreshData(true);
                        }

                        if (e.Error != null)
                        {
                            Log.Write(e.Error);
                            MessageDispatcher.ViewMessage(ViewMessageImage.Error, Language.Translate(33101), Language.Translate(33130) + e.Error.Message);
                        }
                        else if (failToConnect)
                        {
                            MessageDispatcher.Show(Language.Translate(43223), Language.Translate(41905), MessageButton.OK, MessageImage.Warning);
                        }
                        else if (noPaymentsReceived)
                        {
                            MessageDispatcher.Show(Language.Translate(43225), Language.Translate(41905), MessageButton.OK, MessageImage.Warning);
                        }
                        else if (failToSyncValidation)
                        {
                            MessageDispatcher.Show(Language.Translate(43226), Language.Translate(41905), MessageButton.OK, MessageImage.Warning);
                        }
                    };

                    worker.RunWorkerAsync();
                }
                catch (Exception ex)
                {
                    if (cancelToken != null)
                    {
                        cancelToken.Cancel();
                        cancelToken.Dispose();
                    }

                    LockRefreshing = false;
                    Log.Write(ex);
                    MessageDispatcher.ViewMessage(ViewMessageImage.Error, Language.Translate(33101), Language.Translate(33130) + ex.Message);
                }
            }
        }

        /// <summary>
        /// Sync lookup query. The SQL concat with LPAD rebuilds the same 9-digit reference and
        /// 21-character amount padding as GetReferenceId, so the ids in the IN list compare as
        /// strings. It also keeps only references that are paid or not NotToProcess, and whose
        /// paying receipt header is not deleted.
        /// </summary>
        private ReportQuery GetQuery(IEnumerable<string> references)
        {
            ReportQuery query = new ReportQuery();
            query.Sql = this.SqlQuery();
            query.WhereClause = "WHERE (mbreferences.Paid = 1 || mbreferences.NotToProcess = 0) and (paid.Deleted is null or paid.Deleted = 0) and concat(mbreferences.Entity, LPAD(mbreferences.Reference,9,0), LPAD(Round(mbreferences.Amount,2),21,0)) in ('" + string.Join("','", references) + "')";
            query.DataTableName = "MBReferencesReportSyncService";
            return query;
        }

        /// <summary>
        /// Groups lookup rows by reference id, keeping the query's newest-first order in each list.
        /// forSyncService is true so Ignore solved hides nothing; as in the report load, validation
        /// errors may be written while the rows are built.
        /// </summary>
        private Dictionary<string, List<MBReferenceData>> GetDataFromDataTable(DataTable dt)
        {
            Dictionary<string, List<MBReferenceData>> dic = new Dictionary<string, List<MBReferenceData>>();

            GetValuesFromDataTable(dt, true).ForEach(x =>
            {
                string referenceId = GetReferenceId(x.MBReference);

                if (dic.ContainsKey(referenceId))
                {
                    dic[referenceId].Add(x);
                }
                else
                {
                    dic.Add(referenceId, new List<MBReferenceData>() { x });
                }
            });

            return dic;
        }

        private string GetReferenceId(MBReference reference)
        {
            // Entity, then Reference left-padded with zeros to 9 digits, then Amount with two
            // decimals and a point, left-padded to 21 characters. Example: Entity 12345, Reference
            // 42, Amount 10.5 gives 12345000000042000000000000000010.50. The invariant culture
            // keeps the point as separator regardless of the user's locale.
            return $"{ reference.Entity }{ reference.Reference.ToString().PadLeft(9, '0') }{ reference.Amount.ToString("######################################0.00", CultureInfo.InvariantCulture).PadLeft(21, '0') }";
        }

        /// <summary>
        /// VisibleDataRequest is raised before _visibleValues is read. Only visible rows passing
        /// CanGenerateReceipt go to the wizard, and each empty case stops with its own message. The
        /// grid reloads only when the wizard returns results.
        /// </summary>
        private void GenerateReceipts_WizardManager_Request(CommandParameter obj)
        {
            if (LockRefreshing)
            {
                return;
            }

            VisibleDataRequest(this, new EventArgs());

            if (_values == null || _values.Count == 0)
            {
                MessageDispatcher.Show(Language.Translate(43229), Language.Translate(43214));
                return;
            }

            if (_visibleValues == null || _visibleValues.Count == 0)
            {
                MessageDispatcher.Show(Language.Translate(43231), Language.Translate(43214));
                return;
            }

            List<MBReferenceData> valuesForDocumentGeneration = _visibleValues.Where(x => CanGenerateReceipt(x)).ToList();

            if (valuesForDocumentGeneration.Count == 0)
            {
                MessageDispatcher.Show(Language.Translate(43232), Language.Translate(43214));
                return;
            }

            WizardFactory manager = Services.WizardFactoryService.GetService("GenerateMBReferencesReceiptsWizardManager");

            if (manager != null)
            {
                manager.ShowManager(out List<object> results, valuesForDocumentGeneration);

                if (results != null)
                {
                    refreshData();
                }
            }
        }

        /// <summary>
        /// After the validity checks, sets DocumentGenerationType on the data and requires an exact
        /// amount match. A single document must have DueValue equal to the amount. For a group the
        /// amount must equal the signed sum of DueValue, each member weighted by
        /// GetDocumentCheckingAccountFactor. Example: members owing 100 with flow 1 and 30 with
        /// flow 2 sum to 70, so only an amount of 70 qualifies. Other relation types return false.
        /// </summary>
        private static bool CanGenerateReceipt(MBReferenceData data)
        {
            if(ReferenceIsValidForReceiptGeneration(data))
            {
                switch(data.MBReference.RelationType)
                {
                    case MBDocReferenceRelationType.SalesDocument:
                        data.DocumentGenerationType = GetDocumentGenerationType(data.Documents[0]);
                        return data.MBReference.Amount == data.Documents[0].DueValue;
                    case MBDocReferenceRelationType.GroupedDocs:
                        data.DocumentGenerationType = MBReferenceData.MbDocumentGenerationType.Receipt;
                        return data.MBReference.Amount == data.Documents.Sum(x => x.DueValue * (GetDocumentCheckingAccountFactor(x)));
                }
            }

            return false;
        }

        private static MBReferenceData.MbDocumentGenerationType GetDocumentGenerationType(SalesDocument document)
        {
            // Document types other than 0, and a type missing from the global type list, always
            // produce a plain receipt. For type 0, only the invoice types FT and FS do; any other
            // type produces an Fr document.
            if (document.TypeEntity?.DocumentType == 0)
            {
                if (document.TypeEntity.InvoiceType == "FT" || document.TypeEntity.InvoiceType == "FS")
                {
                    return MBReferenceData.MbDocumentGenerationType.Receipt;
                }
                else
                {
                    return MBReferenceData.MbDocumentGenerationType.Fr;
                }
            }
            else
            {
                return MBReferenceData.MbDocumentGenerationType.Receipt;
            }
        }

        /// <summary>
        /// Qualifies only a paid reference with no validation error, a non-empty RelatedGuid, no
        /// receipt yet and at least one document; a SalesDocument reference must have exactly one.
        /// </summary>
        private static bool ReferenceIsValidForReceiptGeneration(MBReferenceData data)
        {
            if (data.MBReference.Paid && string.IsNullOrEmpty(data.MBReference.ValidationError))
            {
                if (!data.MBReference.RelatedGuid.Equals(Guid.Empty))
                {
                    if (data.MBReference.ReceiptGuid.Equals(Guid.Empty))
                    {
                        if (data.Documents != null && data.Documents.Count > 0)
                        {
                            if (data.MBReference.RelationType == MBDocReferenceRelationType.SalesDocument)
                            {
                                if (data.Documents.Count != 1)
                                {
                                    return false;
                                }
                            }

                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Flow 1 gives +1 and flow 2 gives -1; any other value gives 0, which leaves the document
        /// out of the group sum.
        /// </summary>
        private static int GetDocumentCheckingAccountFactor(SalesDocument document)
        {
            if (document.CheckingAccountFlow == 1)
            {
                return 1;
            }
            else if (document.CheckingAccountFlow == 2)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Both actions open the same wizard. Adding a document passes the single problem reference
        /// and expects a SalesDocument and a motive string back; manual validation passes every
        /// problem reference and expects one motive applied to all of them. Any other result shape,
        /// or a failed relink, clears results so the grid is not reloaded. It relies on CanExecute
        /// having enabled these buttons only when _errorValues has entries.
        /// </summary>
        private void ManualValidation_WizardManager_Request(CommandParameter obj)
        {
            if (LockRefreshing)
            {
                return;
            }

            WizardFactory manager = Services.WizardFactoryService.GetService("MBReferenceManualValidationWizardManager");

            if (manager != null)
            {
                List<object> results = null;

                switch (obj.Action)
                {
                    case "AddDocument_Wizard_bt":
                        manager.ShowManager(out results, _errorValues[0]);
                        if (results != null && results.Count == 2 && results[0] is SalesDocument && results[1] is string
                            && UpdateValidationDocument(_errorValues[0], (SalesDocument)results[0], (string)results[1]))
                        {

                        }
                        else
                        {
                            results = null;
                        }
                        break;
                    case "ManualValidation_Wizard_bt":
                        manager.ShowManager(out results, _errorValues);
                        if (results != null && results.Count == 1 && results[0] is string)
                        {
                            _errorValues.ForEach(x =>
                            {
                                UpdateValidationMotive(x, (string)results[0]);
                            });
                        }
                        else
                        {
                            results = null;
                        }
                        break;
                }


                if (results != null)
                {
                    refreshData();
                }
            }
        }

        /// <summary>
        /// Relinks the reference to the chosen document and stores it, then re-reads that one
        /// reference with the report SQL, without date filters, so documents, receipt and derived
        /// errors are rebuilt and copied into the matching entry of _values. If the re-read does
        /// not give exactly one row, as when Ignore solved drops it or several receipt lines match,
        /// or the reference is not in _values, the motive is cleared on the passed object and false
        /// is returned; the new RelatedGuid stays stored.
        /// </summary>
        private bool UpdateValidationDocument(MBReference mbreference, SalesDocument document, string motive)
        {
            bool found = false;
            mbreference.RelatedGuid = document.Guid;
            mbreference.ValidationMotive = motive;
            _provider.UpdateValidationDocument(mbreference);

            List<MBReferenceData> result = (List<MBReferenceData>)GetValuesFromDataTable(ReportDataProvider.GetInstance().ExecuteQuery(new ReportQuery
            {
                Sql = this.SqlQuery(),
                WhereClause = "where mbreferences.Guid = '" + mbreference.Guid.ToString() + "' ",
                DataTableName = "MBReferenceReportDataTableName"
            }));

            if (result != null && result.Count == 1)
            {
                MBReferenceData data = _values.FirstOrDefault(x => x.MBReference.Guid == mbreference.Guid);

                if (data != null)
                {
                    data.MBReference = result[0].MBReference;
                    data.Documents = result[0].Documents;
                    data.Receipt = result[0].Receipt;

                    found = true;
                }
            }

            if (!found)
            {
                mbreference.ValidationMotive = string.Empty;
            }

            return found;
        }

        /// <summary>
        /// Marks the reference NotToProcess with the current user and time, so the DueValue checks
        /// in later loads no longer stamp errors on it. Only the Guid and motive are passed to the
        /// provider.
        /// </summary>
        private void UpdateValidationMotive(MBReference mbreference, string motive)
        {
            mbreference.ValidationMotive = motive;
            mbreference.ValidationUserId = SystemSettings.CurrentUser.Id;
            mbreference.ValidationDate = DateTime.Now;
            mbreference.NotToProcess = true;

            _provider.UpdateValidationMotive(mbreference.Guid, motive);
        }

    }
}
