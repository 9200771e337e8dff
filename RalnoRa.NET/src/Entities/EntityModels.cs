/*
 * Defines stored settings objects for entities and the entries they hold. EntityObsTemplate,
 * EntityReportSettings and EntityReportSettingsUpdate implement IConfig: they serialize themselves
 * to JSON with Newtonsoft.Json and expose Id and SecondaryId as the keys of the stored record.
 * Each Deserialize parses into a fresh object and copies only selected properties onto the current
 * instance, returning false on a null result or a parse error. ExternalAssemblyTypeConverter lets
 * EntityReportSettings rebuild System.Type values from their stored names, loading an assembly
 * file when Type.GetType cannot resolve the name.
 */
using System;
using Newtonsoft.Json;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;


namespace RalnoRa.Entities
{
    #region EntityModels (Table ADInternalEntityModels)

    /// <summary>
    /// One saved model for an entity type, with its payload held as a string in EntityData;
    /// IsDefault is a plain flag, and nothing here keeps it unique among models of one type.
    /// </summary>
    public class EntityModel
    {
        private Guid _guid;
        private string _name;
        private string _description;
        private Type _entityType;
        private string _entityData;

        private bool _isDefault;


        public Guid Guid
        {
            get { return _guid; }
            set { _guid = value; }
        }


        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }


        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
        
        
        public Type EntityType
        {
            get { return _entityType; }
            set { _entityType = value; }
        }


        public string EntityData
        {
            get { return _entityData; }
            set { _entityData = value; }
        }


        public bool IsDefault
        {
            get { return _isDefault; }
            set { _isDefault = value; }
        }
        
        public EntityModel Clone()
        {
            // Shallow copy: the Guid is copied by value, and the strings and Type are shared
            // references, which is harmless because none of them can be changed in place.
            return (EntityModel)MemberwiseClone();
        }
    }

    #endregion

    #region EntityObsTemplate (Table ADInternalConfigMicro)
    /// <summary>
    /// Id and SecondaryId have no setters and are filled only by the two-argument constructor or
    /// SetId. Newtonsoft writes them into the JSON, but Deserialize never restores them, so the
    /// caller must key the instance itself.
    /// </summary>
    public class EntityObsTemplate : IConfig
    {
        private string _id;
        private string _secondaryId;

        private bool _useTemplate;
        private string _templateString;
        private string _buttonDescription;

        public EntityObsTemplate()
        {
        }

        public EntityObsTemplate(string id, string secondaryId)
        {
            // Keys the template at construction; the parameterless constructor leaves both keys
            // null until SetId is called.
            SetId(id, secondaryId);
        }

        public void SetId(string id, string secondaryId)
        {
            _id = id;
            _secondaryId = secondaryId;
        }

        public bool UseTemplate
        {
            get { return _useTemplate; }
            set { _useTemplate = value; }
        }
        public string TemplateString
        {
            get { return _templateString; }
            set { _templateString = value; }
        }
        public string ButtonDescription
        {
            get { return _buttonDescription; }
            set { _buttonDescription = value; }
        }

        public string Serialize()
        {
            if (this != null)
            {
                // Newtonsoft writes every public readable property, so the output holds
                // UseTemplate, TemplateString, ButtonDescription, Id and SecondaryId.
                return JsonConvert.SerializeObject(this);
            }
            return "";
        }

        public bool Deserialize(string objectString)
        {
            EntityObsTemplate entityObsTemplate;
            try {
                // Parsing into a separate object keeps this instance unchanged when the text is
                // malformed. A null input string throws inside the try, so it also ends as false.
                entityObsTemplate = JsonConvert.DeserializeObject<EntityObsTemplate>(objectString);
            } catch (Exception e)
            {
                return false;
            }
            // The JSON literal null parses to a null object, which is reported as false with
            // nothing copied; on success only the three template values are taken over.
            if (entityObsTemplate != null ) 
            {
                this.UseTemplate = entityObsTemplate.UseTemplate;
                this.TemplateString = entityObsTemplate.TemplateString;
                this.ButtonDescription = entityObsTemplate.ButtonDescription;
                return true;
            }

            return false;
        }

        public string Id
        {
            get { return _id; }
        }

        public string SecondaryId
        {
            get { return _secondaryId; }
        }
    }
    #endregion

    #region EntityReportSettings

    /// <summary>
    /// A report list kept per entity type and per user. Id is derived from the entity type name and
    /// SecondaryId from the current user. Both, together with EntityType, are JsonIgnore, so
    /// EntityReports is the only property written.
    /// </summary>
    public class EntityReportSettings : IConfig
    {
        private Type _entityType;
        private System.Collections.Generic.List<EntityReport> _entityReports = new System.Collections.Generic.List<EntityReport>();

        public EntityReportSettings() { }

        /// <summary>
        /// Needed for a usable key: with the parameterless constructor _entityType stays null and
        /// Id returns null.
        /// </summary>
        public EntityReportSettings(Type entityType)
        {
            this._entityType = entityType;
        }

        [JsonIgnore]
        public Type EntityType
        {
            get { return _entityType; }
        }

        public System.Collections.Generic.List<EntityReport> EntityReports
        {
            get
            {
                return _entityReports;
            }
            set
            {
                _entityReports = value;
            }
        }

        [JsonIgnore]
        public string Id
        {
            get
            {
                // Example: for an entity type named Item, Id is "Item.EntityReportSettings".
                if (_entityType != null)
                    return $"{this._entityType.Name}.EntityReportSettings";
                else
                    return null;
            }
        }

        [JsonIgnore]
        public string SecondaryId
        {
            // Read from SystemSettings.CurrentUser on every access, so the key follows whichever
            // user is current at that moment rather than the user at construction.
            get { return SystemSettings.CurrentUser.Id.ToString(); }
        }

        public string Serialize()
        {
            if (this != null)
            {
                return JsonConvert.SerializeObject(this);
            }
            return string.Empty;
        }

        public bool Deserialize(string objectString)
        {
            EntityReportSettings objDeserialized = null;
            try
            {
                // The converter is passed so that each EntityReport's ReportType can be rebuilt
                // from its stored name, including types found in plugin assembly files.
                objDeserialized = JsonConvert.DeserializeObject<EntityReportSettings>(objectString, new ExternalAssemblyTypeConverter());
                // A result without an EntityReports list counts as failure and leaves the current
                // list untouched. On success the list reference is replaced as a whole, not
                // merged.
                if (objDeserialized != null && objDeserialized.EntityReports != null)
                {
                    this.EntityReports = objDeserialized.EntityReports;
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                // Parse and converter exceptions are logged and turned into false instead of being
                // rethrown.
                Log.Write(e);
                return false;
            }
        }
    }

    /// <summary>
    /// Turns a JSON string back into a System.Type; CanConvert claims only properties declared
    /// exactly as Type.
    /// </summary>
    public class ExternalAssemblyTypeConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            if (objectType == typeof(Type))
            {
                return true;
            }
            return false;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // The token is read as a string, and a null or blank string maps to a null Type.
            var assemblyStr = serializer.Deserialize<string>(reader);
            if (!string.IsNullOrWhiteSpace(assemblyStr))
            {
                // Type.GetType returns null when it cannot find the type, which sends control into
                // the assembly file search below.
                Type objType = Type.GetType(assemblyStr);

                if (objType == null) // Não é do projeto?
                {
                    // The name is split on commas: element 0 is taken as the full type name and
                    // element 1, trimmed, as the assembly file name. For example, "Ns.MyReport,
                    // MyPlugin" makes the code look for MyPlugin.dll.
                    var assemblyStrArray = assemblyStr.Split(',');
                    var assemblyFileLocationPath = assemblyStrArray[1].Trim() + ".dll";
                    System.Reflection.Assembly assemblyDll = null;
                    // The Plugins subfolder is tried first, then the base folder. If neither file
                    // exists, assemblyDll stays null and the unresolved name yields a null Type.
                    if (System.IO.File.Exists(@"Plugins\" + assemblyFileLocationPath))
                    {
                        assemblyDll = System.Reflection.Assembly.LoadFrom(AppDomain.CurrentDomain.BaseDirectory + @"Plugins\" + assemblyFileLocationPath);
                    }
                    else if (System.IO.File.Exists(assemblyFileLocationPath))
                    {
                        assemblyDll = System.Reflection.Assembly.LoadFrom(AppDomain.CurrentDomain.BaseDirectory + assemblyFileLocationPath);
                    }
                    if (assemblyDll != null)
                    {
                        // Assembly.GetType returns null when the name is not in that assembly, so
                        // a missing type ends as null rather than an exception.
                        objType = assemblyDll.GetType(assemblyStrArray[0].Trim());
                    }
                }

                return objType;
            }
            return null;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }

    }

    /// <summary>
    /// One entry of a report settings list. ReportType names a report class, and ReportGuid starts
    /// as an empty string rather than null. The report kind and creation mode are stored alongside.
    /// </summary>
    public class EntityReport
    {
        private string _reportGuid = string.Empty;
        private Type _reportType;
        private GCReportType _gcReportType;
        private ReportCreationMode _creationMode;

        public Type ReportType
        {
            get { return _reportType; }
            set { _reportType = value; }
        }

        public string ReportGuid
        {
            get { return _reportGuid; }
            set { _reportGuid = value; }
        }

        public GCReportType GCReportType
        {
            get { return _gcReportType; }
            set { _gcReportType = value; }
        }

        public ReportCreationMode CreationMode
        {
            get { return _creationMode; }
            set { _creationMode = value; }
        }
    }

    /// <summary>
    /// Plain container for saved panel and report choices. Compiled reports are kept by Type and
    /// dynamic ones by string, each with its own creation-mode dictionary. Every collection starts
    /// empty, but the setters accept null. PanelsCount is stored separately and is not kept equal
    /// to SavedPanels.Count here.
    /// </summary>
    public class EntityModelSettingsUpdate
    {
        private System.Collections.Generic.List<string> _savedPanels = new System.Collections.Generic.List<string>();
        private System.Collections.Generic.List<Type> _savedReports = new System.Collections.Generic.List<Type>();
        private System.Collections.Generic.List<Type> _savedChartReports = new System.Collections.Generic.List<Type>();
        private System.Collections.Generic.List<string> _savedDynamicReports = new System.Collections.Generic.List<string>();
        private System.Collections.Generic.List<string> _savedDynamicChartReports = new System.Collections.Generic.List<string>();
        
        private System.Collections.Generic.Dictionary<Type, ReportCreationMode> _reportModes = new System.Collections.Generic.Dictionary<Type, ReportCreationMode>();
        private System.Collections.Generic.Dictionary<string, ReportCreationMode> _dynamicReportModes = new System.Collections.Generic.Dictionary<string, ReportCreationMode>();
        private int _panelsCount;
        private string _layoutManagerString;

        public int PanelsCount
        {
            get { return _panelsCount; }
            set { this._panelsCount = value; }
        }

        public System.Collections.Generic.List<string> SavedPanels
        {
            get { return this._savedPanels; }
            set { this._savedPanels = value; }
        }
        
        public string LayoutManagerString
        {
            get { return this._layoutManagerString; }
            set { this._layoutManagerString = value; }
        }

        public System.Collections.Generic.List<Type> SavedReports
        {
            get { return this._savedReports; }
            set { this._savedReports = value; }
        }

        public System.Collections.Generic.List<Type> SavedChartReports
        {
            get { return this._savedChartReports; }
            set { this._savedChartReports = value; }
        }

        public System.Collections.Generic.List<string> SavedDynamicReports
        {
            get { return this._savedDynamicReports; }
            set { this._savedDynamicReports = value; }
        }

        public System.Collections.Generic.List<string> SavedDynamicChartReports
        {
            get { return this._savedDynamicChartReports; }
            set { this._savedDynamicChartReports = value; }
        }

        public System.Collections.Generic.Dictionary<Type, ReportCreationMode> ReportModes
        {
            get { return this._reportModes; }
            set { this._reportModes = value; }
        }

        public System.Collections.Generic.Dictionary<string, ReportCreationMode> DynamicReportModes
        {
            get { return this._dynamicReportModes; }
            set { this._dynamicReportModes = value; }
        }
    }

    /// <summary>
    /// Holds the same report list as EntityReportSettings, but Id and SecondaryId are plain strings
    /// set through SetId and SetSecondaryId rather than derived. They carry no JsonIgnore, so
    /// Serialize writes them, while Deserialize restores only EntityReports.
    /// </summary>
    public class EntityReportSettingsUpdate : IConfig
    {
        private string _id;
        private string _secondaryId;
        private System.Collections.Generic.List<EntityReport> _entityReports = new System.Collections.Generic.List<EntityReport>();

        public System.Collections.Generic.List<EntityReport> EntityReports
        {
            get
            {
                return _entityReports;
            }
            set
            {
                _entityReports = value;
            }
        }

        public string Id
        {
            get { return _id; }
        }

        public string SecondaryId
        {
            get { return _secondaryId; }
        }
        
        public string Serialize()
        {
            if (this != null)
            {
                return JsonConvert.SerializeObject(this);
            }
            return string.Empty;
        }

        public bool Deserialize(string objectString)
        {
            EntityReportSettingsUpdate objDeserialized = null;
            try
            {
                // No custom converter is passed here, so each ReportType goes through Newtonsoft's
                // default Type handling rather than the plugin file search.
                objDeserialized = JsonConvert.DeserializeObject<EntityReportSettingsUpdate>(objectString);
                if (objDeserialized != null && objDeserialized.EntityReports != null)
                {
                    this.EntityReports = objDeserialized.EntityReports;
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                Log.Write(e);
                return false;
            }
        }

        public void SetId(string id)
        {
            _id = id;
        }

        public void SetSecondaryId(string secondaryId)
        {
            _secondaryId = secondaryId;
        }
    }

    #endregion
}
