/*
 * Holds a user-defined report: its query, parameters, fields, permissions and display flags,
 * stored as JSON through ReportData. Reading ReportData serializes the whole object. Assigning it
 * deserializes a temporary copy and copies back only the query, fields, parameters and flags, then
 * repairs Date default values that arrive as JSON objects. Clone copies the object with new
 * parameter and field lists and a cloned query. GetSampleData builds a three-row preview table
 * from the field list, and GetPrintParameters turns the parameter groups of a DynamicReport made
 * from this data into print parameters.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;

using RalnoRa.Utils;
using System.Linq;
using RalnoRa.Utils.Printing;
using Newtonsoft.Json.Linq;
using RalnoRa.Utils.Localization;
using System.Data;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(31826)]
    public class DynamicReportData : DynamicReportBase, ICloneable
    {
        private int _userId;
        private string _guid;
        private string _name, _description;
        private int _permissionType;

        private bool _isPivotReport;

        private string _dataAccess;

        private bool _addToRibbon;

        private List<DynamicReportParameter> _parameters;

        private List<DynamicReportField> _fields;

        private List<UserGroupBE> _permissionGroups = new List<UserGroupBE>();

        private DynamicReportMapQualifier _qualifier;

        private bool _showInPos = true;

        /// <summary>
        /// Starts with an empty query, AddToRibbon true and a new map qualifier. ShowInPos is
        /// already true from its initializer, and Parameters and Fields stay null until assigned.
        /// </summary>
        public DynamicReportData() : base()
        {
            Query = new ReportQuery();
            _addToRibbon = true;
            _qualifier = new DynamicReportMapQualifier();
        }
        [Browsable(false)]
        public override string Guid { get { return _guid; } set { _guid = value; } }

        [BrowsableFlags(BrowsableFlagTypes.All)]
        [ColumnWidth(200)]
        [DisplayNameLocalized(31677, null)]
        public override string Name { get { return _name; } set { _name = value; } }

        [BrowsableFlags(BrowsableFlagTypes.All)]
        [ColumnWidth(400)]
        [DisplayNameLocalized(31678, null)]
        public override string Description { get { return _description; } set { _description = value; } }

        [DisplayNameLocalized(31781, null)]
        public ReportQuery Query { get; set; }

        [Browsable(false)]
        public List<DynamicReportParameter> Parameters
        {
            get
            {
                return _parameters;
            }
            set
            {
                _parameters = value;
            }
        }

        [Browsable(false)]
        public List<DynamicReportField> Fields
        {
            get
            {
                return _fields;
            }
            set
            {
                _fields = value;
            }
        }

        [DisplayNameLocalized(31782, null)]
        public override int PermissionType
        {
            get { return _permissionType; }
            set { _permissionType = value; }
        }

        [Browsable(false)]
        public override int UserId { get { return _userId; } set { _userId = value; } }

        [Browsable(false)]
        public override List<UserGroupBE> PermissionGroups
        {
            get
            {
                return _permissionGroups;
            }
            set
            {
                _permissionGroups = value;
            }
        }

        public override int ReportType
        {
            get
            {
                if (IsPivotReport)
                    return 5;
                else
                    return 2;
            }
        }

        /// <summary>
        /// MemberwiseClone copies scalars and references. Parameters and Fields then get new lists
        /// of cloned elements, so a source with null lists yields empty lists. PermissionGroups
        /// gets a new list holding the same UserGroupBE objects, and MapQualifier stays a shared
        /// reference.
        /// </summary>
        public object Clone()
        {
            DynamicReportData clone = (DynamicReportData)MemberwiseClone();
            clone.Parameters = new List<DynamicReportParameter>();
            clone.Fields = new List<DynamicReportField>();
            clone.MapQualifier = MapQualifier;
            
            if (_permissionGroups != null)
            {

                clone.PermissionGroups = new List<UserGroupBE>(_permissionGroups);
            }
            
            if (_parameters != null)
            {
                foreach (var param in Parameters)
                {
                    clone.Parameters.Add(param.Clone());
                }
            }

            if (_fields != null)
            {
                foreach (var field in Fields)
                {
                    clone.Fields.Add(field.Clone());
                }
            }

            if (Query != null)
            {
                // Without this, the clone would share the same ReportQuery instance as the source.
                clone.Query = (ReportQuery)Query.Clone();
            }

            return clone;
        }

        [JsonIgnore]
        public override string ReportData
        {
            get
            {
                return JsonConvert.SerializeObject(this);
            }
            // Copies only Query, Fields, Parameters, IsPivotReport, DataAccess, AddToRibbon,
            // ShowInPos and MapQualifier. Guid, Name, Description, PermissionType, UserId and
            // PermissionGroups keep their current values. If deserialization throws, nothing
            // changes and no error is reported.
            set
            {
                try
                {
                    JsonSerializerSettings settings = new JsonSerializerSettings
                    {
                        Converters = new List<JsonConverter>
                    {
                        new StandardTypeConverter()
                    }
                    };
                    DynamicReportData jsonFields = Newtonsoft.Json.JsonConvert.DeserializeObject<DynamicReportData>(value, settings);
                    Query = jsonFields.Query;
                    Fields = jsonFields.Fields;
                    Parameters = jsonFields.Parameters;
                    IsPivotReport = jsonFields.IsPivotReport;
                    DataAccess = jsonFields.DataAccess;
                    AddToRibbon = jsonFields.AddToRibbon;
                    ShowInPos = jsonFields.ShowInPos;
                    MapQualifier = jsonFields.MapQualifier;
                    try
                    {
                        // Date defaults come back from JSON as a JObject holding a "ticks" token
                        // and are rebuilt into a Date. The first failure, including null
                        // Parameters, stops the loop silently, so later parameters keep their raw
                        // value.
                        foreach (DynamicReportParameter param in Parameters)
                        {
                            if (param.ParameterType == typeof(Date) && param.DefaultValue != null)
                            {
                                long ticks = (long)((JObject)param.DefaultValue).SelectToken("ticks");
                                param.DefaultValue = (Date)new DateTime(ticks);
                            }
                        }
                    }
                    catch { }
                }
                catch
                {
                    //Do nothing
                }
            }
        }

        public bool IsPivotReport
        {
            get
            {
                return _isPivotReport;
            }
            set
            {
                _isPivotReport = value;
            }
        }

        public string DataAccess
        {
            get
            {
                return _dataAccess;
            }
            set
            {
                _dataAccess = value;
            }
        }

        public bool AddToRibbon
        {
            get => _addToRibbon;
            set => _addToRibbon = value;
        }

        public bool ShowInPos
        {
            get => _showInPos;
            set => _showInPos = value;
        }


        /// <summary>
        /// Parses _guid, Base64-encodes its 16 bytes, trims the trailing "==" to leave 22
        /// characters, and spells out "/" and "+" so neither character appears in the result. An
        /// unparseable _guid gives the same result as an empty GUID.
        /// </summary>
        [JsonIgnore]
        [Browsable(false)]
        public string MenuGuid
        {
            get
            {
                Guid value = System.Guid.Empty;
                System.Guid.TryParse(_guid, out value);
                return Convert.ToBase64String((value).ToByteArray()).Trim('=').Replace("/", "separator").Replace("+", "plus");
            }
        }

        /// <summary>
        /// Requires Fields to be non-null. Each field becomes a column of its FieldType. Columns
        /// whose type has no randomizer are left null in all three rows.
        /// </summary>
        public DataView GetSampleData()
        {
            //fill data table with sample data so user can test his query results
            DataTable data = new DataTable();
            data.TableName = "ReportData";
            string[] NAMES = { "FRANK", "KARL", "TODD", "HAROLD", "RALPH", "HENRY", "RAYMOND", "VERNON", "RAFAEL", "TED", "ERNEST", "HARRY", "JAME", "ALEXANDER", "ALFRED", "JEREMY", "ANGEL", "LONNIE", "LOIS", "GORDON", "KEN", "MORRIS", "HECTOR", "ALFREDO", "JEROME", "ANDREW" };
            object[] row1 = new object[_fields.Count];
            object[] row2 = new object[_fields.Count];
            object[] row3 = new object[_fields.Count];
            Random rnd = new Random();
            // Next's upper bounds are exclusive, so ints fall in 1–9998 and dates lie 1–30 days
            // ahead. A decimal joins two random parts, such as 123 and 45, into "123.45" before
            // parsing, and bool is always true.
            Dictionary<Type, Func<object>> randomizerFactory = new Dictionary<Type, Func<object>>()
            {
                { typeof(string), () => NAMES[rnd.Next(0,NAMES.Length)] },
                { typeof(int), ()=> rnd.Next(1,9999) },
                { typeof(decimal), ()=> StringUtils.StringToDecimal(rnd.Next(1,500).ToString()+"."+rnd.Next(10,99).ToString())},
                { typeof(bool), ()=> true },
                { typeof(DateTime), ()=> DateTime.Today.AddDays(rnd.Next(1,31)) },
                { typeof(Date), ()=> Date.Today.AddDays(rnd.Next(1,31)) },
                { typeof(Guid), ()=> System.Guid.NewGuid() }
            };
            for (int i = 0; i < _fields.Count; i++)
            {
                DynamicReportField field = _fields[i];
                DataColumn added = new DataColumn(field.Name, field.FieldType);
                data.Columns.Add(added);
                //Generates sample rows
                if (randomizerFactory.ContainsKey(field.FieldType))
                {
                    row1[i] = randomizerFactory[field.FieldType]();
                    row2[i] = randomizerFactory[field.FieldType]();
                    row3[i] = randomizerFactory[field.FieldType]();
                }
            }
            // Passing false leaves the rows un-accepted, so their RowState stays Added.
            data.LoadDataRow(row1, false);
            data.LoadDataRow(row2, false);
            data.LoadDataRow(row3, false);
            return new DataView(data);
        }

        /// <summary>
        /// The list always starts with the two fixed Report.Filter and Report.ViewDescription
        /// entries. After them comes one entry per parameter in the groups of a new DynamicReport
        /// built from this data. Each is keyed by its caption with spaces and colons trimmed, and
        /// Date values are converted to DateTime.
        /// </summary>
        public List<ReportPrintParameter> GetPrintParameters()
        {
            List<ReportPrintParameter> list = new List<ReportPrintParameter>();
            list.Add(new ReportPrintParameter("Report.Filter", Language.Translate(43418)));
            list.Add(new ReportPrintParameter("Report.ViewDescription", Language.Translate(43419)));
            DynamicReport report = new DynamicReport(this);
            if (report.ParameterGroups != null)
            {
                foreach (ReportParameterGroup group in report.ParameterGroups)
                {
                    if (group.Parameters != null)
                    {
                        foreach (ReportParameter param in group.Parameters)
                        {
                            Type type = param.ParameterType == typeof(Date) ? typeof(System.DateTime) : param.ParameterType;
                            list.Add(new ReportPrintParameter(param.Caption.Trim(' ', ':'), Convert.ChangeType(param.ParamValue, type)));
                        }
                    }
                }
            }
            return list;
        }

        public DynamicReportMapQualifier MapQualifier
        {
            get { return _qualifier; }
            set { _qualifier = value; }
        }
    }
}
