using System;

namespace RalnoRa.Utils
{
    // Attributes that only the reports use. Their callers import RalnoRa.Utils, so they sit in that
    // namespace although they are built with the reports.

    /// <summary>
    /// Names the row class of a report. ReportManager goes from a row class to its reports
    /// through it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ReportDataType : Attribute
    {
        public ReportDataType(Type type)
        {
            Type = type;
        }

        public Type Type { get; private set; }
    }

    /// <summary>
    /// Marks a report that takes an entity of the given type as its parameter, so ReportManager
    /// lists it for that entity even when no column of its rows links to it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ParameterEntityType : Attribute
    {
        public ParameterEntityType(Type type)
        {
            Type = type;
        }

        public Type Type { get; private set; }
    }

    /// <summary>
    /// Names the property that describes an object of the class (shown where the object is
    /// listed or picked).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class DescriptionFieldAttribute : Attribute
    {
        public DescriptionFieldAttribute(string field)
        {
            Field = field;
        }

        public string Field { get; private set; }
    }

    /// <summary>
    /// The type a column's values are read as, where it differs from the property's own type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class DataTypeAttribute : Attribute
    {
        public DataTypeAttribute(Type type)
        {
            Type = type;
        }

        public Type Type { get; private set; }
    }
}
