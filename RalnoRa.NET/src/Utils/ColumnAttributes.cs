using System;
using System.Linq;
using RalnoRa.Framework;
using RalnoRa.License;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Initial width of the grid column built for a property (0 lets the grid choose).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class ColumnWidthAttribute : Attribute
    {
        private readonly double _width;

        public ColumnWidthAttribute(double width)
        {
            _width = width;
        }

        public double Width { get { return _width; } }
    }

    /// <summary>
    /// Where a property is offered: lists, quick searches, reports, edit views... (see
    /// BrowsableFlagTypes). A property without it is offered everywhere it is Browsable.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class BrowsableFlagsAttribute : Attribute
    {
        private readonly BrowsableFlagTypes _flags;

        public BrowsableFlagsAttribute(BrowsableFlagTypes flags)
        {
            _flags = flags;
        }

        public BrowsableFlagTypes Flags { get { return _flags; } }

        public bool HasFlag(BrowsableFlagTypes flag)
        {
            return (_flags & flag) == flag;
        }
    }

    /// <summary>
    /// How the grid sorts a column. Used as [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.X)];
    /// without an argument the column gets the custom sort the grid applies to its values.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class ColumnCustomSort : Attribute
    {
        public enum ColumnCustomSortMode
        {
            None = 0,
            String = 1,
            Numeric = 2,
            StringNumber = 3,
            Id = 4,
            NameByEntityKeyId = 5,
            SortBySelectedField = 6,
            CustomInteger = 7,
            CustomSort = 8,
            SortByEntityDescription = 9,
            ByProperty = 10,
            ByUnboundedExpression = 11,
            FKExpression = 12,
            ContextFilter = 13,
            Diacritic = 14,
            Entity = 15,
            EntityCode = 16,
            EntityIdMode = 17,
            EntityNumber = 18,
            First = 19,
            FirstField = 20,
            NonDeterministic = 21,
            OnlyColumn = 22,
            SortDirect = 23,
            SortUsingKey = 24,
            Sortable = 25,
            Type = 26,
            Code = 27,
            ByPrimitive = 28,
            // Other names for the modes above.
            Alphabetic = String,
            Text = String,
            Alphanumeric = StringNumber,
            NaturalSort = StringNumber,
            AsNumber = Numeric,
            OnlyNumbers = Numeric,
            ByKeyAsNumeric = Numeric,
            Asc = String,
            Ascending = String,
        }

        private readonly ColumnCustomSortMode _mode;

        public ColumnCustomSort() : this(ColumnCustomSortMode.CustomSort)
        {
        }

        public ColumnCustomSort(ColumnCustomSortMode mode)
        {
            _mode = mode;
        }

        public ColumnCustomSortMode Mode { get { return _mode; } }
    }

    /// <summary>
    /// Marks a property as holding the key of an entity of the given type (Field names it in the
    /// report's query; without one, the marked property is the key); reports find the views
    /// related to an entity through it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
    public class EntityType : Attribute
    {
        public EntityType(Type type, string field = null, bool isComboEditor = false)
        {
            Type = type;
            Field = field;
            IsComboEditor = isComboEditor;
        }

        public Type Type { get; private set; }

        public string Field { get; private set; }

        /// <summary>
        /// True when the parameter is picked from a drop-down of the entities rather than typed.
        /// </summary>
        public bool IsComboEditor { get; private set; }
    }

    /// <summary>
    /// The properties that together identify one object of the class (its key).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class UniqueKeyIdAttribute : Attribute
    {
        public UniqueKeyIdAttribute(string keyField) : this(new[] { keyField }, null)
        {
        }

        public UniqueKeyIdAttribute(string[] keyFields) : this(keyFields, null)
        {
        }

        /// <param name="tableName">table holding the objects; null when it is the class's own table</param>
        public UniqueKeyIdAttribute(string[] keyFields, string tableName)
        {
            KeyFields = keyFields ?? new string[0];
            TableName = tableName;
        }

        public string[] KeyFields { get; private set; }

        public string TableName { get; private set; }

        /// <summary>
        /// The key of an object as text, the field values joined by '|'.
        /// </summary>
        public string GetKey(object obj)
        {
            if (obj == null)
            {
                return null;
            }
            Type type = obj.GetType();
            return string.Join("|", KeyFields.Select(f =>
            {
                var prop = type.GetProperty(f);
                object value = prop == null ? null : prop.GetValue(obj, null);
                return value == null ? string.Empty : value.ToString();
            }));
        }
    }

    /// <summary>
    /// Offers an enum member or property only while the given licence module is active.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Class, AllowMultiple = true)]
    public class ModuleActiveAttribute : Attribute
    {
        public ModuleActiveAttribute(LicenseModules module)
        {
            Module = module;
        }

        public LicenseModules Module { get; private set; }

        public bool IsActive
        {
            get { return XDLicence.IsModuleActive(Module); }
        }
    }

    /// <summary>
    /// Leaves a property out of the per-user entity model settings (column layouts).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class EntityModelIgnoreAttribute : Attribute
    {
        public EntityModelIgnoreAttribute()
        {
        }
    }

    /// <summary>
    /// Ties a cloud-sync table provider to the entity type whose changes it sends.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class CloudSyncConfigMappingAttribute : Attribute
    {
        /// <param name="type">entity type whose data operations trigger the sync</param>
        /// <param name="includeDetails">the entity's detail rows are sent with it</param>
        /// <param name="isAccumulatedTotal">the table holds running totals rather than records</param>
        /// <param name="operations">the operations that are sent</param>
        public CloudSyncConfigMappingAttribute(Type type, bool includeDetails = false, bool isAccumulatedTotal = false,
            DataOperations operations = DataOperations.Create | DataOperations.Update | DataOperations.Delete)
        {
            Type = type;
            IncludeDetails = includeDetails;
            IsAccumulatedTotal = isAccumulatedTotal;
            Operations = operations;
        }

        public Type Type { get; private set; }

        public bool IncludeDetails { get; private set; }

        public bool IsAccumulatedTotal { get; private set; }

        public DataOperations Operations { get; private set; }
    }
}
