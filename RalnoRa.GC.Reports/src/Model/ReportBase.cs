/*
 * Abstract base for report models. It holds the parameter groups, exposes events and delegate
 * fields that views hook into, and runs the refresh pipeline. Refresh asks GetQuery for a query,
 * runs it through ReportDataProvider with the current ParameterGroups, turns the resulting
 * DataTable into a list with GetValuesFromDataTable, and passes that list to SetValues; it then
 * announces Values and raises ReportRefreshed. Subclasses supply those three abstract steps.
 * GetReportParameters turns the parameters' text values into typed name and value pairs for
 * printing, and ShowWaitForm and CloseWaitForm share one token source for the wait dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using Newtonsoft.Json;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Utils;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.Utils.Printing;
using Extensions = RalnoRa.Utils.Extensions;

namespace RalnoRa.GC.Reports.Model
{
    public abstract class ReportBase : BindableBase
    {
        #region Declarations

        public event EventHandler<ColumnCaptionRefreshEventArgs> ColumnCaptionRefresh;

        /// <summary>
        /// These are public delegate fields rather than events, so any holder can invoke them
        /// directly or assign them with =, which drops the handlers attached before.
        /// </summary>
        [JsonIgnore]
        public EventHandler VisibleDataRequest;

        [JsonIgnore]
        public EventHandler ReportRefreshed;

        [JsonIgnore]
        [Browsable(false)]
        public EventHandler<PasswordSelectionEventArgs> RequestPasswordSelection;

        [JsonIgnore]
        public EventHandler RefreshDataRequest;

        [JsonIgnore]
        public EventHandler ShowSwiftImportRequest;

        /// <summary>
        /// RaiseViewModelPropertyChanged invokes this with the property name as the sender.
        /// </summary>
        public EventHandler ViewModelPropertyChanged;

        private DataTable _values;

        private List<ReportParameterGroup> _parameterGroups = new List<ReportParameterGroup>();

        /// <summary>
        /// Nothing in this class assigns this field, so the base AllowLayoutListTypeInMailing
        /// always returns false; subclasses override the property instead.
        /// </summary>
        private bool _allowLayoutListTypeInMailing = false;

        private string _title;

        /// <summary>
        /// Only subclasses set this, through the protected setter; Refresh in this class does not
        /// check it.
        /// </summary>
        private bool _lockRefreshing;

        #endregion

        #region Constructors

        public ReportBase()
        {
            this._parameterGroups = new List<ReportParameterGroup>();
        }

        ~ReportBase()
        {
            ReportRefreshed = null;
            RequestPasswordSelection = null;
            RefreshDataRequest = null;
            VisibleDataRequest = null;
        }

        #endregion

        #region Events

        /// <summary>
        /// Lets subclasses raise ColumnCaptionRefresh, since only the declaring class can invoke
        /// the event; when nothing is subscribed, nothing happens.
        /// </summary>
        protected void RefreshColumnCaptions(object sender, ColumnCaptionRefreshEventArgs e)
        {
            if (ColumnCaptionRefresh != null)
            {
                ColumnCaptionRefresh(sender, e);
            }
        }

        /// <summary>
        /// Has the EventHandler shape, so it can be attached to any such event or delegate field to
        /// trigger Refresh; sender and args are ignored.
        /// </summary>
        public void RefreshRequest(object sender, EventArgs e)
        {
            this.Refresh();
        }

        #endregion

        #region Methods

        public abstract string Name { get; }

        /// <summary>
        /// Defaults to the text form of Guid.Empty; reports with a fixed id override it with a
        /// constant string.
        /// </summary>
        public virtual string ReportGuid
        {
            get { return Guid.Empty.ToString(); }
        }

        public virtual string Description
        {
            get { return Name; }
        }

        public bool AutoGenerate { get; protected set; }

        public virtual bool AllowLayoutListTypeInMailing
        {
            get { return this._allowLayoutListTypeInMailing; }
        }

        [JsonIgnore]
        public List<ReportParameterGroup> ParameterGroups
        {
            get { return this._parameterGroups; }
            protected set { this._parameterGroups = value; }
        }

        /// <summary>
        /// Derived from ValuesType through the GetColumns extension each time it is read.
        /// </summary>
        public virtual ObservableCollection<Column> Columns
        {
            get
            {
                return this.ValuesType.GetColumns();
            }
        }

        private System.Threading.CancellationTokenSource _waitForm;

        /// <summary>
        /// Shows the waiting dialog of the message dispatcher with the caption, until
        /// CloseWaitForm. Without a dispatcher nothing is shown.
        /// </summary>
        protected void ShowWaitForm(string caption)
        {
            // Any dialog still open is closed first, so at most one token source is held and an
            // earlier dialog is not left open with no way to cancel it.
            this.CloseWaitForm();
            this._waitForm = MessageDispatcher.ShowWaitingDialog(caption);
        }

        protected void CloseWaitForm()
        {
            if (this._waitForm != null)
            {
                // Cancelling the token source is what ends the dialog, and clearing the field
                // makes a repeated call do nothing.
                this._waitForm.Cancel();
                this._waitForm = null;
            }
        }

        /// <summary>
        /// The columns of a row class, read from its properties' attributes.
        /// </summary>
        protected ObservableCollection<Column> GetColumns(Type rowType)
        {
            return rowType.GetColumns();
        }

        /// <summary>
        /// Counts parameters across all groups; HasVisibleParameters below counts only the visible
        /// ones.
        /// </summary>
        public bool HasParameters()
        {
            return this.ParameterGroups.GetParametersCount() > 0;
        }

        public bool HasVisibleParameters()
        {
            return this.ParameterGroups.GetVisibleParametersCount() > 0;
        }

        public virtual void Refresh()
        {
            DataTable databaseValues = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);

            // A null result leaves the previous values in place, but the Values change notice and
            // ReportRefreshed below are still raised.
            if (databaseValues != null)
            {
                SetValues(GetValuesFromDataTable(databaseValues));
            }

            RaisePropertyChanged("Values");

            if (ReportRefreshed != null)
            {
                ReportRefreshed(this, EventArgs.Empty);
            }
        }

        public virtual ObservableCollection<DetailDescriptor> BindingDetailDescriptor { get; set; }

        /// <summary>
        /// Default hooks: subclasses that offer a generic report, menu options, summary data or a
        /// column generator override these members, and the base answers false or null.
        /// </summary>
        public virtual bool HasGenericReport
        {
            get { return false; }
        }

        public virtual GenericReport GetGenericReport()
        {
            return null;
        }

        [JsonIgnore]
        public virtual string ColumnGenerator
        {
            get { return null; }
        }

        [JsonIgnore]
        public virtual object ReportSummaryData
        {
            get { return null; }
        }

        [JsonIgnore]
        public virtual string ReportSummaryDataURI
        {
            get { return null; }
        }

        [JsonIgnore]
        public virtual string ReportSummaryDataTemplate
        {
            get { return null; }
        }

        [JsonIgnore]
        public virtual object BindingObject { get; set; }

        [JsonIgnore]
        public virtual object SelectedItem { get; set; }

        [JsonIgnore]
        public virtual ObservableCollection<object> SelectedItems { get; set; }

        /// <summary>
        /// This value is only stored here; Refresh in this class does not fill it.
        /// </summary>
        [JsonIgnore]
        public virtual DataTable ValuesTable
        {
            get
            {
                return _values;
            }
            set
            {
                _values = value;
            }
        }

        [JsonIgnore]
        public virtual bool HasMenuOptions
        {
            get { return false; }
        }

        public abstract IList Values { get; }

        public abstract Type ValuesType { get; }

        public virtual MenuGroup GetMenuOptions(string viewId)
        {
            return null;
        }

        public bool AllowMultipleSelection { get; protected set; }

        public virtual string Id
        {
            get { return string.Empty; }
        }

        public void UpdateValuesWithVisibleData()
        {
            // Asks subscribers, with this report as the sender, to update the values from what is
            // visible; without a subscriber nothing happens.
            if (VisibleDataRequest != null)
                VisibleDataRequest(this, new EventArgs());
        }

        /// <summary>
        /// Empty hook that subclasses can override to sort their values.
        /// </summary>
        public virtual void SortValues()
        {

        }

        /// <summary>
        /// Titulo del reporte
        /// </summary>
        public string Title
        {
            get
            {
                // A null or empty title falls back to Name; whitespace is kept, so a title of one
                // space returns that space.
                if (_title == null || _title == string.Empty)
                {
                    return Name;
                }
                else
                {
                    return _title;
                }
            }
            set
            {
                _title = value;
            }
        }

        public bool LockRefreshing
        {
            get { return _lockRefreshing; }
            protected set { _lockRefreshing = value; }
        }

        #endregion

        #region Print

        public abstract ReportQuery GetQuery();

        public abstract IList GetValuesFromDataTable(DataTable data);

        public abstract void SetValues(IList values);

        /// <summary>
        /// Builds caption and typed value pairs for printing. A DynamicReport takes the first
        /// branch, which does not catch conversion errors and also adds lookup entities as object
        /// parameters. Any other report takes the second branch, which treats blank nullable values
        /// as null and falls back to Name when Caption is blank. Spaces and colons are trimmed from
        /// both ends of captions, so a caption of Date: becomes Date.
        /// </summary>
        public List<ReportPrintParameter> GetReportParameters()
        {
            var reportPrintParameters = new List<ReportPrintParameter>();
            var report = this as DynamicReport;

            if (report != null && this.ParameterGroups != null)
            {
                foreach (var parameterGroup in this.ParameterGroups)
                {
                    if (parameterGroup.Parameters != null)
                    {
                        foreach (var reportParameter in parameterGroup.Parameters)
                        {
                            // Date is converted as DateTime, and Nullable is unwrapped because
                            // Convert.ChangeType cannot target Nullable<T>; for example, an int?
                            // parameter with the text 12 yields the int 12.
                            var parameterType = reportParameter.ParameterType == typeof(RalnoRa.Framework.Date) ? typeof(DateTime) : reportParameter.ParameterType;
                            parameterType = Nullable.GetUnderlyingType(parameterType) ?? parameterType;
                            if (reportParameter.ParamValue != null)
                            {
                                reportPrintParameters.Add(new ReportPrintParameter(reportParameter.Caption.Trim(new[] { ' ', ':' }),
                                    parameterType.IsEnum ? Enum.Parse(parameterType, reportParameter.ParamValue) : Convert.ChangeType(reportParameter.ParamValue, parameterType)));
                            }
                            else
                            {
                                reportPrintParameters.Add(new ReportPrintParameter(reportParameter.Caption.Trim(new[] {' ', ':'}), null));
                            }
                            
                            // For lookup parameters, the selected entity is added as a second
                            // entry under the same caption and marked IsObject.
                            if (reportParameter.GetType().GetGenericTypeDefinition() == typeof(ReportParameterLookup<,>))
                            {
                                PropertyInfo propertyInfo = reportParameter.GetType().GetProperty("SelectedEntity");
                                string caption = reportParameter.Caption.Trim(new char[] { ' ', ':' });

                                if (propertyInfo != null)
                                {
                                    object propertyValue = propertyInfo.GetValue(reportParameter, null);
                                    // When nothing is selected, it tries to create a fresh
                                    // instance of the entity type instead; if that throws, no
                                    // object entry is added.
                                    if (propertyValue == null)
                                    {
                                        try
                                        {
                                            propertyValue = DynamicInitializer.NewInstance(propertyInfo.PropertyType, false);
                                        }
                                        catch
                                        {
                                            
                                        }
                                    }

                                    if (propertyValue != null)
                                    {
                                        reportPrintParameters.Add(new ReportPrintParameter(caption, propertyValue) { IsObject = true });
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (this.ParameterGroups != null)
            {
                foreach (var parameterGroup in this.ParameterGroups)
                {
                    if (parameterGroup.Parameters != null)
                    {
                        foreach (var reportParameter in parameterGroup.Parameters)
                        {
                            Type typeOfProperty = reportParameter.ParameterType == typeof(RalnoRa.Framework.Date) ? typeof(DateTime) : reportParameter.ParameterType;

                            var underlyingTypeOfProperty = Nullable.GetUnderlyingType(typeOfProperty);

                            // For a nullable type, blank or whitespace text is written back to the
                            // parameter as null, so it prints as an empty value; otherwise the
                            // underlying type is used for conversion. A non-nullable type is used
                            // as it is.
                            if (underlyingTypeOfProperty != null)
                            {
                                if (string.IsNullOrWhiteSpace(reportParameter.ParamValue))
                                {
                                    reportParameter.ParamValue = null;
                                }
                                else
                                {
                                    typeOfProperty = underlyingTypeOfProperty;
                                }
                            }

                            if (reportParameter.ParamValue != null)
                            {
                                // Caption is preferred as the printed name. In this path a
                                // conversion error gives a null value rather than an exception,
                                // while the Name path below does not catch errors.
                                if (!string.IsNullOrWhiteSpace(reportParameter.Caption))
                                {
                                    try
                                    {
                                        reportPrintParameters.Add(typeOfProperty.IsEnum ?
                                            new ReportPrintParameter(reportParameter.Caption.Trim(new[] { ' ', ':' }),
                                                Enum.Parse(typeOfProperty, reportParameter.ParamValue)) :
                                                new ReportPrintParameter(reportParameter.Caption.Trim(new[] { ' ', ':' }),
                                                Convert.ChangeType(reportParameter.ParamValue, typeOfProperty)));
                                    }
                                    catch
                                    {
                                        reportPrintParameters.Add(new ReportPrintParameter(reportParameter.Caption.Trim(new[] { ' ', ':' }), null));
                                    }
                                }
                                else if (!string.IsNullOrWhiteSpace(reportParameter.Name))
                                {
                                    reportPrintParameters.Add(typeOfProperty.IsEnum ?
                                        new ReportPrintParameter(reportParameter.Name.Trim(new[] { ' ', ':' }),
                                            Enum.Parse(typeOfProperty, reportParameter.ParamValue)) :
                                            new ReportPrintParameter(reportParameter.Name.Trim(new[] { ' ', ':' }),
                                            Convert.ChangeType(reportParameter.ParamValue, typeOfProperty)));
                                }
                            }
                            else if (!string.IsNullOrWhiteSpace(reportParameter.Caption))
                            {
                                reportPrintParameters.Add(new ReportPrintParameter(reportParameter.Caption.Trim(new[] { ' ', ':' }), null));
                            }
                            else if (!string.IsNullOrWhiteSpace(reportParameter.Name))
                            {
                                reportPrintParameters.Add(new ReportPrintParameter(reportParameter.Name.Trim(new[] { ' ', ':' }), null));
                            }
                        }
                    }
                }
            }

            return reportPrintParameters;
        }

        /// <summary>
        /// Print hook; the base returns the values unchanged.
        /// </summary>
        public virtual IList PreProcessPrint(IList values, LayoutTypes layoutType)
        {
            return values;
        }

        public virtual List<Layout> GetLayouts()
        {
            return null;
        }

        /// <summary>
        /// The property name is passed as the sender, with empty args, so handlers must read it
        /// from the sender.
        /// </summary>
        public void RaiseViewModelPropertyChanged(string propertyName)
        {
            if (ViewModelPropertyChanged != null)
            {
                ViewModelPropertyChanged(propertyName, new EventArgs());
            }
        }

        #endregion

        #region UserInterface

        /// <summary>
        /// Builds a list parameter whose items are the given pairs. An allOptionLabel other than -1
        /// inserts an "all" entry at the front of the caller's own list, keyed by defaultValue and
        /// labelled with the translated text; if two items were passed in, the list then holds
        /// three and the "all" entry is selected by default. The parameter is visible only when the
        /// list has items.
        /// </summary>
        protected ReportParameterList<T> CreateListParameter<T>(string name, int captionKey, string paramHolder, List<KeyValuePair<T, string>> data, T defaultValue, int allOptionLabel = -1, bool refreshOnPropertyChange = false)
        {
            if (allOptionLabel != -1)
            {
                data.Insert(0, new KeyValuePair<T, string>(defaultValue, Language.Translate(allOptionLabel)));
            }

            var Parameter = new ReportParameterList<T>
            {
                Name = name,
                Caption = Language.Translate(captionKey),
                ValueList = data,
                ParamHolder = paramHolder,
                Value = defaultValue,
                Dynamic = false,
                IsVisible = data.Count > 0,
            };

            if (refreshOnPropertyChange)
            {
                // Any property change on the parameter, not only a change of value, reruns
                // Refresh; the handler captures this report, so the parameter keeps the report
                // reachable.
                Parameter.PropertyChanged += (a, c) => Refresh();
            }

            return Parameter;
        }
        #endregion
    }
}
