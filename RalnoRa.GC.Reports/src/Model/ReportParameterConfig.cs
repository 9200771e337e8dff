/*
 * Stores a report's chosen parameter values per user and turns them to and from JSON. Serialize
 * writes a clone whose Date values have been replaced by short strings, so the live dictionary is
 * never altered. Deserialize reads into a temporary instance, adopts its dictionary and converts
 * each stored value back to the recorded ParameterType. Id comes from the report id given to the
 * constructor, and SecondaryId ties the record to the current user.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Utils;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// Saved parameter values of one report, stored per user as JSON; Id is "ReportParamConfig_"
    /// plus the report id, e.g. "ReportParamConfig_42".
    /// </summary>
    public class ReportParametersConfig : IConfig
    {
        private string _id;
        /// <summary>
        /// Null after the parameterless constructor until Configs is set or Deserialize runs; Clone
        /// and Serialize enumerate it and need it non-null.
        /// </summary>
        private Dictionary<string, ReportParameterConfig> _configs;

        public ReportParametersConfig()
        {
        }

        public ReportParametersConfig(string reportId)
        {
            _id = "ReportParamConfig_" + reportId;
            _configs = new Dictionary<string, ReportParameterConfig>();
        }

        public String Id
        {
            get { return _id; }
        }

        public string SecondaryId
        {
            // Empty when no user is logged in.
            get {
                if (SystemSettings.CurrentUser != null)
                    return SystemSettings.CurrentUser.Id.ToString();
                return String.Empty;
            }
        }

        public Dictionary<string, ReportParameterConfig> Configs
        {
            get { return _configs; }
            set { _configs = value; }
        }

        /// <summary>
        /// Replaces the whole id as given; no prefix is added, unlike the constructor.
        /// </summary>
        public void SetId(string id)
        {
            _id = id;
        }

        public string Serialize()
        {
            if (this != null)
            {
                // Date values are written as short strings; this is done on a copy, so the live
                // configs keep their Date values.
                ReportParametersConfig copy = Clone();
                foreach(var c in copy.Configs.Values)
                {
                    // Both checks are needed: a value may already be a string even when the type
                    // is Date, and only real Date objects have ToShortString.
                    if (c.ParameterType == typeof(Date) && c.Value is Date)
                        c.Value = ((Date)c.Value).ToShortString();
                }
                return JsonConvert.SerializeObject(copy);
            }
            return string.Empty;
        }

        public bool Deserialize(string objectString)
        {
            ReportParametersConfig result = null;

            try
            {
                // Malformed JSON returns false and leaves this instance's configs as they were.
                result = JsonConvert.DeserializeObject<ReportParametersConfig>(objectString);
            }
            catch (Exception)
            {
                return false;
            }
            if (result != null)
            {
                // Only the dictionary is taken over; this instance keeps its own _id.
                _configs = result.Configs;
                // JSON gives back strings or primitive JSON types, so each value is turned back
                // into its ParameterType; a value that fails is logged and cleared, and the rest
                // still load.
                foreach (ReportParameterConfig c in _configs.Values)
                {
                    try
                    {
                        if (c.Value != null)
                        {
                            if (c.ParameterType == typeof(Date))
                            {
                                c.Value = Date.Parse((string)c.Value);
                            }
                            else if (c.ParameterType == typeof(TimeSpan))
                            {
                                c.Value = TimeSpan.Parse((string)c.Value);
                            }
                            else
                            {
                                // For int? the underlying type is int, and JSON integers come back
                                // as long, so ChangeType turns 5L into 5. A nullable target goes
                                // through its underlying type because ChangeType cannot convert to
                                // Nullable<T> itself.
                                Type type = Nullable.GetUnderlyingType(c.ParameterType);
                                if (type == null)
                                {
                                    c.Value = Convert.ChangeType(c.Value, c.ParameterType);
                                }
                                else
                                {
                                    if (c.Value != null)
                                        c.Value = Convert.ChangeType(c.Value, type);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Write(ex);
                        // The entry stays in the dictionary with a null value rather than being
                        // removed.
                        c.Value = null;
                    }
                }
                // True even when some values were cleared above.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each entry is cloned so the copy can be changed without touching this config.
        /// </summary>
        public ReportParametersConfig Clone()
        {
            // MemberwiseClone copies the dictionary reference too, so the next line gives the copy
            // its own dictionary.
            ReportParametersConfig newConfig = (ReportParametersConfig)this.MemberwiseClone();
            newConfig.Configs = new Dictionary<string, ReportParameterConfig>();
            foreach(var c in Configs)
            {
                // Entries are shallow clones: the copy's Value still points to the same object
                // until replaced, which is why Serialize assigns new values instead of changing
                // them.
                newConfig.Configs.Add(c.Key, c.Value.Clone());
            }
            return newConfig;
        }


    }

    /// <summary>
    /// One saved parameter: its value, the Type that Deserialize uses to restore it, its name, and
    /// the default-value and date function settings.
    /// </summary>
    public class ReportParameterConfig
    {
        private object _value;

        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }

        private Type _parameterType;

        public Type ParameterType
        {
            get { return _parameterType; }
            set { _parameterType = value; }
        }

        private string _parameterName;

        public string ParameterName
        {
            get { return _parameterName; }
            set { _parameterName = value; }
        }

        private ParamDefaultValue _defaultValueType;

        public ParamDefaultValue DefaultValueType
        {
            get { return _defaultValueType; }
            set { _defaultValueType = value; }
        }

        private DateTimeFunctions _dateTimeFunction;

        public DateTimeFunctions DateTimeFunction
        {
            get { return _dateTimeFunction; }
            set { _dateTimeFunction = value; }
        }

        public ReportParameterConfig Clone()
        {
            return (ReportParameterConfig)MemberwiseClone();
        }
    }
}
