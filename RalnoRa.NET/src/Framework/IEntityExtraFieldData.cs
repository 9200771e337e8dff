/*
 * Describes an entity for extra-field handling: its type, table name, key values and registry
 * kind, its extra fields and tables, and an optional property filter. That filter is given by
 * property type, path, value and display members, the current value and the allowed values.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Framework
{
    /// <summary>
    /// ClassTranslation attaches numeric translation key 35620 to the interface.
    /// </summary>
    [ClassTranslation(35620)]
    public interface IEntityExtraFieldData
    {
        String BaseViewId { get; }
        Type EntityType { get; }
        Boolean LinkToEntityType { get; }
        String EntityTableName { get; }
        String[] EntityKeysValues { get; }
        ExtraFieldRegistryType RegistryType { get; }
        List<EntityExtraField> ExtraFields { get; set; }
        List<ExtraFieldsTable> ExtraFieldsTables { get; set; }
        /// <summary>
        /// SingleExtraTables and MultipleExtraTables are read-only here. ExtraFieldsTables has a
        /// setter, and SetExtraTables also takes a list.
        /// </summary>
        List<ExtraFieldsTable> SingleExtraTables { get; }
        List<ExtraFieldsTable> MultipleExtraTables { get; }
        bool AllowPropertyFilter { get; }
        Type PropertyType { get; }
        string PropertyPath { get; }
        Type PropertyValueType { get; }
        string PropertyDescription { get; }
        string PropertyValueMember { get; }
        string PropertyDisplayMember { get; }
        object CurrentPropertyValue { get; }
        IEnumerable<object> AllowedPropertyValues { get; }
        void SetExtraTables(List<ExtraFieldsTable> extraTables);
    }
}
