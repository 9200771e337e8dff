/*
 * Lists the rows of the QeroContingency table as a report, joined to document headers for type,
 * series and number, and lets a user view, delete or resend them from a menu. Refresh runs the SQL
 * from GetQuery through ReportDataProvider, passing the report's parameter groups when it has any.
 * GetValuesFromDataTable then turns each row into a QeroContingencyData kept in _values.
 * ViewContent and DeleteContingency act on SelectedItem, and a successful delete calls Refresh
 * again. ResendContingencies hands the work to QeroContingencyService on a background process, and
 * starts a new one only when the last one it started is not registered or not running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using RalnoRa.Business;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Utils;
using RalnoRa.Utils;
using RalnoRa.Utils.BackgroundProcess;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// ReportDataType names QeroContingencyData, the same type the constructor reads columns from
    /// and GetValuesFromDataTable builds, and 42998 is the same translation id that Name uses.
    /// </summary>
    [ReportDataType(typeof(QeroContingencyData))]
    [ClassTranslation(42998)]
    public class ManualQeroContingencyReport : ReportBase
    {
        private ObservableCollection<Column> _columns;
        /// <summary>
        /// Starts as an instance that is never registered, so the first resend finds no process
        /// under its Id. Each resend that starts work replaces it, and its Id is what the next
        /// resend looks up.
        /// </summary>
        private BackgroundProcess _bgProcess = new BackgroundProcess();
        private QeroContingencyProvider _provider = new QeroContingencyProvider();
        private QeroContingencyService _service = new QeroContingencyService();
        /// <summary>
        /// Refresh and SetValues replace this list rather than editing it, so a caller holding the
        /// IList from Values keeps the old rows after a refresh.
        /// </summary>
        private List<QeroContingencyData> _values = new List<QeroContingencyData>();

        public ManualQeroContingencyReport()
        {
            // Columns are read once from QeroContingencyData and never rebuilt, so a property
            // added there shows only in a new report instance.
            _columns = this.GetColumns(typeof(QeroContingencyData));
            SelectedItems = new ObservableCollection<object>();
            SelectedItems.CollectionChanged += SelectedItems_CollectionChanged;
        }

        public override string Name => Language.Translate(42998);
        public override string ColumnGenerator => "columnGeneratorStyleWithWidth";
        public override bool HasMenuOptions => true;

        public override Type ValuesType => typeof(QeroContingencyData);

        public override IList Values => _values;

        public override ObservableCollection<Column> Columns => _columns;

        public override object SelectedItem
        {
            get
            {
                return base.SelectedItem;
            }
            set
            {
                base.SelectedItem = value;
            }
        }


        /// <summary>
        /// Builds three buttons. The view and delete buttons are enabled through CanExecuteOption
        /// only while a row is selected. The resend button gets no can-execute callback, and
        /// ResendContingencies never reads the selection.
        /// </summary>
        public override MenuGroup GetMenuOptions(string viewId)
        {
            var menuGroup = new MenuGroup("QeroContingencyOptions", Language.Translate(4185));

            menuGroup.AppendMenuButton(
               viewId,
                "ViewContent",
                Language.Translate(43000),
                new CommandParameter(""),
                "16x16/qero_active.png",
                "32x32/qero_active.png",
                ViewContent, null,
               CanExecuteOption
           );

            menuGroup.AppendMenuButton(
                viewId,
                "DeleteContingency",
                Language.Translate(43002),
                new CommandParameter(""),
                "16x16/delete.png",
                "32x32/delete.png",
                DeleteContingency, null,
               CanExecuteOption
            );

            menuGroup.AppendMenuButton(
                viewId,
                "ResendContigencies",
                Language.Translate(43004),
                new CommandParameter(""),
                "16x16/document_text-export.png",
                "32x32/document_text-export.png",
                ResendContingencies, null,
                null
            );

            return menuGroup;
        }

        private void ViewContent(CommandParameter obj)
        {
            if (SelectedItem != null)
            {
                // ContentRequest must hold a JSON object, or Parse throws and nothing here catches
                // it. ToString on the parsed object writes it back indented, so the read-only XL
                // field shows one property per line.
                Newtonsoft.Json.Linq.JObject ParsedData = Newtonsoft.Json.Linq.JObject.Parse(((QeroContingencyData)SelectedItem).ContentRequest);
                RequestItem<string> request1 = new RequestItem<string>("", ParsedData.ToString())
                {
                    ItemSize = DataRequestItemHeight.XL,
                    IsReadOnly = true,
                };

                MessageDispatcher.RequestData(Language.Translate(43012),
                500, 600, request1);
            }
            else
            {
                MessageDispatcher.ViewMessage(ViewMessageImage.Warning,
                Language.Translate(32275), Language.Translate(43014));
            }
        }

        private void DeleteContingency(CommandParameter arg)
        {
            if (SelectedItem != null)
            {
                var contingency = ((QeroContingencyData)SelectedItem);

                // IsLocked is computed by the SQL in GetQuery, so a row's lock state is only as
                // current as the last Refresh.
                if (!contingency.IsLocked)
                {
                    if (MessageDispatcher.Show(
                   Language.Translate(43016),
                   Language.Translate(43019),
                   button: MessageButton.YesNo,
                   image: MessageImage.Question) == MessageResult.Yes)
                    {
                        // Refresh and the confirmation run only when Delete reports success. On
                        // false the dialog closes with no message and the list is left as it was.
                        if (_provider.Delete(contingency.DocumentGuid))
                        {
                            Refresh();
                            MessageDispatcher.ViewMessage(Language.Translate(43019),
                                Language.Translate(43021));
                        }
                    }
                }
                else
                {
                    MessageDispatcher.ViewMessage(ViewMessageImage.Warning,
                    Language.Translate(32275), Language.Translate(43022));
                }
            }
            else
            {
                MessageDispatcher.ViewMessage(ViewMessageImage.Warning,
                Language.Translate(32275), Language.Translate(43014));
            }
        }

        private void ResendContingencies(CommandParameter obj)
        {
            BackgroundProcess backgroundprocess = null;
            // Exists is asked first so GetProcess is only called for an Id the manager knows.
            if (BackgroundProcessManager.Exists(this._bgProcess.Id))
            {
                backgroundprocess = BackgroundProcessManager.GetProcess(this._bgProcess.Id);
            }
            // The test comes down to "no known process, or one not Running". A finished or failed
            // run is replaced, and only a running one blocks a new start and shows the warning.
            if (backgroundprocess == null ||
                (backgroundprocess != null && backgroundprocess.Status != ProcessStatus.Running))
            {
                _bgProcess = new BackgroundProcess();
                _bgProcess.Name = Language.Translate(43024);
                _bgProcess.Description = Language.Translate(43026);
                _bgProcess.IsInfiniteProgressBar = true;
                // No cancel button and an endless progress bar match ProcessDoWork, which passes
                // CancellationToken.None and reports no progress.
                _bgProcess.AllowCancelation = false;
                _bgProcess.AllowLog = true;
                _bgProcess.ProgressDescription = Language.Translate(43027);
                _bgProcess.DoWork = ProcessDoWork;
                BackgroundProcessManager.Register(_bgProcess);
                _bgProcess.Start();
            }
            else
            {
                MessageDispatcher.ViewMessage(ViewMessageImage.Warning,
                Language.Translate(32275), Language.Translate(43028));
            }
        }

        private void ProcessDoWork(object sender, ProcessEventArgs e)
        {
            // Runs as the process's DoWork; the rows shown in this report are not reloaded when it
            // ends.
            _service.ExecuteQeroContingency(CancellationToken.None);
        }

        private bool CanExecuteOption(CommandParameter arg)
        {
            return SelectedItem != null;
        }

        private void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Passes ParameterGroups only when the report has parameters, then replaces _values with
        /// the converted rows.
        /// </summary>
        public override void Refresh()
        {
            DataTable data;
            if (this.HasParameters())
            {
                data = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery(), this.ParameterGroups);
            }
            else
            {
                data = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery());
            }
            // A null DataTable leaves the previous rows in _values, yet ReportRefreshed is still
            // raised below.
            if (data != null)
            {
                // The cast holds because this class's GetValuesFromDataTable always returns a
                // List<QeroContingencyData>.
                _values = (List<QeroContingencyData>)this.GetValuesFromDataTable(data);
            }
            if (this.ReportRefreshed != null)
            {
                this.ReportRefreshed(this, EventArgs.Empty);
            }
        }

        public override ReportQuery GetQuery()
        {
            // IsLocked is 1 only when ExclusiveTerminal is nonzero and ExpiryDate is no more than
            // an hour in the past. For example, ExclusiveTerminal 3 with ExpiryDate 30 minutes ago
            // gives 1, the same with ExpiryDate two hours ago gives 0, and ExclusiveTerminal 0
            // always gives 0. A NULL ExpiryDate makes the comparison unknown, so with a nonzero
            // terminal the ELSE branch gives 1. The LEFT JOIN keeps contingencies with no matching
            // header, whose type, series and number come back NULL.
            return new ReportQuery
            {
                Sql = @"SELECT 
                                    CASE
                                        WHEN ExclusiveTerminal = 0 OR ExpiryDate < date_sub(now(), INTERVAL 1 HOUR) THEN 0
                                        ELSE 1
                                    END AS IsLocked,
                                    DocumentGuid,
                                    dh.DocumentTypeId,
                                    dh.SerieId,
                                    dh.Number,
                                    ContentRequest,
                                    PhoneNumber,
                                    ExpiryDate,
                                    qc.CreationDate,
                                    MovementType,
                                    ErrorSource,
                                    ErrorDescription,
                                    Attempts
                                FROM
                                    QeroContingency AS qc
                                        LEFT JOIN
                                    documentsheaders AS dh ON dh.Guid = qc.DocumentGuid;",
                DataTableName = "QeroContingency"
            };
        }

        /// <summary>
        /// Each listed column is read by name, so the DataTable must contain all of them or IsNull
        /// throws. ExpiryDate is selected but not copied; it serves only the IsLocked calculation.
        /// A NULL column leaves the item's default value, as for rows with no document header.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            var returnData = new List<QeroContingencyData>(data.Rows.Count);
            // Any failed conversion, such as a malformed Guid, ends the loop and is passed on to
            // the caller.
            try
            {
                for (int i = 0; i < data.Rows.Count; i++)
                {
                    DataRow row = data.Rows[i];
                    var item = new QeroContingencyData();
                    if (!row.IsNull("IsLocked")) item.IsLocked = Convert.ToBoolean(row["IsLocked"]);
                    if (!row.IsNull("DocumentGuid")) item.DocumentGuid = new Guid(row["DocumentGuid"].ToString());
                    if (!row.IsNull("DocumentTypeId")) item.DocumentTypeId = Convert.ToInt32(row["DocumentTypeId"].ToString());
                    if (!row.IsNull("SerieId")) item.SerieId = Convert.ToInt32(row["SerieId"].ToString());
                    if (!row.IsNull("Number")) item.Number = Convert.ToInt32(row["Number"].ToString());
                    if (!row.IsNull("PhoneNumber")) item.PhoneNumber = row["PhoneNumber"].ToString();
                    // The date goes through its string form, so Convert.ToDateTime parses it with
                    // the current culture.
                    if (!row.IsNull("CreationDate")) item.CreationDate = Convert.ToDateTime(row["CreationDate"].ToString());
                    if (!row.IsNull("ContentRequest")) item.ContentRequest = row["ContentRequest"].ToString();
                    // The integer is cast to the enum without a range check, so an unknown code is
                    // kept as an unnamed enum value.
                    if (!row.IsNull("MovementType")) item.MovementType = (QeroMovementType)Convert.ToInt32(row["MovementType"].ToString());
                    if (!row.IsNull("ErrorSource")) item.ErrorSource = (QeroErrorSource)Convert.ToInt32(row["ErrorSource"].ToString());
                    if (!row.IsNull("ErrorDescription")) item.ErrorDescription = row["ErrorDescription"].ToString();
                    // Attempts is read as a 16-bit number, so a count above 32767 fails the
                    // conversion.
                    if (!row.IsNull("Attempts")) item.Attempts = Convert.ToInt16(row["Attempts"].ToString());
                    returnData.Add(item); 
                }
            }
            catch (Exception)
            {
                throw;
            }
            return returnData;
        }

        public override void SetValues(IList values)
        {
            // values must be a List<QeroContingencyData>; any other IList makes the cast throw.
            _values = (List<QeroContingencyData>)values;
        }
    }
}
