/*
 * Wraps stored dynamic-report data so a report can be shown as a grid and a map. The constructor
 * turns the stored parameter definitions into parameter groups. Refresh copies parameter values,
 * runs the query and keeps the resulting DataTable. Grid columns come from that table, or from the
 * stored fields, and each field's type chooses how its cells are drawn and linked. When a
 * qualifier field is configured, Refresh also collects that field's distinct numeric values and
 * gives each one a random color, and the IMapQualifier members and GetColor read those values
 * back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Drawing;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.MapControl;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// Represents dynamic report
    /// </summary>
    [ClassTranslation(31826)]
    public class DynamicReport : ReportBase, IMapQualifier
    {
        #region variables 
        //report data
        private DynamicReportData _data;
        /// <summary>
        /// Distinct numeric values of the qualifier field found by the last Refresh, kept in step
        /// with _colors so that _ranges[i] is drawn with _colors[i].
        /// </summary>
        private List<double> _ranges;
        /// <summary>
        /// Random colors made in the same Refresh as _ranges, one per range value, so both lists
        /// always have the same count.
        /// </summary>
        private List<Color> _colors;
        #endregion

        #region ctor

        /// <summary>
        /// Creates dynamic report from existing report data
        /// </summary>
        /// <param name="data"></param>
        public DynamicReport(DynamicReportData data)
        {
            _data = data;
            // The parameter groups are built here from the stored definitions, so they exist
            // before anything calls Refresh or GetQuery.
            SetupParams();
            AutoGenerate = true;
        }
        #endregion

        #region properties
        /// <summary>
        /// Report data
        /// </summary>
        public DynamicReportData Data 
        {
            get
            {
                return _data;
            }
        }
        /// <summary>
        /// Returns report name
        /// </summary>
        public override string Name
        {
            get
            {
                return _data.Name;
            }
        }
        /// <summary>
        /// Returns report description
        /// </summary>
        public override string Description
        {
            get
            {
                return _data.Description;
            }
        }
        /// <summary>
        /// Values of the report
        /// </summary>
        public override IList Values
        {
            get
            {
                // For a DataTable this returns its default DataView, so the items are DataRowView
                // objects, which matches ValuesType. It is null until a Refresh has loaded data.
                return GetValuesFromDataTable(_values);
            }
        }

        public override Type ValuesType
        {
            get { return typeof(DataRowView); }
        }

        private DataTable _values;
        public DataTable ValuesTable
        {
            get
            {
                return _values;
            }
        }

        /// <summary>
        /// Gets columns for report
        /// </summary>
        public override ObservableCollection<Framework.Column> Columns
        {
            get
            {
                // Columns follow the columns of the last query result, not the stored field list,
                // so a result column with no matching field still shows with default settings.
                ObservableCollection<Framework.Column> columns = new ObservableCollection<Framework.Column>();
                if (_values == null)
                {
                    return columns;
                }
                for (int i = 0; i < _values.Columns.Count; i++)
                {
                    Column col = new Column();
                    col.FieldName = _values.Columns[i].ColumnName;
                    col.FieldCaption = col.FieldName;
                    col.Width = 100;
                    col.Visible = true;
                    // Result columns are matched to stored fields by name, ignoring case, so a
                    // column "Total" picks up the settings of a field named "total".
                    DynamicReportField @field = _data.Fields.FirstOrDefault(x => x.Name.Equals(col.FieldName, StringComparison.InvariantCultureIgnoreCase));
                    if (@field != null)
                    {
                        MapFieldToColumn(col, @field);
                    }
                    columns.Add(col);
                }
                return columns;
            }
        }

        /// <summary>
        /// Builds one column per stored field, whether or not any data has been loaded, using the
        /// same defaults and mapping as Columns.
        /// </summary>
        public ObservableCollection<Framework.Column> GetFieldsAsColumns()
        {

            ObservableCollection<Framework.Column> columns = new ObservableCollection<RalnoRa.Framework.Column>();
            foreach (var f in _data.Fields)
            {
                Column col = new Column();
                col.FieldName = f.Name;
                col.FieldCaption = f.Name;
                col.Width = 100;
                col.Visible = true;
                MapFieldToColumn(col, f);
                columns.Add(col);
            }
            return columns;

        }

        /// <summary>
        /// Applies visibility and caption, then picks one cell template. A later step can replace
        /// the template chosen from Formatting, and several type branches return early before the
        /// generic entity link at the end.
        /// </summary>
        private static void MapFieldToColumn(Column col, DynamicReportField field)
        {
            col.Visible = field.IsVisible;
            if (!string.IsNullOrEmpty(field.Caption))
            {
                col.FieldCaption = field.Caption;
            }
            // A Formatting of "@cell_money" gives the template key "cell_money", because
            // Substring(1) drops the leading '@'.
            if (!string.IsNullOrEmpty(field.Formatting) && field.Formatting.StartsWith("@cell_"))
            {
                col.CellTemplateAttribute = new CustomCellTemplateAttribute(field.Formatting.Substring(1), false, null);
            }
            // With no entity type, only visibility, caption and formatting apply.
            if (field.EntityType == null)
            {
                return;
            }
            // An explicit EntityLink takes priority over the type-based templates below.
            if (field.EntityLink != null)
            {
                col.CellTemplateAttribute = new EntityLinkCellTemplateAttribute(field.EntityLink);
                Type viewService;
                Framework.Services.ViewFactoryService.GetServiceFromEntity(field.EntityType, out viewService);
                if (viewService != null)
                {

                    // The link stays only if the current user may edit or create through the
                    // entity's view service. Lacking both permissions removes the link. If no view
                    // service is found, the link stays.
                    if (!SystemSettings.CurrentUser.CheckActionPermission(viewService.Name + ".edit") && !
                        SystemSettings.CurrentUser.CheckActionPermission(viewService.Name + ".new"))
                    {
                        col.CellTemplateAttribute = null;
                        return;
                    }
                }
                return;
            }
            else
            {
                // Image, phone, email, latitude and longitude types get their own display and
                // return before any entity link is set.
                if (field.EntityType == typeof(Bitmap))
                {
                    col.CellTemplate = "cell_image";
                    return;

                }
                if (field.EntityType.Equals(typeof(PhoneNumber)))
                {
                    col.IsPhoneNumber = true;
                    return;

                }
                if (field.EntityType.Equals(typeof(EmailAddress)))
                {
                    col.IsEmail = true;
                    col.CellTemplateAttribute = new MailToCellTemplateAttribute();
                    return;
                   
                }
                if (field.EntityType.Equals(typeof(Latitude)))
                {
                    col.IsLatitude = true;
                    return;
                   
                }
                if (field.EntityType.Equals(typeof(Longitude)))
                {
                    col.IsLongitude = true;
                    return;
                    
                }
            }
            // Any other entity type becomes a link to that entity type, with the same permission
            // rule as the EntityLink branch.
            col.CellTemplateAttribute = new EntityLinkCellTemplateAttribute(field.EntityType, null);
            Type viewService2;
            Framework.Services.ViewFactoryService.GetServiceFromEntity(field.EntityType, out viewService2);
            if (viewService2 != null)
            {

                if (!SystemSettings.CurrentUser.CheckActionPermission(viewService2.Name + ".edit") && !
                    SystemSettings.CurrentUser.CheckActionPermission(viewService2.Name + ".new"))
                {
                    col.CellTemplateAttribute = null;
                }
            }
        }

        #endregion

        #region methods

        public override void Refresh()
        {
            try
            {
                DataTable data = null;
                // Each non-dynamic parameter's ParamValue is refreshed from its ToString() before
                // the query runs, so the query sees the values currently shown.
                for (int i = 0; i < this.ParameterGroups.Count; i++)
                { 
                    for (int j = 0; j < this.ParameterGroups[i].Parameters.Count; j++)
                    {
                        if (!this.ParameterGroups[i].Parameters[j].Dynamic)
                        {
                            this.ParameterGroups[i].Parameters[j].ParamValue = this.ParameterGroups[i].Parameters[j].ToString();
                        }
                    }
                }

                // A named external connection is used only when the global dictionary holds it. If
                // the name is missing, no query runs, data stays null and the previous _values are
                // kept.
                if (!string.IsNullOrEmpty(_data.DataAccess))
                {
                    if (GlobalVars.GlobalDictionaryExtConn.ContainsKey(_data.DataAccess))
                    {
                        var externalConfig = GlobalVars.GlobalDictionaryExtConn[_data.DataAccess];
                        data = ReportDataProvider.GetInstance().ExecuteExternalQuery(this.GetQuery(), this.ParameterGroups, externalConfig);
                    }
                }
                else
                {
                    data = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery(), this.ParameterGroups);
                }

                // A null result leaves the earlier table, ranges and colors unchanged.
                if (data != null)
                {
                    _values = data;
                    // Ranges and colors are rebuilt only when a qualifier field is configured.
                    // Cells that do not parse as double are skipped.
                    if (_data != null && _data.MapQualifier != null && !string.IsNullOrEmpty(_data.MapQualifier.QualifierField))
                    {
                        HashSet<double> temp = new HashSet<double>();
                        foreach (DataRow r in _values.Rows)
                        {
                            double val = 0;
                            if (double.TryParse(r[_data.MapQualifier.QualifierField].ToString(), out val))
                            {
                                if (!temp.Contains(val))
                                {
                                    temp.Add(val);
                                }
                            }
                        }
                        // The set has already removed duplicate values, so each range value
                        // appears once. For example, rows with 5, 5 and 9 give two ranges.
                        _ranges = new List<double>(temp);
                        _colors = new List<Color>();
                        var count = _ranges.Count();
                        // A new Random is made on each Refresh, so the same values can get
                        // different colors after every refresh.
                        var random = new System.Random();
                        for (int i = 0; i < count; i++)
                        {
                            _colors.Add(System.Drawing.Color.FromArgb(random.Next(256), random.Next(256), random.Next(256)));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is shown to the user as an error message and is not rethrown, so the
                // refreshed event below is still raised.
                MessageDispatcher.ViewMessage(ViewMessageImage.Error, Language.Translate(34680), Language.Translate(34681) + ex.Message);
            }
            if (ReportRefreshed != null)
            {
                ReportRefreshed(this, EventArgs.Empty);
            }
        }
        public override ReportQuery GetQuery()
        {
            // Fills in a default table name on the stored query object itself, so the change stays
            // for later calls.
            if (string.IsNullOrEmpty(_data.Query.DataTableName))
            {
                _data.Query.DataTableName = "Table1";
            }
            return _data.Query;
        }

        public override IList GetValuesFromDataTable(DataTable data)
        {
            return data == null ? null : ((IListSource)data).GetList();
        }

        /// <summary>
        /// Puts each stored parameter into a group whose caption is the display name of its
        /// EntityType or, if that is null, its ParameterType. A group is created the first time a
        /// caption is seen. Each call appends parameters without checking for ones already added.
        /// </summary>
        public void SetupParams()
        {
            if (this._data == null || this._data.Parameters == null)
            {
                return;
            }
            for (int i = 0; i < this._data.Parameters.Count; i++)
            {
                DynamicReportParameter currentParam = _data.Parameters[i];
                if (currentParam.EntityType != null)
                {
                    // Groups are looked up by caption text, so two types with the same display
                    // name share one group.
                    if (this.ParameterGroups.Any(x => x.Caption == currentParam.EntityType.GetClassDisplayName()))
                    {
                        ReportParameter par = this.GetReportParameter(currentParam);
                        if (par != null)
                        {
                            this.ParameterGroups.FirstOrDefault(x => x.Caption == currentParam.EntityType.GetClassDisplayName()).Parameters.Add(par);
                        }
                    }
                    else
                    {
                        ReportParameterGroup parGroup = new ReportParameterGroup(currentParam.EntityType.GetClassDisplayName());
                        parGroup.Parameters = new List<ReportParameter>();
                        ReportParameter par1 = this.GetReportParameter(currentParam);
                        if (par1 != null)
                        {
                            parGroup.Parameters.Add(par1);
                        }
                        this.ParameterGroups.Add(parGroup);
                    }
                }
                else if (this.ParameterGroups.Any(x => x.Caption == currentParam.ParameterType.GetClassDisplayName()))
                {
                    ReportParameter par = this.GetReportParameter(currentParam);
                    if (par != null)
                    {
                        this.ParameterGroups.FirstOrDefault(x => x.Caption == currentParam.ParameterType.GetClassDisplayName()).Parameters.Add(par);
                    }
                }
                else
                {
                    ReportParameterGroup parGroup = new ReportParameterGroup(currentParam.ParameterType.GetClassDisplayName());
                    parGroup.Parameters = new List<ReportParameter>();
                    ReportParameter par1 = this.GetReportParameter(currentParam);
                    if (par1 != null)
                    {
                        parGroup.Parameters.Add(par1);
                    }
                    this.ParameterGroups.Add(parGroup);
                }
            }
        }

        /// <summary>
        /// Passes the number of groups that already carry this parameter's caption. While
        /// SetupParams creates a new group the count is 0, because the group is added afterwards.
        /// If the group already exists the count is 1.
        /// </summary>
        private ReportParameter GetReportParameter(DynamicReportParameter param)
        {
            int count = 0;
            if (param.EntityType != null)
            {
                count = this.ParameterGroups.Count(x => x.Caption == param.EntityType.GetClassDisplayName());
            }
            else if (param.ParameterType != null)
            {
                count = this.ParameterGroups.Count(x => x.Caption == param.ParameterType.GetClassDisplayName());
            }
            return param.GetReportParameter(count, false);
        }

        public override void SetValues(IList values)
        {
            
        }

        public override string ReportGuid
        {
            get 
            {
                // Without data the empty GUID is returned as a string.
                if (_data != null)
                {
                    return _data.Guid;
                }
                return Guid.Empty.ToString();
            }
        }

        /// <summary>
        /// Each qualifier member reads the stored map qualifier and falls back to an empty or
        /// default value when there is no data or no qualifier.
        /// </summary>
        string IMapQualifier.Header
        {
            get
            {
                if (_data != null && _data.MapQualifier != null)
                {
                    return _data.MapQualifier.Header;
                }
                return string.Empty;
            }
        }

        string IMapQualifier.Description
        {
            get
            {
                if (_data != null && _data.MapQualifier != null)
                {
                    return _data.MapQualifier.Description;
                }
                return string.Empty;
            }
        }
        string IMapQualifier.Format
        {
            get
            {
                if (_data != null && _data.MapQualifier != null)
                {
                    return _data.MapQualifier.Format;
                }
                return string.Empty;
            }
        }

        string IMapQualifier.QualifierField
        {
            get
            {
                if (_data != null && _data.MapQualifier != null)
                {
                    return _data.MapQualifier.QualifierField;
                }
                return string.Empty;
            }
        }

        string IMapQualifier.ToolTipDataField
        {
            get
            {
                if (_data != null && _data.MapQualifier != null)
                {
                    return _data.MapQualifier.ToolTipDataField;
                }
                return string.Empty;
            }
        }

        bool IMapQualifier.UseLegendCaption
        {
            get
            {
                return (_data != null && _data.MapQualifier != null && _data.MapQualifier.UseLegendCaption);
            }
        }

        string IMapQualifier.ToolTipContentTemplateKey
        {
            get
            {
                return "DynamicReport_ToolTipTemplate";
            }
        }

        /// <summary>
        /// A width of 200 is used when no qualifier is configured.
        /// </summary>
        double IMapQualifier.Width
        {
            get
            {
                if (_data != null && _data.MapQualifier != null)
                {
                    return _data.MapQualifier.Width;
                }
                return 200;
            }
        }

        IEnumerable<double> IMapQualifier.Ranges
        {
            get
            {
                // Configured ranges take priority. The computed _ranges are used only when none
                // are configured and a qualifier field is set. They are null until a Refresh has
                // computed them.
                if (_data != null && _data.MapQualifier != null)
                {
                    if(_data.MapQualifier.Ranges==null || _data.MapQualifier.Ranges.Count()==0)
                    {
                        if(!string.IsNullOrEmpty(_data.MapQualifier.QualifierField))
                        {
                            return this._ranges;
                            
                        }
                    }
                    return _data.MapQualifier.Ranges;
                }
                return new List<double>();
            }
        }
        IEnumerable<Color> IMapQualifier.Colors
        {
            get
            {
                if (_data != null && _data.MapQualifier != null)
                {
                    // Computed colors are used whenever no colors are configured, even without a
                    // qualifier field. In that case _colors can be null.
                    if(_data.MapQualifier.Colors == null || _data.MapQualifier.Colors.Count() == 0)
                    {
                        return this._colors;
                    }
                    return _data.MapQualifier.Colors;
                }
                return new List<Color>();
            }
        }

        RalnoRa.GC.Reports.MapControl.MapQualifierType IMapQualifier.Type
        {
            get
            {
                if (_data != null && _data.MapQualifier != null)
                {
                    return _data.MapQualifier.Type;
                }
                return MapQualifierType.None;
            }
        }

        /// <summary>
        /// Uses only the computed lists. With _ranges [3, 7] and qualifier "7", the index is 1, so
        /// _colors[1] is returned. A value that does not parse, a value not in the list, or a
        /// report never refreshed gives Blue.
        /// </summary>
        Color IMapQualifier.GetColor(object qualifier)
        {
            double val = 0;
            if (_colors != null && double.TryParse(qualifier.ToString(),out val))
            {
                int index = _ranges.IndexOf(val);

                if (index >= 0)
                {
                    return _colors[index];
                }
                return Color.Blue;
            }
            return Color.Blue;
        }

        string IMapQualifier.GetLegendCaption(double legendValue)
        {
            // The caption is the plain number text in the current culture, with no formatting
            // applied.
            return legendValue.ToString();
        }

        #endregion
    }
}
