/*
 * Holds the settings of one report input parameter and, on request, turns them into a newly built,
 * typed parameter object. GetReportParameter makes its choices in a fixed order: the entity lookup
 * first, unless the values come from a fixed list or a query, then the short name of
 * ParameterType, then the value source, and for dates also the default mode and the configuration
 * flag. Each branch creates its parameter with a start value, may overwrite that value from
 * DefaultValue, and hands the parameter to a shared final step that sets the caption. The
 * date-function paths write a converted int back into DefaultValue, so building can change the
 * model it reads. ParamListValue holds the entries of a fixed list, and Clone gives each copy its
 * own list of those entries.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;
using static RalnoRa.Utils.ReportUtils;
using DisplayNameAttribute = RalnoRa.Utils.DisplayNameLocalizedAttribute;
using Language = RalnoRa.Utils.Localization.Language;

namespace RalnoRa.GC.Reports.Model
{
	/// <summary>
	/// Settings of one input parameter of a user-built report. GetReportParameter turns these
	/// settings into a ReportParameter. Its concrete type follows EntityType, ParameterType and
	/// AvailableValueType. The setters raise no change events; RaiseProperties raises them for four
	/// of the properties.
	/// </summary>
	public class DynamicReportParameter : INotifyPropertyChanged
    {
        #region Field

        /// <summary>
        /// Backing field of Name. Every built parameter copies it into ParamHolder, and the date
        /// branches also derive the built name from it.
        /// </summary>
        private string _name;
        /// <summary>
        /// Copied unchanged into Query of each query-based parameter. No other branch reads it, and
        /// its text is not checked here.
        /// </summary>
        private string _query;
        /// <summary>
        /// When null or empty, the final caption is derived from Name instead of from this text.
        /// </summary>
        private string _caption;
        /// <summary>
        /// When set, and the values come from neither a fixed list nor a query, this selects an
        /// entity lookup, and ParameterType is then not read at all.
        /// </summary>
        private Type _entityType;
        /// <summary>
        /// Compared by Type.Name, not by the Type object. Two types that share a short name
        /// therefore pick the same case.
        /// </summary>
        private Type _parameterType;
        /// <summary>
        /// Untyped. Each branch converts it to its own value type, and the date-function paths may
        /// replace it with a boxed int.
        /// </summary>
        private object _defaultValue;
        /// <summary>
        /// Most branches read DefaultValue only in SpecifyValue mode. The plain Date branch instead
        /// compares this against default(ParamDefaultValue), and the date-function mode has its own
        /// paths.
        /// </summary>
        private ParamDefaultValue _defaultValueType;
        /// <summary>
        /// Backing field of AvailableValueType. Both ValuesList and QueryResult take precedence
        /// over EntityType.
        /// </summary>
        private ParamAvailableValue _availableValues;
        /// <summary>
        /// Read only by the ValuesList branches. Clone replaces it with a new collection so that
        /// copies do not share it.
        /// </summary>
        private ObservableCollection<ParamListValue> _availableValuesList;

        #endregion Field

        #region Constructor

        /// <summary>
        /// ParameterType starts as string, so a fresh instance builds a plain text parameter. The
        /// list starts empty, not null.
        /// </summary>
        public DynamicReportParameter()
        {
            // Without a start type, ParameterType.Name would throw on a fresh instance with no
            // EntityType, and the builder would log the error and return null.
            _parameterType = typeof(string);
            // With an empty list, a ValuesList branch builds an empty ValueList. A null list would
            // throw in the foreach instead.
            _availableValuesList = new ObservableCollection<ParamListValue>();
        }

        #endregion Constructor

        #region Property

        [DisplayName(31236 /*"Nome"*/)]
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// Store this without a trailing colon, because the builder appends one. A stored
        /// "Cliente:" comes out as "Cliente::".
        /// </summary>
        public string Caption
        {
            get { return _caption; }
            set
            {
                _caption = value;
            }
        }

        /// <summary>
        /// Among the usual .NET types, only String, Int32, Int64, DateTime, Decimal and Boolean,
        /// plus the framework Date type, match a case. Double, Int16 or int? (whose Type.Name is
        /// "Nullable`1") leave the parameter null.
        /// </summary>
        [DisplayName(322 /*"Tipo"*/)]
        public Type ParameterType
        {
            // Null is accepted. GetReportParameter then returns null, unless an entity lookup is
            // built first and this property is never read.
            get { return _parameterType; }
            set
            {
                _parameterType = value;
            }
        }

        /// <summary>
        /// Matched by short name only, so an entity class from another namespace that has one of
        /// the listed names still selects that lookup branch.
        /// </summary>
        [DisplayName(30017 /*"Tipo Relacionamento"*/)]
        [Browsable(false)]
        public Type EntityType
        {
            get { return _entityType; }
            set
            {
                _entityType = value;
            }
        }

        /// <summary>
        /// Not only an input. After a date-function build, this may hold an int instead of the long
        /// or string that was stored.
        /// </summary>
        public object DefaultValue
        {
            get { return _defaultValue; }
            set
            {
                _defaultValue = value;
            }
        }

        /// <summary>
        /// No branch validates this text. An empty or null query is copied into the query parameter
        /// as it stands.
        /// </summary>
        public string Query
        {
            get { return _query; }
            set
            {
                _query = value;
            }
        }

        /// <summary>
        /// Only DateTime and Date read the DateTimeFunction mode. Every other type ignores that
        /// mode and keeps its start value.
        /// </summary>
        public ParamDefaultValue DefaultValueType
        {
            get { return _defaultValueType; }
            set { _defaultValueType = value; }
        }

        /// <summary>
        /// ValuesList and QueryResult choose the list and query kinds of parameter. Any other value
        /// gives a plain parameter, or an entity lookup when EntityType is set.
        /// </summary>
        public ParamAvailableValue AvailableValueType
        {
            get { return _availableValues; }
            set { _availableValues = value; }
        }

        /// <summary>
        /// The setter accepts null. With ValuesList selected, a null list throws inside
        /// GetReportParameter, and that call returns null.
        /// </summary>
        public ObservableCollection<ParamListValue> AvailableValuesList
        {
            get { return _availableValuesList; }
            set { _availableValuesList = value; }
        }

        /// <summary>
        /// Not serialized. Each read builds a new parameter with counter 0 and isConfig false, and
        /// the result can be null.
        /// </summary>
        [JsonIgnore]
        public ReportParameter ReportParameter
        {
            // Each read runs the whole builder. A binding or a debugger that evaluates this
            // property can therefore log errors and rewrite DefaultValue.
            get
            {
                return GetReportParameter();
            }
        }

        #endregion Property

        #region Method

        /// <summary>
        /// Builds a new parameter on every call. paramCounter only feeds the generated names and
        /// captions: 3 gives "Item3" or "Decimal3". isConfig only enables the date-function picker.
        /// Returns null when no branch matches the entity or type name. Also returns null when
        /// anything throws, because the outer catch logs the exception and swallows it.
        /// </summary>
        public ReportParameter GetReportParameter(int paramCounter = 0, bool isConfig = false)
        {
            try
            {
                // Stays null when neither switch matches. The caption step is then skipped, and
                // null is what the method returns.
                ReportParameter param = null;
                // The entity lookup is used only when the values are neither a fixed list nor a
                // query result. With either of those, the parameter is built from ParameterType
                // even if EntityType is set.
                if ((EntityType != null) && (AvailableValueType != ParamAvailableValue.ValuesList) && (AvailableValueType != ParamAvailableValue.QueryResult))
                {
                    // Matches on the short type name. Any other entity type leaves param null, and
                    // the method returns null.
                    switch (EntityType.Name)
                    {
                        // Unlike the other lookup branches, this one sets no initial Value.
                        // Without a usable default, Value keeps whatever the lookup type gives it.
                        case "Entity":
                            // ParamHolder keeps the configured Name unchanged. Name on the built
                            // parameter is generated from the counter, so a counter of 2 gives
                            // "Customer2". Entity and ItemBE lookups are keyed by string, the
                            // others by int.
                            param = new ReportParameterLookup<string, Entity>()
                            {
                                Name = "Customer" + paramCounter.ToString(),
                                Caption = Language.Translate(34682 /*"Cliente "*/) + paramCounter.ToString(),
                                ParamHolder = Name,
                                Dynamic = false
                            };
                            // The default applies only in SpecifyValue mode. A value that fails to
                            // convert is swallowed, and the initial value stays.
                            if ((DefaultValueType == ParamDefaultValue.SpecifyValue) && (DefaultValue != null))
                            {
                                try
                                {
                                    // Any default is turned into its text. An int 15 becomes "15",
                                    // and nothing here checks that such a customer key exists.
                                    param.Value = DefaultValue.ToString();
                                }
                                catch { }
                            }
                            break;

                        // String-keyed like Entity, but it starts at "0", so the lookup has a
                        // value even when no default applies.
                        case "ItemBE":
                            param = new ReportParameterLookup<string, ItemBE>()
                            {
                                Name = "Item" + paramCounter.ToString(),
                                Caption = Language.Translate(34683 /*"Item "*/) + paramCounter.ToString(),
                                Value = "0",
                                ParamHolder = Name,
                                Dynamic = false
                            };
                            // A default is read only in SpecifyValue mode. A numeric default of 42
                            // reaches the lookup as "42".
                            if ((DefaultValueType == ParamDefaultValue.SpecifyValue) && (DefaultValue != null))
                            {
                                try
                                {
                                    param.Value = DefaultValue.ToString();
                                }
                                catch { }
                            }
                            break;

                        // Int-keyed lookup. The generated name is "Family" plus the counter, so a
                        // counter of 1 gives "Family1".
                        case "ItemGroupBE":
                            param = new ReportParameterLookup<int, ItemGroupBE>()
                            {
                                Name = "Family" + paramCounter.ToString(),
                                Caption = Language.Translate(35113 /*"Família "*/) + paramCounter.ToString(),
                                Value = 0,
                                ParamHolder = Name,
                                Dynamic = false
                            };
                            if ((DefaultValueType == ParamDefaultValue.SpecifyValue) && (DefaultValue != null))
                            {
                                try
                                {
                                    // A value that cannot convert to int, or lies outside the int
                                    // range, leaves 0.
                                    param.Value = Convert.ToInt32(DefaultValue);
                                }
                                catch { }
                            }
                            break;

                        // Same pattern as the ItemGroupBE branch, with the "User" prefix, so a
                        // counter of 4 gives "User4".
                        case "UserBE":
                            param = new ReportParameterLookup<int, UserBE>()
                            {
                                Name = "User" + paramCounter.ToString(),
                                Caption = Language.Translate(34684 /*"Usuario "*/) + paramCounter.ToString(),
                                Value = 0,
                                ParamHolder = Name,
                                Dynamic = false
                            };
                            if ((DefaultValueType == ParamDefaultValue.SpecifyValue) && (DefaultValue != null))
                            {
                                try
                                {
                                    // Convert.ToInt32 rounds a fractional default half to even, so
                                    // 2.5 gives 2 and 3.5 gives 4. A numeric string such as "7"
                                    // gives 7, and "abc" leaves 0.
                                    param.Value = Convert.ToInt32(DefaultValue);
                                }
                                catch { }
                            }
                            break;

                        // The caption text comes from the NameTable1 setting in GlobalVars, not
                        // from a translation. If any object on that chain is null, the access
                        // throws and the whole call returns null.
                        case "XDfree01":
                            param = new ReportParameterLookup<int, XDfree01>()
                            {
                                Name = "XDfree01" + paramCounter.ToString(),
                                Caption = GlobalVars.GlobalXConfigBE.OtherConfigurations.NameTable1 + " " + paramCounter.ToString(),
                                Value = 0,
                                ParamHolder = Name,
                                Dynamic = false
                            };
                            if ((DefaultValueType == ParamDefaultValue.SpecifyValue) && (DefaultValue != null))
                            {
                                try
                                {
                                    // Same conversion as in the user branch. The default must
                                    // convert to int, or 0 stays.
                                    param.Value = Convert.ToInt32(DefaultValue);
                                }
                                catch { }
                            }
                            break;

                        case "XDfree02":
                            param = new ReportParameterLookup<int, XDfree02>()
                            {
                                Name = "XDfree02" + paramCounter.ToString(),
                                Caption = GlobalVars.GlobalXConfigBE.OtherConfigurations.NameTable1 + " " + paramCounter.ToString(),
                                Value = 0,
                                ParamHolder = Name,
                                Dynamic = false
                            };
                            if ((DefaultValueType == ParamDefaultValue.SpecifyValue) && (DefaultValue != null))
                            {
                                try
                                {
                                    param.Value = Convert.ToInt32(DefaultValue);
                                }
                                catch { }
                            }
                            break;

                        case "XDfree03":
                            param = new ReportParameterLookup<int, XDfree03>()
                            {
                                Name = "XDfree03" + paramCounter.ToString(),
                                Caption = GlobalVars.GlobalXConfigBE.OtherConfigurations.NameTable1 + " " + paramCounter.ToString(),
                                Value = 0,
                                ParamHolder = Name,
                                Dynamic = false
                            };
                            if ((DefaultValueType == ParamDefaultValue.SpecifyValue) && (DefaultValue != null))
                            {
                                try
                                {
                                    param.Value = Convert.ToInt32(DefaultValue);
                                }
                                catch { }
                            }
                            break;
                    }
                }
                else
                {
                    // Matches Type.Name, so typeof(int) arrives as "Int32", typeof(long) as
                    // "Int64", typeof(decimal) as "Decimal" and typeof(bool) as "Boolean". A null
                    // ParameterType throws here, ends in the outer catch, and the result is null.
                    switch (ParameterType.Name)
                    {
                        // Text has three shapes: a fixed list, a query-driven list, or a free
                        // value. The Int, Decimal and Bool cases follow the same three-way split.
                        case "String":
                            if (AvailableValueType == ParamAvailableValue.ValuesList)
                            {
                                var reportParameterListItem = new ReportParameterList<string>()
                                {
                                    Name = "String" + paramCounter.ToString(),
                                    Caption = Language.Translate(34685 /*"Texto "*/) + paramCounter.ToString(),
                                    Value = "",
                                    ParamHolder = Name,
                                    Dynamic = false,
                                    ShowOnWidget = true
                                };
                                if ((DefaultValueType == ParamDefaultValue.SpecifyValue) && (DefaultValue != null))
                                {
                                    try
                                    {
                                        // A free default is accepted through ToString, so an int 5
                                        // becomes "5". List entries below get a cast, not this
                                        // conversion.
                                        reportParameterListItem.Value = DefaultValue.ToString();
                                    }
                                    catch { }
                                }
                                // A new list is made on each call, so repeated builds never share
                                // entries or add to an earlier list.
                                reportParameterListItem.ValueList = new List<KeyValuePair<string, string>>();
                                // Entries keep their order and any duplicates. Nothing checks that
                                // the default is one of the listed values.
                                foreach (ParamListValue pvi in AvailableValuesList)
                                {
                                    // Entries are cast, not converted, so each Value must already
                                    // be a string or null. Any other object throws, and the whole
                                    // call returns null.
                                    reportParameterListItem.ValueList.Add(new KeyValuePair<string, string>((string)pvi.Value, pvi.Description));
                                }

                                param = reportParameterListItem;
                            }
                            else if (AvailableValueType == ParamAvailableValue.QueryResult)
                            {
                                // The query text is copied in, and no ValueList is built in this
                                // branch.
                                var reportParameterQueryItem = new ReportParameterQuery<string>()
                                {
                                    Name = "String" + paramCounter.ToString(),
                                    Caption = Language.Translate(34685 /*"Texto "*/) + paramCounter.ToString(),
                                    Value = "",
                                    ParamHolder = Name,
                                    Dynamic = false,
                                    Query = Query,
                                    ShowOnWidget = true
                                };
                                if ((DefaultValueType == ParamDefaultValue.SpecifyValue) && (DefaultValue != null))
                                {
                                    try
                                    {
                                        reportParameterQueryItem.Value = DefaultValue.ToString();
                                    }
                                    catch { }
                                }

                                param = reportParameterQueryItem;
                            }
                            else
                            {
                                // Free text parameter. Value starts as the empty string when there
                                // is no usable default.
                                var reportParameterItem = new ReportParameter<string>()
                                {
                                    Name = "String" + paramCounter.ToString(),
                                    Caption = Language.Translate(34685 /*"Texto "*/) + paramCounter.ToString(),
                                    Value = "",
                                    ParamHolder = Name,
                                    Dynamic = false,
                                    ShowOnWidget = true
                                };
                                if ((DefaultValueType == ParamDefaultValue.SpecifyValue) && (DefaultValue != null))
                                {
                                    try
                                    {
                                        reportParameterItem.Value = DefaultValue.ToString();
                                    }
                                    catch { }
                                }

                                param = reportParameterItem;
                            }
                            break;

                        // Int64 values are still read through Convert.ToInt32. A value outside the
                        // int range throws inside the inner try, and the value stays 0.
                        case "Int":
                        case "Int32":
                        case "Int64":
                            // Int32 and Int64 build the same int parameters. A default of 12L, 12
                            // or "12" gives 12 in all three shapes.
                            if (AvailableValueType == ParamAvailableValue.ValuesList)
                            {
                                // The generated name has a space before the counter, so a counter
                                // of 3 gives "Int 3", while the other types give names such as
                                // "String3" or "Decimal3".
                                var reportParameterListItem = new ReportParameterList<int>()
                                {
                                    Name = "Int " + paramCounter.ToString(),
                                    Caption = Language.Translate(34686 /*"Inteiro "*/) + paramCounter.ToString(),
                                    Value = 0,
                                    ParamHolder = Name,
                                    Dynamic = false,
                                    ShowOnWidget = true
                                };
                                if ((DefaultValueType == ParamDefaultValue.SpecifyValue) && (DefaultValue != null))
                                {
                                    try
                                    {
                                        // Convert.ToInt32 also accepts a bool default, so true
                                        // gives 1 and false gives 0.
                                        reportParameterListItem.Value = Convert.ToInt32(DefaultValue);
                                    }
                                    catch { }
                                }
                                // Rebuilt from AvailableValuesList on each call, in the list's
                                // order.
                                reportParameterListItem.ValueList = new List<KeyValuePair<int, string>>();
                                foreach (ParamListValue pvi in AvailableValuesList)
                                {
                                    // An entry whose value does not convert is dropped silently.
                                    // The built list can then be shorter than AvailableValuesList.
                                    try
                                    {
                                        // A string entry "42" converts and a double 4.2 rounds to
                                        // 4. A string "4.2" throws a FormatException and is
                                        // skipped. A null Value gives 0, because
                                        // Convert.ToInt32(null) returns 0.
                                        reportParameterListItem.ValueList.Add(new KeyValuePair<int, string>(Convert.ToInt32(pvi.Value), pvi.Description));
                                    }
                                    catch { }
                                }

                                param = reportParameterListItem;
                            }
                            else if (AvailableValueType == ParamAvailableValue.QueryResult)
                            {
                                var reportParameterQueryItem = new ReportParameterQuery<int>()
                                {
                                    Name = "Int " + paramCounter.ToString(),
                                    Caption = Language.Translate(34686 /*"Inteiro "*/) + paramCounter.ToString(),
                                    Value = 0,
                                    ParamHolder = Name,
                                    Dynamic = false,
                                    Query = Query,
                                    ShowOnWidget = true
                                };
                                if ((DefaultValueType == ParamDefaultValue.SpecifyValue) && (DefaultValue != null))
                                {
                                    try
                                    {
                                        // Same integer conversion for the query shape. The query
                                        // does not take part in choosing the default.
                                        reportParameterQueryItem.Value = Convert.ToInt32(DefaultValue);
                                    }
                                    catch { }
                                }

                                param = reportParameterQueryItem;
                            }
                            else
                            {
                                // Free integer parameter starting at 0. A counter of 0 gives the
                                // name "Int 0".
                                var reportParameterItem = new ReportParameter<int>()
                                {
                                    Name = "Int " + paramCounter.ToString(),
                                    Caption = Language.Translate(34686 /*"Inteiro "*/) + paramCounter.ToString(),
                                    Value = 0,
                                    ParamHolder = Name,
                                    Dynamic = false,
                                    ShowOnWidget = true
                                };
                                if ((DefaultValueType == ParamDefaultValue.SpecifyValue) && (DefaultValue != null))
                                {
                                    try
                                    {
                                        reportParameterItem.Value = Convert.ToInt32(DefaultValue);
                                    }
                                    catch { }
                                }

                                param = reportParameterItem;
                            }
                            break;

                        // DateTime has a fourth shape, the date-function picker, which is taken
                        // only in configuration mode. Outside it, a DateTimeFunction default is
                        // not read for DateTime, and the value stays DateTime.Now.
                        case "DateTime":
                            if (AvailableValueType == ParamAvailableValue.ValuesList)
                            {
                                // Date parameters keep the configured name minus the lowercase
                                // "@p_" prefix, so "@p_StartDate" becomes "StartDate". The replace
                                // is case-sensitive, so "@P_" stays. A null Name throws, and the
                                // call returns null.
                                var reportParameterListItem = new ReportParameterList<DateTime>()
                                {
                                    Name = Name.Replace("@p_", ""),
                                    Caption = Language.Translate(34687 /*"Data "*/) + paramCounter.ToString(),
                                    Value = DateTime.Now,
                                    ParamHolder = Name,
                                    Dynamic = false,
                                    ShowOnWidget = true
                                };
                                if ((DefaultValueType == ParamDefaultValue.SpecifyValue) && (DefaultValue != null))
                                {
                                    try
                                    {
                                        // The default goes to its string form and is parsed back
                                        // with the current culture. Text written under another
                                        // culture may not parse, and the initial DateTime.Now then
                                        // stays.
                                        reportParameterListItem.Value = Convert.ToDateTime(DefaultValue.ToString());
                                    }
                                    catch { }
                                }
                                // Entries are parsed through their text under the current culture,
                                // like the default. An entry that fails is skipped, and a null
                                // Value throws in ToString and is skipped too.
                                reportParameterListItem.ValueList = new List<KeyValuePair<DateTime, string>>();
                                foreach (ParamListValue pvi in AvailableValuesList)
                                {
                                    try
                                    {
                                        // A DateTime entry goes to text and back, so its fractions
                                        // of a second are lost on the way.
                                        reportParameterListItem.ValueList.Add(new KeyValuePair<DateTime, string>(Convert.ToDateTime(pvi.Value.ToString()), pvi.Description));
                                    }
                                    catch { }
                                }

                                param = reportParameterListItem;
                            }
                            else if (AvailableValueType == ParamAvailableValue.QueryResult)
                            {
                                // Name is needed here as well, so a null Name throws before Query
                                // is copied, and the call returns null.
                                var reportParameterQueryItem = new ReportParameterQuery<DateTime>()
                                {
                                    Name = Name.Replace("@p_", ""),
                                    Caption = Language.Translate(34687 /*"Data "*/) + paramCounter.ToString(),
                                    Value = DateTime.Now,
                                    ParamHolder = Name,
                                    Dynamic = false,
                                    Query = Query,
                                    ShowOnWidget = true
                                };
                                if ((DefaultValueType == ParamDefaultValue.SpecifyValue) && (DefaultValue != null))
                                {
                                    try
                                    {
                                        // Same text round trip as the other date defaults. The
                                        // value survives only to the second.
                                        reportParameterQueryItem.Value = Convert.ToDateTime(DefaultValue.ToString());
                                    }
                                    catch { }
                                }

                                param = reportParameterQueryItem;
                            }
                            else if (isConfig && (DefaultValueType == ParamDefaultValue.DateTimeFunction))
                            {
                                // The picker's value type is the enum, not a date, so in
                                // configuration the parameter holds a choice of function rather
                                // than a resolved date.
                                var reportParameterDTF = new ReportParameterList<DateTimeFunctions>()
                                {
                                    Name = Name.Replace("@p_", ""),
                                    Caption = Language.Translate(34687 /*"Data "*/) + paramCounter.ToString(),
                                    Value = DateTimeFunctions.DataOpcional,
                                    ParamHolder = Name,
                                    Dynamic = false,
                                    ShowOnWidget = true
                                };
                                // The default is read whatever DefaultValueType says. This branch
                                // is only reached with DateTimeFunction.
                                if (DefaultValue != null)
                                {
                                    try
                                    {
                                        // This writes the int back into DefaultValue, so the call
                                        // changes the model. A long read back from JSON, or a
                                        // numeric string such as "2", is stored as an int from
                                        // then on. A non-numeric value throws and is swallowed,
                                        // and the picker keeps DataOpcional.
                                        if (!(DefaultValue is int))
                                            DefaultValue = Convert.ChangeType(DefaultValue, typeof(int));

                                        // An int that names no DateTimeFunctions member leaves
                                        // DataOpcional selected.
                                        if (Enum.IsDefined(typeof(DateTimeFunctions), DefaultValue))
                                            reportParameterDTF.Value = (DateTimeFunctions)DefaultValue;
                                    }
                                    catch { }
                                }
                                // A new list on each call. The loop below fills it in the order
                                // that Enum.GetValues returns.
                                reportParameterDTF.ValueList = new List<KeyValuePair<DateTimeFunctions, string>>();
                                // Every member of the enum is offered, labelled by its display
                                // name. A member whose name lookup throws is left out.
                                foreach (DateTimeFunctions df in Enum.GetValues(typeof(DateTimeFunctions)))
                                {
                                    try
                                    {
                                        reportParameterDTF.ValueList.Add(new KeyValuePair<DateTimeFunctions, string>(df, EnumExtensions.GetEnumDisplayName(df)));
                                    }
                                    catch { }
                                }

                                param = reportParameterDTF;
                            }
                            else
                            {
                                // Plain date-and-time parameter. It starts at the current moment,
                                // so two calls give different start values.
                                var reportParameterdf = new ReportParameter<DateTime>()
                                {
                                    Name = Name.Replace("@p_", ""),
                                    Caption = Language.Translate(34687 /*"Data "*/) + paramCounter.ToString(),
                                    Value = DateTime.Now,
                                    ParamHolder = Name,
                                    Dynamic = false,
                                    ShowOnWidget = true
                                };
                                if ((DefaultValueType == ParamDefaultValue.SpecifyValue) && (DefaultValue != null))
                                {
                                    try
                                    {
                                        // A DateTime default also goes through text here, which
                                        // drops fractions of a second.
                                        reportParameterdf.Value = Convert.ToDateTime(DefaultValue.ToString());
                                    }
                                    catch { }
                                }

                                param = reportParameterdf;
                            }
                            break;

                        // Matches the framework Date type. It has the same four shapes as
                        // DateTime, but here the plain shape also resolves date-function defaults.
                        case "Date":
                            if (AvailableValueType == ParamAvailableValue.ValuesList)
                            {
                                // Starts at Date.Today, not at the current moment as in the
                                // DateTime case.
                                var reportParameterListItem = new ReportParameterList<RalnoRa.Framework.Date>()
                                {
                                    Name = Name.Replace("@p_", ""),
                                    Caption = Language.Translate(34687 /*"Data "*/) + paramCounter.ToString(),
                                    Value = RalnoRa.Framework.Date.Today,
                                    ParamHolder = Name,
                                    Dynamic = false,
                                    ShowOnWidget = true
                                };
                                if ((DefaultValueType == ParamDefaultValue.SpecifyValue) && (DefaultValue != null))
                                {
                                    try
                                    {
                                        // A default goes through its text even when it already is
                                        // a Date. Only the plain branch below uses a Date
                                        // directly.
                                        reportParameterListItem.Value = new RalnoRa.Framework.Date(Convert.ToDateTime(DefaultValue.ToString()));
                                    }
                                    catch { }
                                }
                                reportParameterListItem.ValueList = new List<KeyValuePair<RalnoRa.Framework.Date, string>>();
                                foreach (ParamListValue pvi in AvailableValuesList)
                                {
                                    try
                                    {
                                        // Entries follow the same rule as the DateTime list:
                                        // parsed through text, and skipped when they fail or when
                                        // Value is null.
                                        reportParameterListItem.ValueList.Add(new KeyValuePair<RalnoRa.Framework.Date, string>(new RalnoRa.Framework.Date(Convert.ToDateTime(pvi.Value.ToString())), pvi.Description));
                                    }
                                    catch { }
                                }

                                param = reportParameterListItem;
                            }
                            else if (AvailableValueType == ParamAvailableValue.QueryResult)
                            {
                                var reportParameterQueryItem = new ReportParameterQuery<RalnoRa.Framework.Date>()
                                {
                                    Name = Name.Replace("@p_", ""),
                                    Caption = Language.Translate(34687 /*"Data "*/) + paramCounter.ToString(),
                                    Value = RalnoRa.Framework.Date.Today,
                                    ParamHolder = Name,
                                    Dynamic = false,
                                    Query = Query,
                                    ShowOnWidget = true
                                };
                                if ((DefaultValueType == ParamDefaultValue.SpecifyValue) && (DefaultValue != null))
                                {
                                    try
                                    {
                                        // The text of the default must parse as a date under the
                                        // current culture, or the value stays today.
                                        reportParameterQueryItem.Value = new RalnoRa.Framework.Date(Convert.ToDateTime(DefaultValue.ToString()));
                                    }
                                    catch { }
                                }

                                param = reportParameterQueryItem;
                            }
                            else if (isConfig && (DefaultValueType == ParamDefaultValue.DateTimeFunction))
                            {
                                // Same picker as in the DateTime case, including the write-back of
                                // an int into DefaultValue.
                                var reportParameterDTF = new ReportParameterList<DateTimeFunctions>()
                                {
                                    Name = Name.Replace("@p_", ""),
                                    Caption = Language.Translate(34687 /*"Data "*/) + paramCounter.ToString(),
                                    Value = DateTimeFunctions.DataOpcional,
                                    ParamHolder = Name,
                                    Dynamic = false,
                                    ShowOnWidget = true
                                };
                                if (DefaultValue != null)
                                {
                                    try
                                    {
                                        // Changing a double such as 2.7 to int rounds it to 3, so
                                        // that member is what the picker selects when 3 is
                                        // defined.
                                        if (!(DefaultValue is int))
                                            DefaultValue = Convert.ChangeType(DefaultValue, typeof(int));

                                        if (Enum.IsDefined(typeof(DateTimeFunctions), DefaultValue))
                                            reportParameterDTF.Value = (DateTimeFunctions)DefaultValue;
                                    }
                                    catch { }
                                }
                                reportParameterDTF.ValueList = new List<KeyValuePair<DateTimeFunctions, string>>();
                                foreach (DateTimeFunctions df in Enum.GetValues(typeof(DateTimeFunctions)))
                                {
                                    try
                                    {
                                        reportParameterDTF.ValueList.Add(new KeyValuePair<DateTimeFunctions, string>(df, EnumExtensions.GetEnumDisplayName(df)));
                                    }
                                    catch { }
                                }

                                param = reportParameterDTF;
                            }
                            else
                            {
                                // Starts at today when no default applies or when a default fails
                                // to convert.
                                var reportParameterItem = new ReportParameter<RalnoRa.Framework.Date>()
                                {
                                    Name = Name.Replace("@p_", ""),
                                    Caption = Language.Translate(34687 /*"Data "*/) + paramCounter.ToString(),
                                    Value = RalnoRa.Framework.Date.Today,
                                    ParamHolder = Name,
                                    Dynamic = false,
                                    ShowOnWidget = true
                                };
                                // Outside configuration mode, a date-function default is resolved
                                // to an actual date through GetDate.
                                if (DefaultValue != null)
                                {
                                    // DateTimeFunction reaches this branch only when isConfig is
                                    // false, because in configuration the picker branch above is
                                    // taken instead.
                                    if (DefaultValueType == ParamDefaultValue.DateTimeFunction)
                                    {
                                        // A value that is not numeric is ignored, and the date
                                        // stays today. This block has no inner try, so a failure
                                        // in the conversion or in GetDate reaches the outer catch
                                        // and the call returns null.
                                        if (DefaultValue.GetType().IsNumeric())
                                        {
                                            // As in the picker branches, an int is stored back
                                            // into DefaultValue, so the model changes even outside
                                            // configuration.
                                            if (!(DefaultValue is int))
                                                DefaultValue = Convert.ChangeType(DefaultValue, typeof(int));

                                            // Enum.Parse accepts any integer string, even one that
                                            // names no member. An undefined number is passed to
                                            // GetDate as it is.
                                            reportParameterItem.Value = RalnoRa.Utils.ReportUtils.GetDate((DateTimeFunctions)Enum.Parse(typeof(DateTimeFunctions), DefaultValue.ToString()));
                                        }
                                    }
                                    else if (DefaultValueType != default(ParamDefaultValue))
                                    {
                                        // Any mode other than default(ParamDefaultValue) and
                                        // DateTimeFunction lands here, not only SpecifyValue.
                                        try
                                        {
                                            // An existing Date is used as it is, with no text
                                            // round trip. Any other object goes through ToString
                                            // and Convert.ToDateTime, and a failure leaves today.
                                            if (typeof(RalnoRa.Framework.Date).Equals(DefaultValue.GetType()))
                                                reportParameterItem.Value = (RalnoRa.Framework.Date)DefaultValue;
                                            else
                                                reportParameterItem.Value = new RalnoRa.Framework.Date(Convert.ToDateTime(DefaultValue.ToString()));
                                        }
                                        catch { }
                                    }
                                }

                                param = reportParameterItem;
                            }
                            break;

                        // Type.Name of typeof(decimal) is "Decimal". The lowercase spelling
                        // matches only a type with that exact name.
                        case "Decimal":
                        case "decimal":
                            // All three decimal shapes set Mask "f" and start at 1.0M.
                            if (AvailableValueType == ParamAvailableValue.ValuesList)
                            {
                                // Starts at 1.0, not 0, when there is no usable default.
                                var reportParameterListItem = new ReportParameterList<decimal>()
                                {
                                    Name = "Decimal" + paramCounter.ToString(),
                                    Caption = Language.Translate(34688 /*"Decimal "*/) + paramCounter.ToString(),
                                    Value = 1.0M,
                                    ParamHolder = Name,
                                    Dynamic = false,
                                    Mask = "f",
                                    ShowOnWidget = true
                                };
                                if ((DefaultValueType == ParamDefaultValue.SpecifyValue) && (DefaultValue != null))
                                {
                                    try
                                    {
                                        // Convert.ToDecimal takes numbers directly and parses
                                        // strings with the current culture, so the text "1,5" and
                                        // "1.5" can give different results.
                                        reportParameterListItem.Value = Convert.ToDecimal(DefaultValue);
                                    }
                                    catch { }
                                }
                                reportParameterListItem.ValueList = new List<KeyValuePair<decimal, string>>();
                                foreach (ParamListValue pvi in AvailableValuesList)
                                {
                                    // There is no per-entry try here. One value that does not
                                    // convert to decimal makes the whole call return null, instead
                                    // of dropping that entry.
                                    reportParameterListItem.ValueList.Add(new KeyValuePair<decimal, string>((decimal)Convert.ChangeType(pvi.Value, typeof(decimal)), pvi.Description));
                                }

                                param = reportParameterListItem;
                            }
                            else if (AvailableValueType == ParamAvailableValue.QueryResult)
                            {
                                var reportParameterQueryItem = new ReportParameterQuery<decimal>()
                                {
                                    Name = "Decimal" + paramCounter.ToString(),
                                    Caption = Language.Translate(34688 /*"Decimal "*/) + paramCounter.ToString(),
                                    Value = 1.0M,
                                    ParamHolder = Name,
                                    Dynamic = false,
                                    Mask = "f",
                                    Query = Query,
                                    ShowOnWidget = true
                                };
                                if ((DefaultValueType == ParamDefaultValue.SpecifyValue) && (DefaultValue != null))
                                {
                                    try
                                    {
                                        // A double default of 2.5 gives 2.5M, and a bool true
                                        // gives 1M.
                                        reportParameterQueryItem.Value = Convert.ToDecimal(DefaultValue);
                                    }
                                    catch { }
                                }

                                param = reportParameterQueryItem;
                            }
                            else
                            {
                                var reportParameterItem = new ReportParameter<decimal>()
                                {
                                    Name = "Decimal" + paramCounter.ToString(),
                                    Caption = Language.Translate(34688 /*"Decimal "*/) + paramCounter.ToString(),
                                    Value = 1.0M,
                                    ParamHolder = Name,
                                    Dynamic = false,
                                    Mask = "f",
                                    ShowOnWidget = true
                                };
                                if ((DefaultValueType == ParamDefaultValue.SpecifyValue) && (DefaultValue != null))
                                {
                                    try
                                    {
                                        reportParameterItem.Value = Convert.ToDecimal(DefaultValue);
                                    }
                                    catch { }
                                }

                                param = reportParameterItem;
                            }
                            break;

                        // Type.Name of typeof(bool) is "Boolean". The other three spellings match
                        // only types with those exact names.
                        case "Bool":
                        case "bool":
                        case "Boolean":
                        case "boolean":
                            if (AvailableValueType == ParamAvailableValue.ValuesList)
                            {
                                var reportParameterListItem = new ReportParameterList<Boolean>()
                                {
                                    Name = "Bool" + paramCounter.ToString(),
                                    Caption = Language.Translate(34689 /*"Booleano "*/) + paramCounter.ToString(),
                                    Value = false,
                                    ParamHolder = Name,
                                    Dynamic = false,
                                    ShowOnWidget = true
                                };
                                if ((DefaultValueType == ParamDefaultValue.SpecifyValue) && (DefaultValue != null))
                                {
                                    try
                                    {
                                        // Convert.ToBoolean accepts bools, numbers (any nonzero
                                        // value is true) and the text "True" or "False" in any
                                        // case. The text "1" throws, and false stays.
                                        reportParameterListItem.Value = Convert.ToBoolean(DefaultValue);
                                    }
                                    catch { }
                                }
                                // Entries that fail to convert are skipped, as in the Int and date
                                // lists. A null Value gives false.
                                reportParameterListItem.ValueList = new List<KeyValuePair<Boolean, string>>();
                                foreach (ParamListValue pvi in AvailableValuesList)
                                {
                                    try
                                    {
                                        // An entry "yes" throws and is dropped, while an entry 0
                                        // gives false and is kept.
                                        reportParameterListItem.ValueList.Add(new KeyValuePair<Boolean, string>(Convert.ToBoolean(pvi.Value), pvi.Description));
                                    }
                                    catch { }
                                }

                                param = reportParameterListItem;
                            }
                            else if (AvailableValueType == ParamAvailableValue.QueryResult)
                            {
                                var reportParameterQueryItem = new ReportParameterQuery<Boolean>()
                                {
                                    Name = "Bool" + paramCounter.ToString(),
                                    Caption = Language.Translate(34689 /*"Booleano "*/) + paramCounter.ToString(),
                                    Value = false,
                                    ParamHolder = Name,
                                    Dynamic = false,
                                    Query = Query,
                                    ShowOnWidget = true
                                };
                                if ((DefaultValueType == ParamDefaultValue.SpecifyValue) && (DefaultValue != null))
                                {
                                    try
                                    {
                                        reportParameterQueryItem.Value = Convert.ToBoolean(DefaultValue);
                                    }
                                    catch { }
                                }

                                param = reportParameterQueryItem;
                            }
                            else
                            {
                                var reportParameterItem = new ReportParameter<Boolean>()
                                {
                                    Name = "Bool" + paramCounter.ToString(),
                                    Caption = Language.Translate(34689 /*"Booleano "*/) + paramCounter.ToString(),
                                    Value = false,
                                    ParamHolder = Name,
                                    Dynamic = false,
                                    ShowOnWidget = true
                                };
                                if ((DefaultValueType == ParamDefaultValue.SpecifyValue) && (DefaultValue != null))
                                {
                                    try
                                    {
                                        reportParameterItem.Value = Convert.ToBoolean(DefaultValue);
                                    }
                                    catch { }
                                }

                                param = reportParameterItem;
                            }
                            break;
                    }
                }

                // Every caption set in the branches above is replaced here. The translated
                // captions with the counter appended never reach the caller.
                if (param != null)
                {
                    // Without a caption, one is derived from Name: "@p_Start_Date" becomes "Start
                    // Date:". A null Name throws, and the call returns null. With a caption set, a
                    // colon is appended: "Customer" gives "Customer:".
                    if (string.IsNullOrEmpty(Caption))
                    {
                        param.Caption = Name.Replace("@p_", "");
                        // Removes the uppercase prefix that the first replace leaves, so
                        // "@P_Total" gives "Total:".
                        param.Caption = param.Caption.Replace("@P_", "");
                        // Every underscore becomes a space, including those inside the name, so
                        // "@p_End_Of_Month" gives "End Of Month:".
                        param.Caption = param.Caption.Replace("_", " ");
                        param.Caption += ":";
                    }
                    else
                        param.Caption = Caption + ":";
                }

                // Null when no case matched. Otherwise a built parameter, whose caption ends in a
                // colon on both paths above.
                return param;
            }
            catch (Exception e)
            {
                // The error is written to the framework log, and the caller gets null with no
                // rethrow.
                Log.Write(e);
                return null;
            }
        }

		/// <summary>
		/// The setters raise nothing, so listeners of these four properties learn of changes only
		/// when this is called. Query, DefaultValue and the value settings are never announced.
		/// </summary>
		public void RaiseProperties()
        {
            if (PropertyChanged != null)
            {
                // The events go out in a fixed order: Name, Caption, ParameterType, then
                // EntityType.
                PropertyChanged(this, new PropertyChangedEventArgs("Name"));
                PropertyChanged(this, new PropertyChangedEventArgs("Caption"));
                PropertyChanged(this, new PropertyChangedEventArgs("ParameterType"));
                PropertyChanged(this, new PropertyChangedEventArgs("EntityType"));
            }
        }

        #endregion Method

        #region Notify

        /// <summary>
        /// Only RaiseProperties raises this event. None of the property setters of this class does.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        #endregion Notify

        /// <summary>
        /// Copies every field, then gives the copy its own list of cloned entries. Adding or
        /// removing entries on one object does not touch the other. A null list becomes an empty
        /// one in the copy. The types and DefaultValue are shared references.
        /// </summary>
        public DynamicReportParameter Clone()
        {
            // MemberwiseClone copies every field, including the list reference, which the next
            // line replaces.
            var field = (DynamicReportParameter)MemberwiseClone();
            // Set through the field, so the copy has its own empty list before any entries are
            // added.
            field._availableValuesList = new ObservableCollection<ParamListValue>();
            if (_availableValuesList != null)
            {
                // Each entry is cloned, so editing an entry's Description on the copy leaves the
                // original unchanged.
                foreach (var main in _availableValuesList)
                    field.AvailableValuesList.Add(main.Clone());
            }

            return field;
        }
    }

    /// <summary>
    /// One allowed value of a fixed list. Value is untyped and is converted to the parameter type
    /// only when the report parameter is built.
    /// </summary>
    public class ParamListValue
    {
        /// <summary>
        /// Shown next to the converted value as the second part of each ValueList pair.
        /// </summary>
        private string _description;
        /// <summary>
        /// May hold any object. How it is converted depends on the branch that builds the list: a
        /// strict cast for text, and a conversion that drops or keeps the entry for the other
        /// types.
        /// </summary>
        private object _value;

        /// <summary>
        /// Leaves both fields null. A null Value becomes a null key in a text list, 0 in an int
        /// list and false in a bool list, is skipped in the date lists, and makes a decimal list
        /// fail.
        /// </summary>
        public ParamListValue()
        {
        }

        /// <summary>
        /// The description comes first here, while in the built KeyValuePair lists the value is the
        /// key and the description comes second.
        /// </summary>
        public ParamListValue(string description, object value)
        {
            Description = description;
            Value = value;
        }

        public string Description{ get { return _description; } set { _description = value; } }

        public object Value { get { return _value; } set { _value = value; } }

        /// <summary>
        /// Shallow copy: the copy shares the Value object with the original.
        /// </summary>
        public ParamListValue Clone()
        {
            return (ParamListValue)MemberwiseClone();
        }
    }
}
