/*
 * Describes one field added at run time: its name, value type, optional owning extra-fields table
 * and optional display name. The shorter constructors chain into the full one.
 * CustomFieldPropertyDescriptor passes this field's Attributes to its PropertyDescriptor base.
 */
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using System;

namespace RalnoRa.Entities
{
    // backend
    public class CustomField
    {
        public CustomField(string name, Type dataType) : this(name, dataType, null, null)
        {
        }

        public CustomField(string name, Type dataType, ExtraFieldsTable table) : this(name, dataType, table, null)
        {
        }

        public CustomField(string name, Type dataType, ExtraFieldsTable table, string displayName)
        {
            this.Name = name;
            this.DataType = dataType;
            this.Table = table;
            this.DisplayName = displayName;

            // A null or blank display name gives an empty attribute array, never null, so
            // Attributes can be passed on without a check.
            if (!string.IsNullOrWhiteSpace(displayName))
                this.Attributes = new Attribute[] { new DisplayNameLocalizedAttribute(displayName) };
            else
                this.Attributes = new Attribute[0];
        }

        public string Name { get; private set; }
        public Type DataType { get; private set; }

        internal bool IsTable { get { return this.Table != null; } }
        internal ExtraFieldsTable Table { get; private set; }
        internal string DisplayName { get; private set; }
        internal Attribute[] Attributes { get; set; }
    }
}
