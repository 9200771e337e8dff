using System;

namespace RalnoRa.Entities
{
    /// <summary>
    /// A marker attribute for properties; it carries no data.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SensitiveField : Attribute
    {
        public SensitiveField()
        { }
    }
}
