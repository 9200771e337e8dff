/*
 * Lists sales document headers in a date range that are not fully converted and whose invoice type
 * is one of the natures allowed for sales conversion, and lets the user close or reopen the
 * selected documents. The constructor gathers the allowed natures before SetupParams uses them to
 * build the parameter groups, and GetQuery reads those same parameters. Refresh formats the dates,
 * runs the query with the parameter groups, turns the rows into SalesPendingReportData through
 * GetValuesFromDataTable and raises ReportRefreshed. The lock and unlock menu buttons share one
 * handler, which flips the closed flag through SalesDocumentProvider, asks for a data refresh, and
 * re-raises the ShowLockButton and ShowUnlockButton properties that the buttons' visibility is
 * bound to.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Model;
using RalnoRa.GC.Reports.Utils;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports
{
    [ReportDataType(typeof(SalesPendingReportData))]
    [ClassTranslation(38341)]
    public class SalesPendingConversionsReport : ReportBase
    {
        /// <summary>
        /// Starts empty so Values returns an empty list before the first Refresh; Refresh and
        /// SetValues replace the whole list.
        /// </summary>
        private List<SalesPendingReportData> _values = new List<SalesPendingReportData>();
        /// <summary>
        /// Filled once in the constructor and used both to filter the document type choices and to
        /// build the SQL IN list.
        /// </summary>
        private HashSet<string> _invoiceTypes;
        /// <summary>
        /// Value 0 is the catch-all entry and adds no document type filter.
        /// </summary>
        private ReportParameterList<int> _docs;
        private ReportParameterList<int> _series;
        private ReportParameter<Date> _finalDate;
        private ReportParameter<Date> _initialDate;
        /// <summary>
        /// While false, GetQuery restricts rows to documents with Closed = 0.
        /// </summary>
        private ReportParameter<Boolean> _showClosedTransactions;
        private ObservableCollection<Column> _columns;
        /// <summary>
        /// Both buttons are assigned only in GetMenuOptions and stay null until it runs.
        /// </summary>
        private MenuButton _lock;
        private MenuButton _unlock;

        public SalesPendingConversionsReport()
        {
            this._columns = RalnoRa.Utils.Extensions.GetColumns(typeof(SalesPendingReportData));
            // Must run before SetupParams, which reads this set to choose the document types
            // offered.
            this._invoiceTypes = new HashSet<string>(DocumentNature.GetAllowedConversionNatures(EDocumentType.Sales));

            this.SetupParams();

            this.AllowMultipleSelection = true;
            this.SelectedItems = new ObservableCollection<object>();

            // Every selection change re-raises both visibility properties so the bound buttons
            // re-read them.
            this.SelectedItems.CollectionChanged += SelectedItems_CollectionChanged;
        }

        private void SelectedItems_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.RaisePropertyChanged("ShowLockButton");
            this.RaisePropertyChanged("ShowUnlockButton");
        }

        [Browsable(false)]
        public ReportParameter<Date> FinalDate
        {
            get { return this._finalDate; }
            set { this._finalDate = value; }
        }

        public override string ColumnGenerator
        {
            get { return "columnGeneratorStyleWithWidth"; }
        }

        [Browsable(false)]
        public ReportParameter<Date> InitialDate
        {
            get { return this._initialDate; }
            set { this._initialDate = value; }
        }

        public override bool HasMenuOptions { get { return true; } }
        /// <summary>
        /// Both buttons call LockTransaction and CanExecute; only the CommandParameter action
        /// string, "lock" or "unlock", tells them apart inside the handler.
        /// </summary>
        public override MenuGroup GetMenuOptions(string viewId)
        {
            MenuGroup menu = new MenuGroup("PendingReportOptions", Language.Translate(4185));

            this._lock = menu.AppendMenuButton(viewId,
                                               "lockTransaction",
                                               Language.Translate(38714),
                                               new CommandParameter("lock"),
                                               "16x16/document-lock.png",
                                               "32x32/document-lock.png",
                                               this.LockTransaction,
                                               null,
                                               this.CanExecute);

            this._lock.VisibleBinding = new BindingOperation(this, "ShowLockButton", ModeOfBinding.OneWay);

            this._unlock = menu.AppendMenuButton(viewId,
                                                  "unlockTransaction",
                                                  Language.Translate(38715),
                                                  new CommandParameter("unlock"),
                                                  "16x16/document-unlock.png",
                                                  "32x32/document-unlock.png",
                                                  this.LockTransaction,
                                                  null,
                                                  this.CanExecute);

            this._unlock.VisibleBinding = new BindingOperation(this, "ShowUnlockButton", ModeOfBinding.OneWay);
            // Unlock starts hidden; the one-way binding updates it once ShowUnlockButton is
            // raised.
            this._unlock.Visible = false;


            return menu;
        }

        /// <summary>
        /// True as soon as any selected row is open; an empty selection gives false.
        /// </summary>
        public bool ShowLockButton
        {
            get
            {
                foreach (var item in this.SelectedItems)
                {
                    SalesPendingReportData row = (item as SalesPendingReportData);

                    if (!row.Closed)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True only when every selected row is closed, so an empty selection gives true. Example:
        /// one closed and one open row give lock visible and unlock hidden; two closed rows give
        /// the reverse.
        /// </summary>
        public bool ShowUnlockButton
        {
            get
            {
                foreach (var item in this.SelectedItems)
                {
                    SalesPendingReportData row = (item as SalesPendingReportData);

                    if (!row.Closed)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Both commands are disabled when nothing is selected, which covers the empty case where
        /// ShowUnlockButton is true.
        /// </summary>
        private bool CanExecute(CommandParameter obj)
        {
            if (this.SelectedItems == null || this.SelectedItems.Count == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Updates only rows whose state differs from the requested one, writing the flag by Guid
        /// and mirroring it on the row. If a call throws, rows handled before it stay changed, and
        /// the error is logged and shown to the user.
        /// </summary>
        private void LockTransaction(CommandParameter obj)
        {
            try
            {
                if (this.SelectedItems != null)
                {
                    SalesDocumentProvider dp = new SalesDocumentProvider();

                    foreach (var item in this.SelectedItems)
                    {
                        SalesPendingReportData row = (item as SalesPendingReportData);
                        // The action strings must match the CommandParameter values created in
                        // GetMenuOptions.
                        if (obj.Action == "lock" && !row.Closed)
                        {
                            dp.SetDocumentClosedFlag(row.Guid, true);
                            row.Closed = true;
                        }
                        else if (obj.Action == "unlock" && row.Closed)
                        {
                            dp.SetDocumentClosedFlag(row.Guid, false);
                            row.Closed = false;
                        }
                    }
                    // Requests a reload so the list reflects the new flags, because closed rows
                    // drop out while the show-closed option is off.
                    if (this.RefreshDataRequest != null)
                    {
                        this.RefreshDataRequest(this, EventArgs.Empty);
                    }

                    // Raised again because row.Closed changed without any change to the selection
                    // itself.
                    this.RaisePropertyChanged("ShowLockButton");
                    this.RaisePropertyChanged("ShowUnlockButton");
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);

                MessageDispatcher.ViewMessage(ViewMessageImage.Error,
                                              Language.Translate(63),
                                              Language.Translate(38350)+ex.Message);
            }
        }

        /// <summary>
        /// Adds three groups in order: date range at index 0, document type and series at index 1,
        /// show closed at index 2. The default range runs from two months before today to today.
        /// </summary>
        private void SetupParams()
        {
            this._initialDate = new ReportParameter<Date>() { Name = "InitialDate", Description = Language.Translate(32989), Caption = Language.Translate(32970), ParamHolder = "@initialDate", Value = Date.Today.AddMonths(-2), Dynamic = false };
            this._finalDate = new ReportParameter<Date>() { Name = "EndDate", Description = Language.Translate(32990), Caption = Language.Translate(32971), ParamHolder = "@finalDate", Value = Date.Today, Dynamic = false };

            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972)) { Parameters = new List<ReportParameter>(2) { _initialDate, _finalDate } });

            List<ReportParameter> parameters;

            // This group is added empty and receives its list later through ParameterGroups[1],
            // which relies on it being the second group added.
            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33070)));
            parameters = new List<ReportParameter>(1);
            // No ParamHolder is set here, because GetQuery puts the chosen id directly into the
            // SQL text.
            this._docs = new ReportParameterList<int>();
            this._docs.Caption = Language.Translate(33071);
            this._docs.ValueList.Add(new KeyValuePair<int, string>(0, Language.Translate(33072)));

            // Only configured document types whose InvoiceType is an allowed sales conversion
            // nature are offered.
            foreach (XConfigDocumentsTypesBE config in GlobalVars.GlobalListXConfigDocumentsTypes)
            {
                if (_invoiceTypes.Contains(config.InvoiceType))
                {
                    this._docs.ValueList.Add(new KeyValuePair<int, string>(config.Id, config.Description));
                }
            }

            this._docs.Value = 0;

            this._series = new ReportParameterList<int>();
            this._series.Caption = Language.Translate(37875);
            this._series.ValueList.Add(new KeyValuePair<int, string>(0, Language.Translate(33093)));
            this._series.ParamHolder = "@p_series";
            // Series are not filtered; every configured series is offered.
            foreach (XConfigDocumentsSeriesBE config in GlobalVars.GlobalListXConfigDocumentsSeries)
            {
                this._series.ValueList.Add(new KeyValuePair<int, string>(config.Id, config.Description));
            }

            parameters.Add(_docs);
            parameters.Add(_series);

            this.ParameterGroups[1].Parameters = parameters;

            this._showClosedTransactions = new ReportParameter<Boolean>()
            {
                Caption = Language.Translate(38349),
                CaptionWidth = 220d,
                Value = false,
                ParamHolder = "@_closed",
            };

            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(38349))
                                     { Parameters = new List<ReportParameter>() { this._showClosedTransactions } });
        }

        public override string Name
        {
            get { return Language.Translate(38340); }
        }

        public override Type ValuesType
        {
            get { return (typeof(SalesPendingReportData)); }
        }

        public override IList Values
        {
            get { return this._values; }
        }

        public override ObservableCollection<Column> Columns
        {
            get { return this._columns; }
        }
        
        public override void Refresh()
        {
            try
            {
                // The dates go to the query as yyyy-MM-dd text, which the DATE() comparisons in
                // the WHERE clause read.
                this._initialDate.ParamValue = this._initialDate.Value.ToString("yyyy-MM-dd");
                this._finalDate.ParamValue = this._finalDate.Value.ToString("yyyy-MM-dd");

                DataTable dataTable = Data.ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery(), this.ParameterGroups);

                // When no table comes back, the previous values are kept, yet ReportRefreshed is
                // still raised.
                if (dataTable != null)
                {
                    // The cast holds because GetValuesFromDataTable builds a
                    // List<SalesPendingReportData>.
                    this._values = (List<SalesPendingReportData>)((object)this.GetValuesFromDataTable(dataTable));
                }

                if (this.ReportRefreshed != null)
                {
                    this.ReportRefreshed(this, EventArgs.Empty);
                }
            }
            catch (System.Exception ex)
            {
                Log.Write(ex);
            }
        }
       
        public override ReportQuery GetQuery()
        {
            ReportQuery query = new ReportQuery();
            // The WHERE_CLAUSE marker sits between FROM and ORDER BY, and the filter text is
            // carried separately in WhereClause.
            query.Sql = @"
                SELECT 
                    Id, SerieId, Number, EntityKeyId, EntityDescription, CreationDate, Total, DocumentTypeId, DocumentKeyId, CurrencyId, Guid, Closed, ExtraDocReference
                FROM
                    documentsheaders " + ReportQuery.WHERE_CLAUSE + @"
                ORDER BY documentsheaders.CreationDate , documentsheaders.Id;";

            // Both date bounds compare only the date part and are inclusive. The nature set is
            // inlined as quoted text, for example natures A and B give IN ('A','B').
            query.WhereClause = @" WHERE DATE(documentsheaders.CreationDate) >= DATE(" + this._initialDate.ParamHolder + @")
                                           AND DATE(documentsheaders.CreationDate) <= DATE(" + this._finalDate.ParamHolder + @")
                                           AND FullyConverted = 0 
                                           AND documentsheaders.InvoiceType IN ('" + String.Join("','", this._invoiceTypes) + @"')";

            if (this._docs.Value != 0)
            {
                // The document type id is appended as integer text rather than bound as a
                // parameter.
                query.WhereClause += " AND documentsheaders.DocumentTypeId = " + this._docs.Value.ToString();
            }

            if (!this._showClosedTransactions.Value)
            {
                query.WhereClause += " AND documentsheaders.Closed = 0 ";
            }

            if (this._series.Value != 0)
            {
                // Unlike the document type, the series goes through its ParamHolder and is bound
                // from the parameter groups.
                query.WhereClause += " AND documentsheaders.SerieId = " + this._series.ParamHolder;
            }
            query.DataTableName = "SalesPendingReport";

            return query;
        }

        /// <summary>
        /// Each column is copied only when it is not null, so missing values stay at the row type's
        /// defaults. Numeric ids go through ToString and Convert.ToInt32, and Total goes through
        /// StringUtils.StringToDecimal.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            List<SalesPendingReportData> values = new List<SalesPendingReportData>(dataTable.Rows.Count);

            try
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow row = dataTable.Rows[i];

                    SalesPendingReportData data = new SalesPendingReportData();

                    if (!row.IsNull("Id"))
                    {
                        data.Id = Convert.ToInt32(row["Id"].ToString());
                    }
                    if (!row.IsNull("SerieId"))
                    {
                        data.SerieId = Convert.ToInt32(row["SerieId"].ToString());
                    }
                    if (!row.IsNull("Number"))
                    {
                        data.DocNumber = Convert.ToInt32(row["Number"].ToString());
                    }
                    if (!row.IsNull("EntityKeyId"))
                    {
                        data.EntityKeyId = row["EntityKeyId"].ToString();
                    }
                    if (!row.IsNull("EntityDescription"))
                    {
                        data.EntityDescription = row["EntityDescription"].ToString();
                    }
                    if (!row.IsNull("CreationDate"))
                    {
                        data.CreationDate = Convert.ToDateTime(row["CreationDate"]);
                    }
                    if (!row.IsNull("Total"))
                    {
                        data.Total = StringUtils.StringToDecimal(row["Total"].ToString());
                    }
                    if (!row.IsNull("DocumentTypeId"))
                    {
                        data.DocumentTypeId = Convert.ToInt32(row["DocumentTypeId"].ToString());
                    }
                    if (!row.IsNull("DocumentKeyId"))
                    {
                        data.TypeKeyId = row["DocumentKeyId"].ToString();
                    }
                    if (!row.IsNull("CurrencyId"))
                    {
                        data.CurrencyId = Convert.ToInt32(row["CurrencyId"]);
                    }
                    if (!row.IsNull("Guid"))
                    {
                        // The Guid column is read as a string and parsed, so a value that is not
                        // valid Guid text throws and stops the conversion.
                        data.Guid = new Guid(row.Field<String>("Guid"));
                    }
                    if (!row.IsNull("Closed"))
                    {
                        data.Closed = DbUtil.GetBoolean(row["Closed"]);
                    }

                    // Attaches the configured document type whose Id matches; TypeEntity is left
                    // unset when none matches.
                    var xCD = GlobalVars.GlobalListXConfigDocumentsTypes.FirstOrDefault(x => x.Id == data.DocumentTypeId);

                    if (xCD != null)
                    {
                        data.TypeEntity = xCD;
                    }

                    // Built even when type, series or number were null, in which case those parts
                    // are 0.
                    DocumentIdentifier identifier = new DocumentIdentifier(data.DocumentTypeId, data.SerieId, data.DocNumber);
                    data.DocTypeHolder = identifier.ToString();

                    if (!row.IsNull("ExtraDocReference"))
                    {
                        data.ExtraDocReference = row["ExtraDocReference"].ToString();
                    }
                    // The entity is attached only when its key is non-empty and present in the
                    // global entity dictionary.
                    if (!String.IsNullOrEmpty(data.EntityKeyId) && GlobalVars.GlobalDictionaryEntities.ContainsKey(data.EntityKeyId))
                    {
                        data.Entity = GlobalVars.GlobalDictionaryEntities[data.EntityKeyId];
                    }

                    values.Add(data);
                }
            }
            catch (Exception)
            {
                throw;
            }

            return values;
        }

        public override void SetValues(IList values)
        {
            // Any IList that is not a List<SalesPendingReportData> makes this cast throw
            // InvalidCastException.
            this._values = (List<SalesPendingReportData>)((object)values);
        }

        public override string ReportGuid
        {
            // A fixed identifier for this report that must stay the same across builds.
            get { return "58AB54E9-EF03-4F2E-A6DA-E9F45388A4E0"; }
        }
    }

}
