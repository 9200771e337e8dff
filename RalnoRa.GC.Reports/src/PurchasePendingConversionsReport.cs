/*
 * Lists purchase documents that have not been fully converted yet, within a date range, and lets
 * the user mark selected rows closed or reopen them. The constructor builds the filters, Refresh
 * runs the query from GetQuery through the report data provider, and GetValuesFromDataTable turns
 * the returned rows into PurchasePendingReportData items kept in _values. The grid selection
 * drives which of the lock and unlock buttons is visible, and both buttons call LockTransaction.
 * That method writes the closed flag to the database, then updates the row in memory and asks for
 * a data refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports
{
    [ReportDataType(typeof(PurchasePendingReportData))]
    [ClassTranslation(38342)]
    public class PurchasePendingConversionsReport : Model.ReportBase
    {
        /// <summary>
        /// Replaced as a whole by Refresh and SetValues rather than edited in place, so outside
        /// references to an earlier Values list stop tracking the report.
        /// </summary>
        private List<PurchasePendingReportData> _values = new List<PurchasePendingReportData>();
        /// <summary>
        /// Purchase natures allowed for conversion; used both to narrow the document type choices
        /// and as the InvoiceType IN filter of the query.
        /// </summary>
        private HashSet<string> _invoiceTypes;

        /// <summary>
        /// Document type filter; key 0 stands for every type.
        /// </summary>
        private Model.ReportParameterList<int> _docs;
        /// <summary>
        /// Series filter; key 0 stands for every series.
        /// </summary>
        private Model.ReportParameterList<int> _series;
        private Model.ReportParameter<Framework.Date> _finalDate;
        private Model.ReportParameter<Framework.Date> _initialDate;
        /// <summary>
        /// When false, the query keeps only rows whose Closed column is 0.
        /// </summary>
        private Model.ReportParameter<bool> _showClosedTransactions;
        private ObservableCollection<Framework.Column> _columns;
        /// <summary>
        /// Kept so the menu bindings stay attached to these buttons after GetMenuOptions returns.
        /// </summary>
        private Framework.MenuButton _lock;
        private Framework.MenuButton _unlock;

        public PurchasePendingConversionsReport()
        {
            _columns = Extensions.GetColumns(typeof(PurchasePendingReportData));
            // Must be filled before SetupParams, which reads it to choose the document types
            // offered in the type filter.
            _invoiceTypes = new HashSet<string>(Entities.DocumentNature.GetAllowedConversionNatures(Entities.EDocumentType.Purchase));
            SetupParams();
            AllowMultipleSelection = true;
            SelectedItems = new ObservableCollection<object>();
            // Any change in the selection re-evaluates the lock and unlock visibility bindings.
            SelectedItems.CollectionChanged += SelectedItems_CollectionChanged;
        }

        private void SelectedItems_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("ShowLockButton");
            RaisePropertyChanged("ShowUnlockButton");
        }

        [System.ComponentModel.Browsable(false)]
        public Model.ReportParameter<Framework.Date> FinalDate
        {
            get
            {
                return _finalDate;
            }

            set
            {
                this._finalDate = value;
            }
        }
        public override string ColumnGenerator
        {
            get
            {
                return "columnGeneratorStyleWithWidth";
            }
        }

        [System.ComponentModel.Browsable(false)]
        public Model.ReportParameter<Framework.Date> InitialDate
        {
            get
            {
                return _initialDate;
            }

            set
            {
                this._initialDate = value;
            }
        }

        public override bool HasMenuOptions
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Builds both buttons on one handler and one CanExecute; only the CommandParameter action,
        /// "lock" or "unlock", tells LockTransaction which way to set the flag.
        /// </summary>
        public override Framework.MenuGroup GetMenuOptions(string viewId)
        {
            Framework.MenuGroup group = new Framework.MenuGroup("PendingReportOptions", RalnoRa.Utils.Localization.Language.Translate(4185));
            _lock = Utils.Extensions.AppendMenuButton(group, viewId, "lockTransaction", RalnoRa.Utils.Localization.Language.Translate(38714), new Framework.CommandParameter("lock"), "16x16/document-lock.png", "32x32/document-lock.png", LockTransaction, null, CanExecute);
            _lock.VisibleBinding = new Framework.BindingOperation(this, "ShowLockButton", Framework.ModeOfBinding.OneWay);
            _unlock = Utils.Extensions.AppendMenuButton(group, viewId, "unlockTransaction", RalnoRa.Utils.Localization.Language.Translate(38715), new Framework.CommandParameter("unlock"), "16x16/document-unlock.png", "32x32/document-unlock.png", LockTransaction, null, CanExecute);
            // Visibility follows ShowUnlockButton through a one-way binding, so the button appears
            // or hides when the property change is raised.
            _unlock.VisibleBinding = new Framework.BindingOperation(this, "ShowUnlockButton", Framework.ModeOfBinding.OneWay);
            // Starts hidden until the binding reports that the selection holds only closed rows.
            _unlock.Visible = false;
            return group;
        }
        /// <summary>
        /// True as soon as any selected row is open. For a selection of one open and one closed row
        /// this gives true and ShowUnlockButton gives false.
        /// </summary>
        public bool ShowLockButton
        {
            get
            {
                foreach (object item in SelectedItems)
                {
                    PurchasePendingReportData tempSels = item as PurchasePendingReportData;
                    if (tempSels.Closed == false)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// True only when no selected row is open, which includes an empty selection.
        /// </summary>
        public bool ShowUnlockButton
        {
            get
            {
                foreach (object item in SelectedItems)
                {
                    PurchasePendingReportData tempSels = item as PurchasePendingReportData;
                    if (tempSels.Closed == false)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Returns false when SelectedItems is null or holds no items, which disables both buttons.
        /// </summary>
        private bool CanExecute(Framework.CommandParameter obj)
        {
            if (SelectedItems != null)
            {
                if (SelectedItems.Count <= 0)
                    return false;
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only rows whose flag differs from the requested state are written, so rows already
        /// locked are skipped on lock. The database write comes before the in-memory change, so a
        /// failed write leaves that row's Closed as it was. An exception stops the loop: rows
        /// handled earlier keep their new state, later rows are not touched, and the error is
        /// logged and shown to the user.
        /// </summary>
        private void LockTransaction(Framework.CommandParameter obj)
        {
            try
            {
                if (SelectedItems != null)
                {
                    RalnoRa.Data.SalesDocumentProvider salesDocProvider = new RalnoRa.Data.SalesDocumentProvider();
                    foreach (object item in SelectedItems)
                    {
                        PurchasePendingReportData tempSels = item as PurchasePendingReportData;
                        if (obj.Action == "lock")
                        {
                            if (tempSels.Closed == false)
                            { 
                                salesDocProvider.SetDocumentClosedFlag(tempSels.Guid, true);
                                tempSels.Closed = true;
                            }
                        }
                        else if (obj.Action == "unlock")
                        {
                            if (tempSels.Closed == true)
                            { 
                                salesDocProvider.SetDocumentClosedFlag(tempSels.Guid, false);
                                tempSels.Closed = false;
                            }
                        }
                    }
                    // Raised once after the loop, not once per row, so listeners reload a single
                    // time for the whole selection.
                    if (RefreshDataRequest != null)
                        RefreshDataRequest(this, EventArgs.Empty);

                    // Raised after the Closed flags change, so the visible button reflects the
                    // rows' new state.
                    RaisePropertyChanged("ShowLockButton");
                    RaisePropertyChanged("ShowUnlockButton");
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                Framework.MessageDispatcher.ViewMessage(Framework.ViewMessageImage.Error, RalnoRa.Utils.Localization.Language.Translate(63), RalnoRa.Utils.Localization.Language.Translate(38350) + ex.Message);
            }

        }

        /// <summary>
        /// Builds three parameter groups in a fixed order: the dates, then document type and
        /// series, then the closed-rows switch.
        /// </summary>
        private void SetupParams()
        {
            _initialDate = new Model.ReportParameter<Framework.Date>()
            {
                Name = "InitialDate",
                Description = RalnoRa.Utils.Localization.Language.Translate(32989),
                Caption = RalnoRa.Utils.Localization.Language.Translate(32970),
                ParamHolder = "@initialDate",
                Value = Framework.Date.Today.AddMonths(-2),
                Dynamic = false
            };

            _finalDate = new Model.ReportParameter<Framework.Date>()
            {
                Name = "EndDate",
                Description = RalnoRa.Utils.Localization.Language.Translate(32990),
                Caption = RalnoRa.Utils.Localization.Language.Translate(32971),
                ParamHolder = "@finalDate",
                Value = Framework.Date.Today,
                Dynamic = false
            };

            ParameterGroups.Add(new Model.ReportParameterGroup(RalnoRa.Utils.Localization.Language.Translate(32972))
            {
                Parameters = new List<Model.ReportParameter>(2) { _initialDate, _finalDate },
            });

            // Added empty and filled later through ParameterGroups[1], which depends on the date
            // group being added first.
            ParameterGroups.Add(new Model.ReportParameterGroup(RalnoRa.Utils.Localization.Language.Translate(33070)));
            List<Model.ReportParameter> parameters = new List<Model.ReportParameter>(1);

            _docs = new Model.ReportParameterList<int>();
            _docs.Caption = RalnoRa.Utils.Localization.Language.Translate(33071);
            _docs.ValueList.Add(new KeyValuePair<int, string>(0, RalnoRa.Utils.Localization.Language.Translate(33072)));

            // Offers only the configured document types whose InvoiceType is one of the allowed
            // purchase natures.
            foreach (Entities.XConfigDocumentsTypesBE dt in GlobalVars.GlobalListXConfigDocumentsTypes)
            {
                if (_invoiceTypes.Contains(dt.InvoiceType))
                {
                    _docs.ValueList.Add(new KeyValuePair<int, string>(dt.Id, dt.Description));
                }
            }
            // Defaults to the "all types" entry, so GetQuery adds no type filter.
            _docs.Value = 0;

            // The series list is offered to the user; key 0 means "all" and GetQuery then skips the series filter.
            _series = new Model.ReportParameterList<int>();
            _series.Caption = RalnoRa.Utils.Localization.Language.Translate(37875);
            _series.ValueList.Add(new KeyValuePair<int, string>(0, RalnoRa.Utils.Localization.Language.Translate(33093)));
            _series.ParamHolder = "@p_series";

            foreach (Entities.XConfigDocumentsSeriesBE serie in GlobalVars.GlobalListXConfigDocumentsSeries)
            {
                _series.ValueList.Add(new KeyValuePair<int, string>(serie.Id, serie.Description));
            }

            parameters.Add(_docs);
            parameters.Add(_series);

            // Index 1 is the empty group added just above.
            ParameterGroups[1].Parameters = parameters;

            // Starts false, so closed rows are left out until the user ticks the box.
            _showClosedTransactions = new Model.ReportParameter<bool>()
            {
                Caption = RalnoRa.Utils.Localization.Language.Translate(38349),
                CaptionWidth = 220d,
                Value = false,
                ParamHolder = "@_closed"
            };

            ParameterGroups.Add(new Model.ReportParameterGroup(RalnoRa.Utils.Localization.Language.Translate(38349))
            {
                Parameters = new List<Model.ReportParameter>()
                {
                    _showClosedTransactions,
                }
            });
        }
        public override string Name
        {
            get
            {
                return RalnoRa.Utils.Localization.Language.Translate(38340);
            }
        }

        public override Type ValuesType
        {
            get
            {
                return typeof(PurchasePendingReportData);
            }
        }

        public override IList Values
        {
            get
            {
                return _values;
            }
        }

        public override ObservableCollection<Framework.Column> Columns
        {
            get
            {
                return _columns;
            }
        }

        /// <summary>
        /// Writes each date as a yyyy-MM-dd string into its ParamValue before the query runs. If
        /// the provider returns no table, the previous _values stays in place, and ReportRefreshed
        /// is raised either way.
        /// </summary>
        public override void Refresh()
        {
            _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
            _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");

            System.Data.DataTable table = Data.ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);

            if (table != null)
                _values = (List<PurchasePendingReportData>)GetValuesFromDataTable(table);

            if (ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Rows qualify when their creation day falls inside the inclusive date range,
        /// FullyConverted is 0 and InvoiceType is one of the allowed natures. Type, series and
        /// closed filters are then appended as needed. Sql keeps the WHERE_CLAUSE marker between
        /// FROM and ORDER BY, and the filter text is built separately in WhereClause.
        /// </summary>
        public override Model.ReportQuery GetQuery()
        {
            Model.ReportQuery query = new Model.ReportQuery();

            // Total is multiplied by CurrencyRate, so a document total of 100 at a rate of 1.1 is
            // listed as 110. Sorting by date and then Id keeps documents from the same day in a
            // fixed order.
            query.Sql = @"
                SELECT " + @"
                    Id, SerieId, Number, EntityKeyId, EntityDescription, CreationDate,(Total * CurrencyRate) as Total, DocumentTypeId, DocumentKeyId, CurrencyId, Guid, Closed, CurrencyRate 
                FROM
                    documentsheaders " + Model.ReportQuery.WHERE_CLAUSE + @"
                ORDER BY documentsheaders.CreationDate , documentsheaders.Id;";

            query.WhereClause = @" WHERE DATE(documentsheaders.CreationDate) >= DATE(" + _initialDate.ParamHolder + @")
                                           AND DATE(documentsheaders.CreationDate) <= DATE(" + _finalDate.ParamHolder + @")
                                           AND FullyConverted = 0 
                                           AND documentsheaders.InvoiceType IN ('" + string.Join("','", _invoiceTypes) + @"')";

            if (_docs.Value != 0)
            {
                // The selected type id is written straight into the filter text.
                query.WhereClause += " AND documentsheaders.DocumentTypeId = " + _docs.Value.ToString();
            }

            if (_series.Value != 0)
            {
                // Uses the @p_series placeholder instead of the number itself.
                query.WhereClause += " AND documentsheaders.SerieId = " + _series.ParamHolder;
            }

            if (_showClosedTransactions.Value == false)
                query.WhereClause += @" AND documentsheaders.Closed = 0 ";

            query.DataTableName = "SalesPendingReport";

            return query;
        }

        /// <summary>
        /// Columns that are null leave the property at its default: 0 for numbers, null for strings
        /// and the default DateTime for CreationDate.
        /// </summary>
        public override IList GetValuesFromDataTable(System.Data.DataTable dataTable)
        {
            // A conversion error stops the loop and is passed on to the caller.
            List<PurchasePendingReportData> list = new List<PurchasePendingReportData>(dataTable.Rows.Count); try
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    System.Data.DataRow dataRow = dataTable.Rows[i];
                    PurchasePendingReportData data = new PurchasePendingReportData();

                    if (dataRow.IsNull("Id") == false)
                        data.Id = Convert.ToInt32(dataRow["Id"].ToString());

                    if (dataRow.IsNull("SerieId") == false)
                        data.SerieId = Convert.ToInt32(dataRow["SerieId"].ToString());

                    if (dataRow.IsNull("Number") == false)
                        data.DocNumber = Convert.ToInt32(dataRow["Number"].ToString());

                    if (dataRow.IsNull("EntityKeyId") == false)
                        data.EntityKeyId = dataRow["EntityKeyId"].ToString();

                    if (dataRow.IsNull("EntityDescription") == false)
                        data.EntityDescription = dataRow["EntityDescription"].ToString();

                    // Converted directly from the column value, not from its string form as the
                    // integer columns are.
                    if (dataRow.IsNull("CreationDate") == false)
                        data.CreationDate = Convert.ToDateTime(dataRow["CreationDate"]);

                    if (dataRow.IsNull("Total") == false)
                        data.Total = RalnoRa.Utils.StringUtils.StringToDecimal(dataRow["Total"].ToString());

                    if (dataRow.IsNull("DocumentTypeId") == false)
                        data.DocumentTypeId = Convert.ToInt32(dataRow["DocumentTypeId"].ToString());

                    if (dataRow.IsNull("DocumentKeyId") == false)
                        data.TypeKeyId = dataRow["DocumentKeyId"].ToString();

                    if (dataRow.IsNull("CurrencyId") == false)
                        data.CurrencyId = Convert.ToInt32(dataRow["CurrencyId"]);
                    // The Guid column is read as a string and parsed, so a value that is not a
                    // string or not a valid Guid throws.
                    if (dataRow.IsNull("Guid") == false)
                        data.Guid = new Guid(dataRow.Field<string>("Guid"));
                    if (dataRow.IsNull("Closed") == false)
                        data.Closed = RalnoRa.Data.DbUtil.GetBoolean(dataRow["Closed"]);

                    // TypeEntity stays null when no configured document type has this id.
                    var first = GlobalVars.GlobalListXConfigDocumentsTypes.FirstOrDefault(x => x.Id == data.DocumentTypeId);

                    if (first != null)
                        data.TypeEntity = first;

                    // Built even when type, series or number were null, in which case those parts
                    // are 0.
                    var docId = new Entities.DocumentIdentifier(data.DocumentTypeId, data.SerieId, data.DocNumber);
                    data.DocTypeHolder = docId.ToString();
                    list.Add(data);
                }

            }
            catch (Exception)
            {
                throw;
            }
            return list;
        }

        /// <summary>
        /// Takes the list in place without copying it; the cast throws unless the list is a
        /// List&lt;PurchasePendingReportData&gt;.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<PurchasePendingReportData>)values;
        }

        public override string ReportGuid
        {
            get
            {
                return "F261D195-B2EE-4E19-8682-45BCC1ED238A";
            }
        }
    }
}
